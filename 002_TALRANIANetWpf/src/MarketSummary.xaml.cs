/*
 * Shows a window of Frequency, Value and Volume figures fetched from the server at Intraday.Url,
 * one request per group and board, with each group also showing a three-board total and a total
 * without RG. Twelve requests start when the window loads, and the three ORDI requests follow from
 * the pre-opening handlers. Each reply goes to a matching Result method that stores it in its own
 * DataItem field, writes its cells as whole numbers and recomputes its group's totals from that
 * group's three fields. Because the totals read fields that other replies fill, they grow as
 * replies arrive and are complete only once the group's last reply is in. The ORDI handlers also
 * add the stored pre-opening figures to their own, which is why those requests wait for the
 * pre-opening replies.
 */
#pragma warning disable 1591

namespace TALRANIA.Net.Wpf {
    using System.CodeDom.Compiler;
    using System.Runtime.CompilerServices;
    using System.Windows;
    using System.Windows.Automation;
    using System.Windows.Controls;
    using System.Windows.Ink;
    using System.Windows.Input;
    using System.Windows.Markup;
    using System.Windows.Media.Animation;

    /// <summary>
    /// Logic for MarketSummary.xaml
    /// </summary>
    public partial class MarketSummary : Window
    {
        #region Ordi
        /// <summary>
        /// One board's figures for one group, used both as the reply payload and as the stored
        /// state that the totals are summed from.
        /// </summary>
        public class DataItem
        {
            /// <summary>
            /// All three properties default to zero on a new instance, and the total formulas rely
            /// on that, since a board whose reply has not arrived yet adds nothing to a sum.
            /// </summary>
            public double Value { get; set; }
            public double Volume { get; set; }
            public double Frequency { get; set; }
        }

        /// <summary>
        /// The reply type each request is started with; the handlers only ever read its data
        /// member.
        /// </summary>
        public class MarketSum
        {
            public bool success { get; set; }

            /// <summary>
            /// Every handler dereferences this without a check once the reply itself is non-null,
            /// so a reply that arrives must carry it.
            /// </summary>
            public DataItem data { get; set; }

            public string message { get; set; }
        }


        /// <summary>
        /// Regular-board figures per board, stored with the pre-opening figures already added, so
        /// that each ORDI handler can rebuild the ORDI totals from all three boards.
        /// </summary>
        DataItem OrdiRG = new DataItem();
        DataItem OrdiNG = new DataItem();
        DataItem OrdiTN = new DataItem();

        /// <summary>
        /// Pre-opening figures per board, filled by the PreOp handlers and read again by the
        /// matching ORDI handler, which adds them to its own reply.
        /// </summary>
        DataItem PreOpRG = new DataItem();
        DataItem PreOpNG = new DataItem();
        DataItem PreOpTN = new DataItem();

        /// <summary>
        /// Stored WARI figures per board, kept only so that each WARI handler can recompute the
        /// WARI totals.
        /// </summary>
        DataItem WarRG = new DataItem();
        DataItem WarNG = new DataItem();
        DataItem WarTN = new DataItem();

        /// <summary>
        /// Stored MUTI figures per board, read by all three MUTI handlers when they rebuild the
        /// MUTI totals.
        /// </summary>
        DataItem MutiRG = new DataItem();
        DataItem MutiNG = new DataItem();
        DataItem MutiTN = new DataItem();

        /// <summary>
        /// Stored ACCEL figures per board, read by all three ACCEL handlers when they rebuild the
        /// ACCEL totals.
        /// </summary>
        DataItem AccRG = new DataItem();
        DataItem AccNG = new DataItem();
        DataItem AccTN = new DataItem();

        /// <summary>
        /// Builds the window only; no data is requested until the Loaded event runs Window_Loaded.
        /// </summary>
        public MarketSummary()
        {
            // Creates the named elements from the XAML, which every Result method writes into, so
            // it has to run before any reply is handled.
            InitializeComponent();

        }

        /// <summary>
        /// Lets the user drag the window around by pressing the mouse anywhere on it.
        /// </summary>
        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove throws unless the left button is down, so other buttons are ignored here.
            if (e.LeftButton == MouseButtonState.Pressed)
                this.DragMove();
        }



        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The requests are started back to back without waiting; each result handler fills
            // its own cells when its response comes back, in no fixed order. The regular-board
            // requests add the pre-opening figures, so each is started by the handler of its
            // pre-opening reply.
            RequestPreOpRG();
            RequestPreOpTN();
            RequestPreOpNG();

