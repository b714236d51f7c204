/*
 * Handles the RT channel in the same way as the MI channel. RT data from the socket is decoded by
 * one RemoteTradingFraming instance and queued through DataQueue.EnqueueRT. Each public Request
 * method builds one request object from its arguments and passes it to Send, which frames it and
 * writes it to the socket's RT path. The Request methods return nothing to the caller.
 */
using System;
using TALRANIA.ProtocolFraming.RemoteTrading;
using TALRANIA.SecureMultiSocket;

namespace TALRANIA.Net.Communication
{
    /// <summary>
    /// The RT channel: trading requests and their answers.
    /// </summary>
    public class RTCommunication : ChannelCommunication
    {
        private RemoteTradingFraming _framing = new RemoteTradingFraming();

        /// <summary>
        /// Pair on true and on false for the same socket. Subscribing twice makes every RT frame
        /// reach the queue twice.
        /// </summary>
        protected override void Listen(SecureClientSocket socket, bool on)
        {
            if (on)
                socket.OnReceiveDataRT += socket_OnReceiveDataRT;
            else
                socket.OnReceiveDataRT -= socket_OnReceiveDataRT;
        }

        private void socket_OnReceiveDataRT(object sender, ReceiveEventArgs e)
        {
            // With no DataQueue, the received bytes are dropped without being decoded.
            if (DataQueue != null)
                DataQueue.EnqueueRT(_framing.ReadFrame(ToArray(e)));
        }

        /// <summary>
        /// All RT requests are framed and written here, so every Request method uses the same
        /// framing call and the same socket.
        /// </summary>
        private void Send(RTData request)
        {
            ClientSocket.SendDataRT(_framing.CreateFrame(request, 0));
        }

        public void RequestAllBoard()
        {
            Send(new RTBoardRequest());
        }

        public void RequestTradeLimitClient(string clientId, string liquidity, string stockId, string boardId)
        {
            Send(new RTTradeLimitRequest { ClientID = clientId, Liquidity = liquidity, StockID = stockId, BoardID = boardId });
        }

        public void RequestStockBalanceClient(string clientId, string stockId, string boardId)
        {
            Send(new RTStockBalanceRequest { ClientID = clientId, StockID = stockId, BoardID = boardId });
        }

        public void RequestClientPositionPortfolio(string date, string userId, string asSales, string asDealer, string asController,
            string param6, string param7, string clientId, string officeId)
        {
            Send(new RTClientPositionPortfolioRequest
            {
                Date = date, UserId = userId, AsSales = asSales, AsDealer = asDealer, AsController = asController,
                Param6 = param6, Param7 = param7, ClientID = clientId, OfficeID = officeId
            });
        }

        public void RequestClientPortfolioDetail(DateTime date, string clientId)
        {
            // The date becomes a two-digit month, day and year. In a custom format, '/' stands for
            // the current culture's date separator, so the exact text follows that culture; a
            // January date starts with 01.
            Send(new RTClientPortfolioDetailRequest { Date = date.ToString("MM/dd/yy"), ClientID = clientId });
        }

        public void RequestAllOrder(string userId, int statusUser)
        {
            // statusUser is sent as decimal text, so 2 becomes "2". This is the same int type as
            // RTUserRow.StatusUser.
            Send(new RTAllOrderRequest { UserId = userId, StatusUser = statusUser.ToString() });
        }
    }
}
