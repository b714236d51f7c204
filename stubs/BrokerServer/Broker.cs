// Stand-in for the broker's server: the answers to each request the terminal sends, from broker.xml.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Xml;
using TALRANIA.ProtocolFraming;
using TALRANIA.ProtocolFraming.IqpFraming;
using TALRANIA.ProtocolFraming.MIFrame;
using TALRANIA.ProtocolFraming.RemoteTrading;
using TALRANIA.SecureMultiSocket;

namespace TALRANIA.BrokerServer
{
    /// <summary>
    /// The market and the accounts of the stand-in server. Every client and stock of the data
    /// belongs to every user. An order priced at or through the opposite best price is matched
    /// in full at that price; the trade goes to the trade lists, the live-trade feeds and the
    /// quotes of the sessions that asked for them.
    /// </summary>
    internal partial class Broker
    {
        const char FieldSeparator = FieldRecord.FieldSeparator;
        const char RecordSeparator = FieldRecord.RecordSeparator;
        const string OwnBrokerID = "XX";

        private class Session
        {
            public SecureServerSocket Socket;
            public Dictionary<string, string> User;
            public bool LiveTrade;
            public bool TradeList;
            public Dictionary<string, string[]> Quotes = new Dictionary<string, string[]>();
        }

        private object _lock = new object();
        private Dictionary<SecureServerSocket, Session> _sessions = new Dictionary<SecureServerSocket, Session>();
        private List<Dictionary<string, string>> _users;
        private List<Dictionary<string, string>> _clients;
        private List<Dictionary<string, string>> _autoSplits;
        private List<Dictionary<string, string>> _holdings;
        private List<Dictionary<string, string>> _stocks;
        private List<Dictionary<string, string>> _indices;
        private List<Dictionary<string, string>> _priceFraksi;
        private List<Dictionary<string, string>> _brokers;
        private List<Dictionary<string, string>> _boards;
        private List<RTOrderData> _orders = new List<RTOrderData>();
        private List<MIRTTradeData> _trades = new List<MIRTTradeData>();
        private List<string[]> _bots = new List<string[]>();
        private int _nextOrderId = 1000;
        private int _nextBotId = 1;

        public Broker(string dataFile)
        {
            XmlDocument data = new XmlDocument();
            data.Load(dataFile);
            Func<string, List<Dictionary<string, string>>> read = name => data.DocumentElement.SelectNodes(name).Cast<XmlElement>()
                .Select(e => e.Attributes.Cast<XmlAttribute>().ToDictionary(a => a.Name, a => a.Value)).ToList();
            _users = read("User");
            _clients = read("Client");
            _autoSplits = read("AutoSplit");
            _holdings = read("Holding");
            _stocks = read("Stock");
            _indices = read("Index");
            _priceFraksi = read("PriceFraksi");
            _brokers = read("Broker");
            _boards = read("Board");
            _corporateActions = read("CorporateAction");
            _personalData = read("PersonalData");
        }

        #region Sessions
        public void Attach(SecureServerSocket socket)
        {
            Session session = new Session { Socket = socket };
            lock (_lock)
                _sessions[socket] = session;

            socket.OnReceiveDataRT += (s, e) => Handle(session, e, OnRT);
            socket.OnReceiveDataMI += (s, e) => Handle(session, e, OnMI);
            socket.OnReceiveDataIqp += (s, e) => Handle(session, e, OnIqp);
            socket.OnReceiveDataArm += (s, e) => Handle(session, e, OnArm);
        }

        public void Detach(SecureServerSocket socket)
        {
            lock (_lock)
                _sessions.Remove(socket);
        }

        private void Handle(Session session, ReceiveEventArgs e, Action<Session, byte[]> handler)
        {
            byte[] packet = new byte[e.ReceivedData.Count];
            e.ReceivedData.CopyTo(packet, 0);
            lock (_lock)
            {
                try
                {
                    handler(session, packet);
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Request failed: " + ex.Message);
                }
            }
        }

