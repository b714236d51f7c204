/*
 * Sends requests to the intraday web service and defines the JSON shapes of its replies.
 * HttpWebRequestState<T> runs a single HTTP request on a BackgroundWorker and reads the whole body
 * as text. When the worker completes, the body is either deserialized to T or passed on as a
 * string, and the result goes to the caller's callback. GetIndexList and GetMarketDepth use this
 * asynchronous path against the Server base. WebConsole_GetOrderTrack and GetPersonData instead
 * block the calling thread, parse the reply themselves and return the object. The remaining
 * classes hold data, and some of them compute totals from their own fields.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;

namespace TALRANIA.Net.Wpf
{
    internal class Intraday
    {
        /// <summary>
        /// Both bases are read from application settings once, when the type is initialized. Server
        /// adds the /Intraday/ prefix used by the asynchronous list calls, while Url is the bare
        /// base shared with CorporateAction and the blocking lookups.
        /// </summary>
        public static string Server = Properties.Settings.Default.WebServer + "/Intraday/";
        public static string Url = Properties.Settings.Default.WebServer;

        /// <summary>
        /// One instance serves one request at a time: startRequest stores the callback in cbResult,
        /// the Start methods set isJsonResult, and the completion handler reads both, so a second
        /// start before the first completes would replace them.
        /// </summary>
        public class HttpWebRequestState<T>
        {
            public delegate void CallbackResult(T result);
            CallbackResult cbResult;
            /// <summary>
            /// Only the setup of the BackgroundWorker runs inside this try; the HTTP work runs
            /// later in DoWork on a pool thread, and its exceptions reach the completion handler
            /// through the event args, not this catch.
            /// </summary>
            private void startRequest(string url, CallbackResult cb, string methode, string payload = "", string contentType = "text/plain")
            {
                try
                {
                    cbResult = cb;
                    var worker = new System.ComponentModel.BackgroundWorker();
                    // The completion handler is attached before RunWorkerAsync is called;
                    // BackgroundWorker raises it through the synchronization context present at
                    // start, so it runs on the UI thread when the request is started from there.
                    worker.RunWorkerCompleted += Worker_RunWorkerCompleted;
                    worker.DoWork += (sender, e) =>
                    {
                        // Request is assigned on the worker thread, so the public field holds this
                        // request only after DoWork reaches this point.
                        Request = (System.Net.HttpWebRequest)WebRequest.Create(url);
                        Request.ContentType = contentType;
                        Request.Method = methode;

                        // Only POST writes a body; for GET the payload is ignored, so the "{}"
                        // passed by GetIndexList is never sent.
                        if (methode == "POST")
                        {

                            // Disposing the writer flushes the payload and closes the request
                            // stream before GetResponse is called.
                            using (var streamWriter = new StreamWriter(Request.GetRequestStream()))
                            {
                                streamWriter.Write(payload);
                            }
                        }

                        // A non-success HTTP status makes GetResponse throw a WebException, which
                        // ends DoWork and is carried to the completion handler.
                        var httpResponse = Request.GetResponse();
                        using (var result = new StreamReader(httpResponse.GetResponseStream()))
                        {
                            var res = result.ReadToEnd();
                            e.Result = res;
                        }
                        httpResponse.Close();
                    };
                    worker.RunWorkerAsync(5000);
                }
                catch (Exception e)
                {
                    Console.WriteLine("[IntrD] startRequest Exception " + e.Message);
                    Console.WriteLine(e.StackTrace);
                }
            }
            public HttpWebRequest Request;
            bool isJsonResult;

 
            /// <summary>
            /// Plain mode passes the body through unchanged and works only with T as string; for
            /// any other T the completion handler returns before calling cb.
            /// </summary>
            public void StartRequestPlain(string url, CallbackResult cb, string methode, string payload = "", string contentType = "text/plain")
            {
                this.isJsonResult = false;
                startRequest(url, cb, methode, payload, contentType);
            }
            /// <summary>
            /// JSON mode deserializes the body into T with Newtonsoft.Json.
            /// </summary>
            public void StartRequestJson(string url, CallbackResult cb, string methode, string payload = "{}", string contentType = "application/json")
            {
                this.isJsonResult = true;
                startRequest(url, cb, methode, payload, contentType);
            }

            /// <summary>
            /// Decoding and the callback are guarded separately, so an exception thrown inside cb
            /// is written to the console and does not propagate out of the event handler.
            /// </summary>
            private void Worker_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
            {
                // If DoWork threw, reading e.Result throws. On any network or parse failure the
                // callback is then called with default(T), null for the reply types.
                T result = default(T);
                try
                {
                    if (isJsonResult)
                        result = JsonConvert.DeserializeObject<T>((string)e.Result);
                    else
                    {
                        // In plain mode with a non-string T, the callback is skipped entirely,
                        // unlike the failure paths, which still call it.
                        if (typeof(T) != typeof(string))
                            return;
                        result = (T)Convert.ChangeType(e.Result, typeof(T));
                    }
                }
                catch (Exception ee)
                {
                    Console.WriteLine("[IntrD] RunWorker Completion Exception " + ee.Message);
                    Console.WriteLine(ee.StackTrace);
                }

                try
                {
                    cbResult(result);
                }
                catch (Exception ee)
                {
                    Console.WriteLine("[IntrD] RunWorker Completion Exception " + ee.Message);
                    Console.WriteLine(ee.StackTrace);
                }
            }
        }

        public static void GetIndexList(HttpWebRequestState<IndexList[]>.CallbackResult cb)
        {
            var worker = new HttpWebRequestState<IndexList[]>();
            // Returns at once; cb later receives the parsed IndexList array from the completion
            // handler.
            worker.StartRequestJson($"{Server}IndexList", cb, "GET", "{}");
        }
        public static void GetMarketDepth(string StockID, HttpWebRequestState<MarketDepth[]>.CallbackResult cb)
        {
            // The JSON body is built by hand after trimming and upper-casing the ID, so " abc "
            // becomes {"stockId":"ABC"}; a null StockID throws here on the caller's thread before
            // any request starts.
            string payload = $"{{\"stockId\":\"{StockID.Trim().ToUpper()}\"" + "}";

            var worker = new HttpWebRequestState<MarketDepth[]>();
            worker.StartRequestJson($"{Server}MarketDepthList", cb, "POST", payload);
        }

        public class IndexList
        {
            public string IndexCode { get; set; }
        }

        public class MarketDepth
        {
            public string Code { get; set; }
            public List<double> BidPrice { get; set; }
            public List<double> BidVol { get; set; }
            public List<double> BidFreq { get; set; }
            public List<double> OfferPrice { get; set; }
            public List<double> OfferVol { get; set; }
            public List<double> OfferFreq { get; set; }
        }

        public class TradeSummary
        {
            public string Stamp { get; set; }
            /// <summary>
            /// The Tot* values are derived from the buy and sell fields, and their empty setters
            /// let a deserializer assign them without effect. For example, BuyValue 500 and
            /// SellValue 300 give TotValue 800, and volumes of 10 and 6 give TotAvg 800 / 16 = 50.
            /// </summary>
            public int TotFrequency { get { return BuyFrequency + SellFrequency; } set { } }
            public double TotVolume { get { return BuyVolume + SellVolume; } set { } }
            public double TotValue { get { return BuyValue + SellValue; } set { } }
            /// <summary>
            /// When both volumes are zero this is 0 / 0, which gives NaN for a double.
            /// </summary>
            public double TotAvg { get { return TotValue / TotVolume; } set { } }
            public int BuyFrequency { get; set; }
            public double BuyVolume { get; set; }
            public double BuyValue { get; set; }
            public double BuyAverage { get; set; }
            public int SellFrequency { get; set; }
            public double SellVolume { get; set; }
            public double SellValue { get; set; }
            public double SellAverage { get; set; }
            public double NetVolume { get; set; }
            public double NetValue { get; set; }
            public double NetAverage { get; set; }
            public string Type { get; set; }
            public string BuyBoard { get; set; }
            public string SellBoard { get; set; }
            public string BrokerCode { get; set; }
            public string SecurityCode { get; set; }
        }

        public class TotalTradeAtPrice
        {
            public double Price { get; set; }
            public double Volume { get; set; }
            public double Frequency { get; set; }
            /// <summary>
            /// SFreq and Value have no setter and are computed on each read: Frequency 12 with
            /// BFreq 5 gives SFreq 7, and Price 100 at Volume 50 gives Value 5000.
            /// </summary>
            public double SFreq { get { return Frequency - BFreq; } }
            public double Value { get { return Price * Volume; } }
            public double BuyVolume { get; set; }
            public double SellVolume { get; set; }
            public double BFreq { get; set; }
            public double version { get; set; }
        }

        public class StockSummaryRemarks
        {
            public string Code { get; set; }
            public string Name { get; set; }
            public string Remarks2 { get; set; }
        }

        public class MarketSummary
        {
            public string BoardCode { get; set; }
            public string BoardName { get; set; }
            public double Frequency { get; set; }
            public double Volume { get; set; }
            public double Value { get; set; }
        }

        public class MarketTrade
        {
            public int SeqNumber { get; set; }
            public DateTime TradeHour { get; set; }
            public int TradeMinute { get; set; }
            public int TradeSecond { get; set; }
            public long TradeId { get; set; }
            public double Price { get; set; }
            public double Volume { get; set; }
            public string Buyer { get; set; }
            public string Seller { get; set; }
            public char BuyerType { get; set; }
            public char SellerType { get; set; }
            public long buyerOrderNumber { get; set; }
            public long SellerOrderNumber { get; set; }
            public double version { get; set; }
            /// <summary>
            /// Formats only TradeHour on a 24-hour clock, for example 14:05:09; TradeMinute and
            /// TradeSecond are not used here.
            /// </summary>
            public string Time
            {
                get
                {
                    return TradeHour.ToString("HH:mm:ss");
                }
            }
        }

        public class TradeData
        {
            public string StockId { get; set; }
            public string BoardId { get; set; }
            public string TradeTime { get; set; }
            public long TradeNumber { get; set; }
            public double Price { get; set; }
            public double Volume { get; set; }
            public string Buyer { get; set; }
            public string Seller { get; set; }
            public string BuyerType { get; set; }
            public string SellerType { get; set; }
            public long BuyerOrderNumber { get; set; }
            public long SellerOrderNumber { get; set; }
            public int version { get; set; }
        }

        public class MarketOrder
        {
            public int SeqNumber { get; set; }
            public long MarketOrderID { get; set; }
            public double Volume { get; set; }
            public double Balance { get; set; }
            public string InvestorType { get; set; }
            public string OrderTime { get; set; }
            public string Status { get; set; }
            public string StockCode { get; set; }
            public string Boardcode { get; set; }
            public string Brokercode { get; set; }
            public string OrderCommand { get; set; }
            public double Price { get; set; }
            public double version { get; set; }
        }

        public class StockMarketSummary
        {
            public DateTime Stamp { get; set; }
            public double FrequencyRG { get; set; }
            public double VolumeRG { get; set; }
            public double ValueRG { get; set; }
            public double FrequencyNG { get; set; }
            public double VolumeNG { get; set; }
            public double ValueNG { get; set; }
            public double FrequencyTN { get; set; }
            public double VolumeTN { get; set; }
            public double ValueTN { get; set; }
        }

        public class TotalForeignBuySellByStock
        {
            public string StockCode { get; set; }
            public double LastPrice { get; set; }
            public double Freq { get; set; }
            public double ChangePrice { get; set; }
            public double Vol { get; set; }
            public double Val { get; set; }
            public double BuyVal { get; set; }
            public double SellVal { get; set; }
            public double NetVal { get; set; }
        }

        public class TotalStockPriceChangeData
        {
            public int NumberOfPositiveChange { get; set; }
            public int NumberOfZeroChange { get; set; }
            public int NumberOfNegativeChange { get; set; }
        }

        public class BrokerList
        {
            public string Code { get; set; }
            public string Name { get; set; }
            public string Status { get; set; }
        }

        public class Ohlc
        {
            public DateTime Stamp { get; set; }
            public string StockCode { get; set; }
            public double Open { get; set; }
            public double High { get; set; }
            public double Low { get; set; }
            public double Close { get; set; }
            public double Volume { get; set; }
            public double Value { get; set; }
            public double Frequency { get; set; }
        }

        public class OrderTrack_Nandes
        {
            public double Price { get; set; }
            public double Volume { get; set; }
            public int Count { get; set; }
        }
        /// <summary>
        /// Property names follow the lower camel case of the reply; data holds one ListOrder per
        /// entry, and the cum* totals are taken from the server as sent rather than computed here.
        /// </summary>
        public class OrderTrack
        {
            public string stockID { get; set; }
            public string side { get; set; }
            public double price { get; set; }
            public List<ListOrder> data { get; set; }
            public double cumVol { get; set; }
            public double cumVal { get; set; }
            public double cumOrds { get; set; }
        }
        public class ListOrder
        {
            public string orderID { get; set; }
            public double volume { get; set; }
            public double outstanding { get; set; }
            public double index { get; set; }
            public string orderTime { get; set; }
            public string investorType { get; set; }
            public string linkedOrderNumber { get; set; }
        }


        /// <summary>
        /// Blocks the caller until the server replies. With a market order ID, the query uses that
        /// ID; when the ID is null or empty, it queries by stock, side and price with n=0&amp;p=0.
        /// An empty body or the exact text "{  }\r\n" returns a new, empty OrderTrack, and any
        /// exception, including network and parse errors, returns null.
        /// </summary>
        public static OrderTrack WebConsole_GetOrderTrack(string MarketOrderID, string Stock, string Side, string Price)
        {
            string url = $"{Url}/WebConsole/Intraday/OrderTracking2?marketOrderID={MarketOrderID}";
            if (string.IsNullOrEmpty(MarketOrderID))
                url = $"{Url}/WebConsole/Intraday/OrderTracking2?stock={Stock}&side={Side}&price={Price}&n=0&p=0";

            OrderTrack res = new OrderTrack();
            try
            {
                System.Net.HttpWebRequest request = (System.Net.HttpWebRequest)WebRequest.Create(url);
                request.Method = "GET";
                using (System.Net.WebResponse response = request.GetResponse())
                {
                    using (System.IO.Stream strm = response.GetResponseStream())
                    {
                        System.IO.StreamReader SReader = new System.IO.StreamReader(strm);
                        string prices = SReader.ReadToEnd();
                        // The comparison is exact, so an empty object with different spacing or
                        // without the trailing CRLF goes to the parser instead.
                        if (!string.IsNullOrEmpty(prices) && prices != "{  }\r\n")
                        {
                            prices = prices.Replace("\r\n", "");
                            res = JsonConvert.DeserializeObject<OrderTrack>(prices);
                        }
                        SReader.Close();
                        strm.Close();
                        response.Close();
                        return res;
                    }
                }
            }
            catch
            {
            }
            // Reached only through the empty catch, so a null result means the request or parse
            // failed, which callers can tell apart from an empty OrderTrack.
            return null;
        }

        public class PersonData
        {
            public string ADDRESS { get; set; }
            public string BANK { get; set; }
            public string BIRTHDATE { get; set; }
            public string BIRTHPLACE { get; set; }
            public string CBEST { get; set; }
            public string CLIENTID { get; set; }
            public string CLIENT_CATEGORY { get; set; }
            public string EMAIL { get; set; }
            public string IDCARD { get; set; }
            public string IDCARD_EXPIRE { get; set; }
            public string KVESTOR { get; set; }
            public string NATIONALITY { get; set; }
            public string NPWP { get; set; }
            public string OCCUPATION { get; set; }
            public string OFFICE { get; set; }
            public string SID { get; set; }
            public string TRADINGID { get; set; }
        }

        /// <summary>
        /// Follows the same blocking request-and-parse steps as WebConsole_GetOrderTrack, against
        /// the report service: an empty body or "{  }\r\n" gives an empty PersonData, and an
        /// exception gives null. ClientID is appended to the query string as passed.
        /// </summary>
        public static PersonData GetPersonData(string ClientID)
        {
            string url = $"{Url}/service/ReportService.svc/GetClientData?ClientID={ClientID}";
            PersonData res = new PersonData();
            try
            {
                System.Net.HttpWebRequest request = (System.Net.HttpWebRequest)WebRequest.Create(url);
                request.Method = "GET";
                using (System.Net.WebResponse response = request.GetResponse())
                {
                    using (System.IO.Stream strm = response.GetResponseStream())
                    {
                        System.IO.StreamReader SReader = new System.IO.StreamReader(strm);
                        string p = SReader.ReadToEnd();
                        if (!string.IsNullOrEmpty(p) && p != "{  }\r\n")
                        {
                            p = p.Replace("\r\n", "");
                            res = JsonConvert.DeserializeObject<PersonData>(p);
                        }
                        SReader.Close();
                        strm.Close();
                        response.Close();
                        return res;
                    }
                }
            }
            catch
            {
            }
            return null;

        }

        /// <summary>
        /// Groups the reply into company details under data and separate contact lists under cs, IT
        /// and Riset.
        /// </summary>
        public class Contact
        {
            public List<CompanyDetail> data { get; set; }
            public List<ContactDetail> cs { get; set; }
            public List<ContactDetail> IT { get; set; }
            public List<ContactDetail> Riset { get; set; }
        }
        public class CompanyDetail
        {
            public string name { get; set; }
            public string email { get; set; }
            public string hotline { get; set; }
        }

        public class ContactDetail
        {
            public string name { get; set; }
            public string email { get; set; }
            public string notlp { get; set; }
        }

        public class BannerItem
        {
            public string link { get; set; }
            public string image { get; set; }
        }
        /// <summary>
        /// Banner reply: a path string plus a list of link and image pairs.
        /// </summary>
        public class BannerJson
        {
            public string path { get; set; }
            public List<BannerItem> data { get; set; }
        }
    }
}
