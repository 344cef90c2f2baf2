/*
 * Exposes a remote data service to COM clients by forwarding each call to a WCF channel held in
 * com and turning WCF failures into COMException. Set_Appserver has to run first to build the
 * channel, and ProgramLogin should follow, because its input payload is stored for later replay.
 * When some calls hit a CommunicationException (and, in AS_ApplyUpdates, AS_GetRecords and
 * EjecutarSQL, also a TimeoutException), InicializaServer rebuilds the channel, logs in again with
 * the stored values and repeats the call once. Other methods report network failures and timeouts
 * with the inactivity text in Message.
 */
using System;
using System.Runtime.InteropServices;
using ValreviaDiscovery;
using KNmPaplaBD.ServiceReference;
using System.ServiceModel;
using System.ServiceModel.Channels;

namespace KNmPaplaBD
{    
	// Nombre de la clase: KNmPapla
	// OPCIONES
	[ComVisibleAttribute(true)]
	[Guid("4F3A6592-0BC4-4946-9846-459FACCA79A1")]
	[ClassInterfaceAttribute(ClassInterfaceType.AutoDual), ProgIdAttribute("KNmPaplaBD.KNmPapla")]

    // ReSharper disable once ClassNeverInstantiated.Global
    public class KNmPapla : IKNmPapla, global::Midas.IAppServer, IDisposable
	{

        /// <summary>
        /// Client channel to the session-based service. It stays null until Set_Appserver runs, and
        /// each call to Set_Appserver aborts and replaces it.
        /// </summary>
        ServiceReference.IKNmPaplaWCF com;
        /// <summary>
        /// Inactivity text sent back to COM callers on network failures and timeouts. It is
        /// appended to the exception's full type name, in some methods directly and in others after
        /// two spaces.
        /// </summary>
        private const string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";


		/// <summary>
		/// COM clients create the object through this parameterless constructor. It makes no
		/// connection, so com stays null until Set_Appserver is called.
		/// </summary>
		public KNmPapla()
		{
		}

