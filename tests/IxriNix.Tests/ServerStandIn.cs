/*
 * Starts python3 on stubs/ixrinix-server/server.py with a port and a reports folder. The
 * constructor returns only once the script's first output line is exactly "listening on <port>"
 * and throws otherwise. Dispose kills the process and waits for it to end.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;

namespace JALRIVIO.IxriNix.Tests
{
    /// <summary>
    /// Runs stubs/ixrinix-server on a port of this machine for one test.
    /// </summary>
    internal sealed class ServerStandIn : IDisposable
    {
        private readonly Process _process;

        public ServerStandIn(int port, string reportsFolder)
        {
            string script = Path.Combine(TestFolders.Stubs, "ixrinix-server", "server.py");
            var psi = new ProcessStartInfo("python3", string.Format("\"{0}\" --port {1} --reports \"{2}\"", script, port, reportsFolder))
            {
                UseShellExecute = false,
                RedirectStandardOutput = true
            };
            _process = Process.Start(psi);
            // ReadLine blocks until the script prints. If the process exits first, it returns null
            // and the exception message ends with nothing after the colon.
            string line = _process.StandardOutput.ReadLine();
            if (line != "listening on " + port)
            {
                throw new InvalidOperationException("The server stand-in did not start: " + line);
            }
        }

        /// <summary>
        /// Binding port 0 lets the system pick a free loopback port. The listener is stopped before
        /// returning, so the caller can bind that port itself.
        /// </summary>
        public static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public void Dispose()
        {
            // WaitForExit after Kill makes sure the process has ended before Dispose returns.
            _process.Kill();
            _process.WaitForExit();
        }
    }
}
