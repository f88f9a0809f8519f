/*
 * Exposes a COM-visible class that forwards each call from a COM client to a sessionful WCF
 * service through one channel proxy. It converts COM values such as DBNull and boxed arrays into
 * the object[] shapes the service contract expects. Set_Appserver must run first, because it
 * stores host and port and opens the channel that every other method uses. ProgramLogin remembers
 * its input so that InicializaServer can rebuild the channel and log in again after a lost
 * connection. Service faults and transport errors are rethrown as COMException, and several
 * methods instead reconnect and retry once, each with its own rule for timeouts.
 */
using System;
using System.Runtime.InteropServices;
using KactusDiscovery;

 
namespace KNmUnempBD
{
    /// <summary>
    /// COM contract for the non-provider operations. Apart from Set_Appserver, each method mirrors
    /// the service operation of the same name, but takes object where the service takes object[],
    /// so COM clients can pass variants.
    /// </summary>
    [ComVisible(true), Guid("88902335-76A9-43C2-97D3-4D406C09612B")]
    public interface IKNmUnemp
    {
        void Set_Appserver(string valueA, string valueB);
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        int Generic(object pDataIN, out object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(String pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
    }
 
    /// <summary>
    /// Registered for COM under the ProgId below. AutoDual also exposes a dual class interface, so
    /// late-bound and early-bound clients both reach the public methods, including the
    /// Midas.IAppServer ones.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual), Guid("EC6BF46B-120A-48C9-B586-118770451144")]
    [ProgId("KNmUnempBD.KNmUnemp")]
    public class KNmUnemp : IKNmUnemp, Midas.IAppServer, IDisposable
    {
        /// <summary>
        /// Channel proxy for the service. It is null until Set_Appserver runs, and every call below
        /// dereferences it. Set_Appserver and Dispose cast it to IClientChannel to abort or close
        /// it.
        /// </summary>
        ServiceReference.IKNmUnempWCF com;
        /// <summary>
        /// g_data_in holds the last login input given to ProgramLogin and is replayed by
        /// InicializaServer. g_data_out and g_Txterror only receive the results of that replayed
        /// login.
        /// </summary>
        private object g_data_in, g_data_out;
        /// <summary>
        /// Host and port from the last Set_Appserver call, reused when InicializaServer rebuilds
        /// the channel.
        /// </summary>
        private string g_Txterror, g_host, g_port;
        /// <summary>
        /// Text asking the user to log in again. After a timeout or a lost connection it is
        /// appended to the exception type name in place of the exception's own message.
        /// </summary>
        private string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        public KNmUnemp()
        {
        }

        /// <summary>
        /// Rebuilds the channel from the stored host and port and then replays the stored login.
        /// The contract requires a session, and a new channel starts a new one that is not yet
        /// logged in. A login result of 1 becomes a COMException carrying the server's error text.
        /// Any other result lets the caller go on to retry, including the 0 that ProgramLogin
        /// returns on a lost connection.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_host, g_port);
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
                throw new COMException(g_Txterror);
        }

        public void Set_Appserver(string valueA, string valueB)
        {
            // Stored before the channel is built, so a later reconnect reaches the same endpoint.
            g_host = valueA; g_port = valueB;
            ServiceWrapper<ServiceReference.IKNmUnempWCF> c = new ServiceWrapper<ServiceReference.IKNmUnempWCF>(valueA, valueB);
            // The old channel is aborted rather than closed. Aborting drops its session at once,
            // without a close handshake that could fail on a broken connection.
            if (com != null) ((System.ServiceModel.IClientChannel)com).Abort();
            com = c.Channel;
        }

        #region AppServer
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            // FaultException derives from CommunicationException, so its catch must come first in
            // this method and in every method below. Otherwise a fault reported by the server
            // would be handled as a lost connection. TimeoutException is not a
            // CommunicationException and has its own catch.
            try
            {
                var r = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null result becomes DBNull.Value, so the COM caller receives a Null variant.
                if (r == null) return DBNull.Value;
                return r;
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                // Reconnects and retries once. The retry sits outside the try, so a second failure
                // reaches the caller unwrapped instead of as a COMException. A timeout
                // reconnects but is not retried, as the server may already have applied the delta.
                InicializaServer();
                var r = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (r == null) return DBNull.Value;
                return r;
            }
            catch (System.TimeoutException e)
            {
                InicializaServer();
                // The channel is already rebuilt when this error reaches the caller, so the next
                // call runs on a new, logged-in session. No separator is added: the type name runs
                // straight into the message text.
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                // Any other error keeps its own message, prefixed by the full type name with no
                // separator.
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            // A null CommandText is sent as an empty string.
            if (CommandText == null) CommandText = "";
            // DBNull Params becomes an empty string, which the next step wraps as a one-element
            // array, so the service always receives an array.
            if (Params is DBNull) Params = "";

            // An object[] is passed through unchanged, and any other single value is wrapped. For
            // example, Params = 5 is not an object[], so the service receives [5].
            object[] pArrayPar; if (Params is object[] && !(Params is DBNull))
                pArrayPar = (object[])Params;
            else
            {
                pArrayPar = new object[1];
                pArrayPar[0] = Params;
            }

            try
            {
                var r = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref pArrayPar, ref OwnerData);
                // The caller's Params comes back as an empty string. Values the service wrote into
                // pArrayPar are not copied back to it.
                Params = "";
                return r;
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                var r = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref pArrayPar, ref OwnerData);
                Params = "";
                return r;
            }
            catch (System.TimeoutException)
            {
                // Unlike AS_ApplyUpdates and EjecutarSQL, a timeout here reconnects and retries
                // once, just like a lost connection. A failure of either retry reaches the caller
                // unwrapped, because it is thrown from inside a catch block.
                InicializaServer();
                var r = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref pArrayPar, ref OwnerData);
                Params = "";
                return r;
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] pArrayPar;

