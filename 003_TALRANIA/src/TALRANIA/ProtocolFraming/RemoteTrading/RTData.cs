/*
 * Defines the record types of the RT channel: requests the terminal builds and answers it reads,
 * all derived from RTData and so from FieldRecord. Every typed property is a string kept through
 * FieldRecord's Get and Set, so prices, lots, limits, dates and times travel as text, and callers
 * format and parse them. RemoteTradingFraming turns one object into a UTF-8 frame and parses a
 * received buffer into a List<RTData>. A reader therefore checks each item's runtime type before
 * using its properties. Some answers declare no properties and expose their columns only through
 * FieldRecord.
 */
namespace TALRANIA.ProtocolFraming.RemoteTrading
{
    /// <summary>
    /// The base of every RT request and answer. An answer that fills a table of the data set
    /// carries that table's columns as its fields, under the columns' names.
    /// </summary>
    public class RTData : FieldRecord
    {
    }

    #region Requests
    /// <summary>
    /// Five string fields and no defaults, so a caller fills each field it means to send, Version
    /// included.
    /// </summary>
    public class RTLogOnData : RTData
    {
        public string UserId { get { return Get(); } set { Set(value); } }
        public string Password { get { return Get(); } set { Set(value); } }
        public string TerminalId { get { return Get(); } set { Set(value); } }
        public string TradingChannel { get { return Get(); } set { Set(value); } }
        public string Version { get { return Get(); } set { Set(value); } }
    }

    /// <summary>
    /// One request carries a whole order row: identifiers, market and stock, price and lot, client
    /// and limit figures, staff ids, entry details, and the New* values beside their current ones.
    /// All of them are strings, so the caller chooses each text format and the server's reading of
    /// it decides the meaning.
    /// </summary>
    public class RTOrderSaveDataRequest : RTData
    {
        public string OrderId { get { return Get(); } set { Set(value); } }
        public string ClientOrderId { get { return Get(); } set { Set(value); } }
        public string MarketOrderId { get { return Get(); } set { Set(value); } }
        public string OrderDate { get { return Get(); } set { Set(value); } }
        public string MarketId { get { return Get(); } set { Set(value); } }
        public string BoardId { get { return Get(); } set { Set(value); } }
        public string BrokerId { get { return Get(); } set { Set(value); } }
        public string BuySell { get { return Get(); } set { Set(value); } }
        public string OrderType { get { return Get(); } set { Set(value); } }
        public string OrderExpire { get { return Get(); } set { Set(value); } }
        public string ExpireTime { get { return Get(); } set { Set(value); } }
        public string StockId { get { return Get(); } set { Set(value); } }
        public string StockType { get { return Get(); } set { Set(value); } }
        public string StockOptionId { get { return Get(); } set { Set(value); } }
        public string Scriptless { get { return Get(); } set { Set(value); } }
        public string LotInShare { get { return Get(); } set { Set(value); } }
        public string Advertisement { get { return Get(); } set { Set(value); } }
        public string ClientId { get { return Get(); } set { Set(value); } }
        public string InvestorType { get { return Get(); } set { Set(value); } }
        public string CurrencyId { get { return Get(); } set { Set(value); } }
        public string CounterpartUserId { get { return Get(); } set { Set(value); } }
        public string CounterpartInvestorType { get { return Get(); } set { Set(value); } }
        /// <summary>
        /// Price and lot are set as text: a price of 1250 for 10 lots is set as "1250" and "10".
        /// Nothing in this class rejects a value that is not numeric.
        /// </summary>
        public string OrderPrice { get { return Get(); } set { Set(value); } }
        public string OrderLot { get { return Get(); } set { Set(value); } }
        public string BasketOrder { get { return Get(); } set { Set(value); } }
        public string BasketSendTime { get { return Get(); } set { Set(value); } }
        public string OrderStatus { get { return Get(); } set { Set(value); } }
        public string TradeLimit { get { return Get(); } set { Set(value); } }
        public string StockBalance { get { return Get(); } set { Set(value); } }
        public string OverLimit { get { return Get(); } set { Set(value); } }
        public string Short { get { return Get(); } set { Set(value); } }
        public string ClientOfficeId { get { return Get(); } set { Set(value); } }
        public string SalesId { get { return Get(); } set { Set(value); } }
        public string DealerId { get { return Get(); } set { Set(value); } }
        public string ControllerId { get { return Get(); } set { Set(value); } }
        public string DoneVolume { get { return Get(); } set { Set(value); } }
        public string EntryTime { get { return Get(); } set { Set(value); } }
        public string EntryBy { get { return Get(); } set { Set(value); } }
        public string EntryTerminal { get { return Get(); } set { Set(value); } }
        public string SaveStatus { get { return Get(); } set { Set(value); } }
        public string UserId { get { return Get(); } set { Set(value); } }
        public string NewClientId { get { return Get(); } set { Set(value); } }
        public string NewInvestorType { get { return Get(); } set { Set(value); } }
        public string NewTradeLimit { get { return Get(); } set { Set(value); } }
        public string NewOverLimit { get { return Get(); } set { Set(value); } }
        public string Liquidity { get { return Get(); } set { Set(value); } }
        public string CurrentRatio { get { return Get(); } set { Set(value); } }
        public string Counter { get { return Get(); } set { Set(value); } }
        public string TotalCounterSplit { get { return Get(); } set { Set(value); } }
        /// <summary>
        /// OldLot is a property of its own beside OrderLot, and this class keeps no link between
        /// the two.
        /// </summary>
        public string OldLot { get { return Get(); } set { Set(value); } }
        public string PrevOrderId { get { return Get(); } set { Set(value); } }
        public string ComplianceID { get { return Get(); } set { Set(value); } }
        public string ExecInst { get { return Get(); } set { Set(value); } }
        public string HandleInst { get { return Get(); } set { Set(value); } }
    }

