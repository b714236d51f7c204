// Stand-in for the broker's web services: the HTTP answers the terminal reads, computed from broker.xml
// and from the orders and trades of the stand-in's matching. Charts, maps and reports are not rebuilt:
// their pages only name themselves and their query.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TALRANIA.ProtocolFraming.MIFrame;
using TALRANIA.ProtocolFraming.RemoteTrading;

namespace TALRANIA.BrokerServer
{
    /// <summary>
    /// One HttpListener serves every host of the web services under one root. A trade is in the
    /// market PREOP when it was made before 09:00, WARI when its stock is a warrant (-W), and ORDI
    /// otherwise; the data holds no mutual funds and no acceleration-board stocks.
    /// </summary>
    internal partial class Broker
    {
        private static readonly string[] Pages = { "/HTML_EMBED/All/charting.html", "/HeatMap", "/CompanyProfile", "/IncomeStatement", "/Screener", "/Default.aspx" };

        private List<Dictionary<string, string>> _corporateActions;
        private List<Dictionary<string, string>> _personalData;

        private class WebTrade
        {
            public int Id;
            public string Stock;
            public string Board;
            public string Time;
            public double Price;
            public double Volume;
            public string Buyer;
            public string BuyerType;
            public string Seller;
            public string SellerType;
            public string BuyerOrder;
            public string SellerOrder;

            /// <summary>
            /// True for the trade's stock code, with or without its board: "XY-R" or "XY-RTN".
            /// </summary>
            public bool Of(string code)
            {
                return Stock == code || Stock + Board == code;
            }
        }

        #region Listener
        public void ServeWeb(int port)
        {
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            new Thread(() =>
            {
                while (true)
                {
                    HttpListenerContext context = listener.GetContext();
                    ThreadPool.QueueUserWorkItem(state => ServeWeb(context));
                }
            }) { IsBackground = true }.Start();
        }

        private void ServeWeb(HttpListenerContext context)
        {
            string body;
            using (StreamReader reader = new StreamReader(context.Request.InputStream))
                body = reader.ReadToEnd();

            string path = context.Request.Url.AbsolutePath;
            string contentType = "application/json";
            object answer;
            lock (_lock)
            {
                try
                {
                    answer = WebAnswer(path, context.Request.QueryString, body.Trim().StartsWith("{") ? JObject.Parse(body) : new JObject());
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Web request " + path + " failed: " + ex.Message);
                    answer = null;
                }
            }
            if (answer == null && Pages.Any(p => p.Equals(path, StringComparison.OrdinalIgnoreCase)))
            {
                contentType = "text/html";
                answer = "<html><body><h1>" + WebUtility.HtmlEncode(path) + "</h1><p>" + WebUtility.HtmlEncode(context.Request.Url.Query) + "</p></body></html>";
            }

            byte[] output = Encoding.UTF8.GetBytes(answer == null ? "" : answer as string ?? JsonConvert.SerializeObject(answer));
            context.Response.StatusCode = answer == null ? 404 : 200;
            context.Response.ContentType = contentType;
            context.Response.ContentLength64 = output.Length;
            if (context.Request.HttpMethod != "HEAD")
                context.Response.OutputStream.Write(output, 0, output.Length);
            context.Response.Close();
        }

        private object WebAnswer(string path, System.Collections.Specialized.NameValueCollection query, JObject request)
        {
            string[] parts = path.Trim('/').ToLowerInvariant().Split('/');
            switch (path.ToLowerInvariant())
            {
                case "/intraday/tradelist":
                    return TradeList(request);
                case "/intraday/tradesummarybystock":
                    return TradeSummary(request, true);
                case "/intraday/tradesummarybybroker":
                    return TradeSummary(request, false);
                case "/webconsole/intraday/indexquote2":
                    return IndexQuote(query["index"] ?? "");
                case "/webconsole/intraday/ordertracking2":
                    return OrderTracking(query["marketOrderID"], query["stock"], query["side"], query["price"]);
                case "/service/reportservice.svc/getclientdata":
                    return PersonalData(query["ClientID"]);
                case "/service/reportservice.svc/generatetc":
                    return TradeConfirmation(query["ClientID"] ?? "", query["Date"] ?? "");
            }
            if (parts.Length == 2 && parts[0] == "data")
                return _corporateActions.Where(c => Field(c, "Kind").Equals(parts[1], StringComparison.OrdinalIgnoreCase))
                    .Select(c => c.Where(f => f.Key != "Kind").ToDictionary(f => f.Key, f => f.Value)).ToArray();
            return null;
        }
        #endregion

