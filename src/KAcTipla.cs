/*
 * Exposes a remote WCF service to COM clients, including Midas.IAppServer callers, by forwarding
 * each call through the channel held in com. Set_Appserver must run before any other call: it
 * builds the channel and stores the server and service names. ProgramLogin stores its input so the
 * session can be rebuilt later. Arguments arrive as Object and are cast or wrapped into object[]
 * before crossing the channel. Service faults and other errors come back to COM as COMException.
 * For some methods, a communication failure or timeout makes InicializaServer rebuild the channel,
 * log in again with the stored data, and retry the call once.
 */
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;

using KactusDiscovery;


using KAcTiplaBD.ServiceReference;

namespace KAcTiplaBD
{
    /// <summary>
    /// COM contract for the non-Midas operations, so clients can bind to these members early. The
    /// fixed Guid is the interface identity that registered clients use, so changing it would break
    /// existing bindings.
    /// </summary>
    [ComVisible(true)]
    [Guid("97D0CC54-7586-4E09-867F-40E782159439")]
    public interface IKAcTipla
    {
        void Set_Appserver(string pStServidor, string pStServicio);
        /// <summary>
        /// Returns the service's login code. The class treats 1 as failure, and transport failures
        /// are also reported as 1 instead of being thrown.
        /// </summary>
        int ProgramLogin(Object p_data_in, out Object p_data_out, out string p_txtError);
        int Generic(Object pDataIN, out Object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        /// <summary>
        /// pArrPrograma must hold an object[] at runtime; the service's array result comes back
        /// through pDataOUT.
        /// </summary>
        void BuscarPathProgramaArreglo(Object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out Object pDataOUT);
        int GenerarRMT(Object pDataIN);
        void AsignaEmpresa(Object pDataIN);
        /// <summary>
        /// pDataIN must hold an object[]. The service's result code, output array and error text
        /// are passed back unchanged.
        /// </summary>
        int EjecutarSQL(Object pDataIN, out Object pDataOUT, out string pStError);
    }

    /// <summary>
    /// AutoDual builds a dual class interface from every public member, including the
    /// Midas.IAppServer methods, so early- and late-bound clients can both call them. The ProgId
    /// lets scripts create the object by name.
    /// </summary>
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [Guid("67EA879B-7E54-461B-A722-0514D00E022D")]
    [ProgId("KAcTiplaBD.KAcTipla")]
    [ComVisible(true)]
    public class KAcTipla : IKAcTipla,Midas.IAppServer, IDisposable
    {
        /// <summary>
        /// WCF channel proxy. It stays null until Set_Appserver runs, so an earlier call raises
        /// NullReferenceException, which the general handlers rethrow as COMException. It is
        /// replaced each time InicializaServer reconnects.
        /// </summary>
        private IKAcTiplaWCF com;

        //Declaracion Propiedades para inicializar servidor
        object g_data_in;
        /// <summary>
        /// Together with g_data_in, these hold the input ProgramLogin last received and the output
        /// and error text of the replayed login inside InicializaServer.
        /// </summary>
        object g_data_out;
        string g_Txterror;

        /// <summary>
        /// Saved by Set_Appserver so InicializaServer can rebuild the channel to the same endpoint
        /// without the COM caller supplying the names again.
        /// </summary>
        string g_StServidor;
        string g_StServicio;

        /// <summary>
        /// Fixed inactivity notice used as the COMException text after timeouts and some
        /// communication failures; the exception's own message is dropped in those cases.
        /// </summary>
        String Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        /// <summary>
        /// COM creation needs a public parameterless constructor. No channel exists yet at this
        /// point.
        /// </summary>
        public KAcTipla()
        {
            
        }

        //Funcion para reconectarse al WS cuando el tiempo de DVPR ha expirado
        private void InicializaServer()
        {
            // The channel is rebuilt before logging in again because a faulted WCF channel cannot
            // be reused. The replayed login then reopens the session that the contract requires.
            Set_Appserver(g_StServidor, g_StServicio);

            // ProgramLogin turns transport failures into a return of 1, so an endpoint that is
            // still unreachable surfaces here as a COMException carrying the transport message.
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
                throw new System.Runtime.InteropServices.COMException(g_Txterror);
        }

        public void Set_Appserver(string pStServidor, string pStServicio)
        {
            g_StServidor = pStServidor;
            g_StServicio = pStServicio;

            // The constructor arguments are the endpoint names, which are stored first so later
            // reconnections use the same values.
            com = new ServiceWrapper<IKAcTiplaWCF>(pStServidor, pStServicio).Channel;

        }

        void OnChannelFaulted(object sender, EventArgs e)
        {
        }
        #region IAppServer Members

#region Procedimiento que comunica lel WS hasta el DVPR los metodos definidos en la interface Midas.IAppServer
        //Procedimiento .Net con parametros entrantes

