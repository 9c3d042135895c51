using System;
using System.Runtime.InteropServices;
using KNmOrpreBD.ServiceReference;
using KactusDiscovery;
using System.ServiceModel;
using Midas;

namespace KNmOrpreBD
{
    /// <summary>
    /// COM clients bind to this interface by its GUID, so the GUID and the order of members must
    /// stay as they are once clients are built against them.
    /// </summary>
    [Guid("ECF88B73-8984-4A6E-B478-AA2FD803EB18")]
    [ComVisible(true)]
    public interface IKNmOrpre
    {
        #region Metodos expuestos anteriormente
        /// <summary>
        /// Must be called before any other member, because every call goes through the channel
        /// created here.
        /// </summary>
        void Set_Appserver(string valueA, string valueB);
        /// <summary>
        /// Returns 0 on success and 1 on error, with the error text in p_txtError.
        /// </summary>
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        #endregion

        #region Metodos Web Service
        int Generic(object pDataIN, out object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
        Int32 GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
        #endregion

    }

    /// <summary>
    /// AutoDual exposes the class interface to late- and early-bound COM callers. It implements
    /// IKNmOrpre for the web-service methods and IAppServer for the provider calls. Each method
    /// forwards to the WCF channel and turns failures into COMException, because COM callers cannot
    /// see .NET exception types.
    /// </summary>
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [Guid("661A2D85-4598-48C9-A723-6617B3F15ED4")]
    [ProgId("KNmOrpreBD.KNmOrpre")]
    [ComVisible(true)]
    public class KNmOrpre : IKNmOrpre, IAppServer, IDisposable
    {
        /// <summary>
        /// Comunica con el servidor.
        /// </summary>
        private IKNmOrpreWCF com;
        /// <summary>
        /// Almacena los parametros de session para volveral momento de reconexión.
        /// </summary>
        #region Variables para reinicializar AppServer en Client
        private object g_data_in;
        private object g_data_out;
        private string g_Txterror;
        private string g_server;
        private string g_port;
        private object g_empresa;
        #endregion
        /// <summary>
        /// This text is returned to the COM caller when a call fails through inactivity or a lost
        /// connection and the method does not retry.
        /// </summary>
        private string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        /// <summary>
        /// Constructor de la clase.
        /// </summary>
        public KNmOrpre()
        {
        }
        /// <summary>
        /// Inicializa el servidor ejecuta los 2 metodos que inicilaizan la variable que contiene la conección a base de datos, y asigna de nuevo la empresa.
        /// </summary>
        private void InicializaServer()
        {
            // A new channel is created first because the contract requires a session, so the
            // faulted channel cannot be reused. Login then runs on the new session with the stored
            // arguments.
            Set_Appserver(g_server, g_port);
            // A result of 1 means the server rejected the replayed login. The retry is abandoned
            // and the server's error text is surfaced.
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
            {
                throw new System.Runtime.InteropServices.COMException(g_Txterror);
            }
            // The company of the lost session is assigned to the new one too.
            if (g_empresa != null)
            {
                AsignaEmpresa(g_empresa);
            }
        }
        /// <summary>
        /// Creacion del objeto que contrendrá el despliegue de la conección al servidor.
        /// </summary>
        /// <param name="valueA">Nombre o dirección del servidor.</param>
        /// <param name="valueB">Puerto del servidor.</param>
        public void Set_Appserver(string valueA, string valueB)
        {
            g_server = valueA;
            g_port = valueB;
            // Only the channel is kept; the wrapper object is not stored. The arguments are saved
            // before the channel is built, so a later reconnect uses the same endpoint values.
            // A channel being replaced is aborted, so that it does not stay open.
            if (com != null)
            {
                ((IClientChannel)com).Abort();
            }
            com = new ServiceWrapper<IKNmOrpreWCF>(valueA, valueB).Channel;
        }
        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }
        /// <summary>
        /// Cierra el canal con el servidor.
        /// </summary>
        public void Dispose()
        {
            if (com != null)
            {
                // Close on a faulted WCF channel throws. A faulted channel is therefore aborted,
                // and only a healthy one is closed gracefully.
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
        #region ServiceBroker

        /// <summary>
        /// Applies changes in the DataPacket to the server if any of the Fields are ProviderFlags.
        /// </summary>
        /// <param name="ProviderName">The name of the data provider</param>
        /// <param name="Delta">DataPacket to be applied.</param>
        /// <param name="MaxErrors">The maximum number of errors that should be tolerated while trying to apply the DataPacket. </param>
        /// <param name="OwnerData">Information to be passed to the provider. </param>
        /// <param name="ErrorCount">Returns the number of errors that occured while applying the DataPacket. </param>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            object res;
            try
            {
                // ErrorCount and OwnerData are filled by the service call, so every path that
                // returns must have made the call.
                res = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null result is returned as DBNull.Value so that the COM caller receives a Null
                // variant instead of an empty one.
                if (res == null)
                {
                    return DBNull.Value;
                }
                else
                {
                    return res;
                }

            }
            catch (FaultException exp)
            {
                throw new System.Runtime.InteropServices.COMException(exp.Message);
            }
            catch (CommunicationException)
            {
                // A dropped connection is retried exactly once on a new session. If the retry also
                // fails, the exception leaves this method unwrapped.
                InicializaServer();
                object res1 = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);

                if (res1 == null)
                {
                    return DBNull.Value;
                }
                else
                {
                    return res1;
                }
            }
            catch (TimeoutException exp)
            {
                // A timeout is not retried, because the server may already have applied the
                // delta. The caller gets the exception type followed by the inactivity message.
                throw new System.Runtime.InteropServices.COMException(exp.GetType().FullName + Message);
            }
            catch (Exception exp)
            {
                throw new System.Runtime.InteropServices.COMException(exp.GetType().FullName + exp.Message);
            }
        }

