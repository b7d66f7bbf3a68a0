// Example: does what a COM client does with KNmCogruBD.KNmCogru. Stand-in for the Delphi host.
// Start: Example.exe <port> <addressName> <user> <provider> <row>
using System;
using KNmCogruBD;

namespace Example
{
    class Program
    {
        static void Main(string[] args)
        {
            KNmCogru l_kn = new KNmCogru();
            // Arguments follow the start line: the address name goes first, and the port becomes
            // "localhost:<port>" for the host part of the address.
            l_kn.Set_Appserver(args[1], "localhost:" + args[0]);

            // l_owner and l_params are passed by ref below; DBNull.Value as Params sends no
            // filter, so the read returns every row.
            object l_out, l_owner = null, l_params = DBNull.Value;
            string l_error;
            int l_res = l_kn.ProgramLogin(new object[] { args[2] }, out l_out, out l_error);
            Console.WriteLine("ProgramLogin: " + l_res + " " + string.Join(",", (object[])l_out) + l_error);
            Console.WriteLine("BuscarFechaServidor: " + l_kn.BuscarFechaServidor());

            int l_errores, l_recs;
            // The row in args[4] is written to provider args[3] first, so the read that follows
            // can return it.
            l_kn.AS_ApplyUpdates(args[3], args[4], 0, out l_errores, ref l_owner);
            // Count -1 sets no row limit.
            object l_rows = l_kn.AS_GetRecords(args[3], -1, out l_recs, 0, null, ref l_params, ref l_owner);
            Console.WriteLine("AS_GetRecords: " + l_recs + " filas\n" + l_rows);

            l_res = l_kn.Generic(new object[] { args[4] }, out l_out);
            Console.WriteLine("Generic: " + l_res + " " + string.Join(",", (object[])l_out));
            l_kn.Dispose();
        }
    }
}