        private static byte[] Frame(IEnumerable<FieldRecord> records)
        {
            return Encoding.UTF8.GetBytes(string.Concat(records.Select(r => r.ToRecord())));
        }

        private static T Record<T>(Dictionary<string, string> fields) where T : FieldRecord, new()
        {
            T record = new T();
            foreach (KeyValuePair<string, string> field in fields)
                record.Values[field.Key] = field.Value;
            return record;
        }

        private static double Number(string text)
        {
            double value;
            double.TryParse(text, NumberStyles.Any, CultureInfo.InvariantCulture, out value);
            return value;
        }

        private static string Text(double value)
        {
            return value.ToString(CultureInfo.InvariantCulture);
        }

        private static string Field(Dictionary<string, string> fields, string name)
        {
            string value;
            return fields.TryGetValue(name, out value) ? value : "";
        }
        #endregion

        #region RT
        private void OnRT(Session session, byte[] packet)
        {
            List<RTData> answer = new List<RTData>();
            foreach (RTData request in FieldRecord.ReadRecords<RTData>(packet))
            {
                if (request is RTLogOnData)
                    answer.AddRange(LogOn(session, (RTLogOnData)request));
                else if (request is RTCheckConnectData)
                    answer.Add(request);
                else if (request is RTBoardRequest)
                    answer.AddRange(_boards.Select(Record<RTBoardData>));
                else if (session.User == null)
                    answer.Add(new RTMessageData { Message = "You are not logged on to this server." });
                else
                    answer.AddRange(Answer(session, request));
            }
            if (answer.Count > 0)
                session.Socket.SendDataRT(Frame(answer));
        }

        private IEnumerable<RTData> LogOn(Session session, RTLogOnData logOn)
        {
            Dictionary<string, string> user = _users.FirstOrDefault(u => Field(u, "UserID").Equals(logOn.UserId, StringComparison.OrdinalIgnoreCase));
            if (user == null || Field(user, "Password") != logOn.Password)
                return new RTData[] { new RTMessageData { Message = "Invalid user id or password." } };

            session.User = user;
            List<RTData> answer = new List<RTData> { Record<RTUserData>(user) };
            answer[0].Values.Remove("Password");
            answer[0].Values["UserID"] = logOn.UserId;
            answer.AddRange(_clients.Select(Record<RTClientData>));
            answer.AddRange(_autoSplits.Select(Record<RTClientAutoSplitData>));
            answer.AddRange(_stocks.Select(Record<RTStockData>));
            answer.AddRange(_priceFraksi.Select(Record<RTPriceFraksiData>));
            answer.AddRange(_brokers.Select(Record<RTBrokerData>));
            return answer;
        }

