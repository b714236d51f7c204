/*
 * Round-trips records through the RT, Iqp and MI framings. It checks that field values with
 * commas, spaces, slashes, colons, '=' and '*' come back intact, and that fields never set read
 * back empty. It checks that a subscription lists each field id once, in first-subscribed order.
 * It also checks that each channel's ReadFrame picks only its own record types out of a mixed
 * buffer.
 */
using System.Linq;
using System.Text;
using TALRANIA.ProtocolFraming;
using TALRANIA.ProtocolFraming.IqpFraming;
using TALRANIA.ProtocolFraming.MIFrame;
using TALRANIA.ProtocolFraming.RemoteTrading;
using Xunit;

namespace TALRANIA.Tests
{
    public class FramingTests
    {
        [Fact]
        public void OrderFrameReadsBackWithEveryField()
        {
            // The values include separators, spaces, '=', '*' and an empty string, which the
            // framing must carry without splitting or losing them.
            RTOrderSaveDataRequest order = new RTOrderSaveDataRequest();
            order.OrderId = "0";
            order.OrderDate = "12/14/26";
            order.BoardId = "RG";
            order.BuySell = "B";
            order.ExpireTime = "2026/12/14 16:15:00";
            order.StockId = "BBCA";
            order.ClientId = "C001";
            order.OrderPrice = "1,234";
            order.OrderLot = "12,500";
            order.Liquidity = "50 %";
            order.NewClientId = "C001*";
            order.ExecInst = "";
            order.EntryBy = "user=1";

            byte[] frame = new RemoteTradingFraming().CreateFrame(order, 0);
            RTOrderSaveDataRequest read = Assert.IsType<RTOrderSaveDataRequest>(new RemoteTradingFraming().ReadFrame(frame).Single());

            // Comparing all Values sorted by key shows that every field set comes back, none added
            // and none changed.
            Assert.Equal(order.Values.OrderBy(x => x.Key), read.Values.OrderBy(x => x.Key));
            Assert.Equal("1,234", read.OrderPrice);
            Assert.Equal("2026/12/14 16:15:00", read.ExpireTime);
            Assert.Equal("user=1", read.EntryBy);
            // HandleInst was never set and reads back as an empty string.
            Assert.Equal("", read.HandleInst);
        }

        [Fact]
        public void SubscriptionListsEachFieldOnceAndCarriesTheFieldNumbers()
        {
            SubscribtionFrameData subscription = new SubscribtionFrameData();
            subscription.Clear();
            subscription.SubscribeStock("BBCA");
            subscription.SubscribeField(EnumQuoteFieldIdCode.BestBidPrice);
            subscription.SubscribeField(EnumQuoteFieldIdCode.MarketCapital);
            // Subscribing MarketCapital a second time must not list it twice.
            subscription.SubscribeField(EnumQuoteFieldIdCode.MarketCapital);
            subscription.SubscribeField(EnumQuoteFieldIdCode.LastTradePrice);

            IqpProtocolFraming framing = new IqpProtocolFraming();
            string frame = framing.CreateFrame(subscription);
            SubscribtionFrameData read = (SubscribtionFrameData)framing.ReadFrame(Encoding.UTF8.GetBytes(frame)).Single();

            Assert.Equal("BBCA", read.StockCodes);
            // The ids come comma-joined in the order first subscribed, with the duplicate dropped.
            Assert.Equal("24," + (int)EnumQuoteFieldIdCode.MarketCapital + ",56", read.FieldIds);
        }

        [Fact]
        public void BufferWithSeveralRecordsReadsEachOfItsChannelsTypes()
        {
            RTMessageData message = new RTMessageData { Message = "Order rejected, limit" };
            RTTradeLimitData limit = new RTTradeLimitData { ClientID = "C001", TradeLimit = "5000000" };
            MICheckConnectData other = new MICheckConnectData { Time = "09:00:00" };
            // The MI record sits between the two RT records, and the message text contains a
            // comma.
            byte[] buffer = Encoding.UTF8.GetBytes(message.ToRecord() + other.ToRecord() + limit.ToRecord());

            var read = new RemoteTradingFraming().ReadFrame(buffer);

            // The RT framing skips the MI record but keeps the two RT records in buffer order; the
            // MI framing finds only its own.
            Assert.Equal(2, read.Count);
            Assert.Equal("Order rejected, limit", Assert.IsType<RTMessageData>(read[0]).Message);
            Assert.Equal("5000000", Assert.IsType<RTTradeLimitData>(read[1]).TradeLimit);
            Assert.IsType<MICheckConnectData>(new MIFraming().ReadFrame(buffer).Single());
        }
    }
}