            // Any Data that is not DBNull must be an object[]. This cast sits before the try, so
            // another type surfaces as an InvalidCastException rather than a COMException.
            if (!(Data is DBNull)) pArrayPar = (object[])Data;
            else
            {
                // DBNull is sent as the placeholder array [""].
                pArrayPar = new object[1];
                pArrayPar[0] = "";
            }

            try
            {
                return com.AS_DataRequest(ProviderName, pArrayPar);
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                // A lost connection triggers a reconnect and one retry. A timeout is only
                // reported, and the channel is left as it is.
                InicializaServer();
                return com.AS_DataRequest(ProviderName, pArrayPar);
            }
            catch (System.TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                // Same policy as AS_DataRequest: one retry on a new session after a lost
                // connection, none after a timeout.
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (System.TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }
        
        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                // One retry on a new session after a lost connection. OwnerData is passed again
                // with whatever value it holds at this point.
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (System.TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                // One retry on a new session after a lost connection. A timeout is reported
                // without reconnecting.
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (System.TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                // Unlike the other provider calls, a lost connection here is neither retried nor
                // followed by a reconnect. The caller only gets the transport error text.
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                throw new COMException(e.Message);
            }
            catch (System.TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }
        #endregion
        
        /// <summary>
        /// Establece una conexión con los parámetros para el uso del WCF.
        /// </summary>
        /// <param name="p_data_in">Arreglo para autenticar.</param>
        /// <param name="p_data_out">Usuario, AppServer, DataSet, LogErrors, BD o Ruta Global.</param>
        /// <param name="p_txtError">Texto del error correspondiente.</param>
        /// <returns>Código del error</returns>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // Saved before the cast and the call, so InicializaServer can replay this login
                // even if this attempt fails.
                g_data_in = p_data_in;
                object[] dataIN = (object[])p_data_in;
                object[] data_out;
                // The service's return code is passed through unchanged. InicializaServer treats 1
                // as a failed login.
                int Return = com.ProgramLogin(dataIN, out data_out, out p_txtError);
                p_data_out = data_out;
                return Return;
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                // A lost connection or a timeout is reported through the out values, with 0 as
                // data and the exception text as the error, instead of being thrown. As a result,
                // InicializaServer raises nothing when its replayed login hits the same failure.
                p_data_out = 0;
                p_txtError = ex.Message;
                return 0;
            }
            catch (System.TimeoutException ex)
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
        /// se comunica con el WCF para la ejecución de los métodos genéricos.
        /// </summary>
        /// <param name="pDataIN">Arreglo que contiene el llamado del método, los parámetros y la ruta.</param>
        /// <param name="pDataOUT">Arreglo que tiene el retorno de acuerdo con el método ejecutado.</param>
        /// <returns>Menos de cero o cero si hay error, de lo contrario el llamado de la función.</returns>
        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] paData;
            // DBNull input becomes the placeholder array [""]. Anything else must be an object[],
            // or the cast throws before the try.
            if (pDataIN is DBNull)
            {
                paData = new object[1];
                paData[0] = "";
            }
            else
                paData = (object[])pDataIN;
            try
            {
                object[] vData;
                int iResult = com.Generic(paData, out vData);
                pDataOUT = vData;
                return iResult;
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                // Generic is never retried. A lost connection or a timeout is reported with the
                // re-login text, and the channel is not rebuilt.
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (System.TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Encargada de buscar la fecha actual del servidor
        /// </summary>
        public DateTime BuscarFechaServidor()
        {
            try
            {
                // The date comes from the service, not from the local clock.
                return com.BuscarFechaServidor();
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                // From here on, the type name and the text are joined by two spaces, e.g. the
                // timeout type name, two spaces, then the re-login text.
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        /// <summary>
        /// Sirve para borrar la tabla tprogsalida, teniendo en cuenta el programa ejecutado en ese momento
        /// </summary>
        /// <param name="pStCodProg">Programa ejecutado</param>
        public void ActualizarSalidas(String pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }
        
        /// <summary>
        /// Encargada de generar el comando CMD para la ejecucion de los programas en formato PDF
        /// </summary>
        /// <param name="pArrPrograma">Arreglo de los parametros de los programas del reporte personalizado</param>
        /// <param name="pStParams">Lo que se busca en la tabla tprogramaop</param>
        /// <param name="pStTipUsua">Tipo de usuario</param>
        /// <param name="pStCodUsua">Codigo de usuario</param>
        /// <param name="pDataOUT">Datos que comprueban si hubo alguna consulta en la tabla tprograma</param>
        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                // Cast inside the try, so an input that is not an array surfaces as a COMException
                // naming InvalidCastException.
                object[] paArrPrograma = (object[])pArrPrograma;
                object[] pResult;
                com.BuscarPathProgramaArreglo(paArrPrograma, pStParams, pStTipUsua, pStCodUsua, out pResult);
                pDataOUT = pResult;
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        public int GenerarRMT(object pDataIN)
        {
            try
            {
                // As in AsignaEmpresa and EjecutarSQL, the cast is inside the try, so a wrong
                // input type becomes a COMException.
                object[] paData = (object[])pDataIN;
                return com.GenerarRMT(paData);
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                object[] paData = (object[]) pDataIN;
                com.AsignaEmpresa(paData);
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                object[] oDataIN = (object[])pDataIN;
                object[] oDatOut;
                // pStError is assigned by the service call. When the call throws, the method
                // throws too and no result is returned.
                int iResult = com.EjecutarSQL(oDataIN, out oDatOut, out pStError);
                pDataOUT = oDatOut;
                return iResult;
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                // Like AS_ApplyUpdates, it reconnects on a lost connection or a timeout and
                // retries once after a lost connection only, as the server may already have run a
                // timed-out statement. The input is cast again because the variables in the try
                // are out of scope here.
                InicializaServer();
                {
                    object[] oDataIN = (object[])pDataIN;
                    object[] oDatOut;
                    int iResult = com.EjecutarSQL(oDataIN, out oDatOut, out pStError);
                    pDataOUT = oDatOut;
                    return iResult;
                }
            }
            catch (System.TimeoutException e)
            {
                // The new session is ready when the error is thrown, and it is up to the caller
                // whether to send the timed-out statement again.
                InicializaServer();
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        #region Miembros de IDisposable
        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Close on a faulted channel throws, so a faulted channel is aborted instead. Otherwise
        /// Close ends the session gracefully. If Set_Appserver never ran, com is null and there is
        /// nothing to release.
        /// </summary>
        public void Dispose() 
        {
            if (com != null)
                if (((System.ServiceModel.IClientChannel)com).State == System.ServiceModel.CommunicationState.Faulted)
                    ((System.ServiceModel.IClientChannel)com).Abort();
                else 
                    ((System.ServiceModel.IClientChannel)com).Close();
        }
        #endregion
    }

}