        private IEnumerable<RTData> Answer(Session session, RTData request)
        {
            string user = Field(session.User, "UserID");
            switch (request)
            {
                case RTOrderSaveDataRequest order:
                    return SaveOrder(order);
                case RTOrderWithdrawData withdraw:
                    RTOrderData withdrawn = _orders.FirstOrDefault(o => o.OrderID == withdraw.OrderId);
                    if (withdrawn == null)
                        return new RTData[] { new RTMessageData { Message = "Order " + withdraw.OrderId + " not found." } };
                    if (withdrawn.Values["OrderStatus"] != "O")
                        return new RTData[] { new RTMessageData { Message = "Order " + withdraw.OrderId + " can no longer be withdrawn." } };
                    withdrawn.Values["OrderStatus"] = "W";
                    withdrawn.Values["LastUpdate"] = DateTime.Now.ToString("HH:mm:ss");
                    return new RTData[] { withdrawn };
                case RTAllOrderRequest all:
                    return _orders.Cast<RTData>().Concat(new RTData[] { new RTOrderEndData() });
                case RTTradeLimitRequest limit:
                    return new RTData[] { new RTTradeLimitData { ClientID = limit.ClientID, TradeLimit = Field(Client(limit.ClientID), "TradeLimit") } };
                case RTStockBalanceRequest balance:
                    Dictionary<string, string> holding = Holding(balance.ClientID, balance.StockID, false);
                    return new RTData[] { new RTStockBalanceData { ClientID = balance.ClientID, StockID = balance.StockID, Balance = holding != null ? holding["Balance"] : "0" } };
                case RTClientPositionPortfolioRequest position:
                    RTCashPositionData cash = Record<RTCashPositionData>(Client(position.ClientID));
                    cash.ClientID = position.ClientID;
                    return new RTData[] { cash };
                case RTClientPortfolioDetailRequest detail:
                    return Portfolio(detail.ClientID);
                case RTClientPortfolioHeaderDataRequest header:
                    RTClientPortfolioHeaderData headerData = Record<RTClientPortfolioHeaderData>(Client(header.ClientId));
                    headerData.ClientId = header.ClientId;
                    return new RTData[] { headerData };
                case RTCurrentRatioRequest ratio:
                    return new RTData[] { new RTCurrentRatioData { ClientID = ratio.ClientID, ClientRatio = Field(Client(ratio.ClientID), "ClientRatio") } };
                case RTPotentialRatioRequest potential:
                    return new RTData[] { new RTPotentialRatioData { ClientID = potential.ClientID, ClientRatio = Field(Client(potential.ClientID), "ClientRatio") } };
                case RTChangePasswordDataRequest change:
                    if (!change.UserId.Equals(user, StringComparison.OrdinalIgnoreCase) || change.OldPassword != session.User["Password"])
                        return new RTData[] { new RTMessageData { Message = "PASSWORD CHANGE FAILED: the old password is wrong." } };
                    session.User["Password"] = change.NewPassword;
                    return new RTData[] { new RTMessageData { Message = "PASSWORD CHANGE SUCCESS." } };
            }
            return new RTData[0];
        }

        private Dictionary<string, string> Client(string clientID)
        {
            return _clients.FirstOrDefault(c => c["ClientID"] == clientID) ?? new Dictionary<string, string>();
        }

        private Dictionary<string, string> Stock(string code)
        {
            return _stocks.FirstOrDefault(s => s["StockID"] == code);
        }

        private Dictionary<string, string> Holding(string clientID, string stockID, bool create)
        {
            Dictionary<string, string> holding = _holdings.FirstOrDefault(h => h["ClientID"] == clientID && h["StockID"] == stockID);
            if (holding == null && create)
            {
                holding = new Dictionary<string, string> { { "ClientID", clientID }, { "StockID", stockID }, { "Balance", "0" }, { "AvgPrice", "0" }, { "HairCut", "0" }, { "Liquidity", "1" } };
                _holdings.Add(holding);
            }
            return holding;
        }

        /// <summary>
        /// A client's stocks valued at the last price; one record with no StockID when it holds none.
        /// </summary>
        private IEnumerable<RTData> Portfolio(string clientID)
        {
            List<RTData> answer = new List<RTData>();
            foreach (Dictionary<string, string> holding in _holdings.Where(h => h["ClientID"] == clientID))
            {
                Dictionary<string, string> stock = Stock(holding["StockID"]);
                double balance = Number(holding["Balance"]);
                double lot = Number(Field(stock, "Lot"));
                double last = Number(Field(stock, "LastTradePrice"));
                double stockValue = balance * Number(holding["AvgPrice"]);
                double marketValue = balance * last;
                RTStockPositionData position = Record<RTStockPositionData>(holding);
                position.Values["NetBalance"] = Text(balance);
                position.Values["NetBalanceInLot"] = Text(lot > 0 ? balance / lot : 0);
                position.Values["ClosePrice"] = Field(stock, "PrevClosePrice");
                position.Values["MarketPrice"] = Text(last);
                position.Values["LastPrice"] = Text(last);
                position.Values["StockVal"] = Text(stockValue);
                position.Values["MarketVal"] = Text(marketValue);
                position.Values["LqValue"] = Text(marketValue * (1 - Number(holding["HairCut"])));
                position.Values["Unrealized"] = Text(marketValue - stockValue);
                position.Values["UnrealizedPct"] = Text(stockValue > 0 ? (marketValue - stockValue) / stockValue * 100 : 0);
                answer.Add(position);
            }
            if (answer.Count == 0)
                answer.Add(new RTStockPositionData { ClientID = clientID });
            return answer;
        }
        #endregion

