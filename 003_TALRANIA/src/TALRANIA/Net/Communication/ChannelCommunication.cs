using TALRANIA.Net.Common;
using TALRANIA.SecureMultiSocket;

namespace TALRANIA.Net.Communication
{
    /// <summary>
    /// One channel of the terminal's link to the server: it reads each packet that arrives on
    /// its channel with the channel's framing and hands it to DataQueue.
    /// </summary>
    public abstract class ChannelCommunication
    {
        public SecureClientSocket ClientSocket { get; private set; }

        public IDataQueue DataQueue { get; set; }

        public void Initialize(SecureClientSocket socket)
        {
            ClientSocket = socket;
            Listen(socket, true);
        }

        public void Dispose()
        {
            if (ClientSocket != null)
                Listen(ClientSocket, false);
        }

        /// <summary>
        /// Starts or stops taking the receive event of the class's channel.
        /// </summary>
        protected abstract void Listen(SecureClientSocket socket, bool on);

        protected static byte[] ToArray(ReceiveEventArgs e)
        {
            byte[] packet = new byte[e.ReceivedData.Count];
            e.ReceivedData.CopyTo(packet, 0);
            return packet;
        }
    }
}