        #region Trades
        /// <summary>
        /// D for a domestic client (nationality I), F for a foreign one.
        /// </summary>
        private string InvestorType(string clientID)
        {
            return Field(Client(clientID), "Nationality") == "I" ? "D" : "F";
        }

        /// <summary>
        /// Every trade with both of its sides: the broker's own code and its client's investor
        /// type (D domestic, F foreign) on one, the counterpart broker, domestic, on the other.
        /// </summary>
        private List<WebTrade> WebTrades()
        {
            List<WebTrade> trades = new List<WebTrade>();
            foreach (MIRTTradeData trade in _trades)
            {
                bool buy = trade.Values["BuySell"] == "B";
                string own = InvestorType(trade.Values["ClientID"]);
                string counterpart = trade.Values["CounterPartBrokerID"];
                trades.Add(new WebTrade
                {
                    Id = trades.Count + 1, Stock = trade.Values["StockID"], Board = trade.Values["BoardID"], Time = trade.Values["TradeTime"],
                    Price = Number(trade.Values["TradePrice"]), Volume = Number(trade.Values["TradeVolume"]),
                    Buyer = buy ? OwnBrokerID : counterpart, BuyerType = buy ? own : "D", Seller = buy ? counterpart : OwnBrokerID, SellerType = buy ? "D" : own,
                    BuyerOrder = buy ? trade.Values["OrderID"] : "0", SellerOrder = buy ? "0" : trade.Values["OrderID"]
                });
            }
            return trades;
        }

        /// <summary>
        /// The stock's trades after seq, newest first, count at most; a code may carry its board.
        /// </summary>
        private object TradeList(JObject request)
        {
            string stock = (string)request["stock"] ?? "";
            int seq = (int)Number((string)request["seq"]);
            int count = (int)Number((string)request["count"]);
            return WebTrades().Where(t => t.Of(stock) && t.Id > seq).Reverse().Take(count)
                .Select(t => new { Trade = t, Hour = DateTime.Today.Add(TimeSpan.Parse(t.Time)) })
                .Select(t => new
                {
                    SeqNumber = t.Trade.Id, TradeHour = t.Hour, TradeMinute = t.Hour.Minute, TradeSecond = t.Hour.Second, TradeId = t.Trade.Id,
                    t.Trade.Price, t.Trade.Volume, t.Trade.Buyer, t.Trade.Seller, t.Trade.BuyerType, t.Trade.SellerType,
                    buyerOrderNumber = t.Trade.BuyerOrder, SellerOrderNumber = t.Trade.SellerOrder, version = 0
                }).ToArray();
        }

