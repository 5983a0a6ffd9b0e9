/*
 * Exposes a WCF service session to COM clients by forwarding the IKNmMadic and IAppServer service
 * methods to the IMadicService channel held in com, and mostly reporting failures as COMException.
 * Set_Appserver must run first to build the channel, and ProgramLogin should run next. Together
 * they record the server, port and login input that InicializaServer replays when a call hits a
 * CommunicationException. Some methods then retry once on the rebuilt channel, while others only
 * report the error. Incoming COM variants are adapted on the way in, so DBNull and single values
 * become the object arrays the contract expects.
 */
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;
using KactusDiscovery;
using KNmMadicBD.ServiceReference;
using Midas;

namespace KNmMadicBD
{
	[Guid("41C7CB34-1C67-40FA-AFE6-5B5DAE214E76")]
	[ProgId("KNmMadicBD.KNmMadic")]
	[ClassInterface(ClassInterfaceType.AutoDual)]
	[ComVisible(true)]
	public class KNmMadic : IKNmMadic, IAppServer, IDisposable
	{
		/// <summary>
		/// Inactivity text used for timeouts, and for some methods also for communication failures,
		/// that are not retried. It follows the exception's full type name; a timeout in
		/// AS_DataRequest, for example, gives "System.TimeoutException" directly followed by this
		/// text with no separator.
		/// </summary>
		private string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
		/// <summary>
		/// Leaves com null until Set_Appserver runs, so that call must come before any service
		/// method.
		/// </summary>
		public KNmMadic()
		{
		}
		//*********************************************************************************************************

		private IMadicService com;
		#region Reconectar con el Servidor
		/// <summary>
		/// Saved connection settings and login input that InicializaServer needs to rebuild the
		/// session; g_data_out and g_Txterror only receive the outputs of a replayed login.
		/// </summary>
		private object g_data_in;
		private object g_data_out;
		private string g_Txterror;
		private string g_servidor;
		private string g_puerto;
		/// <summary>
		/// Rebuilds the channel from the saved server and port, aborting the broken one, then
		/// replays the last login input so the new session gets the same login. A login result of 1
		/// is raised as a COMException with the server's error text; because this runs inside a
		/// caller's catch block, that exception goes straight to the COM caller.
		/// </summary>
		private void InicializaServer()
		{
			this.Set_Appserver(g_servidor, g_puerto);
			if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
			{
				throw new System.Runtime.InteropServices.COMException(g_Txterror);
			}
		}
		#endregion

		#region IKNmMadicBD Members

		/// <summary>
		/// Stores both values for later reconnects and replaces the channel, aborting the old one.
		/// </summary>
		public void Set_Appserver(string servidor, string puerto)
		{
			g_servidor = servidor;
			g_puerto = puerto;
			// Abort drops the old session at once without a closing exchange, and unlike Close it
			// works in any channel state, including Faulted.
			if (com != null)
				((IClientChannel)com).Abort();
			com = new ServiceWrapper<IMadicService>(servidor, puerto).Channel;
		}

		#endregion


		#region IAppServer Members

		/// <summary>
		/// Only a CommunicationException triggers one re-login and a single retry. A timeout is not
		/// retried, as the server may already have applied the delta. A failure during the retry is
		/// not caught and reaches the COM caller unwrapped.
		/// </summary>
		public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
		{
			try
			{
				object local_reponse = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);

				// A null reply becomes DBNull.Value, which COM interop passes to the caller as a
				// Null variant.
				if (local_reponse == null)
				{
					return DBNull.Value;
				}
				else
				{
					return local_reponse;
				}
			}

			catch (System.ServiceModel.FaultException fex)
			{
				// FaultException derives from CommunicationException, so this catch must stay
				// above the next one; a fault raised by the server is reported with its own
				// message and never causes a reconnect.
				throw new COMException(fex.Message);
			}

			catch (CommunicationException)
			{
				this.InicializaServer();
				object local_reponse = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);

