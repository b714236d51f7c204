using System.Collections.Generic;
using System.Linq;

namespace TALRANIA.ProtocolFraming.IqpFraming
{
    /// <summary>
    /// The base of every Iqp request and answer.
    /// </summary>
    public class IqpFrameData : FieldRecord
    {
    }

    /// <summary>
    /// Subscribes stocks to quote fields: StockCodes and FieldIds are comma lists, each code and
    /// field once.
    /// </summary>
    public class SubscribtionFrameData : IqpFrameData
    {
        public string StockCodes { get { return Get(); } set { Set(value); } }
        public string FieldIds { get { return Get(); } set { Set(value); } }

        public void Clear()
        {
            StockCodes = "";
            FieldIds = "";
        }

        public void SubscribeStock(string code)
        {
            StockCodes = AddToList(StockCodes, code);
        }

        public void SubscribeField(EnumQuoteFieldIdCode field)
        {
            FieldIds = AddToList(FieldIds, ((int)field).ToString());
        }

        private static string AddToList(string list, string item)
        {
            List<string> items = list.Split(',').Where(x => x != "").ToList();
            if (!items.Contains(item))
                items.Add(item);
            return string.Join(",", items);
        }
    }

    /// <summary>Ends the subscription of one code.</summary>
    public class UnsubscribeFrameData : IqpFrameData
    {
        public string StockCode { get { return Get(); } set { Set(value); } }
    }

    public class RequestBestQuoteOrderBookFrameData : IqpFrameData
    {
        public string StockCode { get { return Get(); } set { Set(value); } }
    }

    /// <summary>Subscribe "1" starts the live-trade feed of all stocks, "0" ends it.</summary>
    public class LiveTradeSubscribeFrameData : IqpFrameData
    {
        public string Subscribe { get { return Get(); } set { Set(value); } }
    }

    /// <summary>
    /// The quote fields of one code, each under its field id number.
    /// </summary>
    public class QuoteFrameData : IqpFrameData
    {
        public string Code { get { return Get(); } set { Set(value); } }

        public string this[EnumQuoteFieldIdCode field]
        {
            get { return Get(((int)field).ToString()); }
            set { Set(value, ((int)field).ToString()); }
        }
    }

    /// <summary>
    /// The order book of one code: Bids and Offers list the levels, best first, as
    /// "price,lot,number" separated by ';'.
    /// </summary>
    public class BestQuoteFrameData : IqpFrameData
    {
        public string Code { get { return Get(); } set { Set(value); } }
        public string Bids { get { return Get(); } set { Set(value); } }
        public string Offers { get { return Get(); } set { Set(value); } }
    }

    /// <summary>A ranking of codes, as a comma list.</summary>
    public class Top20FrameData : IqpFrameData
    {
        public string Codes { get { return Get(); } set { Set(value); } }
    }

    public class LiveTradeData : IqpFrameData
    {
        public string Time { get { return Get(); } set { Set(value); } }
        public string Price { get { return Get(); } set { Set(value); } }
        public string Volume { get { return Get(); } set { Set(value); } }
        public string Buyer { get { return Get(); } set { Set(value); } }
        public string BuyerType { get { return Get(); } set { Set(value); } }
        public string Seller { get { return Get(); } set { Set(value); } }
        public string SellerType { get { return Get(); } set { Set(value); } }
        public string Change { get { return Get(); } set { Set(value); } }
    }

    /// <summary>One trade of the live-trade feed.</summary>
    public class LiveTradeFrameData : LiveTradeData
    {
        public string Code { get { return Get(); } set { Set(value); } }

        public LiveTradeData TradeData
        {
            get { return this; }
        }
    }
}