        /// <summary>
        /// By stock: one broker's buys and sells of each stock. By broker: each broker's buys and
        /// sells of one stock. Type FD counts both investor types, D domestic and F foreign only.
        /// </summary>
        private object TradeSummary(JObject request, bool byStock)
        {
            string type = (string)request["type"] ?? "FD";
            string filter = (string)request[byStock ? "brokerId" : "stockId"] ?? "";
            string today = DateTime.Today.ToString("yyyy-MM-dd");
            Dictionary<string, double[]> rows = new Dictionary<string, double[]>();
            if (string.Compare((string)request["dateFrom"] ?? today, today) <= 0 && string.Compare((string)request["dateTo"] ?? today, today) >= 0)
            {
                foreach (WebTrade t in WebTrades())
                {
                    for (int side = 0; side < 2; side++)
                    {
                        string broker = side == 0 ? t.Buyer : t.Seller;
                        if (!type.Contains(side == 0 ? t.BuyerType : t.SellerType) || (byStock ? broker != filter : !t.Of(filter)))
                            continue;
                        string key = byStock ? t.Stock : broker;
                        if (!rows.ContainsKey(key))
                            rows[key] = new double[6];
                        rows[key][side * 3] += 1;
                        rows[key][side * 3 + 1] += t.Volume;
                        rows[key][side * 3 + 2] += t.Volume * t.Price;
                    }
                }
            }
            Func<double, double, double> average = (value, volume) => volume != 0 ? value / volume : 0;
            return rows.Select(r => new
            {
                Stamp = today, BuyFrequency = (int)r.Value[0], BuyVolume = r.Value[1], BuyValue = r.Value[2], BuyAverage = average(r.Value[2], r.Value[1]),
                SellFrequency = (int)r.Value[3], SellVolume = r.Value[4], SellValue = r.Value[5], SellAverage = average(r.Value[5], r.Value[4]),
                NetVolume = r.Value[1] - r.Value[4], NetValue = r.Value[2] - r.Value[5], NetAverage = average(r.Value[2] - r.Value[5], r.Value[1] - r.Value[4]),
                Type = type, BrokerCode = byStock ? filter : r.Key, SecurityCode = byStock ? r.Key : filter
            }).ToArray();
        }

        /// <summary>
        /// Value, volume and frequency of the trades of one market and board, "ORDI_TN" say; no
        /// board suffix is RG.
        /// </summary>
        private object IndexQuote(string index)
        {
            string[] marketBoard = index.ToUpperInvariant().Split('_');
            string board = marketBoard.Length > 1 ? marketBoard[1] : "RG";
            List<WebTrade> trades = WebTrades().Where(t => t.Board == board && Market(t) == marketBoard[0]).ToList();
            return new
            {
                success = true,
                data = new { Value = trades.Sum(t => t.Volume * t.Price), Volume = trades.Sum(t => t.Volume), Frequency = trades.Count },
                message = ""
            };
        }

        private static string Market(WebTrade trade)
        {
            if (string.Compare(trade.Time, "09:00:00", StringComparison.Ordinal) < 0)
                return "PREOP";
            return trade.Stock.Contains("-W") ? "WARI" : "ORDI";
        }
        #endregion

        #region Orders and reports
        private Dictionary<string, string> PersonalData(string clientID)
        {
            return _personalData.FirstOrDefault(p => Field(p, "CLIENTID") == clientID) ?? new Dictionary<string, string>();
        }

        /// <summary>
        /// The orders at one stock, side and price, in the order they came in: those of the given
        /// market order, or those asked for by stock, side and price. Withdrawn orders are left out.
        /// </summary>
        private object OrderTracking(string marketOrderID, string stock, string side, string price)
        {
            if (!string.IsNullOrEmpty(marketOrderID))
            {
                RTOrderData order = _orders.FirstOrDefault(o => o.Values["MarketOrderID"] == marketOrderID);
                stock = order != null ? order.Values["StockID"] : "";
                side = order != null ? order.Values["BuySell"] : "";
                price = order != null ? order.Values["OrderPrice"] : "0";
            }
            double orderPrice = Number(price);
            List<RTOrderData> queue = _orders.Where(o => o.Values["StockID"] == stock && o.Values["BuySell"] == side
                && Number(o.Values["OrderPrice"]) == orderPrice && o.Values["OrderStatus"] != "W").ToList();
            double outstanding = queue.Sum(o => Number(o.Values["OutstandingVolume"]));
            return new
            {
                stockID = stock, side, price = orderPrice,
                data = queue.Select((o, i) => new
                {
                    orderID = o.Values["MarketOrderID"], volume = Number(o.Values["OrderVolume"]), outstanding = Number(o.Values["OutstandingVolume"]),
                    index = i + 1, orderTime = o.Values["EntryTime"],
                    investorType = InvestorType(o.Values["ClientID"]), linkedOrderNumber = ""
                }).ToArray(),
                cumVol = outstanding, cumVal = outstanding * orderPrice, cumOrds = queue.Count
            };
        }

