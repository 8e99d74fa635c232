using System;
using System.Runtime.InteropServices;
using Xunit;

namespace KNmPlbrsBD.Tests
{
    /// <summary>
    /// Does the COM caller's part against the stand-in server: what it calls, then the rules.
    /// </summary>
    [Collection("AppServer")]
    public class KNmPlbrsTests
    {
        private readonly AppServerFixture fixture;

        public KNmPlbrsTests(AppServerFixture fixture)
        {
            this.fixture = fixture;
        }

        #region Helpers

        private KNmPlbrs Connect()
        {
            KNmPlbrs appServer = new KNmPlbrs();
            appServer.Set_Appserver(fixture.Address, "KNmPlbrsWCF");
            return appServer;
        }

        private KNmPlbrs LoggedIn()
        {
            KNmPlbrs appServer = Connect();
            object data;
            string error;
            // The login result is asserted here so that a refused login fails at this point and
            // not in a later call.
            Assert.Equal(0, appServer.ProgramLogin(new object[] { "ana", "clave" }, out data, out error));
            return appServer;
        }

        #endregion

        #region Calls

        [Fact]
        public void Connect_ReachesTheServer()
        {
            using (KNmPlbrs appServer = Connect())
            {
                // The server runs on the same machine, so its clock must fall within a minute of
                // the local clock.
                Assert.InRange(appServer.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
            }
        }

        [Fact]
        public void ProgramLogin_ReturnsTheServersData()
        {
            using (KNmPlbrs appServer = Connect())
            {
                object data;
                string error;
                Assert.Equal(0, appServer.ProgramLogin(new object[] { "ana", "clave" }, out data, out error));
                Assert.Equal(new object[] { "ana" }, data);
            }
        }

        [Fact]
        public void ProviderCalls_ReachTheServer()
        {
            using (KNmPlbrs appServer = LoggedIn())
            {
                int errorCount;
                int recsOut;
                object ownerData = null;
                object parameters = new object[] { "p" };
                object rows = new object[] { new object[] { 1, "uno" }, new object[] { 2, "dos" } };
                Assert.Same(DBNull.Value, appServer.AS_ApplyUpdates("Empleados", rows, 0, out errorCount, ref ownerData));
                Assert.Equal(0, errorCount);
                // With Count 1 the server takes GetRange(0, Math.Min(1, 2)), so only the first of
                // the two rows comes back.
                Assert.Equal(new object[] { new object[] { 1, "uno" } }, appServer.AS_GetRecords("Empleados", 1, out recsOut, 0, "SELECT", ref parameters, ref ownerData));
                Assert.Equal(1, recsOut);
                Assert.Equal("", parameters);
                // The row index is zero-based, so 1 selects the second row.
                Assert.Equal(new object[] { 2, "dos" }, appServer.AS_RowRequest("Empleados", 1, 0, ref ownerData));
                // The earlier AS_GetRecords stored {"p"} as the provider's params.
                Assert.Equal(new object[] { "p" }, appServer.AS_GetParams("Empleados", ref ownerData));
                object executed = new object[] { "q" };
                appServer.AS_Execute("Empleados", "UPDATE", ref executed, ref ownerData);
                // AS_Execute has replaced the stored params with {"q"}.
                Assert.Equal(new object[] { "q" }, appServer.AS_GetParams("Empleados", ref ownerData));
                Assert.Equal(new object[] { "d" }, appServer.AS_DataRequest("Empleados", new object[] { "d" }));
                // Contains rather than Equal is used because other tests add providers, such as
                // Nulls, to the same shared table.
                Assert.Contains("Empleados", ((string)appServer.AS_GetProviderNames()).Split(','));
            }
        }

        [Fact]
        public void BusinessCalls_ReachTheServer()
        {
            using (KNmPlbrs appServer = LoggedIn())
            {
                object data;
                string error;
                // Generic returns the input's length, 2, and echoes the input back.
                Assert.Equal(2, appServer.Generic(new object[] { "a", "b" }, out data));
                Assert.Equal(new object[] { "a", "b" }, data);
                appServer.ActualizarSalidas("NM001");
                appServer.BuscarPathProgramaArreglo(new object[] { "NM001" }, "", "A", "ana", out data);
                // The server builds each path as the user code, a slash and the program:
                // ana/NM001.
                Assert.Equal(new object[] { "ana/NM001" }, data);
                Assert.Equal(3, appServer.GenerarRMT(new object[] { 1, 2, 3 }));
                appServer.AsignaEmpresa(new object[] { "01" });
                Assert.Equal(0, appServer.EjecutarSQL(new object[] { "SELECT 1" }, out data, out error));
                // The reply holds the session's company, set by AsignaEmpresa, followed by the
                // first input.
                Assert.Equal(new object[] { "01", "SELECT 1" }, data);
                Assert.Equal("", error);
            }
        }

        [Fact]
        public void ServerFaults_ReachTheCallerAsComException()
        {
            using (KNmPlbrs appServer = Connect())
            {
                object data;
                // Generic fails the server's login check, and the fault text is expected inside
                // the COMException message.
                Assert.Contains("not logged in", Assert.Throws<COMException>(() => appServer.Generic(new object[] { "a" }, out data)).Message);
            }
            using (KNmPlbrs appServer = LoggedIn())
            {
                int recsOut;
                object parameters = DBNull.Value;
                object ownerData = null;
                // No update ever created the provider Nadie, so the server's table lookup faults.
                Assert.Contains("Unknown provider Nadie", Assert.Throws<COMException>(() => appServer.AS_GetRecords("Nadie", -1, out recsOut, 0, "", ref parameters, ref ownerData)).Message);
            }
        }

        [Fact]
        public void Reconnect_ReplaysTheLoginAndRetries()
        {
            using (KNmPlbrs appServer = LoggedIn())
            {
                appServer.AsignaEmpresa(new object[] { "01" });
                // The restart drops the session and the static tables. The next call is expected
                // to succeed: the new session gets logged in again and the call is retried. With
                // no tables left, the provider names come back as an empty string.
                fixture.Restart();
                Assert.Equal("", appServer.AS_GetProviderNames());
                fixture.Restart();
                object data;
                string error;
                Assert.Equal(0, appServer.EjecutarSQL(new object[] { "SELECT 1" }, out data, out error));
                // The new session has no company.
                Assert.Equal(new object[] { null, "SELECT 1" }, data);
            }
        }

        [Fact]
        public void Dispose_ClosesTheChannel()
        {
            KNmPlbrs appServer = Connect();
            appServer.Dispose();
            // After Dispose, a call is expected to fail with a COMException whose message names
            // ObjectDisposedException.
            Assert.Contains("ObjectDisposedException", Assert.Throws<COMException>(() => appServer.BuscarFechaServidor()).Message);
        }

        #endregion

        #region Rules

        [Fact]
        public void ProgramLogin_Refused_ReturnsOneAndTheServersText()
        {
            object data;
            string error;
            using (KNmPlbrs appServer = Connect())
            {
                // An empty password makes the server return 1 with its own text.
                Assert.Equal(1, appServer.ProgramLogin(new object[] { "ana", "" }, out data, out error));
                Assert.Equal("The password is missing", error);
            }
            using (KNmPlbrs appServer = new KNmPlbrs())
            {
                // No server listens there, so the login fails too.
                appServer.Set_Appserver("localhost:1", "KNmPlbrsWCF");
                // Port 1 has no listener, and ProgramLogin is expected to report 1 rather than
                // throw.
                Assert.Equal(1, appServer.ProgramLogin(new object[] { "ana", "clave" }, out data, out error));
            }
        }

        [Fact]
        public void Reconnect_RefusedReplay_RaisesComException()
        {
            using (KNmPlbrs appServer = Connect())
            {
                object data;
                string error;
                // This login is refused, but the test does not check the result. After the
                // restart, the replay of the same empty user is refused too, and the server's text
                // is expected as the whole exception message.
                appServer.ProgramLogin(new object[] { "", "clave" }, out data, out error);
                fixture.Restart();
                Assert.Equal("The user is missing", Assert.Throws<COMException>(() => appServer.AS_GetProviderNames()).Message);
            }
        }

        [Fact]
        public void DBNullAndScalars_AreSentAsOneElementArrays()
        {
            using (KNmPlbrs appServer = LoggedIn())
            {
                object data;
                int errorCount;
                int recsOut;
                object ownerData = null;
                // DBNull sent as Data is expected to arrive as a one-element array holding an
                // empty string.
                Assert.Equal(new object[] { "" }, appServer.AS_DataRequest("Nulls", DBNull.Value));
                Assert.Equal(1, appServer.Generic(DBNull.Value, out data));
                Assert.Equal(new object[] { "" }, data);
                // Applying an empty delta creates the Nulls provider, so the AS_GetRecords calls
                // below do not fault on an unknown provider.
                appServer.AS_ApplyUpdates("Nulls", new object[0], 0, out errorCount, ref ownerData);
                object parameters = DBNull.Value;
                appServer.AS_GetRecords("Nulls", -1, out recsOut, 0, null, ref parameters, ref ownerData);
                // AS_GetRecords stored the params it received, so DBNull shows up here as {""}.
                Assert.Equal(new object[] { "" }, appServer.AS_GetParams("Nulls", ref ownerData));
                parameters = 7;
                appServer.AS_GetRecords("Nulls", -1, out recsOut, 0, null, ref parameters, ref ownerData);
                // The scalar 7 is expected to have been sent as the one-element array {7}.
                Assert.Equal(new object[] { 7 }, appServer.AS_GetParams("Nulls", ref ownerData));
            }
        }

        #endregion
    }
}