        /// <summary>
        /// Rebuilds the channel from the stored Set_Appserver values and replays the last
        /// ProgramLogin payload. It only works after both have been called once. It throws, with
        /// the login's error text, when the login does not return 1.
        /// </summary>
        private void InicializaServer()
        {
            // Set_Appserver aborts the current, possibly broken, channel before it creates the new
            // one.
            Set_Appserver(g_servidor, g_puerto);
            // The replay overwrites g_data_out and g_Txterror, and ProgramLogin stores the same
            // g_data_in again.
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) != 1)
	        {
		        // ProgramLogin returns 0 instead of throwing when the reconnect hits a network
		        // failure or timeout, so that failure surfaces here with its message.
		        throw new COMException(g_Txterror);
	        }

        }

		// Metodos de interfaz IKNmPapla

		public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
		{
			
		    // A null result from the service becomes DBNull.Value, which reaches COM callers as a
		    // null variant.
		    object obr;
		    try
		    {
                obr = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
				if (obr == null)
					return DBNull.Value;
				return obr;

            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // Reconnects, logs in again and repeats the call only once. An exception from this
                // retry leaves the method without being turned into a COMException.
                InicializaServer();
                obr = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (obr == null)
                    return DBNull.Value;
                return obr;
            }
            catch (TimeoutException ex)
            {
                // Unlike most AS_ methods, a timeout here also leads to a reconnect and one retry.
                InicializaServer();
                obr = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (obr == null)
                    return DBNull.Value;
                return obr;
            }
            catch (Exception ex)
            {
                // Example: an InvalidCastException with message M gives the text
                // "System.InvalidCastException" immediately followed by M, with no separator.
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
		}

		public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
		{
            object obr;

            // A null CommandText is sent as an empty string.
            if (CommandText == null)
                CommandText = "";
            // DBNull Params is first turned into "", so the next line wraps it into a one-element
            // array.
            if (Params is DBNull)
                Params = "";
            // Example: Params of 5 is sent as {5}, DBNull is sent as {""}, and an object[] is sent
            // unchanged.
            var parametros = Params as object[] ?? new object[] {Params};
		    try
		    {
		     obr = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref parametros, ref OwnerData);
                // The caller always gets Params back as an empty string. Values the service writes
                // into parametros are not copied back.
                Params = "";


                return obr;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                InicializaServer();
                obr = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref parametros, ref OwnerData);
                Params = "";
                return obr;
            }
            catch (TimeoutException ex)
            {
                InicializaServer();
                obr = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref parametros, ref OwnerData);
                Params = "";
                return obr;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }



		}

		public object AS_DataRequest(string ProviderName, object Data)
		{
            // The cast runs outside the try, so a Data value that is neither DBNull nor object[]
            // reaches the caller as an InvalidCastException, not as a COMException. DBNull is sent
            // as {""}.
            var data = !(Data is DBNull) ? (object[])Data : new object[] { "" };

            try
            {
                return com.AS_DataRequest(ProviderName, data);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // Only network failures get one retry after reconnecting. Timeouts fall through to
                // the inactivity message.
                InicializaServer();
                return com.AS_DataRequest(ProviderName, data);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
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
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // Same recovery as AS_DataRequest: one reconnect and retry on network failure, no
                // retry on timeout.
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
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
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // A retry sends the caller's current OwnerData to the service again.
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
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
                // Row is passed through unchanged, and the service handles its type.
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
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
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }

            catch (CommunicationException ex)
            {
                // AS_Execute never retries. A network failure is reported with its own message
                // rather than the inactivity text.
                throw new COMException(ex.Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
		}

        #region metodos internos del sistema

		/// <summary>
		/// Endpoint values from the last Set_Appserver call, kept so InicializaServer can rebuild
		/// the same connection.
		/// </summary>
		private string g_servidor ;
		private string g_puerto ;
        /// <summary>
        /// Creates a new channel on every call and aborts the previous one, which may be broken.
        /// The values are kept so InicializaServer can rebuild the same connection later.
        /// </summary>
        public void Set_Appserver(string valueA, string valueB)
		{
			g_servidor = valueA;
			g_puerto = valueB;

            // Abort drops the old channel at once without a closing exchange, so it also works on
            // a faulted channel, where Close would throw.
            if (com != null)
                ((IClientChannel)com).Abort();
            com = new ServiceWrapper<ServiceReference.IKNmPaplaWCF>(valueA, valueB).Channel;

		}


        /// <summary>
        /// g_data_in holds the last login payload for replay. g_data_out and g_Txterror only
        /// receive the results of that replay.
        /// </summary>
        private object g_data_in;
        private object g_data_out;
        private string g_Txterror;
        public int ProgramLogin(object p_data_in, out object p_data_out, out string  p_txtError)
        {

            
            try
            {
                // Stored before the call, so the payload is kept even when this login fails and
                // will be the one replayed later.
                g_data_in = p_data_in;

                // A non-array payload throws InvalidCastException here. The last catch turns it
                // into a COMException that carries only the message.
                var arr = (object[])p_data_in;
                object[] arr_Out;
                int valorRetorno = com.ProgramLogin(arr, out arr_Out, out p_txtError);
                p_data_out = arr_Out;

                return valorRetorno;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // Network failures and timeouts do not throw. They return 0, set p_data_out to the
                // integer 0 and put the exception text in p_txtError.
                p_data_out = 0;
                p_txtError = ex.Message;
                return 0;
            }
            catch (TimeoutException ex)
            {
                p_data_out = 0;
                p_txtError = ex.Message;
                return 0;
            }
            catch (Exception ex)
            {
                // Unlike the other methods, the message is not prefixed with the exception type
                // name.
                throw new COMException(ex.Message);
            }

        }
        #endregion


        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] arr;

            // DBNull input is sent as {""}. Any other non-array value throws InvalidCastException
            // outside the try.
            if (pDataIN is DBNull)
                arr = new object[] { "" };
            else
                arr = (object[])pDataIN;

            
            try
            {
                object[] arrOut;
                int retorno = com.Generic(arr, out arrOut);
                pDataOUT = arrOut;
                return retorno;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // Generic never reconnects. Both network failures and timeouts report the
                // inactivity message.
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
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
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // In this method and the ones after it, two spaces separate the type name from the
                // message text.
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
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
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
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
                // The cast is inside the try, so a non-array argument is reported as a
                // COMException through the last catch.
                var programas = (object[])pArrPrograma;
                object[] arrOut;
                com.BuscarPathProgramaArreglo(programas, pStParams, pStTipUsua, pStCodUsua, out arrOut);
                pDataOUT = arrOut;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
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
                // Same handling as the other array methods: a wrong input type becomes a
                // COMException, and there is no retry.
                var arr = (object[])pDataIN;
                return com.GenerarRMT(arr);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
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
                // The service gets the array itself, and no result is returned.
                var arr = (object[])pDataIN;
                com.AsignaEmpresa(arr);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            object[] objetos ;
            int retorno;
            try
            {
                objetos = (object[])pDataIN;
                // objetos serves as input and as out target, so after the call it refers to the
                // array the service returned.
                retorno = com.EjecutarSQL(objetos, out objetos, out pStError);
                pDataOUT = objetos;
                return retorno;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }

            catch (CommunicationException)
            {
                // The retry casts pDataIN again instead of reusing objetos, because objetos was
                // also the out target of the failed call.
                InicializaServer();
                var objetos2 = (object[])pDataIN;
                int retorno2 = com.EjecutarSQL(objetos2, out objetos2, out pStError);
                pDataOUT = objetos2;
                return retorno2;
            }
            catch (TimeoutException)
            {
                // Timeouts get the same single reconnect and retry as network failures.
                InicializaServer();
                var objetos2 = (object[])pDataIN;
                int retorno2 = com.EjecutarSQL(objetos2, out objetos2, out pStError);
                pDataOUT = objetos2;
                return retorno2;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        private void OnChannelFaulted(object sender, EventArgs e) {
        }

        /// <summary>
        /// Ends the channel's session. A faulted channel is aborted because Close would throw on
        /// it, and a healthy one is closed normally. com keeps its reference afterwards.
        /// </summary>
        public void Dispose()
        {
            if (com != null)
            {
                if (((IClientChannel)com).State == CommunicationState.Faulted)
                {
                    ((IClientChannel)com).Abort();
                }
                else
                {
                    ((IClientChannel)com).Close();    
                }
            }
        }
    }
}
