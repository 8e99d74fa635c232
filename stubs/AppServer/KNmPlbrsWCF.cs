// Stand-in for the application server: answers each call from what it sends and from the session.
using System;
using System.Collections.Generic;
using System.ServiceModel;
using KNmPlbrsBD.ServiceReference;

namespace AppServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession)]
    public class KNmPlbrsWCF : IKNmPlbrsWCF
    {
        #region Fields

        // The providers' rows and params, shared by all sessions of the process.
        private static readonly Dictionary<string, List<object>> tables = new Dictionary<string, List<object>>();
        private static readonly Dictionary<string, object> providerParams = new Dictionary<string, object>();

        // The session's user and company.
        private string user;
        private object company;

        #endregion

        #region Helpers

        private void CheckLogin()
        {
            if (user == null)
            {
                throw new FaultException("The session has not logged in");
            }
        }

        private static List<object> Table(string providerName)
        {
            List<object> table;
            if (!tables.TryGetValue(providerName, out table))
            {
                throw new FaultException("Unknown provider " + providerName);
            }
            return table;
        }

        #endregion

        #region Provider Methods

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            CheckLogin();
            lock (tables)
            {
                if (!tables.ContainsKey(ProviderName))
                {
                    tables[ProviderName] = new List<object>();
                }
                tables[ProviderName].AddRange((object[])Delta);
            }
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            CheckLogin();
            lock (tables)
            {
                List<object> table = Table(ProviderName);
                object[] rows = table.GetRange(0, (Count < 0) ? table.Count : Math.Min(Count, table.Count)).ToArray();
                providerParams[ProviderName] = Params;
                RecsOut = rows.Length;
                return rows;
            }
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            CheckLogin();
            return Data;
        }

        public object AS_GetProviderNames()
        {
            CheckLogin();
            lock (tables)
            {
                return string.Join(",", tables.Keys);
            }
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            CheckLogin();
            lock (tables)
            {
                object parameters;
                providerParams.TryGetValue(ProviderName, out parameters);
                return parameters;
            }
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            CheckLogin();
            lock (tables)
            {
                return Table(ProviderName)[Convert.ToInt32(Row)];
            }
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            CheckLogin();
            lock (tables)
            {
                providerParams[ProviderName] = Params;
            }
            Console.WriteLine("AS_Execute " + ProviderName + ": " + CommandText);
        }

        #endregion

        #region Business Methods

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            pDataOUT = null;
            string login = (pDataIN != null && pDataIN.Length > 0) ? pDataIN[0] as string : null;
            string password = (pDataIN != null && pDataIN.Length > 1) ? pDataIN[1] as string : null;
            if (string.IsNullOrEmpty(login) || string.IsNullOrEmpty(password))
            {
                pStError = string.IsNullOrEmpty(login) ? "The user is missing" : "The password is missing";
                return 1;
            }
            user = login;
            pDataOUT = new object[] { user };
            pStError = "";
            return 0;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            CheckLogin();
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            CheckLogin();
            Console.WriteLine("ActualizarSalidas " + pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            CheckLogin();
            pDataOUT = Array.ConvertAll(pArrPrograma, program => (object)(pStCodUsua + "/" + program));
        }

        public int GenerarRMT(object[] pDataIN)
        {
            CheckLogin();
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            CheckLogin();
            company = pDataIN[0];
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            CheckLogin();
            pDataOUT = new object[] { company, pDataIN[0] };
            pStError = "";
            return 0;
        }

        #endregion
    }
}