    /// <summary>
    /// Names the order only by OrderId. Status, UserId and TerminalId travel with it as plain
    /// strings.
    /// </summary>
    public class RTOrderWithdrawData : RTData
    {
        public string OrderId { get { return Get(); } set { Set(value); } }
        public string Status { get { return Get(); } set { Set(value); } }
        public string UserId { get { return Get(); } set { Set(value); } }
        public string TerminalId { get { return Get(); } set { Set(value); } }
    }

    /// <summary>
    /// Needs only the client; RTPotentialRatioRequest below adds Withdraw and Liquidity to the same
    /// key.
    /// </summary>
    public class RTCurrentRatioRequest : RTData
    {
        public string ClientID { get { return Get(); } set { Set(value); } }
    }

    public class RTPotentialRatioRequest : RTData
    {
        public string ClientID { get { return Get(); } set { Set(value); } }
        public string Withdraw { get { return Get(); } set { Set(value); } }
        public string Liquidity { get { return Get(); } set { Set(value); } }
    }

    public class RTClientPortfolioHeaderDataRequest : RTData
    {
        public string ClientId { get { return Get(); } set { Set(value); } }
    }

    /// <summary>
    /// Built in two ways: empty, for a new request, or from another RTData, such as an item from
    /// ReadFrame, whose fields are then read through UserId, OldPassword and NewPassword.
    /// </summary>
    public class RTChangePasswordDataRequest : RTData
    {
        public RTChangePasswordDataRequest()
        {
        }

        /// <summary>
        /// Starts from the fields of <paramref name="data"/>.
        /// </summary>
        public RTChangePasswordDataRequest(RTData data)
        {
            CopyFrom(data);
        }

        public string UserId { get { return Get(); } set { Set(value); } }
        public string OldPassword { get { return Get(); } set { Set(value); } }
        public string NewPassword { get { return Get(); } set { Set(value); } }
    }

    /// <summary>
    /// Declares no properties, so only its type sets it apart from the other requests. Each board
    /// in the answer is an RTBoardData.
    /// </summary>
    public class RTBoardRequest : RTData
    {
    }

    /// <summary>
    /// Asks about one client, stock and board. Of these, RTTradeLimitData declares only ClientID,
    /// so its declared properties give no stock or board to match an answer against.
    /// </summary>
    public class RTTradeLimitRequest : RTData
    {
        public string ClientID { get { return Get(); } set { Set(value); } }
        public string Liquidity { get { return Get(); } set { Set(value); } }
        public string StockID { get { return Get(); } set { Set(value); } }
        public string BoardID { get { return Get(); } set { Set(value); } }
    }

    /// <summary>
    /// RTStockBalanceData declares ClientID and StockID but no BoardID, so two requests that differ
    /// only by board can't be told apart through its properties.
    /// </summary>
    public class RTStockBalanceRequest : RTData
    {
        public string ClientID { get { return Get(); } set { Set(value); } }
        public string StockID { get { return Get(); } set { Set(value); } }
        public string BoardID { get { return Get(); } set { Set(value); } }
    }

    /// <summary>
    /// Nine independent string fields. Date is text, so its format is the caller's choice, and
    /// AsSales, AsDealer and AsController are each set separately.
    /// </summary>
    public class RTClientPositionPortfolioRequest : RTData
    {
        public string Date { get { return Get(); } set { Set(value); } }
        public string UserId { get { return Get(); } set { Set(value); } }
        public string AsSales { get { return Get(); } set { Set(value); } }
        public string AsDealer { get { return Get(); } set { Set(value); } }
        public string AsController { get { return Get(); } set { Set(value); } }
        public string Param6 { get { return Get(); } set { Set(value); } }
        public string Param7 { get { return Get(); } set { Set(value); } }
        public string ClientID { get { return Get(); } set { Set(value); } }
        public string OfficeID { get { return Get(); } set { Set(value); } }
    }

    public class RTClientPortfolioDetailRequest : RTData
    {
        public string Date { get { return Get(); } set { Set(value); } }
        public string ClientID { get { return Get(); } set { Set(value); } }
    }

    /// <summary>
    /// The orders it asks for arrive as RTOrderData items, and an RTOrderEndData marks the end of
    /// the list.
    /// </summary>
    public class RTAllOrderRequest : RTData
    {
        public string UserId { get { return Get(); } set { Set(value); } }
        public string StatusUser { get { return Get(); } set { Set(value); } }
    }

