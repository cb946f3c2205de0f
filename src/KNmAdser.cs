/*
 * Exposes a WCF session service to COM clients by forwarding each IAppServer and IKNmAdser call to
 * the channel held in com. Callers run Set_Appserver and then ProgramLogin first. Until
 * Set_Appserver runs, com is null and every service call fails. InicializaServer later replays the
 * stored endpoint and login input. Each method turns COM variants such as DBNull or single values
 * into the object[] shapes the contract needs, and maps exceptions to COMException. Some methods
 * rebuild the session and retry once after a lost connection or a timeout; the others report the
 * inactivity message instead.
 */
namespace KNmAdserBD
{
    using System;
    using Midas;
    using System.Runtime.InteropServices;

    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [Guid("5519EA89-17D6-4F58-AE5B-148803F4FF7A")]
    [ProgId("KNmAdserBD.KNmAdser")]
    public class KNmAdser : IKNmAdser, IAppServer, System.IDisposable
    {
        /// <summary>
        /// Channel to the service, null until Set_Appserver runs. Each reconnect aborts it and
        /// replaces it with a new channel.
        /// </summary>
        private KNmAdserBD.ServiceReference.IKNmAdserWCF com;
        /// <summary>
        /// Last input given to ProgramLogin, replayed by InicializaServer to open a new session
        /// after a reconnect.
        /// </summary>
        private object g_data_in;
        /// <summary>
        /// These two receive the outputs of a login replayed by InicializaServer. Callers of the
        /// public ProgramLogin get their own out values instead.
        /// </summary>
        private object g_data_out;
        private string g_Txterror;
        /// <summary>
        /// Endpoint arguments from the last Set_Appserver call, passed back to it unchanged on
        /// every reconnect.
        /// </summary>
        private string g_servidor;
        private string g_puerto;

