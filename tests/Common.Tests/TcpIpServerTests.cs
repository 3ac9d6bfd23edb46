/*
 * Starts TCPIPServer on a free loopback port, sends one message from a plain TcpClient, and checks
 * that the DataReceived handler sees it. It also checks that the handler's SendMessage reply
 * reaches the client. Both directions are framed here as UTF-8 text ending in a zero byte.
 */
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Xunit;

namespace BrineTia.Common.Tests
{
    public class TcpIpServerTests
    {
        [Fact]
        public void ClientMessageReachesDataReceivedAndSendMessageAnswers()
        {
            // Port 0 makes the OS choose a free port. The probe listener is stopped to release the
            // port for the server.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            var server = new TCPIPServer();
            string received = null;
            server.DataReceived += (sender, e) =>
            {
                received = e.MessageText;
                server.SendMessage(e.ClientNumber, "<Pong/>");
            };
            server.StartListening(port);
            try
            {
                using (var client = new TcpClient("127.0.0.1", port) { ReceiveTimeout = 10000 })
                {
                    NetworkStream stream = client.GetStream();
                    byte[] request = Encoding.UTF8.GetBytes("<Ping/>\0");
                    stream.Write(request, 0, request.Length);
                    var reply = new MemoryStream();
                    int b;
                    // ReadByte returns 0 at the message terminator and -1 at end of stream, and
                    // either value ends the loop.
                    while ((b = stream.ReadByte()) > 0)
                        reply.WriteByte((byte)b);
                    Assert.Equal("<Pong/>", Encoding.UTF8.GetString(reply.ToArray()));
                    Assert.Equal("<Ping/>", received);
                }
            }
            finally
            {
                // The finally block stops the server even when an assertion fails.
                server.StopListening();
            }
        }
    }
}
