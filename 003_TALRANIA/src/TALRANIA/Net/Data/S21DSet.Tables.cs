/*
 * Declares the typed tables and rows of S21DSet. Each table passes the base a name, a factory
 * lambda that builds its own row type from a DataRowBuilder and, for eight of the fifteen tables,
 * one or two key column names. Each row exposes its columns as properties whose getter and setter
 * call the base Get<T>() and Set(value) without naming a column. The base row therefore works out
 * which column is meant. Six keyed tables add FindBy helpers that pass their values to FindByKey
 * in the same order as the key names. Quote and Bots also wrap NewRow and Rows.Add, and Quote
 * wraps Rows.Remove as well.
 */
using System.Data;

namespace TALRANIA.Net.Data
{
    public partial class S21DSet
    {
        #region Quote
        /// <summary>
        /// The quote table is keyed on Code. It is the only table here that offers a key lookup
        /// together with typed create, add and remove helpers.
        /// </summary>
        public class QuoteDataTable : S21Table<QuoteRow>
        {
            /// <summary>
            /// The row constructors are internal, so this lambda is how the table gets QuoteRow
            /// objects. The single key name "Code" must stay in step with FindByCode, which passes
            /// one value to FindByKey.
            /// </summary>
            public QuoteDataTable()
                : base("Quote", builder => new QuoteRow(builder), "Code")
            {
            }

            /// <summary>
            /// Passes the code unchanged to FindByKey, so the match is made on the single key
            /// column named in the constructor.
            /// </summary>
            public QuoteRow FindByCode(string code)
            {
                return FindByKey(code);
            }

            public QuoteRow NewQuoteRow()
            {
                // The cast holds only while NewRow hands back a QuoteRow. A row of any other type
                // makes it throw InvalidCastException.
                return (QuoteRow)NewRow();
            }

            /// <summary>
            /// Pair this with NewQuoteRow: create the row, set its fields including the Code that
            /// FindByCode searches on, then add it.
            /// </summary>
            public void AddQuoteRow(QuoteRow row)
            {
                Rows.Add(row);
            }

            /// <summary>
            /// Counterpart of AddQuoteRow; it goes through the same Rows collection.
            /// </summary>
            public void RemoveQuoteRow(QuoteRow row)
            {
                Rows.Remove(row);
            }
        }

        /// <summary>
        /// One quote line. The same row shape holds stock price fields and index fields (LastIndex
        /// through LowIndex), plus pivot, resistance and support levels stored as text.
        /// </summary>
        public class QuoteRow : S21Row
        {
            /// <summary>
            /// Internal, so code outside the assembly cannot build rows; they come from the table's
            /// factory lambda.
            /// </summary>
            internal QuoteRow(DataRowBuilder builder)
                : base(builder)
            {
            }

