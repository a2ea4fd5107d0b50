/*
 * Lets COM clients call a session-based WCF menu and data service, with each public method doing
 * the same three steps. It turns COM variants such as DBNull and boxed arrays into the object[]
 * forms the contract expects. It forwards the call over the channel in com. It turns WCF failures
 * into COMException. Set_Appserver must run first, because it builds the channel and records the
 * server and service, and ProgramLogin records its input so InicializaServer can rebuild the
 * channel and log in again. Some methods reconnect and retry once on a transport failure, others
 * only report it, and Dispose closes or aborts the channel.
 */
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;
using KactusDiscovery;
using KGnPmenuBD.ServiceReference;

namespace KGnPmenuBD
{
	/// <summary>
	/// Registered for COM with a dual class interface, so both late-bound and early-bound clients
	/// reach the public methods; one instance holds one channel and the login data needed to reopen
	/// it.
	/// </summary>
	[ComVisible(true)]
	[ClassInterface(ClassInterfaceType.AutoDual)]
	[Guid("C1388BD2-BB02-4286-A585-6AFD2294CBA1")]
	[ProgId("KGnPmenuBD.KGnPmenu")]
	public class KGnPmenu : IKGnPmenu, Midas.IAppServer, IDisposable
	{
		/// <summary>
		/// FaultException is caught before CommunicationException because it derives from it, so
		/// faults raised by the service are reported and never cause a reconnect.
		/// </summary>
		public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
		{
			try
			{
				object result = this.com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
				// A null result is swapped for DBNull.Value, so the COM caller gets a null variant
				// rather than an empty one.
				if (result == null)
				{
					return DBNull.Value;
				}
				return result;
			}
			catch (FaultException ex)
			{
				throw new COMException(ex.Message);
			}
			catch (CommunicationException)
			{
				// Reconnect and retry once; an exception from this second call is thrown inside a
				// catch block, so none of the sibling handlers wraps it.
				this.InicializaServer();
				object result = this.com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
				if (result == null)
				{
					return DBNull.Value;
				}
				return result;
			}
			catch (TimeoutException ex3)
			{
				// A timeout rebuilds the session for later calls but still reports this call as
				// failed.
				this.InicializaServer();
				throw new COMException(ex3.GetType().FullName + ex3.Message);
			}
			catch (Exception ex2)
			{
				throw new COMException(ex2.GetType().FullName + ex2.Message);
			}
		}

