/*
 * Exposes a COM object whose members forward to a session-based WCF service channel and turn the
 * channel's exceptions into COMException for COM callers. Set_Appserver must run first to build
 * the channel, and ProgramLogin then logs in. Both keep their inputs in fields, so
 * InicializaServer can later build a new channel and log in again. AS_ApplyUpdates, AS_GetRecords,
 * AS_DataRequest, AS_GetProviderNames, AS_GetParams, AS_RowRequest and EjecutarSQL reconnect and
 * retry once after a communication failure; the other members report the failure at once. Dispose
 * closes the channel, or aborts it if it has faulted.
 */
using System;
using System.Runtime.InteropServices;
using Midas;
using System.ServiceModel;

using KNmViaesBD.ServiceReference;


namespace KNmViaesBD
{
    /// <summary>
    /// Clase por la cual el aplicativo de VisualBasic se comunica con el servicio del WCF
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [Guid("9FA32EA3-E426-412B-93F4-A7EE111ED2E8")]
    [ProgId("KNmViaesBD.KNmViaes")]
    public class KNmViaes : IKNmViaes, IAppServer, IDisposable
    {
        /// <summary>
        /// Every member calls the service through this channel. It stays null until Set_Appserver
        /// runs, so a call made before that raises a NullReferenceException, which the catch-all
        /// wraps as a COMException.
        /// </summary>
        private IKNmViaesWCF com;
        /// <summary>
        /// Login payload from the last ProgramLogin call. InicializaServer replays it to log in
        /// again on a freshly built channel.
        /// </summary>
        private object g_data_in;
        /// <summary>
        /// Receives the output of a replayed login. It is never read afterwards.
        /// </summary>
        private object g_data_out;
        /// <summary>
        /// Error text from a replayed login. It becomes the COMException message when that login
        /// returns 1.
        /// </summary>
        private string g_Txterror;
        /// <summary>
        /// The two values last passed to Set_Appserver, kept so InicializaServer can build an equal
        /// channel. Both are null if Set_Appserver never ran.
        /// </summary>
        private string g_valueA;
        private string g_valueB;
        /// <summary>
        /// Appended straight after the exception type name when a timeout, or in some members a
        /// communication failure, is reported. For example, a timeout gives
        /// "System.TimeoutException" followed directly by this text.
        /// </summary>
        private string MensajeInactividad = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";


        /// <summary>
        /// A public parameterless constructor lets COM clients create the object through its
        /// ProgId. No channel exists until Set_Appserver is called.
        /// </summary>
        public KNmViaes()
        {
        }

        /// <summary>
        /// Replaces the channel and logs in again with the stored values. Set_Appserver aborts the
        /// old channel, which ends its server session, so the login must run before the failed call
        /// is retried.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_valueA, g_valueB);
            // Only a return of 1 counts as a failed login. ProgramLogin returns 0 when the login
            // itself hits a communication failure or timeout, so no exception is thrown here in
            // that case, and the caller's retry still goes out on the new channel.
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
            {
                throw new COMException(g_Txterror);
            }
        }

        public void Set_Appserver(string valueA, string valueB)
        {
            // The values are stored before the channel is built. If building it throws, the new
            // values are kept while com still points to the previous channel, which is then not
            // aborted.
            g_valueA = valueA;
            g_valueB = valueB;
            // Every call builds a new channel, and later calls go through it. Once it stands, the
            // previous one is aborted, which also ends its session on the server.
            IKNmViaesWCF anterior = com;
            com = new KactusDiscovery.ServiceWrapper<IKNmViaesWCF>(valueA, valueB).Channel;
            if (anterior != null)
                ((IClientChannel)anterior).Abort();
        }