        /// <summary>
        /// Retrieves records from the data provider.
        /// </summary>
        /// <param name="ProviderName">The name of the data provider from which to retrieve the records. </param>
        /// <param name="Count">The maximum number of records to retrieve. </param>
        /// <param name="Options">An integer specifying retrieval options.</param>
        /// <param name="CommandText">String containing the CommandText parameter.</param>
        /// <param name="Params">Array of parameters to be sent to the provider. </param>
        /// <param name="OwnerData">Information to be passed to the provider.</param>
        /// <param name="RecsOut">Returns the number of records retrieved. </param>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            // A null command text is sent as "" instead of null.
            if (CommandText == null)
            {
                CommandText = "";
            }
            // A COM Null in Params becomes "". It is then wrapped below as a single-element array,
            // so DBNull gives { "" }.
            if (Params is System.DBNull)
            {
                Params = "";
            }
            object[] o;
            // The contract requires object[]. An array is passed through as it is, and any other
            // value is wrapped, so 5 becomes { 5 }.
            if (Params is object[])
            {
                o = (object[])Params;
            }
            else
            {
                o = new object[1];
                o[0] = Params;
            }
            try
            {
                object res = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref o, ref OwnerData);
                // Params is reset to "" after the call, so the caller's ref variable never
                // receives the array the service writes back into o.
                Params = "";
                return res;
            }
            catch (FaultException exp)
            {
                throw new System.Runtime.InteropServices.COMException(exp.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                // The retry reuses o, which may already hold values the first call wrote back.
                object res1 = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref o, ref OwnerData);
                Params = "";
                return res1;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                object res1 = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref o, ref OwnerData);
                Params = "";
                return res1;
            }
            catch (Exception exp)
            {
                throw new System.Runtime.InteropServices.COMException(exp.GetType().FullName + exp.Message);
            }
        }

        /// <summary>
        /// Sends arbitrary data to the provider.
        /// </summary>
        /// <param name="ProviderName">The name of the data provider to which to send the data. </param>
        /// <param name="Data">The data to send to the provider.</param>
        /// <returns>A Variant of whatever data is returned from the provider.</returns>
        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] a;
            // A value other than DBNull must already be an object[]. This cast runs outside the
            // try, so another type raises an exception that is not wrapped.
            if (!(Data is System.DBNull))
            {
                a = (object[])Data;
            }
            else
            {
                // DBNull is sent as the one-element array { "" } because the contract takes
                // object[].
                a = new object[1];
                a[0] = "";
            }
            try
            {
                return com.AS_DataRequest(ProviderName, a);
            }
            catch (FaultException exp)
            {
                throw new System.Runtime.InteropServices.COMException(exp.Message);
            }
            catch (CommunicationException)
            {
                // Only connection loss is retried here. A timeout is reported with the inactivity
                // message instead.
                InicializaServer();
                return com.AS_DataRequest(ProviderName, a);
            }
            catch (TimeoutException exp)
            {
                // A timeout is not retried in this method. The caller gets the exception type
                // followed by the inactivity message.
                throw new System.Runtime.InteropServices.COMException(exp.GetType().FullName + Message);
            }
            catch (Exception exp)
            {
                throw new System.Runtime.InteropServices.COMException(exp.GetType().FullName + exp.Message);
            }
        }

        /// <summary>
        /// Retrieves a list of the data provider names.
        /// </summary>
        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (FaultException exp)
            {
                throw new System.Runtime.InteropServices.COMException(exp.Message);
            }
            catch (CommunicationException)
            {
                // The call is retried once after re-establishing the session.
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException exp)
            {
                throw new System.Runtime.InteropServices.COMException(exp.GetType().FullName + Message);
            }
            catch (Exception exp)
            {
                throw new System.Runtime.InteropServices.COMException(exp.GetType().FullName + exp.Message);
            }
        }

        /// <summary>
        /// Retrieves parameters from the provider.
        /// </summary>
        /// <param name="ProviderName">The name of the data provider</param>
        /// <param name="OwnerData">Information to be passed to the provider. Empty Array</param>
        /// <returns>Parameters from the provider.</returns>
        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException exp)
            {
                throw new System.Runtime.InteropServices.COMException(exp.Message);
            }
            catch (CommunicationException)
            {
                // OwnerData is passed by ref to the retry as well, so any value written by the
                // first call is carried into the second.
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException exp)
            {
                throw new System.Runtime.InteropServices.COMException(exp.GetType().FullName + Message);
            }
            catch (Exception exp)
            {
                throw new System.Runtime.InteropServices.COMException(exp.GetType().FullName + exp.Message);
            }
        }

        /// <summary>
        /// Retrieves attributes for a row.
        /// </summary>
        /// <param name="ProviderName">The name of the data provider.</param>
        /// <param name="Row">The Row for which to retrieve values.</param>
        /// <param name="RequestType">Indicates the attributes to be retrieved.</param>
        /// <param name="OwnerData">Array of Variant holding application-specific data you want to send to the server with the row request. </param>
        /// <returns>Attributes of the specified Row.</returns>
        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException exp)
            {
                throw new System.Runtime.InteropServices.COMException(exp.Message);
            }
            catch (CommunicationException)
            {
                // The call is retried once after re-establishing the session.
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException exp)
            {
                throw new System.Runtime.InteropServices.COMException(exp.GetType().FullName + Message);
            }
            catch (Exception exp)
            {
                throw new System.Runtime.InteropServices.COMException(exp.GetType().FullName + exp.Message);
            }
        }

        /// <summary>
        /// Executes a statement using a specified data provider.
        /// </summary>
        /// <param name="ProviderName">The name of the data provider in which to execute the command. </param>
        /// <param name="OwnerData"> List of objects passed from the client's Execute method through to the remote application.</param>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                // No failure is retried here. Every exception reaches the caller as a
                // COMException.
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException exp)
            {
                throw new System.Runtime.InteropServices.COMException(exp.Message);
            }
            catch (CommunicationException exp)
            {
                throw new System.Runtime.InteropServices.COMException(exp.Message);
            }
            catch (TimeoutException exp)
            {
                throw new System.Runtime.InteropServices.COMException(exp.GetType().FullName + Message);
            }
            catch (Exception exp)
            {
                throw new System.Runtime.InteropServices.COMException(exp.GetType().FullName + exp.Message);
            }
        }
        #endregion

        /// <summary>
        /// Login del programa
        /// </summary>
        /// <param name="p_data_in">
        /// p_data_in[0] Nombre programa<para />
        /// p_data_in[1] Tipos de datos:
        /// 1. Informacion del sistema (Encriptado)<para />
        /// 2. Incializacion de aplicaciones (No encriptado)<para />
        /// 3. Combos (No encriptado)<para />
        /// 4. Grids (No encriptado)<para />
        /// 5. Datos Trace de Auditoria (Encriptado)
        /// </param>
        /// <param name="p_data_out">
        /// 1. INFORMACIÓN DEL SISTEMA<para />
        /// p_data_out[0] Dataset<para />
        /// p_data_out[0:0]: FechaServidor<para />
        /// p_data_out[0:1]: Versión<para />
        /// p_data_out[0:2]: Base de datos<para />
        /// 2. DATOS PARA INICIALIZACION DE APLICACION<para />
        /// 3. DATOS PARA COMBOS<para />
        /// 4. RECORDSET PARA GRID<para />
        /// 5. DATOS TRACE DE AUDITORIA
        /// </param>
        /// <param name="p_txtError">Mensaje de error</param>
        /// <returns>
        /// Retorna = 0 (Ejecuto correctamente)<para />
        /// Retorna = 1 (Mensaje de Error)
        /// </returns>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // The input is stored before the call, so InicializaServer can replay this exact
                // login later even if this attempt fails.
                g_data_in = p_data_in;
                // p_data_in must be an object[]. Any other type throws and is reported as a
                // COMException carrying only the message.
                object[] args = (object[])p_data_in;
                object[] p_data_out2;
                int result = com.ProgramLogin(args, out p_data_out2, out p_txtError);
                p_data_out = p_data_out2;
                return result;
            }
            catch (FaultException exp)
            {
                throw new System.Runtime.InteropServices.COMException(exp.Message);
            }
            catch (CommunicationException exp)
            {
                // Connection loss and timeout do not throw here. The method returns 1, the error
                // code, with the exception message in p_txtError and 0 in p_data_out.
                p_data_out = 0;
                p_txtError = exp.Message;
                return 1;
            }
            catch (TimeoutException exp)
            {
                p_data_out = 0;
                p_txtError = exp.Message;
                return 1;
            }
            catch (Exception exp)
            {
                throw new System.Runtime.InteropServices.COMException(exp.Message);
            }
        }

        /// <summary>
        /// Rutina generica, para traerme cursores de todo tipo
        /// </summary>
        /// <param name="pDataIN">
        /// pDataIN(0) Procedimiento<para />
        /// pDataIN(1) Parametros<para />
        /// </param>
        /// <param name="pDataOUT">Cursor Recordset</param>
        /// <returns>0 o 1</returns>
        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] _pDataIN;
            // DBNull is sent as { "" }. Any other value must be an object[].
            if (pDataIN is DBNull)
            {
                _pDataIN = new object[1];
                _pDataIN[0] = "";
            }
            else
            {
                _pDataIN = (object[])pDataIN;
            }
            try
            {
                object[] pDataOUT2;
                int result = com.Generic(_pDataIN, out pDataOUT2);
                pDataOUT = pDataOUT2;
                return result;
            }
            catch (FaultException exp)
            {
                throw new System.Runtime.InteropServices.COMException(exp.Message);
            }
            catch (CommunicationException exp)
            {
                // This method never reconnects. Both connection loss and timeout surface as the
                // inactivity message.
                throw new System.Runtime.InteropServices.COMException(exp.GetType().FullName + Message);
            }
            catch (TimeoutException exp)
            {
                throw new System.Runtime.InteropServices.COMException(exp.GetType().FullName + Message);
            }
            catch (Exception exp)
            {
                throw new System.Runtime.InteropServices.COMException(exp.GetType().FullName + exp.Message);
            }
        }

        /// <summary>
        /// Busca la fecha y hora de la base de datos.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (FaultException exp)
            {
                throw new System.Runtime.InteropServices.COMException(exp.Message);
            }
            catch (CommunicationException exp)
            {
                // The server date is not retried after a failure. Two spaces separate the type
                // name from the message, unlike in the provider methods.
                throw new System.Runtime.InteropServices.COMException(exp.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException exp)
            {
                throw new System.Runtime.InteropServices.COMException(exp.GetType().FullName + "  " + Message);
            }
            catch (Exception exp)
            {
                throw new System.Runtime.InteropServices.COMException(exp.GetType().FullName + "  " + exp.Message);
            }
        }

        /// <summary>
        /// Actualiza si las aplicaciones son ejecutables o html.
        /// </summary>
        /// <param name="pStCodProg">Codigo del programa.</param>
        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                // There is no retry. A lost session is reported with the inactivity message.
                com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException exp)
            {
                throw new System.Runtime.InteropServices.COMException(exp.Message);
            }
            catch (CommunicationException exp)
            {
                throw new System.Runtime.InteropServices.COMException(exp.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException exp)
            {
                throw new System.Runtime.InteropServices.COMException(exp.GetType().FullName + "  " + Message);
            }
            catch (Exception exp)
            {
                throw new System.Runtime.InteropServices.COMException(exp.GetType().FullName + "  " + exp.Message);
            }
        }

        /// <summary>
        /// Busca si las aplicaciones son ejecutables o html.
        /// </summary>
        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                // pArrPrograma must be an object[]. Any other type is reported through the general
                // handler with its type name.
                object[] _pDataA = (object[])pArrPrograma;
                object[] pDataOUT2;
                com.BuscarPathProgramaArreglo(_pDataA, pStParams, pStTipUsua, pStCodUsua, out pDataOUT2);
                pDataOUT = pDataOUT2;
            }
            catch (FaultException exp)
            {
                throw new System.Runtime.InteropServices.COMException(exp.Message);
            }
            catch (CommunicationException exp)
            {
                throw new System.Runtime.InteropServices.COMException(exp.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException exp)
            {
                throw new System.Runtime.InteropServices.COMException(exp.GetType().FullName + "  " + Message);
            }
            catch (Exception exp)
            {
                throw new System.Runtime.InteropServices.COMException(exp.GetType().FullName + "  " + exp.Message);
            }
        }

        /// <summary>
        /// Generar nuevo RMT.
        /// </summary>
        public Int32 GenerarRMT(object pDataIN)
        {
            try
            {
                // pDataIN must be an object[].
                object[] _pDataA = (object[])pDataIN;
                return com.GenerarRMT(_pDataA);
            }
            catch (FaultException exp)
            {
                throw new System.Runtime.InteropServices.COMException(exp.Message);
            }
            catch (CommunicationException exp)
            {
                throw new System.Runtime.InteropServices.COMException(exp.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException exp)
            {
                throw new System.Runtime.InteropServices.COMException(exp.GetType().FullName + "  " + Message);
            }
            catch (Exception exp)
            {
                throw new System.Runtime.InteropServices.COMException(exp.GetType().FullName + "  " + exp.Message);
            }
        }
        /// <summary>
        /// Asigna la empresa a la sessión.
        /// </summary>
        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                // The company is assigned to the current server session.
                object[] _pDataA = (object[])pDataIN;
                com.AsignaEmpresa(_pDataA);
                g_empresa = pDataIN;
            }
            catch (FaultException exp)
            {
                throw new System.Runtime.InteropServices.COMException(exp.Message);
            }
            catch (CommunicationException exp)
            {
                throw new System.Runtime.InteropServices.COMException(exp.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException exp)
            {
                throw new System.Runtime.InteropServices.COMException(exp.GetType().FullName + "  " + Message);
            }
            catch (Exception exp)
            {
                throw new System.Runtime.InteropServices.COMException(exp.GetType().FullName + "  " + exp.Message);
            }
        }


        /// <summary>
        /// Ejecuta una sentencia en el servidor.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            object[] _pDataIN;
            object[] pDataOUT2;
            int result;
            try
            {
                 // pDataIN must be an object[]. The cast is repeated in the retry branch because
                 // the value from the try block is not used there.
                 _pDataIN = (object[])pDataIN;
                 result = com.EjecutarSQL(_pDataIN, out pDataOUT2, out pStError);
                pDataOUT = pDataOUT2;
                return result;
            }
            catch (FaultException exp)
            {
                throw new System.Runtime.InteropServices.COMException(exp.Message);
            }
            catch (CommunicationException)
            {
                // Connection loss reconnects and runs the statement once more.
                InicializaServer();
                 _pDataIN = (object[])pDataIN;
                 result = com.EjecutarSQL(_pDataIN, out pDataOUT2, out pStError);
                pDataOUT = pDataOUT2;

                return result;
            }
            catch (TimeoutException exp)
            {
                // A timeout is not retried, because the server may already have run the
                // statement.
                throw new System.Runtime.InteropServices.COMException(exp.GetType().FullName + "  " + Message);
            }
            catch (Exception exp)
            {
                throw new System.Runtime.InteropServices.COMException(exp.GetType().FullName + "  " + exp.Message);
            }

        }
    }
}