		/// <summary>
		/// Before calling, a null CommandText becomes an empty string and Params is always sent as
		/// an object[].
		/// </summary>
		public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
		{
			if (CommandText == null)
			{
				CommandText = "";
			}
			// DBNull becomes an empty string, which the next step wraps, so the service receives
			// {""}.
			if (Params is DBNull)
			{
				Params = "";
			}
			object[] array;
			// An array is passed as it is; any other value, e.g. the number 5, is wrapped as the
			// one-element array {5}.
			if (Params is object[] && !(Params is DBNull))
			{
				array = (object[])Params;
			}
			else
			{
				array = new object[]
				{
					Params
				};
			}
			try
			{
				object result = this.com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref array, ref OwnerData);
				// The caller's Params is overwritten with an empty string, so values the service
				// writes back into the array do not reach COM.
				Params = "";
				return result;
			}
			catch (FaultException ex)
			{
				throw new COMException(ex.Message);
			}
			catch (CommunicationException)
			{
				this.InicializaServer();
				object result = this.com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref array, ref OwnerData);
				Params = "";
				return result;
			}
			catch (TimeoutException)
			{
				this.InicializaServer();
				object result = this.com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref array, ref OwnerData);
				Params = "";
				return result;
			}
			catch (Exception ex2)
			{
				throw new COMException(ex2.GetType().FullName + ex2.Message);
			}
		}

		public object AS_DataRequest(string ProviderName, object Data)
		{
			object[] array;
			// Any value other than DBNull must already be an object[]; this cast sits outside the
			// try block, so its exception is not turned into a COMException.
			if (!(Data is DBNull))
			{
				array = (object[])Data;
			}
			else
			{
				array = new object[]
				{
					""
				};
			}
			try
			{
				return this.com.AS_DataRequest(ProviderName, array);
			}
			catch (FaultException ex)
			{
				throw new COMException(ex.Message);
			}
			catch (CommunicationException)
			{
				this.InicializaServer();
				return this.com.AS_DataRequest(ProviderName, array);
			}
			catch (TimeoutException ex2)
			{
				// Timeouts report the exception type followed by the fixed inactivity text in
				// Message, not the exception's own message.
				throw new COMException(ex2.GetType().FullName + this.Message);
			}
			catch (Exception ex3)
			{
				throw new COMException(ex3.GetType().FullName + ex3.Message);
			}
		}

		public object AS_GetProviderNames()
		{
			try
			{
				return this.com.AS_GetProviderNames();
			}
			catch (FaultException ex)
			{
				throw new COMException(ex.Message);
			}
			catch (CommunicationException)
			{
				this.InicializaServer();
				return this.com.AS_GetProviderNames();
			}
			catch (TimeoutException ex2)
			{
				throw new COMException(ex2.GetType().FullName + this.Message);
			}
			catch (Exception ex3)
			{
				throw new COMException(ex3.GetType().FullName + ex3.Message);
			}
		}

		public object AS_GetParams(string ProviderName, ref object OwnerData)
		{
			try
			{
				return this.com.AS_GetParams(ProviderName, ref OwnerData);
			}
			catch (FaultException ex)
			{
				throw new COMException(ex.Message);
			}
			catch (CommunicationException)
			{
				this.InicializaServer();
				return this.com.AS_GetParams(ProviderName, ref OwnerData);
			}
			catch (TimeoutException ex2)
			{
				throw new COMException(ex2.GetType().FullName + this.Message);
			}
			catch (Exception ex3)
			{
				throw new COMException(ex3.GetType().FullName + ex3.Message);
			}
		}

		public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
		{
			try
			{
				return this.com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
			}
			catch (FaultException ex)
			{
				throw new COMException(ex.Message);
			}
			catch (CommunicationException)
			{
				this.InicializaServer();
				return this.com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
			}
			catch (TimeoutException ex2)
			{
				throw new COMException(ex2.GetType().FullName + this.Message);
			}
			catch (Exception ex3)
			{
				throw new COMException(ex3.GetType().FullName + ex3.Message);
			}
		}

		/// <summary>
		/// Unlike the other AS_ methods, transport failures here are only reported, with no
		/// reconnect.
		/// </summary>
		public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
		{
			try
			{
				this.com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
			}
			catch (FaultException ex)
			{
				throw new COMException(ex.Message);
			}
			catch (CommunicationException ex2)
			{
				throw new COMException(ex2.Message);
			}
			catch (TimeoutException ex3)
			{
				throw new COMException(ex3.GetType().FullName + this.Message);
			}
			catch (Exception ex4)
			{
				throw new COMException(ex4.GetType().FullName + ex4.Message);
			}
		}

		/// <summary>
		/// Returns the service's status code; InicializaServer treats 1 as a failed login and
		/// throws the returned error text.
		/// </summary>
		public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
		{
			try
			{
				// The input is saved before the call so InicializaServer can replay this login
				// after a reconnect; the next line requires it to be an object[].
				this.g_data_in = p_data_in;
				object[] array = (object[])p_data_in;
				object[] array2;
				int result = this.com.ProgramLogin(array, out array2, out p_txtError);
				p_data_out = array2;
				return result;
			}
			catch (FaultException ex)
			{
				throw new COMException(ex.Message);
			}
			catch (CommunicationException ex2)
			{
				// Transport failures do not throw here: the caller gets 0, a boxed 0 as output and
				// the exception message as error text.
				p_data_out = 0;
				p_txtError = ex2.Message;
				return 0;
			}
			catch (TimeoutException ex3)
			{
				p_data_out = 0;
				p_txtError = ex3.Message;
				return 0;
			}
			catch (Exception ex4)
			{
				throw new COMException(ex4.Message);
			}
		}

		/// <summary>
		/// DBNull input is sent as {""}, and any other value must be an object[]; every failure,
		/// transport ones included, becomes a COMException with no reconnect.
		/// </summary>
		public int Generic(object pDataIN, out object pDataOUT)
		{
			object[] array;
			if (pDataIN is DBNull)
			{
				array = new object[]
				{
					""
				};
			}
			else
			{
				array = (object[])pDataIN;
			}
			try
			{
				object[] array2;
				int result = this.com.Generic(array, out array2);
				pDataOUT = array2;
				return result;
			}
			catch (FaultException ex)
			{
				throw new COMException(ex.Message);
			}
			catch (CommunicationException ex2)
			{
				throw new COMException(ex2.GetType().FullName + this.Message);
			}
			catch (TimeoutException ex3)
			{
				throw new COMException(ex3.GetType().FullName + this.Message);
			}
			catch (Exception ex4)
			{
				throw new COMException(ex4.GetType().FullName + ex4.Message);
			}
		}

		public DateTime BuscarFechaServidor()
		{
			try
			{
				return this.com.BuscarFechaServidor();
			}
			catch (FaultException ex)
			{
				throw new COMException(ex.Message);
			}
			catch (CommunicationException ex2)
			{
				// From here on, messages join the exception type name and the text with two
				// spaces.
				throw new COMException(ex2.GetType().FullName + "  " + this.Message);
			}
			catch (TimeoutException ex3)
			{
				throw new COMException(ex3.GetType().FullName + "  " + this.Message);
			}
			catch (Exception ex4)
			{
				throw new COMException(ex4.GetType().FullName + "  " + ex4.Message);
			}
		}

		public void ActualizarSalidas(string pStCodProg)
		{
			try
			{
				this.com.ActualizarSalidas(pStCodProg);
			}
			catch (FaultException ex)
			{
				throw new COMException(ex.Message);
			}
			catch (CommunicationException ex2)
			{
				throw new COMException(ex2.GetType().FullName + "  " + this.Message);
			}
			catch (TimeoutException ex3)
			{
				throw new COMException(ex3.GetType().FullName + "  " + this.Message);
			}
			catch (Exception ex4)
			{
				throw new COMException(ex4.GetType().FullName + "  " + ex4.Message);
			}
		}

		/// <summary>
		/// The input must be an object[], and the service's output array is handed back boxed as
		/// object.
		/// </summary>
		public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
		{
			try
			{
				object[] array = (object[])pArrPrograma;
				object[] array2;
				this.com.BuscarPathProgramaArreglo(array, pStParams, pStTipUsua, pStCodUsua, out array2);
				pDataOUT = array2;
			}
			catch (FaultException ex)
			{
				throw new COMException(ex.Message);
			}
			catch (CommunicationException ex2)
			{
				throw new COMException(ex2.GetType().FullName + "  " + this.Message);
			}
			catch (TimeoutException ex3)
			{
				throw new COMException(ex3.GetType().FullName + "  " + this.Message);
			}
			catch (Exception ex4)
			{
				throw new COMException(ex4.GetType().FullName + "  " + ex4.Message);
			}
		}

		public int GenerarRMT(object pDataIN)
		{
			try
			{
				object[] array = (object[])pDataIN;
				int result = this.com.GenerarRMT(array);
				return result;
			}
			catch (FaultException ex)
			{
				throw new COMException(ex.Message);
			}
			catch (CommunicationException ex2)
			{
				throw new COMException(ex2.GetType().FullName + "  " + this.Message);
			}
			catch (TimeoutException ex3)
			{
				throw new COMException(ex3.GetType().FullName + "  " + this.Message);
			}
			catch (Exception ex4)
			{
				throw new COMException(ex4.GetType().FullName + "  " + ex4.Message);
			}
		}

		public void AsignaEmpresa(object pDataIN)
		{
			try
			{
				object[] array = (object[])pDataIN;
				this.com.AsignaEmpresa(array);
			}
			catch (FaultException ex)
			{
				throw new COMException(ex.Message);
			}
			catch (CommunicationException ex2)
			{
				throw new COMException(ex2.GetType().FullName + "  " + this.Message);
			}
			catch (TimeoutException ex3)
			{
				throw new COMException(ex3.GetType().FullName + "  " + this.Message);
			}
			catch (Exception ex4)
			{
				throw new COMException(ex4.GetType().FullName + "  " + ex4.Message);
			}
		}

		/// <summary>
		/// Follows the AS_ApplyUpdates pattern: one retry on a transport failure, while a timeout
		/// reconnects and then throws.
		/// </summary>
		public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
		{
			try
			{
				object[] array = (object[])pDataIN;
				object[] array2;
				int result = this.com.EjecutarSQL(array, out array2, out pStError);
				pDataOUT = array2;
				return result;
			}
			catch (FaultException ex)
			{
				throw new COMException(ex.Message);
			}
			catch (CommunicationException)
			{
				this.InicializaServer();
				// The input is cast again because the first array variable is scoped to the try
				// block.
				object[] array3 = (object[])pDataIN;
				object[] array4;
				int result2 = this.com.EjecutarSQL(array3, out array4, out pStError);
				pDataOUT = array4;
				return result2;
			}
			catch (TimeoutException ex3)
			{
				this.InicializaServer();
				throw new COMException(ex3.GetType().FullName + "  " + ex3.Message);
			}
			catch (Exception ex2)
			{
				throw new COMException(ex2.GetType().FullName + "  " + ex2.Message);
			}
		}

		/// <summary>
		/// Needs Set_Appserver and ProgramLogin to have run, since it rebuilds the channel from the
		/// saved server and service and replays the saved login. ProgramLogin turns transport
		/// errors into a 0 result, so only a service answer of 1 makes this throw; the replayed
		/// outputs go into g_data_out and g_Txterror.
		/// </summary>
		private void InicializaServer()
		{
			this.Set_Appserver(this.g_servidor, this.g_servicio);
			if (this.ProgramLogin(this.g_data_in, out this.g_data_out, out this.g_Txterror) == 1)
			{
				throw new COMException(this.g_Txterror);
			}
		}

		public void Set_Appserver(string pStServidor, string pStServicio)
		{
			// Saving both values lets InicializaServer rebuild an equivalent channel later.
			this.g_servidor = pStServidor;
			this.g_servicio = pStServicio;
			this.com = new ServiceWrapper<IKGnPmenuWCF>(pStServidor, pStServicio).Channel;
		}

		private void OnChannelFaulted(object sender, EventArgs e)
		{
		}

		/// <summary>
		/// A faulted WCF channel cannot be closed gracefully, so it is aborted; otherwise Close
		/// ends the session, and nothing happens if no channel was ever built.
		/// </summary>
		public void Dispose()
		{
			if (this.com != null)
			{
				IClientChannel channel = (IClientChannel)this.com;
				if (channel.State == CommunicationState.Faulted)
				{
					channel.Abort();
					return;
				}
				channel.Close();
			}
		}

		/// <summary>
		/// Fixed user-facing text about inactivity, reported instead of the exception message for
		/// several transport and timeout failures.
		/// </summary>
		private string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

		/// <summary>
		/// Channel created by Set_Appserver; every public call goes through it, and it stays null
		/// until then.
		/// </summary>
		private IKGnPmenuWCF com;

		private object g_data_in;

		private object g_data_out;

		private string g_Txterror;

		private string g_servidor;

		private string g_servicio;
	}
}