            /// <summary>
            /// Every property here calls Get&lt;T&gt;() and Set(value) without a column name.
            /// Renaming a property or changing its type must therefore be checked against those
            /// base helpers.
            /// </summary>
            public string Code { get { return Get<string>(); } set { Set(value); } }
            public string Name { get { return Get<string>(); } set { Set(value); } }
            /// <summary>
            /// Prices in this row are float, while volumes, values and indexes are double. Copying
            /// ClosePrice into Client_StockRow.ClosePrice, which is double, widens implicitly;
            /// copying the other way needs an explicit cast and can lose precision.
            /// </summary>
            public float ClosePrice { get { return Get<float>(); } set { Set(value); } }
            public short Type { get { return Get<short>(); } set { Set(value); } }
            public int ArrivalSequence { get { return Get<int>(); } set { Set(value); } }
            public string StockView { get { return Get<string>(); } set { Set(value); } }
            public float LastTradedPrice { get { return Get<float>(); } set { Set(value); } }
            public float PriceChange { get { return Get<float>(); } set { Set(value); } }
            /// <summary>
            /// PercentageChange is text, unlike the float PriceChange, so it must be parsed before
            /// it can be sorted or used in arithmetic.
            /// </summary>
            public string PercentageChange { get { return Get<string>(); } set { Set(value); } }
            public float OpenPrice { get { return Get<float>(); } set { Set(value); } }
            public float HighTradedPrice { get { return Get<float>(); } set { Set(value); } }
            public float LowTradePrice { get { return Get<float>(); } set { Set(value); } }
            public float AveragePrice { get { return Get<float>(); } set { Set(value); } }
            /// <summary>
            /// Volume, value, frequency and lot counts are double, not integer types.
            /// </summary>
            public double TradableVolume { get { return Get<double>(); } set { Set(value); } }
            public double TradableValue { get { return Get<double>(); } set { Set(value); } }
            public double TotalFrequency { get { return Get<double>(); } set { Set(value); } }
            public double BidLot { get { return Get<double>(); } set { Set(value); } }
            public double OfferLot { get { return Get<double>(); } set { Set(value); } }
            public float BidPrice { get { return Get<float>(); } set { Set(value); } }
            public float OfferPrice { get { return Get<float>(); } set { Set(value); } }
            public double BrokerDomesticSellerValue { get { return Get<double>(); } set { Set(value); } }
            public double BrokerForeignBuyerValue { get { return Get<double>(); } set { Set(value); } }
            public double BrokerDomesticBuyerValue { get { return Get<double>(); } set { Set(value); } }
            public double BrokerForeignSellerValue { get { return Get<double>(); } set { Set(value); } }
            /// <summary>
            /// The index columns sit in the same row as the price columns; nothing in this row type
            /// separates the two sets.
            /// </summary>
            public double LastIndex { get { return Get<double>(); } set { Set(value); } }
            public double CloseIndex { get { return Get<double>(); } set { Set(value); } }
            public double IndexChange { get { return Get<double>(); } set { Set(value); } }
            public double HighIndex { get { return Get<double>(); } set { Set(value); } }
            public double OpenIndex { get { return Get<double>(); } set { Set(value); } }
            public double LowIndex { get { return Get<double>(); } set { Set(value); } }
            public string Remark { get { return Get<string>(); } set { Set(value); } }
            /// <summary>
            /// The pivot, resistance and support levels are strings, not floats like the prices
            /// above.
            /// </summary>
            public string PivotPoint { get { return Get<string>(); } set { Set(value); } }
            public string ResistantLevel1 { get { return Get<string>(); } set { Set(value); } }
            public string ResistantLevel2 { get { return Get<string>(); } set { Set(value); } }
            public string ResistantLevel3 { get { return Get<string>(); } set { Set(value); } }
            public string SupportLevel1 { get { return Get<string>(); } set { Set(value); } }
            public string SupportLevel2 { get { return Get<string>(); } set { Set(value); } }
            public string SupportLevel3 { get { return Get<string>(); } set { Set(value); } }
            public string Color { get { return Get<string>(); } set { Set(value); } }
            public string ColorOp { get { return Get<string>(); } set { Set(value); } }
        }
        #endregion


        #region Stock
        /// <summary>
        /// The stock table is keyed on StockID and offers a single-value lookup.
        /// </summary>
        public class StockDataTable : S21Table<StockRow>
        {
            public StockDataTable()
                : base("Stock", builder => new StockRow(builder), "StockID")
            {
            }

            public StockRow FindByStockID(string stockID)
            {
                // Passes stockID to FindByKey, matching the one key name given in the constructor.
                return FindByKey(stockID);
            }
        }

        /// <summary>
        /// Stock reference data. Every column is a string, including Lot, Margin and the two
        /// suspend fields, so numeric use of Lot or Margin needs parsing first.
        /// </summary>
        public class StockRow : S21Row
        {
            internal StockRow(DataRowBuilder builder)
                : base(builder)
            {
            }

            public string StockID { get { return Get<string>(); } set { Set(value); } }
            public string StockName { get { return Get<string>(); } set { Set(value); } }
            public string SectorID { get { return Get<string>(); } set { Set(value); } }
            public string Remarks2 { get { return Get<string>(); } set { Set(value); } }
            public string NotifikasiDetail { get { return Get<string>(); } set { Set(value); } }
            public string Liquidity { get { return Get<string>(); } set { Set(value); } }
            public string Lot { get { return Get<string>(); } set { Set(value); } }
            public string SuspendBuy { get { return Get<string>(); } set { Set(value); } }
            public string SuspendSell { get { return Get<string>(); } set { Set(value); } }
            public string Margin { get { return Get<string>(); } set { Set(value); } }
        }
        #endregion


