// Stand-in for the application server, which can't be had here. It answers each operation of
// IMadicService from what it was sent, and prints and keeps a line for each call it receives.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using KactusDiscovery;
using KNmMadicBD.ServiceReference;

namespace MadicServer
{
	[ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
	public class MadicServer : IMadicService
	{
		public static List<string> Llamadas = new List<string>();
		private static string usuario;
		private static string clave;
		private static string[] proveedores;

		public static void Main(string[] args)
		{
			Iniciar(int.Parse(args[0]), args[1], args[2], args.Skip(3).ToArray());
			Thread.Sleep(Timeout.Infinite);
		}

		/// <summary>
		/// Opens the server at net.tcp://localhost:puerto/ and returns its host.
		/// </summary>
		public static ServiceHost Iniciar(int puerto, string pUsuario, string pClave, string[] pProveedores)
		{
			usuario = pUsuario;
			clave = pClave;
			proveedores = pProveedores;
			ServiceHost host = new ServiceHost(typeof(MadicServer));
			KnownTypesSerializerBehavior.ApplyTo(host.AddServiceEndpoint(typeof(IMadicService), new NetTcpBinding(SecurityMode.None), "net.tcp://localhost:" + puerto + "/"));
			host.Open();
			Console.WriteLine("Servidor escuchando en net.tcp://localhost:" + puerto + "/");
			return host;
		}

		private static void Registrar(string operacion, params object[] entradas)
		{
			string linea = operacion + "(" + string.Join(", ", entradas.Select(Texto)) + ")";
			lock (Llamadas)
				Llamadas.Add(linea);
			Console.WriteLine(linea);
		}

		private static string Texto(object valor)
		{
			object[] arreglo = valor as object[];
			return arreglo == null ? Convert.ToString(valor) : "[" + string.Join(", ", arreglo.Select(Texto)) + "]";
		}

		private static void Proveedor(string nombre)
		{
			if (!proveedores.Contains(nombre))
				throw new FaultException("El proveedor " + nombre + " no existe en el servidor");
		}

		public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
		{
			Registrar("AS_ApplyUpdates", ProviderName, Delta, MaxErrors, OwnerData);
			Proveedor(ProviderName);
			ErrorCount = 0;
			OwnerData = Delta;
			return null;
		}

		public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
		{
			Registrar("AS_GetRecords", ProviderName, Count, Options, CommandText, Params, OwnerData);
			Proveedor(ProviderName);
			RecsOut = Count;
			return new object[] { ProviderName, CommandText }.Concat(Params).ToArray();
		}

		public object AS_DataRequest(string ProviderName, object[] Data)
		{
			Registrar("AS_DataRequest", ProviderName, Data);
			Proveedor(ProviderName);
			return Data;
		}

		public object AS_GetProviderNames()
		{
			Registrar("AS_GetProviderNames");
			return string.Join(",", proveedores);
		}

		public object AS_GetParams(string ProviderName, ref object OwnerData)
		{
			Registrar("AS_GetParams", ProviderName, OwnerData);
			Proveedor(ProviderName);
			return new object[] { ProviderName, OwnerData };
		}

		public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
		{
			Registrar("AS_RowRequest", ProviderName, Row, RequestType, OwnerData);
			Proveedor(ProviderName);
			return Row;
		}

		public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
		{
			Registrar("AS_Execute", ProviderName, CommandText, Params, OwnerData);
			Proveedor(ProviderName);
			Params = CommandText;
		}

		public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
		{
			Registrar("ProgramLogin", (object)pDataIN);
			if (pDataIN.Length > 1 && Equals(pDataIN[0], usuario) && Equals(pDataIN[1], clave))
			{
				pDataOUT = new object[] { usuario };
				pStError = "";
				return 0;
			}
			pDataOUT = new object[0];
			pStError = "El servidor rechaza el ingreso del usuario " + pDataIN.FirstOrDefault();
			return 1;
		}

		public int Generic(object[] pDataIN, out object[] pDataOUT)
		{
			Registrar("Generic", (object)pDataIN);
			pDataOUT = pDataIN;
			return pDataIN.Length;
		}

		public DateTime BuscarFechaServidor()
		{
			Registrar("BuscarFechaServidor");
			return DateTime.Now;
		}

		public void ActualizarSalidas(string pStCodProg)
		{
			Registrar("ActualizarSalidas", pStCodProg);
		}

		public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
		{
			Registrar("BuscarPathProgramaArreglo", pArrPrograma, pStParams, pStTipUsua, pStCodUsua);
			pDataOUT = pArrPrograma.Concat(new object[] { pStParams, pStTipUsua, pStCodUsua }).ToArray();
		}

		public int GenerarRMT(object[] pDataIN)
		{
			Registrar("GenerarRMT", (object)pDataIN);
			return pDataIN.Length;
		}

		public void AsignaEmpresa(object[] pDataIN)
		{
			Registrar("AsignaEmpresa", (object)pDataIN);
		}

		public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
		{
			Registrar("EjecutarSQL", (object)pDataIN);
			pDataOUT = pDataIN;
			pStError = "";
			return pDataIN.Length;
		}
	}
}
