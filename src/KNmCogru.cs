using System;
using System.Runtime.InteropServices;
using System.ServiceModel;

namespace KNmCogruBD
{
    /// <summary>
    /// Dual class interface with a fixed ProgID and GUID, so COM clients can bind early or late.
    /// Changing either breaks existing registrations.
    /// </summary>
    [ProgId("KNmCogruBD.KNmCogru")]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ComVisible(true)]
    [Guid("901E6AD1-B0BF-42BF-949E-8047F2D5EF43")]
    public class KNmCogru: Midas.IAppServer,IKNmCogru, IDisposable
    {

        /// <summary>
        /// Canal al WCF
        /// </summary>
        ServiceReference.IKNmCogruWCF com;

        /// <summary>
        /// Almacena el Frm recibidido
        /// </summary>
        private object g_data_in;

        /// <summary>
        /// Almacena la Salida al frm
        /// </summary>
        private object g_data_out;
        /// <summary>
        /// Almacena el string de salida si hay errores
        /// </summary>
        private string g_Txterror;
        /// <summary>
        /// Almacena el nombre de la dirección
        /// </summary>
        private string g_nombreDireccion;
        /// <summary>
        /// Almacena la IP/MAquina
        /// </summary>
        private string g_maquina;

        /// <summary>
        /// Mensaje
        /// </summary>
        private string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        #region MIDAS

        /// <summary>
        /// Aplica Actualizaciones al servidor.
        /// </summary>
        /// <param name="ProviderName">Nombre del Provider del query</param>
        /// <param name="Delta">Datos para actualizar</param>
        /// <param name="MaxErrors">Maximos Errores</param>
        /// <param name="ErrorCount">Contador de errores </param>
        /// <param name="OwnerData"> Tag </param>
        /// <returns>Objeto diferente de null si hay alguna salida que escribir</returns>
        public object AS_ApplyUpdates(string ProviderName, Object Delta,
                                      int MaxErrors, out int ErrorCount, ref Object OwnerData)
        {
            try
            {
                Object l_out = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null result goes back to COM as DBNull.Value, so the caller always gets a
                // value it can test.
                if (l_out == null)
                    return DBNull.Value;
                else
                    return l_out;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException )
            {

                // Reconnects, logs in again and sends the same update once more. If this second
                // call fails, the exception leaves the method without COMException wrapping and is
                // not retried.
                InicializaServer();
                Object l_out = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (l_out == null)
                    return DBNull.Value;
                else
                    return l_out;

            }
            catch (TimeoutException ex_Timeout)
            {
                // The server may already have applied the delta, so it is not sent again.
                throw new COMException(ex_Timeout.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                // The type name and the message are joined with no separator between them.
                throw new COMException(e.GetType().FullName + e.Message);
            }

        }

        /// <summary>
        /// Obtiene Registros del servidor
        /// </summary>
        /// <param name="ProviderName">Provider para head del cliente</param>
        /// <param name="Count">Numero de registros</param>
        /// <param name="RecsOut"> Numero de Registros que se devuelen en el folder Recordset. Se espera que sea siempre igual al request.</param>
        /// <param name="Options"> Tipo de data, setencias select. </param>
        /// <param name="CommandText">Asigna un contlo SQL a una sentencia SQL llamando a una función dentro de la aplicación. Si Data sea llamando a un Store Procedure, entonces Command Text es llamada cuando el Store Procedure es actualizado.El Value de Command text es el nombre de la función exactamente como aparece en el .dpr.</param>
        /// <param name="Params"> Asigna o devuelve el valor dinámico de nombre de parámetros del traductor de la counsulta  a la función correspondiente  </param>
        /// <param name="OwnerData"> Asigna o devuelve el contenido de un tag el cual es propio de los usuarios </param>
        /// <returns>Objeto diferente de null si hay alguna salida que escribir</returns>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options,
                                      string CommandText, ref object Params, ref object OwnerData)
        {
            // Null text and DBNull params are normalized before the call, because the contract
            // works with strings and object arrays, not COM nulls.
            if (CommandText == null)
                CommandText = "";
            if (Params is System.DBNull)
                Params = "";

            Object[] arr;
            // A single value that is not an array, including the empty string put in for DBNull
            // above, is wrapped in a one-element array. The WCF contract takes only object[].
            if (Params is Object[] && !(Params is System.DBNull))
                arr = (Object[])Params;
            else
            {
                arr = new object[1];
                arr[0] = Params;
            }
            try
            {
                var l_out = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref arr, ref OwnerData);
                // Params is always handed back to the caller as an empty string. Values the server
                // returns through arr never reach COM.
                Params = "";
                return l_out;
            }
            catch (FaultException l_ex_fault)
            {
                throw new COMException(l_ex_fault.Message);
            }
            catch (CommunicationException )
            {
                // One reconnect and retry, reusing the same arr and CommandText. A failure in the
                // retry is not wrapped.
                InicializaServer();
                var l_out = com.AS_GetRecords(ProviderName, Count,out RecsOut, Options, CommandText, ref arr, ref OwnerData);
                Params = "";
                return l_out;
            }
            catch (TimeoutException )
            {
                InicializaServer();
                var l_out = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref arr, ref OwnerData);
                Params = "";
                return l_out;
            }
            catch (Exception l_ex)
            {
                throw new COMException(l_ex.GetType().FullName + l_ex.Message);
            }

        }

        /// <summary>
        /// Obtiene data, solicitada del servidor
        /// </summary>
        /// <param name="ProviderName">Provider para head del cliente</param>
        /// <param name="Data"> Asigna o devuelve valor(Object) que despues se despliega en la cabezera (Head) de OleData</param>
        /// <returns>Siempre regresa CHR$ Area de datos capturados del servidor </returns>
        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] arr;
            // Anything that is not DBNull is cast straight to object[]. Any other type throws
            // InvalidCastException here, before the try, so it is not turned into a COMException.
            if (!(Data is System.DBNull))
                arr = (Object[])Data;
            else
            {
                arr = new object[1];
                arr[0] = "";
            }
            try
            {
                return com.AS_DataRequest(ProviderName, arr);
            }

            catch (FaultException l_ex_fault)
            {
                throw new COMException(l_ex_fault.Message);
            }
            catch (CommunicationException )
            {
                // Only a communication failure gets one reconnect and retry. A timeout is not
                // retried.
                InicializaServer();
                return com.AS_DataRequest(ProviderName, arr);
            }
            catch (TimeoutException ex_Timeout)
            {

                throw new COMException(ex_Timeout.GetType().FullName + Message);
            }
            catch (Exception l_ex)
            {
                throw new COMException(l_ex.GetType().FullName + l_ex.Message);
            }

        }


        public object AS_GetProviderNames()
        {
            try { return com.AS_GetProviderNames(); }

            catch (FaultException l_ex_fault)
            {
                throw new COMException(l_ex_fault.Message);
            }
            catch (CommunicationException )
            {
                // Reconnects and logs in once, then asks for the provider names again.
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException ex_Timeout)
            {

                throw new COMException(ex_Timeout.GetType().FullName + Message);
            }
            catch (Exception l_ex)
            {
                throw new COMException(l_ex.GetType().FullName + l_ex.Message);
            }
        }

        /// <summary>
        /// Actualiza Parametros q puedan venir de la consulta, es decir despues del GetRecords
        /// </summary>
        /// <param name="ProviderName">Provider para head del cliente</param>
        /// <param name="OwnerData"> Asigna o devuelve el contenido de un tag el cual es propio de los usuarios </param>
        /// <returns>Siempre regresa CHR$ Area de datos </returns>
        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException l_ex_fault)
            {
                throw new COMException(l_ex_fault.Message);
            }
            catch (CommunicationException )
            {
                // Retries with the same OwnerData reference after reconnecting.
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException ex_Timeout)
            {
                throw new COMException(ex_Timeout.GetType().FullName + Message);
            }
            catch (Exception l_ex)
            {
                throw new COMException(l_ex.GetType().FullName + l_ex.Message);
            }
        }

        /// <summary>
        /// Enviar sentencias para borrar actualizar o insertar registros
        /// </summary>
        /// <param name="ProviderName">Provider para head del cliente</param>
        /// <param name="Row"> Valor Dinamico</param>
        /// <param name="RequestType">Tipo de requerimiento</param>
        /// <param name="OwnerData">Asigna o devuelve el contenido de un tag el cual es propio de los usuarios</param>
        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException l_ex_fault)
            {
                throw new COMException(l_ex_fault.Message);
            }
            catch (CommunicationException )
            {
                // Sends the same row request again after logging back in. A second failure
                // propagates unwrapped.
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException ex_Timeout)
            {
                throw new COMException(ex_Timeout.GetType().FullName + Message);
            }
            catch (Exception l_ex)
            {
                throw new COMException(l_ex.GetType().FullName + l_ex.Message);
            }
        }

        /// <summary>
        /// Actualiza el lado del servidor desde appserver
        /// </summary>
        /// <param name="ProviderName">Provider para head del cliente</param>
        /// <param name="CommandText">Comando SQl a ejecutar</param>
        /// <param name="Params">Valor dinamico si hay error</param>
        /// <param name="OwnerData">Asigna o devuelve el contenido de un tag el cual es propio de los usuarios</param>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException l_ex_fault)
            {
                throw new COMException(l_ex_fault.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.Message);
            }
            catch (TimeoutException ex_Timeout)
            {
                throw new COMException(ex_Timeout.GetType().FullName + Message);
            }
            catch (Exception l_ex)
            {
                throw new COMException(l_ex.GetType().FullName + l_ex.Message);
            }

            
        }

        #endregion MIDAS

        #region REGION Kactus


        /// <summary>
        /// Metodo que permite ingresar a la Base de datos y realizar la logica basica de algun programa.
        /// </summary>
        /// <param name="p_data_in">Objeto que viene de program login.</param>
        /// <param name="p_data_out">Objeto que viene de retorno con respuesta</param>
        /// <param name="p_txtError">Objeto texto si hay una respuesta de error dentro del programa</param>
        /// <returns>0 si el programa termino bien 1 si hubo error durante la rutina.</returns>
        public int ProgramLogin(Object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // Kept before the cast and the call so InicializaServer can log in again with the
                // same data after a reconnect. It is stored even when the login itself fails.
                g_data_in = p_data_in;
                Object[] l_array_in = (Object[])p_data_in;
                Object[] l_array_out;
                int l_res = com.ProgramLogin(l_array_in, out l_array_out, out p_txtError);

                p_data_out = l_array_out;
                return l_res;
            }
            catch (FaultException l_ex_fault)
            {

                throw new COMException(l_ex_fault.Message);
            }
            catch (CommunicationException l_ex)
            {
                // A lost or timed-out link during login does not raise: it returns 1, the error
                // code, with 0 as the output and the exception text as the error.
                p_data_out = 0;
                p_txtError = l_ex.Message;
                return 1;
            }
            catch (TimeoutException l_ex)
            {
                p_data_out = 0;
                p_txtError = l_ex.Message;
                return 1;
            }
            catch (Exception l_ex)
            {

                throw new COMException(l_ex.Message);
            }

        }

        /// <summary>
        /// Metodo que permite ingresar a la Base de datos y realizar la logica basica de algun programa.
        /// </summary>
        /// <param name="pDataIN">Objeto de entrada.</param>
        /// <param name="pDataOUT">Objeto que viene de retorno con respuesta</param>
        /// <returns>0 si el programa termino bien 1 si hubo error durante la rutina.</returns>
        public int Generic(object pDataIN, out object pDataOUT)
        {
            Object[] l_array_in;
            // DBNull turns into a one-element array holding an empty string. Any other non-array
            // input makes the cast throw before the try.
            if (pDataIN is System.DBNull)
            {
                l_array_in = new object[1];
                l_array_in[0] = "";
            }
            else
                l_array_in = (Object[])pDataIN;
            try
            {
                Object[] l_array_out;
                int l_res = com.Generic(l_array_in, out l_array_out);
                pDataOUT = l_array_out;
                return l_res;

            }
            catch (FaultException l_ex_fault)
            {

                throw new COMException(l_ex_fault.Message);
            }
            catch (CommunicationException l_ex)
            {

                throw new COMException(l_ex.GetType().FullName
                                            + Message);
            }
            catch (TimeoutException l_ex)
            {
                throw new COMException(l_ex.GetType().FullName
                                            + Message);
            }
            catch (Exception l_ex)
            {

                throw new COMException(l_ex.GetType().FullName
                                            + l_ex.Message);
            }

        }

        /// <summary>
        /// Metodo para Obtener la fecha del sistema en DataBase
        /// </summary>
        public DateTime BuscarFechaServidor()
        {
            // No reconnect: both link errors become a COMException with the type name, two spaces
            // and the inactivity message.
            try
            {
                return com.BuscarFechaServidor();

            }
            catch (FaultException l_ex_fault)
            {

                throw new COMException(l_ex_fault.Message);
            }
            catch (CommunicationException l_ex)
            {

                throw new COMException(l_ex.GetType().FullName
                                            + "  " + Message);
            }
            catch (TimeoutException l_ex)
            {

                throw new COMException(l_ex.GetType().FullName
                                            + "  " + Message);
            }
            catch (Exception l_ex)
            {

                throw new COMException(l_ex.GetType().FullName
                                          + "  " + l_ex.Message);
            }
        }

        /// <summary>
        /// Metodo par auctualizar salidas de un programa 
        /// </summary>
        /// <param name="pStCodProg"> Programa a actualizar</param>
        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException l_ex_fault)
            {

                throw new COMException(l_ex_fault.Message);
            }
            catch (CommunicationException l_ex)
            {

                throw new COMException(l_ex.GetType().FullName
                                            + "  " + Message);
            }
            catch (TimeoutException l_ex)
            {

                throw new COMException(l_ex.GetType().FullName
                                            + "  " + Message);
            }
            catch (Exception l_ex)
            {

                throw new COMException(l_ex.GetType().FullName
                                          + "  " + l_ex.Message);
            }
        }

        /// <summary>
        /// Metodo que busca en el servidor la ruta de los programas del arreglo.
        /// </summary>
        /// <param name="pStParams">Defines diferentes opciones dependiendo de la aplicacion</param>
        /// <param name="pStTipUsua">TP: Tipo de Usuario P o A</param>
        /// <param name="pStCodUsua">Codigo de Usuario</param>
        public void BuscarPathProgramaArreglo(Object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out Object pDataOUT)
        {
            try
            {
                // The cast is inside the try, so an input that is not an array is reported as
                // InvalidCastException plus its message.
                Object[] l_arrPrograma = (Object[])pArrPrograma;
                Object[] l_array_out;
                com.BuscarPathProgramaArreglo(l_arrPrograma, pStParams, pStTipUsua, pStCodUsua, out l_array_out);
                pDataOUT = l_array_out;
            }
            catch (FaultException l_ex_fault)
            {

                throw new COMException(l_ex_fault.Message);
            }
            catch (CommunicationException l_ex)
            {

                throw new COMException(l_ex.GetType().FullName
                                            + "  " + Message);
            }
            catch (TimeoutException l_ex)
            {

                throw new COMException(l_ex.GetType().FullName
                                            + "  " + Message);
            }
            catch (Exception l_ex)
            {

                throw new COMException(l_ex.GetType().FullName
                                          + "  " + l_ex.Message);
            }
        }

        /// <summary>
        /// Método que solicita al servidor generar el RMT
        /// </summary>
        public int GenerarRMT(Object pDataIN)
        {
            try
            {
                // Needs an object[]; other types become a wrapped InvalidCastException.
                Object[] l_array_in = (Object[])pDataIN;
                return com.GenerarRMT(l_array_in);
            }
            catch (FaultException l_ex_fault)
            {

                throw new COMException(l_ex_fault.Message);
            }
            catch (CommunicationException l_ex)
            {

                throw new COMException(l_ex.GetType().FullName
                                            + "  " + Message);
            }
            catch (TimeoutException l_ex)
            {

                throw new COMException(l_ex.GetType().FullName
                                            + "  " + Message);
            }
            catch (Exception l_ex)
            {

                throw new COMException(l_ex.GetType().FullName
                                          + "  " + l_ex.Message);
            }
        }

        /// <summary>
        /// Función encargada de Asignar la empresa
        /// </summary>
        public void AsignaEmpresa(Object pDataIN)
        {
            try
            {
                // Needs an object[]; nothing is retried after a link failure.
                Object[] l_array_in = (Object[])pDataIN;
                com.AsignaEmpresa(l_array_in);
            }
            catch (FaultException l_ex_fault)
            {

                throw new COMException(l_ex_fault.Message);
            }
            catch (CommunicationException l_ex)
            {

                throw new COMException(l_ex.GetType().FullName
                                            + "  " + Message);
            }
            catch (TimeoutException l_ex)
            {

                throw new COMException(l_ex.GetType().FullName
                                            + "  " + Message);
            }
            catch (Exception l_ex)
            {

                throw new COMException(l_ex.GetType().FullName
                                                 + "  " + l_ex.Message);
            }
        }

        /// <summary>
        /// Funcion encargada de Ejecutar un SELECT definido por el usuario
        /// </summary>
        public int EjecutarSQL(Object pDataIN, out Object pDataOUT, out string pStError)
        {
            try
            {
                Object[] l_array_in = (Object[])pDataIN;
                Object[] l_array_out;
                int l_res = com.EjecutarSQL(l_array_in, out l_array_out, out pStError);
                pDataOUT = l_array_out;
                return l_res;
            }
            catch (FaultException l_ex_fault)
            {

                throw new COMException(l_ex_fault.Message);
            }
            catch (CommunicationException )
            {
                InicializaServer();
                Object[] l_array_in = (Object[])pDataIN;
                Object[] l_array_out;
                int l_res = com.EjecutarSQL(l_array_in, out l_array_out, out pStError);
                pDataOUT = l_array_out;
                return l_res;
            }
            catch (TimeoutException )
            {
                InicializaServer();
                Object[] l_array_in = (Object[])pDataIN;
                Object[] l_array_out;
                int l_res = com.EjecutarSQL(l_array_in, out l_array_out, out pStError);
                pDataOUT = l_array_out;
                return l_res;
            }
            catch (Exception l_ex)
            {

                throw new COMException(l_ex.GetType().FullName
                                                     + "  " + l_ex.Message);
            }

        }
        #endregion REGION Kactus

        #region REGION OTROS
        /// <summary>
        /// Metodo que almacena  los Atributos y crea el Canal al servidor.
        /// </summary>
        /// <param name="valueA">nombre de la dirección</param>
        /// <param name="valueB">Maquina o IP</param>
        public void Set_Appserver(string valueA, string valueB)
        {
            g_nombreDireccion = valueA;
            g_maquina = valueB;
            // Aborts the channel it held before, which after a link failure may be faulted. Every
            // reconnect passes through here, so each retry gets a new channel object.
            if (com != null)
                ((IClientChannel)com).Abort();
            com = (new KactusDiscovery.ServiceWrapper<ServiceReference.IKNmCogruWCF>(valueA, valueB)).Channel;
        }

        /// <summary>
        /// Realiza una Nueva conexion cuando el servicio cae
        /// </summary>
        private void InicializaServer()
        {
            // Rebuilds the channel from the address values kept by the last Set_Appserver. Before
            // that call both values are null.
            Set_Appserver(g_nombreDireccion, g_maquina);
            // Logs in again with the input saved by the last ProgramLogin, so ProgramLogin must
            // have run once before any reconnect. A result of 1 raises the server's error text as
            // a COMException, also when the link fails during this login.
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
                throw new COMException(g_Txterror);


        }

        /// <summary>
        /// Evento que  captura cuando la conexión cae.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Metodo del sistema, termina el canal de comunicación con el servidor.
        /// </summary>
        public void Dispose()
        {
            // A faulted channel can only be aborted, since Close would throw. Any other state gets
            // a normal close. Nothing is done when Set_Appserver never ran.
            if (com != null)
            {
                // Verification of Channel State before Dispose
                if (((IClientChannel)com).State == CommunicationState.Faulted) { ((IClientChannel)com).Abort(); }
                else { ((IClientChannel)com).Close(); }

            }

        }
        #endregion REGION OTROS
    }
}
