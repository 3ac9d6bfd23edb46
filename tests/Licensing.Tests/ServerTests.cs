/*
 * Runs the licence Server inside the test process and checks its replies to XML requests sent over
 * a loopback socket. A static constructor points the Mono registry at a fresh temporary folder and
 * writes the entitlement URL and data folder there. Each test instance then picks a free port,
 * stores it in the same key and starts the server, and Dispose stops it and deletes the licence
 * file. zzAsk opens one connection per request, sends it NUL-terminated and parses the reply as
 * XML, while two tests use reflection to reach private fields of Server.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Xml;
using BrineTia.Common;
using Microsoft.Win32;
using Xunit;

namespace BrineTia.Licensing.Tests
{
    /// <summary>
    /// The licence service's jobs: the real Server, started and stopped as the service manager
    /// does, talked to over TCP in TCPIPServer's framing (UTF-8 text ending in a NUL byte). The
    /// entitlement server stand-in listens on 127.0.0.1:48990 (scripts/services.sh starts it).
    /// </summary>
    public class ServerTests : IDisposable
    {
        /// <summary>
        /// Exposes the protected start and stop hooks, so tests can run the service without a
        /// service manager.
        /// </summary>
        private class ServiceUnderTest : Server
        {
            public void Start() => OnStart(new string[0]);
            public void Stop() => OnStop();
        }

        /// <summary>
        /// A well-formed licence without an id attribute: written as it stands it fails validation,
        /// and with a computed id it loads as Permanent.
        /// </summary>
        private const string Licence = "<License><ClientId>C1</ClientId><RegistrationName>Acme</RegistrationName><LicenseType>Permanent</LicenseType>"
            + "<Expiration>2099-12-31</Expiration><Modules><Module><ModuleId>BuyOut</ModuleId><SeatLimit>999</SeatLimit></Module></Modules></License>";
        private static readonly string sLicenceFile;
        private readonly ServiceUnderTest mServer = new ServiceUnderTest();
        private readonly int mPort;
        private bool mStopped;

        /// <summary>
        /// Runs once, before any test; MONO_REGISTRY_PATH has to be set before the first Registry
        /// access, or the keys land in the shared registry.
        /// </summary>
        static ServerTests()
        {
            // Mono keeps HKLM under MONO_REGISTRY_PATH: a fresh machine of the tests' own.
            string root = Path.Combine(Path.GetTempPath(), "buyout-licensing-tests-" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(root, "registry"));
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(@"Software\BrineTia\License"))
            {
                key.SetValue("EntitlementUrl", "http://127.0.0.1:48990/Online/Entitlement");
                key.SetValue("DataFolder", Path.Combine(root, "data"));
            }
            // The data folder is created here because License.xml lives in it, and Dispose deletes
            // that file after every test.
            sLicenceFile = Path.Combine(Directory.CreateDirectory(Path.Combine(root, "data")).FullName, "License.xml");
        }

        public ServerTests()
        {
            // Binding to port 0 lets the operating system pick a free port, and the listener is
            // stopped at once so the server can bind that number.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            mPort = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            // The port is written before Start, so the server finds this test's port when it
            // starts.
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(@"Software\BrineTia\License"))
                key.SetValue("Port", mPort, RegistryValueKind.DWord);
            mServer.Start();
        }

        public void Dispose()
        {
            // StopEndsListening has already stopped the server and set mStopped, so this avoids
            // stopping it twice.
            if (!mStopped)
                mServer.Stop();
            // Deleting the licence file puts the next test back on a machine with no licence.
            File.Delete(sLicenceFile);
        }

        private XmlElement zzAsk(string request)
        {
            // The 30 s receive timeout makes a server that never answers fail the test instead of
            // hanging it.
            using (var client = new TcpClient("127.0.0.1", mPort) { ReceiveTimeout = 30000 })
            {
                NetworkStream stream = client.GetStream();
                byte[] bytes = Encoding.UTF8.GetBytes(request + "\0");
                stream.Write(bytes, 0, bytes.Length);
                var reply = new MemoryStream();
                int b;
                // The loop ends on the NUL terminator (0) or at end of stream (-1), and decoding
                // waits for the whole reply, so a multi-byte UTF-8 character is never split.
                while ((b = stream.ReadByte()) > 0)
                    reply.WriteByte((byte)b);
                var doc = new XmlDocument();
                doc.LoadXml(Encoding.UTF8.GetString(reply.ToArray()));
                return doc.DocumentElement;
            }
        }

        [Fact]
        public void QueryOnAFreshMachineGivesTheLicenceOfTypeNone()
        {
            XmlElement reply = zzAsk("<Query/>");
            Assert.Equal("License", reply.Name);
            Assert.Equal("None", reply["LicenseType"].InnerText);
        }

        [Theory]
        [InlineData("<Sync/>", "SyncServer refused for client ''")]
        [InlineData("<SetRegistrationInfo><ClientId>C1</ClientId><RegistrationName>Acme</RegistrationName></SetRegistrationInfo>", "SyncServer refused for client 'C1'")]
        [InlineData("<Deauthorize/>", "DeauthorizeServer refused")]
        [InlineData("<Allocate><ModuleId>BuyOut</ModuleId><Seats>2</Seats></Allocate>", "SyncServer refused")]
        public void EntitlementRequestsReportTheEntitlementServersRefusal(string request, string refusal)
        {
            // The entitlement service at the configured URL refuses these calls, so each reply is
            // an Error whose message starts with the refusal. Registration info leads to a sync
            // that names the new client id C1, and an allocation also goes through a sync.
            XmlElement reply = zzAsk(request);
            Assert.Equal("Error", reply.Name);
            Assert.StartsWith(refusal, reply["Message"].InnerText);
        }

        [Fact]
        public void AcquireUseWithoutALicenceIsRefused()
        {
            XmlElement reply = zzAsk("<AcquireUse WorkstationId=\"WS1\" UserName=\"bob\"><ModuleId>BuyOut</ModuleId><SessionId>s1</SessionId></AcquireUse>");
            Assert.Equal("AcquireUse", reply.Name);
            Assert.Equal("False", reply.GetAttribute("status"));
            Assert.Equal("No license.  Please run Buyout License Administrator.", reply["Message"].InnerText);
        }

        [Fact]
        public void AHandWrittenLicenceFileIsInvalid()
        {
            // The hand-written file is found but fails validation, which gives the 'not valid'
            // message rather than the 'No license' one.
            File.WriteAllText(sLicenceFile, Licence);
            XmlElement reply = zzAsk("<AcquireUse WorkstationId=\"WS1\" UserName=\"bob\"><ModuleId>BuyOut</ModuleId><SessionId>s1</SessionId></AcquireUse>");
            Assert.Equal("False", reply.GetAttribute("status"));
            Assert.Equal("License is not valid.  Please contact technical support.", reply["Message"].InnerText);
        }

        [Fact]
        public void ALicenceSavedFromASignedReplyStillLoads()
        {
            var response = new XmlDocument();
            response.LoadXml(Licence);
            // The id is the SHA-1 hash of the inner XML encrypted under the key literal, and the
            // Query below shows the server loads the file Save writes.
            response.DocumentElement.SetAttribute("id", Encryption.GetSha1HashCode(Encryption.EncryptString(response.DocumentElement.InnerXml, "<ENCRYPTION_KEY>")));
            new License(response).Save();
            Assert.Equal("Permanent", zzAsk("<Query/>")["LicenseType"].InnerText);
        }

        [Fact]
        public void ReleaseUseOfAnUnknownSessionAnswersAsReleaseUse()
        {
            // An unknown session still gets a ReleaseUse reply, with status False, and not an
            // Error.
            XmlElement reply = zzAsk("<ReleaseUse><ModuleId>BuyOut</ModuleId><SessionId>s1</SessionId></ReleaseUse>");
            Assert.Equal("ReleaseUse", reply.Name);
            Assert.Equal("False", reply.GetAttribute("status"));
        }

        [Theory]
        [InlineData("<Bogus/>")]
        [InlineData("not xml")]
        public void UnknownOrMalformedRequestGetsAnError(string request)
        {
            // An unknown element and text that is not XML both produce an Error root.
            Assert.Equal("Error", zzAsk(request).Name);
        }

        [Fact]
        public void ReaperDropsIdleSessionsOnItsTimer()
        {
            var module = new LicenseModule { ModuleId = "BuyOut", SeatLimit = 2 };
            module.CurrentUsers.Add(new LicenseModuleUser { SessionID = "idle", LastRefresh = DateTime.Now.AddMinutes(-15) }, "idle");
            module.CurrentUsers.Add(new LicenseModuleUser { SessionID = "busy", LastRefresh = DateTime.Now }, "busy");
            var license = new License();
            license.Modules.Add(module, module.ModuleId);
            // mLicense and mTimer are private fields of Server, so reflection is used to plant a
            // licence with one session idle for 15 minutes and one just refreshed.
            typeof(Server).GetField("mLicense", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(mServer, license);
            var timer = (System.Timers.Timer)typeof(Server).GetField("mTimer", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(mServer);
            // A 50 ms interval makes the reaper run while the test waits; the loop polls at most
            // 100 times 50 ms, about 5 s, and ends early once one user is left.
            timer.Interval = 50;
            for (int i = 0; i < 100 && module.CurrentUsers.Count > 1; i++)
                Thread.Sleep(50);
            Assert.False(module.CurrentUsers.Contains("idle"));
            Assert.True(module.CurrentUsers.Contains("busy"));
        }

        [Fact]
        public void StopEndsListening()
        {
            // After Stop nothing listens on mPort, so the connection attempt must throw a
            // SocketException.
            mServer.Stop();
            mStopped = true;
            Assert.ThrowsAny<SocketException>(() => new TcpClient("127.0.0.1", mPort));
        }
    }
}