        #region Client
        /// <summary>
        /// The client table is keyed on ClientID. The same column name appears in Client_Cash,
        /// Client_Stock, Order, RT_Trade and ClientAutoSplit, but no relation between the tables is
        /// declared here.
        /// </summary>
        public class ClientDataTable : S21Table<ClientRow>
        {
            public ClientDataTable()
                : base("Client", builder => new ClientRow(builder), "ClientID")
            {
            }

            public ClientRow FindByClientID(string clientID)
            {
                // A single-value lookup on ClientID through FindByKey.
                return FindByKey(clientID);
            }
        }

        /// <summary>
        /// Client settings. Commission percentages, ratios and credit limits are all strings, so
        /// arithmetic on them needs parsing first.
        /// </summary>
        public class ClientRow : S21Row
        {
            internal ClientRow(DataRowBuilder builder)
                : base(builder)
            {
            }

            public string ClientID { get { return Get<string>(); } set { Set(value); } }
            public string ClientName { get { return Get<string>(); } set { Set(value); } }
            public string ClientCategory { get { return Get<string>(); } set { Set(value); } }
            public string NoApprove { get { return Get<string>(); } set { Set(value); } }
            public string Nationality { get { return Get<string>(); } set { Set(value); } }
            public string OfficeID { get { return Get<string>(); } set { Set(value); } }
            public string SalesPersonID { get { return Get<string>(); } set { Set(value); } }
            public string DealerID { get { return Get<string>(); } set { Set(value); } }
            public string ControllerID { get { return Get<string>(); } set { Set(value); } }
            public string ComplianceID { get { return Get<string>(); } set { Set(value); } }
            public string CashMargin { get { return Get<string>(); } set { Set(value); } }
            public string BuyCommissionPercent { get { return Get<string>(); } set { Set(value); } }
            public string SellCommissionPercent { get { return Get<string>(); } set { Set(value); } }
            public string MarginRatio { get { return Get<string>(); } set { Set(value); } }
            public string ForceSellRatio { get { return Get<string>(); } set { Set(value); } }
            public string TopUpRatio { get { return Get<string>(); } set { Set(value); } }
            public string CreditLimit { get { return Get<string>(); } set { Set(value); } }
            public string MaxCreditLimit { get { return Get<string>(); } set { Set(value); } }
            public string MinCreditLimit { get { return Get<string>(); } set { Set(value); } }
            public string StockMargin { get { return Get<string>(); } set { Set(value); } }
        }
        #endregion


        #region Client_Cash
        /// <summary>
        /// Client_Cash is keyed on ClientID alone, so FindByClientID returns at most one cash row
        /// per client. Client_Stock, by contrast, uses a two-column key.
        /// </summary>
        public class Client_CashDataTable : S21Table<Client_CashRow>
        {
            public Client_CashDataTable()
                : base("Client_Cash", builder => new Client_CashRow(builder), "ClientID")
            {
            }

            public Client_CashRow FindByClientID(string clientID)
            {
                // A single-value lookup on ClientID through FindByKey.
                return FindByKey(clientID);
            }
        }

        /// <summary>
        /// One client's cash figures. The amounts are doubles, and the AP and AR columns each run
        /// from today through plus1 and plus2. CreditLimit and the three ratios stay strings, as in
        /// ClientRow.
        /// </summary>
        public class Client_CashRow : S21Row
        {
            internal Client_CashRow(DataRowBuilder builder)
                : base(builder)
            {
            }

            public string ClientID { get { return Get<string>(); } set { Set(value); } }
            public double Deposit { get { return Get<double>(); } set { Set(value); } }
            public double AC { get { return Get<double>(); } set { Set(value); } }
            public double Buy { get { return Get<double>(); } set { Set(value); } }
            public double Sell { get { return Get<double>(); } set { Set(value); } }
            public double Interest { get { return Get<double>(); } set { Set(value); } }
            public double Bid { get { return Get<double>(); } set { Set(value); } }
            public double BuyRT { get { return Get<double>(); } set { Set(value); } }
            public double SellRT { get { return Get<double>(); } set { Set(value); } }
            public double Offer { get { return Get<double>(); } set { Set(value); } }
            public double LQValue { get { return Get<double>(); } set { Set(value); } }
            public double APtoday { get { return Get<double>(); } set { Set(value); } }
            public double APplus1 { get { return Get<double>(); } set { Set(value); } }
            public double APplus2 { get { return Get<double>(); } set { Set(value); } }
            public double ARtoday { get { return Get<double>(); } set { Set(value); } }
            public double ARplus1 { get { return Get<double>(); } set { Set(value); } }
            public double ARplus2 { get { return Get<double>(); } set { Set(value); } }
            public string CreditLimit { get { return Get<string>(); } set { Set(value); } }
            public string MarginRatio { get { return Get<string>(); } set { Set(value); } }
            public string TopUpRatio { get { return Get<string>(); } set { Set(value); } }
            public string ForceSellRatio { get { return Get<string>(); } set { Set(value); } }
            /// <summary>
            /// The due dates are text, not DateTime, so date comparison or arithmetic needs
            /// parsing.
            /// </summary>
            public string DueDate1 { get { return Get<string>(); } set { Set(value); } }
            public string DueDate2 { get { return Get<string>(); } set { Set(value); } }
        }
        #endregion


