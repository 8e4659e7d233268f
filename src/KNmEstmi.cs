/*
 * Exposes a COM-visible object that forwards each COM call to a WCF service channel held in com,
 * covering both the Midas.IAppServer provider calls and the IKNmEstmi operations. Callers must
 * call Set_Appserver first to build the channel, then ProgramLogin to log in. Both store their
 * arguments so InicializaServer can later rebuild the channel and replay the login. Service faults
 * and other errors are rethrown as COMException so COM clients see a failure. Some methods
 * reconnect through InicializaServer and repeat the call once on a lost connection or timeout; the
 * rest rethrow, often with the inactivity text held in Message.
 */
using System;
using System.ServiceModel;
using System.Runtime.InteropServices;
using System.Security;
using System.Timers;

namespace KNmEstmiBD
{
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual), ProgId("KNmEstmiBD.KNmEstmi")]
    [Guid("F0DB8A09-0A33-489A-A426-62AFF4B1E774")]


    public class KNmEstmi : IKNmEstmi, Midas.IAppServer, IDisposable
    {
        /// <summary>
        /// Stays null until Set_Appserver runs, so any forwarding method called before that fails
        /// with a NullReferenceException, which the catch-all turns into a COMException.
        /// </summary>
        private KNmEstmiBD.ServiceReference.IAppServerWcf com;
        /// <summary>
        /// Appended after the exception type name when a timeout or lost connection is reported
        /// instead of retried.
        /// </summary>
        private string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        //Variable para la Reconexion
        private object g_data_in;
        private object g_data_out;
        private string g_Txterror;
        /// <summary>
        /// Address kept from the last Set_Appserver call so InicializaServer can build a new
        /// channel to the same server.
        /// </summary>
        private string g_host;
        private string g_port;

        public KNmEstmi()
        {
        }

        /// <summary>
        /// Reconectar con el Servidor por si se perdio la conexion entonces se vuelven a logiar
        /// </summary>
        private void InicializaServer()
        {
            // Order matters: the new channel must exist before the login replay, because
            // ProgramLogin calls through com. If Set_Appserver or ProgramLogin was never called,
            // host, port and login data are null here.
            Set_Appserver(g_host, g_port);
            // Only a result of 1 counts as a failed login. A CommunicationException or
            // TimeoutException inside ProgramLogin makes it return 0, so this check passes and the
            // caller goes on to repeat its call on the new channel.
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
            {
                throw new COMException(g_Txterror);
            }
        }

        /// <summary>
        /// Metodo para asignar los parametros de conexion con el servidor y crear el canal
        /// </summary>
        public void Set_Appserver(string host, string port)
        {
            // Saved before the channel is created so a later reconnect uses the same address.
            g_host = host;
            g_port = port;
            // The previous channel, often faulted after a dropped connection, is aborted before it
            // is replaced; every later call goes through the new channel.
            if (com != null)
            {
                ((IClientChannel)com).Abort();
            }
            // Every forwarding method reads com at call time, so after this assignment they all
            // use the new channel.
            com = new ValreviaDiscovery.ServiceWrapper<KNmEstmiBD.ServiceReference.IAppServerWcf>(host, port).Channel;
            
        }

        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {

            // Catch order matters here and in every method below: FaultException derives from
            // CommunicationException, so it is caught first and reported as a server error rather
            // than treated as a lost connection.
            try
            {
                var Data = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null result is replaced by DBNull.Value before it goes back to the COM caller.
                if (Data == null)
                {
                    return DBNull.Value;
                }
                else {
                    return Data;
                }
            }
            catch (FaultException ex)
            {
                
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                // Reconnect, log in again and repeat the call once. An exception from this repeat
                // is not caught by the handlers below and leaves the method unwrapped.
                InicializaServer();
                var Data = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (Data == null)
                {
                    return DBNull.Value;
                }
                else
                {
                    return Data;
                }
            }
            catch (TimeoutException)
            {
                // A timeout is handled like a dropped connection: reconnect, log in, repeat once,
                // with the same null-to-DBNull mapping.
                InicializaServer();
                var Data = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (Data == null)
                {
                    return DBNull.Value;
                }
                else
                {
                    return Data;
                }
            }
            catch (Exception ex)
            {
                
                // Any other exception becomes a COMException whose message is the full type name
                // directly followed by the exception's own message, with no separator.
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            // The service is never sent a null command text; null becomes an empty string.
            if (CommandText == null)
            {
                CommandText = "";
            }

            // DBNull from a COM caller with no parameters becomes an empty string, which the next
            // step wraps into a one-element array.
            if (Params is DBNull)
            {
                Params = "";
            }

            object[] Prms = null;

            // The service takes an object[]. An array is passed through as it is; any other value
            // is wrapped, so 5 becomes {5} and DBNull ends up as a one-element array holding an
            // empty string.
            if (Params is object[])
            {
                Prms = (object[])Params;
            }
            else
            {
                Prms = new object[1];
                Prms[0] = Params;
            }
            
        try
            {
                var Data = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref Prms, ref OwnerData);
                // The parameter array the service hands back through ref is not returned; the
                // caller's Params is reset to an empty string.
                Params = "";
                return Data;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                // Same recovery as AS_ApplyUpdates: reconnect, log in and repeat once, for both
                // lost connections and timeouts.
                InicializaServer();
                var Data = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref Prms, ref OwnerData);
                Params = "";
                return Data;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                var Data = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref Prms, ref OwnerData);
                Params = "";
                return Data;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] p_dat = null;
            // This cast runs before the try block. A Data value that is neither DBNull nor an
            // object[] throws InvalidCastException unwrapped, not as a COMException.
            if (!(Data is DBNull))
            {
                p_dat = (object[])Data;
            }
            else {
                // DBNull is replaced by a one-element array holding an empty string.
                p_dat = new object[1];
                p_dat[0] = "";
            }
            try
            {
                return com.AS_DataRequest(ProviderName, p_dat);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                // Only a lost connection is retried here; a timeout is reported with the
                // inactivity text instead.
                InicializaServer();
                return com.AS_DataRequest(ProviderName, p_dat);
            }
            catch (TimeoutException ex)
            {
                // The message is the type name followed directly by the inactivity text; the
                // timeout's own message is dropped.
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
            catch (CommunicationException)
            {
                // Same policy as AS_DataRequest: repeat once after reconnecting on a lost
                // connection, and report a timeout as inactivity.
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
            catch (CommunicationException)
            {
                // Reconnect and repeat once, on a lost connection only.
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
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                // Reconnect and repeat once, on a lost connection only; a timeout is reported
                // below.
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
                // Unlike the other AS_ methods, a lost connection is not retried; its own message
                // is passed on.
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

        //Login de conexión

        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // Stored before the cast and the call so InicializaServer can replay the same
                // login later, even if this attempt fails.
                g_data_in = p_data_in;
                // The login data must be an object[]. Any other value throws InvalidCastException,
                // which the catch-all wraps as a COMException carrying only its message.
                object[] p_dato = (object[])p_data_in;
                object[] p_dat;
                // The return code is passed through unchanged; InicializaServer treats 1 as a
                // failed login, with p_txtError as the reason.
                int retorno = com.ProgramLogin(p_dato, out p_dat, out p_txtError);
                p_data_out = p_dat;
                return retorno;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // Connection problems do not throw here. The caller gets 0, a boxed zero as output
                // and the exception message as error text.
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

        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] p_dato;
            // This conversion runs outside the try block. DBNull becomes a one-element array
            // holding an empty string; any other non-array value throws InvalidCastException
            // unwrapped.
            if (pDataIN is DBNull)
            {
                p_dato = new object[1];
                p_dato[0] = "";
            }
            else
            {
                p_dato = (object[])pDataIN;
            }
            try
            {
                object[] p_dat;
                int retorno = com.Generic(p_dato, out p_dat);
                pDataOUT = p_dat;
                return retorno;


            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // No reconnect here: a lost connection is reported like a timeout, with the
                // inactivity text after the type name.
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

        //Obtener Fecha del Servidor 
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
                // None of the methods from here to AsignaEmpresa retry. They put two spaces
                // between the type name and the text, for example the full type name, two spaces,
                // then the inactivity message.
                throw new COMException(ex.GetType().FullName +"  " + Message);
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
                // The cast is inside the try, so a wrong argument type becomes a COMException
                // naming InvalidCastException.
                object[] p_dato = (object[])pArrPrograma;
                object[] p_dat;
                com.BuscarPathProgramaArreglo(p_dato, pStParams, pStTipUsua, pStCodUsua,out p_dat);
                pDataOUT = p_dat;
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
                // The return code from the service is passed back unchanged; every failure becomes
                // a COMException without retrying.
                object[] p_dato = (object[])pDataIN;
                return com.GenerarRMT(p_dato);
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
                object[] p_dato = (object[])pDataIN;
                // Nothing is returned, so the caller sees a failure only as a COMException.
                com.AsignaEmpresa(p_dato);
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
            try
            {
                // EjecutarSQL is one of three methods that retry on both lost connections and
                // timeouts. The input is cast again in each handler because locals declared in the
                // try block are out of scope there.
                object[] p_dato = (object[])pDataIN;
                object[] p_dat;
                int p_data = com.EjecutarSQL(p_dato, out p_dat, out pStError);
                pDataOUT = p_dat;
                return p_data;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                // Reconnect and log in again, then run the call once more; an exception from this
                // repeat escapes unwrapped.
                InicializaServer();
                object[] p_dato = (object[])pDataIN;
                object[] p_dat;
                int p_data = com.EjecutarSQL(p_dato, out p_dat, out pStError);
                pDataOUT = p_dat;
                return p_data;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                object[] p_dato = (object[])pDataIN;
                object[] p_dat;
                int p_data = com.EjecutarSQL(p_dato, out p_dat, out pStError);
                pDataOUT = p_dat;
                return p_data;

            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }


        public void Dispose()
        {
            if (com != null)
            {
                // Close on a faulted WCF channel throws, so a faulted channel is aborted instead;
                // if com was never created, nothing is released.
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
