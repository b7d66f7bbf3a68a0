/*
 * Runs KNmCogru the way a COM client would, against the AppServer service hosted in the test
 * process, and checks the answers as well as how server faults and broken links reach the caller.
 * xUnit builds a new class instance for each test, so the field initializer opens a fresh host on
 * port 18765 and Dispose closes it, freeing the port. Conectar points a client at a host and logs
 * in. Provider rows live in a static AppServer dictionary that outlives every host, so each test
 * writes to a provider name of its own.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.Threading;
using System.Threading.Tasks;
using AppServerStub;
using KNmCogruBD;
using Xunit;

namespace KNmCogruBD.Tests
{
    /// <summary>
    /// Llama a KNmCogru como un cliente COM, contra el stand-in del servidor abierto en este proceso.
    /// </summary>
    public class KNmCogruTests : IDisposable
    {
        private const int Puerto = 18765;
        private readonly ServiceHost g_host = AppServer.Open(Puerto, "KNmCogru");

        public void Dispose()
        {
            g_host.Close();
        }

        /// <summary>
        /// pPuerto lets EnlacePerdido reach its own host; a login that does not return 0 stops the
        /// test here.
        /// </summary>
        private static KNmCogru Conectar(string pUser, int pPuerto = Puerto)
        {
            KNmCogru l_kn = new KNmCogru();
            l_kn.Set_Appserver("KNmCogru", "localhost:" + pPuerto);
            object l_out;
            string l_error;
            Assert.Equal(0, l_kn.ProgramLogin(new object[] { pUser }, out l_out, out l_error));
            return l_kn;
        }

        [Fact]
        public void SetAppserver_ConectaSoloCuandoHayServidor()
        {
            // No host listens on this port, so Set_Appserver itself is expected to fail, while the
            // next line must succeed against the open host.
            Assert.ThrowsAny<Exception>(() => new KNmCogru().Set_Appserver("KNmCogru", "localhost:" + (Puerto + 9)));
            new KNmCogru().Set_Appserver("KNmCogru", "localhost:" + Puerto);
        }

        [Fact]
        public void ProgramLogin_DevuelveElUsuarioOElErrorDelServidor()
        {
            KNmCogru l_kn = Conectar("ana");
            object l_out;
            string l_error;
            // A second login on the same client replaces the session user.
            Assert.Equal(0, l_kn.ProgramLogin(new object[] { "luis" }, out l_out, out l_error));
            Assert.Equal(new object[] { "luis" }, l_out);
            Assert.Equal(1, l_kn.ProgramLogin(new object[] { "" }, out l_out, out l_error));
            Assert.Equal("Usuario vacío", l_error);
        }

        [Fact]
        public void Generic_Y_AsignaEmpresa_LlevanLaSesionAlServidor()
        {
            KNmCogru l_kn = Conectar("ana");
            l_kn.AsignaEmpresa(new object[] { "E01" });
            object l_out;
            // The server puts the session user and company ahead of the input, so {"x", 5} comes
            // back as {"ana", "E01", "x", 5}.
            Assert.Equal(0, l_kn.Generic(new object[] { "x", 5 }, out l_out));
            Assert.Equal(new object[] { "ana", "E01", "x", 5 }, l_out);
        }

        [Fact]
        public void BuscarFechaServidor_DevuelveLaFechaDelServidor()
        {
            Assert.InRange(Conectar("ana").BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void ActualizarSalidas_LaFallaDelServidorLlegaComoCOMException()
        {
            KNmCogru l_kn = Conectar("ana");
            l_kn.ActualizarSalidas("P01");
            // The server throws FaultException on an empty code, which is expected here as a
            // COMException with the same text.
            Assert.Equal("Código de programa vacío", Assert.Throws<COMException>(() => l_kn.ActualizarSalidas("")).Message);
        }

        [Fact]
        public void BuscarPathProgramaArreglo_UnaRutaPorPrograma()
        {
            object l_out;
            Conectar("ana").BuscarPathProgramaArreglo(new object[] { "P01", "P02" }, "raiz", "P", "ana", out l_out);
            Assert.Equal(new object[] { Path.Combine("raiz", "P01"), Path.Combine("raiz", "P02") }, l_out);
        }

        [Fact]
        public void GenerarRMT_Y_Generic_EntradaQueNoEsArreglo()
        {
            KNmCogru l_kn = Conectar("ana");
            Assert.Equal(0, l_kn.GenerarRMT(new object[] { "R1" }));
            Assert.Equal(1, l_kn.GenerarRMT(new object[] { "" }));
            // A bare string instead of an array: GenerarRMT is expected to report the cast failure
            // inside a COMException message, while Generic at the next check lets
            // InvalidCastException through unchanged.
            Assert.Contains("InvalidCastException", Assert.Throws<COMException>(() => l_kn.GenerarRMT("R1")).Message);
            object l_out;
            Assert.Throws<InvalidCastException>(() => l_kn.Generic("x", out l_out));
        }

        [Fact]
        public void EjecutarSQL_SoloSelect()
        {
            KNmCogru l_kn = Conectar("ana");
            object l_owner = null, l_out;
            int l_errores;
            string l_error;
            l_kn.AS_ApplyUpdates("sql", "fila", 0, out l_errores, ref l_owner);
            // The server accepts the text only if it begins with SELECT in any case, and takes the
            // name after FROM, here "sql", as the provider whose rows it returns.
            Assert.Equal(0, l_kn.EjecutarSQL(new object[] { "select * from sql" }, out l_out, out l_error));
            Assert.Equal(new object[] { "fila" }, l_out);
            Assert.Equal(1, l_kn.EjecutarSQL(new object[] { "delete from sql" }, out l_out, out l_error));
            Assert.Equal("Solo se permiten sentencias SELECT", l_error);
        }

        [Fact]
        public void Midas_Lectura()
        {
            KNmCogru l_kn = Conectar("ana");
            object l_owner = null, l_params = DBNull.Value;
            int l_errores, l_recs;
            l_kn.AS_ApplyUpdates("lectura", "uno", 0, out l_errores, ref l_owner);
            l_kn.AS_ApplyUpdates("lectura", "dos", 0, out l_errores, ref l_owner);

            Assert.Contains("lectura", ((string)l_kn.AS_GetProviderNames()).Split(','));
            // DBNull viaja como un arreglo con "", que no filtra ninguna fila, y Params vuelve como ""
            Assert.Equal("uno\ndos", l_kn.AS_GetRecords("lectura", -1, out l_recs, 0, null, ref l_params, ref l_owner));
            Assert.Equal(2, l_recs);
            Assert.Equal("", l_params);
            // Each parameter keeps only the rows containing its text, so "do" leaves "dos" alone.
            l_params = new object[] { "do" };
            Assert.Equal("dos", l_kn.AS_GetRecords("lectura", -1, out l_recs, 0, null, ref l_params, ref l_owner));
            Assert.Equal(2, l_kn.AS_GetParams("lectura", ref l_owner));
            Assert.Equal("", l_kn.AS_DataRequest("lectura", DBNull.Value));
            Assert.Equal("uno", l_kn.AS_RowRequest("lectura", "un", 0, ref l_owner));
        }

        [Fact]
        public void Midas_Escritura()
        {
            KNmCogru l_kn = Conectar("ana");
            object l_owner = null, l_params = "";
            int l_errores, l_recs;
            // The server returns null, which the caller receives as DBNull.Value; the byte array
            // is stored as UTF-8 text, the first row read below.
            Assert.Equal(DBNull.Value, l_kn.AS_ApplyUpdates("escritura", new byte[] { 0x41 }, 0, out l_errores, ref l_owner));
            Assert.Equal(0, l_errores);
            l_kn.AS_Execute("escritura", "B", ref l_params, ref l_owner);
            // AS_Execute appends the command text as a row and writes the new row count, 2, back
            // into Params.
            Assert.Equal(2, l_params);
            // Params now holds an int, so it is reset to "", which every row contains.
            l_params = "";
            Assert.Equal("A\nB", l_kn.AS_GetRecords("escritura", -1, out l_recs, 0, null, ref l_params, ref l_owner));

            // El canal vence al segundo y el servidor queda ocupado 3 s: el delta, que el servidor
            // aplica después, no se envía otra vez
            ((IContextChannel)typeof(KNmCogru).GetField("com", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(l_kn)).OperationTimeout = TimeSpan.FromSeconds(1);
            // Reflection reaches the server's static dictionary, the object every server method
            // locks, so the task below blocks them all.
            object l_providers = typeof(AppServer).GetField("g_providers", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            Task l_ocupado = Task.Run(() => { lock (l_providers) Thread.Sleep(3000); });
            Thread.Sleep(200);
            // With the lock held for 3 s, the server call outlives the one-second timeout, and the
            // client is expected to fail with a message ending "ingrese nuevamente".
            Assert.EndsWith("ingrese nuevamente", Assert.Throws<COMException>(() => l_kn.AS_ApplyUpdates("escritura", "C", 0, out l_errores, ref l_owner)).Message);
            l_ocupado.Wait();
            // Once the lock is freed, the blocked server call finishes and stores "C"; the pause
            // gives it time before the check.
            Thread.Sleep(500);
            Assert.Equal("A\nB\nC", Conectar("ana").AS_GetRecords("escritura", -1, out l_recs, 0, null, ref l_params, ref l_owner));
        }

        [Fact]
        public void Dispose_CierraElCanal()
        {
            KNmCogru l_kn = Conectar("ana");
            l_kn.Dispose();
            Assert.Throws<COMException>(() => l_kn.BuscarFechaServidor());
        }

        [Fact]
        public void EnlacePerdido_ReintentaSoloDondeElCodigoLoDice()
        {
            const int l_puerto = Puerto + 1;
            // A second host on its own port can be closed and reopened without touching the
            // class's host.
            ServiceHost l_host = AppServer.Open(l_puerto, "KNmCogru");
            KNmCogru l_reintenta = Conectar("ana", l_puerto), l_noReintenta = Conectar("ana", l_puerto), l_login = Conectar("ana", l_puerto);
            object l_owner = null, l_params = "", l_out;
            int l_errores, l_recs;
            string l_error;
            l_reintenta.AS_ApplyUpdates("enlace", "fila", 0, out l_errores, ref l_owner);
            // Closing the host drops every session: the rows survive in the static dictionary, but
            // the new host's sessions start with no user.
            l_host.Close();
            l_host = AppServer.Open(l_puerto, "KNmCogru");
            try
            {
                // Se reconecta, vuelve a entrar como "ana" y responde
                Assert.Equal("fila", l_reintenta.AS_GetRecords("enlace", -1, out l_recs, 0, null, ref l_params, ref l_owner));
                // The server sets OwnerData to the session's user, so "ana" shows that the new
                // session logged in again.
                Assert.Equal("ana", l_owner);
                Assert.EndsWith("ingrese nuevamente", Assert.Throws<COMException>(() => l_noReintenta.BuscarFechaServidor()).Message);
                // The server returns 1 only for an empty user, so this 1 for "ana" has to come
                // from the client after the lost link.
                Assert.Equal(1, l_login.ProgramLogin(new object[] { "ana" }, out l_out, out l_error));
                Assert.NotEqual("", l_error);
            }
            finally
            {
                l_host.Close();
            }
        }
    }
}
