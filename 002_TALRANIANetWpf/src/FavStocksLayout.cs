/*
 * Keeps a user's list of favourite stock codes and shows a live quote row for each in a grid.
 * ListStock holds the codes in order and is what gets saved as a pipe-separated string, while
 * ListFav is the grid's bound collection, rebuilt by DisplayData from ListStock and the
 * App.DSetTALRANIA.Quote table. InitFavStock loads the saved list, file first and then application
 * settings, and requests quotes; CloseFavStock writes it back. After loading, the grid is rebuilt
 * whenever a quote change touches a listed code. CloseFavStock must run before the control
 * unloads, because unloading empties ListStock and an empty list would then be saved.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

using System.Collections.ObjectModel;

namespace TALRANIA.Net.Wpf
{
    /// <summary>
    /// Interaction logic for FavStocksLayout.xaml
    /// </summary>
    public partial class FavStocksLayout : UserControl
    {
        public FavStocksLayout()
        {
            InitializeComponent();
        }

        /// <summary>
        /// One grid row. Every numeric quote field is preformatted with N0 and each colour field
        /// holds a colour name from GetColor, so the grid binds only to strings. Lvl is the 1-based
        /// position of the code in ListStock.
        /// </summary>
        public class LocalData
        {
            public int Lvl { get; set; }
            public string Code { get; set; }
            public string Name { get; set; }
            public string Volume { get; set; }
            public string Value { get; set; }
            public string Freq { get; set; }
            public string Open { get; set; }
            public string High { get; set; }
            public string Low { get; set; }
            public string Close { get; set; }
            public string Last { get; set; }
            public string Chg { get; set; }
            public string ChgPercent { get; set; }
            public string Color { get; set; }
            public string ColorOp { get; set; }
            public string ColorHi { get; set; }
            public string ColorLo { get; set; }
            public string BidLot { get; set; }
            public string BidPrice { get; set; }
            public string OffPrice { get; set; }
            public string OffLot { get; set; }
            public string BidColor { get; set; }
            public string OffColor { get; set; }
        }
        /// <summary>
        /// Bound to theGrid on load. Add and remove happen in place, so the grid follows the
        /// changes.
        /// </summary>
        private ObservableCollection<LocalData> ListFav = new ObservableCollection<LocalData>();
        /// <summary>
        /// Holds codes in insertion order, without duplicates, because AddStock and RequestData
        /// check Contains first.
        /// </summary>
        private List<string> ListStock = new List<string>();
        private string lastStock = "";

        public void InitFavStock()
        {
            header.Visibility = Visibility.Visible;

            cboStocks.ItemsSource = App.DSetTALRANIA.Stock;
            cboStocks.DisplayMemberPath = "StockID";
            
            // App.LoadData's saved text wins; settings are the fallback only when it is null or
            // empty.
            string r = App.LoadData("FavStock.txt");
            if (string.IsNullOrEmpty(r))
                r = Properties.Settings.Default.FavStock;

            // The trailing '|' that CloseFavStock writes leaves an empty last element, and the
            // length check drops it along with any code shorter than four characters. For example,
            // "AALI|BBCA|" yields two requests.
            string[] sp = r.Split('|');

            foreach (string s in sp)
            {
                if (s.Length < 4)
                    continue;

                RequestData(s);
            }

            // This replaces the placeholder rows with rows for codes already in the Quote table.
            // Codes whose quote arrives later show up on the next quote change event once the
            // control is loaded.
            DisplayData();
        }

        public void CloseFavStock()
        {
            // Each code is followed by '|', so ["AALI","BBCA"] becomes "AALI|BBCA|". That is the
            // form InitFavStock splits.
            string r = "";
            foreach (string s in ListStock)
                r += s + "|";

            App.SaveData("FavStock.txt", r);
            Properties.Settings.Default.FavStock = r;
            Properties.Settings.Default.Save();
        }

        /// <summary>
        /// Without App.DSetTALRANIA, no quote events are handled and the grid stays unbound.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (App.DSetTALRANIA == null)
                return;

            App.DSetTALRANIA.OnQuoteDataChanged += DSetTALRANIA_OnQuoteDataChanged;
            theGrid.ItemsSource = ListFav;
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            if (App.DSetTALRANIA == null)
                return;

            StopInteresting();
            App.DSetTALRANIA.OnQuoteDataChanged -= DSetTALRANIA_OnQuoteDataChanged;
        }

        /// <summary>
        /// At most one rebuild happens per event: the first code in e.CodeList that is in ListStock
        /// triggers a full DisplayData, then the loop stops.
        /// </summary>
        private void DSetTALRANIA_OnQuoteDataChanged(object sender, Data.QuoteDataEventArgs e)
        {
            if (ListStock.Count == 0)
                return;

            foreach(string code in e.CodeList)
            {
                if (ListStock.Contains(code))
                {
                    DisplayData();
                    break;
                }
            }
        }

        /// <summary>
        /// The collection is rebuilt from scratch. A code with no Quote row is skipped, but Lvl
        /// still follows the ListStock index. If the second of three codes has no row, the grid
        /// shows Lvl 1 and 3.
        /// </summary>
        public void DisplayData()
        {
            ListFav.Clear();
            LocalData d;

            for (int i = 0; i < ListStock.Count; i++)
            {
                d = new LocalData();
                Data.S21DSet.QuoteRow r = App.DSetTALRANIA.Quote.FindByCode(ListStock[i]);
                if (r != null)
                {
                    d.Lvl = i + 1;
                    d.Code = r.Code;
                    d.Name = r.Name;
                    d.Volume = r.TradableVolume.ToString("N0");
                    d.Value = r.TradableValue.ToString("N0");
                    d.Freq = r.TotalFrequency.ToString("N0");
                    d.Open = r.OpenPrice.ToString("N0");
                    d.High = r.HighTradedPrice.ToString("N0");
                    d.Low = r.LowTradePrice.ToString("N0");
                    d.Close = r.ClosePrice.ToString("N0");
                    d.Last = r.LastTradedPrice.ToString("N0");
                    d.Chg = r.PriceChange.ToString("N0");
                    d.ChgPercent = r.PercentageChange;
                    d.ColorOp = GetColor(r.OpenPrice, r.ClosePrice);
                    d.ColorHi = GetColor(r.HighTradedPrice, r.ClosePrice);
                    d.ColorLo = GetColor(r.LowTradePrice, r.ClosePrice);
                    d.Color = GetColor(r.LastTradedPrice, r.ClosePrice);
                    d.BidLot = r.BidLot.ToString("N0");
                    d.BidPrice = r.BidPrice.ToString("N0");
                    d.OffLot = r.OfferLot.ToString("N0");
                    d.OffPrice = r.OfferPrice.ToString("N0");
                    d.BidColor = GetColor(r.BidPrice, r.ClosePrice);
                    d.OffColor = GetColor(r.OfferPrice, r.ClosePrice);

                    ListFav.Add(d);
                }
            }
        }

        /// <summary>
        /// Compares a price with the previous close. With a close of 1,000, a last of 1,050 gives
        /// Lime, 950 gives Red, and 1,000 gives Yellow.
        /// </summary>
        private string GetColor(double price, double close)
        {
            if (price > close)
                return "Lime";
            else if (price < close)
                return "Red";
            else
                return "Yellow";
        }

        /// <summary>
        /// Releases quote interest for each code shown in ListFav, then empties both lists.
        /// </summary>
        private void StopInteresting()
        {
            foreach (LocalData s in ListFav)
                App.IqpInfoComm.DeinterestingOnQuote(s.Code);

            ListStock.Clear();
            ListFav.Clear();
        }

        /// <summary>
        /// Unlike RequestData, this requests no quote; it takes the interest that StopInteresting
        /// releases. The placeholder row is dropped by the next DisplayData unless a quote row exists.
        /// </summary>
        public void AddStock(string StockID)
        {
            if (ListStock.Contains(StockID))
                return;

            ListStock.Add(StockID);
            App.IqpInfoComm.InterestingOnQuote(StockID);

            LocalData d = new LocalData();
            d.Code = StockID;
            
            ListFav.Add(d);
        }

        /// <summary>
        /// Codes containing "-R" are requested with "TN", and all others with "RG". The row added
        /// here holds only Code until DisplayData rebuilds the grid.
        /// </summary>
        private void RequestData(string StockID)
        {
            if (ListStock.Contains(StockID))
                return;

            ListStock.Add(StockID);

            if (StockID.Contains("-R"))
                App.RequestStockQuote(StockID, "TN");
            else
                App.RequestStockQuote(StockID, "RG");

            LocalData d = new LocalData();
            d.Code = StockID;

            ListFav.Add(d);
        }

        /// <summary>
        /// Unknown codes are a no-op. Otherwise the code is removed, its quote interest is
        /// released, and the grid is rebuilt.
        /// </summary>
        private void DeleteData(string StockID)
        {
            if (ListStock.Contains(StockID))
            {
                ListStock.Remove(StockID);
                App.IqpInfoComm.DeinterestingOnQuote(StockID);
                DisplayData();
            }
        }

        private void Add_Click(object sender, RoutedEventArgs e)
        {
            if (cboStocks.SelectedIndex < 0)
                return;

            // The selected index maps into App.DSetTALRANIA.Stock because that list is the combo's
            // ItemsSource.
            RequestData(App.DSetTALRANIA.Stock[cboStocks.SelectedIndex].StockID);
            DisplayData();
        }

        /// <summary>
        /// Uses the same combo-index mapping as Add_Click. The grid is refreshed inside DeleteData.
        /// </summary>
        private void Delete_Click(object sender, RoutedEventArgs e)
        {
            if (cboStocks.SelectedIndex < 0)
                return;

            DeleteData(App.DSetTALRANIA.Stock[cboStocks.SelectedIndex].StockID);
        }

        /// <summary>
        /// Releases interest for every listed code and empties ListStock, so DisplayData leaves the
        /// grid empty. The saved list only changes at the next CloseFavStock.
        /// </summary>
        private void Clear_Click(object sender, RoutedEventArgs e)
        {
            foreach (string s in ListStock)
                App.IqpInfoComm.DeinterestingOnQuote(s);

            ListStock.Clear();
            DisplayData();
        }

        /// <summary>
        /// Only clicks in the first column delete. The code is the trimmed text between the first
        /// and second ':' of the cell's ToString output, so "X: AALI" gives "AALI". Text without a
        /// colon does nothing.
        /// </summary>
        private void CellClick(object sender, RoutedEventArgs e)
        {
            DataGridCell c = sender as DataGridCell;

            if (c == null)
                return;

            if (c.Column.DisplayIndex == 0)
            {
                string r = c.ToString();
                string[] sp = r.Split(':');
                if (sp.Length > 1)
                {
                    lastStock = sp[1].Trim();
                    DeleteData(lastStock);
                    lastStock = "";
                }
            }
        }
    }
}
