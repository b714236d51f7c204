/*
 * Handles the MI channel. MI data from the secure socket is decoded by one MIFraming instance and
 * queued through DataQueue.EnqueueMI. A real-time trade-data request is framed with that same
 * instance and sent on the socket's MI path.
 */
using TALRANIA.ProtocolFraming.MIFrame;
using TALRANIA.SecureMultiSocket;

namespace TALRANIA.Net.Communication
{
    /// <summary>
    /// The MI channel: the user's done trades.
    /// </summary>
    public class MICommunication : ChannelCommunication
    {
        private MIFraming _framing = new MIFraming();

        /// <summary>
        /// Call with on true, then false, for the same socket. Two calls with true subscribe the
        /// handler twice, so each incoming frame would be queued twice; false removes one
        /// subscription.
        /// </summary>
        protected override void Listen(SecureClientSocket socket, bool on)
        {
            if (on)
                socket.OnReceiveDataMI += socket_OnReceiveDataMI;
            else
                socket.OnReceiveDataMI -= socket_OnReceiveDataMI;
        }

        private void socket_OnReceiveDataMI(object sender, ReceiveEventArgs e)
        {
            // When DataQueue is null, the received bytes are dropped without being read.
            if (DataQueue != null)
                DataQueue.EnqueueMI(_framing.ReadFrame(ToArray(e)));
        }

        public void RequestAllRTTradeData(string userId, string mode, string filter, string sequence)
        {
            MIRTTradeRequest request = new MIRTTradeRequest { UserId = userId, Mode = mode, Filter = filter, Sequence = sequence };
            ClientSocket.SendDataMI(_framing.CreateFrame(request, 0));
        }
    }
}
