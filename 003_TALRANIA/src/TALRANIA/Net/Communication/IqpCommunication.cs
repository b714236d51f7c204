using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using TALRANIA.ProtocolFraming.IqpFraming;
using TALRANIA.SecureMultiSocket;

namespace TALRANIA.Net.Communication
{
    /// <summary>
    /// The Iqp channel: quotes, order books and live trades. It counts the screens interested in
    /// each code, so that a code shared by several screens is unsubscribed only when the last
    /// one lets it go, and subscribes them all again after a reconnect.
    /// </summary>
    public class IqpCommunication : ChannelCommunication
    {
        private IqpProtocolFraming _framing = new IqpProtocolFraming();
        private Dictionary<string, int> _interests = new Dictionary<string, int>();
        private bool _liveTrade = false;

        public IqpProtocolFraming IQPlusFraming
        {
            get { return _framing; }
        }

        protected override void Listen(SecureClientSocket socket, bool on)
        {
            if (on)
                socket.OnReceiveDataIqp += socket_OnReceiveDataIqp;
            else
                socket.OnReceiveDataIqp -= socket_OnReceiveDataIqp;
        }

        private void socket_OnReceiveDataIqp(object sender, ReceiveEventArgs e)
        {
            if (DataQueue != null)
                DataQueue.EnqueueIqp(_framing.ReadFrame(ToArray(e)));
        }

        private void Send(IqpFrameData frame)
        {
            ClientSocket.SendDataIqp(Encoding.UTF8.GetBytes(_framing.CreateFrame(frame)));
        }

        public void InterestingOnQuote(string code)
        {
            lock (_interests)
            {
                int count;
                _interests.TryGetValue(code, out count);
                _interests[code] = count + 1;
            }
        }

        /// <summary>
        /// Lets go of one interest in the code; with none left the code is unsubscribed.
        /// </summary>
        public void DeinterestingOnQuote(string code)
        {
            if (code == "")
                return;

            lock (_interests)
            {
                int count;
                if (_interests.TryGetValue(code, out count) && count > 1)
                {
                    _interests[code] = count - 1;
                    return;
                }
                _interests.Remove(code);
            }
            Send(new UnsubscribeFrameData { StockCode = code });
        }

        public void InterestingOnLiveTrade()
        {
            _liveTrade = true;
            Send(new LiveTradeSubscribeFrameData { Subscribe = "1" });
        }

        public void DeinterestingOnLiveTrade()
        {
            _liveTrade = false;
            Send(new LiveTradeSubscribeFrameData { Subscribe = "0" });
        }

        /// <summary>
        /// Subscribes every code still of interest to every quote field, with its order book,
        /// and the live trades when they are on.
        /// </summary>
        public void ResendAllInterestingInfo()
        {
            string[] codes;
            lock (_interests)
            {
                codes = _interests.Keys.ToArray();
            }

            foreach (string code in codes)
            {
                SubscribtionFrameData subscription = new SubscribtionFrameData();
                subscription.Clear();
                subscription.SubscribeStock(code);
                foreach (EnumQuoteFieldIdCode field in Enum.GetValues(typeof(EnumQuoteFieldIdCode)))
                    subscription.SubscribeField(field);
                Send(subscription);
                Send(new RequestBestQuoteOrderBookFrameData { StockCode = code });
            }

            if (_liveTrade)
                Send(new LiveTradeSubscribeFrameData { Subscribe = "1" });
        }
    }
}