        #region Orders and trades
        /// <summary>
        /// A new order (OrderId "0") gets an id; an amend changes the price and lot of its order;
        /// a cash withdrawal (BuySell "8") is only taken. The answer carries ClientOrderId.
        /// </summary>
        private IEnumerable<RTData> SaveOrder(RTOrderSaveDataRequest request)
        {
            string clientID = request.ClientId.TrimEnd('*');
            RTOrderData order = _orders.FirstOrDefault(o => request.OrderId != "0" && o.OrderID == request.OrderId);
            if (order == null)
            {
                order = new RTOrderData { OrderID = Text(_nextOrderId++) };
                order.Values["MarketOrderID"] = "M" + order.OrderID;
                order.Values["ClientID"] = clientID;
                order.Values["ClientName"] = Field(Client(clientID), "ClientName");
                order.Values["StockID"] = request.StockId;
                order.Values["BoardID"] = request.BoardId;
                order.Values["MarketID"] = request.MarketId;
                order.Values["BuySell"] = request.BuySell;
                order.Values["OrderExpire"] = request.OrderExpire;
                order.Values["InvestorType"] = request.InvestorType;
                order.Values["BasketOrder"] = request.BasketOrder;
                order.Values["LotInShare"] = request.LotInShare;
                order.Values["EntryTime"] = DateTime.Now.ToString("HH:mm:ss");
                _orders.Add(order);
            }
            else if (order.Values["OrderStatus"] != "O")
                return new RTData[] { new RTMessageData { Message = "Order " + order.OrderID + " can no longer be amended." } };

            double price = Number(request.OrderPrice);
            double lot = Number(request.OrderLot);
            double volume = lot * Number(request.LotInShare);
            order.ClientOrderId = request.ClientOrderId;
            order.Values["OrderPrice"] = Text(price);
            order.Values["OrderLot"] = Text(lot);
            order.Values["OrderVolume"] = Text(volume);
            order.Values["OutstandingLot"] = Text(lot);
            order.Values["OutstandingVolume"] = Text(volume);
            order.Values["DoneLot"] = "0";
            order.Values["DoneVolume"] = "0";
            order.Values["Amount"] = Text(price * volume);
            order.Values["OrderStatus"] = "O";
            order.Values["LastUpdate"] = DateTime.Now.ToString("HH:mm:ss");

            if (request.BuySell == "B" || request.BuySell == "S")
                Match(order);
            return new RTData[] { order };
        }

