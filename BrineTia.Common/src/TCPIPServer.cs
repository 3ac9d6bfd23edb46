using BrineTia.Common.Diagnostics;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace BrineTia.Common
{
    /// <summary>
    /// TCP server for text messages. It listens on all local addresses and numbers each client
    /// connection 1, 2, 3, ... in the order they connect.
    /// Framing, in both directions: a message is its text in UTF-8 followed by one NUL byte (0x00);
    /// XML text never holds a NUL.
    /// DataReceived is raised on a background thread for one whole message at a time: no two
    /// handlers run at once, whichever clients the messages come from. A handler answers with
    /// SendMessage; a message for a client that has gone is dropped.
    /// </summary>
    public class TCPIPServer
    {
        private readonly object mReceiveLock = new object();
        private readonly Dictionary<int, TcpClient> mClients = new Dictionary<int, TcpClient>();
        private TcpListener mListener;
        private int mLastClientNumber;

        public event EventHandler<TcpConnectionEventArgs> ClientConnected;
        public event EventHandler<TcpConnectionEventArgs> ClientDisconnected;
        public event EventHandler<TcpDataReceivedEventArgs> DataReceived;

        public void StartListening(int port)
        {
            try
            {
                // Throws when the port is in use, before any thread is started.
                TcpListener listener = new TcpListener(IPAddress.Any, port);
                listener.Start();
                mListener = listener;
                new Thread(() => zzAcceptClients(listener)) { IsBackground = true, Name = "TCPIPServer " + port }.Start();
            }
            catch (Exception exc)
            {
                throw Logging.LogException(
                    exc,
                    "port", port);
            }
        }

        /// <summary>
        /// Stops accepting and closes every client connection; each closed client raises
        /// ClientDisconnected.
        /// </summary>
        public void StopListening()
        {
            TcpListener listener = mListener;
            mListener = null;
            if (listener != null)
                listener.Stop();
            lock (mClients)
            {
                foreach (TcpClient client in mClients.Values)
                    client.Close();
            }
        }

        public void SendMessage(int clientNumber, string message)
        {
            TcpClient client;
            lock (mClients)
            {
                if (!mClients.TryGetValue(clientNumber, out client))
                    return;
            }
            try
            {
                byte[] bytes = Encoding.UTF8.GetBytes(message + "\0");
                // One writer at a time per client, so two messages never interleave.
                lock (client)
                {
                    client.GetStream().Write(bytes, 0, bytes.Length);
                }
            }
            catch (Exception exc)
            {
                Logging.LogException(
                    exc,
                    "clientNumber", clientNumber);
            }
        }

        private void zzAcceptClients(TcpListener listener)
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = listener.AcceptTcpClient();
                }
                catch (Exception exc)
                {
                    // StopListening ends the wait with an exception; anything else is logged.
                    if (mListener == listener)
                        Logging.LogException(exc);
                    return;
                }
                int clientNumber = Interlocked.Increment(ref mLastClientNumber);
                lock (mClients)
                {
                    mClients.Add(clientNumber, client);
                }
                new Thread(() => zzReadClient(clientNumber, client)) { IsBackground = true, Name = "TCPIPServer client " + clientNumber }.Start();
            }
        }

        private void zzReadClient(int clientNumber, TcpClient client)
        {
            zzRaise(ClientConnected, nameof(ClientConnected), new TcpConnectionEventArgs(clientNumber));
            try
            {
                NetworkStream stream = client.GetStream();
                MemoryStream message = new MemoryStream();
                byte[] buffer = new byte[4096];
                int count;
                // Read returns 0 when the client closes its end.
                while ((count = stream.Read(buffer, 0, buffer.Length)) > 0)
                {
                    for (int i = 0; i < count; i++)
                    {
                        if (buffer[i] != 0)
                        {
                            message.WriteByte(buffer[i]);
                            continue;
                        }
                        string text = Encoding.UTF8.GetString(message.ToArray());
                        message.SetLength(0);
                        lock (mReceiveLock)
                        {
                            zzRaise(DataReceived, nameof(DataReceived), new TcpDataReceivedEventArgs(clientNumber, text));
                        }
                    }
                }
            }
            catch (IOException)
            {
                // The connection was reset, or closed by StopListening.
            }
            catch (ObjectDisposedException)
            {
            }
            catch (Exception exc)
            {
                // Caught here: an exception left on this thread would end the whole program.
                Logging.LogException(
                    exc,
                    "clientNumber", clientNumber);
            }
            finally
            {
                lock (mClients)
                {
                    mClients.Remove(clientNumber);
                }
                client.Close();
                zzRaise(ClientDisconnected, nameof(ClientDisconnected), new TcpConnectionEventArgs(clientNumber));
            }
        }

        /// <summary>
        /// Exceptions from handlers are logged and swallowed, so a failing handler cannot end the
        /// connection.
        /// </summary>
        private void zzRaise<T>(EventHandler<T> theEvent, string eventName, T e)
        {
            try
            {
                if (theEvent == null)
                    return;
                theEvent(this, e);
            }
            catch (Exception exc)
            {
                Logging.LogEventException(exc, eventName, theEvent);
            }
        }
    }
}
