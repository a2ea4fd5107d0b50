/*
 * Runs KGnPmenu over loopback against a KGnPmenuWCF host opened in the test process, with a fresh
 * host on a free port for each test instance. Tests connect through Conectar, or log in as "ana"
 * through Ingresar, and check that values the host derives from the inputs come back, that server
 * faults reach the caller as COMException, and that DBNull inputs arrive as empty values.
 * Reiniciar replaces the host on the same port to drop every open session, which the last test
 * uses to see which calls recover.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using KGnPmenuBD;
using Xunit;

namespace KGnPmenuBD.Tests
{
	public class KGnPmenuTests : IDisposable
	{
		private readonly int puerto;

		private ServiceHost host;

		public KGnPmenuTests()
		{
			// Port 0 lets the system choose a free loopback port; it is read and released so
			// AbrirServidor can bind it.
			TcpListener libre = new TcpListener(IPAddress.Loopback, 0);
			libre.Start();
			this.puerto = ((IPEndPoint)libre.LocalEndpoint).Port;
			libre.Stop();
			this.host = KGnPmenuWCF.KGnPmenuWCF.AbrirServidor(this.puerto);
		}

		public void Dispose()
		{
			// Abort tears the host down without waiting for open client sessions to close.
			this.host.Abort();
		}

		private KGnPmenu Conectar()
		{
			KGnPmenu menu = new KGnPmenu();
			menu.Set_Appserver("127.0.0.1:" + this.puerto, "KGnPmenuWCF");
			return menu;
		}

		private KGnPmenu Ingresar()
		{
			KGnPmenu menu = this.Conectar();
			object datos;
			string error;
			Assert.Equal(0, menu.ProgramLogin(new object[] { "ana", "clave" }, out datos, out error));
			return menu;
		}

		[Fact]
		public void ProgramLogin_AceptaUsuarioYRechazaClaveVacia()
		{
			object datos;
			string error;
			Assert.Equal(0, this.Conectar().ProgramLogin(new object[] { "ana", "clave" }, out datos, out error));
			Assert.Equal(new object[] { "ana" }, datos);
			// A new KGnPmenu is used, so this empty-password login does not share the session
			// opened just above.
			Assert.Equal(1, this.Conectar().ProgramLogin(new object[] { "ana", "" }, out datos, out error));
			Assert.Equal("Usuario o clave no válidos", error);
		}

		[Fact]
		public void FallaDelServidor_LlegaComoCOMException()
		{
			// No login was made, so the server raises "Sesión no iniciada", which KGnPmenu
			// rethrows as a COMException carrying that text.
			COMException ex = Assert.Throws<COMException>(() => this.Conectar().BuscarFechaServidor());
			Assert.Contains("Sesión no iniciada", ex.Message);
		}

		[Fact]
		public void Generic_DevuelveUsuarioEmpresaEItems()
		{
			KGnPmenu menu = this.Ingresar();
			menu.AsignaEmpresa(new object[] { "01" });
			object datos;
			// The count of items is returned, 2 here, and the output is user and company followed
			// by the items.
			Assert.Equal(2, menu.Generic(new object[] { "a", "b" }, out datos));
			Assert.Equal(new object[] { "ana", "01", "a", "b" }, datos);
			// DBNull is sent as a single empty string, hence a count of 1 and a trailing "".
			Assert.Equal(1, menu.Generic(DBNull.Value, out datos));
			Assert.Equal(new object[] { "ana", "01", "" }, datos);
		}

		[Fact]
		public void BuscarFechaServidor_DevuelveLaFechaDelServidor()
		{
			Assert.InRange(this.Ingresar().BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
		}

		[Fact]
		public void EjecutarSQL_EvaluaSelectYRechazaOtroTexto()
		{
			KGnPmenu menu = this.Ingresar();
			object datos;
			string error;
			Assert.Equal(0, menu.EjecutarSQL(new object[] { "SELECT 6*7" }, out datos, out error));
			// "6*7" after the SELECT prefix is evaluated to 42; text without that prefix gives
			// code 1 and an error message.
			Assert.Equal(new object[] { 42 }, datos);
			Assert.Equal(1, menu.EjecutarSQL(new object[] { "DELETE FROM empleados" }, out datos, out error));
			Assert.NotEmpty(error);
		}

		[Fact]
		public void BuscarPathProgramaArreglo_DevuelveUnaRutaPorPrograma()
		{
			object datos;
			this.Ingresar().BuscarPathProgramaArreglo(new object[] { "KNmSalar", "KNmCesan" }, "/e 01", "A", "ana", out datos);
			Assert.Equal(new object[] { "KNmSalar.exe /e 01", "KNmCesan.exe /e 01" }, datos);
		}

		[Fact]
		public void ActualizarSalidas_YGenerarRMT()
		{
			KGnPmenu menu = this.Ingresar();
			menu.ActualizarSalidas("KNmSalar");
			Assert.Equal(3, menu.GenerarRMT(new object[] { "a", "b", "c" }));
		}

		[Fact]
		public void ProveedorMidas_GuardaYDevuelveDatos()
		{
			KGnPmenu menu = this.Ingresar();
			int errores, registros;
			object owner = "", parametros = DBNull.Value;
			// The host returns null here, which reaches the caller as DBNull.Value.
			Assert.Equal(DBNull.Value, menu.AS_ApplyUpdates("Nomina", "delta", 0, out errores, ref owner));
			Assert.Equal(0, errores);
			Assert.Equal("delta", menu.AS_GetRecords("Nomina", -1, out registros, 0, null, ref parametros, ref owner));
			// registros counts the updates applied to "Nomina", one so far, and the DBNull
			// parameters come back as "".
			Assert.Equal(1, registros);
			Assert.Equal("", parametros);
			// Providers are kept in a static dictionary shared by every session and test, so only
			// membership is checked.
			Assert.Contains("Nomina", ((string)menu.AS_GetProviderNames()).Split(','));
			menu.AS_Execute("Nomina", "UPDATE nomina", ref parametros, ref owner);
			Assert.Equal("UPDATE nomina", menu.AS_GetParams("Nomina", ref owner));
			Assert.Equal("fila", menu.AS_RowRequest("Nomina", "fila", 0, ref owner));
			Assert.Equal("", menu.AS_DataRequest("Nomina", DBNull.Value));
			// Reading a provider never written to raises a fault naming it.
			COMException ex = Assert.Throws<COMException>(() => menu.AS_GetRecords("Inexistente", -1, out registros, 0, "", ref parametros, ref owner));
			Assert.Contains("Inexistente", ex.Message);
		}

		[Fact]
		public void SesionPerdida_SeReconectaSoloDondeSeReintenta()
		{
			int errores, registros;
			object owner = "", parametros = "", datos;
			string error;
			// The provider is stored in the static dictionary, so it survives Reiniciar, which
			// only replaces the host.
			this.Ingresar().AS_ApplyUpdates("Recupera", "delta", 0, out errores, ref owner);
			Func<KGnPmenu, object>[] llamadas =
			{
				menu => menu.AS_GetRecords("Recupera", -1, out registros, 0, "", ref parametros, ref owner),
				menu => menu.AS_ApplyUpdates("Recupera", "delta", 0, out errores, ref owner),
				menu => menu.EjecutarSQL(new object[] { "SELECT 6*7" }, out datos, out error)
			};
			// In order: the stored delta, DBNull from the update, and 0 from the SELECT.
			object[] esperados = { "delta", DBNull.Value, 0 };
			for (int i = 0; i < llamadas.Length; i++)
			{
				KGnPmenu menu = this.Ingresar();
				this.Reiniciar();
				// For the read, the first call after the restart already succeeds; for the other
				// two only the second call does, which needs a logged-in session on the new host.
				if (i > 0)
				{
					// Bajo Mono la sesión perdida llega como TimeoutException: la escritura no se reenvía, la sesión se abre de nuevo.
					Assert.Throws<COMException>(() => llamadas[i](menu));
				}
				Assert.Equal(esperados[i], llamadas[i](menu));
			}
			// Generic gets no second chance: its first call after the restart must fail.
			KGnPmenu sinReintento = this.Ingresar();
			this.Reiniciar();
			Assert.Throws<COMException>(() => sinReintento.Generic(new object[] { "a" }, out datos));
		}

		private void Reiniciar()
		{
			// Every client created earlier still points at the aborted host, so its next call
			// finds its session gone.
			this.host.Abort();
			this.host = KGnPmenuWCF.KGnPmenuWCF.AbrirServidor(this.puerto);
		}
	}
}