        private void Match(RTOrderData order)
        {
            Dictionary<string, string> stock = Stock(order.Values["StockID"]);
            if (stock == null)
                return;

            bool buy = order.Values["BuySell"] == "B";
            string[] opposite = Field(stock, buy ? "Offers" : "Bids").Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
            if (opposite.Length == 0)
                return;
            double best = Number(opposite[0].Split(',')[0]);
            double price = Number(order.Values["OrderPrice"]);
            if (buy ? price < best : price > best)
                return;

            double lot = Number(order.Values["OrderLot"]);
            double volume = Number(order.Values["OrderVolume"]);
            string now = DateTime.Now.ToString("HH:mm:ss");
            order.Values["OrderStatus"] = "M";
            order.Values["DoneLot"] = Text(lot);
            order.Values["DoneVolume"] = Text(volume);
            order.Values["OutstandingLot"] = "0";
            order.Values["OutstandingVolume"] = "0";
            order.Values["MatchTime"] = now;

            string counterpart = _brokers.Count > 0 ? _brokers[_trades.Count % _brokers.Count]["BrokerID"] : "";
            MIRTTradeData trade = new MIRTTradeData();
            foreach (string field in new[] { "ClientID", "StockID", "BuySell", "OrderID", "MarketOrderID", "BoardID" })
                trade.Values[field] = order.Values[field];
            trade.Values["OrderTime"] = order.Values["EntryTime"];
            trade.Values["TradeTime"] = now;
            trade.Values["TradePrice"] = Text(best);
            trade.Values["TradeLot"] = Text(lot);
            trade.Values["TradeVolume"] = Text(volume);
            trade.Values["Amount"] = Text(best * volume);
            trade.Values["CounterPartBrokerID"] = counterpart;
            _trades.Add(trade);

            Dictionary<string, string> holding = Holding(order.Values["ClientID"], order.Values["StockID"], true);
            double balance = Number(holding["Balance"]);
            if (buy)
                holding["AvgPrice"] = Text((balance * Number(holding["AvgPrice"]) + volume * best) / (balance + volume));
            holding["Balance"] = Text(balance + (buy ? volume : -volume));

            stock["LastTradePrice"] = Text(best);
            stock["LastTradeVolume"] = Text(volume);
            stock["HighPrice"] = Text(Math.Max(Number(Field(stock, "HighPrice")), best));
            stock["LowPrice"] = Text(Math.Min(Number(Field(stock, "LowPrice")), best));
            stock["TotalVolume"] = Text(Number(Field(stock, "TotalVolume")) + volume);
            stock["TotalValue"] = Text(Number(Field(stock, "TotalValue")) + volume * best);
            stock["TotalFrequency"] = Text(Number(Field(stock, "TotalFrequency")) + 1);

            LiveTradeFrameData live = new LiveTradeFrameData
            {
                Code = stock["StockID"], Time = DateTime.Now.ToString("HHmmss"), Price = Text(best), Volume = Text(volume),
                Buyer = buy ? OwnBrokerID : counterpart, BuyerType = "D", Seller = buy ? counterpart : OwnBrokerID, SellerType = "D",
                Change = Text(best - Number(Field(stock, "PrevClosePrice")))
            };
            foreach (Session session in _sessions.Values)
            {
                if (session.TradeList)
                    session.Socket.SendDataMI(Frame(new[] { trade }));
                if (session.LiveTrade)
                    session.Socket.SendDataIqp(Frame(new[] { live }));
                if (session.Quotes.ContainsKey(stock["StockID"]))
                    session.Socket.SendDataIqp(Frame(new[] { Quote(stock, session.Quotes[stock["StockID"]]) }));
            }
        }
        #endregion

        #region MI
        private void OnMI(Session session, byte[] packet)
        {
            List<MIData> answer = new List<MIData>();
            foreach (MIData request in FieldRecord.ReadRecords<MIData>(packet))
            {
                if (request is MICheckConnectData)
                    answer.Add(request);
                else if (request is MIRTTradeRequest && session.User != null)
                {
                    session.TradeList = true;
                    answer.AddRange(_trades);
                    answer.Add(new MIRTTradeEndData());
                }
            }
            if (answer.Count > 0)
                session.Socket.SendDataMI(Frame(answer));
        }
        #endregion

