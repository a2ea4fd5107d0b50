// Plays the Delphi client's part: mono Cliente.exe <host:port> <service> <user> <password>
using System;
using KGnPmenuBD;

namespace Cliente
{
	public class Cliente
	{
		public static void Main(string[] args)
		{
			KGnPmenu menu = new KGnPmenu();
			// The first argument is host:port and the second the service name, as the usage line
			// above gives them.
			menu.Set_Appserver(args[0], args[1]);
			object datos;
			string error;
			// A nonzero result means the login was refused and error holds the reason; the calls
			// below need a logged-in session.
			if (menu.ProgramLogin(new object[] { args[2], args[3] }, out datos, out error) != 0)
			{
				Console.WriteLine(error);
				return;
			}
			menu.AsignaEmpresa(new object[] { "01" });
			Console.WriteLine("Fecha del servidor: " + menu.BuscarFechaServidor());
			menu.EjecutarSQL(new object[] { "SELECT 6*7" }, out datos, out error);
			// The result comes back as an object array whose first slot holds the value, 42 here.
			Console.WriteLine("SELECT 6*7: " + ((object[])datos)[0]);
			menu.BuscarPathProgramaArreglo(new object[] { "KNmSalar", "KNmCesan" }, "/p", "A", args[2], out datos);
			Console.WriteLine("Programas: " + string.Join(", ", (object[])datos));
			Console.WriteLine("Generic: " + menu.Generic(new object[] { "a", "b" }, out datos) + " " + string.Join(", ", (object[])datos));
			int errores, registros;
			// These are passed by ref, so they must be set before the calls.
			object owner = "", parametros = DBNull.Value;
			menu.AS_ApplyUpdates("Nomina", "delta 1", 0, out errores, ref owner);
			// This reads the "Nomina" provider filled by the AS_ApplyUpdates call just before it.
			Console.WriteLine("AS_GetRecords: " + menu.AS_GetRecords("Nomina", -1, out registros, 0, null, ref parametros, ref owner));
			menu.ActualizarSalidas("KNmSalar");
			menu.Dispose();
		}
	}
}