        #region Client_Stock
        /// <summary>
        /// Client_Stock is keyed on the pair ClientID and StockID, so a single lookup needs both
        /// values.
        /// </summary>
        public class Client_StockDataTable : S21Table<Client_StockRow>
        {
            /// <summary>
            /// The key names are listed as ClientID then StockID. FindByClientIDStockID passes its
            /// values to FindByKey in that same order, so reordering either side would search for a
            /// client id in the stock column.
            /// </summary>
            public Client_StockDataTable()
                : base("Client_Stock", builder => new Client_StockRow(builder), "ClientID", "StockID")
            {
            }

            public Client_StockRow FindByClientIDStockID(string clientID, string stockID)
            {
                // For example, FindByClientIDStockID(c, s) becomes FindByKey(c, s); a row matches
                // only when both parts agree.
                return FindByKey(clientID, stockID);
            }
        }

        /// <summary>
        /// One holding. NetBalanceInLot is text, while NetBalance, Balance and the price, value and
        /// unrealized columns are doubles.
        /// </summary>
        public class Client_StockRow : S21Row
        {
            internal Client_StockRow(DataRowBuilder builder)
                : base(builder)
            {
            }

            public string ClientID { get { return Get<string>(); } set { Set(value); } }
            public string StockID { get { return Get<string>(); } set { Set(value); } }
            public string NetBalanceInLot { get { return Get<string>(); } set { Set(value); } }
            public double AvgPrice { get { return Get<double>(); } set { Set(value); } }
            public double NetBalance { get { return Get<double>(); } set { Set(value); } }
            public double Balance { get { return Get<double>(); } set { Set(value); } }
            public double MarketPrice { get { return Get<double>(); } set { Set(value); } }
            public double ClosePrice { get { return Get<double>(); } set { Set(value); } }
            public double StockVal { get { return Get<double>(); } set { Set(value); } }
            public double MarketVal { get { return Get<double>(); } set { Set(value); } }
            public double LqValue { get { return Get<double>(); } set { Set(value); } }
            public double Unrealized { get { return Get<double>(); } set { Set(value); } }
            public double LastPrice { get { return Get<double>(); } set { Set(value); } }
            /// <summary>
            /// UnrealizedPct is a double, unlike QuoteRow.PercentageChange, which is text.
            /// </summary>
            public double UnrealizedPct { get { return Get<double>(); } set { Set(value); } }
            public string HairCut { get { return Get<string>(); } set { Set(value); } }
            public string Liquidity { get { return Get<string>(); } set { Set(value); } }
        }
        #endregion


        #region Order
        /// <summary>
        /// The order table has no key names, so it has no FindBy helper; finding an order by
        /// OrderID means going through Rows.
        /// </summary>
        public class OrderDataTable : S21Table<OrderRow>
        {
            public OrderDataTable()
                : base("Order", builder => new OrderRow(builder))
            {
            }
        }

        public class OrderRow : S21Row
        {
            internal OrderRow(DataRowBuilder builder)
                : base(builder)
            {
            }

