/*
 * Feeds S21DSet records that have been framed and read back as a channel would, then checks the
 * rows and events that result. RT and Iqp turn records into one UTF-8 buffer of their ToRecord
 * text and parse it with the channel's framing. Record fills a record's Values from name/value
 * pairs. In each test, enqueued records are checked only after ProcessCommandRT or
 * ProcessQueueQuote has run. The tests cover answers becoming rows and events, typed Select and
 * two-column key lookups, how order answers find their local rows, and quotes that update only
 * some fields.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using TALRANIA.Net.Data;
using TALRANIA.ProtocolFraming;
using TALRANIA.ProtocolFraming.IqpFraming;
using TALRANIA.ProtocolFraming.RemoteTrading;
using Xunit;

namespace TALRANIA.Tests
{
    public class DataSetTests
    {
        /// <summary>
        /// Records as they come off the wire, read back with the channel's framing.
        /// </summary>
        private static List<RTData> RT(params RTData[] records)
        {
            // Going through bytes and ReadFrame means records reach the data set as parsed input,
            // not as the objects built here.
            return new RemoteTradingFraming().ReadFrame(Encoding.UTF8.GetBytes(string.Concat(records.Select(r => r.ToRecord()))));
        }

        private static List<IqpFrameData> Iqp(params IqpFrameData[] records)
        {
            return new IqpProtocolFraming().ReadFrame(Encoding.UTF8.GetBytes(string.Concat(records.Select(r => r.ToRecord()))));
        }

        /// <summary>
        /// Arguments must come in name, value pairs; with an odd count, fields[i + 1] runs past the
        /// array.
        /// </summary>
        private static T Record<T>(params string[] fields) where T : FieldRecord, new()
        {
            T record = new T();
            for (int i = 0; i < fields.Length; i += 2)
                record.Values[fields[i]] = fields[i + 1];
            return record;
        }

        /// <summary>
        /// A price with a thousands separator and 2 lots of 100 shares; the first test expects
        /// volume 2 × 100 = 200 and amount 9000 × 200 = 1800000.
        /// </summary>
        private static RTOrderSaveDataRequest NewOrder(string clientOrderId)
        {
            return new RTOrderSaveDataRequest
            {
                OrderId = "0", ClientOrderId = clientOrderId, ClientId = "C001", StockId = "BBCA", BoardId = "RG",
                BuySell = "B", OrderPrice = "9,000", OrderLot = "2", LotInShare = "100", OrderStatus = "o"
            };
        }

        [Fact]
        public void QueuedAnswersBecomeRowsAndEvents()
        {
            S21DSet data = new S21DSet();
            List<string> seen = new List<string>();
            data.OnTradeLimitLastData += (s, e) => seen.Add("limit " + e.ClientID + " " + e.TradeLimit);
            data.OnOrderSaveData += (s, e) => seen.Add("saved");
            data.OnQuoteDataChanged += (s, e) => seen.Add("quote " + string.Join(",", e.CodeList));

            // The local row with ClientOrderId T-1 exists before the answer, which the test
            // expects to update in place: a single row, with OrderID 71 and status O.
            data.AddDataOrder(NewOrder("T-1"));
            data.EnqueueRT(RT(
                Record<RTUserData>("UserID", "DEMO", "AsSales", "0", "StatusUser", "4"),
                Record<RTClientData>("ClientID", "C001", "ClientName", "Budi, PT", "Nationality", "I"),
                Record<RTStockData>("StockID", "BBCA", "StockName", "Bank BCA", "Lot", "100"),
                new RTTradeLimitData { ClientID = "C001", TradeLimit = "5000000" },
                Record<RTOrderData>("OrderID", "71", "ClientOrderId", "T-1", "OrderStatus", "O")));
            data.EnqueueIqp(Iqp(new QuoteFrameData { Code = "BBCA", [EnumQuoteFieldIdCode.PrevClosePrice] = "9000", [EnumQuoteFieldIdCode.LastTradePrice] = "9100" }));

            data.ProcessCommandRT();
            data.ProcessQueueQuote();

            // Of the subscribed events, the user, client and stock records raise none. The RT
            // events come before the quote because ProcessCommandRT runs first.
            Assert.Equal(new[] { "limit C001 5000000", "saved", "quote BBCA" }, seen);
            Assert.Equal(4, data.RTUser.FindByUserID("DEMO").StatusUser);
            Assert.Equal("Budi, PT", data.Client.FindByClientID("C001").ClientName);
            // The lot size comes from the stock record's Lot of "100".
            Assert.Equal(100, data.getLotSize("BBCA"));
            S21DSet.OrderRow order = data.Order.Single();
            Assert.Equal(71, order.OrderID);
            Assert.Equal("O", order.OrderStatus);
            Assert.Equal(200, order.OrderVolume);
            Assert.Equal(1800000, order.Amount);
            // PriceChange is last minus previous close: 9100 − 9000 = 100.
            Assert.Equal(100, data.Quote.FindByCode("BBCA").PriceChange);
        }

        [Fact]
        public void TypedSelectAndTheTwoColumnKeyFindRows()
        {
            S21DSet data = new S21DSet();
            data.EnqueueRT(RT(
                Record<RTStockPositionData>("ClientID", "C001", "StockID", "BBCA", "NetBalance", "500"),
                Record<RTStockPositionData>("ClientID", "C001", "StockID", "TLKM", "NetBalance", "0")));
            // C002's row comes in a separate batch, and C001's rows from the first batch are still
            // expected to be found after it.
            data.EnqueueRT(RT(Record<RTStockPositionData>("ClientID", "C002", "StockID", "BBCA", "NetBalance", "300")));
            data.ProcessCommandRT();

            // The filtered Select returns typed rows. Of C001's rows, only BBCA has a positive
            // balance; TLKM has 0.
            S21DSet.Client_StockRow[] held = (S21DSet.Client_StockRow[])data.Client_Stock.Select("ClientID='C001' AND NetBalance>0");
            Assert.Equal("BBCA", held.Single().StockID);
            Assert.Equal(300, data.Client_Stock.FindByClientIDStockID("C002", "BBCA").NetBalance);
            // There is no row for this pair, so the two-column lookup returns null rather than
            // throwing.
            Assert.Null(data.Client_Stock.FindByClientIDStockID("C002", "TLKM"));

            // A new portfolio answer replaces the client's holdings.
            data.EnqueueRT(RT(Record<RTStockPositionData>("ClientID", "C001", "StockID", "ASII", "NetBalance", "100")));
            data.ProcessCommandRT();
            // C001's BBCA and TLKM rows are both gone, leaving only ASII.
            Assert.Equal(new[] { "ASII" }, data.Client_Stock.Select("ClientID = 'C001'").Cast<S21DSet.Client_StockRow>().Select(r => r.StockID));
        }

        [Fact]
        public void OrderAnswerMatchesItsLocalRowAndLeavesOthers()
        {
            S21DSet data = new S21DSet();
            int saved = 0;
            data.OnOrderSaveData += (s, e) => saved++;
            data.AddDataOrder(NewOrder("T-1"));
            data.AddDataOrder(NewOrder("T-2"));

            // The ClientOrderId T-2 ties this answer to the second local row, which takes OrderID
            // 80; this is the only answer counted by OnOrderSaveData.
            data.EnqueueRT(RT(Record<RTOrderData>("OrderID", "80", "ClientOrderId", "T-2", "OrderStatus", "O")));
            data.ProcessCommandRT();
            // This answer has no ClientOrderId and is matched by OrderID 80, updating status and
            // DoneLot without another save event.
            data.EnqueueRT(RT(Record<RTOrderData>("OrderID", "80", "OrderStatus", "M", "DoneLot", "2")));
            data.ProcessCommandRT();
            // No local row has ClientOrderId "other", so a third row is added and T-1 keeps
            // OrderID 0 and status o.
            data.EnqueueRT(RT(Record<RTOrderData>("OrderID", "81", "ClientOrderId", "other", "OrderStatus", "O")));
            data.ProcessCommandRT();

            Assert.Equal(1, saved);
            Assert.Equal(
                new[] { "0 T-1 o 0", "80 T-2 M 2", "81 other O 0" },
                data.Order.Select(r => r.OrderID + " " + r.ClientOrderID + " " + r.OrderStatus + " " + r.DoneLot));
        }

        [Fact]
        public void QuoteChangesOnlyTheFieldsItCarries()
        {
            S21DSet data = new S21DSet();
            data.EnqueueIqp(Iqp(new QuoteFrameData
            {
                Code = "BBCA", [EnumQuoteFieldIdCode.Name] = "Bank BCA", [EnumQuoteFieldIdCode.HighPrice] = "9200",
                [EnumQuoteFieldIdCode.LastTradePrice] = "9100", [EnumQuoteFieldIdCode.BestBidPrice] = "9050"
            }));
            data.ProcessQueueQuote();
            // The second quote carries only the last price, so name, high and bid must survive
            // from the first.
            data.EnqueueIqp(Iqp(new QuoteFrameData { Code = "BBCA", [EnumQuoteFieldIdCode.LastTradePrice] = "9150" }));
            data.ProcessQueueQuote();

            S21DSet.QuoteRow quote = data.Quote.FindByCode("BBCA");
            Assert.Equal("Bank BCA", quote.Name);
            Assert.Equal(9200, quote.HighTradedPrice);
            Assert.Equal(9150, quote.LastTradedPrice);
            Assert.Equal(9050, quote.BidPrice);
            // Offer price was never sent and reads as 0.
            Assert.Equal(0, quote.OfferPrice);
        }
    }
}
