/*
 * Forwards calls from a COM client to a session-based WCF service channel. It converts COM
 * variants to and from object arrays, and turns most service failures into COMExceptions.
 * Set_Appserver must run before any other call, because every method goes through com.
 * ProgramLogin records its input so that InicializaServer can rebuild the channel and log in
 * again. On a CommunicationException, AS_ApplyUpdates, AS_GetRecords, AS_DataRequest,
 * AS_GetProviderNames, AS_GetParams, AS_RowRequest and EjecutarSQL reconnect and repeat the call
 * once; the other methods report the failure. Dispose closes the channel, or aborts it when it is
 * faulted.
 */
using System;
using System.Runtime.InteropServices;
using Midas;
using KactusDiscovery;
namespace KNmPlbrsBD
{
	/// <summary>
	/// AutoDual makes COM generate a dual class interface that lists every public member. COM
	/// clients can therefore call through the ProgId by late binding, or through the vtable.
	/// </summary>
	[ComVisible(true)]
	[ProgId("KNmPlbrsBD.KNmPlbrs")]
	[Guid("099F4CDA-88FF-43E7-B60B-BDCA9580FFBB")]
	[ClassInterface(ClassInterfaceType.AutoDual)]
    
	public class KNmPlbrs : IAppServerCom, IAppServer, IDisposable
    {
        /// <summary>
        /// The live service channel. It stays null until Set_Appserver runs, and each reconnect
        /// replaces it. Before that, a call raises NullReferenceException, which the general catch
        /// blocks turn into a COMException.
        /// </summary>
        private ServiceReference.IKNmPlbrsWCF com;
        /// <summary>
        /// Text appended to the exception type name when a call fails by timeout, and in most
        /// methods on a communication failure. It asks the user to sign in again after inactivity.
        /// </summary>
        string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        /// <summary>
        /// Last value passed to ProgramLogin. InicializaServer sends it again so that the rebuilt
        /// session is logged in.
        /// </summary>
        private object g_data_in;
        /// <summary>
        /// Output and error text of the automatic re-login. Each reconnect overwrites them and
        /// nothing else reads them, except the error text that goes into the thrown exception.
        /// </summary>
        private object g_data_out;
        private string g_Txterror;
        /// <summary>
        /// Endpoint values saved by Set_Appserver so that InicializaServer can reopen the same
        /// endpoint.
        /// </summary>
        private string g_Servidor;
        private string g_Servicio;

        /// <summary>
        /// Holds no state yet: the channel exists only after Set_Appserver.
        /// </summary>
        public KNmPlbrs()
        {


        }

        /// <summary>
        /// Reconnects with the endpoint values saved by Set_Appserver and repeats the login with
        /// the last data passed to ProgramLogin. It requires both to have run at least once, and a
        /// login result of 1 is raised as a COMException carrying its error text.
        /// </summary>
        private void InicializaServer()
        {
            // The channel must be rebuilt first, because the login below goes through com.
            Set_Appserver(g_Servidor, g_Servicio);
            // ProgramLogin returns 1 instead of throwing on communication or timeout failures.
            // This check is what turns a failed re-login into an exception; any other return value
            // counts as success.
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
            {
                throw new System.Runtime.InteropServices.COMException(g_Txterror);
            }

        }
        #region Interface

        /// <summary>
        /// Stores the endpoint values for later reconnects and creates a new channel. The previous
        /// channel is aborted.
        /// </summary>
        public void Set_Appserver(string pStServidor, string pStServicio)
        {
            // Abort is used instead of Close, because Close on a faulted WCF channel throws.
            if (com != null)
            {
                ((System.ServiceModel.IClientChannel)com).Abort();
            }
            this.g_Servidor = pStServidor;
            this.g_Servicio = pStServicio;
            // Later code casts this object to IClientChannel, so the proxy returned here must
            // implement that interface.
            this.com = new ServiceWrapper<ServiceReference.IKNmPlbrsWCF>(pStServidor, pStServicio).Channel;
           
        }

