// Stand-in for the Kactus application server, which can't be had here: it hosts the service IKGnPmenuWCF
// on loopback over net.tcp and answers each call from what it is sent, so that KGnPmenu can run against it.
using System;
using System.Collections.Generic;
using System.Data;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.Threading;
using KGnPmenuBD.ServiceReference;

namespace KGnPmenuWCF
{
	public class KGnPmenuWCF : IKGnPmenuWCF
	{
		private class Proveedor
		{
			public object Delta;

			public int Aplicados;

			public string Comando;
		}

		private static readonly Dictionary<string, Proveedor> proveedores = new Dictionary<string, Proveedor>();

		private string usuario;

		private object empresa;

		public static ServiceHost AbrirServidor(int puerto)
		{
			ServiceHost host = new ServiceHost(typeof(KGnPmenuWCF));
			host.AddServiceEndpoint(typeof(IKGnPmenuWCF), new NetTcpBinding(SecurityMode.Transport), "net.tcp://127.0.0.1:" + puerto + "/KGnPmenuWCF");
			host.Description.Behaviors.Find<ServiceDebugBehavior>().IncludeExceptionDetailInFaults = true;
			host.Open();
			return host;
		}

		public static void Main(string[] args)
		{
			ServiceHost host = AbrirServidor(int.Parse(args[0]));
			Console.WriteLine("KGnPmenuWCF escuchando en " + host.Description.Endpoints[0].Address);
			if (Console.ReadLine() == null)
			{
				Thread.Sleep(Timeout.Infinite);
			}
			host.Close();
		}

		private void ValidaSesion()
		{
			if (this.usuario == null)
			{
				throw new FaultException("Sesión no iniciada");
			}
		}

		private Proveedor BuscarProveedor(string ProviderName, bool crear)
		{
			this.ValidaSesion();
			Proveedor proveedor;
			if (!proveedores.TryGetValue(ProviderName, out proveedor))
			{
				if (!crear)
				{
					throw new FaultException("Proveedor " + ProviderName + " no existe");
				}
				proveedor = proveedores[ProviderName] = new Proveedor();
			}
			return proveedor;
		}

		public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
		{
			if (string.IsNullOrEmpty(pDataIN[0] as string) || string.IsNullOrEmpty(pDataIN[1] as string))
			{
				pDataOUT = new object[0];
				pStError = "Usuario o clave no válidos";
				return 1;
			}
			this.usuario = (string)pDataIN[0];
			pDataOUT = new object[] { this.usuario };
			pStError = "";
			return 0;
		}

		public DateTime BuscarFechaServidor()
		{
			this.ValidaSesion();
			return DateTime.Now;
		}

		public void AsignaEmpresa(object[] pDataIN)
		{
			this.ValidaSesion();
			this.empresa = pDataIN[0];
		}

		public int Generic(object[] pDataIN, out object[] pDataOUT)
		{
			this.ValidaSesion();
			List<object> salida = new List<object> { this.usuario, this.empresa };
			salida.AddRange(pDataIN);
			pDataOUT = salida.ToArray();
			return pDataIN.Length;
		}

		public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
		{
			this.ValidaSesion();
			pDataOUT = new object[0];
			string texto = pDataIN[0] as string ?? "";
			if (!texto.StartsWith("SELECT ", StringComparison.OrdinalIgnoreCase))
			{
				pStError = "Solo se admite SELECT <expresión>: " + texto;
				return 1;
			}
			try
			{
				pDataOUT = new object[] { new DataTable().Compute(texto.Substring(7), null) };
				pStError = "";
				return 0;
			}
			catch (Exception ex)
			{
				pStError = ex.Message;
				return 1;
			}
		}

		public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
		{
			this.ValidaSesion();
			pDataOUT = Array.ConvertAll(pArrPrograma, programa => (object)(programa + ".exe " + pStParams));
		}

		public void ActualizarSalidas(string pStCodProg)
		{
			this.ValidaSesion();
			Console.WriteLine("Salida " + pStCodProg + " " + this.usuario);
		}

		public int GenerarRMT(object[] pDataIN)
		{
			this.ValidaSesion();
			Console.WriteLine("RMT " + pDataIN.Length);
			return pDataIN.Length;
		}

		public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
		{
			lock (proveedores)
			{
				Proveedor proveedor = this.BuscarProveedor(ProviderName, true);
				proveedor.Delta = Delta;
				proveedor.Aplicados++;
			}
			ErrorCount = 0;
			return null;
		}

		public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
		{
			lock (proveedores)
			{
				Proveedor proveedor = this.BuscarProveedor(ProviderName, false);
				RecsOut = proveedor.Aplicados;
				return proveedor.Delta;
			}
		}

		public object AS_GetProviderNames()
		{
			this.ValidaSesion();
			lock (proveedores)
			{
				return string.Join(",", proveedores.Keys);
			}
		}

		public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
		{
			lock (proveedores)
			{
				this.BuscarProveedor(ProviderName, true).Comando = CommandText;
			}
		}

		public object AS_GetParams(string ProviderName, ref object OwnerData)
		{
			lock (proveedores)
			{
				return this.BuscarProveedor(ProviderName, false).Comando;
			}
		}

		public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
		{
			this.ValidaSesion();
			return Row;
		}

		public object AS_DataRequest(string ProviderName, object[] Data)
		{
			this.ValidaSesion();
			return Data[0];
		}
	}
}
