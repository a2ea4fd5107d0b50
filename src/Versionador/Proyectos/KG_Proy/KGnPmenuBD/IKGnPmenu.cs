/*
 * COM-visible contract for the menu-service operations KGnPmenu exposes next to Midas.IAppServer;
 * Set_Appserver must come first, since it creates the channel every other method calls through.
 */
using System;
using System.Runtime.InteropServices;

namespace KGnPmenuBD
{
	[ComVisible(true)]
	[Guid("8907CE1C-F1F2-43F9-AEAA-2C41AEE2880C")]
	public interface IKGnPmenu
	{
		void Set_Appserver(string pStServidor, string pStServicio);

		int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);

		int Generic(object pDataIN, out object pDataOUT);

		DateTime BuscarFechaServidor();

		void ActualizarSalidas(string pStCodProg);

		void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);

		int GenerarRMT(object pDataIN);

		void AsignaEmpresa(object pDataIN);

		int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
	}
}