            /// <summary>
            /// OrderID is a long, as in RT_TradeRow, while BotsRow keeps RTOrderID as a string.
            /// Matching a bot to its order therefore needs a conversion.
            /// </summary>
            public long OrderID { get { return Get<long>(); } set { Set(value); } }
            public string ClientOrderID { get { return Get<string>(); } set { Set(value); } }
            public string ClientID { get { return Get<string>(); } set { Set(value); } }
            public string ClientName { get { return Get<string>(); } set { Set(value); } }
            public string StockID { get { return Get<string>(); } set { Set(value); } }
            public string BuySell { get { return Get<string>(); } set { Set(value); } }
            public string OrderStatus { get { return Get<string>(); } set { Set(value); } }
            public string MarketID { get { return Get<string>(); } set { Set(value); } }
            public string BoardID { get { return Get<string>(); } set { Set(value); } }
            public string OrderExpire { get { return Get<string>(); } set { Set(value); } }
            public string LotInShare { get { return Get<string>(); } set { Set(value); } }
            public string InvestorType { get { return Get<string>(); } set { Set(value); } }
            public string BasketOrder { get { return Get<string>(); } set { Set(value); } }
            public string MarketOrderID { get { return Get<string>(); } set { Set(value); } }
            public string EntryTime { get { return Get<string>(); } set { Set(value); } }
            public string LastUpdate { get { return Get<string>(); } set { Set(value); } }
            public string MatchTime { get { return Get<string>(); } set { Set(value); } }
            public string IDXID { get { return Get<string>(); } set { Set(value); } }
            public double OrderPrice { get { return Get<double>(); } set { Set(value); } }
            /// <summary>
            /// Order, done and outstanding amounts are each kept as both lots and volumes, all
            /// doubles. Nothing in this row type derives one from another.
            /// </summary>
            public double OrderLot { get { return Get<double>(); } set { Set(value); } }
            public double OrderVolume { get { return Get<double>(); } set { Set(value); } }
            public double DoneVolume { get { return Get<double>(); } set { Set(value); } }
            public double DoneLot { get { return Get<double>(); } set { Set(value); } }
            public double OutstandingLot { get { return Get<double>(); } set { Set(value); } }
            public double OutstandingVolume { get { return Get<double>(); } set { Set(value); } }
            public double Amount { get { return Get<double>(); } set { Set(value); } }
            /// <summary>
            /// Selection is stored as a bool column in the row itself, as in BotsRow, so it lives
            /// in the table data.
            /// </summary>
            public bool Selected { get { return Get<bool>(); } set { Set(value); } }
        }
        #endregion


        #region RT_Trade
        /// <summary>
        /// The trade table has no key names, so nothing here stops several trade rows from sharing
        /// one OrderID.
        /// </summary>
        public class RT_TradeDataTable : S21Table<RT_TradeRow>
        {
            public RT_TradeDataTable()
                : base("RT_Trade", builder => new RT_TradeRow(builder))
            {
            }
        }

        /// <summary>
        /// One done trade. Its OrderID is a long like OrderRow.OrderID, so the two compare directly
        /// without conversion.
        /// </summary>
        public class RT_TradeRow : S21Row
        {
            internal RT_TradeRow(DataRowBuilder builder)
                : base(builder)
            {
            }

            public string ClientID { get { return Get<string>(); } set { Set(value); } }
            public string StockID { get { return Get<string>(); } set { Set(value); } }
            public string BuySell { get { return Get<string>(); } set { Set(value); } }
            public double TradePrice { get { return Get<double>(); } set { Set(value); } }
            public double TradeLot { get { return Get<double>(); } set { Set(value); } }
            public double TradeVolume { get { return Get<double>(); } set { Set(value); } }
            public double Amount { get { return Get<double>(); } set { Set(value); } }
            public long OrderID { get { return Get<long>(); } set { Set(value); } }
            public string MarketOrderID { get { return Get<string>(); } set { Set(value); } }
            /// <summary>
            /// The order and trade times are text, not DateTime.
            /// </summary>
            public string OrderTime { get { return Get<string>(); } set { Set(value); } }
            public string TradeTime { get { return Get<string>(); } set { Set(value); } }
            public string CounterPartBrokerID { get { return Get<string>(); } set { Set(value); } }
        }
        #endregion


        #region RTUser
        /// <summary>
        /// The RT user table is keyed on UserID and offers a single-value lookup.
        /// </summary>
        public class RTUserDataTable : S21Table<RTUserRow>
        {
            public RTUserDataTable()
                : base("RTUser", builder => new RTUserRow(builder), "UserID")
            {
            }

            public RTUserRow FindByUserID(string userID)
            {
                // Passes userID to FindByKey on the single key column.
                return FindByKey(userID);
            }
        }

