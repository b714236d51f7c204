using System;
using System.Net;
using System.Net.Sockets;

namespace TALRANIA.SecureMultiSocket
{
    /// <summary>
    /// The server end of the UDP link. A client finds it by sending a probe, the magic number as
    /// int32 LE, to the port the server announced; the server answers with the same probe and
    /// from then on sends its datagrams to that client.
    /// </summary>
    internal class UdpServer : IDisposable
    {
        private UdpClient _socket;
        private int _port;
        private IPEndPoint _client;

        /// <summary>
        /// Binds the port the first time, then answers the probes that have arrived. False when
        /// the port cannot be bound.
        /// </summary>
        public bool FindMe(int magic, int port)
        {
            try
            {
                if (_socket == null || _port != port)
                {
                    Dispose();
                    _socket = new UdpClient(new IPEndPoint(IPAddress.Any, port));
                    _port = port;
                }

                while (_socket.Available > 0)
                {
                    IPEndPoint from = new IPEndPoint(IPAddress.Any, 0);
                    byte[] probe = _socket.Receive(ref from);
                    if (UdpSearcher.IsProbe(probe, magic))
                    {
                        _client = from;
                        _socket.Send(probe, probe.Length, from);
                    }
                }
                return true;
            }
            catch (SocketException)
            {
                Dispose();
                return false;
            }
        }

        public void SendData(byte[] data)
        {
            if (_client != null)
                _socket.Send(data, data.Length, _client);
        }

        public void Dispose()
        {
            if (_socket != null)
                _socket.Close();
            _socket = null;
        }
    }
}