        /// <summary>
        /// The client's trades of the day asked for (month, day and year), its brokerage at the
        /// client's buy and sell commission percents, and what it pays (positive) or receives.
        /// </summary>
        private object TradeConfirmation(string clientID, string date)
        {
            string[] mdy = Regex.Split(date, "\\D+");
            bool today = mdy.Length == 3 && new DateTime((int)Number(mdy[2]), (int)Number(mdy[0]), (int)Number(mdy[1])) == DateTime.Today;
            Dictionary<string, string> client = Client(clientID);
            Dictionary<string, string> person = PersonalData(clientID);
            List<MIRTTradeData> trades = today ? _trades.Where(t => t.Values["ClientID"] == clientID).ToList() : new List<MIRTTradeData>();
            Func<string, object[]> detail = buySell => trades.Where(t => t.Values["BuySell"] == buySell).Select(t => new
            {
                BUY = buySell == "B" ? Number(t.Values["Amount"]) : 0, BUYSELL = buySell, LOT = Number(t.Values["TradeLot"]), PRICE = Number(t.Values["TradePrice"]),
                SELL = buySell == "S" ? Number(t.Values["Amount"]) : 0, SHARE = Number(t.Values["TradeVolume"]), STOCK = t.Values["StockID"]
            }).ToArray();
            double grossBuy = trades.Where(t => t.Values["BuySell"] == "B").Sum(t => Number(t.Values["Amount"]));
            double grossSell = trades.Where(t => t.Values["BuySell"] == "S").Sum(t => Number(t.Values["Amount"]));
            double feeBuy = grossBuy * Number(Field(client, "BuyCommissionPercent")) / 100;
            double feeSell = grossSell * Number(Field(client, "SellCommissionPercent")) / 100;
            return new[]
            {
                new
                {
                    REF = "TC-" + clientID + "-" + DateTime.Today.ToString("yyyyMMdd"), CLIENTID = clientID, CLIENTNAME = Field(client, "ClientName"),
                    DATE = date, CURRENCY = "IDR", COMMISSION = Number(Field(client, "BuyCommissionPercent")), OFFICE = Field(client, "OfficeID"),
                    SALES = Field(client, "SalesPersonID"), SID_CBEST = Field(person, "SID"), ADDRESS = Field(person, "ADDRESS"), PHONE = "", FAX = "",
                    EMAIL = Field(person, "EMAIL"), BROKERAGEFEE_VALUE = Number(Field(client, "BuyCommissionPercent")) / 100,
                    VATBROKER_VALUE = 0, JSXLEVY_VALUE = 0, KPEI_VALUE = "0",
                    GROSS_BUY = grossBuy, BROKERAGEFEE_BUY = feeBuy, VATBROKER_BUY = 0, JSXLEVY_BUY = 0, KPEI_BUY = 0, TOTALCHG_BUY = feeBuy, TOTALAMOUNT_BUY = grossBuy + feeBuy,
                    GROSS_SELL = grossSell, BROKERAGEFEE_SELL = feeSell, VATBROKER_SELL = 0, JSXLEVY_SELL = 0, KPEI_SELL = 0, TOTALCHG_SELL = feeSell, SALESTAX = 0,
                    TOTALAMOUNT_SELL = grossSell - feeSell, TOTALPAYRECEIVE_VALUE = grossBuy + feeBuy - (grossSell - feeSell),
                    DETAIL_BUY = detail("B"), DETAIL_SELL = detail("S")
                }
            };
        }
        #endregion
    }
}