        #region Iqp
        private void OnIqp(Session session, byte[] packet)
        {
            List<IqpFrameData> answer = new List<IqpFrameData>();
            foreach (IqpFrameData request in FieldRecord.ReadRecords<IqpFrameData>(packet))
            {
                switch (request)
                {
                    case SubscribtionFrameData subscription:
                        string[] fields = subscription.FieldIds.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                        foreach (string code in subscription.StockCodes.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
                        {
                            Dictionary<string, string> item = Stock(code) ?? _indices.FirstOrDefault(i => i["Code"] == code);
                            if (item == null)
                                continue;
                            session.Quotes[code] = fields;
                            answer.Add(Quote(item, fields));
                        }
                        break;
                    case UnsubscribeFrameData unsubscribe:
                        session.Quotes.Remove(unsubscribe.StockCode);
                        break;
                    case RequestBestQuoteOrderBookFrameData bestQuote:
                        Dictionary<string, string> stock = Stock(bestQuote.StockCode);
                        if (stock != null)
                            answer.Add(new BestQuoteFrameData { Code = bestQuote.StockCode, Bids = Field(stock, "Bids"), Offers = Field(stock, "Offers") });
                        break;
                    case LiveTradeSubscribeFrameData liveTrade:
                        session.LiveTrade = liveTrade.Subscribe == "1";
                        break;
                }
            }
            if (answer.Count > 0)
                session.Socket.SendDataIqp(Frame(answer));
        }

        /// <summary>
        /// The subscribed fields of a stock or index that the data holds; the best bid and offer
        /// come from the order book.
        /// </summary>
        private static QuoteFrameData Quote(Dictionary<string, string> item, string[] fieldIds)
        {
            Dictionary<string, string> values = new Dictionary<string, string>(item);
            string[] bid = Field(item, "Bids").Split(';')[0].Split(',');
            string[] offer = Field(item, "Offers").Split(';')[0].Split(',');
            if (bid.Length > 1)
            {
                values["BestBidPrice"] = bid[0];
                values["BestBidVolume"] = bid[1];
            }
            if (offer.Length > 1)
            {
                values["BestOfferPrice"] = offer[0];
                values["BestOfferVolume"] = offer[1];
            }

            QuoteFrameData quote = new QuoteFrameData { Code = item["Code"] };
            foreach (string id in fieldIds)
            {
                int number;
                string value;
                if (int.TryParse(id, out number) && values.TryGetValue(((EnumQuoteFieldIdCode)number).ToString(), out value))
                    quote.Values[id] = value;
            }
            return quote;
        }
        #endregion

        #region Arm
        /// <summary>
        /// The smart-order bots: CreateBot, GetBotList and DeleteBot, fields split by char 2,
        /// records by char 3, a bot as the 21 fields the bot list reads.
        /// </summary>
        private void OnArm(Session session, byte[] packet)
        {
            StringBuilder answer = new StringBuilder();
            foreach (string message in Encoding.UTF8.GetString(packet).Split(new[] { RecordSeparator }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] f = message.Split(FieldSeparator);
                string now = DateTime.Now.ToString("dd-MMM-yyyy HH:mm:ss", CultureInfo.InvariantCulture);
                if (f[0] == "CreateBot" && f.Length > 12)
                {
                    _bots.Add(new[] { Text(_nextBotId++), f[2], f[3], f[4], "ACTIVE", f[6], f[7], f[8], f[9], f[10], "", "", "", f[12], f[11], "", "", now, "", "", "" });
                    answer.Append("CreateBot").Append(FieldSeparator).Append("True").Append(RecordSeparator);
                }
                else if (f[0] == "GetBotList" && f.Length > 1)
                {
                    foreach (string[] bot in _bots.Where(b => b[2] == f[1]))
                        answer.Append(string.Join(FieldSeparator.ToString(), bot)).Append(RecordSeparator);
                    answer.Append("EndBotList").Append(RecordSeparator);
                }
                else if (f[0] == "DeleteBot" && f.Length > 4)
                {
                    string[] bot = _bots.FirstOrDefault(b => b[2] == f[1] && b[0] == f[2]);
                    if (bot != null)
                    {
                        bot[4] = "DELETED";
                        bot[15] = now;
                        bot[16] = f[4];
                    }
                    answer.Append("DeleteBot").Append(FieldSeparator).Append(bot != null ? "True" : "False").Append(RecordSeparator);
                }
            }
            if (answer.Length > 0)
                session.Socket.SendDataArm(Encoding.UTF8.GetBytes(answer.ToString()));
        }
        #endregion
    }
}
