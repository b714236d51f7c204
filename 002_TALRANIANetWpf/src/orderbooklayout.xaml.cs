/*
 * Shows one stock's quote summary and its best bid and offer book, reading everything from the
 * shared App.DSetTALRANIA data set. Picking a stock in cboStock or a board in cboBoard runs
 * GetData, which calls App.DeinterestingStockIndex on the previous key, clears the display, shows
 * any quote already held, and calls App.RequestStockQuote. Two data-set events, attached on Loaded
 * and detached on Unloaded, then refresh the panel. Quote changes redraw the price fields and
 * remark badges, and best-quote responses rebuild the merged bid/offer rows, totals and ratio
 * bars. Every handler filters on lastStockId, which carries a board suffix for boards other than
 * RG.
 */
using TALRANIA.Net.Data;
using System;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace TALRANIA.Net.Wpf
{
    /// <summary>
    /// Interaction logic for OrderBookLayout.xaml
    /// </summary>
    public partial class OrderBookLayout : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// The combo is bound straight to the Stock table, so GetData and cboStock_SelectionChanged
        /// treat cboStock.SelectedIndex as a row index into that same table.
        /// </summary>
        public OrderBookLayout()
        {
            InitializeComponent();
            if (App.DSetTALRANIA.Stock != null)
            {
                cboStock.ItemsSource = App.DSetTALRANIA.Stock;
                cboStock.DisplayMemberPath = "StockID"; // "StockID"
            }
        }
        public void InsertStockBoard()
        {
            cboBoard.Text = "RG";
            cboStock.Text = "SCCO";
        }
        /// <summary>
        /// Only changes the two caption texts; the values below them are untouched.
        /// </summary>
        public void CutChangeTB()
        {
            tbChg.Text = "Chg";
            tbChgP.Text = "Chg %";
        }
        public void HideComboBox()
        {
            GrdBoardStock.Visibility = Visibility.Collapsed;
        }
        public void HideTotal()
        {
            totalGrid.Visibility = Visibility.Collapsed;
        }
        #region "Custom Class"
        /// <summary>
        /// DataBid and DataOffer hold one side of the book each, already formatted as N0 strings,
        /// before the two sides are merged by position into DataOrderbook rows.
        /// </summary>
        public class DataBid
        {
            public string BidFreq { get; set; }
            public string BidLot { get; set; }
            public string BidPrice { get; set; }
        }
        public class DataOffer
        {
            public string OffPrice { get; set; }
            public string OffLot { get; set; }
            public string OffFreq { get; set; }
        }
        public class DataOrderbook
        {
            public string BidFreq { get; set; }
            public string BidLot { get; set; }
            public string BidPrice { get; set; }
            public string OffPrice { get; set; }
            public string OffLot { get; set; }
            public string OffFreq { get; set; }
            /// <summary>
            /// Both colours stay Yellow when the price equals the close price, or when that side
            /// has no entry in the row.
            /// </summary>
            public string BidColor { get; set; } = "Yellow";
            public string OffColor { get; set; } = "Yellow";
        }
        #endregion
        /// <summary>
        /// When true, the next DisplayQuote rebuilds the remark badges and then clears it. GetData
        /// sets it on each new stock or board, so badges are built once per selection rather than
        /// on every quote tick.
        /// </summary>
        private bool Change = true;
        /// <summary>
        /// Toggled by TextBlock_MouseDown. False shows domestic buy and foreign sell values; true
        /// shows domestic sell and foreign buy.
        /// </summary>
        private bool DomesticForeign = false;
        /// <summary>
        /// Key used for quote and order book lookups and for filtering events. On a non-RG board it
        /// is the code plus the board, for example "SCCO" on TN becomes "SCCOTN".
        /// </summary>
        private string lastStockId = "";
        private string lastBoard = "";
        /// <summary>
        /// Set on Unloaded so that the next Loaded knows the quote must be requested again.
        /// </summary>
        private bool released = false;
        private ObservableCollection<DataBid> dtBid = new ObservableCollection<DataBid>();
        private ObservableCollection<DataOffer> dtOffer = new ObservableCollection<DataOffer>();
        private ObservableCollection<DataOrderbook> dtOrderbook = new ObservableCollection<DataOrderbook>();
        /// <summary>
        /// Collects typed characters two at a time for cboStock_PreviewTextInput.
        /// </summary>
        private string theWholeString = "";
        #region "User Control"
        /// <summary>
        /// Detaching both handlers here and attaching them in Loaded keeps the subscriptions
        /// balanced when the control is unloaded and loaded more than once.
        /// </summary>
        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            App.DeinterestingStockIndex(lastStockId);
            released = true;
            App.DSetTALRANIA.OnQuoteDataChanged -= DSetTALRANIA_OnQuoteDataChanged; // Raised when 'Quote' table data changed
            App.DSetTALRANIA.OnBestQuoteDataChanged -= DSetTALRANIA_OnBestQuoteDataChanged; // Raised when GetBestQuote response received
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            App.DSetTALRANIA.OnQuoteDataChanged += DSetTALRANIA_OnQuoteDataChanged; // Raised when 'Quote' table data changed
            App.DSetTALRANIA.OnBestQuoteDataChanged += DSetTALRANIA_OnBestQuoteDataChanged; // Raised when GetBestQuote response received
            // A panel shown again, as a workspace tab is, asks again for the quote its Unloaded
            // released; txtStockID holds the code without the board suffix.
            if (released && lastStockId != "")
                App.RequestStockQuote(txtStockID.Text, lastBoard);
            released = false;
            // Loaded can run more than once, so the board list is filled only the first time and
            // no entries are duplicated.
            if (cboBoard.Items.Count > 0)
                return;
            cboBoard.Items.Add("RG");
            cboBoard.Items.Add("TN");
            cboBoard.Items.Add("NG");
        }
        #endregion
        #region "Event Raised"
        /// <summary>
        /// When the quote row for lastStockId is absent, nothing changes and the fields keep the
        /// zeros written by ClearData.
        /// </summary>
        private void DisplayQuote()
        {
            S21DSet.QuoteRow dt = App.DSetTALRANIA.Quote.FindByCode(lastStockId);
            if (dt != null)
            {
                double x = 0;
                // The change is shown as a percentage of the close price. A close of zero leaves x
                // at 0, so there is no division by zero.
                if (dt.ClosePrice > 0) x = dt.PriceChange / dt.ClosePrice * 100;
                txtChg.Text = dt.PriceChange.ToString("N0");
                txtChgPercent.Text = x.ToString("N2") + "%";
                txtClose.Text = dt.ClosePrice.ToString("N0");
                txtHigh.Text = dt.HighTradedPrice.ToString("N0");
                txtLow.Text = dt.LowTradePrice.ToString("N0");
                txtOpen.Text = dt.OpenPrice.ToString("N0");
                txtLastPrice.Text = dt.LastTradedPrice.ToString("N0");
                // With no trade yet, the last price shows the close instead of zero.
                if (dt.LastTradedPrice <= 0) txtLastPrice.Text = dt.ClosePrice.ToString("N0");
                if (DomesticForeign)
                {
                    tbDBuy.Text = "D.Sell";
                    tbFSell.Text = "F.Buy";
                    txtDBuyValue.Text = dt.BrokerDomesticSellerValue.ToString("N0");
                    txtFSellValue.Text = dt.BrokerForeignBuyerValue.ToString("N0");
                }
                else
                {
                    tbDBuy.Text = "D.Buy";
                    tbFSell.Text = "F.Sell";
                    txtDBuyValue.Text = dt.BrokerDomesticBuyerValue.ToString("N0");
                    txtFSellValue.Text = dt.BrokerForeignSellerValue.ToString("N0");
                }
                // The change, percent and last price turn red when the price fell, lime when it
                // rose, and yellow when it is unchanged.
                if (dt.PriceChange < 0)
                    TextBlockForeColor("Red");
                else if (dt.PriceChange > 0)
                    TextBlockForeColor("Lime");
                else
                    TextBlockForeColor("#ffe445");
                if (Change)
                {
                    Change = false;
                    string str = "";
                    string rem = dt.Remark;
                    // When the quote has no remark, the stock table's Remarks2 is used, prefixed
                    // with ':', and passed to the same Remarks2 helpers.
                    if (String.IsNullOrEmpty(rem))
                    {
                        S21DSet.StockRow dtStock = App.DSetTALRANIA.Stock.FindByStockID(lastStockId);
                        if (dtStock != null) rem = ":" + dtStock.Remarks2;
                    }
                    str = TALRANIA.Net.Remarks2.GetIndex(rem);
                    if (TALRANIA.Net.Remarks2.GetMarginFlag(rem) == "1") str += "|Margin";
                    if (TALRANIA.Net.Remarks2.GetPreOpFlag(rem) == "1") str += "|Pre Open";
                    // Pieces are joined with '|' and empty ones are skipped. For example, an empty
                    // index string with the margin flag set gives "|Margin", which splits to ""
                    // and "Margin" and makes a single " Margin " badge.
                    string[] strs = str.Split('|');
                    stPanel.Children.Clear();

                    foreach (string sts in strs)
                    {
                        if (sts.Length > 0) AddStackPanelTextBlock(" " + sts + " ");
                    }
                    // Special-notation remarks become extra badges with a red background, trimmed
                    // and appended after the index badges.
                    string notKhus = TALRANIA.Net.Remarks2.GetNotasiKhusus(rem);
                    if (notKhus.Length > 0)
                    {
                        str = TALRANIA.Net.Remarks2.GetNotasiKhususRemark(notKhus);
                        strs = str.Split('|');
                        foreach (string sts in strs)
                        {
                            if (sts.Length > 0) AddStackPanelTextBlock(" " + sts.Trim() + " ", "Red");
                        }
                    }
                }
            }
        }
        private void DSetTALRANIA_OnQuoteDataChanged(object sender, QuoteDataEventArgs e)
        {
            // e.CodeList holds the codes that changed, so quotes for other stocks are ignored.
            if (!e.CodeList.Contains(lastStockId)) return;
            DisplayQuote();
        }
        #endregion
        #region "Functions"
        private void TextBlockForeColor(string theColor)
        {
            // BrushConverter accepts both colour names such as "Red" and hex strings such as
            // "#ffe445".
            txtChg.Foreground = (SolidColorBrush) new BrushConverter().ConvertFrom(theColor);
            txtChgPercent.Foreground = (SolidColorBrush) new BrushConverter().ConvertFrom(theColor);
            txtLastPrice.Foreground = (SolidColorBrush)new BrushConverter().ConvertFrom(theColor);
        }
        /// <summary>
        /// Builds a hard two-colour split, not a blend, because the two middle stops share the same
        /// offset. Colour one runs from the top down to ratio, and colour two fills the rest. A
        /// ratio of 1 gives solid colour one, and 0.4 gives the top 40% in colour one and the
        /// bottom 60% in colour two.
        /// </summary>
        public Brush GenerateTwoColorBrush(System.Windows.Media.Color color1, System.Windows.Media.Color color2, double ratio)
        {
            GradientStopCollection gradientStops = new GradientStopCollection();
            gradientStops.Add(new GradientStop(color1, 0));
            gradientStops.Add(new GradientStop(color1, ratio));
            gradientStops.Add(new GradientStop(color2, ratio));
            gradientStops.Add(new GradientStop(color2, 1));

            LinearGradientBrush gradientBrush = new LinearGradientBrush(gradientStops);
            gradientBrush.StartPoint = new Point(0.5, 0);
            gradientBrush.EndPoint = new Point(0.5, 1);
            return gradientBrush;
        }
        public void GetData(string StockID = "")
        {
            // With no argument the code comes from the selected row of the Stock table, and
            // nothing happens if no row is selected. A given code is instead written into the
            // combo text.
            if (String.IsNullOrEmpty(StockID))
            {
                if (cboStock.SelectedIndex < 0) return;
                StockID = App.DSetTALRANIA.Stock[cboStock.SelectedIndex].StockID;
            }
            else
            {
                cboStock.Text = StockID;
            }
            // Only an index above 0 overrides the default. Index 0 is "RG", and text typed into
            // the board combo that matches no item also leaves RG.
            string trade_book = "RG";
            if (String.IsNullOrEmpty(cboBoard.Text)) cboBoard.Text = "RG";
            if (cboBoard.SelectedIndex > 0)
                trade_book = cboBoard.Items[cboBoard.SelectedIndex].ToString();
            // Nothing is cleared or re-requested unless the stock or the board differs from the
            // last request, so choosing the same pair again leaves the book as it is. txtStockID
            // holds the last code without its board suffix.
            if (txtStockID.Text != StockID || lastBoard != trade_book)
            {
                // The old key is passed out before lastStockId is overwritten. DisplayQuote and
                // the request both use the plain code, because the board suffix is appended only
                // afterwards.
                App.DeinterestingStockIndex(lastStockId);
                lastStockId = StockID;
                txtStockID.Text = lastStockId;
                lastBoard = trade_book;
                Change = true;
                ClearData();
                DisplayQuote();
                App.RequestStockQuote(lastStockId, trade_book);
                // From here on, events and lookups use the suffixed key, for example "SCCOTN",
                // while txtStockID keeps "SCCO" for the comparison above.
                if (trade_book != "RG")
                    lastStockId = StockID + trade_book;
            }
        }
        /// <summary>
        /// Resets everything GetData shows for a new selection. A ratio of 1 paints both bars fully
        /// black.
        /// </summary>
        private void ClearData()
        {
            dtBid.Clear();
            dtOffer.Clear();
            dtOrderbook.Clear();
            totalBid.Text = "0";
            totalOffer.Text = "0";
            rectBuy.Fill = GenerateTwoColorBrush(Colors.Black, Colors.Red, 1);
            rectSell.Fill = GenerateTwoColorBrush(Colors.Black, (System.Windows.Media.Color)ColorConverter.ConvertFromString("#1aff00"), 1);
            bidPercent.Text = "0%";
            offerPercent.Text = "0%";
            txtChg.Text = "0";
            txtChgPercent.Text = "0 %";
            txtClose.Text = "0";
            txtDBuyValue.Text = "0";
            txtFSellValue.Text = "0";
            txtHigh.Text = "0";
            txtLastPrice.Text = "0";
            txtLow.Text = "0";
            txtOpen.Text = "0";
        }
        #endregion
        private void DSetTALRANIA_OnBestQuoteDataChanged(object sender, BestQuoteEventArgs e)
        {
            // Best-quote responses for any other key are ignored. The book is emptied before the
            // new rows are read.
            if (e.Code != lastStockId) return;
            dtBid.Clear();
            dtOffer.Clear();
            dtOrderbook.Clear();
            if (App.DSetTALRANIA == null) return;
            // create dt from DSetTALRANIA.OrderBook where StockCode=txtstockcode.text
            S21DSet.OrderBookRow[] dt = (S21DSet.OrderBookRow[])App.DSetTALRANIA.OrderBook.Select("StockCode='" + lastStockId.Replace("'", "''") + "'");
            if (dt == null || dt.Length == 0)
                return;
            double totBid = 0;
            double totOffer = 0;

            foreach (S21DSet.OrderBookRow dr in dt)
            {
                double BestFreq = App.doubletryparse(dr.Number);
                double BestLot = App.doubletryparse(dr.Lot);
                double BestPrice = App.doubletryparse(dr.Price);
                // A row is dropped when any of its number, lot or price parses to 0. Rows that are
                // neither "B" nor "S" are ignored. Lots from kept rows are summed per side, in the
                // order Select returns them.
                if (BestFreq == 0) continue;
                if (BestLot == 0) continue;
                if (BestPrice == 0) continue;
                if ((dr.BuySell) == "B")
                {
                    DataBid dtBd = new DataBid();
                    dtBd.BidFreq = BestFreq.ToString("N0");
                    dtBd.BidLot = BestLot.ToString("N0");
                    dtBd.BidPrice = BestPrice.ToString("N0");
                    dtBid.Add(dtBd);
                    totBid += BestLot;
                }
                else if ((dr.BuySell) == "S")
                {
                    DataOffer dtOf = new DataOffer();
                    dtOf.OffFreq = BestFreq.ToString("N0");
                    dtOf.OffLot = BestLot.ToString("N0");
                    dtOf.OffPrice = BestPrice.ToString("N0");
                    dtOffer.Add(dtOf);
                    totOffer += BestLot;
                }
            }

            double theClose = App.DSetTALRANIA.GetClosePrice(lastStockId);
            // The merged table has as many rows as the longer side. Row i pairs the i-th bid with
            // the i-th offer, and the shorter side's cells stay null.
            int rb = dtBid.Count > dtOffer.Count ? dtBid.Count : dtOffer.Count;

            for (int i = 0; i < rb; i++)
            {
                DataOrderbook dtO = new DataOrderbook();
                if (i < dtBid.Count)
                {
                    dtO.BidFreq = dtBid[i].BidFreq;
                    dtO.BidLot = dtBid[i].BidLot;
                    dtO.BidPrice = dtBid[i].BidPrice;
                    // Prices below the close are red, prices above it are lime, and prices equal
                    // to it keep the default yellow.
                    if (App.doubletryparse(dtO.BidPrice) < theClose)
                        dtO.BidColor = "Red";
                    else if (App.doubletryparse(dtO.BidPrice) > theClose)
                        dtO.BidColor = "Lime";
                }
                if (i < dtOffer.Count)
                {
                    dtO.OffFreq = dtOffer[i].OffFreq;
                    dtO.OffLot = dtOffer[i].OffLot;
                    dtO.OffPrice = dtOffer[i].OffPrice;
                    if (App.doubletryparse(dtO.OffPrice) < theClose)
                        dtO.OffColor = "Red";
                    else if (App.doubletryparse(dtO.OffPrice) > theClose)
                        dtO.OffColor = "Lime";
                }
                dtOrderbook.Add(dtO);
            }

            // The same collection is assigned each time, so the grid always shows the rows just
            // rebuilt.
            theGrid.ItemsSource = dtOrderbook;
            totalBid.Text = totBid.ToString("N0");
            totalOffer.Text = totOffer.ToString("N0");

            // Each side is shown as its share of all lots. For example, 300 bid lots and 100 offer
            // lots give 0.75 and 0.25. The buy bar is then 25% black and 75% red, with the texts
            // "75%" and "25%". With no lots, both bars stay fully black and read "0%".
            double tTot = totBid + totOffer;
            double pBid = 0;
            double pOffer = 0;
            if (tTot > 0)
            {
                pBid = totBid / tTot;
                pOffer = totOffer / tTot;
            }
            rectBuy.Fill = GenerateTwoColorBrush(Colors.Black, Colors.Red, 1 - pBid);
            rectSell.Fill = GenerateTwoColorBrush(Colors.Black, (System.Windows.Media.Color)ColorConverter.ConvertFromString("#1aff00"), 1 - pOffer);
            bidPercent.Text = (pBid * 100).ToString("N0") + "%";
            offerPercent.Text = (pOffer * 100).ToString("N0") + "%";
        }
        /// <summary>
        /// Returns the key including any board suffix, not the plain code.
        /// </summary>
        public string GetLastStock()
        {
            return lastStockId;
        }
        #region "cbo Event"
        private void cboStock_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (cboStock.SelectedIndex < 0) return;
            string stockID = App.DSetTALRANIA.Stock[cboStock.SelectedIndex].StockID;
            // Codes containing "-R" switch the board text to TN before GetData reads the board.
            if (stockID.Contains("-R"))
                cboBoard.Text = "TN";
            GetData("");
        }

        /// <summary>
        /// Each pair of typed characters is trimmed and upper-cased, App.Subscribe_OrderBook is
        /// called for every stock whose ID starts with it, and the buffer is then emptied. Typing
        /// "sc" uses the prefix "SC", and the third character starts a new pair.
        /// </summary>
        private void cboStock_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            theWholeString += e.Text;
            if (theWholeString.Length ==2)
            {
                string sss = theWholeString.Trim().ToUpper();
                for (int i=0;i < App.DSetTALRANIA.Stock.Count;i++)
                {
                    if (App.DSetTALRANIA.Stock[i].StockID.StartsWith(sss))
                        App.Subscribe_OrderBook(App.DSetTALRANIA.Stock[i].StockID);
                }
                theWholeString = "";
            }
        }

        private void cboBoard_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (cboBoard.SelectedIndex < 0) return;
            GetData("");
        }
        #endregion
        #region "StackPanel"
        /// <summary>
        /// Each badge is a rounded, yellow-outlined border with white text. Any Clr other than
        /// "None" gives it a red background whatever its value. A blank text block follows each
        /// badge as a spacer.
        /// </summary>
        private void AddStackPanelTextBlock(string text, string Clr = "None")
        {
            TextBlock tb = new TextBlock() { Text = text };
            tb.Foreground = Brushes.White;
            Border bd = new Border();
            bd.BorderBrush = new SolidColorBrush((System.Windows.Media.Color)ColorConverter.ConvertFromString("#ffe545"));
            bd.BorderThickness = new Thickness(.5);
            bd.CornerRadius = new CornerRadius(5);
            if (Clr != "None")
                bd.Background = Brushes.Red;
            bd.Child = tb;
            stPanel.Children.Add(bd);
            TextBlock tst = new TextBlock() { Text = "  " };
            stPanel.Children.Add(tst);
        }
        /// <summary>
        /// Remember the press point and the horizontal offset at that moment, so PreviewMouseMove
        /// can compute drag scrolling from them.
        /// </summary>
        private Point scrollMousePoint = new Point();
        private double hOff = 1;
        private void scrollViewer_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            scrollMousePoint = e.GetPosition(scrollViewer);
            hOff = scrollViewer.HorizontalOffset;
            // Capturing the mouse keeps move events arriving while the pointer is dragged outside
            // the viewer.
            scrollViewer.CaptureMouse();
        }

        private void scrollViewer_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            scrollViewer.ReleaseMouseCapture();
        }
        #endregion
        /// <summary>
        /// Clicking the code opens the stock list for a new choice.
        /// </summary>
        private void txtStockID_MouseDown(object sender, MouseButtonEventArgs e)
        {
            cboStock.Focus();
            cboStock.IsDropDownOpen = true;
        }

        /// <summary>
        /// Display column 2 sets App.TrxID to 1 and column 3 sets it to 2; other columns leave it
        /// as it was. App.Price takes the text after the first ':' in the cell's ToString before
        /// the quick order handler runs.
        /// </summary>
        private void CellClick(object sender, MouseButtonEventArgs e)
        {
            DataGridCell s = sender as DataGridCell;
            if (s == null) return;
            if (s.Column.DisplayIndex == 2) App.TrxID = 1;
            if (s.Column.DisplayIndex == 3) App.TrxID = 2;
            App.StockID = lastStockId;
            string s2 = s.ToString();
            string[] n = s2.Split(':');
            if (n.Length > 1) App.Price = n[1];
            ((MainWindow)System.Windows.Application.Current.MainWindow).OrderQuick_Click(sender,e);
        }

        /// <summary>
        /// Keys pressed here are passed on to the main window's handler.
        /// </summary>
        private void UserControl_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            ((MainWindow)System.Windows.Application.Current.MainWindow).Window_KeyDown(sender, e);
        }

        private void Border_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
        }

        /// <summary>
        /// A double click on the badge strip opens the heat map through the main window's menu
        /// handler.
        /// </summary>
        private void scrollViewer_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            ((MainWindow)System.Windows.Application.Current.MainWindow).MnuHeatMap_Click(sender, new RoutedEventArgs());
        }

        /// <summary>
        /// Flips the broker pair and redraws only those two fields, using the same choice
        /// DisplayQuote makes.
        /// </summary>
        private void TextBlock_MouseDown(object sender, MouseButtonEventArgs e)
        {
            DomesticForeign = !DomesticForeign;
            S21DSet.QuoteRow dt = App.DSetTALRANIA.Quote.FindByCode(lastStockId);
            if (dt != null)
            {
                if (DomesticForeign)
                {
                    tbDBuy.Text = "D.Sell";
                    tbFSell.Text = "F.Buy";
                    txtDBuyValue.Text = dt.BrokerDomesticSellerValue.ToString("N0");
                    txtFSellValue.Text = dt.BrokerForeignBuyerValue.ToString("N0");
                }
                else
                {
                    tbDBuy.Text = "D.Buy";
                    tbFSell.Text = "F.Sell";
                    txtDBuyValue.Text = dt.BrokerDomesticBuyerValue.ToString("N0");
                    txtFSellValue.Text = dt.BrokerForeignSellerValue.ToString("N0");
                }
            }
        }

        private void scrollViewer_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (scrollViewer.IsMouseCaptured)
            {
                // The new offset is the start offset plus how far the pointer moved left. Dragging
                // 30 pixels left from an offset of 100 scrolls to 130.
                scrollViewer.ScrollToHorizontalOffset(hOff + (scrollMousePoint.X - e.GetPosition(scrollViewer).X));
            }
        }
    }
}