            // These nine requests do not depend on the pre-opening figures, so their replies can
            // come back in any order relative to the pre-opening ones.
            RequestWariRG();
            RequestWariTN();
            RequestWariNG();
            RequestMutiRG();
            RequestMutiTN();
            RequestMutiNG();
            RequestAccRG();
            RequestAccTN();
            RequestAccNG();
        }


        #region PreOp RG 
        /// <summary>
        /// Requests the pre-opening figures for the RG board; ResultPreOpRG handles the reply.
        /// </summary>
        private void RequestPreOpRG()
        {
            // The index query parameter is the only thing that selects which figures come back;
            // PREOP is paired with the RG cells and PREOP_TN and PREOP_NG with the other two
            // boards.
            string url = Intraday.Url + "/WebConsole/Intraday/IndexQuote2?index=PREOP";

            // Any exception from creating or starting the request is swallowed here, so the window
            // still opens and only this request's cells stay as they were.
            try
            {

                // A separate state object is created for each request, so each reply is handed to
                // its own Result method.
                Intraday.HttpWebRequestState<MarketSum> webState = new Intraday.HttpWebRequestState<MarketSum>();
                // Sent as a GET with an empty JSON object body and a JSON content type;
                // ResultPreOpRG is passed as the callback that receives the reply.
                webState.StartRequestJson(url, ResultPreOpRG, "GET", "{}", "application/json");

            }
            catch
            {
            }
        }

        /// <summary>
        /// Stores the pre-opening RG reply, shows it, refreshes the pre-opening totals and then
        /// starts the ORDI RG request, which depends on the figures stored here.
        /// </summary>
        private void ResultPreOpRG(MarketSum data)
        {
            // When the reply is null, the cells and the stored figures keep their earlier values,
            // but the ORDI request below is still started.
            if (data != null)
            {
                // Stored first, because the totals below and ResultOrdiRG read these fields
                // instead of the reply.
                this.PreOpRG.Frequency = data.data.Frequency;
                this.PreOpRG.Value = data.data.Value;
                this.PreOpRG.Volume = data.data.Volume;

                // N0 formats with group separators and no decimals in the current culture, so a
                // value of 1234567.8 shows as 1,234,568 under en-US settings.
                this.PreOpFreqRG.Text = this.PreOpRG.Frequency.ToString("N0");
                this.PreOpValRG.Text = this.PreOpRG.Value.ToString("N0");
                this.PreOpVolRG.Text = this.PreOpRG.Volume.ToString("N0");

                // Sums the stored fields of all three boards; with RG 100, TN 30 and NG 20 this
                // shows 150, or 130 while NG has not replied yet and is still zero.
                this.PreOpFreqTotal.Text = (this.PreOpRG.Frequency + this.PreOpTN.Frequency + this.PreOpNG.Frequency).ToString("N0");
                // The NRG totals leave RG out: with the numbers above this shows 50, or 30 while
                // NG is still zero.
                this.PreOpFreqTotalNRG.Text = (this.PreOpTN.Frequency + this.PreOpNG.Frequency).ToString("N0");

                this.PreOpValTotal.Text = (this.PreOpRG.Value + this.PreOpTN.Value + this.PreOpNG.Value).ToString("N0");
                this.PreOpValTotalNRG.Text = (this.PreOpTN.Value + this.PreOpNG.Value).ToString("N0");

                this.PreOpVolTotal.Text = (this.PreOpRG.Volume + this.PreOpTN.Volume + this.PreOpNG.Volume).ToString("N0");
                this.PreOpVolTotalNRG.Text = (this.PreOpTN.Volume + this.PreOpNG.Volume).ToString("N0");
            }

            // This sits outside the null check, so the ORDI RG request starts whether or not this
            // reply carried figures, and always after PreOpRG has been updated.
            RequestOrdiRG();
        }

        #endregion

        #region PreOp TN 
        /// <summary>
        /// Requests the pre-opening TN figures in the same way as RequestPreOpRG, passing the reply
        /// to ResultPreOpTN.
        /// </summary>
        private void RequestPreOpTN()
        {
            // The PREOP_TN index selects the pre-opening figures that fill the TN cells.
            string url = Intraday.Url + "/WebConsole/Intraday/IndexQuote2?index=PREOP_TN";

            try
            {

                // A separate state object is created per request so that this reply reaches
                // ResultPreOpTN.
                Intraday.HttpWebRequestState<MarketSum> webState = new Intraday.HttpWebRequestState<MarketSum>();
                webState.StartRequestJson(url, ResultPreOpTN, "GET", "{}", "application/json");

            }
            catch
            {
            }
        }

        /// <summary>
        /// Stores the pre-opening TN reply, shows it, refreshes the shared pre-opening totals and
        /// then starts the ORDI TN request.
        /// </summary>
        private void ResultPreOpTN(MarketSum data)
        {
            if (data != null)
            {
                this.PreOpTN.Frequency = data.data.Frequency;
                this.PreOpTN.Value = data.data.Value;
                this.PreOpTN.Volume = data.data.Volume;

                // These read the reply directly, but they show the same numbers that were just
                // stored in PreOpTN.
                this.PreOpFreqTN.Text = data.data.Frequency.ToString("N0");
                this.PreOpValTN.Text = data.data.Value.ToString("N0");
                this.PreOpVolTN.Text = data.data.Volume.ToString("N0");

                // The same three-board sum as in ResultPreOpRG, so whichever pre-opening reply
                // arrives last leaves the complete totals in place.
                this.PreOpFreqTotal.Text = (this.PreOpRG.Frequency + this.PreOpTN.Frequency + this.PreOpNG.Frequency).ToString("N0");
                this.PreOpFreqTotalNRG.Text = (this.PreOpTN.Frequency + this.PreOpNG.Frequency).ToString("N0");

                this.PreOpValTotal.Text = (this.PreOpRG.Value + this.PreOpTN.Value + this.PreOpNG.Value).ToString("N0");
                this.PreOpValTotalNRG.Text = (this.PreOpTN.Value + this.PreOpNG.Value).ToString("N0");

                this.PreOpVolTotal.Text = (this.PreOpRG.Volume + this.PreOpTN.Volume + this.PreOpNG.Volume).ToString("N0");
                this.PreOpVolTotalNRG.Text = (this.PreOpTN.Volume + this.PreOpNG.Volume).ToString("N0");
            }

            // Started even for a null reply, and only once PreOpTN has been updated, so
            // ResultOrdiTN adds the current pre-opening TN figures.
            RequestOrdiTN();
        }

        #endregion

        #region PreOp NG 
        /// <summary>
        /// Requests the pre-opening NG figures, passing the reply to ResultPreOpNG.
        /// </summary>
        private void RequestPreOpNG()
        {
            // The PREOP_NG index selects the pre-opening figures that fill the NG cells.
            string url = Intraday.Url + "/WebConsole/Intraday/IndexQuote2?index=PREOP_NG";

            try
            {

                Intraday.HttpWebRequestState<MarketSum> webState = new Intraday.HttpWebRequestState<MarketSum>();
                webState.StartRequestJson(url, ResultPreOpNG, "GET", "{}", "application/json");

            }
            catch
            {
            }
        }

        /// <summary>
        /// Stores the pre-opening NG reply, shows it, refreshes the pre-opening totals and then
        /// starts the ORDI NG request.
        /// </summary>
        private void ResultPreOpNG(MarketSum data)
        {
            if (data != null)
            {
                this.PreOpNG.Frequency = data.data.Frequency;
                this.PreOpNG.Value = data.data.Value;
                this.PreOpNG.Volume = data.data.Volume;

                // Shown straight from the reply; the stored PreOpNG holds the same numbers for the
                // totals.
                this.PreOpFreqNG.Text = data.data.Frequency.ToString("N0");
                this.PreOpValNG.Text = data.data.Value.ToString("N0");
                this.PreOpVolNG.Text = data.data.Volume.ToString("N0");

                // Recomputed from the stored fields, so a board that has not replied yet counts as
                // zero here.
                this.PreOpFreqTotal.Text = (this.PreOpRG.Frequency + this.PreOpTN.Frequency + this.PreOpNG.Frequency).ToString("N0");
                this.PreOpFreqTotalNRG.Text = (this.PreOpTN.Frequency + this.PreOpNG.Frequency).ToString("N0");

                this.PreOpValTotal.Text = (this.PreOpRG.Value + this.PreOpTN.Value + this.PreOpNG.Value).ToString("N0");
                this.PreOpValTotalNRG.Text = (this.PreOpTN.Value + this.PreOpNG.Value).ToString("N0");

                this.PreOpVolTotal.Text = (this.PreOpRG.Volume + this.PreOpTN.Volume + this.PreOpNG.Volume).ToString("N0");
                this.PreOpVolTotalNRG.Text = (this.PreOpTN.Volume + this.PreOpNG.Volume).ToString("N0");
            }

            // Outside the null check, so ORDI NG is requested after every pre-opening NG reply,
            // null or not.
            RequestOrdiNG();
        }

        #endregion


        #region Ordi RG 
        /// <summary>
        /// Requests the regular-market RG figures; ResultOrdiRG adds the pre-opening RG figures to
        /// them.
        /// </summary>
        private void RequestOrdiRG()
        {
            // The ORDI index selects the regular-board figures for the RG cells; this request is
            // started only from ResultPreOpRG.
            string url = Intraday.Url + "/WebConsole/Intraday/IndexQuote2?index=ORDI";


            try
            {

                Intraday.HttpWebRequestState<MarketSum> webState = new Intraday.HttpWebRequestState<MarketSum>();
                webState.StartRequestJson(url, ResultOrdiRG, "GET", "{}", "application/json");

            }
            catch
            {
            }
        }

        /// <summary>
        /// Handles the regular-board RG reply; it is the end of the RG chain and starts no further
        /// request.
        /// </summary>
        private void ResultOrdiRG(MarketSum data)
        {
            if (data != null)
            {
                // The regular-board figures include the pre-opening RG figures, whose reply was
                // handled before this request started; a failed one adds zeros. For example, 5,000
                // ORDI trades plus 120 pre-opening trades shows 5,120.
                this.OrdiRG.Frequency = data.data.Frequency + this.PreOpRG.Frequency;
                this.OrdiRG.Value = data.data.Value + this.PreOpRG.Value;
                this.OrdiRG.Volume = data.data.Volume + this.PreOpRG.Volume;

                // The cells show the combined figure, not the raw reply, so they never match the
                // server's ORDI number alone unless the pre-opening figures are zero.
                this.OrdiFreqRG.Text = this.OrdiRG.Frequency.ToString("N0");
                this.OrdiValRG.Text = this.OrdiRG.Value.ToString("N0");
                this.OrdiVolRG.Text = this.OrdiRG.Volume.ToString("N0");

                // Built from the combined fields, so these totals include the pre-opening figures
                // of every board whose ORDI reply has arrived: ORDI RG 5,120, TN 800 and NG 80
                // give 6,000 in all and 880 without RG.
                this.OrdiFreqTotal.Text = (this.OrdiRG.Frequency + this.OrdiTN.Frequency + this.OrdiNG.Frequency).ToString("N0");
                this.OrdiFreqTotalNRG.Text = (this.OrdiTN.Frequency + this.OrdiNG.Frequency).ToString("N0");

                this.OrdiValTotal.Text = (this.OrdiRG.Value + this.OrdiTN.Value + this.OrdiNG.Value).ToString("N0");
                this.OrdiValTotalNRG.Text = (this.OrdiTN.Value + this.OrdiNG.Value).ToString("N0");

                this.OrdiVolTotal.Text = (this.OrdiRG.Volume + this.OrdiTN.Volume + this.OrdiNG.Volume).ToString("N0");
                this.OrdiVolTotalNRG.Text = (this.OrdiTN.Volume + this.OrdiNG.Volume).ToString("N0");
            }

        }

        #endregion

        #region Ordi TN 
        /// <summary>
        /// Requests the regular-board TN figures; it is started only from ResultPreOpTN, after
        /// PreOpTN has been stored.
        /// </summary>
        private void RequestOrdiTN()
        {
            // The ORDI_TN index selects the regular-board figures for the TN cells.
            string url = Intraday.Url + "/WebConsole/Intraday/IndexQuote2?index=ORDI_TN";

            try
            {

                Intraday.HttpWebRequestState<MarketSum> webState = new Intraday.HttpWebRequestState<MarketSum>();
                webState.StartRequestJson(url, ResultOrdiTN, "GET", "{}", "application/json");

            }
            catch
            {
            }
        }

        /// <summary>
        /// Handles the regular-board TN reply and, like ResultOrdiRG, starts no further request.
        /// </summary>
        private void ResultOrdiTN(MarketSum data)
        {
            if (data != null)
            {
                // The same pre-opening carry-over applies to TN.
                this.OrdiTN.Frequency = data.data.Frequency + this.PreOpTN.Frequency;
                this.OrdiTN.Value = data.data.Value + this.PreOpTN.Value;
                this.OrdiTN.Volume = data.data.Volume + this.PreOpTN.Volume;

                // Shows the combined figure for TN, not the raw reply.
                this.OrdiFreqTN.Text = this.OrdiTN.Frequency.ToString("N0");
                this.OrdiValTN.Text = this.OrdiTN.Value.ToString("N0");
                this.OrdiVolTN.Text = this.OrdiTN.Volume.ToString("N0");

                // The same ORDI totals as in ResultOrdiRG, recomputed from the three stored Ordi
                // fields, so the last ORDI reply to arrive leaves them complete.
                this.OrdiFreqTotal.Text = (this.OrdiRG.Frequency + this.OrdiTN.Frequency + this.OrdiNG.Frequency).ToString("N0");
                this.OrdiFreqTotalNRG.Text = (this.OrdiTN.Frequency + this.OrdiNG.Frequency).ToString("N0");

                this.OrdiValTotal.Text = (this.OrdiRG.Value + this.OrdiTN.Value + this.OrdiNG.Value).ToString("N0");
                this.OrdiValTotalNRG.Text = (this.OrdiTN.Value + this.OrdiNG.Value).ToString("N0");

                this.OrdiVolTotal.Text = (this.OrdiRG.Volume + this.OrdiTN.Volume + this.OrdiNG.Volume).ToString("N0");
                this.OrdiVolTotalNRG.Text = (this.OrdiTN.Volume + this.OrdiNG.Volume).ToString("N0");

            }

        }

        #endregion

        #region Ordi NG 
        /// <summary>
        /// Requests the regular-board NG figures; it is started only from ResultPreOpNG.
        /// </summary>
        private void RequestOrdiNG()
        {
            // The ORDI_NG index selects the regular-board figures for the NG cells.
            string url = Intraday.Url + "/WebConsole/Intraday/IndexQuote2?index=ORDI_NG";

            try
            {

                Intraday.HttpWebRequestState<MarketSum> webState = new Intraday.HttpWebRequestState<MarketSum>();
                webState.StartRequestJson(url, ResultOrdiNG, "GET", "{}", "application/json");

            }
            catch
            {
            }
        }

        /// <summary>
        /// Handles the regular-board NG reply, the last step of the NG chain.
        /// </summary>
        private void ResultOrdiNG(MarketSum data)
        {
            if (data != null)
            {
                // The same pre-opening carry-over applies to NG.
                this.OrdiNG.Frequency = data.data.Frequency + this.PreOpNG.Frequency;
                this.OrdiNG.Value = data.data.Value + this.PreOpNG.Value;
                this.OrdiNG.Volume = data.data.Volume + this.PreOpNG.Volume;

                // These cells show the ORDI NG figures with the pre-opening NG figures added in.
                this.OrdiFreqNG.Text = this.OrdiNG.Frequency.ToString("N0");
                this.OrdiValNG.Text = this.OrdiNG.Value.ToString("N0");
                this.OrdiVolNG.Text = this.OrdiNG.Volume.ToString("N0");

                // Every ORDI handler recomputes the same six totals, so the order in which the
                // three ORDI replies arrive does not matter for the final values.
                this.OrdiFreqTotal.Text = (this.OrdiRG.Frequency + this.OrdiTN.Frequency + this.OrdiNG.Frequency).ToString("N0");
                this.OrdiFreqTotalNRG.Text = (this.OrdiTN.Frequency + this.OrdiNG.Frequency).ToString("N0");

                this.OrdiValTotal.Text = (this.OrdiRG.Value + this.OrdiTN.Value + this.OrdiNG.Value).ToString("N0");
                this.OrdiValTotalNRG.Text = (this.OrdiTN.Value + this.OrdiNG.Value).ToString("N0");

                this.OrdiVolTotal.Text = (this.OrdiRG.Volume + this.OrdiTN.Volume + this.OrdiNG.Volume).ToString("N0");
                this.OrdiVolTotalNRG.Text = (this.OrdiTN.Volume + this.OrdiNG.Volume).ToString("N0");

            }
        }

        #endregion

        #region Wari RG 
        /// <summary>
        /// Requests the WARI figures for RG directly from Window_Loaded; nothing else depends on
        /// this reply.
        /// </summary>
        private void RequestWariRG()
        {
            // The WARI index selects the RG figures; WARI_TN and WARI_NG are requested separately.
            string url = Intraday.Url + "/WebConsole/Intraday/IndexQuote2?index=WARI";

            try
            {

                Intraday.HttpWebRequestState<MarketSum> webState = new Intraday.HttpWebRequestState<MarketSum>();
                webState.StartRequestJson(url, ResultWariRG, "GET", "{}", "application/json");

            }
            catch
            {
            }
        }

        /// <summary>
        /// Stores the WARI RG reply, shows it and refreshes the WARI totals, with no pre-opening
        /// figures added.
        /// </summary>
        private void ResultWariRG(MarketSum data)
        {
            if (data != null)
            {
                this.WarRG.Frequency = data.data.Frequency;
                this.WarRG.Value = data.data.Value;
                this.WarRG.Volume = data.data.Volume;

                // Shown from the reply, which matches the values just stored in WarRG.
                this.WarFreqRG.Text = data.data.Frequency.ToString("N0");
                this.WarValRG.Text = data.data.Value.ToString("N0");
                this.WarVolRG.Text = data.data.Volume.ToString("N0");

                // Sums the three War fields, so the totals are partial until all three WARI
                // replies are in; RG 40, TN 10 and NG 0 show 50 and 10.
                this.WarFreqTotal.Text = (this.WarRG.Frequency + this.WarTN.Frequency + this.WarNG.Frequency).ToString("N0");
                this.WarFreqTotalNRG.Text = (this.WarTN.Frequency + this.WarNG.Frequency).ToString("N0");

                this.WarValTotal.Text = (this.WarRG.Value + this.WarTN.Value + this.WarNG.Value).ToString("N0");
                this.WarValTotalNRG.Text = (this.WarTN.Value + this.WarNG.Value).ToString("N0");

                this.WarVolTotal.Text = (this.WarRG.Volume + this.WarTN.Volume + this.WarNG.Volume).ToString("N0");
                this.WarVolTotalNRG.Text = (this.WarTN.Volume + this.WarNG.Volume).ToString("N0");

            }

        }

        #endregion

        #region Wari TN 
        /// <summary>
        /// Requests the WARI figures for TN and passes the reply to ResultWariTN.
        /// </summary>
        private void RequestWariTN()
        {
            string url = Intraday.Url + "/WebConsole/Intraday/IndexQuote2?index=WARI_TN";

            try
            {

                Intraday.HttpWebRequestState<MarketSum> webState = new Intraday.HttpWebRequestState<MarketSum>();
                webState.StartRequestJson(url, ResultWariTN, "GET", "{}", "application/json");

            }
            catch
            {
            }
        }

        /// <summary>
        /// Stores and shows the WARI TN reply and recomputes the same WARI totals as the other two
        /// WARI handlers.
        /// </summary>
        private void ResultWariTN(MarketSum data)
        {
            if (data != null)
            {
                this.WarTN.Frequency = data.data.Frequency;
                this.WarTN.Value = data.data.Value;
                this.WarTN.Volume = data.data.Volume;

                this.WarFreqTN.Text = data.data.Frequency.ToString("N0");
                this.WarValTN.Text = data.data.Value.ToString("N0");
                this.WarVolTN.Text = data.data.Volume.ToString("N0");

                // TN counts in both totals, so this reply changes the total and the total without
                // RG by the same amount.
                this.WarFreqTotal.Text = (this.WarRG.Frequency + this.WarTN.Frequency + this.WarNG.Frequency).ToString("N0");
                this.WarFreqTotalNRG.Text = (this.WarTN.Frequency + this.WarNG.Frequency).ToString("N0");

                this.WarValTotal.Text = (this.WarRG.Value + this.WarTN.Value + this.WarNG.Value).ToString("N0");
                this.WarValTotalNRG.Text = (this.WarTN.Value + this.WarNG.Value).ToString("N0");

                this.WarVolTotal.Text = (this.WarRG.Volume + this.WarTN.Volume + this.WarNG.Volume).ToString("N0");
                this.WarVolTotalNRG.Text = (this.WarTN.Volume + this.WarNG.Volume).ToString("N0");

            }

        }

        #endregion

        #region Wari NG 
        /// <summary>
        /// Requests the WARI figures for NG and passes the reply to ResultWariNG.
        /// </summary>
        private void RequestWariNG()
        {
            string url = Intraday.Url + "/WebConsole/Intraday/IndexQuote2?index=WARI_NG";

            try
            {

                Intraday.HttpWebRequestState<MarketSum> webState = new Intraday.HttpWebRequestState<MarketSum>();
                webState.StartRequestJson(url, ResultWariNG, "GET", "{}", "application/json");

            }
            catch
            {
            }
        }

        /// <summary>
        /// Stores and shows the WARI NG reply, then recomputes the WARI totals.
        /// </summary>
        private void ResultWariNG(MarketSum data)
        {
            if (data != null)
            {
                this.WarNG.Frequency = data.data.Frequency;
                this.WarNG.Value = data.data.Value;
                this.WarNG.Volume = data.data.Volume;

                this.WarFreqNG.Text = data.data.Frequency.ToString("N0");
                this.WarValNG.Text = data.data.Value.ToString("N0");
                this.WarVolNG.Text = data.data.Volume.ToString("N0");


                // The totals use the stored WarRG and WarTN, which stay at zero until their own
                // replies arrive.
                this.WarFreqTotal.Text = (this.WarRG.Frequency + this.WarTN.Frequency + this.WarNG.Frequency).ToString("N0");
                this.WarFreqTotalNRG.Text = (this.WarTN.Frequency + this.WarNG.Frequency).ToString("N0");

                this.WarValTotal.Text = (this.WarRG.Value + this.WarTN.Value + this.WarNG.Value).ToString("N0");
                this.WarValTotalNRG.Text = (this.WarTN.Value + this.WarNG.Value).ToString("N0");

                this.WarVolTotal.Text = (this.WarRG.Volume + this.WarTN.Volume + this.WarNG.Volume).ToString("N0");
                this.WarVolTotalNRG.Text = (this.WarTN.Volume + this.WarNG.Volume).ToString("N0");

            }

        }

        #endregion


        #region Muti RG 
        /// <summary>
        /// Requests the MUTI figures for RG directly from Window_Loaded, independent of every other
        /// request.
        /// </summary>
        private void RequestMutiRG()
        {
            // The MUTI index selects the RG figures; the TN and NG figures come from their own
            // requests.
            string url = Intraday.Url + "/WebConsole/Intraday/IndexQuote2?index=MUTI";

            try
            {

                Intraday.HttpWebRequestState<MarketSum> webState = new Intraday.HttpWebRequestState<MarketSum>();
                webState.StartRequestJson(url, ResultMutiRG, "GET", "{}", "application/json");

            }
            catch
            {
            }
        }

        /// <summary>
        /// Stores and shows the MUTI RG reply, then refreshes the MUTI totals.
        /// </summary>
        private void ResultMutiRG(MarketSum data)
        {
            if (data != null)
            {
                this.MutiRG.Frequency = data.data.Frequency;
                this.MutiRG.Value = data.data.Value;
                this.MutiRG.Volume = data.data.Volume;

                this.MutiFreqRG.Text = data.data.Frequency.ToString("N0");
                this.MutiValRG.Text = data.data.Value.ToString("N0");
                this.MutiVolRG.Text = data.data.Volume.ToString("N0");

                // RG enters only the three-board totals, so this reply never changes the MUTI
                // totals without RG.
                this.MutiFreqTotal.Text = (this.MutiRG.Frequency + this.MutiTN.Frequency + this.MutiNG.Frequency).ToString("N0");
                this.MutiFreqTotalNRG.Text = (this.MutiTN.Frequency + this.MutiNG.Frequency).ToString("N0");

                this.MutiValTotal.Text = (this.MutiRG.Value + this.MutiTN.Value + this.MutiNG.Value).ToString("N0");
                this.MutiValTotalNRG.Text = (this.MutiTN.Value + this.MutiNG.Value).ToString("N0");

                this.MutiVolTotal.Text = (this.MutiRG.Volume + this.MutiTN.Volume + this.MutiNG.Volume).ToString("N0");
                this.MutiVolTotalNRG.Text = (this.MutiTN.Volume + this.MutiNG.Volume).ToString("N0");

            }
        }

        #endregion

        #region Muti TN 
        /// <summary>
        /// Requests the MUTI figures for TN and passes the reply to ResultMutiTN.
        /// </summary>
        private void RequestMutiTN()
        {
            string url = Intraday.Url + "/WebConsole/Intraday/IndexQuote2?index=MUTI_TN";

            try
            {

                Intraday.HttpWebRequestState<MarketSum> webState = new Intraday.HttpWebRequestState<MarketSum>();
                webState.StartRequestJson(url, ResultMutiTN, "GET", "{}", "application/json");

            }
            catch
            {
            }
        }

        /// <summary>
        /// Stores and shows the MUTI TN reply and recomputes the MUTI totals from the three Muti
        /// fields.
        /// </summary>
        private void ResultMutiTN(MarketSum data)
        {
            if (data != null)
            {
                this.MutiTN.Frequency = data.data.Frequency;
                this.MutiTN.Value = data.data.Value;
                this.MutiTN.Volume = data.data.Volume;

                this.MutiFreqTN.Text = data.data.Frequency.ToString("N0");
                this.MutiValTN.Text = data.data.Value.ToString("N0");
                this.MutiVolTN.Text = data.data.Volume.ToString("N0");


                // With MutiRG 200, MutiTN 50 and MutiNG not yet in, these show 250 in all and 50
                // without RG.
                this.MutiFreqTotal.Text = (this.MutiRG.Frequency + this.MutiTN.Frequency + this.MutiNG.Frequency).ToString("N0");
                this.MutiFreqTotalNRG.Text = (this.MutiTN.Frequency + this.MutiNG.Frequency).ToString("N0");

                this.MutiValTotal.Text = (this.MutiRG.Value + this.MutiTN.Value + this.MutiNG.Value).ToString("N0");
                this.MutiValTotalNRG.Text = (this.MutiTN.Value + this.MutiNG.Value).ToString("N0");

                this.MutiVolTotal.Text = (this.MutiRG.Volume + this.MutiTN.Volume + this.MutiNG.Volume).ToString("N0");
                this.MutiVolTotalNRG.Text = (this.MutiTN.Volume + this.MutiNG.Volume).ToString("N0");

            }
        }

        #endregion

        #region Muti NG 
        /// <summary>
        /// Requests the MUTI figures for NG and passes the reply to ResultMutiNG.
        /// </summary>
        private void RequestMutiNG()
        {
            string url = Intraday.Url + "/WebConsole/Intraday/IndexQuote2?index=MUTI_NG";

            try
            {

                Intraday.HttpWebRequestState<MarketSum> webState = new Intraday.HttpWebRequestState<MarketSum>();
                webState.StartRequestJson(url, ResultMutiNG, "GET", "{}", "application/json");

            }
            catch
            {
            }
        }

        /// <summary>
        /// Stores and shows the MUTI NG reply and recomputes the MUTI totals.
        /// </summary>
        private void ResultMutiNG(MarketSum data)
        {
            if (data != null)
            {
                this.MutiNG.Frequency = data.data.Frequency;
                this.MutiNG.Value = data.data.Value;
                this.MutiNG.Volume = data.data.Volume;

                this.MutiFreqNG.Text = data.data.Frequency.ToString("N0");
                this.MutiValNG.Text = data.data.Value.ToString("N0");
                this.MutiVolNG.Text = data.data.Volume.ToString("N0");


                // The same MUTI totals as in the other two handlers, so whichever reply comes last
                // fixes the final values.
                this.MutiFreqTotal.Text = (this.MutiRG.Frequency + this.MutiTN.Frequency + this.MutiNG.Frequency).ToString("N0");
                this.MutiFreqTotalNRG.Text = (this.MutiTN.Frequency + this.MutiNG.Frequency).ToString("N0");

                this.MutiValTotal.Text = (this.MutiRG.Value + this.MutiTN.Value + this.MutiNG.Value).ToString("N0");
                this.MutiValTotalNRG.Text = (this.MutiTN.Value + this.MutiNG.Value).ToString("N0");

                this.MutiVolTotal.Text = (this.MutiRG.Volume + this.MutiTN.Volume + this.MutiNG.Volume).ToString("N0");
                this.MutiVolTotalNRG.Text = (this.MutiTN.Volume + this.MutiNG.Volume).ToString("N0");

            }
        }

        #endregion

        #region Acc RG 
        /// <summary>
        /// Requests the ACCEL figures for RG directly from Window_Loaded; no other request waits
        /// for it.
        /// </summary>
        private void RequestAccRG()
        {
            // The ACCEL index selects the RG figures; ACCEL_TN and ACCEL_NG fill the other two
            // boards.
            string url = Intraday.Url + "/WebConsole/Intraday/IndexQuote2?index=ACCEL";

            try
            {

                Intraday.HttpWebRequestState<MarketSum> webState = new Intraday.HttpWebRequestState<MarketSum>();
                webState.StartRequestJson(url, ResultAccRG, "GET", "{}", "application/json");

            }
            catch
            {
            }
        }

        /// <summary>
        /// Stores and shows the ACCEL RG reply, then refreshes the ACCEL totals.
        /// </summary>
        private void ResultAccRG(MarketSum data)
        {
            if (data != null)
            {
                this.AccRG.Frequency = data.data.Frequency;
                this.AccRG.Value = data.data.Value;
                this.AccRG.Volume = data.data.Volume;

                this.AccFreqRG.Text = data.data.Frequency.ToString("N0");
                this.AccValRG.Text = data.data.Value.ToString("N0");
                this.AccVolRG.Text = data.data.Volume.ToString("N0");


                // Totals read the stored Acc fields, so a board whose reply has not arrived counts
                // as zero.
                this.AccFreqTotal.Text = (this.AccRG.Frequency + this.AccTN.Frequency + this.AccNG.Frequency).ToString("N0");
                this.AccFreqTotalNRG.Text = (this.AccTN.Frequency + this.AccNG.Frequency).ToString("N0");

                this.AccValTotal.Text = (this.AccRG.Value + this.AccTN.Value + this.AccNG.Value).ToString("N0");
                this.AccValTotalNRG.Text = (this.AccTN.Value + this.AccNG.Value).ToString("N0");

                this.AccVolTotal.Text = (this.AccRG.Volume + this.AccTN.Volume + this.AccNG.Volume).ToString("N0");
                this.AccVolTotalNRG.Text = (this.AccTN.Volume + this.AccNG.Volume).ToString("N0");

            }
        }

        #endregion

        #region Acc TN 
        /// <summary>
        /// Requests the ACCEL figures for TN and passes the reply to ResultAccTN.
        /// </summary>
        private void RequestAccTN()
        {
            string url = Intraday.Url + "/WebConsole/Intraday/IndexQuote2?index=ACCEL_TN";

            try
            {

                Intraday.HttpWebRequestState<MarketSum> webState = new Intraday.HttpWebRequestState<MarketSum>();
                webState.StartRequestJson(url, ResultAccTN, "GET", "{}", "application/json");

            }
            catch
            {
            }
        }

        /// <summary>
        /// Stores and shows the ACCEL TN reply and recomputes the ACCEL totals.
        /// </summary>
        private void ResultAccTN(MarketSum data)
        {
            if (data != null)
            {
                this.AccTN.Frequency = data.data.Frequency;
                this.AccTN.Value = data.data.Value;
                this.AccTN.Volume = data.data.Volume;

                this.AccFreqTN.Text = data.data.Frequency.ToString("N0");
                this.AccValTN.Text = data.data.Value.ToString("N0");
                this.AccVolTN.Text = data.data.Volume.ToString("N0");


                // TN appears in both sums, so its figures raise the total and the total without RG
                // by the same amount.
                this.AccFreqTotal.Text = (this.AccRG.Frequency + this.AccTN.Frequency + this.AccNG.Frequency).ToString("N0");
                this.AccFreqTotalNRG.Text = (this.AccTN.Frequency + this.AccNG.Frequency).ToString("N0");

                this.AccValTotal.Text = (this.AccRG.Value + this.AccTN.Value + this.AccNG.Value).ToString("N0");
                this.AccValTotalNRG.Text = (this.AccTN.Value + this.AccNG.Value).ToString("N0");

                this.AccVolTotal.Text = (this.AccRG.Volume + this.AccTN.Volume + this.AccNG.Volume).ToString("N0");
                this.AccVolTotalNRG.Text = (this.AccTN.Volume + this.AccNG.Volume).ToString("N0");

            }
        }

        #endregion

        #region Acc NG 
        /// <summary>
        /// Requests the ACCEL figures for NG and passes the reply to ResultAccNG.
        /// </summary>
        private void RequestAccNG()
        {
            string url = Intraday.Url + "/WebConsole/Intraday/IndexQuote2?index=ACCEL_NG";

            try
            {

                Intraday.HttpWebRequestState<MarketSum> webState = new Intraday.HttpWebRequestState<MarketSum>();
                webState.StartRequestJson(url, ResultAccNG, "GET", "{}", "application/json");

            }
            catch
            {
            }
        }

        /// <summary>
        /// Stores and shows the ACCEL NG reply and recomputes the ACCEL totals.
        /// </summary>
        private void ResultAccNG(MarketSum data)
        {
            if (data != null)
            {
                this.AccNG.Frequency = data.data.Frequency;
                this.AccNG.Value = data.data.Value;
                this.AccNG.Volume = data.data.Volume;

                this.AccFreqNG.Text = data.data.Frequency.ToString("N0");
                this.AccValNG.Text = data.data.Value.ToString("N0");
                this.AccVolNG.Text = data.data.Volume.ToString("N0");


                // The same ACCEL totals as in ResultAccRG and ResultAccTN, so all three handlers
                // agree once every ACCEL reply is in.
                this.AccFreqTotal.Text = (this.AccRG.Frequency + this.AccTN.Frequency + this.AccNG.Frequency).ToString("N0");
                this.AccFreqTotalNRG.Text = (this.AccTN.Frequency + this.AccNG.Frequency).ToString("N0");

                this.AccValTotal.Text = (this.AccRG.Value + this.AccTN.Value + this.AccNG.Value).ToString("N0");
                this.AccValTotalNRG.Text = (this.AccTN.Value + this.AccNG.Value).ToString("N0");

                this.AccVolTotal.Text = (this.AccRG.Volume + this.AccTN.Volume + this.AccNG.Volume).ToString("N0");
                this.AccVolTotalNRG.Text = (this.AccTN.Volume + this.AccNG.Volume).ToString("N0");

            }

        }

        #endregion

        #endregion

    }
}
