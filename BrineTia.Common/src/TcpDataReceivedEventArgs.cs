using System;

namespace BrineTia.Common
{
    /// <summary>
    /// One whole text message received by a TCPIPServer from a numbered client.
    /// </summary>
    public class TcpDataReceivedEventArgs : EventArgs
    {
        public int ClientNumber { get; }
        public string MessageText { get; }

        public TcpDataReceivedEventArgs(int clientNumber, string messageText)
        {
            ClientNumber = clientNumber;
            MessageText = messageText;
        }
    }
}