        public Object AS_ApplyUpdates(string ProviderName, Object Delta, int MaxErrors, out int ErrorCount, ref Object OwnerData)
        {            
            // FaultException derives from CommunicationException, so its handler must come first;
            // otherwise service-side faults would trigger a reconnect and a retry. A failure
            // during the retry inside a catch block is not handled by this try and leaves the
            // method unwrapped.
            try
            {
                Object Resp = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null result is returned as DBNull, which COM interop passes as a VT_NULL
                // variant instead of an empty reference.
                return (Resp == null) ? Convert.DBNull : Resp;
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                InicializaServer();
                Object Resp = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                return (Resp == null) ? Convert.DBNull : Resp;
            }
            catch (TimeoutException ex)
            {
                InicializaServer();
                Object Resp = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                return (Resp == null) ? Convert.DBNull : Resp;
            }
            catch (Exception ex)
            {
                // The type name and the message are concatenated with no separator between them.
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        //Procedimiento .Net con parametros entrantes
        public Object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref Object Params, ref Object OwnerData)
        {
            //Controlamos los parametros para si son nulos o vacios puedan pasar por el WS
            if (CommandText == null)
                CommandText = "";
            // A DBNull Params becomes an empty string, so the value sent is a string. For example,
            // DBNull becomes "", which is then wrapped into [""] below.
            if (Params is DBNull)
                Params = "";

            //Convertimos el objeto a un arreglo de objeto, para poder enviarlo por el WS
            Object[] array_params;
            // An array is passed through as is. Any other value, such as a single parameter, is
            // wrapped as the only element of a one-item array.
            if (Params is object[])
                array_params = (object[])Params;
            else
            {
                array_params = new Object[1];
                array_params[0] = Params;
            }
            
            try
            {
                // The service may update array_params by reference, but that array is not copied
                // back to Params; the caller always gets "" in Params after a successful call.
                Object Resp = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref array_params, ref OwnerData);
                Params = "";//Seteamos al final nuevamente esta variable vacia
                return Resp;
            }
            catch (FaultException exc)
            {
                throw new System.Runtime.InteropServices.COMException(exc.Message);
            }
            catch (CommunicationException exc)
            {
                InicializaServer();
                Object Resp = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref array_params, ref OwnerData);
                Params = "";//Seteamos al final nuevamente esta variable vacia
                return Resp;
            }
            catch (TimeoutException exc)
            {
                InicializaServer();
                Object Resp = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref array_params, ref OwnerData);
                Params = "";//Seteamos al final nuevamente esta variable vacia
                return Resp;
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }                
        }

