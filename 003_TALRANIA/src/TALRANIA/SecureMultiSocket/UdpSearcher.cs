using System;
using System.Net;
using System.Net.Sockets;

namespace TALRANIA.SecureMultiSocket
{
    /// <summary>
    /// The client end of the UDP link: it probes the server's announced port (see UdpServer)
    /// and then polls the datagrams the server sends.
    /// </summary>
    internal class UdpSearcher : IDisposable
    {
        const int ReplyWait = 1000;
        const int ReceiveWait = 250;

        private UdpClient _socket;
        private byte[] _reply = new byte[0];
        private int _replyLength = 0;

        public int multicastPort;

        public byte[] ReplyBuffer
        {
            get { return _reply; }
        }

        public int ReplyLength
        {
            get { return _replyLength; }
        }

        /// <summary>
        /// Sends a probe to the server's UDP port; true when the server answered it.
        /// </summary>
        public bool ServerFinder(IPAddress server, int magic)
        {
            try
            {
                if (_socket == null)
                    _socket = new UdpClient(AddressFamily.InterNetwork);
                _socket.Connect(server, multicastPort);

                byte[] probe = BitConverter.GetBytes(magic);
                _socket.Send(probe, probe.Length);

                if (!_socket.Client.Poll(ReplyWait * 1000, SelectMode.SelectRead))
                    return false;

                IPEndPoint from = null;
                return IsProbe(_socket.Receive(ref from), magic);
            }
            catch (SocketException)
            {
                return false;
            }
        }

        /// <summary>
        /// Waits a short while for one datagram; ReplyLength is 0 when none came.
        /// </summary>
        public void ReceiveData()
        {
            _replyLength = 0;
            try
            {
                if (_socket != null && _socket.Client.Poll(ReceiveWait * 1000, SelectMode.SelectRead))
                {
                    IPEndPoint from = null;
                    _reply = _socket.Receive(ref from);
                    _replyLength = _reply.Length;
                }
            }
            catch (SocketException)
            {
            }
        }

        internal static bool IsProbe(byte[] datagram, int magic)
        {
            return datagram.Length == 4 && BitConverter.ToInt32(datagram, 0) == magic;
        }

        public void Dispose()
        {
            if (_socket != null)
                _socket.Close();
            _socket = null;
        }
    }
}
