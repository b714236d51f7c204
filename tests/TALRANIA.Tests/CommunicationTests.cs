/*
 * Wires RT and Iqp channels to a loopback client and a scripted server, then checks what crosses
 * the link each way. Serve sets the server's side: each RT trade-limit request is answered with a
 * fixed limit, and each Iqp record is queued in _iqpAtServer, with subscriptions also answered by
 * a quote. Wire gives each channel the shared client socket and the data set its answers go to.
 * The first test follows answers into data-set events. The second checks which Iqp frames are sent
 * as interest is added and dropped, and which are resent after a reconnect.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using TALRANIA.Net.Communication;
using TALRANIA.Net.Data;
using TALRANIA.ProtocolFraming;
using TALRANIA.ProtocolFraming.IqpFraming;
using TALRANIA.ProtocolFraming.RemoteTrading;
using TALRANIA.SecureMultiSocket;
using Xunit;

namespace TALRANIA.Tests
{
    /// <summary>
    /// The terminal's wiring as App.loadStaticObjects makes it, against a test server.
    /// </summary>
    public class CommunicationTests
    {
        /// <summary>
        /// Every Iqp record the server reads, in arrival order and across sessions. xUnit makes a
        /// new instance for each test, so each test starts with it empty.
        /// </summary>
        private readonly ConcurrentQueue<IqpFrameData> _iqpAtServer = new ConcurrentQueue<IqpFrameData>();

        /// <summary>
        /// Handlers are attached per session inside OnNewClient, so a session made by a reconnect
        /// answers the same way.
        /// </summary>
        private void Serve(Loopback link)
        {
            link.Server.OnNewClient += (s, e) =>
            {
                SecureServerSocket session = (SecureServerSocket)e.Client;
                session.OnReceiveDataRT += (sender, data) =>
                {
                    // One buffer may carry several records, so each request is answered on its
                    // own, echoing its ClientID; the first test expects this back as "limit C001
                    // 7500000".
                    foreach (RTTradeLimitRequest request in FieldRecord.ReadRecords<RTTradeLimitRequest>(data.ReceivedData.ToArray()))
                        session.SendDataRT(new RemoteTradingFraming().CreateFrame(new RTTradeLimitData { ClientID = request.ClientID, TradeLimit = "7500000" }, 0));
                };
                session.OnReceiveDataIqp += (sender, data) =>
                {
                    foreach (IqpFrameData frame in FieldRecord.ReadRecords<IqpFrameData>(data.ReceivedData.ToArray()))
                    {
                        // Queued before the type check, so unsubscribe and live-trade frames are
                        // recorded too, though only subscriptions get an answer.
                        _iqpAtServer.Enqueue(frame);
                        SubscribtionFrameData subscription = frame as SubscribtionFrameData;
                        if (subscription != null)
                            session.SendDataIqp(Encoding.UTF8.GetBytes(new QuoteFrameData { Code = subscription.StockCodes, [EnumQuoteFieldIdCode.LastTradePrice] = "4150" }.ToRecord()));
                    }
                };
            };
        }

        /// <summary>
        /// Both channels in a test share one client socket and one data set; the channel is
        /// returned so it can be wired and assigned in one line.
        /// </summary>
        private static T Wire<T>(T channel, Loopback link, S21DSet data) where T : ChannelCommunication
        {
            channel.Initialize(link.Client);
            channel.DataQueue = data;
            return channel;
        }

        [Fact]
        public void RequestsGoOutAndTheAnswersLandInTheDataSet()
        {
            using (Loopback link = new Loopback())
            {
                Serve(link);
                S21DSet data = new S21DSet();
                data.ClientSocket = link.Client;
                RTCommunication rt = Wire(new RTCommunication(), link, data);
                IqpCommunication iqp = Wire(new IqpCommunication(), link, data);
                Assert.True(Loopback.WaitFor(() => link.Client.Connected));

                List<string> events = new List<string>();
                data.OnTradeLimitLastData += (s, e) => events.Add("limit " + e.ClientID + " " + e.TradeLimit);
                data.OnQuoteDataChanged += (s, e) => events.Add("quote " + string.Join(",", e.CodeList));

                rt.RequestTradeLimitClient("C001", "1", "TLKM", "RG");
                SubscribtionFrameData subscription = new SubscribtionFrameData();
                subscription.Clear();
                subscription.SubscribeStock("TLKM");
                subscription.SubscribeField(EnumQuoteFieldIdCode.LastTradePrice);
                // Framed with the Iqp channel's own framing but written straight to the socket, so
                // the server sees a subscription for TLKM with the last-trade field.
                link.Client.SendDataIqp(Encoding.UTF8.GetBytes(iqp.IQPlusFraming.CreateFrame(subscription)));

                // Answers arrive on socket threads, so each poll runs both processing calls before
                // counting events. On a timeout, the message shows the events seen so far.
                Assert.True(Loopback.WaitFor(() =>
                {
                    data.ProcessCommandRT();
                    data.ProcessQueueQuote();
                    return events.Count == 2;
                }), string.Join("; ", events));
                // RT and Iqp answers come back independently, so their order is not fixed and the
                // events are sorted before comparing.
                Assert.Equal(new[] { "limit C001 7500000", "quote TLKM" }, events.OrderBy(x => x));
                // The server's text "4150" ends up as the numeric LastTradedPrice of the TLKM row.
                Assert.Equal(4150, data.Quote.FindByCode("TLKM").LastTradedPrice);
                rt.Dispose();
                iqp.Dispose();
            }
        }

        [Fact]
        public void SharedCodeIsUnsubscribedByItsLastScreenAndResentAfterAReconnect()
        {
            using (Loopback link = new Loopback())
            {
                Serve(link);
                IqpCommunication iqp = Wire(new IqpCommunication(), link, new S21DSet());
                link.Client.OnConnected += (s, e) => iqp.ResendAllInterestingInfo();
                Assert.True(Loopback.WaitFor(() => link.Client.Connected));

                iqp.InterestingOnQuote("BBCA");
                iqp.InterestingOnQuote("BBCA");
                iqp.InterestingOnQuote("TLKM");
                iqp.InterestingOnLiveTrade();
                iqp.DeinterestingOnQuote("");
                iqp.DeinterestingOnQuote("BBCA");
                iqp.DeinterestingOnQuote("TLKM");
                // BBCA is wanted twice and given up once, so it stays subscribed. TLKM's single
                // interest ends, so the last frame the server sees is its unsubscribe, with two
                // frames in all.
                Assert.True(Loopback.WaitFor(() => _iqpAtServer.Count == 2));
                Assert.Equal("TLKM", Assert.IsType<UnsubscribeFrameData>(_iqpAtServer.Last()).StockCode);

                IqpFrameData ignored;
                // Drained before the reconnect so that the count below holds only frames resent on
                // the new session.
                while (_iqpAtServer.TryDequeue(out ignored))
                {
                }
                link.Client.Disconnect();
                Assert.True(Loopback.WaitFor(() => !link.Client.Connected));
                // The OnConnected handler added above calls ResendAllInterestingInfo once this
                // connection is made.
                link.Client.Connect("127.0.0.1", link.Port);

                // A link that lands in the closing old session is dropped and connects again.
                Assert.True(Loopback.WaitFor(() => _iqpAtServer.Count >= 3, 30000));
                // What is resent is the interest still held: a BBCA subscription, a BBCA
                // best-quote request and the live-trade subscription; TLKM, given up, is absent.
                Assert.Equal("BBCA", Assert.IsType<SubscribtionFrameData>(_iqpAtServer.ElementAt(0)).StockCodes);
                Assert.Equal("BBCA", Assert.IsType<RequestBestQuoteOrderBookFrameData>(_iqpAtServer.ElementAt(1)).StockCode);
                Assert.Equal("1", Assert.IsType<LiveTradeSubscribeFrameData>(_iqpAtServer.ElementAt(2)).Subscribe);
            }
        }
    }
}