    /// <summary>
    /// Asks the server to answer, and is its answer.
    /// </summary>
    public class RTCheckConnectData : RTData
    {
        public string Time { get { return Get(); } set { Set(value); } }
    }
    #endregion

    #region Answers
    public class RTMessageData : RTData
    {
        /// <summary>
        /// The text is UTF-8 encoded when framed, so the frame can be longer than the character
        /// count: "café" is 4 characters but 5 bytes.
        /// </summary>
        public string Message { get { return Get(); } set { Set(value); } }
    }

    /// <summary>The logged-on user: the columns of RTUser.</summary>
    public class RTUserData : RTData
    {
    }

    /// <summary>A client: the columns of Client.</summary>
    public class RTClientData : RTData
    {
    }

    /// <summary>A split group of a client: the columns of ClientAutoSplit.</summary>
    public class RTClientAutoSplitData : RTData
    {
    }

    /// <summary>A stock: the columns of Stock.</summary>
    public class RTStockData : RTData
    {
    }

    /// <summary>
    /// Only BoardID is declared; any other board column present in the record is read through
    /// FieldRecord, not through a property.
    /// </summary>
    public class RTBoardData : RTData
    {
        public string BoardID { get { return Get(); } set { Set(value); } }
    }

    /// <summary>A price step: the columns of PriceFraksi.</summary>
    public class RTPriceFraksiData : RTData
    {
    }

    /// <summary>A broker: the columns of Broker.</summary>
    public class RTBrokerData : RTData
    {
    }

    /// <summary>
    /// An order, as listed, saved or changed: the columns of Order, with ClientOrderId when it
    /// answers an order this terminal sent.
    /// </summary>
    public class RTOrderData : RTData
    {
        /// <summary>
        /// OrderID is the order's key here, spelled as it stands, while ClientOrderId ties an
        /// answer to a request this terminal sent.
        /// </summary>
        public string OrderID { get { return Get(); } set { Set(value); } }
        public string ClientOrderId { get { return Get(); } set { Set(value); } }
    }

    /// <summary>Ends the list of all orders.</summary>
    public class RTOrderEndData : RTData
    {
    }

    /// <summary>
    /// TradeLimit arrives as text; a caller parses it before comparing it with an order's value.
    /// </summary>
    public class RTTradeLimitData : RTData
    {
        public string ClientID { get { return Get(); } set { Set(value); } }
        public string TradeLimit { get { return Get(); } set { Set(value); } }
    }

    public class RTStockBalanceData : RTData
    {
        public string ClientID { get { return Get(); } set { Set(value); } }
        public string StockID { get { return Get(); } set { Set(value); } }
        public string Balance { get { return Get(); } set { Set(value); } }
    }

    /// <summary>A client's cash position: the columns of Client_Cash.</summary>
    public class RTCashPositionData : RTData
    {
        /// <summary>
        /// ClientID is the one column given a typed property, so a reader can group positions by
        /// client without naming the other columns.
        /// </summary>
        public string ClientID { get { return Get(); } set { Set(value); } }
    }

    /// <summary>One stock of a client's portfolio: the columns of Client_Stock.</summary>
    public class RTStockPositionData : RTData
    {
        /// <summary>
        /// Same key as the cash position, so cash and stock items for one client can be matched on
        /// ClientID.
        /// </summary>
        public string ClientID { get { return Get(); } set { Set(value); } }
    }

    /// <summary>
    /// Bank details come in three numbered pairs: BankAccountNo1 goes with BankID1, and so on up to
    /// BankAccountNo3 with BankID3.
    /// </summary>
    public class RTClientPortfolioHeaderData : RTData
    {
        public string ClientId { get { return Get(); } set { Set(value); } }
        public string BankAccountNo1 { get { return Get(); } set { Set(value); } }
        public string BankID1 { get { return Get(); } set { Set(value); } }
        public string BankAccountNo2 { get { return Get(); } set { Set(value); } }
        public string BankID2 { get { return Get(); } set { Set(value); } }
        public string BankAccountNo3 { get { return Get(); } set { Set(value); } }
        public string BankID3 { get { return Get(); } set { Set(value); } }
    }

    /// <summary>
    /// Declares the same two properties as RTPotentialRatioData, so only the class tells a current
    /// ratio from a potential one.
    /// </summary>
    public class RTCurrentRatioData : RTData
    {
        public string ClientID { get { return Get(); } set { Set(value); } }
        public string ClientRatio { get { return Get(); } set { Set(value); } }
    }

    /// <summary>
    /// A reader checks the type, as in "item is RTPotentialRatioData", before treating ClientRatio
    /// as the potential value. ClientRatio is text, such as "1.25", and the caller parses it.
    /// </summary>
    public class RTPotentialRatioData : RTData
    {
        public string ClientID { get { return Get(); } set { Set(value); } }
        public string ClientRatio { get { return Get(); } set { Set(value); } }
    }
    #endregion
}