        #endregion


        #region Tripper Methods

        /// <summary>
        /// Errors reach the COM caller only as COMException text. The first catch keeps the
        /// server's message; the others prefix it with the exception type name.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            try
            {
                object _result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null result is turned into DBNull.Value, so COM receives a Null variant
                // instead of Empty.
                return (_result == null) ? DBNull.Value : _result;
            }
            catch (System.ServiceModel.FaultException e)
            {
                // FaultException derives from CommunicationException, so this catch must stay
                // before the next one. A fault raised by the server is reported and not retried.
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                // One reconnect and one retry. An exception thrown by the retry itself leaves the
                // method without being turned into a COMException.
                InicializaServer();
                object _result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                return (_result == null) ? DBNull.Value : _result;
            }
            catch (TimeoutException ex)
            {
                // The server may have applied the delta before the timeout, so it is not sent again.
                InicializaServer();
                // The type name and Message are joined with no separator, for example
                // "System.TimeoutException" directly followed by the text.
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Unlike AS_ApplyUpdates, this method also reconnects and repeats the read after a
        /// timeout.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            // A null CommandText becomes an empty string before the call.
            CommandText = (CommandText == null) ? "" : CommandText;
            // DBNull becomes "" and is then wrapped on the next line. For example, DBNull gives
            // {""}, the number 5 gives {5}, and an object[] is passed through unchanged.
            Params = (Params is DBNull) ? "" : Params;
            object[] parametros = (Params is object[]) ? (object[])Params : new object[] { Params };
            try
            {
                // The service may return a changed parametros array through ref. It is discarded:
                // Params is always reset to "" before returning.
                object _result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref parametros, ref OwnerData);
                Params = "";
                return _result;
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {

                // Reconnects and repeats the read with the same, already converted, parametros.
                InicializaServer();
                object _result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref parametros, ref OwnerData);
                Params = "";
                return _result;
            }
            catch (TimeoutException)
            {
                // Re-logins and reads again, because a read can be repeated without side effects
                // on the data.
                InicializaServer();
                object _result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref parametros, ref OwnerData);
                Params = "";
                return _result;
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// AS_DataRequest has no timeout retry; only a communication failure triggers a reconnect.
        /// </summary>
        public object AS_DataRequest(string ProviderName, object Data)
        {
            // DBNull becomes {""}. Any other value must already be an object array; a null Data is
            // cast and passed as null.
            object[] parametros = (!(Data is DBNull)) ? (object[])Data : new object[] { "" };
            try
            {
                // The service result is returned as is, with no DBNull mapping.
                return com.AS_DataRequest(ProviderName, parametros);
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                // One reconnect and retry with the same argument array.
                InicializaServer();
                return com.AS_DataRequest(ProviderName, parametros);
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
        /// <summary>
        /// Takes no arguments, so a repeated call after reconnecting has nothing to rebuild.
        /// </summary>
        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {

                // Re-logins with the stored login data, then asks again.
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

        /// <summary>
        /// OwnerData is passed by ref in both attempts, so the caller sees whatever the service
        /// last wrote into it.
        /// </summary>
        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                // One reconnect and retry, keeping the current OwnerData.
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

        /// <summary>
        /// Row is passed through untouched. Its array shape only matters to the server, which
        /// declares object[] as a known type.
        /// </summary>
        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                // Reconnect and retry once, as in the other read-style methods.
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

        /// <summary>
        /// Communication failures are only reported here, with the exception message and no
        /// reconnect, so a dropped session stays dropped until another method reconnects.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                // Params and OwnerData go by ref straight to the service, with no DBNull
                // conversion.
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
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

        #region Metodos en tripper

        //Proceso cargar Programa
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            // Unlike the other methods, communication and timeout failures are returned as code 1
            // with error text, not thrown. InicializaServer depends on that code.
            try
            {
                // Stored before the cast, so even input that then fails the cast becomes the data
                // for later re-logins.
                g_data_in = p_data_in;
                // The COM caller must pass an array; anything else reaches the last catch as
                // InvalidCastException.
                object[] pData = (object[])p_data_in;
                object[] _result_out;
                int _result = com.ProgramLogin(pData, out _result_out, out p_txtError);
                p_data_out = _result_out;
                return _result;
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                // Sets 0 as the output because the out parameter must be assigned before
                // returning.
                p_data_out = 0;
                p_txtError = e.Message;
                return 1;
            }
            catch (TimeoutException ex)
            {
                p_data_out = 0;
                p_txtError = ex.Message;
                return 1;
            }
            catch (Exception ex)
            {
                // This catch passes only the message on, without the type name that the other
                // methods add.
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
        }

        //Metodo genérico para grabar - Editar Traduccion de Columnas
        public int Generic(object pDataIN, out object pDataOUT)
        {
            // DBNull becomes {""}. Anything else must be an object array, and that cast sits
            // outside the try block.
            object[] pData = (pDataIN is DBNull) ? new object[] { "" } : (object[])pDataIN;
            object[] _result_out = null;
            try
            {
                int _result = com.Generic(pData, out _result_out);
                pDataOUT = _result_out;
                return _result;
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                // Generic does not reconnect; a lost session is reported with the inactivity
                // message.
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + Message);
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


        /// <summary>
        /// From here on, the type name and the text are joined by two spaces.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {
            try
            {
                // The server date is returned directly, so a failure can only surface as an
                // exception.
                return com.BuscarFechaServidor();
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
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



        /// <summary>
        /// Fire-and-forget call with no return value; failures surface only as COMException.
        /// </summary>
        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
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


        /// <summary>
        /// The program array is cast inside the try block, so a wrong type is reported as a
        /// COMException carrying the cast exception's type name.
        /// </summary>
        public void BuscarPathProgramaArreglo(Object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out Object pDataOUT)
        {
            try
            {
                // Only the first argument is converted; the three strings go to the service
                // unchanged.
                Object[] pData = (Object[])pArrPrograma;
                object[] _result_out;
                com.BuscarPathProgramaArreglo(pData, pStParams, pStTipUsua, pStCodUsua, out _result_out);
                pDataOUT = _result_out;
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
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

        /// <summary>
        /// The service's integer result is returned as is; its meaning is defined by the server.
        /// </summary>
        public int GenerarRMT(object pDataIN)
        {
            try
            {
                Object[] pData = (Object[])pDataIN;
                return com.GenerarRMT(pData);
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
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

        /// <summary>
        /// No reconnect path; like GenerarRMT, every failure is reported as a COMException.
        /// </summary>
        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                object[] pData = (Object[])pDataIN;
                com.AsignaEmpresa(pData);
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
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

        /// <summary>
        /// The only method in this group that reconnects and repeats the call on a communication
        /// failure.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                Object[] pData = (Object[])pDataIN;
                object[] pDataOut;
                int _result = com.EjecutarSQL(pData, out pDataOut, out pStError);
                pDataOUT = pDataOut;
                return _result;
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                // After InicializaServer the conversion is redone, because pData belongs to the
                // try block's scope. The statement is then sent once more.
                InicializaServer();
                Object[] pData = (Object[])pDataIN;
                object[] pDataOut;
                int _result = com.EjecutarSQL(pData, out pDataOut, out pStError);
                pDataOUT = pDataOut;
                return _result;
            }
            catch (TimeoutException ex)
            {
                // The server may have run the statement before the timeout, so it is not run again.
                InicializaServer();
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        #endregion

         #region Control de Errores WCF

        private void OnChannelFaulted(object sender, EventArgs e)
        {
           
        }


        #endregion
  
        #region IDisposable Members

        /// <summary>
        /// Leaves com set, so the class does not guard against calls after Dispose.
        /// </summary>
        public void Dispose()
        {
            if (com != null)
            {
                // A faulted channel must be aborted, because Close on it would throw; a healthy
                // one is closed normally.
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
        }


}