        /// <summary>
        /// One user: the three role columns are strings, and StatusUser is an int.
        /// </summary>
        public class RTUserRow : S21Row
        {
            internal RTUserRow(DataRowBuilder builder)
                : base(builder)
            {
            }

            public string UserID { get { return Get<string>(); } set { Set(value); } }
            public string AsSales { get { return Get<string>(); } set { Set(value); } }
            public string AsDealer { get { return Get<string>(); } set { Set(value); } }
            public string AsController { get { return Get<string>(); } set { Set(value); } }
            /// <summary>
            /// An int, the same type that RTCommunication.RequestAllOrder takes for statusUser
            /// before sending it as text.
            /// </summary>
            public int StatusUser { get { return Get<int>(); } set { Set(value); } }
        }
        #endregion


        #region ClientAutoSplit
        /// <summary>
        /// ClientAutoSplit has no key names, so one ClientID can appear in several rows, and there
        /// is no lookup helper.
        /// </summary>
        public class ClientAutoSplitDataTable : S21Table<ClientAutoSplitRow>
        {
            public ClientAutoSplitDataTable()
                : base("ClientAutoSplit", builder => new ClientAutoSplitRow(builder))
            {
            }
        }

        public class ClientAutoSplitRow : S21Row
        {
            internal ClientAutoSplitRow(DataRowBuilder builder)
                : base(builder)
            {
            }

            public string ClientID { get { return Get<string>(); } set { Set(value); } }
            public string GroupID { get { return Get<string>(); } set { Set(value); } }
            public string Priority { get { return Get<string>(); } set { Set(value); } }
            /// <summary>
            /// Priority is text, while Percent is a double.
            /// </summary>
            public double Percent { get { return Get<double>(); } set { Set(value); } }
        }
        #endregion


        #region PriceFraksi
        /// <summary>
        /// The price-fraction table has no key names and no lookup helper.
        /// </summary>
        public class PriceFraksiDataTable : S21Table<PriceFraksiRow>
        {
            public PriceFraksiDataTable()
                : base("PriceFraksi", builder => new PriceFraksiRow(builder))
            {
            }
        }

        /// <summary>
        /// One row holding two doubles, PriceFrom and Fraksi. Row order is whatever order Rows
        /// holds.
        /// </summary>
        public class PriceFraksiRow : S21Row
        {
            internal PriceFraksiRow(DataRowBuilder builder)
                : base(builder)
            {
            }

            public double PriceFrom { get { return Get<double>(); } set { Set(value); } }
            public double Fraksi { get { return Get<double>(); } set { Set(value); } }
        }
        #endregion


        #region Bots
        /// <summary>
        /// The bots table is keyed on BotId. It wraps NewRow and Rows.Add but, unlike Quote, has no
        /// key lookup or remove helper.
        /// </summary>
        public class BotsDataTable : S21Table<BotsRow>
        {
            public BotsDataTable()
                : base("Bots", builder => new BotsRow(builder), "BotId")
            {
            }

            public BotsRow NewBotsRow()
            {
                // The cast holds only while NewRow returns a BotsRow; any other row type throws
                // InvalidCastException.
                return (BotsRow)NewRow();
            }

            public void AddBotsRow(BotsRow row)
            {
                // Pair this with NewBotsRow: set BotId, the key column named in the constructor,
                // before adding the row.
                Rows.Add(row);
            }
        }

        /// <summary>
        /// One bot. Apart from Selected and BotId, every column is a string, including Price,
        /// Volume, the fire fields and BotExpire, so numeric or time use needs parsing.
        /// </summary>
        public class BotsRow : S21Row
        {
            internal BotsRow(DataRowBuilder builder)
                : base(builder)
            {
            }

