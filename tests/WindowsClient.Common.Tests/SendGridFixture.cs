/*
 * Starts the Python SendGrid server from the repository's stubs folder on a free loopback port,
 * with a fresh outbox folder, and points Email.HostSetting at it. Messages then reads that
 * folder's .eml files. The constructor returns once the port accepts connections or after 30 s,
 * whichever comes first; Dispose kills the server and waits for it to exit.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using BrineTia.Common;

namespace BrineTia.Common.WindowsClient.Tests
{
    /// <summary>
    /// The SendGrid stand-in (stubs/SendGrid) on a free port with an outbox of its own; the e-mail
    /// host setting points this process at it.
    /// </summary>
    public sealed class SendGridFixture : IDisposable
    {
        private readonly Process mServer;
        public string Outbox { get; } = Path.Combine(Path.GetTempPath(), "sendgrid-outbox-" + Guid.NewGuid().ToString("N"));

        public SendGridFixture()
        {
            var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            // Walks up from the test output folder to the first ancestor that holds the server
            // script and uses it as the working directory.
            while (!File.Exists(Path.Combine(dir.FullName, "stubs", "SendGrid", "sendgrid_server.py")))
                dir = dir.Parent;
            // Port 0 lets the system pick a free port, which is read and then released for the
            // server to bind.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            mServer = Process.Start(new ProcessStartInfo("python3", $"stubs/SendGrid/sendgrid_server.py {port} \"{Outbox}\"") { WorkingDirectory = dir.FullName, UseShellExecute = false });
            Environment.SetEnvironmentVariable(Email.HostSetting, "http://127.0.0.1:" + port);
            var until = DateTime.Now.AddSeconds(30);
            while (!zzListening(port) && DateTime.Now < until)
                Thread.Sleep(20);
        }

        /// <summary>
        /// The texts of the messages written to the outbox so far, oldest first.
        /// </summary>
        public List<string> Messages()
        {
            // Returns an empty list while the outbox folder does not exist.
            return Directory.Exists(Outbox) ? Directory.GetFiles(Outbox, "*.eml").OrderBy(f => f).Select(File.ReadAllText).ToList() : new List<string>();
        }

        /// <summary>
        /// Connecting succeeds only once the server accepts; a refused connection raises
        /// SocketException.
        /// </summary>
        private static bool zzListening(int port)
        {
            try
            {
                using (new TcpClient("127.0.0.1", port)) return true;
            }
            catch (SocketException)
            {
                return false;
            }
        }

        public void Dispose()
        {
            mServer.Kill();
            mServer.WaitForExit();
        }
    }
}