        //Procedimiento .Net con parametros entrantes
        public Object AS_DataRequest(string ProviderName, Object Data)
        {
            //Convertimos el objeto a un arreglo de objeto, para poder enviarlo por el WS
            Object[] array_data;
            // Any value other than DBNull is cast straight to object[]. This cast runs before the
            // try, so a non-array value leaves as InvalidCastException rather than COMException.
            if (!(Data is DBNull))
                array_data = (object[])Data;
            else
            {
                // For DBNull, the service receives a one-element array holding an empty string.
                array_data = new Object[1];
                array_data[0] = "";
            }
            
            try
            {
                // Only a communication failure is retried after reconnecting; a timeout below is
                // reported without a retry.
                return com.AS_DataRequest(ProviderName, array_data);
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                InicializaServer();
                return com.AS_DataRequest(ProviderName, array_data);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        //Procedimiento del WS
        public object AS_GetProviderNames()
        {
            try
            {
                // Takes no arguments, so the retry after reconnecting repeats the same call
                // unchanged.
                return com.AS_GetProviderNames();
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        //Procedimiento .Net con parametros entrantes
        public Object AS_GetParams(string ProviderName, ref Object OwnerData)
        {
            try
            {
                // OwnerData is passed by reference, so any value the service returns replaces the
                // caller's variant.
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }            
        }

        //Procedimiento .Net con parametros entrantes
        public Object AS_RowRequest(string ProviderName, Object Row, int RequestType, ref Object OwnerData)
        {
            try
            {
                // Row is passed as received, without conversion to an array, unlike Data in
                // AS_DataRequest.
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }     
        }

        //Procedimiento .Net con parametros entrantes
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                // Neither failure kind is retried here. Params and OwnerData go by reference, so
                // the service's updates reach the COM caller.
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

#endregion
#endregion


        //Procedimiento .Net con parametros entrantes
        public int ProgramLogin(Object p_data_in, out Object p_data_out, out string p_txtError)
        {
            try
            {
                // The input is stored before the cast and the call, so even a login that fails
                // becomes the data InicializaServer replays on the next reconnect.
                g_data_in = p_data_in;
                // A value that is not an object[] throws InvalidCastException here, which the last
                // handler turns into COMException.
                object[] array_data_in = (object[])p_data_in;

                Object[] array_data_out;
  
                // No reconnect happens on failure: InicializaServer calls this method itself, so
                // retrying here would re-enter it.
                int Resultado = com.ProgramLogin(array_data_in, out array_data_out, out p_txtError);

                p_data_out = array_data_out;

                return Resultado;
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // Transport failures are reported through the return value and p_txtError instead
                // of being thrown. The caller gets 1 and the exception text.
                p_data_out = 0;
                p_txtError = ex.Message;
                return 1;
            }
            catch (TimeoutException ex)
            {
                // Same contract for timeouts; p_data_out receives the boxed integer 0, not an
                // array.
                p_data_out = 0;
                p_txtError = ex.Message;
                return 1;
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
        }

        //Procedimiento .Net con parametros entrantes
        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] array_data_in;
            // DBNull becomes the one-element array [""]. Any other value must be an object[], and
            // it is cast outside the try, so a bad value escapes as InvalidCastException.
            if (pDataIN is DBNull)
            {
                array_data_in = new object[1];
                array_data_in[0] = "";
            }
            else
                array_data_in = (object[])pDataIN;

            try
            {
                Object[] array_data_out;
                int Resultado = com.Generic(array_data_in, out array_data_out);                
                pDataOUT = array_data_out;

                return Resultado;
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // Unlike AS_GetRecords or EjecutarSQL, a transport failure here is not retried; it
                // becomes a COMException with the type name and the inactivity notice.
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        //Procedimiento del WS
        public System.DateTime BuscarFechaServidor()
        {
            try
            {
                // From here on, the COMException texts put two spaces between the exception type
                // name and the message.
                return com.BuscarFechaServidor();
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        //Procedimiento .Net con parametros entrantes
        public void ActualizarSalidas(string pStCodProg)
        {
       
            try
            {
                // Failures are only wrapped, never retried. The caller must call Set_Appserver or
                // ProgramLogin again to recover the channel.
                com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        //Procedimiento .Net con parametros entrantes
        public void BuscarPathProgramaArreglo(Object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out Object pDataOUT)
        {
            try
            {
                // The cast is inside the try, so a non-array argument comes back as a COMException
                // naming InvalidCastException.
                Object[] array_Programa = (object[])pArrPrograma;

                Object[] array_data_out;
                com.BuscarPathProgramaArreglo(array_Programa, pStParams, pStTipUsua, pStCodUsua, out array_data_out);
                pDataOUT = array_data_out;
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        //Procedimiento .Net con parametros entrantes
        public int GenerarRMT(object pDataIN)
        {
            try
            {
                // Returns the service's integer result unchanged; a non-array input fails in the
                // cast and is wrapped by the last handler.
                Object[] array_data_in = (object[])pDataIN;
                return com.GenerarRMT(array_data_in);
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        //Procedimiento .Net con parametros entrantes
        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                // Same cast-and-forward pattern as GenerarRMT, with no result returned.
                Object[] array_data_in = (object[])pDataIN;
                com.AsignaEmpresa(array_data_in);
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        //Procedimiento .Net con parametros entrantes
        public int EjecutarSQL(Object pDataIN, out Object pDataOUT, out string pStError)
        {
            try
            {
                // The array arrives by reference, and the result code and error text come straight
                // from the service.
                Object[] array_data_in = (object[])pDataIN;
                Object[] array_data_out;
                int Resultado = com.EjecutarSQL(array_data_in, out array_data_out, out pStError);
                pDataOUT = array_data_out;
                return Resultado;
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // The locals declared in the try are out of scope in this catch, so the cast and
                // the output array are repeated before the single retry on the rebuilt channel.
                InicializaServer();
                Object[] array_data_in = (object[])pDataIN;
                Object[] array_data_out;
                int Resultado = com.EjecutarSQL(array_data_in, out array_data_out, out pStError);
                pDataOUT = array_data_out;
                return Resultado;
            }
            catch (TimeoutException ex)
            {
                InicializaServer();
                Object[] array_data_in = (object[])pDataIN;
                Object[] array_data_out;
                int Resultado = com.EjecutarSQL(array_data_in, out array_data_out, out pStError);
                pDataOUT = array_data_out;
                return Resultado;
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Releases the channel: it is aborted if faulted and closed otherwise. Nothing happens
        /// when Set_Appserver was never called.
        /// </summary>
        public void Dispose()
        {
            if (com != null)
            {
                // The cast relies on com being a WCF channel proxy, which implements
                // IClientChannel. Close on a faulted channel throws, so Abort is used in that
                // state.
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