            public bool Selected { get { return Get<bool>(); } set { Set(value); } }
            public int BotId { get { return Get<int>(); } set { Set(value); } }
            public string BotName { get { return Get<string>(); } set { Set(value); } }
            public string Group { get { return Get<string>(); } set { Set(value); } }
            /// <summary>
            /// This property is spelled ClientId, unlike ClientID in the other rows, so code that
            /// copies between rows by name must use each spelling as written.
            /// </summary>
            public string ClientId { get { return Get<string>(); } set { Set(value); } }
            public string ClientOrderID { get { return Get<string>(); } set { Set(value); } }
            public string State { get { return Get<string>(); } set { Set(value); } }
            public string StockID { get { return Get<string>(); } set { Set(value); } }
            public string BuySell { get { return Get<string>(); } set { Set(value); } }
            public string Rule { get { return Get<string>(); } set { Set(value); } }
            public string Price { get { return Get<string>(); } set { Set(value); } }
            public string Volume { get { return Get<string>(); } set { Set(value); } }
            public string FireAt { get { return Get<string>(); } set { Set(value); } }
            public string VolumeFire { get { return Get<string>(); } set { Set(value); } }
            public string PriceFire { get { return Get<string>(); } set { Set(value); } }
            public string BotExpire { get { return Get<string>(); } set { Set(value); } }
            public string EntryBy { get { return Get<string>(); } set { Set(value); } }
            public string DeleteAt { get { return Get<string>(); } set { Set(value); } }
            public string DeleteBy { get { return Get<string>(); } set { Set(value); } }
            public string CreateAt { get { return Get<string>(); } set { Set(value); } }
            public string RTOrderStatus { get { return Get<string>(); } set { Set(value); } }
            /// <summary>
            /// RTOrderID is text, while OrderRow.OrderID is a long, so comparing the two needs a
            /// conversion first.
            /// </summary>
            public string RTOrderID { get { return Get<string>(); } set { Set(value); } }
            public string Remarks { get { return Get<string>(); } set { Set(value); } }
        }
        #endregion


        #region Broker
        /// <summary>
        /// The broker table is keyed on BrokerID, which is also its only column, but it has no
        /// FindBy helper.
        /// </summary>
        public class BrokerDataTable : S21Table<BrokerRow>
        {
            public BrokerDataTable()
                : base("Broker", builder => new BrokerRow(builder), "BrokerID")
            {
            }
        }

        public class BrokerRow : S21Row
        {
            internal BrokerRow(DataRowBuilder builder)
                : base(builder)
            {
            }

            public string BrokerID { get { return Get<string>(); } set { Set(value); } }
        }
        #endregion


        #region OrderBook
        /// <summary>
        /// The order book table has no key names.
        /// </summary>
        public class OrderBookDataTable : S21Table<OrderBookRow>
        {
            public OrderBookDataTable()
                : base("OrderBook", builder => new OrderBookRow(builder))
            {
            }
        }

        /// <summary>
        /// Every column is a string, including Number, Lot and Price, so sorting by price or
        /// summing lots needs parsing.
        /// </summary>
        public class OrderBookRow : S21Row
        {
            internal OrderBookRow(DataRowBuilder builder)
                : base(builder)
            {
            }

            public string StockCode { get { return Get<string>(); } set { Set(value); } }
            public string BuySell { get { return Get<string>(); } set { Set(value); } }
            public string Number { get { return Get<string>(); } set { Set(value); } }
            public string Lot { get { return Get<string>(); } set { Set(value); } }
            public string Price { get { return Get<string>(); } set { Set(value); } }
        }
        #endregion


        #region RT_Order
        /// <summary>
        /// The RT_Order table has no key names, and its row type declares no column properties.
        /// </summary>
        public class RT_OrderDataTable : S21Table<RT_OrderRow>
        {
            public RT_OrderDataTable()
                : base("RT_Order", builder => new RT_OrderRow(builder))
            {
            }
        }

        /// <summary>
        /// Declares no typed columns, so any data must be read through members inherited from
        /// S21Row.
        /// </summary>
        public class RT_OrderRow : S21Row
        {
            internal RT_OrderRow(DataRowBuilder builder)
                : base(builder)
            {
            }
        }
        #endregion


        #region RT_Neg_Deal
        /// <summary>
        /// RT_Neg_Deal follows the same pattern as RT_Order: no key names and a row type with no
        /// declared columns.
        /// </summary>
        public class RT_Neg_DealDataTable : S21Table<RT_Neg_DealRow>
        {
            public RT_Neg_DealDataTable()
                : base("RT_Neg_Deal", builder => new RT_Neg_DealRow(builder))
            {
            }
        }

        /// <summary>
        /// Declares no typed columns, so any data must be read through members inherited from
        /// S21Row.
        /// </summary>
        public class RT_Neg_DealRow : S21Row
        {
            internal RT_Neg_DealRow(DataRowBuilder builder)
                : base(builder)
            {
            }
        }
        #endregion
    }
}
