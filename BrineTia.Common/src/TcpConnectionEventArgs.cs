using System;

namespace BrineTia.Common
{
    /// <summary>
    /// A client of a TCPIPServer connected or disconnected.
    /// </summary>
    public class TcpConnectionEventArgs : EventArgs
    {
        public int ClientNumber { get; }

        public TcpConnectionEventArgs(int clientNumber)
        {
            ClientNumber = clientNumber;
        }
    }
}