				if (local_reponse == null)
				{
					return DBNull.Value;
				}
				else
				{
					return local_reponse;
				}
			}
			catch (TimeoutException tmex)
			{
				throw new COMException(tmex.GetType().FullName + Message);
			}

			catch (Exception ex)
			{
				throw new COMException(ex.GetType().FullName + ex.Message);
			}
		}

		public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
		{
			// A null command is sent as empty text.
			if (CommandText == null)
				CommandText = "";
			if (Params is System.DBNull)
				Params = "";
			// Params always reaches the service as an object array: DBNull becomes [""], a single
			// value such as 5 becomes [5], and an existing object[] is sent unchanged.
			object[] pParams;
			if ((Params is object[]) && !(Params is System.DBNull))
				pParams = (object[]) Params;
			else
			{
				pParams = new object[1];
				pParams[0] = Params;
			}

			try
			{
				object local_reponse = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref pParams, ref OwnerData);
				// Params is overwritten with an empty string on return, so the caller's ref
				// argument never carries back what the service left in pParams.
				Params = "";
				return local_reponse;

			}
				
			catch (System.ServiceModel.FaultException fex)
			{
				throw new COMException(fex.Message);
			}

			catch (CommunicationException)
			{
				this.InicializaServer();
				object local_reponse = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref pParams, ref OwnerData);
				Params = "";
				return local_reponse;
			}
			catch (TimeoutException)
			{
				// Unlike the other IAppServer methods, a timeout here also rebuilds the session
				// and retries once, the same as a communication failure.
				this.InicializaServer();

				object local_reponse = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref pParams, ref OwnerData);
				Params = "";
				return local_reponse;
			}

			catch (Exception ex)
			{
				throw new COMException(ex.GetType().FullName + ex.Message);
			}
		}

		public object AS_DataRequest(string ProviderName, object Data)
		{
			object[] pData;
			// Anything but DBNull is cast to object[] before the try, so a non-array Data raises
			// an InvalidCastException without COMException wrapping; DBNull is sent as [""].
			if (!(Data is System.DBNull))
				pData = (object[])Data;
			else
			{
				pData = new object[1];
				pData[0] = "";
			}

			try
			{
				return com.AS_DataRequest(ProviderName, pData);
			}
			catch (System.ServiceModel.FaultException fex)
			{
				throw new COMException(fex.Message);
			}
			catch (CommunicationException)
			{
				this.InicializaServer();
				return com.AS_DataRequest(ProviderName, pData);
			}
			catch (TimeoutException tmex)
			{
				throw new COMException(tmex.GetType().FullName + Message);
			}
			catch (Exception ex)
			{
				throw new COMException(ex.GetType().FullName + ex.Message);
			}
		}

		public object AS_GetProviderNames()
		{
			try
			{
				return com.AS_GetProviderNames();
			}
			catch (System.ServiceModel.FaultException fex)
			{
				throw new COMException(fex.Message);
			}
			catch (CommunicationException)
			{
				this.InicializaServer();
				return com.AS_GetProviderNames();
			}
			catch (TimeoutException tmex)
			{
				throw new COMException(tmex.GetType().FullName + Message);
			}
			catch (Exception ex)
			{
				throw new COMException(ex.GetType().FullName + ex.Message);
			}
		}

		public object AS_GetParams(string ProviderName, ref object OwnerData)
		{
			try
			{
				return com.AS_GetParams(ProviderName, ref OwnerData);

			}
			catch (System.ServiceModel.FaultException fex)
			{
				throw new COMException(fex.Message);
			}
			catch (CommunicationException)
			{
				this.InicializaServer();
				return com.AS_GetParams(ProviderName, ref OwnerData);
			}
			catch (TimeoutException tmex)
			{
				throw new COMException(tmex.GetType().FullName + Message);
			}
			catch (Exception ex)
			{
				throw new COMException(ex.GetType().FullName + ex.Message);
			}
		}

		public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
		{
			try
			{
				return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
			}
			catch (System.ServiceModel.FaultException fex)
			{
				throw new COMException(fex.Message);
			}
			catch (CommunicationException)
			{
				this.InicializaServer();
				return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
			}

			catch (TimeoutException tmex)
			{
				throw new COMException(tmex.GetType().FullName + Message);
			}

			catch (Exception ex)
			{
				throw new COMException(ex.GetType().FullName + ex.Message);
			}
		}

		public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
		{
			try
			{
				com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
			}
			catch (System.ServiceModel.FaultException fex)
			{
				throw new COMException(fex.Message);
			}
			catch (CommunicationException cex)
			{
				// Execute is never retried: a communication failure is reported with its own
				// message and the command is not sent again.
				throw new COMException(cex.Message);
			}
			catch (TimeoutException tmex)
			{
				throw new COMException(tmex.GetType().FullName + Message);
			}
			catch (Exception ex)
			{
				throw new COMException(ex.GetType().FullName + ex.Message);
			}
		}


		#endregion
		//=======================================================
		//========================Rutinas========================
		//=======================================================
		#region IKNmMadicBD Members

		public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
		{
			try
			{
				// Saved before the call, even if the login then fails, so that InicializaServer
				// replays exactly this input. p_data_in must be an object[]; a wrong type ends in
				// the generic catch as a COMException.
				g_data_in = p_data_in;
				object[] arrayOut;
				int intR = com.ProgramLogin((object[]) p_data_in, out arrayOut, out p_txtError);
				p_data_out = arrayOut;
				return intR;
			}
			catch (System.ServiceModel.FaultException fex)
			{
				throw new COMException(fex.Message);
			}
			catch (CommunicationException cex)
			{
				// Transport failures and timeouts are not thrown. The method instead returns 0,
				// sets p_data_out to the boxed integer 0 and passes the exception text back in
				// p_txtError.
				p_data_out = 0;
				p_txtError = cex.Message;
				return 0;
			}
			catch (TimeoutException tmex)
			{
				p_data_out = 0;
				p_txtError = tmex.Message;
				return 0;
			}
			catch (Exception ex)
			{
				throw new COMException(ex.Message);
			}
		}

		public int Generic(object pDataIN, out object pDataOUT)
		{
			object[] pDataINa;
			// DBNull is sent as [""], and any other value is cast to object[] outside the try, as
			// in AS_DataRequest.
			if (pDataIN is System.DBNull)
			{
				pDataINa = new object[1];
				pDataINa[0] = "";
			}
			else
				pDataINa = (object[])pDataIN;
			try
			{
				object[] arrayOut;
				int intR = com.Generic(pDataINa, out arrayOut);
				pDataOUT = arrayOut;
				return intR;
			}
			catch (System.ServiceModel.FaultException fex)
			{
				throw new COMException(fex.Message);
			}
			catch (CommunicationException cex)
			{
				// No reconnect is attempted here; a lost session is reported with the inactivity
				// text, the same as a timeout.
				throw new COMException(cex.GetType().FullName + Message);
			}
			catch (TimeoutException tmex)
			{
				throw new COMException(tmex.GetType().FullName + Message);
			}
			catch (Exception ex)
			{
				throw new COMException(ex.GetType().FullName + ex.Message);
			}
		}

		public DateTime BuscarFechaServidor()
		{
			try
			{
				return com.BuscarFechaServidor();
			}
			catch (System.ServiceModel.FaultException fex)
			{
				throw new COMException(fex.Message);
			}
			catch (CommunicationException cex)
			{
				// This method and those below it separate the type name from the text with two
				// spaces, while the methods above join them directly.
				throw new COMException(cex.GetType().FullName + "  " + Message);
			}
			catch (TimeoutException tmex)
			{
				throw new COMException(tmex.GetType().FullName + "  " + Message);
			}
			catch (Exception ex)
			{
				throw new COMException(ex.GetType().FullName + "  " + ex.Message);
			}
		}

		public void ActualizarSalidas(string pStCodProg)
		{
			try
			{
				com.ActualizarSalidas(pStCodProg);
			}
			catch (System.ServiceModel.FaultException fex)
			{
				throw new COMException(fex.Message);
			}
			catch (CommunicationException cex)
			{
				throw new COMException(cex.GetType().FullName + "  " + Message);
			}
			catch (TimeoutException tmex)
			{
				throw new COMException(tmex.GetType().FullName + "  " + Message);
			}
			catch (Exception ex)
			{
				throw new COMException(ex.GetType().FullName + "  " + ex.Message);
			}
		}

		public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
		{
			try
			{
				object[] arrayOut;
				// pArrPrograma must be an object[]; the cast sits inside the try, so a wrong type
				// reaches the caller as a COMException whose text begins with the
				// InvalidCastException type name.
				com.BuscarPathProgramaArreglo((object[]) pArrPrograma, pStParams, pStTipUsua, pStCodUsua, out arrayOut);
				pDataOUT = arrayOut;
			}
			catch (System.ServiceModel.FaultException fex)
			{
				throw new COMException(fex.Message);
			}
			catch (CommunicationException cex)
			{
				throw new COMException(cex.GetType().FullName + "  " + Message);
			}
			catch (TimeoutException tmex)
			{
				throw new COMException(tmex.GetType().FullName + "  " + Message);
			}
			catch (Exception ex)
			{
				throw new COMException(ex.GetType().FullName + "  " + ex.Message);
			}
		}

		public int GenerarRMT(object pDataIN)
		{
			try
			{
				return com.GenerarRMT((object[]) pDataIN);
			}
			catch (System.ServiceModel.FaultException fex)
			{
				throw new COMException(fex.Message);
			}
			catch (CommunicationException cex)
			{
				throw new COMException(cex.GetType().FullName + "  " + Message);
			}
			catch (TimeoutException tmex)
			{
				throw new COMException(tmex.GetType().FullName + "  " + Message);
			}
			catch (Exception ex)
			{
				throw new COMException(ex.GetType().FullName + "  " + ex.Message);
			}
		}

		public void AsignaEmpresa(object pDataIN)
		{
			try
			{
				com.AsignaEmpresa((object[]) pDataIN);
			}
			catch (System.ServiceModel.FaultException fex)
			{
				throw new COMException(fex.Message);
			}
			catch (CommunicationException cex)
			{
				throw new COMException(cex.GetType().FullName + "  " + Message);
			}
			catch (TimeoutException tmex)
			{
				throw new COMException(tmex.GetType().FullName + "  " + Message);
			}
			catch (Exception ex)
			{
				throw new COMException(ex.GetType().FullName + "  " + ex.Message);
			}
		}

		public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
		{
			try
			{
				object[] arrayOut;
				int intR = com.EjecutarSQL((object[]) pDataIN, out arrayOut, out pStError);
				pDataOUT = arrayOut;
				return intR;
			}
			catch (System.ServiceModel.FaultException fex)
			{
				throw new COMException(fex.Message);
			}
			catch (CommunicationException)
			{
				// Among the routines in this region, only EjecutarSQL rebuilds the session and
				// retries once on a communication failure; a timeout still raises the inactivity
				// message.
				this.InicializaServer();
				object[] arrayOut;
				int intR = com.EjecutarSQL((object[]) pDataIN, out arrayOut, out pStError);
				pDataOUT = arrayOut;
				return intR;
			}
			catch (TimeoutException tmex)
			{
				throw new COMException(tmex.GetType().FullName + "  " + Message);
			}
			catch (Exception ex)
			{
				throw new COMException(ex.GetType().FullName + "  " + ex.Message);
			}
		}

		#endregion


		#region IDisposable Members



		public void Dispose()
		{

			// Close throws on a faulted WCF channel, so a faulted channel is aborted instead,
			// while any other state is closed normally. Nothing happens if Set_Appserver never
			// created a channel.
			if (com != null)
				if (((IClientChannel)com).State == CommunicationState.Faulted)
				{
					((IClientChannel)com).Abort();
				}
				else
					((IClientChannel)com).Close();

		}
		void OnChannelFaulted(object sender, EventArgs e)
		{
			// The channel has faulted

		}
		#endregion
	}

}
