/*
 * KNmCinct is a COM-visible adapter that forwards every COM call to an IKNmCinctWCF channel. It
 * turns COM variants into object arrays, turns results back into values COM can hold, and reports
 * service errors as COMException. Set_Appserver creates the channel and stores host and port, and
 * ProgramLogin stores the login input. Later, InicializaServer can rebuild the channel and log in
 * again before repeating a call. Each method handles failure in its own way: some retry after a
 * transport failure, some also retry after a timeout, and the rest only report.
 */
using System;
using System.Runtime.InteropServices;
using KactusDiscovery;
using System.ServiceModel; 

namespace KNmCinctBD
{

    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [Guid("3F3791B6-9245-4441-BC3F-F13ACF778BE5")]
    [ProgId("KNmCinctBD.KNmCinct")]
    public class KNmCinct : IKNmCinct, Midas.IAppServer, IDisposable
    {
        /// <summary>
        /// Replaced by Set_Appserver, which aborts the old one, each time a retry reconnects, so the
        /// channel in use can change between two calls.
        /// </summary>
        private ServiceReference.IKNmCinctWCF com;
        //variables de reintentos
        private object g_data_in;
        /// <summary>
        /// g_data_out and g_Txterror only receive the outputs of the login that InicializaServer
        /// replays. g_data_in holds the input of the last ProgramLogin call.
        /// </summary>
        private object g_data_out;
        private string g_Txterror;
        /// <summary>
        /// Kept by Set_Appserver so that InicializaServer can reconnect to the same endpoint.
        /// </summary>
        private string g_host;
        private string g_port;
        /// <summary>
        /// From IAppServer
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            // FaultException is caught first because it derives from CommunicationException. In
            // this order, a fault reported by the service becomes a COMException with its message,
            // and only transport failures reach the reconnect branch.
            try
            {
                var TRecords = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null result becomes DBNull.Value, which COM interop marshals as a null
                // variant.
                if (TRecords == null)
                {
                    return System.DBNull.Value;
                }
                else
                {
                    return TRecords;
                }
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException) //reintento de coneccion
            {
                // InicializaServer replaces the channel and replays the stored login, then the
                // delta is sent once more. Any exception from this second attempt is raised inside
                // a catch block, so it leaves the method without being wrapped by the handlers
                // below.
                InicializaServer();
                var TRecords = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (TRecords == null)
                {
                    return System.DBNull.Value;
                }
                else
                {
                    return TRecords;
                }
            }
            catch (TimeoutException e)
            {
                // The service may have applied the delta already, so only the session is rebuilt
                // and the delta is not sent again.
                InicializaServer();
                throw new COMException(e.GetType().FullName + InactivityMessage);
            }
            catch (Exception e)
            {
                // Any other exception is reported with its full type name followed directly by its
                // message, with no separator. This includes the NullReferenceException raised when
                // Set_Appserver was never called and com is null.
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText,
                            ref object Params, ref object OwnerData)
        {
            // A null CommandText is sent as an empty string.
            if (CommandText == null)
            {
                CommandText = "";
            }
            // A DBNull Params becomes an empty string, which the next step wraps into a
            // one-element array. For example, DBNull gives { "" }, 5 gives { 5 }, and an existing
            // object[] is passed on as it is.
            if (Params is System.DBNull)
            {
                Params = "";
            }
            object[] p;
            if (Params is object[])
            {
                p = (object[])Params;
            }
            else
            {
                p = new[] { Params };
            }
            try
            {

                var TRecords = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref p, ref OwnerData);
                // After a successful call Params is reset to an empty string, so whatever the
                // service hands back through p never reaches the caller.
                Params = "";
                return TRecords;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                var TRecords = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref p, ref OwnerData);
                Params = "";
                return TRecords;
            }
            catch (TimeoutException) //reintento por timeout
            {
                // Unlike AS_ApplyUpdates, a timeout here also reconnects and repeats the request
                // with the same arguments.
                InicializaServer();
                var TRecords = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref p, ref OwnerData);
                Params = "";
                return TRecords;
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] Datos;
            // Data is cast before the try block, so a value that is neither DBNull nor an object
            // array raises InvalidCastException directly rather than a COMException. A DBNull is
            // sent as { "" }.
            if (!(Data is System.DBNull))
            {
                Datos = (object[])Data;
            }
            else
            {
                Datos = new object[] { "" };
            }
            try
            {
                return com.AS_DataRequest(ProviderName, Datos);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException) //reintento de coneccion
            {
                InicializaServer();
                return com.AS_DataRequest(ProviderName, Datos);
            }
            catch (TimeoutException e)
            {
                // Timeouts are not retried here. The text of the InactivityMessage
                // field is reported instead of the exception text.
                throw new COMException(e.GetType().FullName + InactivityMessage);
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
                // Same pattern as AS_DataRequest: a transport failure reconnects and retries once,
                // and a timeout is only reported.
                return com.AS_GetProviderNames();
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException) //reintento de coneccion
            {
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + InactivityMessage);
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
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException) //reintento de coneccion
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + InactivityMessage);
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
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)//reintento de coneccion
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + InactivityMessage);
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
                // Unlike the other provider calls, this one never retries. Faults and transport
                // failures are both reported with the exception message alone.
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);

            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + InactivityMessage);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // The input is stored before the call so that InicializaServer can replay it after
                // a reconnect, even if this call then fails.
                g_data_in = p_data_in;

                object[] dataOutput;

                // p_data_in must be an object array or null. Any other value throws
                // InvalidCastException, which the last catch reports with its message only.
                var statuscode = com.ProgramLogin((object[])p_data_in, out dataOutput, out p_txtError);

                p_data_out = dataOutput;
                return statuscode;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                // Transport failures and timeouts are not thrown here. The method returns 0, sets
                // p_data_out to the boxed integer 0 and puts the exception message in p_txtError.
                // Because only a return of 1 makes InicializaServer throw, a failed replayed login
                // lets the caller go on to its retry.
                p_data_out = 0;
                p_txtError = e.Message;
                return 0;
            }
            catch (TimeoutException e)
            {
                p_data_out = 0;
                p_txtError = e.Message;
                return 0;
            }
            catch (Exception e)
            {
                throw new COMException(e.Message);
            }
        }

        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] data;
            // Generic never retries. A DBNull input is sent as { "" }, and the cast of any other
            // value happens before the try, so a non-array input raises InvalidCastException
            // unwrapped.
            if (pDataIN is System.DBNull)
            {
                data = new object[] { "" };
            }
            else
            {
                data = (object[])pDataIN;
            }
            try
            {
                object[] pData;
                var iResultado = com.Generic(data, out pData);
                pDataOUT = pData;
                return iResultado;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                // Transport failures and timeouts are both reported with the InactivityMessage
                // text in place of the exception's own message.
                throw new COMException(e.GetType().FullName + InactivityMessage);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + InactivityMessage);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        public DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                // From here on, the wrapped messages put two spaces between the exception type
                // name and the text, unlike the provider calls above.
                throw new COMException(e.GetType().FullName + "  " + InactivityMessage);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + InactivityMessage);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + InactivityMessage);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + InactivityMessage);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                object[] apDataOUT;
                com.BuscarPathProgramaArreglo((object[])pArrPrograma, pStParams, pStTipUsua, pStCodUsua, out apDataOUT);
                pDataOUT = apDataOUT;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + InactivityMessage);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + InactivityMessage);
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
                // Here the cast is inside the try, so a non-array input is reported by the last
                // catch as InvalidCastException with its message.
                return com.GenerarRMT((object[])pDataIN);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + InactivityMessage);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + InactivityMessage);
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
                com.AsignaEmpresa((object[])pDataIN);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + InactivityMessage);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + InactivityMessage);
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
                object[] apDataOUT;
                var Result = com.EjecutarSQL((object[])pDataIN, out apDataOUT, out pStError);
                pDataOUT = apDataOUT;
                return Result;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                // Only a transport failure sends the statement again after reconnecting, and a
                // failure of that second call propagates unwrapped.
                InicializaServer();
                object[] apDataOUT;
                var Result = com.EjecutarSQL((object[])pDataIN, out apDataOUT, out pStError);
                pDataOUT = apDataOUT;
                return Result;
            }
            catch (TimeoutException e)
            {
                // The service may have run the statement already, so it is not sent again.
                InicializaServer();
                throw new COMException(e.GetType().FullName + "  " + InactivityMessage);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        public int Procesar(object pDataIn, out object pDataOut, out string pStError)
        {
            try
            {
                object[] adata;
                var statusCode = com.Procesar((object[])pDataIn, out adata, out pStError);
                pDataOut = adata;
                return statusCode;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                // As in ProgramLogin, a transport failure or timeout returns 0, with pDataOut set
                // to 0 and the message in pStError. Nothing reconnects.
                pDataOut = 0;
                pStError = e.Message;
                return 0;
            }
            catch (TimeoutException e)
            {
                pDataOut = 0;
                pStError = e.Message;
                return 0;
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        public int Progreso(object pDataIn, out object pDataOut, out string pStError)
        {
            try
            {
                object[] adata;
                var statusCode = com.Progreso((object[])pDataIn, out adata, out pStError);
                pDataOut = adata;
                return statusCode;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                // Both transport failures and timeouts reconnect and repeat the call once with the
                // same input.
                InicializaServer();
                object[] apDataOUT;
                var Result = com.Progreso((object[])pDataIn, out apDataOUT, out pStError);
                pDataOut = apDataOUT;
                return Result;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                object[] apDataOUT;
                var Result = com.Progreso((object[])pDataIn, out apDataOUT, out pStError);
                pDataOut = apDataOUT;
                return Result;
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }
        /// <summary>
        /// Instance field used by every method that reports a timeout, and by some that report a
        /// transport failure. In those messages it stands in place of the exception text.
        /// </summary>
        string InactivityMessage = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";


        //Métodos extra para reintentos y poder salir del timeout por estar inactivo
        private void InicializaServer()
        {
            // Reconnects with the host and port from the last Set_Appserver call and logs in again
            // with the last ProgramLogin input. The contract requires a session, so the new
            // channel carries a new one. Both calls must have run before, otherwise null host,
            // port and login data are used.
            Set_Appserver(g_host, g_port);
            // A return of 1 becomes a COMException with the service's error text, which stops the
            // caller's retry. ProgramLogin stores g_data_in again here, so the stored input is
            // unchanged.
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
            {
                throw new COMException(g_Txterror);
            }
        }

        public void Set_Appserver(string host, string port)
        {
            //Guarda variables iniciales

            g_host = host;
            g_port = port;
            //crea la conexion
            if (com != null)
            {
                ((IClientChannel)com).Abort();
            }
            // The old channel is aborted because Abort ends it at once in any state, whereas Close
            // on a faulted channel throws. The new channel comes from a ServiceWrapper built for
            // this host and port.
            com = new ServiceWrapper<ServiceReference.IKNmCinctWCF>(host, port).Channel;
        }
        public void Dispose()
        {
            // Close is only tried when the channel is not faulted, since closing a faulted WCF
            // channel throws; a faulted channel is aborted instead. Nothing happens when
            // Set_Appserver was never called, and com keeps its reference afterwards.
            if (com != null && ((IClientChannel)com).State == CommunicationState.Faulted)
            {
                ((IClientChannel)com).Abort();
            }
            else if (com != null)
            {
                ((IClientChannel)com).Close();
            }
        }

        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }


    }
}
