// Does the COM client's part: creates KNmMadic (there is no COM here to find it by its ProgId) and
// uses it through IKNmMadic and IAppServer, as the client does.
// Usage: Example.exe HOST PORT USER PASSWORD
using System;
using KNmMadicBD;
using Midas;

public static class Program
{
	public static int Main(string[] args)
	{
		KNmMadic madic = new KNmMadic();
		IKNmMadic cliente = madic;
		IAppServer servidor = madic;
		cliente.Set_Appserver(args[0], args[1]);
		object datos;
		string error;
		if (cliente.ProgramLogin(new object[] { args[2], args[3] }, out datos, out error) == 1)
		{
			Console.WriteLine(error);
			return 1;
		}
		Console.WriteLine("Fecha del servidor: " + cliente.BuscarFechaServidor());
		string proveedores = (string)servidor.AS_GetProviderNames();
		Console.WriteLine("Proveedores: " + proveedores);
		foreach (string proveedor in proveedores.Split(','))
		{
			int registros;
			object parametros = DBNull.Value;
			object propietario = null;
			object[] respuesta = (object[])servidor.AS_GetRecords(proveedor, 10, out registros, 0, "SELECT 1", ref parametros, ref propietario);
			Console.WriteLine(proveedor + ": " + registros + " registros, " + string.Join(", ", respuesta));
		}
		madic.Dispose();
		return 0;
	}
}
