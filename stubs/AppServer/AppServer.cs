// Stand-in: the application server that KNmCogru calls, a WCF service for the contract
// KNmCogruBD.ServiceReference.IKNmCogruWCF. Its state is kept in memory and every answer is
// computed from the call's input and the session's state. Start: AppServer.exe <port> <addressName>
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using KNmCogruBD.ServiceReference;

namespace AppServerStub
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class AppServer : IKNmCogruWCF
    {
        /// <summary>
        /// Proveedores compartidos por todas las sesiones: nombre -> filas en texto
        /// </summary>
        private static readonly Dictionary<string, List<string>> g_providers = new Dictionary<string, List<string>>();

        /// <summary>
        /// Usuario y empresa de la sesión
        /// </summary>
        private string g_user = "";
        private string g_empresa = "";

        static void Main(string[] args)
        {
            Open(int.Parse(args[0]), args[1]);
            Console.WriteLine("AppServer stand-in en net.tcp://localhost:" + args[0] + "/" + args[1]);
            Thread.Sleep(Timeout.Infinite);
        }

        /// <summary>
        /// Abre el servicio en net.tcp://localhost:pPort/pAddressName
        /// </summary>
        public static ServiceHost Open(int pPort, string pAddressName)
        {
            ServiceHost l_host = new ServiceHost(typeof(AppServer));
            l_host.AddServiceEndpoint(typeof(IKNmCogruWCF), new NetTcpBinding(SecurityMode.None),
                                      "net.tcp://localhost:" + pPort + "/" + pAddressName);
            l_host.Open();
            return l_host;
        }

        /// <summary>
        /// Filas del proveedor; un proveedor que no existe se rechaza con FaultException.
        /// </summary>
        private static List<string> Rows(string pProviderName)
        {
            List<string> l_rows;
            if (!g_providers.TryGetValue(pProviderName, out l_rows))
                throw new FaultException("El proveedor " + pProviderName + " no existe");
            return l_rows;
        }

        private static string Text(object pValue)
        {
            byte[] l_bytes = pValue as byte[];
            return l_bytes != null ? Encoding.UTF8.GetString(l_bytes) : Convert.ToString(pValue);
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            lock (g_providers)
            {
                if (!g_providers.ContainsKey(ProviderName))
                    g_providers[ProviderName] = new List<string>();
                g_providers[ProviderName].Add(Text(Delta));
            }
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            lock (g_providers)
            {
                // Solo las filas que contienen el texto de cada parámetro
                string[] l_params = Params.Select(Text).ToArray();
                List<string> l_rows = Rows(ProviderName).Where(l_row => l_params.All(l_row.Contains))
                                                        .Take(Count < 0 ? int.MaxValue : Count).ToList();
                RecsOut = l_rows.Count;
                // El tag devuelve el usuario de la sesión que leyó
                OwnerData = g_user;
                return string.Join("\n", l_rows);
            }
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            lock (g_providers)
                Rows(ProviderName);
            return string.Join(",", Data.Select(Text));
        }

        public object AS_GetProviderNames()
        {
            lock (g_providers)
                return string.Join(",", g_providers.Keys);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            lock (g_providers)
                return Rows(ProviderName).Count;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            lock (g_providers)
                return string.Join("\n", Rows(ProviderName).Where(l_row => l_row.Contains(Text(Row))));
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            lock (g_providers)
            {
                List<string> l_rows = Rows(ProviderName);
                l_rows.Add(CommandText);
                Params = l_rows.Count;
            }
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            string l_user = Text(pDataIN[0]);
            pDataOUT = new object[0];
            if (string.IsNullOrEmpty(l_user))
            {
                pStError = "Usuario vacío";
                return 1;
            }
            g_user = l_user;
            pDataOUT = new object[] { g_user };
            pStError = "";
            return 0;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            pDataOUT = new object[] { g_user, g_empresa }.Concat(pDataIN).ToArray();
            return 0;
        }

        public DateTime BuscarFechaServidor()
        {
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            if (string.IsNullOrEmpty(pStCodProg))
                throw new FaultException("Código de programa vacío");
            Console.WriteLine(g_user + ": salidas actualizadas de " + pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            pDataOUT = pArrPrograma.Select(l_cod => (object)Path.Combine(pStParams, Text(l_cod))).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            return string.IsNullOrEmpty(Text(pDataIN[0])) ? 1 : 0;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            g_empresa = Text(pDataIN[0]);
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            string l_sql = Text(pDataIN[0]).Trim();
            pDataOUT = new object[0];
            if (!l_sql.StartsWith("SELECT", StringComparison.OrdinalIgnoreCase))
            {
                pStError = "Solo se permiten sentencias SELECT";
                return 1;
            }
            lock (g_providers)
                pDataOUT = Rows(Regex.Match(l_sql, @"\bFROM\s+(\w+)", RegexOptions.IgnoreCase).Groups[1].Value).ToArray<object>();
            pStError = "";
            return 0;
        }
    }
}
