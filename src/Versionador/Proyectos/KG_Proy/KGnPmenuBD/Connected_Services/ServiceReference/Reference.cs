using System;
using System.CodeDom.Compiler;
using System.ServiceModel;

namespace KGnPmenuBD.ServiceReference
{
	[GeneratedCode("System.ServiceModel", "4.0.0.0")]
	[ServiceContract(Namespace = "http://kactus", ConfigurationName = "ServiceReference.IKGnPmenuWCF", SessionMode = SessionMode.Required)]
	public interface IKGnPmenuWCF
	{
		[OperationContract(Action = "http://kactus/IKGnPmenuWCF/AS_ApplyUpdates", ReplyAction = "http://kactus/IKGnPmenuWCF/AS_ApplyUpdatesResponse")]
		[ServiceKnownType(typeof(object[]))]
		object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData);

		[ServiceKnownType(typeof(object[]))]
		[OperationContract(Action = "http://kactus/IKGnPmenuWCF/AS_GetRecords", ReplyAction = "http://kactus/IKGnPmenuWCF/AS_GetRecordsResponse")]
		object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData);

		[OperationContract(Action = "http://kactus/IKGnPmenuWCF/AS_DataRequest", ReplyAction = "http://kactus/IKGnPmenuWCF/AS_DataRequestResponse")]
		[ServiceKnownType(typeof(object[]))]
		object AS_DataRequest(string ProviderName, object[] Data);

		[OperationContract(Action = "http://kactus/IKGnPmenuWCF/AS_GetProviderNames", ReplyAction = "http://kactus/IKGnPmenuWCF/AS_GetProviderNamesResponse")]
		object AS_GetProviderNames();

		[OperationContract(Action = "http://kactus/IKGnPmenuWCF/AS_GetParams", ReplyAction = "http://kactus/IKGnPmenuWCF/AS_GetParamsResponse")]
		[ServiceKnownType(typeof(object[]))]
		object AS_GetParams(string ProviderName, ref object OwnerData);

		[ServiceKnownType(typeof(object[]))]
		[OperationContract(Action = "http://kactus/IKGnPmenuWCF/AS_RowRequest", ReplyAction = "http://kactus/IKGnPmenuWCF/AS_RowRequestResponse")]
		object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData);

		[OperationContract(Action = "http://kactus/IKGnPmenuWCF/AS_Execute", ReplyAction = "http://kactus/IKGnPmenuWCF/AS_ExecuteResponse")]
		[ServiceKnownType(typeof(object[]))]
		void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData);

		[OperationContract(Action = "http://kactus/IKGnPmenuWCF/ProgramLogin", ReplyAction = "http://kactus/IKGnPmenuWCF/ProgramLoginResponse")]
		[ServiceKnownType(typeof(object[]))]
		int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError);

		[OperationContract(Action = "http://kactus/IKGnPmenuWCF/Generic", ReplyAction = "http://kactus/IKGnPmenuWCF/GenericResponse")]
		[ServiceKnownType(typeof(object[]))]
		int Generic(object[] pDataIN, out object[] pDataOUT);

		[OperationContract(Action = "http://kactus/IKGnPmenuWCF/BuscarFechaServidor", ReplyAction = "http://kactus/IKGnPmenuWCF/BuscarFechaServidorResponse")]
		DateTime BuscarFechaServidor();

		[OperationContract(Action = "http://kactus/IKGnPmenuWCF/ActualizarSalidas", ReplyAction = "http://kactus/IKGnPmenuWCF/ActualizarSalidasResponse")]
		void ActualizarSalidas(string pStCodProg);

		[ServiceKnownType(typeof(object[]))]
		[OperationContract(Action = "http://kactus/IKGnPmenuWCF/BuscarPathProgramaArreglo", ReplyAction = "http://kactus/IKGnPmenuWCF/BuscarPathProgramaArregloResponse")]
		void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT);

		[ServiceKnownType(typeof(object[]))]
		[OperationContract(Action = "http://kactus/IKGnPmenuWCF/GenerarRMT", ReplyAction = "http://kactus/IKGnPmenuWCF/GenerarRMTResponse")]
		int GenerarRMT(object[] pDataIN);

		[OperationContract(Action = "http://kactus/IKGnPmenuWCF/AsignaEmpresa", ReplyAction = "http://kactus/IKGnPmenuWCF/AsignaEmpresaResponse")]
		[ServiceKnownType(typeof(object[]))]
		void AsignaEmpresa(object[] pDataIN);

		[OperationContract(Action = "http://kactus/IKGnPmenuWCF/EjecutarSQL", ReplyAction = "http://kactus/IKGnPmenuWCF/EjecutarSQLResponse")]
		[ServiceKnownType(typeof(object[]))]
		int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError);
	}
}
