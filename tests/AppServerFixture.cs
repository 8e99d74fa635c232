using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Xunit;

namespace KNmPlbrsBD.Tests
{
    /// <summary>
    /// Runs the stand-in application server of stubs/AppServer with Mono on a port of its own.
    /// </summary>
    public class AppServerFixture : IDisposable
    {
        #region Fields

        private readonly int port;
        private Process server;

        #endregion

        public AppServerFixture()
        {
            // Port 0 lets the operating system choose a free port. The probe is stopped at once so
            // that the server can bind that port.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Start();
        }

        public string Address
        {
            get { return "localhost:" + port; }
        }

        #region Server

        private void Start()
        {
            string root = AppContext.BaseDirectory;
            // Climbs up from the test output folder until it reaches the folder that holds
            // KNmPlbrsBD.slnx.
            while (!File.Exists(Path.Combine(root, "KNmPlbrsBD.slnx")))
            {
                root = Path.GetDirectoryName(root.TrimEnd(Path.DirectorySeparatorChar));
            }
            // Needs AppServer built in Debug for net48 before the tests run.
            string exe = Path.Combine(root, "stubs", "AppServer", "bin", "Debug", "net48", "AppServer.exe");
            server = Process.Start(new ProcessStartInfo("mono", "\"" + exe + "\" " + port) { RedirectStandardOutput = true });
            // The server prints "Listening on …" only after host.Open, so this blocking read waits
            // until the endpoint accepts connections. A null line means the process exited without
            // any output.
            string line = server.StandardOutput.ReadLine();
            if (line == null || !line.StartsWith("Listening"))
            {
                throw new InvalidOperationException("The stand-in server did not start: " + line);
            }
        }

        /// <summary>
        /// Ends the server and starts it again on the same port, dropping every session.
        /// </summary>
        public void Restart()
        {
            Dispose();
            Start();
        }

        public void Dispose()
        {
            // WaitForExit makes sure the old process has gone before Restart starts the new one on
            // the same port.
            server.Kill();
            server.WaitForExit();
        }

        #endregion
    }

    [CollectionDefinition("AppServer")]
    public class AppServerCollection : ICollectionFixture<AppServerFixture>
    {
    }
}
