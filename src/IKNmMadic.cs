/*
 * Declares the COM interface, with a fixed GUID, that COM callers use to reach the service
 * routines. Its methods take and return plain object variants, which the implementation converts
 * to object arrays.
 */
using System;
using System.Runtime.InteropServices;

namespace KNmMadicBD
{
	[Guid("99EE7C5A-3036-4B61-82C8-5129B1F21BD5")]
	[ComVisible(true)]
	public interface IKNmMadic
	{
		/// <summary>
		/// Must be called before any other member, since the implementation creates its connection
		/// here.
		/// </summary>
		void Set_Appserver(string servidor, string puerto);
		int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
		int Generic(object pDataIN, out object pDataOUT);
		DateTime BuscarFechaServidor();
		void ActualizarSalidas(string pStCodProg);
		void BuscarPathProgramaArreglo(Object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out Object pDataOUT);
		int GenerarRMT(object pDataIN);
		void AsignaEmpresa(object pDataIN);
		int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
	}
}
