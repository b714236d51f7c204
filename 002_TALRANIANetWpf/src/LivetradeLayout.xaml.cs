/*
 * Shows a live stream of trades as a fixed-height grid that is filled like a ring buffer. Resize
 * rebuilds the backing DataTable with one blank row per 17 pixels of height and resets the write
 * position. Each live-trade event then drains the trades queued in App.dataLive into the next
 * rows, wrapping back to the top and moving a highlight to the newest row. Loaded registers
 * interest in live trades and subscribes to the event; Unloaded undoes both.
 */
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using TALRANIA.Net.Data;

namespace TALRANIA.Net.Wpf
{
    /// <summary>
    /// Interaction logic for LivetradeLayout.xaml
    /// </summary>
    public partial class LivetradeLayout : UserControl
    {
        /// <summary>
        /// Backing table for the grid; its columns and blank rows are recreated on every size
        /// change.
        /// </summary>
        private DataTable dt = new DataTable();
        /// <summary>
        /// Index of the next row to overwrite; it wraps to 0 on reaching MaxRow.
        /// </summary>
        private int Count = 0;
        /// <summary>
        /// Index of the row last written, the one carrying the HL highlight.
        /// </summary>
        private int last = 0;
        /// <summary>
        /// Number of rows the current height fits at 17 pixels each.
        /// </summary>
        private int MaxRow = 0;

        public LivetradeLayout()
        {
            InitializeComponent();
        }

        private string ParseTime(string source)
        {
            // Turns a six-character time such as 093015 into 09:30:15. Shorter text is returned as
            // it came, and any characters past the sixth are dropped.
            if (source.Length < 6)
                return source;
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            sb.Append(source.Substring(0, 2));
            sb.Append(":");
            sb.Append(source.Substring(2, 2));
            sb.Append(":");
            sb.Append(source.Substring(4, 2));
            return sb.ToString();
        }

        private void Resize()
        {
            // For example, a height of 350 gives 20, since the fraction is cut off, and 21 blank
            // rows are added below.
            MaxRow = (int)(this.ActualHeight / 17);
            dt.Rows.Clear();
            dt.Columns.Clear();
            dt.Columns.Add("Time", typeof(string));
            dt.Columns.Add("Stock", typeof(string));
            dt.Columns.Add("Price", typeof(string));
            dt.Columns.Add("Lot", typeof(string));
            dt.Columns.Add("BuySide", typeof(string));
            dt.Columns.Add("Buyer", typeof(string));
            dt.Columns.Add("Seller", typeof(string));
            dt.Columns.Add("SellSide", typeof(string));
            dt.Columns.Add("Change", typeof(string));
            dt.Columns.Add("PriceColor", typeof(string));
            dt.Columns.Add("RowColor", typeof(string));
            TheGrids.ItemsSource = dt.DefaultView;
            for (int i = 0; i < MaxRow + 1; i++)
            {
                // Each blank row fills only the first nine columns, so PriceColor and RowColor are
                // left unset.
                dt.Rows.Add("", "", "", "", "", "", "", "", "");
            }
            // Row last of the new table gets an empty RowColor before both positions go back to
            // row 0.
            dt.Rows[last]["RowColor"] = "";
            Count = 0;
            last = 0;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (App.DSetTALRANIA != null)
                App.DSetTALRANIA.OnOneDataLiveTrade += DSetTALRANIA_OnOneDataLiveTrade;
            App.InterestingLivetrade();
        }

        /// <summary>
        /// Keys pressed inside this control are passed on to the main window's key handler.
        /// </summary>
        private void UserControl_KeyDown(object sender, KeyEventArgs e)
        {
            ((MainWindow)Application.Current.MainWindow).Window_KeyDown(sender, e);
        }

        private void UserControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            Resize();
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            App.DeinterestingLivetrade();
            if (App.DSetTALRANIA != null)
                App.DSetTALRANIA.OnOneDataLiveTrade -= DSetTALRANIA_OnOneDataLiveTrade;
        }

        private void DSetTALRANIA_OnOneDataLiveTrade(object sender, S21DSet.LiveTradeEventArgs e)
        {
            // No work is done unless App reports interest in live trades and the queue exists.
            if (App.interestLivetrade == 0)
                return;
            if (App.dataLive == null) return;
            // Only the entries present at this point are processed and then removed by
            // RemoveRange, so entries added during the loop stay queued for the next event.
            int pos = App.dataLive.Count;
            if (pos > 0)
            {
                for (int h = 0; h < pos; h++)
                {
                    for (int i = 0; i < App.dataLive[h].FrameCount; i++)
                    {
                        double lotSize = App.GetStockLotSize(App.dataLive[h].FrameData[i].Code);
                        double lastClosePrice = App.GetClosePrice(App.dataLive[h].FrameData[i].Code);
                        // The previous highlight is cleared before the new row is written and
                        // marked HL, so only one row at a time carries it.
                        dt.Rows[last]["RowColor"] = "";
                        dt.Rows[Count]["Time"] = ParseTime(App.dataLive[h].FrameData[i].TradeData.Time);
                        dt.Rows[Count]["Stock"] = App.dataLive[h].FrameData[i].Code;
                        dt.Rows[Count]["Price"] = App.doubletryparse(App.dataLive[h].FrameData[i].TradeData.Price).ToString("N0");
                        // Volume is shown in lots, e.g. 500 shares with a lot size of 100 give 5.
                        dt.Rows[Count]["Lot"] = (App.doubletryparse(App.dataLive[h].FrameData[i].TradeData.Volume) / lotSize).ToString("N0");
                        dt.Rows[Count]["BuySide"] = App.dataLive[h].FrameData[i].TradeData.BuyerType;
                        dt.Rows[Count]["Buyer"] = App.dataLive[h].FrameData[i].TradeData.Buyer;
                        dt.Rows[Count]["Seller"] = App.dataLive[h].FrameData[i].TradeData.Seller;
                        dt.Rows[Count]["SellSide"] = App.dataLive[h].FrameData[i].TradeData.SellerType;
                        string color = "Yellow";
                        double Change = App.doubletryparse(App.dataLive[h].FrameData[i].TradeData.Change);
                        if (Change > 0)
                            color = "Lime";
                        else if (Change < 0)
                            color = "Red";
                        double ppersen = 0;
                        // The percent is the change against the stock's last close, e.g. a change
                        // of 50 on a close of 1000 shows "50 (5.00%)". When the close is not
                        // positive, the percent stays 0.
                        if (lastClosePrice > 0)
                            ppersen = (Change / lastClosePrice) * 100;
                        dt.Rows[Count]["Change"] = Change.ToString("N0") + " (" + ppersen.ToString("N2") + "%)";
                        dt.Rows[Count]["PriceColor"] = color;
                        dt.Rows[Count]["RowColor"] = "HL";
                        last = Count;
                        Count++;
                        // After the last visible row the write position returns to the top and
                        // overwrites the oldest trade.
                        if (Count >= MaxRow)
                            Count = 0;
                    }
                }
                App.dataLive.RemoveRange(0, pos);
            }
        }
    }
}