        /// <summary>
        /// A communication failure leads to one reconnect and one retry. An exception thrown by the
        /// retry reaches the caller unwrapped, not as a COMException. A timeout is reported with
        /// MensajeInactividad and not retried, as the server may have applied the delta already.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount,ref object OwnerData)
        {
            object res;
            try
            {
                res = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null result becomes DBNull.Value, so COM callers receive a Null variant rather
                // than an empty one.
                if (res == null)
                    return DBNull.Value;
                else
                    return res;
            }
            catch (FaultException ex)
            {
                // FaultException derives from CommunicationException, so its catch has to come
                // first. Placed below, a fault raised by the server would trigger a reconnect and
                // a second send of the same delta.
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                res = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (res == null)
                    return DBNull.Value;
                else
                    return res;
            }
            catch (TimeoutException ex)
            {
                // The type name and text are joined without a separator, so the message starts
                // with "System.TimeoutException" fused to MensajeInactividad.
                throw new COMException(ex.GetType().FullName + MensajeInactividad);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Normalizes the COM arguments before the call, then retries once after a communication
        /// failure or timeout. An exception thrown by the retry reaches the caller unwrapped.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            // A null CommandText is sent as an empty string.
            if (CommandText == null)
                CommandText = "";

            // A Null variant becomes "" here and is then wrapped below, so the server receives {
            // "" }.
            if (Params is DBNull)
                Params = "";

            object[] realParam;
            // An array is passed as it is, and any other value becomes the sole element of a new
            // array. For example, Params = 5 is sent as { 5 }.
            if (Params is object[] && !(Params is DBNull))
            {
                realParam = (object[])Params;
            }
            else
            {
                realParam = new object[1];
                realParam[0] = Params;
            }

            try
            {
                object res = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref realParam, ref OwnerData);
                // Params is reset to "" after the call, so the caller never sees values that the
                // server writes back into realParam.
                Params = "";
                return res;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                // The retry sends the same normalized CommandText and realParam as the first
                // attempt.
                object res = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref realParam, ref OwnerData);
                Params = "";
                return res;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                object res = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref realParam, ref OwnerData);
                Params = "";
                return res;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] realParam;
            // A Null variant is sent as the one-element array { "" }.
            if (Data is DBNull)
            {
                realParam = new object[1];
                realParam[0] = "";
            }
            else
            {
                // This cast runs before the try. A Data value that is neither DBNull nor an object
                // array therefore throws InvalidCastException straight to the caller, not as a
                // COMException.
                realParam = (object[])Data;
            }
            try
            {
                return com.AS_DataRequest(ProviderName, realParam);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_DataRequest(ProviderName, realParam);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + MensajeInactividad);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Retries once only after a communication failure. A timeout is reported with
        /// MensajeInactividad.
        /// </summary>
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
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + MensajeInactividad);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Retries once only after a communication failure. A timeout is reported with
        /// MensajeInactividad.
        /// </summary>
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
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + MensajeInactividad);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Retries once only after a communication failure. A timeout is reported with
        /// MensajeInactividad.
        /// </summary>
        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + MensajeInactividad);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// This member never reconnects. A communication failure is reported with its own message
        /// and no type name, while a timeout gets the type name and MensajeInactividad.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                // Params and OwnerData are passed by reference directly to the channel, so values
                // the server returns reach the caller.
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + MensajeInactividad);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Logs in on the current channel and returns the service's code. InicializaServer treats 1
        /// as failure.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // The payload is stored before the cast, so InicializaServer later replays exactly
                // what the caller passed, even when this attempt fails.
                g_data_in = p_data_in;
                // A non-array input fails here and is rethrown as a COMException carrying only the
                // cast message. A null input passes on as a null array.
                object[] o = (object[])p_data_in;
                object[] res;
                int c = com.ProgramLogin(o, out res, out p_txtError);
                p_data_out = res;
                return c;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // Communication failures and timeouts do not throw here. The method returns 0,
                // sets p_data_out to a boxed 0 and puts the exception message in p_txtError.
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
                throw new COMException(ex.Message);
            }
        }

        /// <summary>
        /// A Null variant is sent as { "" }. This call never reconnects, and communication failures
        /// and timeouts are both reported with MensajeInactividad.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] realParam;
            if (pDataIN is DBNull)
            {
                realParam = new object[1];
                realParam[0] = "";
            }
            else
            {
                // This cast runs before the try. A non-array pDataIN other than DBNull throws
                // InvalidCastException to the caller unwrapped.
                realParam = (object[])pDataIN;
            }

            try
            {
                object[] res;
                int c = com.Generic(realParam, out res);
                pDataOUT = res;
                return c;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + MensajeInactividad);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + MensajeInactividad);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Returns the server's DateTime without reconnecting. From here on, messages put two
        /// spaces between the type name and the text, e.g. "System.TimeoutException", two spaces,
        /// then MensajeInactividad.
        /// </summary>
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
                throw new COMException(ex.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + MensajeInactividad);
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
                // Sends the code without reconnecting. A communication failure or timeout is
                // reported with MensajeInactividad.
                com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + MensajeInactividad);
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
                // The cast is inside the try, so a non-array pArrPrograma surfaces as a
                // COMException whose message begins with System.InvalidCastException.
                object[] pData = (object[])pArrPrograma;
                object[] res;
                com.BuscarPathProgramaArreglo(pData, pStParams, pStTipUsua, pStCodUsua, out res);
                // pDataOUT is set only when the call succeeds, because every failure path throws.
                pDataOUT = res;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + MensajeInactividad);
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
                // As in BuscarPathProgramaArreglo, a failed cast is reported as a COMException
                // with the type name. The service's return value is passed back unchanged.
                object[] pData = (object[])pDataIN;
                return com.GenerarRMT(pData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + MensajeInactividad);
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
                // No reconnect is attempted. A communication failure or timeout ends the call with
                // a COMException carrying MensajeInactividad.
                object[] pData = (object[])pDataIN;
                com.AsignaEmpresa(pData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Retries once after a communication failure, casting pDataIN again on the retry. An
        /// exception thrown by the retry reaches the caller unwrapped. A timeout is reported with
        /// MensajeInactividad and not retried, as the statement may have run on the server already.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT,out string pStError)
        {
            object[] data;
            object[] res;
            int c;
            try
            {
                // The cast is inside the try, so a non-array pDataIN is reported as a COMException
                // with the InvalidCastException type name.
                data = (object[])pDataIN;
                c = com.EjecutarSQL(data, out res,out pStError);
                pDataOUT = res;
                return c;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                data = (object[])pDataIN;
                c = com.EjecutarSQL(data, out res,out pStError);
                pDataOUT = res;
                return c;
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }



        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Releases the channel without clearing com. A later call on this object still reaches the
        /// closed or aborted channel and fails into the catch blocks.
        /// </summary>
        public void Dispose()
        {
            // close cliente
            if (com != null)
            {
                IClientChannel channel = (IClientChannel)com;
                // Calling Close on a faulted WCF channel throws, so a faulted channel is aborted
                // instead. Any other channel is closed normally, which also ends its server
                // session.
                if (channel.State == CommunicationState.Faulted)
                {
                    channel.Abort();
                }
                else
                {
                    channel.Close();
                }
            }
        }
    }
}
