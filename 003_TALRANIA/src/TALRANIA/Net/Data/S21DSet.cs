/*
 * Socket threads call the IDataQueue methods, which only enqueue. RT and MI packets are queued
 * whole, and Iqp packets are split by record type into four queues. The Process methods drain
 * those queues on the caller's thread. They merge each record into a typed table by matching its
 * field names to column names, through Upsert, ApplyOrAdd and Delete, and then raise events
 * synchronously, so handlers run on that same thread. Quote processing also revalues the
 * Client_Stock holdings of each quoted code. The send methods need ClientSocket to be set first.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using TALRANIA.Net.Common;
using TALRANIA.ProtocolFraming;
using TALRANIA.ProtocolFraming.IqpFraming;
using TALRANIA.ProtocolFraming.MIFrame;
using TALRANIA.ProtocolFraming.RemoteTrading;
using TALRANIA.SecureMultiSocket;

namespace TALRANIA.Net.Data
{
    /// <summary>
    /// The terminal's data: the tables every screen reads. The communication classes queue what
    /// the server sends (IDataQueue, from the socket threads); the Process methods, run on the
    /// terminal's timer, put it into the tables and raise the events the screens listen to.
    /// </summary>
    public partial class S21DSet : DataSet, IDataQueue
    {
        /// <summary>
        /// The quote fields a quote frame carries, and the Quote columns they go into.
        /// </summary>
        private static readonly Dictionary<EnumQuoteFieldIdCode, string> QuoteColumns = new Dictionary<EnumQuoteFieldIdCode, string>
        {
            { EnumQuoteFieldIdCode.Name, "Name" },
            { EnumQuoteFieldIdCode.PrevClosePrice, "ClosePrice" },
            { EnumQuoteFieldIdCode.LastTradePrice, "LastTradedPrice" },
            { EnumQuoteFieldIdCode.AdjOpen, "OpenPrice" },
            { EnumQuoteFieldIdCode.HighPrice, "HighTradedPrice" },
            { EnumQuoteFieldIdCode.LowPrice, "LowTradePrice" },
            { EnumQuoteFieldIdCode.AveragePrice, "AveragePrice" },
            { EnumQuoteFieldIdCode.TotalVolume, "TradableVolume" },
            { EnumQuoteFieldIdCode.TotalValue, "TradableValue" },
            { EnumQuoteFieldIdCode.TotalFrequency, "TotalFrequency" },
            { EnumQuoteFieldIdCode.BestBidPrice, "BidPrice" },
            { EnumQuoteFieldIdCode.BestBidVolume, "BidLot" },
            { EnumQuoteFieldIdCode.BestOfferPrice, "OfferPrice" },
            { EnumQuoteFieldIdCode.BestOfferVolume, "OfferLot" },
            { EnumQuoteFieldIdCode.IndRegularIndex, "LastIndex" },
            { EnumQuoteFieldIdCode.IndPrev, "CloseIndex" },
            { EnumQuoteFieldIdCode.IndOpen, "OpenIndex" },
            { EnumQuoteFieldIdCode.IndHigh, "HighIndex" },
            { EnumQuoteFieldIdCode.IndLow, "LowIndex" },
            { EnumQuoteFieldIdCode.IndChange, "IndexChange" },
            { EnumQuoteFieldIdCode.StockStatus, "Remark" }
        };

        /// <summary>
        /// Each queue is written by socket threads and read by a Process method. ConcurrentQueue
        /// lets both sides use it without a lock, and each method drains its queue until TryDequeue
        /// fails.
        /// </summary>
        private ConcurrentQueue<IList<RTData>> _rtQueue = new ConcurrentQueue<IList<RTData>>();
        private ConcurrentQueue<IList<MIData>> _miQueue = new ConcurrentQueue<IList<MIData>>();
        private ConcurrentQueue<QuoteFrameData> _quoteQueue = new ConcurrentQueue<QuoteFrameData>();
        private ConcurrentQueue<BestQuoteFrameData> _bestQuoteQueue = new ConcurrentQueue<BestQuoteFrameData>();
        private ConcurrentQueue<Top20FrameData> _top20Queue = new ConcurrentQueue<Top20FrameData>();
        /// <summary>
        /// Each entry is one packet's live trades, and an entry is never empty.
        /// </summary>
        private ConcurrentQueue<List<LiveTradeFrameData>> _tradeQueue = new ConcurrentQueue<List<LiveTradeFrameData>>();

        /// <summary>
        /// Each table property is assigned as its table is added. The setters are private, so these
        /// instances stay in place for the life of the DataSet.
        /// </summary>
        public S21DSet()
        {
            DataSetName = "S21DSet";
            Tables.Add(Quote = new QuoteDataTable());
            Tables.Add(Stock = new StockDataTable());
            Tables.Add(Client = new ClientDataTable());
            Tables.Add(Client_Cash = new Client_CashDataTable());
            Tables.Add(Client_Stock = new Client_StockDataTable());
            Tables.Add(Order = new OrderDataTable());
            Tables.Add(RT_Trade = new RT_TradeDataTable());
            Tables.Add(RTUser = new RTUserDataTable());
            Tables.Add(ClientAutoSplit = new ClientAutoSplitDataTable());
            Tables.Add(PriceFraksi = new PriceFraksiDataTable());
            Tables.Add(Bots = new BotsDataTable());
            Tables.Add(Broker = new BrokerDataTable());
            Tables.Add(OrderBook = new OrderBookDataTable());
            Tables.Add(RT_Order = new RT_OrderDataTable());
            Tables.Add(RT_Neg_Deal = new RT_Neg_DealDataTable());
            LoginData = new RTLogOnData();
        }

        #region Tables
        public QuoteDataTable Quote { get; private set; }
        public StockDataTable Stock { get; private set; }
        public ClientDataTable Client { get; private set; }
        public Client_CashDataTable Client_Cash { get; private set; }
        public Client_StockDataTable Client_Stock { get; private set; }
        public OrderDataTable Order { get; private set; }
        public RT_TradeDataTable RT_Trade { get; private set; }
        public RTUserDataTable RTUser { get; private set; }
        public ClientAutoSplitDataTable ClientAutoSplit { get; private set; }
        public PriceFraksiDataTable PriceFraksi { get; private set; }
        public BotsDataTable Bots { get; private set; }
        public BrokerDataTable Broker { get; private set; }
        public OrderBookDataTable OrderBook { get; private set; }
        public RT_OrderDataTable RT_Order { get; private set; }
        public RT_Neg_DealDataTable RT_Neg_Deal { get; private set; }
        #endregion

        #region Events
        /// <summary>
        /// Carries the batch list itself, and FrameCount is that list's Count.
        /// </summary>
        public class LiveTradeEventArgs : EventArgs
        {
            public LiveTradeEventArgs(List<LiveTradeFrameData> frameData)
            {
                FrameData = frameData;
            }

            public int FrameCount
            {
                get { return FrameData.Count; }
            }

            public List<LiveTradeFrameData> FrameData { get; private set; }
        }

        /// <summary>
        /// Has no data, so handlers re-read the Order table to see what changed.
        /// </summary>
        public class RTOrderChangedEventArgs : EventArgs
        {
        }

        public event EventHandler<RTMessageEventArgs> OnMessage;
        public event EventHandler<QuoteDataEventArgs> OnQuoteDataChanged;
        public event EventHandler<BestQuoteEventArgs> OnBestQuoteDataChanged;
        public event EventHandler<LiveTradeEventArgs> OnOneDataLiveTrade;
        public event EventHandler<TradeLimitDataEventArgs> OnTradeLimitLastData;
        public event EventHandler<StockBalanceDataEventArgs> OnStockBalanceLastData;
        public event EventHandler<ClientPositionPorfolioDataEventArgs> OnClientPositionPortfolioData;
        public event EventHandler<ClientPorfolioDetailDataEventArgs> OnClientPortfolioDetailData;
        public event EventHandler<RTClientPortfolioHeaderEventArgs> OnClientPortfolioHeaderData;
        public event EventHandler<CurrentRatioEventArgs> OnCurrentRatio;
        public event EventHandler<RTOrderChangedEventArgs> OnRTOrderChangedData;
        public event EventHandler<RTOrderSaveEventArgs> OnOrderSaveData;
        public event EventHandler OnAllOrderLastData;
        public event EventHandler OnMITradeList;
        public event EventHandler OnMIAllTradeList;
        public event EventHandler OnUpdateClientStock;

        /// <summary>
        /// The handler is null when nothing subscribes. Otherwise it runs at once on the current
        /// thread with this DataSet as sender.
        /// </summary>
        private void Raise<T>(EventHandler<T> handler, T args) where T : EventArgs
        {
            if (handler != null)
                handler(this, args);
        }

        private void Raise(EventHandler handler)
        {
            if (handler != null)
                handler(this, EventArgs.Empty);
        }
        #endregion

        /// <summary>
        /// The credentials of the logged-on user, filled by the login window.
        /// </summary>
        public RTLogOnData LoginData { get; private set; }

        /// <summary>
        /// Must be set before SendRTCheckConnectData or SendMICheckConnect is called, because both
        /// dereference it.
        /// </summary>
        public SecureClientSocket ClientSocket { get; set; }

        #region IDataQueue
        public void EnqueueRT(IList<RTData> packet)
        {
            _rtQueue.Enqueue(packet);
        }

        public void EnqueueMI(IList<MIData> packet)
        {
            _miQueue.Enqueue(packet);
        }

        /// <summary>
        /// The live trades of one packet make one batch.
        /// </summary>
        public void EnqueueIqp(IList<IqpFrameData> packet)
        {
            List<LiveTradeFrameData> trades = new List<LiveTradeFrameData>();
            // Records of any type not tested below are dropped here.
            foreach (IqpFrameData item in packet)
            {
                if (item is QuoteFrameData)
                    _quoteQueue.Enqueue((QuoteFrameData)item);
                else if (item is BestQuoteFrameData)
                    _bestQuoteQueue.Enqueue((BestQuoteFrameData)item);
                else if (item is Top20FrameData)
                    _top20Queue.Enqueue((Top20FrameData)item);
                else if (item is LiveTradeFrameData)
                    trades.Add((LiveTradeFrameData)item);
            }
            // An empty batch is never queued, so OnOneDataLiveTrade never fires with FrameCount 0.
            if (trades.Count > 0)
                _tradeQueue.Enqueue(trades);
        }
        #endregion

        #region Processing
        /// <summary>
        /// ordersChanged and orderSaved build up across every packet drained in this call. That way
        /// OnRTOrderChangedData and OnOrderSaveData fire at most once, after all packets are
        /// applied, while the other events fire as their records are reached.
        /// </summary>
        public void ProcessCommandRT()
        {
            IList<RTData> packet;
            bool ordersChanged = false;
            bool orderSaved = false;

            while (_rtQueue.TryDequeue(out packet))
            {
                // Tracks the clients whose portfolio appears in this packet. A client's old
                // Client_Stock rows are deleted only on their first position in the packet. For
                // example, a packet with A/X and A/Y deletes A's rows and then adds X and Y; a
                // later packet holding only A with no StockID leaves A with no rows.
                HashSet<string> portfolioClients = new HashSet<string>();
                foreach (RTData item in packet)
                {
                    switch (item)
                    {
                        case RTMessageData message:
                            Raise(OnMessage, new RTMessageEventArgs(message.Message));
                            break;
                        case RTUserData user:
                            Upsert(RTUser, user, "UserID");
                            break;
                        case RTClientData client:
                            Upsert(Client, client, "ClientID");
                            break;
                        case RTClientAutoSplitData split:
                            Upsert(ClientAutoSplit, split, "ClientID", "GroupID");
                            break;
                        case RTStockData stock:
                            Upsert(Stock, stock, "StockID");
                            break;
                        case RTPriceFraksiData fraksi:
                            Upsert(PriceFraksi, fraksi, "PriceFrom");
                            break;
                        case RTBrokerData broker:
                            Upsert(Broker, broker, "BrokerID");
                            break;
                        case RTOrderData order:
                            // The |= keeps orderSaved true once any order in any packet has
                            // answered a local row.
                            orderSaved |= ApplyOrder(order);
                            ordersChanged = true;
                            break;
                        case RTOrderEndData end:
                            // Raised when reached, so it comes before OnRTOrderChangedData for the
                            // same call.
                            Raise(OnAllOrderLastData);
                            break;
                        case RTTradeLimitData limit:
                            Raise(OnTradeLimitLastData, new TradeLimitDataEventArgs(limit));
                            break;
                        case RTStockBalanceData balance:
                            Raise(OnStockBalanceLastData, new StockBalanceDataEventArgs(balance));
                            break;
                        case RTCashPositionData cash:
                            // Keyed by ClientID alone, so each client has at most one cash row.
                            Upsert(Client_Cash, cash, "ClientID");
                            Raise(OnClientPositionPortfolioData, new ClientPositionPorfolioDataEventArgs(cash.ClientID));
                            break;
                        case RTStockPositionData position:
                            // A packet holds a client's whole portfolio; one with no StockID says it is empty.
                            if (portfolioClients.Add(position.ClientID))
                                Delete(Client_Stock, "ClientID", position.ClientID);
                            // Field returns "" when the record has no StockID, so such a position
                            // only clears the client's rows.
                            if (Field(position, "StockID") != "")
                                Upsert(Client_Stock, position, "ClientID", "StockID");
                            break;
                        case RTClientPortfolioHeaderData header:
                            Raise(OnClientPortfolioHeaderData, new RTClientPortfolioHeaderEventArgs(header));
                            break;
                        case RTCurrentRatioData ratio:
                            Raise(OnCurrentRatio, new CurrentRatioEventArgs(ratio));
                            break;
                    }
                }

                // Raised once per client per packet, after all of that packet's rows are in place.
                foreach (string clientID in portfolioClients)
                    Raise(OnClientPortfolioDetailData, new ClientPorfolioDetailDataEventArgs(clientID));
            }

            if (ordersChanged)
                Raise(OnRTOrderChangedData, new RTOrderChangedEventArgs());
            if (orderSaved)
                Raise(OnOrderSaveData, new RTOrderSaveEventArgs());
        }

        /// <summary>
        /// An order answer updates the row of its order: the one with its OrderID, else the local
        /// row (OrderID 0) of its ClientOrderId, else a new row. True when it answers a local row.
        /// </summary>
        private bool ApplyOrder(RTOrderData order)
        {
            OrderRow row = null;
            // Parsed with the current culture. A missing or non-numeric OrderID gives 0, which
            // skips the lookup by id.
            long orderID = (long)doubletryparse(order.OrderID);
            if (orderID > 0)
                row = ((OrderRow[])Order.Select("OrderID = " + orderID)).FirstOrDefault();

            bool local = false;
            if (row == null && order.ClientOrderId != "")
            {
                // Only rows still at OrderID 0 are matched, meaning those added by AddDataOrder
                // and not yet answered. Quoted escapes apostrophes in the filter.
                row = ((OrderRow[])Order.Select("OrderID = 0 AND ClientOrderID = " + Quoted(order.ClientOrderId))).FirstOrDefault();
                local = row != null;
            }

            // A found row is updated in place, so a local row takes the server's OrderID if the
            // record carries that field. With no row, a new one is built from the record.
            ApplyOrAdd(Order, row, order);
            return local;
        }

        /// <summary>
        /// A packet that ends with the end marker is the full list of trades and replaces the
        /// table; any other adds the trades it holds.
        /// </summary>
        public void ProcessCommandMI()
        {
            IList<MIData> packet;
            while (_miQueue.TryDequeue(out packet))
            {
                // The end marker counts wherever it sits in the packet. The table is cleared
                // before the packet's trades are added, so they replace it.
                bool fullList = packet.Any(x => x is MIRTTradeEndData);
                if (fullList)
                    RT_Trade.Clear();

                bool added = false;
                foreach (MIRTTradeData trade in packet.OfType<MIRTTradeData>())
                {
                    // Passing a null row always adds a new row. Trades are never matched to
                    // existing rows, so a trade sent twice outside a full list appears twice.
                    ApplyOrAdd(RT_Trade, null, trade);
                    added = true;
                }

                if (fullList)
                    Raise(OnMIAllTradeList);
                else if (added)
                    Raise(OnMITradeList);
            }
        }

        public void ProcessQueueQuote()
        {
            // Holds each code once, in the order it was first seen in this call.
            List<string> codes = new List<string>();
            QuoteFrameData quote;
            while (_quoteQueue.TryDequeue(out quote))
            {
                QuoteRow row = Quote.FindByCode(quote.Code);
                bool added = row == null;
                if (added)
                {
                    row = Quote.NewQuoteRow();
                    row.Code = quote.Code;
                }

                foreach (KeyValuePair<EnumQuoteFieldIdCode, string> field in QuoteColumns)
                {
                    string value;
                    // Quote values are keyed by the field id number as text, as QuoteFrameData's
                    // indexer stores them. A field the frame lacks keeps the row's old value, or
                    // the column default on a new row.
                    if (quote.Values.TryGetValue(((int)field.Key).ToString(), out value))
                        row[field.Value] = ToColumnValue(value, Quote.Columns[field.Value].DataType);
                }

                // For example, last 1050 and close 1000 give PriceChange 50 and PercentageChange
                // "5.00". When either price is 0, the previous change values stay.
                if (row.LastTradedPrice > 0 && row.ClosePrice > 0)
                {
                    row.PriceChange = row.LastTradedPrice - row.ClosePrice;
                    row.PercentageChange = (row.PriceChange / row.ClosePrice * 100).ToString("N2", CultureInfo.InvariantCulture);
                }

                // The row is added only after its fields are set, so it enters the table complete.
                if (added)
                    Quote.AddQuoteRow(row);
                if (!codes.Contains(quote.Code))
                    codes.Add(quote.Code);
            }

            // An empty queue raises nothing and revalues nothing.
            if (codes.Count == 0)
                return;
            Raise(OnQuoteDataChanged, new QuoteDataEventArgs(codes));

            // The holdings of the quoted stocks are valued at the new last price.
            bool revalued = false;
            foreach (string code in codes)
            {
                // Each code in codes has a row by now, because it was found or added above.
                double last = Quote.FindByCode(code).LastTradedPrice;
                foreach (Client_StockRow holding in Client_Stock.Select("StockID = " + Quoted(code)))
                {
                    // A code with no positive last price leaves its holdings untouched.
                    if (last <= 0)
                        continue;
                    holding.MarketPrice = last;
                    holding.LastPrice = last;
                    // For example, NetBalance 500 at 1050 gives MarketVal 525000. With StockVal
                    // 500000, Unrealized is 25000 and UnrealizedPct is 5. A StockVal of 0 gives a
                    // percentage of 0 instead of a division by zero.
                    holding.MarketVal = holding.NetBalance * last;
                    holding.Unrealized = holding.MarketVal - holding.StockVal;
                    holding.UnrealizedPct = holding.StockVal > 0 ? holding.Unrealized / holding.StockVal * 100 : 0;
                    revalued = true;
                }
            }
            if (revalued)
                Raise(OnUpdateClientStock);
        }

        /// <summary>
        /// Each order book replaces the OrderBook rows of its code.
        /// </summary>
        public void ProcessQueueBestQuoteOrderBook()
        {
            BestQuoteFrameData bestQuote;
            while (_bestQuoteQueue.TryDequeue(out bestQuote))
            {
                // Deleting first keeps levels from piling up across books. Each dequeued book
                // raises its own event, so two books for one code raise twice.
                Delete(OrderBook, "StockCode", bestQuote.Code);
                AddOrderBookLevels(bestQuote.Code, "B", bestQuote.Bids);
                AddOrderBookLevels(bestQuote.Code, "S", bestQuote.Offers);
                Raise(OnBestQuoteDataChanged, new BestQuoteEventArgs(bestQuote.Code));
            }
        }

        /// <summary>
        /// A level "1000,25,3" gives Price "1000", Lot "25" and Number "3". A bare "1000" gives Lot
        /// and Number "0". An empty levels string adds no rows, and values stay as text.
        /// </summary>
        private void AddOrderBookLevels(string code, string buySell, string levels)
        {
            foreach (string level in levels.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] parts = level.Split(',');
                OrderBookRow row = (OrderBookRow)OrderBook.NewRow();
                row.StockCode = code;
                row.BuySell = buySell;
                row.Price = parts[0];
                row.Lot = parts.Length > 1 ? parts[1] : "0";
                row.Number = parts.Length > 2 ? parts[2] : "0";
                OrderBook.Rows.Add(row);
            }
        }

        /// <summary>
        /// The rankings have no reader in the terminal; they are taken off the queue.
        /// </summary>
        public void ProcessQueueTop20()
        {
            Top20FrameData top20;
            // Draining keeps this queue from growing even though nothing reads it.
            while (_top20Queue.TryDequeue(out top20))
            {
            }
        }

        public void ProcessQueueTrade()
        {
            List<LiveTradeFrameData> batch;
            // One event per queued packet batch, in arrival order.
            while (_tradeQueue.TryDequeue(out batch))
                Raise(OnOneDataLiveTrade, new LiveTradeEventArgs(batch));
        }
        #endregion

        #region Requests and helpers
        public void SendRTCheckConnectData()
        {
            // The local clock time is sent as HH:mm:ss in an RT frame. This throws if ClientSocket
            // is null.
            RTCheckConnectData check = new RTCheckConnectData { Time = DateTime.Now.ToString("HH:mm:ss") };
            ClientSocket.SendDataRT(new RemoteTradingFraming().CreateFrame(check, 0));
        }

        public void SendMICheckConnect()
        {
            MICheckConnectData check = new MICheckConnectData { Time = DateTime.Now.ToString("HH:mm:ss") };
            // Same as the RT check, framed for the MI channel.
            ClientSocket.SendDataMI(new MIFraming().CreateFrame(check, 0));
        }

        /// <summary>
        /// Puts an order just sent into Order before the server answers: a new order as a local
        /// row with OrderID 0; an amend or a resend of an order already listed leaves its row.
        /// </summary>
        public void AddDataOrder(RTOrderSaveDataRequest request)
        {
            // An OrderId that is 0 or unparsable always gives a new local row with OrderID 0,
            // which ApplyOrder later matches by ClientOrderID.
            long orderID = (long)doubletryparse(request.OrderId);
            if (orderID > 0 && Order.Select("OrderID = " + orderID).Length > 0)
                return;

            // Columns not set below keep the table's defaults.
            OrderRow row = (OrderRow)Order.NewRow();
            row.OrderID = orderID;
            row.ClientOrderID = request.ClientOrderId;
            row.ClientID = request.ClientId;
            ClientRow client = Client.FindByClientID(request.ClientId);
            // A client missing from Client gets an empty name.
            row.ClientName = client != null ? client.ClientName : "";
            row.StockID = request.StockId;
            row.BoardID = request.BoardId;
            row.MarketID = request.MarketId;
            row.MarketOrderID = request.MarketOrderId;
            row.BuySell = request.BuySell;
            row.OrderExpire = request.OrderExpire;
            row.LotInShare = request.LotInShare;
            row.InvestorType = request.InvestorType;
            row.BasketOrder = request.BasketOrder;
            row.EntryTime = request.EntryTime;
            row.OrderStatus = request.OrderStatus;
            row.OrderPrice = ParseNumber(request.OrderPrice);
            row.OrderLot = ParseNumber(request.OrderLot);
            // For example, OrderLot 10 with LotInShare "100" gives OrderVolume 1000, and
            // OrderPrice 1050 then gives Amount 1050000. The outstanding amounts equal the order
            // because nothing has been done yet.
            row.OrderVolume = row.OrderLot * ParseNumber(request.LotInShare);
            row.OutstandingLot = row.OrderLot;
            row.OutstandingVolume = row.OrderVolume;
            row.Amount = row.OrderPrice * row.OrderVolume;
            row.Selected = false;
            Order.Rows.Add(row);
        }

        /// <summary>
        /// Shares per lot of a stock; 100 where the stock is not listed.
        /// </summary>
        public double getLotSize(string stockID)
        {
            // Lot is stored as text. A missing stock, unparsable text or 0 all fall back to 100,
            // and "500" gives 500.
            StockRow stock = Stock.FindByStockID(stockID);
            double lot = stock != null ? doubletryparse(stock.Lot) : 0;
            return lot > 0 ? lot : 100;
        }

        /// <summary>
        /// A stock with no quote row gives 0.
        /// </summary>
        public double GetClosePrice(string stockID)
        {
            QuoteRow quote = Quote.FindByCode(stockID);
            return quote != null ? quote.ClosePrice : 0;
        }

        /// <summary>
        /// Uses the current culture and returns 0 on failure. This differs from ParseNumber, so the
        /// same text can parse differently between the two.
        /// </summary>
        public double doubletryparse(string text)
        {
            double value = 0;
            double.TryParse(text, out value);
            return value;
        }

        /// <summary>
        /// Invariant culture with NumberStyles.Any, so "1,050.5" gives 1050.5. Failure gives 0.
        /// </summary>
        private static double ParseNumber(string text)
        {
            double value = 0;
            double.TryParse(text, NumberStyles.Any, CultureInfo.InvariantCulture, out value);
            return value;
        }

        /// <summary>
        /// Strings pass through unchanged. Booleans are true only for "1" or "true" in any case.
        /// Any other type is parsed as a number and then converted, so "12.7" into a long column
        /// gives 13 and non-numeric text gives 0.
        /// </summary>
        private static object ToColumnValue(string value, Type type)
        {
            if (type == typeof(string))
                return value;
            if (type == typeof(bool))
                return value == "1" || value.Equals("true", StringComparison.OrdinalIgnoreCase);
            return Convert.ChangeType(ParseNumber(value), type, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Returns "" for a field the record does not hold, so filters built from it match empty
        /// values.
        /// </summary>
        private static string Field(FieldRecord record, string name)
        {
            string value;
            return record.Values.TryGetValue(name, out value) ? value : "";
        }

        /// <summary>
        /// Wraps a value as a filter literal, doubling apostrophes, so "A'B" becomes 'A''B'.
        /// </summary>
        private static string Quoted(string value)
        {
            return "'" + value.Replace("'", "''") + "'";
        }

        /// <summary>
        /// Sets each field of the record whose name is a column of the row's table.
        /// </summary>
        private static void Apply(DataRow row, FieldRecord record)
        {
            // Record fields with no column of the same name are skipped.
            foreach (KeyValuePair<string, string> field in record.Values)
            {
                DataColumn column = row.Table.Columns[field.Key];
                if (column != null)
                    row[column] = ToColumnValue(field.Value, column.DataType);
            }
        }

        /// <summary>
        /// Updates the row whose match columns hold the record's values, or adds one.
        /// </summary>
        private static void Upsert(DataTable table, FieldRecord record, params string[] match)
        {
            // For example, match ClientID and GroupID gives "ClientID = 'C1' AND GroupID = 'G1'".
            // When several rows match, only the first is updated.
            string filter = string.Join(" AND ", match.Select(column => column + " = " + Quoted(Field(record, column))));
            ApplyOrAdd(table, table.Select(filter).FirstOrDefault(), record);
        }

        /// <summary>
        /// Applies the record to the row, or to a new row of the table when there is none.
        /// </summary>
        private static void ApplyOrAdd(DataTable table, DataRow row, FieldRecord record)
        {
            if (row != null)
            {
                Apply(row, record);
                return;
            }
            // Fields are applied before Rows.Add so the row enters the table already filled.
            row = table.NewRow();
            Apply(row, record);
            table.Rows.Add(row);
        }

        private static void Delete(DataTable table, string column, string value)
        {
            // Select returns a separate array, so removing rows inside the loop does not disturb
            // the loop.
            foreach (DataRow row in table.Select(column + " = " + Quoted(value)))
                table.Rows.Remove(row);
        }
        #endregion
    }
}
