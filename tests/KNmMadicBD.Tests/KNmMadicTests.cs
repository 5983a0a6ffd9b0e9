using System;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using Midas;
using Xunit;

namespace KNmMadicBD.Tests
{
	/// <summary>
	/// Each test opens the stand-in server in this process, then creates KNmMadic and logs in
	/// as the COM client does.
	/// </summary>
	public class KNmMadicTests : IDisposable
	{
		/// <summary>
		/// Chosen once per test instance. Every restart reuses it, so the address handed to
		/// Set_Appserver stays valid.
		/// </summary>
		private int puerto;
		private ServiceHost host;
		private KNmMadic madic = new KNmMadic();
		/// <summary>
		/// Both this field and servidor refer to the same madic object, seen through its two
		/// interfaces.
		/// </summary>
		private IKNmMadic cliente;
		private IAppServer servidor;

		public KNmMadicTests()
		{
			// Port 0 lets the OS pick a free port. The listener is stopped at once so that
			// MadicServer can bind that port.
			TcpListener libre = new TcpListener(IPAddress.Loopback, 0);
			libre.Start();
			puerto = ((IPEndPoint)libre.LocalEndpoint).Port;
			libre.Stop();
			host = Iniciar("secreto");
			cliente = madic;
			servidor = madic;
			cliente.Set_Appserver("localhost", puerto.ToString());
			object datos;
			string error;
			Assert.Equal(0, cliente.ProgramLogin(new object[] { "ana", "secreto" }, out datos, out error));
		}

		/// <summary>
		/// Only the password varies. ServerRestarted starts the server with "otra" so that the
		/// credentials KNmMadic keeps are refused.
		/// </summary>
		private ServiceHost Iniciar(string clave)
		{
			return MadicServer.MadicServer.Iniciar(puerto, "ana", clave, new[] { "Clientes", "Pedidos" });
		}

		public void Dispose()
		{
			host.Abort();
		}

		[Fact]
		public void ProgramLogin_AcceptsTheUserAndHandsOnTheRefusal()
		{
			object datos;
			string error;
			Assert.Equal(0, cliente.ProgramLogin(new object[] { "ana", "secreto" }, out datos, out error));
			Assert.Equal(new object[] { "ana" }, datos);
			Assert.Equal(1, cliente.ProgramLogin(new object[] { "ana", "mala" }, out datos, out error));
			Assert.Equal("El servidor rechaza el ingreso del usuario ana", error);
		}

		[Fact]
		public void AS_GetRecords_SendsTheRequestAndHandsBackParamsEmpty()
		{
			int registros;
			object parametros = new object[] { 7, "x" };
			object propietario = null;
			object respuesta = servidor.AS_GetRecords("Clientes", 5, out registros, 0, "SELECT 1", ref parametros, ref propietario);
			Assert.Equal(5, registros);
			Assert.Equal(new object[] { "Clientes", "SELECT 1", 7, "x" }, respuesta);
			Assert.Equal("", parametros);
		}

		[Fact]
		public void AS_ApplyUpdates_ReturnsDBNullForANullReply()
		{
			int errores;
			object propietario = null;
			Assert.Equal(DBNull.Value, servidor.AS_ApplyUpdates("Clientes", new object[] { 1, 2 }, 0, out errores, ref propietario));
			Assert.Equal(0, errores);
			Assert.Equal(new object[] { 1, 2 }, propietario);
			// Mono reports the connection that the restart dropped as a timeout, which is not resent.
			host.Abort();
			host = Iniciar("secreto");
			int llamadas = MadicServer.MadicServer.Llamadas.Count;
			COMException ex = Assert.Throws<COMException>(() => servidor.AS_ApplyUpdates("Clientes", new object[] { 1, 2 }, 0, out errores, ref propietario));
			Assert.StartsWith("System.TimeoutException", ex.Message);
			Assert.Equal(llamadas, MadicServer.MadicServer.Llamadas.Count);
		}

		[Fact]
		public void AS_DataRequest_ReturnsTheServersData()
		{
			Assert.Equal(new object[] { "a", 2 }, servidor.AS_DataRequest("Clientes", new object[] { "a", 2 }));
		}

		[Fact]
		public void AS_GetProviderNames_ListsTheServersProviders()
		{
			// The providers given to Iniciar, joined by commas.
			Assert.Equal("Clientes,Pedidos", servidor.AS_GetProviderNames());
		}

		[Fact]
		public void AS_GetParams_ReturnsTheServersParams()
		{
			object propietario = "p";
			Assert.Equal(new object[] { "Pedidos", "p" }, servidor.AS_GetParams("Pedidos", ref propietario));
		}

		[Fact]
		public void AS_RowRequest_ReturnsTheServersRow()
		{
			object propietario = null;
			Assert.Equal(new object[] { 3 }, servidor.AS_RowRequest("Pedidos", new object[] { 3 }, 1, ref propietario));
		}

		[Fact]
		public void AS_Execute_HandsBackTheServersParams()
		{
			object parametros = null;
			object propietario = null;
			servidor.AS_Execute("Pedidos", "DELETE", ref parametros, ref propietario);
			Assert.Equal("DELETE", parametros);
		}

		[Fact]
		public void Generic_ReturnsTheServersAnswer()
		{
			object salida;
			// Generic echoes its input and returns its length, 2.
			Assert.Equal(2, cliente.Generic(new object[] { "a", "b" }, out salida));
			Assert.Equal(new object[] { "a", "b" }, salida);
		}

