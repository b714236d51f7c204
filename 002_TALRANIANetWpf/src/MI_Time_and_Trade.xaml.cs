/*
 * Shows recent trades for a chosen stock. Loading fills a combo box from the app's Stock table,
 * each selection posts a TradeList JSON request, and the Result callback binds the returned
 * MarketTrade array to the grid.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using static TALRANIA.Net.Wpf.Intraday;
using TALRANIA.Net;

namespace TALRANIA.Net.Wpf
{
    /// <summary>
    /// Interaction logic for MI_Time_and_Trade.xaml
    /// </summary>
    public partial class MI_Time_and_Trade : Window
    {

        public MI_Time_and_Trade()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Items are added in Stock-table order, so a combo index equals the matching Stock row
            // index.
            for (int i = 0, count = App.DSetTALRANIA.Stock.Count; i < count; i++)
                cboStockID.Items.Add(App.DSetTALRANIA.Stock[i].StockID);
            // Setting Text picks the matching item, which raises SelectionChanged and loads its
            // trades.
            if (cboStockID.Items.Count > 0)
                cboStockID.Text = "AALI";
        }

        private void Window_Unloaded(object sender, RoutedEventArgs e)
        {
        }

        private void Window_Deactivated(object sender, EventArgs e)
        {
        }

        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
                DragMove();
        }

        private void CboStockID_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (string.IsNullOrEmpty(cboStockID.Text))
                return;
            // Depends on the combo index matching the Stock row index set up in Window_Loaded.
            var StockID = App.DSetTALRANIA.Stock[cboStockID.SelectedIndex].StockID;
            if (StockID.Contains("-R"))
                StockID += "TN"; //khusus warrant
            try {
                // The stock ID is trimmed and upper-cased; seq, count and version are sent as JSON
                // strings.
                string post = "{\"stock\":\"" + StockID.Trim().ToUpper() + "\",\"seq\":\"0\",\"count\":\"1000\",\"version\":\"0\"}";
                var msg = new HttpWebRequestState<MarketTrade[]>();
                msg.StartRequestJson(Server + "TradeList", new HttpWebRequestState<MarketTrade[]>.CallbackResult(Result), "POST", post, "application/json");
            }
            catch { }
        }

        private void Result(MarketTrade[] data)
        {
            // A null result leaves whatever the grid already shows.
            if (data != null)
                theGrid.ItemsSource = data;
        }

    }
}
