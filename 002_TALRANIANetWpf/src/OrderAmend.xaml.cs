/*
 * A WPF dialog for amending the price and lot quantity of one selected order that is still open.
 * On load it scans the shared order table for the first selected row whose status allows an amend.
 * It copies that row into read-only and editable fields and fills in the stock details. It then
 * requests either a stock balance (sell) or a trade limit (buy), and the matching event handler
 * fills the limit fields when the data arrives. Editing the new price or quantity recalculates the
 * new amount, confirming sends the amend, and unloading clears every selection flag and
 * unsubscribes the data events.
 */
using TALRANIA.Net.Data;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace TALRANIA.Net.Wpf
{
    /// <summary>
    /// Interaction logic for OrderAmend.xaml
    /// </summary>
    public partial class OrderAmend : Window
    {
        /// <summary>
        /// Holds "S" for a sell order; any other value takes the buy path.
        /// </summary>
        private string BuySell = "";
        /// <summary>
        /// Shares per lot, taken from the stock row; it stays 0 if no stock row is found, which
        /// makes the balance lots and the new amount 0.
        /// </summary>
        private double lotSize = 0;
        /// <summary>
        /// Unfilled value of the order, which the trade limit handler adds to the reported limit to
        /// give the new limit.
        /// </summary>
        private double amountOpen = 0;
        /// <summary>
        /// Stays "0" unless a qualifying selected order is found on load.
        /// </summary>
        private string OrderID = "0";

        public OrderAmend()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Binds Alt+A to the amend handler through a routed command; any failure while adding the
        /// binding is swallowed.
        /// </summary>
        private void AddHotKeys()
        {
            try
            {
                RoutedCommand FindCommand = new RoutedCommand();
                FindCommand.InputGestures.Add(new System.Windows.Input.KeyGesture(Key.A, ModifierKeys.Alt));
                this.CommandBindings.Add(new System.Windows.Input.CommandBinding(FindCommand, BtnAmend_Click));
            }
            catch { }
        }

        private void Window_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (e.LeftButton == System.Windows.Input.MouseButtonState.Pressed)
                this.DragMove();
        }

        private void Window_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.F7)
                this.txtPriceNew.Focus();
            else if (e.Key == Key.F8)
                this.txtQtyNew.Focus();
        }

        /// <summary>
        /// Resets every row's selection flag and accepts the changes, so these flag edits are not
        /// left pending in the shared dataset. It also unsubscribes so the dataset stops calling
        /// into this closed window.
        /// </summary>
        private void Window_Unloaded(object sender, RoutedEventArgs e)
        {
            App.TrxID = 0;
            for (int i = 0, loopTo = App.DSetTALRANIA.Order.Count - 1; i <= loopTo; i++)
                App.DSetTALRANIA.Order[i].Selected = false;
            App.DSetTALRANIA.Order.AcceptChanges();
            App.DSetTALRANIA.OnTradeLimitLastData -= DSetTALRANIA_OnTradeLimitLastData;
            App.DSetTALRANIA.OnStockBalanceLastData -= DSetTALRANIA_OnStockBalanceLastData;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            AddHotKeys();
            App.DSetTALRANIA.OnTradeLimitLastData += DSetTALRANIA_OnTradeLimitLastData;
            App.DSetTALRANIA.OnStockBalanceLastData += DSetTALRANIA_OnStockBalanceLastData;
            bool isGetData = false;
            // Only the first selected row that passes OrderNotSettle is loaded; the break ends the
            // scan there.
            for (int i = 0, loopTo = App.DSetTALRANIA.Order.Count - 1; i <= loopTo; i++)
            {
                if (!App.DSetTALRANIA.Order[i].Selected)
                    continue;
                if (OrderNotSettle(App.DSetTALRANIA.Order[i].OrderStatus))
                {
                    // Get Data
                    OrderID = App.DSetTALRANIA.Order[i].OrderID.ToString();
                    txtPrice.Text = App.DSetTALRANIA.Order[i].OrderPrice.ToString("N0");
                    txtPriceNew.Text = App.DSetTALRANIA.Order[i].OrderPrice.ToString("N0");
                    txtQty.Text = App.DSetTALRANIA.Order[i].OrderLot.ToString("N0");
                    txtQtyNew.Text = App.DSetTALRANIA.Order[i].OrderLot.ToString("N0");
                    txtClientID.Text = App.DSetTALRANIA.Order[i].ClientID;
                    txtClientIDNew.Text = App.DSetTALRANIA.Order[i].ClientID;
                    txtClientName.Text = App.DSetTALRANIA.Order[i].ClientName;
                    // Uses the N0-formatted price parsed back to a number. For example, volume
                    // 1000, done 400 and price 500 give 600 * 500 = 300,000.
                    amountOpen = (App.DSetTALRANIA.Order[i].OrderVolume - App.DSetTALRANIA.Order[i].DoneVolume) * App.doubletryparse(txtPrice.Text);
                    txtStockID.Text = App.DSetTALRANIA.Order[i].StockID;

                    OB.GetData(txtStockID.Text);

                    // Get Stock
                    S21DSet.StockRow dr = App.DSetTALRANIA.Stock.FindByStockID(txtStockID.Text);
                    // Without a stock row, the name, share and amount fields stay as they are and
                    // lotSize stays 0.
                    if (dr is object)
                    {
                        txtStockName.Text = dr.StockName;
                        txtLQ.Text = App.GetLiquidity(dr.StockID);
                        lotSize = App.doubletryparse(dr.Lot);
                        // For example, lot size 100 and quantity 5 give 500 shares; at price 1,000
                        // the amount is 1,000 * 100 * 5 = 500,000.
                        txtShare.Text = (lotSize * App.doubletryparse(txtQty.Text)).ToString("N0");
                        txtAmount.Text = (App.doubletryparse(txtPrice.Text) * lotSize * App.doubletryparse(txtQty.Text)).ToString("N0");
                        txtAmountNew.Text = txtAmount.Text;
                    }

                    // Set Color
                    BuySell = App.DSetTALRANIA.Order[i].BuySell;
                    if (BuySell == "S")
                    {
                        txtTittle.Text = "ORDER AMEND SELL";
                        txtTittle.Foreground = (SolidColorBrush)new BrushConverter().ConvertFrom("#1aff00");
                        lblLimit.Text = "Balance";
                        lblLimitNew.Text = "Balance";
                        // The responses arrive through the handlers subscribed at the top of this
                        // method, so those subscriptions must come before these requests.
                        App.RequestStockBalance(txtClientID.Text, txtStockID.Text, "RG");
                    }
                    else
                        App.RequestTradeLimit(txtClientID.Text, txtStockID.Text, "RG");
                    isGetData = true;
                    break;
                }
            }
            // When no row qualifies, the window is closed, but the remaining lines still run.
            if (!isGetData)
            {
                App.Message("", "Can't Amend, please select again!!", false);
                this.Close();
            }
            OB.HideComboBox();
            txtPriceNew.Focus();
        }

        /// <summary>
        /// Returns false for statuses A, W, R and M in any letter case, and true for every other
        /// status.
        /// </summary>
        private bool OrderNotSettle(string value)
        {
            switch (value.ToUpper() ?? "")
            {
                case "A":
                case "W":
                case "R":
                case "M":
                    {
                        return false;
                    }
            }
            return true;
        }

        /// <summary>
        /// Ignores balances for any other client or stock. The balance in shares becomes whole
        /// lots: 1,250 / 100 floors to 12. The new limit adds the order's own quantity: 12 + 5 =
        /// 17.
        /// </summary>
        private void DSetTALRANIA_OnStockBalanceLastData(object sender, StockBalanceDataEventArgs e)
        {
            if (e is null)
                return;
            if (e.ClientID != txtClientID.Text)
                return;
            if (e.StockID != txtStockID.Text)
                return;

            double balance = App.doubletryparse(e.Balance);
            double lots = lotSize > 0 ? Math.Floor(balance / lotSize) : 0;
            txtLimit.Text = lots.ToString("N0");
            txtLimitNew.Text = (lots + App.doubletryparse(txtQty.Text)).ToString("N0");
        }

        /// <summary>
        /// Matches the client without regard to case and does not check the stock. The new limit is
        /// the limit plus amountOpen: 1,000,000 + 300,000 = 1,300,000.
        /// </summary>
        private void DSetTALRANIA_OnTradeLimitLastData(object sender, TradeLimitDataEventArgs e)
        {
            if (e.ClientID.ToUpper() != txtClientID.Text.ToUpper())
                return;

            txtLimit.Text = App.doubletryparse(e.TradeLimit).ToString("N0");
            txtLimitNew.Text = (App.doubletryparse(e.TradeLimit) + amountOpen).ToString("N0");
        }

        private void BtnAmend_Click(object sender, RoutedEventArgs e)
        {
            double orderPrice = App.doubletryparse(txtPrice.Text);
            double orderPriceNew = App.doubletryparse(txtPriceNew.Text);
            double orderQty = App.doubletryparse(txtQty.Text);
            double orderQtyNew = App.doubletryparse(txtQtyNew.Text);

            // Compares the parsed numbers, so text that differs only in formatting counts as no
            // change.
            if (orderPrice == orderPriceNew && orderQty == orderQtyNew)
            {
                MessageBox.Show("No changes in order price or quantity");
                return;
            }

            ConfirmGeneral frmConfrim = new ConfirmGeneral();
            frmConfrim.SetMessage("Amend", "Are you sure ?");
            var result = frmConfrim.ShowDialog();
            // Closing the confirmation without a true result leaves the window open and sends
            // nothing.
            if (!result.Value)
                return;

            // The new limit text is passed in two argument positions.
            App.SendAmendOrder(OrderID, txtPriceNew.Text, txtQtyNew.Text, txtLimitNew.Text, txtLimitNew.Text, 0);
            this.Close();
        }

        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Checks quantity before price. A non-positive or unparsable value resets that field to
        /// "0" and leaves the new amount unchanged.
        /// </summary>
        private void CountAmount()
        {
            double lot = App.doubletryparse(txtQtyNew.Text);
            if (lot <= 0)
            {
                App.Message("", "Lot must in numeric or greater than zero", false);
                txtQtyNew.Text = "0";
                return;
            }

            double price = App.doubletryparse(txtPriceNew.Text);
            if (price <= 0)
            {
                App.Message("", "Price must in numeric or greater than zero", false);
                txtPriceNew.Text = "0";
                return;
            }

            // For example, 1,050 * 4 lots * 100 shares = 420,000.
            txtAmountNew.Text = (price * lot * lotSize).ToString("N0");
        }

        private void TxtPriceNew_TextChanged(object sender, TextChangedEventArgs e)
        {
            // The focus check limits recalculation to user edits; the text set programmatically
            // during load happens before the field takes focus.
            if (txtPriceNew.IsFocused)
                CountAmount();
        }

        private void txtPriceNew_GotFocus(object sender, RoutedEventArgs e)
        {
            // Selecting everything on focus lets typing replace the whole value.
            txtPriceNew.SelectAll();
        }

        private void txtQtyNew_GotFocus(object sender, RoutedEventArgs e)
        {
            txtQtyNew.SelectAll();
        }

        private void TxtQtyNew_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Same focus check as the price field, so only user edits trigger a recalculation.
            if (txtQtyNew.IsFocused)
                CountAmount();
        }
    }
}