		[Fact]
		public void BuscarFechaServidor_ReturnsTheServersClock()
		{
			// Server and test share one clock, so a one-minute window on either side is enough.
			Assert.InRange(cliente.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
		}

		[Fact]
		public void ActualizarSalidas_ReachesTheServer()
		{
			cliente.ActualizarSalidas("PRG01");
			// Registrar logs "operation(args)" with the arguments joined by ", ".
			Assert.Contains("ActualizarSalidas(PRG01)", MadicServer.MadicServer.Llamadas);
		}

		[Fact]
		public void BuscarPathProgramaArreglo_ReturnsTheServersPath()
		{
			object salida;
			cliente.BuscarPathProgramaArreglo(new object[] { "PRG01" }, "p", "T", "U1", out salida);
			Assert.Equal(new object[] { "PRG01", "p", "T", "U1" }, salida);
		}

		[Fact]
		public void GenerarRMT_ReturnsTheServersAnswer()
		{
			Assert.Equal(3, cliente.GenerarRMT(new object[] { 1, 2, 3 }));
		}

		[Fact]
		public void AsignaEmpresa_ReachesTheServer()
		{
			cliente.AsignaEmpresa(new object[] { "EMP9" });
			Assert.Contains("AsignaEmpresa([EMP9])", MadicServer.MadicServer.Llamadas);
		}

		[Fact]
		public void EjecutarSQL_ReturnsTheServersAnswer()
		{
			object salida;
			string error;
			// EjecutarSQL echoes its input and returns its length, 1.
			Assert.Equal(1, cliente.EjecutarSQL(new object[] { "SELECT 1" }, out salida, out error));
			Assert.Equal(new object[] { "SELECT 1" }, salida);
			Assert.Equal("", error);
			// Mono reports the connection that the restart dropped as a timeout, which is not resent.
			host.Abort();
			host = Iniciar("secreto");
			int llamadas = MadicServer.MadicServer.Llamadas.Count;
			COMException ex = Assert.Throws<COMException>(() => cliente.EjecutarSQL(new object[] { "UPDATE" }, out salida, out error));
			Assert.StartsWith("System.TimeoutException", ex.Message);
			Assert.Equal(llamadas, MadicServer.MadicServer.Llamadas.Count);
		}

		[Fact]
		public void Dispose_ClosesTheChannel()
		{
			madic.Dispose();
			COMException ex = Assert.Throws<COMException>(() => cliente.BuscarFechaServidor());
			Assert.Contains("ObjectDisposedException", ex.Message);
		}

		[Fact]
		public void DBNullInputs_AreSentAsOneEmptyString()
		{
			int registros;
			object parametros = DBNull.Value;
			object propietario = null;
			// The reply { "Clientes", "", "" } shows that the null CommandText arrives as "", and
			// DBNull Params as a one-element array { "" }.
			Assert.Equal(new object[] { "Clientes", "", "" }, servidor.AS_GetRecords("Clientes", 1, out registros, 0, null, ref parametros, ref propietario));
			Assert.Equal("", parametros);
			Assert.Equal(new object[] { "" }, servidor.AS_DataRequest("Clientes", DBNull.Value));
			object salida;
			Assert.Equal(1, cliente.Generic(DBNull.Value, out salida));
			Assert.Equal(new object[] { "" }, salida);
		}

		[Fact]
		public void ServerFault_ReachesTheCallerAsCOMException()
		{
			int registros;
			object parametros = DBNull.Value;
			object propietario = null;
			// "Nominas" is not among the providers, so Proveedor faults. The fault text reaches
			// the caller unchanged as the COMException message.
			COMException ex = Assert.Throws<COMException>(() => servidor.AS_GetRecords("Nominas", 1, out registros, 0, "", ref parametros, ref propietario));
			Assert.Equal("El proveedor Nominas no existe en el servidor", ex.Message);
		}

		[Fact]
		public void ServerRestarted_LogsInAgainAndRetries()
		{
			// This restart keeps the same password. KNmMadic logs in again with the credentials it
			// kept and retries. The entry before the last is that ProgramLogin, and the last is
			// the retried AS_GetRecords.
			host.Abort();
			host = Iniciar("secreto");
			int registros;
			object parametros = DBNull.Value;
			object propietario = null;
			Assert.Equal(new object[] { "Pedidos", "", "" }, servidor.AS_GetRecords("Pedidos", 1, out registros, 0, "", ref parametros, ref propietario));
			Assert.Equal("ProgramLogin([ana, secreto])", MadicServer.MadicServer.Llamadas[MadicServer.MadicServer.Llamadas.Count - 2]);
			host.Abort();
			host = Iniciar("otra");
			// Here the re-login is refused, and the refusal text becomes the exception message.
			COMException ex = Assert.Throws<COMException>(() => servidor.AS_GetRecords("Pedidos", 1, out registros, 0, "", ref parametros, ref propietario));
			Assert.Equal("El servidor rechaza el ingreso del usuario ana", ex.Message);
		}

		// Under Mono only the first call after the server went away fails as a TimeoutException,
		// so each of these two cases takes its own test.
		[Fact]
		public void ServerGone_GenericThrowsTheIdleTimeoutText()
		{
			host.Abort();
			object datos;
			COMException ex = Assert.Throws<COMException>(() => cliente.Generic(new object[] { "a" }, out datos));
			// The message ends with the idle-timeout text, whatever the underlying exception.
			Assert.EndsWith("El tiempo de inactividad ha sido superado, por favor ingrese nuevamente", ex.Message);
		}

		[Fact]
		public void ServerGone_ProgramLoginReturnsTheError()
		{
			host.Abort();
			object datos;
			string error;
			// With no server, ProgramLogin still returns 0 and reports the failure only through
			// error.
			Assert.Equal(0, cliente.ProgramLogin(new object[] { "ana", "secreto" }, out datos, out error));
			Assert.NotEmpty(error);
		}
	}
}
