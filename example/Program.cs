// Does the COM caller's part: creates KNmPlbrs and calls it as a client program would.
using System;
using KNmPlbrsBD;

namespace Example
{
    public static class Program
    {
        #region Main

        public static void Main(string[] args)
        {
            // With no argument the example connects to localhost:8523, the default port on which
            // stubs/AppServer/Program listens.
            string server = (args.Length > 0) ? args[0] : "localhost:8523";
            KNmPlbrs appServer = new KNmPlbrs();
            // The second argument is the service name, KNmPlbrsWCF, under which stubs/AppServer
            // hosts its endpoint.
            appServer.Set_Appserver(server, "KNmPlbrsWCF");

            object data;
            string error;
            int login = appServer.ProgramLogin(new object[] { "admin", "secret" }, out data, out error);
            Console.WriteLine("ProgramLogin: " + login + " " + Show(data) + " " + error);

            appServer.AsignaEmpresa(new object[] { "01" });
            Console.WriteLine("AsignaEmpresa: 01");

            int errorCount;
            object ownerData = null;
            // The rows are nested object arrays held in an object, the shape the Delta parameter
            // takes.
            object rows = new object[] { new object[] { 1, "Ana" }, new object[] { 2, "Luis" } };
            object applied = appServer.AS_ApplyUpdates("Empleados", rows, 0, out errorCount, ref ownerData);
            Console.WriteLine("AS_ApplyUpdates: " + Show(applied) + ", ErrorCount " + errorCount);

            int recsOut;
            object parameters = DBNull.Value;
            object records = appServer.AS_GetRecords("Empleados", -1, out recsOut, 0, null, ref parameters, ref ownerData);
            Console.WriteLine("AS_GetRecords: " + Show(records) + ", RecsOut " + recsOut);

            int sql = appServer.EjecutarSQL(new object[] { "SELECT 1" }, out data, out error);
            Console.WriteLine("EjecutarSQL: " + sql + " " + Show(data) + " " + error);

            Console.WriteLine("BuscarFechaServidor: " + appServer.BuscarFechaServidor());
            appServer.Dispose();
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Prints nested arrays recursively, for example the applied rows as {{1, Ana}, {2, Luis}},
        /// and DBNull as the word DBNull. Convert.ToString gives an empty string for null.
        /// </summary>
        private static string Show(object value)
        {
            if (value is DBNull)
            {
                return "DBNull";
            }
            object[] items = value as object[];
            return (items == null) ? Convert.ToString(value) : "{" + string.Join(", ", Array.ConvertAll(items, Show)) + "}";
        }

        #endregion
    }
}
