/*
 * Estimates the buy cost, sell proceeds and profit or loss for a client's position in one stock.
 * Choosing a client or a stock fills the lot count and average buy price from the client's
 * holding, along with the names and the commission rates shown as percentages. The editable boxes
 * reset any negative number to zero and select all their text on focus. Calculate takes the lot
 * size from the stock, lots and prices from the boxes, and the commission fractions from the
 * client row rather than from the fee boxes.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using TALRANIA.Net.Data;

namespace TALRANIA.Net.Wpf
{
    /// <summary>
    /// Interaction logic for TradingCalculator.xaml
    /// </summary>
    public partial class TradingCalculator : Window
    {
        #region "Init"

        public TradingCalculator()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            cboClient.ItemsSource = App.DSetTALRANIA.Client;
            cboClient.DisplayMemberPath = "ClientID";
            // Selecting index 0 raises SelectionChanged; at that point the stock box has no
            // selection yet, so GetNetBalance returns early, and the stock selection below fills
            // the fields.
            if (App.DSetTALRANIA.Client.Count > 0) cboClient.SelectedIndex = 0;

            cboStock.ItemsSource = App.DSetTALRANIA.Stock;
            cboStock.DisplayMemberPath = "StockID";
            if (App.DSetTALRANIA.Stock.Count > 0) cboStock.SelectedIndex = 0;
        }

        private void GetNetBalance()
        {
            if (cboClient.SelectedIndex < 0) return;
            if (cboStock.SelectedIndex < 0) return;
            // The combo box index is used directly as the row index of the table the box is bound
            // to.
            string clientcode = App.DSetTALRANIA.Client[cboClient.SelectedIndex].ClientID;
            string stockcode = App.DSetTALRANIA.Stock[cboStock.SelectedIndex].StockID;
            S21DSet.Client_StockRow row = App.DSetTALRANIA.Client_Stock.FindByClientIDStockID(clientcode, stockcode);
            // With no holding for this pair, the lot and buy price boxes keep their previous text.
            if (row != null)
            {
                txtLot.Text = row.NetBalanceInLot;
                txtPriceBuy.Text = row.AvgPrice.ToString("N0");
            }
            tbClientName.Text = App.DSetTALRANIA.Client[cboClient.SelectedIndex].ClientName;
            tbStockName.Text = App.DSetTALRANIA.Stock[cboStock.SelectedIndex].StockName;
            // The stored commission is a fraction and is shown multiplied by 100, so 0.0015
            // appears as 0.15.
            double fee = App.doubletryparse(App.DSetTALRANIA.Client[cboClient.SelectedIndex].BuyCommissionPercent) * 100f;
            txtFeeBuy.Text = fee.ToString();
            fee = App.doubletryparse(App.DSetTALRANIA.Client[cboClient.SelectedIndex].SellCommissionPercent) * 100f;
            txtFeeSell.Text = fee.ToString();
        }

        #endregion

        #region "Events"

        private void cboClient_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            GetNetBalance();            
        }

        private void cboStock_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            GetNetBalance();            
        }

        private void Lot_Changed(object sender, TextChangedEventArgs e)
        {
            // Replacing the text raises this event again with "0", which passes the check.
            double lot = App.doubletryparse(txtLot.Text);
            if (lot < 0) txtLot.Text = "0";
        }

        /// <summary>
        /// Selecting all on focus lets typed input replace the old value; the other GotFocus
        /// handlers do the same.
        /// </summary>
        private void txtLot_GotFocus(object sender, RoutedEventArgs e)
        {
            txtLot.SelectAll();
        }

        private void txtPriceBuy_TextChanged(object sender, TextChangedEventArgs e)
        {
            double price = App.doubletryparse(txtPriceBuy.Text);
            if (price < 0) txtPriceBuy.Text = "0";
        }

        private void txtPriceBuy_GotFocus(object sender, RoutedEventArgs e)
        {
            txtPriceBuy.SelectAll();
        }

        private void txtPriceSell_TextChanged(object sender, TextChangedEventArgs e)
        {
            double price = App.doubletryparse(txtPriceSell.Text);
            if (price < 0) txtPriceSell.Text = "0";
        }

        private void txtPriceSell_GotFocus(object sender, RoutedEventArgs e)
        {
            txtPriceSell.SelectAll();
        }

        private void txtFeeBuy_TextChanged(object sender, TextChangedEventArgs e)
        {
            double fee = App.doubletryparse(txtFeeBuy.Text);
            if (fee < 0) txtFeeBuy.Text = "0";
        }

        private void txtFeeBuy_GotFocus(object sender, RoutedEventArgs e)
        {
            txtFeeBuy.SelectAll();
        }

        private void txtFeeSell_TextChanged(object sender, TextChangedEventArgs e)
        {
            double fee = App.doubletryparse(txtFeeSell.Text);
            if (fee < 0) txtFeeSell.Text = "0";
        }

        private void txtFeeSell_GotFocus(object sender, RoutedEventArgs e)
        {
            txtFeeSell.SelectAll();
        }
        #endregion

        #region "Button"

        private void Calculate_Click(object sender, RoutedEventArgs e)
        {
            if (cboClient.SelectedIndex < 0) return;
            // The lot size is looked up from the stock code text shown in the combo box.
            double lotsize = App.GetStockLotSize(cboStock.Text);
            double netbalance = App.doubletryparse(txtLot.Text);
            double price = App.doubletryparse(txtPriceBuy.Text);
            // Commission comes from the client row, not from txtFeeBuy or txtFeeSell, so edits in
            // those boxes do not change the result.
            double fee = App.doubletryparse(App.DSetTALRANIA.Client[cboClient.SelectedIndex].BuyCommissionPercent);
            double priceSell = App.doubletryparse(txtPriceSell.Text);
            double feeSell = App.doubletryparse(App.DSetTALRANIA.Client[cboClient.SelectedIndex].SellCommissionPercent);
            // With 2 lots, lot size 100, buy 1000, fee 0.0015, sell 1100 and sell fee 0.0025: buy
            // 200,300, sell 219,450, profit 19,150.
            price = netbalance * lotsize * price * (1 + fee);
            priceSell = netbalance * lotsize * priceSell * (1 - feeSell);

            tbAmountBuy.Text = price.ToString("N0");
            tbAmountSell.Text = priceSell.ToString("N0");
            tbProfitLoss.Text = (priceSell - price).ToString("N0");
            // A result of exactly zero is coloured as a loss.
            if (priceSell - price > 0)
                tbProfitLoss.Foreground = (SolidColorBrush)(new BrushConverter().ConvertFrom("MediumSeaGreen"));
            else if (priceSell - price <= 0)
                tbProfitLoss.Foreground = (SolidColorBrush)(new BrushConverter().ConvertFrom("LightCoral"));

        }

        private void Reset_Click(object sender, RoutedEventArgs e)
        {
            // Fee boxes and earlier results are left as they are.
            txtLot.Text = "0";
            txtPriceBuy.Text = "0";
            txtPriceSell.Text = "0";
        }
        #endregion
    }
}
