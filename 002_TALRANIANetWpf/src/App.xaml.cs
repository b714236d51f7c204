/*
 * Static hub for a WPF trading client. It builds one shared secure socket and three protocol
 * handlers that all write into one shared dataset, then drives everything from a 100 ms dispatcher
 * timer. Startup sets a '.' decimal culture, creates those objects, starts connecting to the first
 * configured server and shows the login window. Each tick then acts on eProgramState: it waits for
 * a connection, failing over between two servers every five seconds, drains the dataset's queues
 * and finally tears down and shuts the application. Static helpers build subscription, order,
 * amend, withdraw and smart-order messages and send them over the socket, while the rule,
 * price-step and ratio helpers read the dataset's tables. On every reconnect the client re-sends
 * its subscriptions and the stored logon, so LoginData must hold a user, password and terminal
 * before a logon can be repeated.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using TALRANIA.SecureMultiSocket;
using TALRANIA.Net.Common;

using TALRANIA.Net.Communication;
using TALRANIA.Net.Data;
using System.IO;
using TALRANIA.ProtocolFraming.RemoteTrading;
using TALRANIA.ProtocolFraming.IqpFraming;
using System.Globalization;
using TALRANIA.ProtocolFraming.MIFrame;
using System.Data;
using System.Windows.Controls;
using System.ComponentModel;
using System.Windows.Threading;
using TALRANIA.ProtocolFraming;
using System.Diagnostics;
using System.Threading;
using System.Runtime.InteropServices;
using System.Net;

namespace TALRANIA.Net.Wpf
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        #region DataCommunications
        /// <summary>
        /// communications objects...
        /// </summary>
        public static SecureClientSocket AllComm;
        /// <summary>
        /// RTradeComm, MInfoComm and IqpInfoComm are each initialized on AllComm in
        /// loadStaticObjects and given DSetTALRANIA as their DataQueue, so all three handlers feed
        /// the one dataset that the Process* methods later drain.
        /// </summary>
        public static RTCommunication RTradeComm;
        public static IqpCommunication IqpInfoComm;
        public static MICommunication MInfoComm;
        /// <summary>
        /// Shared dataset whose LoginData is read by Relogin, every order builder and the
        /// smart-order sender; it stays null until InitializeStaticAssets has run.
        /// </summary>
        public static S21DSet DSetTALRANIA;
        /// <summary>
        /// Passed unchanged as the status argument of RequestAllOrder.
        /// </summary>
        public static int StatusUser = 12287;
        #endregion DataCommunications

        public static bool forceShutDown = false;
        public static int paramPINIdleLogout = 5;
        /// <summary>
        /// Starts at 1 until GenerateClientOrderID replaces it. SendOrder, SendOrderTN,
        /// SendOrderAdv and SendOrderNG read it without regenerating it, so two of those calls with
        /// no regeneration between them carry the same value; SendAmendOrder regenerates it itself.
        /// </summary>
        public static long ClientOrderId = 1;
        public static int MaxLotPerOrder = 50000;
        /// <summary>
        /// isChangePass and NewPass are read by DSetTALRANIA_OnMessage: a reply containing PASSWORD
        /// clears the flag, and if the reply also contains SUCCESS, NewPass becomes
        /// LoginData.Password, which the next Relogin then uses.
        /// </summary>
        public static bool isChangePass = false;
        public static string NewPass = "";
        public static int TrxID = 0;
        public static int OrderTrack = 0;
        /// <summary>
        /// Filled by LocalIndexsLoader with display names that line up by index with ListSector.
        /// </summary>
        public static string[] ListSectorName;

        #region MarketIndex
        /// <summary>
        /// ListRegional and ListRegionalName pair by position and hold 24 entries each, so an
        /// insert or removal in one list has to be made at the same index in the other.
        /// </summary>
        public static string[] ListRegional = new string[] {"-399106.SZ", "-AORD", "-ATX", "-B66.SI", "-BSESN", "-DJI", "-FCHI",
            "-FTSE", "-GDAXI", "-GSPC", "-HSI", "-IIT", "-IXIC", "-KLSE", "-KS11", "-KS200", "-N225", "-SSEC", "-STI", "-STOXXE",
            "-TLK", "-TWII", "-YMZ09.CBT", "COMPOSITE"};
        public static string[] ListRegionalName = new string[] {"Shenzhen Composite", "All Ordinaries Australia", "ATX Vienna/Austria", "BLTA Singapore",
        "BSE 30 Bombay", "Dow Jones Industrial Average", "CAC 40 Paris", "FTSE 100 London", "DAX XETRA", "S&P 500 Index", "Hang Seng Hongkong", "ISAT-NYSE",
        "NASDAQ Composite", "KLSE Composite Kuala Lumpur", "Seoul Composite", "Kospi200", "Nikkei225 Osaka", "Shanghai Composite", "Straits Times Singapore",
        "DJ EURO STOXX 600", "TLKM-NYSE", "Taiwan Weighted", "DOW-FUT", "IHSG, Indonesia"};

        /// <summary>
        /// ListForex and ListForexName pair by position and hold 23 entries each; keep them aligned
        /// when editing either one.
        /// </summary>
        public static string[] ListForex = new string[] {"AUD-IDR", "AUD-USD", "EUR-IDR", "EUR-USD", "GBP-IDR", "GBP-USD", "HKD-IDR", "JPY-IDR", "KRW-IDR", "NZD-IDR", "NZD-USD",
            "SGD-IDR", "THB-IDR", "USD-CAD", "USD-CNY", "USD-HKD", "USD-IDR", "USD-JPY", "USD-KRW", "USD-PHP", "USD-SGD", "USD-THB", "USD-TWD"};
        public static string[] ListForexName = new string[] {"Aus$ - Rp", "Aus - US$", "Euro - Rp", "Euro - US$", "Pound - Rp", "Pound - US$", "HK$ - Rp", "Yen - Rp",
        "Won - Rp", "NZ$ - Rp", "NZ$ - US$", "Sin$ - Rp", "Baht - Rp", "US$ - CAD", "US$ - Yuan", "US$ - HK$", "US$ - Rp", "US$ - Yen", "US$ - Won", "US$ - Peso", "US$ - Sin$",
        "US$ - Baht", "US$ - TW$"};

        /// <summary>
        /// The 49 index and sector codes that LocalIndexsLoader pairs, position by position, with
        /// its 49 local names, so the order here must match that name table.
        /// </summary>
        public static string[] ListSector = new string[] {"MBX", "DBX", "ACX", "COMPOSITE", "LQ45", "JII","KOMPAS100",
            "BISNIS-27", "PEFINDO25", "SRI-KEHATI", "ISSI", "IDX30", "INFOBANK15", "SMinfra18", "MNC36",
            "Investor33", "I-GRADE", "IDXSMC-COM", "IDXSMC-LIQ", "IDXHIDIV20", "IDXBUMN20", "JII70", "IDX80",
            "IDXV30", "IDXG30", "AGRI", "MINING", "BASIC-IND", "MISC-IND", "CONSUMER", "PROPERTY", "INFRASTRUC",
            "FINANCE", "TRADE", "MANUFACTUR", "IDXESGL", "IDXQ30",
            "IDXENERGY", "IDXBASIC", "IDXINDUST", "IDXNONCYC", "IDXCYCLIC", "IDXHEALTH", "IDXFINANCE", "IDXPROPERT", "IDXTECHNO",
            "IDXINFRAS", "IDXTRANS", "IDXINVEST"};
        #endregion MarketIndex


        #region ProgramState
        // ---------------------------------------------------------------
        // program state
        // (mezzanine code)
        // ---------------------------------------------------------------
        public enum eProgramState
        {
            /// <summary>
            /// Each tick acts on this state. eStStart moves to eStConnecting on the first tick,
            /// eStConnecting polls WaitToConnect until it reports a link, eStLogin drains only the
            /// RT and MI command queues, eStRun also drains the datafeed queues and watches the
            /// link, and eStStop disposes everything and shuts the application down.
            /// </summary>
            eStStart = 0,
            eStConnecting,
            eStLogin,
            eStRun,
            eStStop
        }

        /// <summary>
        /// Read by TmrCoreProcess_Tick every 100 ms; the [999] branch of DSetTALRANIA_OnMessage
        /// sets it to eStStop to end the program.
        /// </summary>
        public static eProgramState ProgramState = eProgramState.eStStart;

        // ---------------------------------------------------------------
        // "login" state
        // allows an "enter PIN code" window to be opened when idle-logged
        // (mezzanine code)
        // ---------------------------------------------------------------
        public enum eLogonState
        {
            /// <summary>
            /// Logon sub-state, separate from ProgramState; ExitLoginState changes it and notifies
            /// listeners.
            /// </summary>
            eStLogoff = 0,
            eStLogin,
            eStPIN
        }

        public static eLogonState LogonState = eLogonState.eStLogoff;

        /// <summary>
        /// handle incremnet data tabbed page
        /// </summary>
        public static String _StockID = "";
        /// <summary>
        /// The setter raises StockChanged only when the value really changes and the new value is
        /// not "". Setting the same code twice raises nothing, and setting "" clears the code
        /// silently.
        /// </summary>
        public static String StockID
        {
            get
            {
                return _StockID;
            }
            set
            {
                if (_StockID != value)
                {
                    _StockID = value;
                    if (_StockID == "") return;
                    if (StockChanged != null)
                        StockChanged(new object(), null);
                }
            }
        }

        public static String _Price = "";
        /// <summary>
        /// Unlike StockID, a change to "" still raises PriceChanged; repeating the current value
        /// raises nothing.
        /// </summary>
        public static String Price
        {
            get
            {
                return _Price;
            }
            set
            {
                if (_Price != value)
                {
                    _Price = value;
                    if (PriceChanged != null)
                        PriceChanged(new object(), null);
                }
            }
        }
        /// <summary>
        /// Both events are raised with a fresh object as sender and null event args, so handlers
        /// can rely on neither.
        /// </summary>
        public static event EventHandler StockChanged;
        public static event EventHandler PriceChanged;

        public static event EventHandler<EventArgs> OnExitLoginState;

        /// <summary>
        /// Makes RequestAllBoard run on the first connection only; reconnects skip it for the life
        /// of the process.
        /// </summary>
        private static bool hasAskForDataBefore = false;

        /// <summary>
        /// The state is stored before the event fires, so handlers already see the new LogonState.
        /// </summary>
        public static void ExitLoginState(eLogonState newState)
        {
            LogonState = newState;
            if (OnExitLoginState != null)
            {
                OnExitLoginState(new object(), new EventArgs());
            }
        }

        /// <summary>
        /// Runs on every OnConnected from AllComm, reconnects after WaitToConnect or ChangeServer
        /// included. Board data is requested once only, while subscriptions, connection checks and
        /// logon are repeated on each connect.
        /// </summary>
        private static void AllComm_OnConnected(object sender, ConnectedEventArgs e)
        {
            if (!hasAskForDataBefore)
            {
                hasAskForDataBefore = true;
                App.RTradeComm.RequestAllBoard();
            }

            // The first connection can arrive before IqpInfoComm exists only if Connect ran before
            // loadStaticObjects finished; this guard skips the resend in that case.
            if (IqpInfoComm != null)
            {
                App.IqpInfoComm.ResendAllInterestingInfo();

                DSetTALRANIA.SendRTCheckConnectData();
                DSetTALRANIA.SendMICheckConnect();

                // Logon comes after re-subscribing and the connection checks; Relogin itself
                // returns early if no credentials are stored yet.
                App.Relogin();
            }
        }
        // send Logon frame again.
        private static DateTime LastRelogin = DateTime.Now;
        /// <summary>
        /// Repeats the stored logon on both channels: an RT logon frame with user, password,
        /// terminal, channel "1" and the executing assembly's version, then an MI logon frame with
        /// user and terminal only.
        /// </summary>
        public static void Relogin()
        {

            // Throttle: the call is skipped when LastRelogin has the same hour, minute and second
            // as now, which allows at most one logon per clock second. LastRelogin starts at type
            // initialization, so a call in that same second is skipped as well.
            if (LastRelogin.Hour == DateTime.Now.Hour && LastRelogin.Minute == DateTime.Now.Minute && LastRelogin.Second == DateTime.Now.Second){return;}
            // No frame is sent until user, password and terminal are all non-empty, e.g. before
            // the first successful login has filled LoginData.
            if (String.IsNullOrEmpty(DSetTALRANIA.LoginData.UserId)){ return;}
            if (String.IsNullOrEmpty(DSetTALRANIA.LoginData.Password)){ return;}
            if (String.IsNullOrEmpty(DSetTALRANIA.LoginData.TerminalId)){ return;}

            // The timestamp is updated only once the credentials pass, so a skipped attempt does
            // not hold off the next one.
            LastRelogin = DateTime.Now;
            Version thisVersion = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
            RTLogOnData rtLogOnData = new RTLogOnData();
            rtLogOnData.UserId = DSetTALRANIA.LoginData.UserId;
            rtLogOnData.Password = DSetTALRANIA.LoginData.Password;
            rtLogOnData.TerminalId = DSetTALRANIA.LoginData.TerminalId;
            rtLogOnData.TradingChannel = "1";
            rtLogOnData.Version = thisVersion.ToString();
            RemoteTradingFraming rtFraming = new RemoteTradingFraming();
            App.AllComm.SendDataRT(rtFraming.CreateFrame(rtLogOnData, 0));

            // The MI logon carries no password, only user and terminal.
            MIDataLogOn miLogOnData = new MIDataLogOn();
            miLogOnData.UserId = DSetTALRANIA.LoginData.UserId;
            miLogOnData.TerminalId = DSetTALRANIA.LoginData.TerminalId;
            MIFraming miFraming = new MIFraming();
            App.AllComm.SendDataMI(miFraming.CreateFrame(miLogOnData, 0));
        }

        /// <summary>
        /// Adds a Quote row only when no row with this Code exists; an existing row keeps its name,
        /// price and type unchanged.
        /// </summary>
        public static void InsertQuote(string Code, string Name, string ClosePrice, short Type = 0)
        {
            S21DSet.QuoteRow newInd = App.DSetTALRANIA.Quote.FindByCode(Code);
            if (newInd == null)
            {
                newInd = DSetTALRANIA.Quote.NewQuoteRow();
                newInd.Code = Code;
                newInd.Name = Name;
                // The parsed value is cast to int, which drops any fraction: "1234.9" is stored as
                // 1234.
                newInd.ClosePrice = (int)DSetTALRANIA.doubletryparse(ClosePrice);
                newInd.Type = Type;
                newInd.ArrivalSequence = 0;
                // A failing add is only written to the console, so the caller never learns that
                // the row is missing.
                try
                {
                    DSetTALRANIA.Quote.AddQuoteRow(newInd);
                }
                catch (Exception ex)
                {
                    System.Console.WriteLine(ex.Message);
                    System.Console.WriteLine("Error Inserting Quote " + Code);
                }
            }
           
        }

        #endregion ProgramState
        #region StaticInitialization
        /// <summary>
        /// Keeps the upper 32 bits of cpuId and puts the low 32 bits of the current clock's
        /// ToBinary value below them. For example, cpuId 0x0123456789ABCDEF with clock low bits
        /// 0x11223344 gives 0x0123456711223344.
        /// </summary>
        static long createUniqueId(long cpuId)
        {
            long mask = unchecked((long)0xffffffff00000000);
            long myId = cpuId & mask;
            // After masking, the low half is zero and the added value is below 2^32, so this
            // addition can never carry into the upper half and works as a bitwise OR.
            myId = myId + (DateTime.Now.ToBinary() & 0xffffffff);
            return myId;
        }

       
        /// <summary>
        /// Order matters here. The socket is created and OnConnected is hooked before any Connect
        /// call. The dataset gets the socket, the three handlers are bound to the same socket and
        /// dataset, and the sector rows are seeded last because they need DSetTALRANIA.
        /// </summary>
        static void loadStaticObjects()
        {
            long myId = createUniqueId(DateTime.Now.ToBinary());
            App.AllComm = new TALRANIA.SecureMultiSocket.SecureClientSocket(myId,false,false);
            // Hooked before AddSocket and before InitializingConnection's Connect, so the first
            // connection is not missed.
            App.AllComm.OnConnected += AllComm_OnConnected;
            App.AllComm.AddSocket();
            App.AllComm.TraceDataFinal = true;

            App.DSetTALRANIA = new TALRANIA.Net.Data.S21DSet();
            App.DSetTALRANIA.ClientSocket = App.AllComm;

            App.RTradeComm = new RTCommunication();
            App.RTradeComm.Initialize(App.AllComm);
            App.RTradeComm.DataQueue = App.DSetTALRANIA;

            App.MInfoComm = new MICommunication();
            App.MInfoComm.Initialize(App.AllComm);
            App.MInfoComm.DataQueue = App.DSetTALRANIA;

            App.IqpInfoComm = new IqpCommunication();
            App.IqpInfoComm.Initialize(App.AllComm);
            App.IqpInfoComm.DataQueue = App.DSetTALRANIA;

            LocalIndexsLoader();

        }

        /// <summary>
        /// The text of a small local file; "" where there is none.
        /// </summary>
        public static string LoadData(string file)
        {
            return File.Exists(file) ? File.ReadAllText(file) : "";
        }

        /// <summary>
        /// Creates the file or overwrites all of its content.
        /// </summary>
        public static void SaveData(string file, string text)
        {
            File.WriteAllText(file, text);
        }

        /// <summary>
        /// Seeds the Quote table with one row per ListSector code, named from the local table
        /// below, tagged StockView "AllSector" and given ArrivalSequence 0. Codes that already have
        /// a row are left alone.
        /// </summary>
        private static void LocalIndexsLoader()
        {
            string[] sectorName = {"Main Board Index", "Development Board Index", "Accelerate Board Index",
                "Jakarta Composite Index", "LQ45 Index", "Jakarta Islamic Index", "KOMPAS100 Index",
                "BISNIS-27 Index", "PEFINDO25 Index", "SRI-KEHATI Index", "Indonesia Sharia Stock Index", "IDX30 Index", "INFOBANK15 Index",
                "SMinfra18 Index", "MNC36 Index", "Investor33 Index", "PEFINDO i-GRADE Index", "IDX Small-Mid Cap Composite Index",
                "IDX Small-Mid Cap Liquid Index", "IDX High Dividend 20 Index", "IDX BUMN20 Index", "Jakarta Islamic Index 70", "IDX80 Index",
                "IDX Value 30", "IDX Growth 30 Index", "Agriculture",
            "Mining", "Basic Industry and Chemicals", "Miscellaneous Industry", "Consumer Goods Industry", "Property, Real Estate and Building Construction",
            "Infrastructure, Utilities and Transportation", "Finance", "Trade, Services and Investment", "Manufacture",
            "IDX ESG Leaders", "IDX Quality 30",
            "Energy", "Basic Materials", "Industrials", "Consumer NonCyclicals", "Consumer Cyclicals", "Healthcare", "Financials", "Properties & Real Estate", "Technology", "Infrastructures", "Transportation & Logistic", "Listed Investment Product" };
            ListSectorName = sectorName;
            
            // Pairs ListSector[i] with sectorName[i]. Both hold 49 entries; if ListSector ever
            // grows beyond sectorName, this loop throws IndexOutOfRangeException.
            for (int i = 0; i < ListSector.Length; i++)
            {
                string regCode = ListSector[i];
                string registerName = sectorName[i];
                S21DSet.QuoteRow newSector = App.DSetTALRANIA.Quote.FindByCode(regCode);
                if (newSector == null)
                {
                    newSector = DSetTALRANIA.Quote.NewQuoteRow();
                    newSector.Code = regCode;
                    newSector.Name = registerName;
                    newSector.StockView = "AllSector";
                    newSector.ArrivalSequence = 0;
                    // An add failure is swallowed silently, leaving that code without a row.
                    try
                    {
                        App.DSetTALRANIA.Quote.AddQuoteRow(newSector);
                    }
                    catch
                    {
                    }
                }
            }
        }
        /// <summary>
        /// The three protocol handlers are disposed before the socket they were initialized on.
        /// </summary>
        static void destroyStaticObjects()
        {
            App.IqpInfoComm.Dispose();
            App.MInfoComm.Dispose();
            App.RTradeComm.Dispose();
            App.AllComm.Dispose();
        }

        /// <summary>
        /// Returns 0 for text that does not parse. Under the culture set in InitializeStaticAssets,
        /// "1,250.5" gives 1250.5 because ',' is read as a group separator.
        /// </summary>
        public static double doubletryparse(string text)
        {
            Double ex = 0;
            double.TryParse(text, out ex);
            return ex;
        }



        /// <summary>
        /// Writes one message to a file under "log" relative to the current working directory,
        /// creating that directory on first use.
        /// </summary>
        public static void LogException(String exceptionMessage)
        {
            String policyDir = "log" + Path.DirectorySeparatorChar;
            if (!Directory.Exists(policyDir))
                Directory.CreateDirectory(policyDir);

            // One file per second under "log" in the working directory. A second message in the
            // same second is added after the first.
            policyDir += DateTime.Now.ToString("yyyyMMdd_HHmmss") + ".log";
            // FileMode.Append creates the file if it is missing and otherwise writes after the
            // existing content.
            using (FileStream fleOutput = new FileStream(policyDir, FileMode.Append))
            {
                StreamWriter strWriter = new StreamWriter(fleOutput);
                strWriter.WriteLine(exceptionMessage);
                strWriter.Dispose();
            }
        }
        #endregion StaticInitialization

        #region MainConnection
        /// <summary>
        /// Index into both servers and ports; WaitToConnect and ChangeServer move it.
        /// </summary>
        public static int idxServer = 0;
        /// <summary>
        /// Read once from application settings when the type initializes; servers[i] and ports[i]
        /// form one endpoint, so both arrays must keep the same length and order.
        /// </summary>
        static String[] servers = new string[] { TALRANIA.Net.Wpf.Properties.Settings.Default.Server1, TALRANIA.Net.Wpf.Properties.Settings.Default.Server2 };
        static int[] ports = new int[] { TALRANIA.Net.Wpf.Properties.Settings.Default.Port1, TALRANIA.Net.Wpf.Properties.Settings.Default.Port2 };

        static DateTime lastConnectTime = DateTime.Now;
        /// <summary>
        /// The five-second window shared by WaitToConnect's retry and the run-state failover in
        /// TmrCoreProcess_Tick.
        /// </summary>
        static TimeSpan RetryPeriod = new TimeSpan(0, 0, 5);

        /// <summary>
        /// Starts the first connection to the currently selected server and stamps lastConnectTime,
        /// which starts the five-second retry window used by WaitToConnect.
        /// </summary>
        public static void InitializingConnection()
        {
            if (servers == null)
            {
                Application.Current.Shutdown();
                Environment.Exit(0);
            }

            // Connect only starts the attempt; success is reported later through AllComm.Connected
            // and the OnConnected handler.
            App.AllComm.Connect(servers[idxServer], ports[idxServer]);
            lastConnectTime = DateTime.Now;
        }

        // return true to change ProgramState from S21Connecting To S21Login
        public static bool WaitToConnect()
        {
            // singleton, waiting AllComm_OnConnected(). if connected already state to S21Connecting
            if (AllComm.Connected)
            {
                return true;
            }

            // connecting to Server 1 failed, check if it has been more than 5 seconds since last connection (retry afer 5 seconds)
            TimeSpan elapsed = DateTime.Now - lastConnectTime;
            if (elapsed < RetryPeriod)
            {
                return false;
            }
            // retry to server 2
            idxServer++;
            // Round-robin over the configured servers: with two entries, index 1 becomes 2 and
            // wraps to 0.
            if (idxServer >= servers.Length)
                idxServer = 0;
            // The old attempt is dropped before the new Connect, with a 10 ms pause between them
            // on the calling thread, which is the UI thread when called from the timer.
            AllComm.Disconnect();
            Thread.Sleep(10);
            AllComm.Connect(servers[idxServer], ports[idxServer]);
            // Restamping means the next server switch comes no sooner than RetryPeriod after this
            // attempt.
            lastConnectTime = DateTime.Now;
            return false;
        }

        /// <summary>
        /// Toggles between servers 0 and 1 and reconnects at once. An index outside 0 and 1 stays
        /// unchanged, but the reconnect still happens to that server.
        /// </summary>
        public static void ChangeServer()
        {
            if (idxServer == 0)
                idxServer = 1;
            else if (idxServer == 1 )
                idxServer = 0;
            AllComm.Disconnect();
            Thread.Sleep(10);
            AllComm.Connect(servers[idxServer], ports[idxServer]);
        }
        #endregion MainConnection



        /// <summary>
        /// Subscribes one code to a broad field set on the Iqp channel, as a UTF-8 encoded frame.
        /// Unlike RequestStockQuote it does not call InterestingOnQuote, so nothing here records
        /// the code in IqpInfoComm's interest list.
        /// </summary>
        public static void Subscribe(String StockCodeA)
        {
            IqpProtocolFraming iqpFraming = IqpInfoComm.IQPlusFraming;
            SubscribtionFrameData subFrameData = new SubscribtionFrameData();
            subFrameData.Clear();
            subFrameData.SubscribeStock(StockCodeA);

            subFrameData.SubscribeField(EnumQuoteFieldIdCode.Code);
            subFrameData.SubscribeField(EnumQuoteFieldIdCode.Name);
            subFrameData.SubscribeField(EnumQuoteFieldIdCode.HighPrice);
            subFrameData.SubscribeField(EnumQuoteFieldIdCode.LowPrice);
            subFrameData.SubscribeField(EnumQuoteFieldIdCode.ClosePrice);
            subFrameData.SubscribeField(EnumQuoteFieldIdCode.PrevClosePrice);
            subFrameData.SubscribeField(EnumQuoteFieldIdCode.LastTradeDateTime);
            subFrameData.SubscribeField(EnumQuoteFieldIdCode.LastTradePrice);
            subFrameData.SubscribeField(EnumQuoteFieldIdCode.LastTradeVolume);
            subFrameData.SubscribeField(EnumQuoteFieldIdCode.TotalVolume);
            subFrameData.SubscribeField(EnumQuoteFieldIdCode.TotalValue);
            subFrameData.SubscribeField(EnumQuoteFieldIdCode.TotalFrequency);
            subFrameData.SubscribeField(EnumQuoteFieldIdCode.AveragePrice);
            subFrameData.SubscribeField(EnumQuoteFieldIdCode.High52W);
            subFrameData.SubscribeField(EnumQuoteFieldIdCode.Low52W);
            subFrameData.SubscribeField(EnumQuoteFieldIdCode.High52WDate);
            subFrameData.SubscribeField(EnumQuoteFieldIdCode.Low52WDate);
            subFrameData.SubscribeField(EnumQuoteFieldIdCode.BestBidVolume);
            subFrameData.SubscribeField(EnumQuoteFieldIdCode.BidTotalQuote);
            subFrameData.SubscribeField(EnumQuoteFieldIdCode.BestBidPrice);
            subFrameData.SubscribeField(EnumQuoteFieldIdCode.BestOfferVolume);
            subFrameData.SubscribeField(EnumQuoteFieldIdCode.OfferTotalQuote);
            subFrameData.SubscribeField(EnumQuoteFieldIdCode.BestOfferPrice);
            subFrameData.SubscribeField(EnumQuoteFieldIdCode.MarketCapital);

            subFrameData.SubscribeField(EnumQuoteFieldIdCode.TotalBidQuoteVolume);
            subFrameData.SubscribeField(EnumQuoteFieldIdCode.BestBidOrderID);
            subFrameData.SubscribeField(EnumQuoteFieldIdCode.MasterDataDate);
            subFrameData.SubscribeField(EnumQuoteFieldIdCode.ListedShare);
            subFrameData.SubscribeField(EnumQuoteFieldIdCode.TotalOfferQuoteVolume);
            subFrameData.SubscribeField(EnumQuoteFieldIdCode.BestOfferOrderID);
            subFrameData.SubscribeField(EnumQuoteFieldIdCode.TradebleShare);
            subFrameData.SubscribeField(EnumQuoteFieldIdCode.StockStatus);

            subFrameData.SubscribeField(EnumQuoteFieldIdCode.High);
            subFrameData.SubscribeField(EnumQuoteFieldIdCode.Low);
            subFrameData.SubscribeField(EnumQuoteFieldIdCode.AdjClose);
            subFrameData.SubscribeField(EnumQuoteFieldIdCode.AdjHigh);
            subFrameData.SubscribeField(EnumQuoteFieldIdCode.AdjLow);
            subFrameData.SubscribeField(EnumQuoteFieldIdCode.AdjOpen);
            subFrameData.SubscribeField(EnumQuoteFieldIdCode.AdjVolume);
            subFrameData.SubscribeField(EnumQuoteFieldIdCode.EPS);
            subFrameData.SubscribeField(EnumQuoteFieldIdCode.FreeFloat);
            subFrameData.SubscribeField(EnumQuoteFieldIdCode.Indexs);
            subFrameData.SubscribeField(EnumQuoteFieldIdCode.IUpdate);
            subFrameData.SubscribeField(EnumQuoteFieldIdCode.NonRegularTotalValue);
            subFrameData.SubscribeField(EnumQuoteFieldIdCode.NonRegularVolume);
            subFrameData.SubscribeField(EnumQuoteFieldIdCode.NRHigh);
            subFrameData.SubscribeField(EnumQuoteFieldIdCode.IndHigh);
            subFrameData.SubscribeField(EnumQuoteFieldIdCode.IndLow);
            subFrameData.SubscribeField(EnumQuoteFieldIdCode.IndPrev);
            subFrameData.SubscribeField(EnumQuoteFieldIdCode.IndRegularIndex);
            subFrameData.SubscribeField(EnumQuoteFieldIdCode.IndChange);
            subFrameData.SubscribeField(EnumQuoteFieldIdCode.IndOpen);
            subFrameData.SubscribeField(EnumQuoteFieldIdCode.StockTypeStockProfile);
            subFrameData.SubscribeField(EnumQuoteFieldIdCode.RegularPreviousClose);
            subFrameData.SubscribeField(EnumQuoteFieldIdCode.MarketCapital);

            // The frame built by IQPlusFraming is a string, so it is encoded as UTF-8 before
            // sending.
            AllComm.SendDataIqp(Encoding.UTF8.GetBytes(iqpFraming.CreateFrame(subFrameData)));
        }

        /// <summary>
        /// Sends a smaller field subscription, then a separate best-quote order-book request for
        /// the same code; the two frames go out in that order.
        /// </summary>
        public static void Subscribe_OrderBook(String StockCodeA)
        {
            IqpProtocolFraming iqpFraming = IqpInfoComm.IQPlusFraming;
            SubscribtionFrameData subFrameData = new SubscribtionFrameData();
            subFrameData.Clear();
            subFrameData.SubscribeStock(StockCodeA);
            subFrameData.SubscribeField(EnumQuoteFieldIdCode.Code);
            subFrameData.SubscribeField(EnumQuoteFieldIdCode.HighPrice);
            subFrameData.SubscribeField(EnumQuoteFieldIdCode.LowPrice);
            subFrameData.SubscribeField(EnumQuoteFieldIdCode.ClosePrice);
            subFrameData.SubscribeField(EnumQuoteFieldIdCode.PrevClosePrice);
            subFrameData.SubscribeField(EnumQuoteFieldIdCode.LastTradeDateTime);
            subFrameData.SubscribeField(EnumQuoteFieldIdCode.LastTradePrice);
            subFrameData.SubscribeField(EnumQuoteFieldIdCode.LastTradeVolume);
            subFrameData.SubscribeField(EnumQuoteFieldIdCode.TotalVolume);

            subFrameData.SubscribeField(EnumQuoteFieldIdCode.TotalFrequency);
            subFrameData.SubscribeField(EnumQuoteFieldIdCode.AveragePrice);
            subFrameData.SubscribeField(EnumQuoteFieldIdCode.High52W);
            subFrameData.SubscribeField(EnumQuoteFieldIdCode.Low52W);
            subFrameData.SubscribeField(EnumQuoteFieldIdCode.High52WDate);
            subFrameData.SubscribeField(EnumQuoteFieldIdCode.Low52WDate);
            subFrameData.SubscribeField(EnumQuoteFieldIdCode.MarketCapital);
            subFrameData.SubscribeField(EnumQuoteFieldIdCode.StockTypeStockProfile);
            subFrameData.SubscribeField(EnumQuoteFieldIdCode.StockTypeStockProfile);
            
            AllComm.SendDataIqp(Encoding.UTF8.GetBytes(iqpFraming.CreateFrame(subFrameData)));

            RequestBestQuoteOrderBookFrameData requestData = new RequestBestQuoteOrderBookFrameData();
            requestData.StockCode = StockCodeA;
            AllComm.SendDataIqp(Encoding.UTF8.GetBytes(iqpFraming.CreateFrame(requestData)));

        }

        /// <summary>
        /// Registers interest in a code with IqpInfoComm, then sends a field subscription and an
        /// order-book request for it. Before that it adjusts the code to the board it belongs to.
        /// </summary>
        public static void RequestStockQuote(String StockCodeA, String Board = "")
        {
            if (IqpInfoComm == null)
            {
                return;
            }
            // Board suffixing: a code containing "-R" in any case gets "TN" appended whatever
            // Board is; otherwise a Board other than "" or "RG" is appended. So "ABCD-R" becomes
            // "ABCD-RTN", ("ABCD","NG") becomes "ABCDNG", and ("ABCD","RG") stays "ABCD".
            if (StockCodeA.ToUpper().Contains("-R"))
            {
                StockCodeA += "TN";
            }else if (Board != "" && Board != "RG")
            {
                StockCodeA += Board;
            }
            // The interest is recorded before the frames are sent, under the same adjusted code
            // that the frames use.
            IqpInfoComm.InterestingOnQuote(StockCodeA);
            IqpProtocolFraming iqpFraming = IqpInfoComm.IQPlusFraming;
            SubscribtionFrameData subFrameData = new SubscribtionFrameData();
            subFrameData.Clear();
            subFrameData.SubscribeStock(StockCodeA);
            subFrameData.SubscribeField(EnumQuoteFieldIdCode.Code);
            subFrameData.SubscribeField(EnumQuoteFieldIdCode.Name);
            subFrameData.SubscribeField(EnumQuoteFieldIdCode.HighPrice);
            subFrameData.SubscribeField(EnumQuoteFieldIdCode.LowPrice);
            subFrameData.SubscribeField(EnumQuoteFieldIdCode.ClosePrice);
            subFrameData.SubscribeField(EnumQuoteFieldIdCode.PrevClosePrice);
            subFrameData.SubscribeField(EnumQuoteFieldIdCode.LastTradeDateTime);
            subFrameData.SubscribeField(EnumQuoteFieldIdCode.LastTradePrice);
            subFrameData.SubscribeField(EnumQuoteFieldIdCode.LastTradeVolume);
            subFrameData.SubscribeField(EnumQuoteFieldIdCode.MarketCapital);
            subFrameData.SubscribeField(EnumQuoteFieldIdCode.TotalVolume);
            subFrameData.SubscribeField(EnumQuoteFieldIdCode.TotalValue);
            subFrameData.SubscribeField(EnumQuoteFieldIdCode.AveragePrice);
            subFrameData.SubscribeField(EnumQuoteFieldIdCode.TotalFrequency);
            subFrameData.SubscribeField(EnumQuoteFieldIdCode.High52WDate);
            subFrameData.SubscribeField(EnumQuoteFieldIdCode.Low52WDate);
            subFrameData.SubscribeField(EnumQuoteFieldIdCode.High52W);
            subFrameData.SubscribeField(EnumQuoteFieldIdCode.Low52W);
            subFrameData.SubscribeField(EnumQuoteFieldIdCode.StockTypeStockProfile);
            subFrameData.SubscribeField(EnumQuoteFieldIdCode.BestOfferPrice);
            subFrameData.SubscribeField(EnumQuoteFieldIdCode.BestOfferVolume);
            subFrameData.SubscribeField(EnumQuoteFieldIdCode.BestBidPrice);
            subFrameData.SubscribeField(EnumQuoteFieldIdCode.BestBidVolume);
            subFrameData.SubscribeField(EnumQuoteFieldIdCode.IndustryType);
            AllComm.SendDataIqp(Encoding.UTF8.GetBytes(iqpFraming.CreateFrame(subFrameData)));

            RequestBestQuoteOrderBookFrameData requestData = new RequestBestQuoteOrderBookFrameData();
            requestData.StockCode = StockCodeA;
            AllComm.SendDataIqp(Encoding.UTF8.GetBytes(iqpFraming.CreateFrame(requestData)));
        }

        /// <summary>
        /// Only the "-R" rule is applied here, not the Board suffix, so a code subscribed with a
        /// board such as "NG" has to be passed in already suffixed.
        /// </summary>
        public static void DeinterestingStockIndex(String StockCodeA)
        {
            if (IqpInfoComm == null)
                return;
            if (StockCodeA.ToUpper().Contains("-R"))
            {
                StockCodeA += "TN";
            }
            IqpInfoComm.DeinterestingOnQuote(StockCodeA);
        }

        /// <summary>
        /// Switches the index being watched. The previous index is dropped first, unless it is
        /// "COMPOSITE" or empty, which keeps that index subscribed. The new index is then
        /// registered and subscribed to index fields.
        /// </summary>
        public static void RequestIndexQuote(String NewIndex, String LastIndex = "")
        {
            if (IqpInfoComm == null)
            {
                return;
            }
            // When NewIndex equals LastIndex, the code is dropped and registered again straight
            // away.
            if (LastIndex != "COMPOSITE" && LastIndex != "") IqpInfoComm.DeinterestingOnQuote(LastIndex);
            IqpInfoComm.InterestingOnQuote(NewIndex);
            IqpProtocolFraming iqpFraming = IqpInfoComm.IQPlusFraming;
            SubscribtionFrameData subFrameData = new SubscribtionFrameData();
            subFrameData.Clear();
            subFrameData.SubscribeStock(NewIndex);
            subFrameData.SubscribeField(EnumQuoteFieldIdCode.Code);
            subFrameData.SubscribeField(EnumQuoteFieldIdCode.Name);
            subFrameData.SubscribeField(EnumQuoteFieldIdCode.IndHigh);
            subFrameData.SubscribeField(EnumQuoteFieldIdCode.IndLow);
            subFrameData.SubscribeField(EnumQuoteFieldIdCode.IndPrev);
            subFrameData.SubscribeField(EnumQuoteFieldIdCode.IndRegularIndex);
            subFrameData.SubscribeField(EnumQuoteFieldIdCode.IndChange);
            subFrameData.SubscribeField(EnumQuoteFieldIdCode.IndOpen);
            subFrameData.SubscribeField(EnumQuoteFieldIdCode.LastTradeVolume);
            subFrameData.SubscribeField(EnumQuoteFieldIdCode.TotalVolume);
            subFrameData.SubscribeField(EnumQuoteFieldIdCode.TotalFrequency);
            subFrameData.SubscribeField(EnumQuoteFieldIdCode.AveragePrice);
            subFrameData.SubscribeField(EnumQuoteFieldIdCode.High52WDate);
            subFrameData.SubscribeField(EnumQuoteFieldIdCode.Low52WDate);
            subFrameData.SubscribeField(EnumQuoteFieldIdCode.High52W);
            subFrameData.SubscribeField(EnumQuoteFieldIdCode.Low52W);
            subFrameData.SubscribeField(EnumQuoteFieldIdCode.MarketCapital);

            AllComm.SendDataIqp(Encoding.UTF8.GetBytes(iqpFraming.CreateFrame(subFrameData)));
        }

        #region OtherMethod
        /// <summary>
        /// process data feed
        /// </summary>
        public static void ProcessQueueDatafeed()
        {
            // The queues are drained in a fixed order: quotes, best quote and order book, top 20,
            // trades. An exception stops the remaining ones for this tick, and they run again on
            // the next 100 ms tick.
            try
            {
                DSetTALRANIA.ProcessQueueQuote();
                DSetTALRANIA.ProcessQueueBestQuoteOrderBook();
                DSetTALRANIA.ProcessQueueTop20();
                DSetTALRANIA.ProcessQueueTrade();
            }
            catch (Exception ex)
            {
                LogException(ex.Message + "\r\n" + ex.StackTrace);
            }
        }

        /// <summary>
        /// Drains RT commands, then MI commands; as in ProcessQueueDatafeed, an exception is logged
        /// and the rest waits for the next tick.
        /// </summary>
        public static void ProcessQueueRtMi()
        {
            try
            {
                DSetTALRANIA.ProcessCommandRT();
                DSetTALRANIA.ProcessCommandMI();
            }
            catch (Exception ex)
            {
                LogException(ex.Message + "\r\n" + ex.StackTrace);
            }
        }

        /// <summary>
        /// Reference count of live-trade consumers. dataLive collects events only while it is above
        /// zero and is emptied when the count drops to zero or below.
        /// </summary>
        public static int interestLivetrade = 0;
        public static List<S21DSet.LiveTradeEventArgs> dataLive = new List<S21DSet.LiveTradeEventArgs>();
        /// <summary>
        /// Events that arrive while nobody has registered interest are dropped rather than
        /// buffered.
        /// </summary>
        static void DSetTALRANIA_OnOneDataLiveTrade(object sender, S21DSet.LiveTradeEventArgs e)
        {
            if (e != null)
            {
                if (interestLivetrade > 0)
                    dataLive.Add(e);
            }
        }
        #endregion OtherMethod

        /// <summary>
        /// Only the first consumer (count 0 to 1) sends the subscription; each call must be paired
        /// with one DeinterestingLivetrade.
        /// </summary>
        public static void InterestingLivetrade()
        {
            if (IqpInfoComm == null)
            {
                return;
            }
            if (interestLivetrade == 0)
                IqpInfoComm.InterestingOnLiveTrade();
            interestLivetrade++;
        }

        /// <summary>
        /// When the last consumer leaves, the subscription is cancelled and the buffer is cleared,
        /// so events already collected but not yet read are lost.
        /// </summary>
        public static void DeinterestingLivetrade()
        {
            if (IqpInfoComm == null)
            {
                return;
            }
            interestLivetrade--;
            if (interestLivetrade <= 0)
            {
                IqpInfoComm.DeinterestingOnLiveTrade();
                dataLive.Clear();
            }
        }

        #region AppInitialize
        /// <summary>
        /// Must run before anything else touches App's static objects; Application_Startup calls it
        /// first.
        /// </summary>
        public static void InitializeStaticAssets()
        {
            // use . for decimal separtor
            CultureInfo CustomCultureInfo = (CultureInfo)Thread.CurrentThread.CurrentCulture.Clone();
            // Only the current thread's culture changes, here the UI thread. Parsing and "N0"
            // formatting on that thread then use '.' for decimals and ',' for thousands, e.g.
            // 12500 formats as "12,500".
            CustomCultureInfo.NumberFormat.NumberDecimalSeparator = ".";
            CustomCultureInfo.NumberFormat.NumberGroupSeparator = ",";
            Thread.CurrentThread.CurrentCulture = CustomCultureInfo;

            loadStaticObjects();
        }

        /// <summary>
        /// The live-trade handler is unhooked before the dataset's communication objects are
        /// disposed.
        /// </summary>
        public static void DestroyStaticAssets()
        {
            App.DSetTALRANIA.OnOneDataLiveTrade -= DSetTALRANIA_OnOneDataLiveTrade;
            destroyStaticObjects();
        }

        /// <summary>
        /// Polls the process list up to 50 times, 100 ms apart (about 5 s at most), and returns
        /// false as soon as exactly one process has this name, so a previous instance that is still
        /// exiting gets time to go.
        /// </summary>
        static bool IsProcessAlreadyRunning(out Process[] curProcess)
        {
            int tried = 50;
            Process curProc;
            Process[] procs = null;
            while (tried > 0)
            {
                curProc = Process.GetCurrentProcess();
                procs = Process.GetProcessesByName(curProc.ProcessName);
                curProcess = procs;
                if (procs.Length == 1)
                    return false;
                Thread.Sleep(100);
                tried--;
            }
            curProcess = procs;
            return true;
        }

        /// <summary>
        /// Returns true when the caller should close: another instance is still running and the
        /// user chose Cancel. With OK, every other same-name process is killed and false is
        /// returned, so startup goes on.
        /// </summary>
        public static bool IsAlreadyRunningAndNeedToClose()
        {
            Process[] proc;
            if (IsProcessAlreadyRunning(out proc))
            {
                if (MessageBox.Show("This application  already running on computer. Close Running Application?", "Confirm :", MessageBoxButton.OKCancel) == MessageBoxResult.OK)
                {
                    if (proc != null)
                    {
                        for (int i = 0; i < proc.Length; i++)
                        {
                            // Skips the current process so that only the other instances are
                            // killed.
                            if (proc[i].Id != Process.GetCurrentProcess().Id)
                            {
                                proc[i].Kill();
                            }
                        }
                    }
                    else
                    {
                        return true;
                    }
                }
                else
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Empties the order, trade, negotiated-deal, cash and stock tables before login, so rows
        /// from a previous run are not shown.
        /// </summary>
        public static void ClearDataSets()
        {
            App.DSetTALRANIA.Order.Clear();
            App.DSetTALRANIA.RT_Neg_Deal.Clear();
            App.DSetTALRANIA.RT_Order.Clear();
            App.DSetTALRANIA.RT_Trade.Clear();
            App.DSetTALRANIA.Client_Cash.Clear();
            App.DSetTALRANIA.Client_Stock.Clear();
        }

        /// <summary>
        /// Any value other than "0" counts as suspended, including "" and unknown codes.
        /// </summary>
        public static bool CekSuspendStock(string Suspend)
        {
            if (Suspend == "1")
                return true;
            else if (Suspend == "0")
                return false;
            else
                return true;
        }

        /// <summary>
        /// Only "1" means margin; every other value, including "", means no margin.
        /// </summary>
        public static bool CekMargin(string Margin)
        {
            if (Margin == "1")
                return true;
            else if (Margin == "0")
                return false;
            else
                return false;
        }

        #endregion AppInitialize
        #region Class
        
        /// <summary>
        /// Measures time since the last keyboard or mouse input in the Windows session via user32
        /// GetLastInputInfo.
        /// </summary>
        public static class IdleTimeDetector
        {
            [DllImport("user32.dll")]
            static extern bool GetLastInputInfo(ref LASTINPUTINFO plii    );

            public static IdleTimeInfo GetIdleTimeInfo()
            {
                // Environment.TickCount and dwTime are both milliseconds since system start, so
                // their difference is the idle time.
                int systemUptime = Environment.TickCount;

                int lastInputTicks = 0;
                int idleTicks = 0;

                LASTINPUTINFO lastInputInfo = new LASTINPUTINFO();
                // Win32 requires cbSize to be set to the structure's size before the call, or the
                // call fails.
                lastInputInfo.cbSize = (uint)Marshal.SizeOf(lastInputInfo);
                lastInputInfo.dwTime = 0;

                // If the call fails, idleTicks stays 0 and the result reports no idle time.
                if (GetLastInputInfo(ref lastInputInfo))
                {
                    lastInputTicks = (int)lastInputInfo.dwTime;

                    idleTicks = systemUptime - lastInputTicks;
                }

                // LastInputTime is now minus the idle span; for example, 90000 idle ticks give a
                // time 90 s ago and IdleTime 00:01:30.
                return new IdleTimeInfo
                {
                    LastInputTime = DateTime.Now.AddMilliseconds(-1 * idleTicks),
                    IdleTime = new TimeSpan(0, 0, 0, 0, idleTicks),
                    SystemUptimeMilliseconds = systemUptime,
                };
            }
        }
        /// <summary>
        /// Result of GetIdleTimeInfo; its setters are internal, so only this assembly can fill it.
        /// </summary>
        public class IdleTimeInfo
        {
            public DateTime LastInputTime { get; internal set; }
            public TimeSpan IdleTime { get; internal set; }
            public int SystemUptimeMilliseconds { get; internal set; }
        }
        /// <summary>
        /// Matches the Win32 LASTINPUTINFO layout of two 32-bit unsigned fields, in this order.
        /// </summary>
        internal struct LASTINPUTINFO
        {
            public uint cbSize;

            public uint dwTime;
        }
        #endregion Class

        #region HandyMethodCall

        public static double GetStockLotSize(string stockID)
        {
            return DSetTALRANIA.getLotSize(stockID);
        }
        public static double GetClosePrice(string stockID)
        {
            return DSetTALRANIA.GetClosePrice(stockID);
        }
        /// <summary>
        /// Formats the stock's Liquidity text as a percentage: "0.5" gives "50 %". An unknown
        /// stock, or text that does not parse, gives "0 %".
        /// </summary>
        public static string GetLiquidity(string StockID)
        {
            S21DSet.StockRow theStock = App.DSetTALRANIA.Stock.FindByStockID(StockID);
            if (theStock != null)
                return (doubletryparse(theStock.Liquidity) * 100).ToString() + " %";
            else
                return "0 %";
        }

        /// <summary>
        /// Asks the server for a client's trade limit on one stock and board. The code is
        /// upper-cased first, and when the stock is not in the Stock table, liquidity "1" is sent
        /// in place of the row's value.
        /// </summary>
        public static void RequestTradeLimit(String ClientID, String StockID = "AALI", String BoardID = "RG")
        {
            if (String.IsNullOrEmpty(ClientID))
                return;
            StockID = StockID.ToUpper();
            string stockLiq = "0";
            S21DSet.StockRow theStock = App.DSetTALRANIA.Stock.FindByStockID(StockID);
            if (theStock != null)
            {
                stockLiq = theStock.Liquidity;
                App.RTradeComm.RequestTradeLimitClient(ClientID, stockLiq, StockID, BoardID);
            }
            else
            {
                App.RTradeComm.RequestTradeLimitClient(ClientID, "1", StockID, BoardID);
            }
        }

        /// <summary>
        /// Nothing is sent when either the client or the stock is empty.
        /// </summary>
        public static void RequestStockBalance(String ClientID, String StockID, String Board = "RG")
        {
            if (String.IsNullOrEmpty(ClientID))
                return;
            if (String.IsNullOrEmpty(StockID))
                return;
            App.RTradeComm.RequestStockBalanceClient(ClientID, StockID, Board);
        }



        /// <summary>
        /// Turns an expiry code into a "yyyy/MM/dd HH:mm:ss" string: "0" gives today 16:15:00, "S"
        /// gives today 12:00:00, "6" gives the Calculatedate(days) day at 16:15:00, and any other
        /// code gives "". The '/' in the format is replaced by the current culture's date
        /// separator.
        /// </summary>
        public static String GetExpireTime(string strDateExp, string days)
        {
            string StrExpireTime = "";
            switch (strDateExp)
            {
                case "0":
                    StrExpireTime = DateTime.Now.ToString("yyyy/MM/dd") + " 16:15:00";
                    break;
                case "S":
                    StrExpireTime = DateTime.Now.ToString("yyyy/MM/dd") + " 12:00:00";
                    break;
                case "6":
                    StrExpireTime = Calculatedate(days).ToString("yyyy/MM/dd") + " 16:15:00";
                    break;
                default:
                    break;
            }


            return StrExpireTime;
        }

        /// <summary>
        /// Counts the given number of days with today as day 1: "1" gives today and "3" gives two
        /// days ahead, at the current time of day.
        /// </summary>
        static public DateTime Calculatedate(string value)
        {
            DateTime newDate = DateTime.Now;
            double dateExpire = 1;
            double.TryParse(value, out dateExpire);
            newDate = DateTime.Now.AddDays(dateExpire - 1);
            return newDate;
        }

        /// <summary>
        /// Builds the id from the clock in tenths of a second, with fixed radices: 10 per second,
        /// 60 per minute and hour, 24 per day, 31 days per month, 12 months per year, counted from
        /// 2015. Calls within the same tenth of a second give the same id.
        /// </summary>
        static public void GenerateClientOrderID()
        {
            DateTime curTime = DateTime.Now;
            // At 09:30:15.250 the day-of-year-independent part is 2 + 150 + 18000 + 324000 =
            // 342152; the day adds Day × 864000, the month adds Month × 26784000, and each year
            // past 2015 adds 321408000. Only the year term uses long arithmetic (12L).
            App.ClientOrderId =
                    curTime.Millisecond / 100
                    + curTime.Second * 10
                    + curTime.Minute * 10 * 60
                    + curTime.Hour * 10 * 60 * 60
                    + curTime.Day * 24 * 10 * 60 * 60
                    + curTime.Month * 24 * 31 * 10 * 60 * 60
                    + (curTime.Year - 2015) * 12L * 24 * 31 * 10 * 60 * 60;
        }


        #endregion HandyMethodCall

        #region Order
        /// <summary>
        /// Sends a regular-board ("RG") limit order for a known client and records it locally. An
        /// unknown client shows a modal message and nothing is sent.
        /// </summary>
        public static void SendOrder(String ClientID, String BuySell, String StockID, String thePrice, String theQty, String theLimit = "0", String theBal = "0"
            , String OrderExpire = "0", String day = "0")
        {
            S21DSet.ClientRow client = App.DSetTALRANIA.Client.FindByClientID(ClientID);
            if (client == null)
            {
                Message("", "Client not Valid!!!");
                return;
            }

            // Unparsable amounts become 0 and are sent as such; nothing rejects a zero price or
            // quantity.
            double Price = doubletryparse(thePrice);
            double Qty = doubletryparse(theQty);
            double tmpTradeLimit = doubletryparse(theLimit);
            double tmpBal = doubletryparse(theBal);

            #region Prepared Request
            // Price and lot are formatted "N0" with ',' grouping, so 12500 is sent as "12,500" and
            // fractions are rounded away. Investor types, office, sales, dealer, controller and
            // compliance come from the client row; entry user and terminal come from LoginData.
            RTOrderSaveDataRequest rtOrderData = new RTOrderSaveDataRequest()
            {
                OrderId = "0",
                ClientOrderId = App.ClientOrderId.ToString(),
                MarketOrderId = "0",
                OrderDate = DateTime.Now.Date.ToString("MM/dd/yy"),
                MarketId = "BEJ",
                BoardId = "RG",
                BrokerId = "",
                BuySell = BuySell,
                OrderType = "LO",
                OrderExpire = OrderExpire,
                ExpireTime = GetExpireTime(OrderExpire, day),
                StockId = StockID,
                StockType = "RG",
                StockOptionId = "",
                Scriptless = "1",
                LotInShare = App.GetStockLotSize(StockID).ToString(),
                Advertisement = "0",
                ClientId = ClientID,
                InvestorType = client.Nationality,
                CurrencyId = "IDR",
                CounterpartUserId = "",
                CounterpartInvestorType = client.Nationality,
                OrderPrice = Price.ToString("N0"),
                OrderLot = Qty.ToString("N0"),
                BasketOrder = "0",
                BasketSendTime = "00:00:00",
                OrderStatus = "o",
                TradeLimit = tmpTradeLimit.ToString(),
                StockBalance = tmpBal.ToString(),
                OverLimit = "0",
                Short = "0",
                ClientOfficeId = client.OfficeID,
                SalesId = client.SalesPersonID,
                DealerId = client.DealerID,
                ControllerId = client.ControllerID,
                DoneVolume = "0",
                EntryTime = DateTime.Now.ToString("HH:mm:ss"),
                EntryBy = DSetTALRANIA.LoginData.UserId,
                EntryTerminal = DSetTALRANIA.LoginData.TerminalId,
                SaveStatus = "O",
                UserId = DSetTALRANIA.LoginData.UserId,
                NewClientId = ClientID,
                NewInvestorType = client.Nationality,
                NewTradeLimit = "0",
                NewOverLimit = "0",
                Liquidity = "0",
                CurrentRatio = "0",
                Counter = "0",
                TotalCounterSplit = "0",
                OldLot = Qty.ToString(),
                PrevOrderId = "0",
                ComplianceID = client.ComplianceID
            };
            #endregion Send RTOrderSaveDataRequest and insert to Order
            // The frame is sent first and then added to the local Order table through
            // AddDataOrder; the 15 ms sleep blocks the calling thread after every order.
            App.AllComm.SendDataRT(_RTframing.CreateFrame(rtOrderData, 0));
            App.DSetTALRANIA.AddDataOrder(rtOrderData);
            System.Threading.Thread.Sleep(15);
        }

        /// <summary>
        /// Same request as SendOrder except that BoardId is "TN".
        /// </summary>
        public static void SendOrderTN(String ClientID, String BuySell, String StockID, String thePrice, String theQty, String theLimit = "0", String theBal = "0"
            , String OrderExpire = "0", String day = "0")
        {
            S21DSet.ClientRow client = App.DSetTALRANIA.Client.FindByClientID(ClientID);
            if (client == null)
            {
                Message("", "Client not Valid!!!");
                return;
            }

            double Price = doubletryparse(thePrice);
            double Qty = doubletryparse(theQty);
            double tmpTradeLimit = doubletryparse(theLimit);
            double tmpBal = doubletryparse(theBal);

            #region Prepared Request
            RTOrderSaveDataRequest rtOrderData = new RTOrderSaveDataRequest()
            {
                OrderId = "0",
                ClientOrderId = App.ClientOrderId.ToString(),
                MarketOrderId = "0",
                OrderDate = DateTime.Now.Date.ToString("MM/dd/yy"),
                MarketId = "BEJ",
                BoardId = "TN",
                BrokerId = "",
                BuySell = BuySell,
                OrderType = "LO",
                OrderExpire = OrderExpire,
                ExpireTime = GetExpireTime(OrderExpire, day),
                StockId = StockID,
                StockType = "RG",
                StockOptionId = "",
                Scriptless = "1",
                LotInShare = App.GetStockLotSize(StockID).ToString(),
                Advertisement = "0",
                ClientId = ClientID,
                InvestorType = client.Nationality,
                CurrencyId = "IDR",
                CounterpartUserId = "",
                CounterpartInvestorType = client.Nationality,
                OrderPrice = Price.ToString("N0"),
                OrderLot = Qty.ToString("N0"),
                BasketOrder = "0",
                BasketSendTime = "00:00:00",
                OrderStatus = "o",
                TradeLimit = tmpTradeLimit.ToString(),
                StockBalance = tmpBal.ToString(),
                OverLimit = "0",
                Short = "0",
                ClientOfficeId = client.OfficeID,
                SalesId = client.SalesPersonID,
                DealerId = client.DealerID,
                ControllerId = client.ControllerID,
                DoneVolume = "0",
                EntryTime = DateTime.Now.ToString("HH:mm:ss"),
                EntryBy = DSetTALRANIA.LoginData.UserId,
                EntryTerminal = DSetTALRANIA.LoginData.TerminalId,
                SaveStatus = "O",
                UserId = DSetTALRANIA.LoginData.UserId,
                NewClientId = ClientID,
                NewInvestorType = client.Nationality,
                NewTradeLimit = "0",
                NewOverLimit = "0",
                Liquidity = "0",
                CurrentRatio = "0",
                Counter = "0",
                TotalCounterSplit = "0",
                OldLot = Qty.ToString(),
                PrevOrderId = "0",
                ComplianceID = client.ComplianceID
            };
            #endregion Send RTOrderSaveDataRequest and insert to Order
            App.AllComm.SendDataRT(_RTframing.CreateFrame(rtOrderData, 0));
            App.DSetTALRANIA.AddDataOrder(rtOrderData);
            System.Threading.Thread.Sleep(15);
        }

        /// <summary>
        /// Amends an existing order found by OrderID. It regenerates ClientOrderId and adds count,
        /// so several amends sent in the same tenth of a second can still carry different ids.
        /// </summary>
        public static void SendAmendOrder(String OrderID, String NewPrice, String NewQty, String TradeLimit, String Balance, int count = 0)
        {
            GenerateClientOrderID();
            // A DataTable filter string; the first matching row is used, and no match shows a
            // modal message and sends nothing.
            S21DSet.OrderRow[] theRow = (S21DSet.OrderRow[])App.DSetTALRANIA.Order.Select("OrderID = '" + OrderID + "'");
            if (theRow == null || theRow.Length == 0)
            {
                Message("", "Order not Valid!!!");
                return;
            }

            S21DSet.OrderRow selectedOrder = theRow[0];
            S21DSet.ClientRow client = App.DSetTALRANIA.Client.FindByClientID(selectedOrder.ClientID);
            // This fixed compliance value is used only when the order's client is not in the
            // Client table; office, sales, dealer and controller then go out as "".
            string ComplianceID = "123456789054321";

            if (client != null)
            {
                ComplianceID = client.ComplianceID;
            }

            #region Prepared Request
            // Most fields are copied from the stored order. The trade limit is sent only for buys
            // and the stock balance only for sells, each "0" otherwise. SaveStatus is "a" when the
            // stored status is "B" and "A" otherwise, and the expiry is always today at 16:15:00.
            // Liquidity carries GetLiquidity's text, e.g. "50 %", and CurrentRatio comes from
            // GetCurrentRatio with flag 1, which leaves out pending bids.
            RTOrderSaveDataRequest rtOrderData = new RTOrderSaveDataRequest()
            {
                OrderId = selectedOrder.OrderID.ToString(),
                ClientOrderId = (App.ClientOrderId + count).ToString(),
                MarketOrderId = selectedOrder.MarketOrderID,
                OrderDate = DateTime.Now.ToString("MM/dd/yy"),
                MarketId = selectedOrder.MarketID,
                BoardId = selectedOrder.BoardID,
                BrokerId = "",
                BuySell = selectedOrder.BuySell,
                OrderType = "LO",
                OrderExpire = selectedOrder.OrderExpire,
                ExpireTime = GetExpireTime("0", ""),
                StockId = selectedOrder.StockID,
                StockType = "",
                StockOptionId = "",
                Scriptless = "1",
                LotInShare = selectedOrder.LotInShare,
                Advertisement = "0",
                ClientId = selectedOrder.ClientID,
                InvestorType = selectedOrder.InvestorType,
                CurrencyId = "IDR",
                CounterpartUserId = "",
                CounterpartInvestorType = "",
                OrderPrice = NewPrice,
                OrderLot = NewQty,
                BasketOrder = selectedOrder.BasketOrder == "Y" ? "1" : "0",
                BasketSendTime = "00:00:00",
                OrderStatus = selectedOrder.OrderStatus,
                TradeLimit = (selectedOrder.BuySell == "B" ? TradeLimit : "0"),
                StockBalance = (selectedOrder.BuySell == "S" ? Balance : "0"),
                OverLimit = "0",
                Short = "0",
                ClientOfficeId = client != null ? client.OfficeID : "",
                SalesId = client != null ? client.SalesPersonID : "",
                DealerId = client != null ? client.DealerID : "",
                ControllerId = client != null ? client.ControllerID : "",
                DoneVolume = selectedOrder.DoneVolume.ToString(),
                EntryTime = DateTime.Now.ToString("HH:mm:ss"),
                EntryBy = DSetTALRANIA.LoginData.UserId,
                EntryTerminal = DSetTALRANIA.LoginData.TerminalId,
                SaveStatus = selectedOrder.OrderStatus == "B" ? "a" : "A",
                UserId = DSetTALRANIA.LoginData.UserId,
                NewClientId = selectedOrder.ClientID,
                NewInvestorType = client != null ? client.Nationality : selectedOrder.InvestorType,
                NewTradeLimit = TradeLimit,
                NewOverLimit = "0",
                Liquidity = GetLiquidity(selectedOrder.StockID),
                CurrentRatio = GetCurrentRatio(selectedOrder.ClientID, 1).ToString(),
                Counter = "0",
                TotalCounterSplit = "1",
                OldLot = selectedOrder.OrderLot.ToString(),
                PrevOrderId = selectedOrder.OrderID.ToString(),
                ComplianceID = ComplianceID
            };
            #endregion Send RTOrderSaveDataRequest and insert to Order
            // The local row is marked "A" and committed before the frame is sent, so the table
            // shows an amend in progress even if the send fails.
            selectedOrder.OrderStatus = "A";
            selectedOrder.LastUpdate = DateTime.Now.ToString("HH:mm:ss");
            App.DSetTALRANIA.Order.AcceptChanges();
            byte[] pus = _RTframing.CreateFrame(rtOrderData, 0);
            App.AllComm.SendDataRT(pus);
            App.DSetTALRANIA.AddDataOrder(rtOrderData);
        }

        /// <summary>
        /// Sends an advertisement order: BoardId "NG" with Advertisement "1", day expiry, the limit
        /// and balance text passed through unparsed, and the stock's liquidity percentage.
        /// </summary>
        public static void SendOrderAdv(String ClientID, String BuySell, String StockID, String thePrice, String theQty, String theLimit = "0", String theBal = "0")
        {
            S21DSet.ClientRow client = App.DSetTALRANIA.Client.FindByClientID(ClientID);
            if (client == null)
            {
                Message("", "Client not Valid!!!");
                return;
            }

            double Price = doubletryparse(thePrice);
            double Qty = doubletryparse(theQty);
            #region Prepared Request
            RTOrderSaveDataRequest rtOrderData = new RTOrderSaveDataRequest()
            {
                OrderId = "0",
                ClientOrderId = App.ClientOrderId.ToString(),
                MarketOrderId = "0",
                OrderDate = DateTime.Now.Date.ToString("MM/dd/yy"),
                MarketId = "BEJ",
                BoardId = "NG",
                BrokerId = "",
                BuySell = BuySell,
                OrderType = "LO",
                OrderExpire = "0",
                ExpireTime = GetExpireTime("0", ""),
                StockId = StockID,
                StockType = "RG",
                StockOptionId = "",
                Scriptless = "1",
                LotInShare = App.GetStockLotSize(StockID).ToString(),
                Advertisement = "1",
                ClientId = ClientID,
                InvestorType = client.Nationality,
                CurrencyId = "IDR",
                CounterpartUserId = "",
                CounterpartInvestorType = client.Nationality,
                OrderPrice = Price.ToString("N0"),
                OrderLot = Qty.ToString("N0"),
                BasketOrder = "0",
                BasketSendTime = "00:00:00",
                OrderStatus = "o",
                TradeLimit = theLimit,
                StockBalance = theBal,
                OverLimit = "0",
                Short = "0",
                ClientOfficeId = client.OfficeID,
                SalesId = client.SalesPersonID,
                DealerId = client.DealerID,
                ControllerId = client.ControllerID,
                DoneVolume = "0",
                EntryTime = DateTime.Now.ToString("HH:mm:ss"),
                EntryBy = DSetTALRANIA.LoginData.UserId,
                EntryTerminal = DSetTALRANIA.LoginData.TerminalId,
                SaveStatus = "O",
                UserId = DSetTALRANIA.LoginData.UserId,
                NewClientId = ClientID,
                NewInvestorType = client.Nationality,
                NewTradeLimit = "0",
                NewOverLimit = "0",
                Liquidity = GetLiquidity(StockID),
                CurrentRatio = "0",
                Counter = "0",
                TotalCounterSplit = "0",
                OldLot = Qty.ToString("N0"),
                PrevOrderId = "0",
                ComplianceID = client.ComplianceID
            };
            #endregion Send RTOrderSaveDataRequest and insert to Order
            App.AllComm.SendDataRT(_RTframing.CreateFrame(rtOrderData, 0));
            App.DSetTALRANIA.AddDataOrder(rtOrderData);
            System.Threading.Thread.Sleep(15);
        }

        /// <summary>
        /// Sends a negotiated-board ("NG") order with Advertisement "0". The quantity is passed as
        /// a share count in theShare and sent in the OrderLot field, and Counter and
        /// TotalCounterSplit are both "1".
        /// </summary>
        public static void SendOrderNG(String ClientID, String BuySell, String StockID, String thePrice, String theShare, bool? chkAutoConfirm, bool? chkFop, String Settle, String theLimit = "0", String theBal = "0")
        {
            S21DSet.ClientRow client = App.DSetTALRANIA.Client.FindByClientID(ClientID);
            if (client == null)
            {
                Message("", "Client not Valid!!!");
                return;
            }

            double Price = doubletryparse(thePrice);
            double Share = doubletryparse(theShare);

            #region Prepared Request
            RTOrderSaveDataRequest rtOrderData = new RTOrderSaveDataRequest()
            {
                OrderId = "0",
                ClientOrderId = App.ClientOrderId.ToString(),
                MarketOrderId = "0",
                OrderDate = DateTime.Now.Date.ToString("MM/dd/yy"),
                MarketId = "BEJ",
                BoardId = "NG",
                BrokerId = "",
                BuySell = BuySell,
                OrderType = "LO",
                OrderExpire = "0",
                ExpireTime = GetExpireTime("0", ""),
                StockId = StockID,
                StockType = "RG",
                StockOptionId = "",
                Scriptless = "1",
                LotInShare = App.GetStockLotSize(StockID).ToString(),
                Advertisement = "0",
                ClientId = ClientID,
                InvestorType = client.Nationality,
                CurrencyId = "IDR",
                CounterpartUserId = "",
                CounterpartInvestorType = client.Nationality,
                OrderPrice = Price.ToString("N0"),
                OrderLot = Share.ToString("N0"),
                BasketOrder = "0",
                BasketSendTime = "00:00:00",
                OrderStatus = "o",
                TradeLimit = theLimit,
                StockBalance = theBal,
                OverLimit = "0",
                Short = "0",
                ClientOfficeId = client.OfficeID,
                SalesId = client.SalesPersonID,
                DealerId = client.DealerID,
                ControllerId = client.ControllerID,
                DoneVolume = "0",
                EntryTime = DateTime.Now.ToString("HH:mm:ss"),
                EntryBy = DSetTALRANIA.LoginData.UserId,
                EntryTerminal = DSetTALRANIA.LoginData.TerminalId,
                SaveStatus = "O",
                UserId = DSetTALRANIA.LoginData.UserId,
                NewClientId = ClientID,
                NewInvestorType = client.Nationality,
                NewTradeLimit = "0",
                NewOverLimit = "0",
                Liquidity =  GetLiquidity(StockID),
                CurrentRatio = "0",
                Counter = "1",
                TotalCounterSplit = "1",
                OldLot = Share.ToString("N0"),
                PrevOrderId = "0",
                ComplianceID = client.ComplianceID,
                ExecInst = ""
            };
            // With auto-confirm checked, "*" is appended to NewClientId; null or false leaves it
            // unchanged.
            if (chkAutoConfirm == true)
                rtOrderData.NewClientId += "*";

            if(chkFop == true)
                rtOrderData.ExecInst = "FOP:" + Settle;
            else
                rtOrderData.ExecInst = "VP:" + Settle;
            rtOrderData.ExecInst = "";


            #endregion Send RTOrderSaveDataRequest and insert to Order
            App.AllComm.SendDataRT(_RTframing.CreateFrame(rtOrderData, 0));
            App.DSetTALRANIA.AddDataOrder(rtOrderData);
            System.Threading.Thread.Sleep(15);
        }
        #endregion Order

        #region WithdrawOrder

        /// <summary>
        /// Withdraws the first order whose OrderID matches. The local row is marked "w", deselected
        /// and committed, then the withdraw frame is sent; an unknown OrderID does nothing and
        /// reports nothing.
        /// </summary>
        public static void SendWithdrawOrder(String OrderID)
        {
          
            S21DSet.OrderRow[] theRow = (S21DSet.OrderRow[])App.DSetTALRANIA.Order.Select("OrderID = '" + OrderID + "'");
            if (theRow != null && theRow.Length != 0)
            {
                RTOrderWithdrawData withdrawData = new RTOrderWithdrawData();
                withdrawData.OrderId = OrderID;
                // The request carries the order's status from before it is overwritten with "w" a
                // few lines below.
                withdrawData.Status = theRow[0].OrderStatus;
                withdrawData.UserId = DSetTALRANIA.LoginData.UserId;
                withdrawData.TerminalId = DSetTALRANIA.LoginData.TerminalId;
                List<RTData> withdrawDataToSends = new List<RTData>();
                withdrawDataToSends.Add(withdrawData);
                theRow[0].OrderStatus = "w";
                theRow[0].Selected = false;
                App.DSetTALRANIA.Order.AcceptChanges();
                for (int i = 0; i < withdrawDataToSends.Count; i++)
                    App.AllComm.SendDataRT(_RTframing.CreateFrame(withdrawDataToSends[i], 0));
            }
           
        }

        /// <summary>
        /// Requests every order visible to the logged-in user, passing StatusUser as the status
        /// argument.
        /// </summary>
        public static void RequestAllOrder()
        {
            if (RTradeComm == null)
            {
                return;
            }
            App.RTradeComm.RequestAllOrder(DSetTALRANIA.LoginData.UserId, StatusUser);
        }

        /// <summary>
        /// The MI request takes the user id and three literal arguments, passed as they stand.
        /// </summary>
        public static void RequestAllRTTradeData()
        {
            if (DSetTALRANIA == null)
            {
                return;
            }
            App.MInfoComm.RequestAllRTTradeData(DSetTALRANIA.LoginData.UserId, "4", "", "0");
        }

        /// <summary>
        /// The user's sales, dealer and controller flags default to "0" when the RTUser row is
        /// missing. No request is sent for a client that is not in the Client table.
        /// </summary>
        public static void RequestClientCash(String ClientID)
        {
            String oAsSales = "0";
            String oAsDealer = "0";
            String oAsController = "0";

            S21DSet.RTUserRow user = App.DSetTALRANIA.RTUser.FindByUserID(DSetTALRANIA.LoginData.UserId);

            if (user != null)
            {
                oAsSales = user.AsSales;
                oAsDealer = user.AsDealer;
                oAsController = user.AsController;
            }
            S21DSet.ClientRow client = App.DSetTALRANIA.Client.FindByClientID(ClientID);
            if (client != null)
                App.RTradeComm.RequestClientPositionPortfolio(DateTime.Now.ToString("MM/dd/yy"), DSetTALRANIA.LoginData.UserId, oAsSales, oAsDealer, oAsController, "0", "0", client.ClientID, client.OfficeID);
        }

        public static void RequestClientPortfolioDetail(String ClientID)
        {
            App.RTradeComm.RequestClientPortfolioDetail(DateTime.Now, ClientID);
        }

        /// <summary>
        /// Each call creates its own framing object and sends through the RT handler's socket.
        /// </summary>
        public static void RequestCurrentRatio(String ClientID)
        {
            RTCurrentRatioRequest ratioRequest = new RTCurrentRatioRequest();
            ratioRequest.ClientID = ClientID;
            RemoteTradingFraming _rtFram = new RemoteTradingFraming();
            App.RTradeComm.ClientSocket.SendDataRT(_rtFram.CreateFrame(ratioRequest, 0));
        }

        /// <summary>
        /// Sends the withdrawal amount as given, with liquidity fixed at "0".
        /// </summary>
        public static void RequestPotentialRatio(String ClientID, String WithdrawCash)
        {
            RTPotentialRatioRequest ratioRequest = new RTPotentialRatioRequest();
            ratioRequest.ClientID = ClientID;
            ratioRequest.Withdraw = WithdrawCash;
            ratioRequest.Liquidity = "0";
            RemoteTradingFraming _rtFram = new RemoteTradingFraming();
            App.RTradeComm.ClientSocket.SendDataRT(_rtFram.CreateFrame(ratioRequest, 0));

        }

        /// <summary>
        /// Sends an HTTP HEAD request and returns true only for status 200. Non-success statuses
        /// make GetResponse throw a WebException, and every exception, including a bad URL, gives
        /// false.
        /// </summary>
        public static bool RemoteFileExists(string url)
        {
            try
            {
                // Creating the HttpWebRequest
                HttpWebRequest request = WebRequest.Create(url) as HttpWebRequest;
                // Setting the Request method HEAD, you can also use GET too.
                request.Method = "HEAD";
                // Getting the Web Response.
                HttpWebResponse response = request.GetResponse() as HttpWebResponse;
                // Returns TRUE if the Status code == 200
                HttpStatusCode status = response.StatusCode;
                response.Close();
                return (status == HttpStatusCode.OK);
            }
            catch
            {
                // Any exception will returns false.
                return false;
            }
        }
        #endregion


        #region Handy Method
        /// <summary>
        /// Replaces any existing sort with one on the chosen column's SortMemberPath and shows the
        /// sort arrow on that column alone. A columnIndex outside Columns throws.
        /// </summary>
        public static void SortDataGrid(DataGrid dataGrid, int columnIndex = 0, ListSortDirection sortDirection = ListSortDirection.Ascending)
        {
            var column = dataGrid.Columns[columnIndex];

            // Clear current sort descriptions
            dataGrid.Items.SortDescriptions.Clear();

            // Add the new sort description
            dataGrid.Items.SortDescriptions.Add(new SortDescription(column.SortMemberPath, sortDirection));

            // Apply sort
            foreach (var col in dataGrid.Columns)
            {
                col.SortDirection = null;
            }
            column.SortDirection = sortDirection;

            // Refresh items to display sort
            dataGrid.Items.Refresh();
        }

        /// <summary>
        /// Shows a topmost modal notification. ShowDialog runs a nested message loop, so the core
        /// timer keeps ticking while the box is open and the caller resumes only after it closes.
        /// </summary>
        public static void Message(String theTittle, String theMessage, bool timer = false)
        {
            NotifikasiGeneral notif = new NotifikasiGeneral();
            notif.SetMessage(theTittle, theMessage,timer);
            notif.Topmost = true;
            notif.ShowDialog();
        }



        #endregion Handy Method
        /// <summary>
        /// The 100 ms core timer; a DispatcherTimer ticks on the UI thread, so every queue drain
        /// and state change runs there.
        /// </summary>
        DispatcherTimer tmrCoreProcess = new DispatcherTimer();
        /// <summary>
        /// Shared framing instance used by the order, amend and withdraw senders; Relogin and the
        /// ratio requests create their own.
        /// </summary>
        static TALRANIA.ProtocolFraming.RemoteTrading.RemoteTradingFraming _RTframing = new RemoteTradingFraming();
        #region AppEvents
        /// <summary>
        /// Startup order: assets and culture first, then the first Connect, then the order and
        /// portfolio tables are cleared before the timer starts. The dataset events are hooked next
        /// and the login window is shown last.
        /// </summary>
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            InitializeStaticAssets();
            InitializingConnection();
            ClearDataSets();
            tmrCoreProcess.Interval = new TimeSpan(0, 0, 0, 0, 100);
            tmrCoreProcess.Tick += TmrCoreProcess_Tick;
            tmrCoreProcess.Start();
            App.DSetTALRANIA.OnOneDataLiveTrade += DSetTALRANIA_OnOneDataLiveTrade;
            App.DSetTALRANIA.OnMessage += DSetTALRANIA_OnMessage;
            Login theLogin = new Login();
            theLogin.Show();
        }



        /// <summary>
        /// Routes server text messages. Anything containing "nego" in any case is dropped first.
        /// Not-logged-on texts trigger Relogin, "[999]" ends the program, and PASSWORD replies are
        /// shown only while a change is pending. Any other non-empty text is shown in a modal box.
        /// </summary>
        private void DSetTALRANIA_OnMessage(object sender, RTMessageEventArgs e)
        {
            if (e.Message.ToLower().Contains("nego"))
                return;
            String message = e.Message;
            if (message.Length > 0 && !string.IsNullOrEmpty(message))
            {
                // Both not-logged-on texts lead to a fresh logon with the stored credentials
                // instead of a message.
                if (message.Contains("You are not logged on to this server."))
                {
                    App.Relogin();
                }
                else if (message.Contains("You still not login"))
                {
                    App.Relogin();
                }
                else if (message.Contains("[999]"))
                {
                    // The socket is closed before the message is shown, and ProgramState changes
                    // only after the modal box closes, so the eStStop shutdown on the next tick
                    // follows the user's acknowledgement.
                    App.AllComm.Disconnect();
                    App.AllComm.Dispose();
                    App.Message("", message);
                    App.ProgramState = eProgramState.eStStop;
                }
                else if (message.ToUpper().Contains("PASSWORD"))
                {
                    // A PASSWORD reply that arrives while no change is pending is ignored without
                    // showing anything.
                    if (App.isChangePass == true)
                    {
                        App.isChangePass = false;
                        if (message.ToUpper().Contains("SUCCESS"))
                        {
                            App.DSetTALRANIA.LoginData.Password = App.NewPass;
                            App.NewPass = "";
                        }
                        App.Message("", message);
                    }
                }
                else
                {
                    App.Message("", message);
                }
            }
        }
        
        /// <summary>
        /// Runs every 100 ms on the UI thread and does one step of the eProgramState machine; the
        /// eStConnecting step advances to eStLogin once WaitToConnect reports a link.
        /// </summary>
        private void TmrCoreProcess_Tick(object sender, EventArgs e)
        {
            switch (ProgramState)
            {
                case eProgramState.eStStart:
                    ProgramState = eProgramState.eStConnecting;
                    break;
                case eProgramState.eStConnecting:
                    if (App.WaitToConnect())
                    {
                        ProgramState = eProgramState.eStLogin;
                    }
                    break;
                case eProgramState.eStLogin:
                    // In the login state only the RT and MI command queues are drained; market
                    // data waits until eStRun.
                    App.ProcessQueueRtMi();
                    break;
                case eProgramState.eStRun:
                    // Datafeed queues are drained before the command queues, then the link check
                    // runs.
                    App.ProcessQueueDatafeed();
                    App.ProcessQueueRtMi();
                    // A link that stays down for RetryPeriod moves to the other server, and on
                    // again each RetryPeriod while it finds none; OnConnected then logs on again.
                    if (AllComm.Connected)
                        lastConnectTime = DateTime.Now;
                    else if (DateTime.Now - lastConnectTime > RetryPeriod)
                    {
                        App.ChangeServer();
                        lastConnectTime = DateTime.Now;
                    }
                    break;
                case eProgramState.eStStop:
                    // The socket is closed and disposed before DestroyStaticAssets disposes the
                    // handlers; stopping the timer prevents a second eStStop pass during shutdown.
                    App.AllComm.Disconnect();
                    App.AllComm.Dispose();
                    App.DestroyStaticAssets();
                    // Close Request
                    tmrCoreProcess.Stop();
                    App.Current.Shutdown();
                    break;
                default:
                    break;
            }
        }


        #endregion AppEvents

        #region SmartOrder

        /// <summary>
        /// Finds the client's priority-1 auto-split row and returns every row that shares its
        /// GroupID, rows of other clients included; returns null when the client has no priority-1
        /// row or the group is empty.
        /// </summary>
        public static S21DSet.ClientAutoSplitRow[] GetClientAutoSplit(string ClientID)
        {
            S21DSet.ClientAutoSplitRow[] splits = (S21DSet.ClientAutoSplitRow[])DSetTALRANIA.ClientAutoSplit.Select("ClientID = '" + ClientID + "' and Priority ='1'");
            if (splits != null && splits.Length != 0)
            {
                string GroupID = splits[0].GroupID;
                S21DSet.ClientAutoSplitRow[] splitsBuy = (S21DSet.ClientAutoSplitRow[])DSetTALRANIA.ClientAutoSplit.Select("GroupID ='" + GroupID + "'");
                if (splitsBuy != null && splitsBuy.Length != 0)
                {
                    return splitsBuy;
                }
            }
            return null;
        }

        /// <summary>
        /// Sums the unfilled value of a client's open orders on one stock: price × (volume − done
        /// volume) for each row with status "O" or "P" that is not a sell. Price 1000, volume 500
        /// and done 200 add 300,000.
        /// </summary>
        public static double getBidAmount(string ClientID, string StockID)
        {
            double Sum = 0.0;
            S21DSet.OrderRow[] tmpRow = (S21DSet.OrderRow[])DSetTALRANIA.Order.Select("ClientID = '" + ClientID + "' and StockID = '" + StockID + "'");
            if (tmpRow != null && tmpRow.Length != 0)
            {
                foreach (var row in tmpRow)
                {
                    if (row.BuySell == "S") continue;
                    if (row.OrderStatus == "O" || row.OrderStatus == "P")
                        Sum += (row.OrderPrice * (row.OrderVolume - row.DoneVolume));
                }
            }
            return Sum;
        }

        /// <summary>
        /// Returns the client's ratio of net cash need to stock liquidation value, in percent. It
        /// is 0 when the client has no cash margin or the need is not positive, and with no stock
        /// value it is 0 or 99.99 depending on the cash balance. Flag 2 adds pending bids weighted
        /// by each stock's liquidity; any other flag leaves them out.
        /// </summary>
        public static double GetCurrentRatio(string ClientID, int flag, double PotensialBid = 0.0)
        {
            double CurrentRatio = 0;
            double myCashMargin = 0.0;
            S21DSet.ClientRow trowForMargin = DSetTALRANIA.Client.FindByClientID(ClientID);
            if (trowForMargin != null)
                myCashMargin = doubletryparse(trowForMargin.CashMargin);


            double Ctotal = 0;
            double Cend = 0;
            S21DSet.Client_CashRow trowCash = DSetTALRANIA.Client_Cash.FindByClientID(ClientID);
            if (trowCash != null)
            {
                // Cend is the cash balance: deposit + AC + sell − buy.
                Cend = trowCash.Deposit + trowCash.AC + trowCash.Sell - trowCash.Buy;

                // For a margin client, Ctotal = buy + PotensialBid − sell − deposit − AC +
                // interest. Buy 10,000,000, sell 2,000,000 and deposit 3,000,000 give 5,000,000;
                // against a stock value of 20,000,000 the ratio is 25.
                Ctotal = ((myCashMargin == 0.0) ? 0.0
                    :
                        trowCash.Buy + PotensialBid
                        - trowCash.Sell
                        - trowCash.Deposit
                        - trowCash.AC
                        + trowCash.Interest);
            }

            double Stot = 0;
            S21DSet.Client_StockRow[] dtStockNet = (S21DSet.Client_StockRow[])DSetTALRANIA.Client_Stock.Select("ClientID = '" + ClientID + "'");
            if (dtStockNet != null)
            {
                for (int i = 0; i < dtStockNet.Length; i++)
                {
                    double liquidity = 0;
                    double tpotential = 0.0;
                    liquidity = doubletryparse(dtStockNet[i].Liquidity);
                    // Pending bids count only for stocks the client already holds in Client_Stock,
                    // each scaled by that stock's liquidity.
                    if (flag == 2)
                        tpotential = getBidAmount(ClientID, dtStockNet[i].StockID) * liquidity;
                    Stot += dtStockNet[i].LqValue + tpotential;
                }
            }
            // With no stock value, a non-negative cash balance gives 0 and a negative one gives
            // the 99.99 ceiling.
            if (Stot == 0)
            {
                CurrentRatio = (Cend >= 0 ? 0 : 99.99);
            }
            else
            {
                CurrentRatio = (Ctotal / Stot <= 0 ? 0 : (Ctotal / Stot) * 100);
            }
            return CurrentRatio;
        }
        /// <summary>
        /// True only when the text parses to a negative number; text that does not parse counts as
        /// 0 and gives false.
        /// </summary>
        public static bool absolute(string data)
        {
            Double result = doubletryparse(data);
            if (result < 0)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Rounds a price down to the step of its price band. Walking from the last row to the
        /// first, the first row with PriceFrom below Price supplies PriceFrom + floor((Price −
        /// PriceFrom) / Fraksi) × Fraksi. With rows (0,1), (200,2), (500,5), price 513 gives 510
        /// and 500 gives 500 via the 200 band. A price of 0 or less, or an empty table, is returned
        /// unchanged.
        /// </summary>
        public static double FloorPriceFraksi(double Price)
        {
            S21DSet.PriceFraksiRow[] theRows = (S21DSet.PriceFraksiRow[])DSetTALRANIA.PriceFraksi.Select("PriceFrom >= 0");
            if (theRows != null && theRows.Length != 0)
            {
                double value = 0;
                // The backward walk gives the right band only if Select returns rows in ascending
                // PriceFrom; GetPriceFraksi below relies on the same order.
                for(int i = theRows.Length - 1; i >= 0; i--)
                {
                    if(Price > theRows[i].PriceFrom)
                    {
                        value = Price - theRows[i].PriceFrom;
                        int factor =  (int)(value / theRows[i].Fraksi);
                        value = theRows[i].PriceFrom + factor * theRows[i].Fraksi;
                        return value;
                    }
                }
            }
            return Price;
        }

        /// <summary>
        /// Returns the price step for a price: the Fraksi of the last band whose PriceFrom is at or
        /// below Price. With rows (0,1), (200,2), (500,5), 500 gives 5 and 499 gives 2.
        /// </summary>
        public static double GetPriceFraksi(double Price)
        {
            DSetTALRANIA.PriceFraksi.DefaultView.Sort = "PriceFrom";
            S21DSet.PriceFraksiRow[] theRows = (S21DSet.PriceFraksiRow[])DSetTALRANIA.PriceFraksi.Select("PriceFrom >= 0");
            if (theRows != null && theRows.Length != 0)
            {
                for(int i = theRows.Length - 1; i >= 0; i--)
                {
                    if(Price >= theRows[i].PriceFrom)
                    {
                        return theRows[i].Fraksi;
                    }
                }
            }
            return Price;
        }
        /// <summary>
        /// Maps a UI price label to a datafeed reference string "Q.&lt;stock&gt;.&lt;field&gt;"
        /// that parsingCode can turn back into text; an unrecognized label gives "0".
        /// </summary>
        public static string GetQuote(string stockID, string Quote)
        {
            string tmpDataFeedStr = "0";

            switch (Quote)
            {
                case "Best Offer"   : tmpDataFeedStr = "Q." + stockID + ".39" ; break;
                case "1 Step Up"    : tmpDataFeedStr = "Q." + stockID + ".311"; break;
                case "2 Step Up"    : tmpDataFeedStr = "Q." + stockID + ".312"; break;
                case "3 Step Up"    : tmpDataFeedStr = "Q." + stockID + ".313"; break;
                case "4 Step Up"    : tmpDataFeedStr = "Q." + stockID + ".314"; break;
                case "5 Step Up"    : tmpDataFeedStr = "Q." + stockID + ".315"; break;
                case "Best Bid"     : tmpDataFeedStr = "Q." + stockID + ".24"; break;
                case "1 Step Below" : tmpDataFeedStr = "Q." + stockID + ".301"; break;
                case "2 Step Below" : tmpDataFeedStr = "Q." + stockID + ".302"; break;
                case "3 Step Below" : tmpDataFeedStr = "Q." + stockID + ".303"; break;
                case "4 Step Below" : tmpDataFeedStr = "Q." + stockID + ".304"; break;
                case "5 Step Below" : tmpDataFeedStr = "Q." + stockID + ".305"; break;
                default: break;
            }

            return tmpDataFeedStr;
        }


        /// <summary>
        /// Turns a rule operand back into readable text. "Q." references are matched by substring
        /// in the order written, and the first hit wins; the test runs over the whole string, stock
        /// code included. "CO." ".DONE" codes, "TM" times and the auto-close markers are handled
        /// next, any other text comes back as it is, and null or "" gives "Null".
        /// </summary>
        public static string parsingCode(string code)
        {
            if (String.IsNullOrEmpty(code))
                return "Null";
            String parsedCode = code;
            if (code.Contains("Q."))
            {
                if (code.Contains("301"))
                    parsedCode = "Best Bid down 1 step";
                else if (code.Contains("302"))
                    parsedCode = "Best Bid down 2 step";
                else if (code.Contains("303"))
                    parsedCode = "Best Bid down 3 step";
                else if (code.Contains("304"))
                    parsedCode = "Best Bid down 4 step";
                else if (code.Contains("305"))
                    parsedCode = "Best Bid down 5 step";
                else if (code.Contains("24"))
                    parsedCode = "Best Bid";
                else if (code.Contains("39"))
                    parsedCode = "Best Offer";
                else if (code.Contains("42"))
                    parsedCode = "High Offer Price";
                else if (code.Contains("311"))
                    parsedCode = "Best Offer up 1 step";
                else if (code.Contains("312"))
                    parsedCode = "Best Offer up 2 step";
                else if (code.Contains("313"))
                    parsedCode = "Best Offer up 3 step";
                else if (code.Contains("314"))
                    parsedCode = "Best Offer up 4 step";
                else if (code.Contains("315"))
                    parsedCode = "Best Offer up 5 step";
                else if (code.Contains("56"))
                    parsedCode = "Last Trade Price";
            }
            else if (code.Contains("CO."))
            {
                if (code.Contains(".DONE"))
                    parsedCode = "Done Volume";
            }
            else if (code.Contains("TM"))
            {
                // The last six characters are read as hhmmss, so "TM093000" gives "Time >
                // 09:30:00".
                parsedCode = "Time > " + code.Substring(code.Length - 6, 2) + ":" + code.Substring(code.Length - 4, 2) + ":" + code.Substring(code.Length - 2, 2);
            }
            else if (code.Contains(".ACBUY"))
            {
                parsedCode = "AutoClose Buy";
            }
            else if (code.Contains(".ACSELL"))
            {
                parsedCode = "AutoClose Sell";
            }
            return parsedCode;
        }

        /// <summary>
        /// Renders a rule expression as text. It splits at the first "&amp;&amp;" and renders both
        /// sides recursively, so "A&gt;1&amp;&amp;B&lt;2" becomes the two parts joined by " and ".
        /// A single comparison is rendered at its '&gt;' or '&lt;'. A rule with neither operator
        /// gives "", and null or "" gives "Null Rule".
        /// </summary>
        public static string parsingRule(string rule)
        {
            if (string.IsNullOrEmpty(rule))
                return "Null Rule";

            String parsedRule = "";
            String rule1 = "";
            String rule2 = "";

            // The index must be above 0, so a rule that starts with "&&" is not split.
            int indexAndand = rule.IndexOf("&&");
            if (indexAndand > 0)
            {
                rule1 = rule.Substring(0, indexAndand);
                rule2 = rule.Substring(indexAndand + 2, rule.Length - (indexAndand + 2));
                parsedRule = parsingRule(rule1) + " and " + parsingRule(rule2);
            }
            else
            {
                // A "TM" left side passes the whole rule to parsingCode, so "TM>093000" becomes
                // "Time > 09:30:00". Other rules render the left side and keep the text between
                // the first and second '>'.
                string[] parsedcode = rule.Split(new char[] { '>' });
                if (parsedcode.Length > 1)
                    if (parsedcode[0] == "TM")
                        parsedRule = parsingCode(rule);
                    else
                        parsedRule = parsingCode(parsedcode[0]) + "> " + parsedcode[1];
                // If the rule also contains '<', this result replaces the '>' rendering.
                parsedcode = rule.Split(new char[] { '<' });
                if (parsedcode.Length > 1)
                    parsedRule = parsingCode(parsedcode[0]) + "< " + parsedcode[1];
            }
            return parsedRule;
        }

        /// <summary>
        /// Sends a conditional order definition as one UTF-8 message on the Arm channel. Every
        /// field, the last one included, is followed by a U+0002 separator, and the good-till date
        /// is Calculatedate(GTC) at 16:00:00, where the default "1" means today.
        /// </summary>
        public static void sendSmartOrder(String rule, String client, String clientOrderID, String stock, String OrderQty, String Price, bool isBuy, String Botname, String GTC = "1")
        {

            DateTime newdate = Calculatedate(GTC);
            // "MMM" takes the current culture's month abbreviation.
            string tmpGoodTillDate = newdate.ToString("dd-MMM-yyyy") + " 16:00:00";
            StringBuilder Msg = new StringBuilder();
            Msg.Append("CreateBot\u0002");
            Msg.Append("0\u0002");
            Msg.Append(Botname + "\u0002");
            Msg.Append(client + "\u0002");
            Msg.Append(clientOrderID + "\u0002");
            Msg.Append("0\u0002");
            Msg.Append(stock + "\u0002");
            // Direction goes out as "B" or "S", followed by the rule text exactly as the caller
            // passes it.
            Msg.Append((isBuy ? "B" : "S") + "\u0002");
            Msg.Append(rule + "\u0002");

            Msg.Append(Price + "\u0002");
            Msg.Append(OrderQty + "\u0002");
            // The user id is upper-cased before sending, unlike the other fields, which go out as
            // given.
            Msg.Append(DSetTALRANIA.LoginData.UserId.ToUpper() + "\u0002");
            Msg.Append(tmpGoodTillDate + "\u0002");
            AllComm.SendDataArm(Encoding.UTF8.GetBytes(Msg.ToString()));
        }
        #endregion SmartOrder
    }
}