        /// <summary>
        /// Retries once, after InicializaServer, on both a CommunicationException and a
        /// TimeoutException. The retry runs inside the catch block, so an exception it raises
        /// leaves the method as is and is not converted by the later catch clauses.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            object vData;
            try
            {
                vData = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null result is replaced by DBNull.Value, which COM interop marshals as a null
                // variant rather than an empty one.
                if (vData == null)
                {
                    vData = System.DBNull.Value;
                }
                return vData;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                // FaultException derives from CommunicationException, so this clause must precede
                // the next one. Otherwise a fault reported by the service would trigger a
                // reconnect and a second apply of the same Delta.
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                vData = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (vData == null)
                {
                    vData = System.DBNull.Value;
                }
                return vData;
            }
            catch (System.TimeoutException)
            {
                InicializaServer();
                vData = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (vData == null)
                {
                    vData = System.DBNull.Value;
                }
                return vData;
            }
            catch (System.Exception ex)
            {
                // Any other exception, such as a NullReferenceException before Set_Appserver has
                // run, is reported with its type name placed directly before the message.
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            object vData;
            object[] vParam;
            // The contract takes a string here, so a null from COM is replaced by an empty string.
            if (CommandText == null)
            {
                CommandText = "";
            }
            // DBNull becomes an empty string so that the wrapping step below still sends a
            // one-element array. DBNull gives {""}, a single value 7 gives {7}, and an existing
            // object[] is sent as is.
            if (Params is System.DBNull)
            {
                Params = "";
            }
            if (Params is object[])
            {
                vParam = (object[])Params;
            }
            else
            {
                vParam = new object[1];
                vParam[0] = Params;
            }
            try
            {
                vData = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref vParam, ref OwnerData);
                // Params is set to an empty string after the call, so the caller never sees the
                // array the service returns through ref vParam.
                Params = "";
                return vData;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                // Sends the same wrapped vParam again after rebuilding the channel and logging in;
                // a timeout takes the same path below.
                InicializaServer();
                vData = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref vParam, ref OwnerData);
                Params = "";
                return vData;
            }
            catch (System.TimeoutException)
            {
                InicializaServer();
                vData = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref vParam, ref OwnerData);
                Params = "";
                return vData;
            }
            catch (System.Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] vParam;
            // Any Data that isn't DBNull must already be an object[]. The cast runs before the try
            // block, so a mismatched value escapes as an InvalidCastException, not a COMException.
            // DBNull becomes {""}.
            if (!(Data is System.DBNull))
            {
                vParam = (object[])Data;
            }
            else
            {
                vParam = new object[1];
                vParam[0] = "";
            }
            try
            {
                return com.AS_DataRequest(ProviderName, vParam);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                // Only a lost connection is retried here. A timeout is reported with the
                // inactivity message instead of reconnecting.
                InicializaServer();
                return com.AS_DataRequest(ProviderName, vParam);
            }
            catch (System.TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + MensajeInactividad);
            }
            catch (System.Exception ex)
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
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                // Same single retry as AS_DataRequest: a CommunicationException reconnects and
                // repeats the call, while a TimeoutException is not retried.
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (System.TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + MensajeInactividad);
            }
            catch (System.Exception ex)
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
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                // The retry reuses the caller's OwnerData reference after the session has been
                // rebuilt.
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (System.TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + MensajeInactividad);
            }
            catch (System.Exception ex)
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
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                // Same reconnect-and-repeat pattern, passing the same Row and RequestType again.
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (System.TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + MensajeInactividad);
            }
            catch (System.Exception ex)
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
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                // Unlike the other provider calls, AS_Execute never reconnects. A lost connection
                // is passed on with its own message, and a timeout with the inactivity message.
                throw new COMException(ex.Message);
            }
            catch (System.TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + MensajeInactividad);
            }
            catch (System.Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Text used in place of the exception message for timeouts and, in several IKNmAdser
        /// methods, for lost connections. The AS_ methods and Generic append it straight after the
        /// type name; the later methods put two spaces in between.
        /// </summary>
        private string MensajeInactividad = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        /// <summary>
        /// Recreates the channel first and then replays the login, because a session-mode contract
        /// needs a new session before any other call. A login result of 1 is raised as a
        /// COMException carrying the login's error text.
        /// </summary>
        private void InicializaServer()
        {
            // A failed login throws here, so the retrying caller never reaches its second service
            // call.
            Set_Appserver(g_servidor, g_puerto);
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
            {
                throw new COMException(g_Txterror);
            }
        }

        /// <summary>
        /// Storing the arguments before building the channel lets InicializaServer rebuild the same
        /// endpoint later. The earlier channel is aborted, not closed, because after a lost
        /// connection closing it would fail.
        /// </summary>
        public void Set_Appserver(string valueA, string valueB)
        {
            g_servidor = valueA;
            g_puerto = valueB;
            // Skipped on the first call, when com is still null.
            if (com != null)
            {
                ((System.ServiceModel.IClientChannel)com).Abort();
            }
            com = new KactusDiscovery.ServiceWrapper<KNmAdserBD.ServiceReference.IKNmAdserWCF>(valueA, valueB).Channel;
        }

        #region "Propiedades"
        /// <summary>
        /// The input is stored before the call, so a later reconnect replays it even when this
        /// login fails. Connection errors and timeouts return 1, as a refused login does, with the
        /// exception message instead of throwing.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                g_data_in = p_data_in;
                // The cast sits inside the try, so input that isn't an object[] ends as a
                // COMException through the last catch clause.
                object[] vData = (object[])p_data_in;
                object[] vDataTemp;
                int vRetorna = com.ProgramLogin(vData, out vDataTemp, out p_txtError);
                p_data_out = vDataTemp;
                return vRetorna;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                // p_data_out is a boxed integer 0 here, not an array.
                p_data_out = 0;
                p_txtError = ex.Message;
                return 1;
            }
            catch (System.TimeoutException ex)
            {
                p_data_out = 0;
                p_txtError = ex.Message;
                return 1;
            }
            catch (System.Exception ex)
            {
                throw new COMException(ex.Message);
            }
        }

        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] vData;
            // DBNull becomes {""}. Any other input is cast outside the try, so a non-array escapes
            // as an InvalidCastException.
            if (pDataIN is System.DBNull)
            {
                vData = new object[1];
                vData[0] = "";
            }
            else
            {
                vData = (object[])pDataIN;
            }
            try
            {
                object[] vDataTemp;
                int vRetorna = com.Generic(vData, out vDataTemp);
                pDataOUT = vDataTemp;
                return vRetorna;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                // Generic does not reconnect; a lost connection or a timeout is reported only as
                // the inactivity message. com is left as it is, so the next call to a retrying
                // method is the one that rebuilds the session.
                throw new COMException(ex.GetType().FullName + MensajeInactividad);
            }
            catch (System.TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + MensajeInactividad);
            }
            catch (System.Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public System.DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                // From here on, neither a lost connection nor a timeout triggers a reconnect. Both
                // become the inactivity message, with two spaces after the exception type name.
                throw new COMException(ex.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (System.TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (System.Exception ex)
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
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (System.TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (System.Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                // Input that isn't an object[] fails inside the try and is reported as a
                // COMException naming System.InvalidCastException.
                object[] vDato = (object[])pArrPrograma;
                object[] vData;
                com.BuscarPathProgramaArreglo(vDato, pStParams, pStTipUsua, pStCodUsua, out vData);
                // The array from the service is handed back to COM as the variant out value.
                pDataOUT = vData;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (System.TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (System.Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public int GenerarRMT(object pDataIN)
        {
            try
            {
                // As in BuscarPathProgramaArreglo, a wrong input type surfaces through the last
                // catch clause.
                object[] vDato = (object[])pDataIN;
                return com.GenerarRMT(vDato);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (System.TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (System.Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                // The cast is inline inside the try, so a wrong input type is reported the same
                // way as in GenerarRMT.
                com.AsignaEmpresa((object[])pDataIN);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (System.TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (System.Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                object[] vData = (object[])pDataIN;
                object[] vDataTemp;
                int vRetorna = com.EjecutarSQL(vData, out vDataTemp, out pStError);
                pDataOUT = vDataTemp;
                return vRetorna;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                // After reconnecting and logging in again, the same input is cast and sent once
                // more, so pStError and pDataOUT come from this second call. A timeout takes the
                // same path below.
                InicializaServer();
                object[] vData = (object[])pDataIN;
                object[] vDataTemp;
                int vRetorna = com.EjecutarSQL(vData, out vDataTemp, out pStError);
                pDataOUT = vDataTemp;
                return vRetorna;
            }
            catch (System.TimeoutException)
            {
                InicializaServer();
                object[] vData = (object[])pDataIN;
                object[] vDataTemp;
                int vRetorna = com.EjecutarSQL(vData, out vDataTemp, out pStError);
                pDataOUT = vDataTemp;
                return vRetorna;
            }
            catch (System.Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        private void OnChannelFaulted(object sender, System.EventArgs e)
        {
        }

        #region "IDisposable Support"
        public void Dispose()
        {
            // Nothing to release when Set_Appserver was never called.
            if (this.com != null)
            {
                // Close on a faulted channel throws, so a faulted channel is aborted instead. In
                // any other state, Close ends the session in an orderly way.
                if (((System.ServiceModel.IClientChannel)com).State == System.ServiceModel.CommunicationState.Faulted)
                {
                    ((System.ServiceModel.IClientChannel)com).Abort();
                }
                else
                {
                    ((System.ServiceModel.IClientChannel)com).Close();
                }
            }
        }
        #endregion
        #endregion
    }
}
