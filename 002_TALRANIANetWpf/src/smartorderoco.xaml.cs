/*
 * Builds and sends a pair of conditional orders for one client and one stock: a sell-on-drop (stop
 * loss) side and a buy-on-up (take profit) side. On load it binds the client and stock combo boxes
 * to tables in App.DSetTALRANIA, fills the 1–30 day GTC lists, and subscribes to quote and
 * stock-balance events, which are unsubscribed again on unload. Choosing a client or stock resets
 * both sides and requests a balance; quote events then fill the price box and balance events fill
 * the balance in lots. The two sides' checkboxes, GTC checks and day lists mirror each other, so
 * both sides are always switched together. Each pair of percent and value boxes recomputes its
 * partner only while the edited box has focus, and Send validates, asks for confirmation, then
 * sends each checked side with consecutive client order IDs.
 */
using TALRANIA.Net.Data;
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace TALRANIA.Net.Wpf
{
    /// <summary>
    /// Interaction logic for SmartOrderOCO.xaml
    /// </summary>
    public partial class SmartOrderOCO : Window
    {
        /// <summary>
        /// lastPrice is the price shown for LastStockID, and lotSize divides the raw balance into
        /// lots; lotSize is reloaded only when a selected stock is not suspended, so after a
        /// suspended stock it keeps the previous stock's value.
        /// </summary>
        double lastPrice = 0, lotSize = 0;
        /// <summary>
        /// Filters quote events so only updates for the currently selected stock are shown; it
        /// stays empty until a stock has been selected.
        /// </summary>
        string LastStockID = "";

        public SmartOrderOCO()
        {
            InitializeComponent();            
        }

        private void Window_KeyDown(object sender, KeyEventArgs e)
        {

        }

        /// <summary>
        /// Removes the same two handlers added in Window_Loaded, so the application-wide data set
        /// no longer calls into this window after it is closed.
        /// </summary>
        private void Window_Unloaded(object sender, RoutedEventArgs e)
        {
            App.DSetTALRANIA.OnStockBalanceLastData -= DSetTALRANIA_OnStockBalanceLastData;
            App.DSetTALRANIA.OnQuoteDataChanged -= DSetTALRANIA_OnQuoteDataChanged;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            //load combobox client id
            cboClient.ItemsSource = App.DSetTALRANIA.Client;
            cboClient.DisplayMemberPath = "ClientID";
            // Setting SelectedIndex here raises cboClient_SelectionChanged, which runs before the
            // stock list below has been bound.
            cboClient.SelectedIndex = 0;

            cboStock.ItemsSource = App.DSetTALRANIA.Stock;
            cboStock.DisplayMemberPath = "StockID";
            // Raises cboStock_SelectionChanged, which sets LastStockID and lotSize and requests
            // the balance for the first stock.
            cboStock.SelectedIndex = 0;
            
            OB.HideComboBox();

            // Entries 1 to 30 sit at indexes 0 to 29; the GTC handlers compute the day count as
            // SelectedIndex + 1.
            for (int i = 1; i <= 30; i++)
            {
                cboLossGTC.Items.Add(i.ToString());
                cboProfitGTC.Items.Add(i.ToString());
            }
            cboLossGTC.SelectedIndex = 0;
            cboProfitGTC.SelectedIndex = 0;

            // Subscriptions are paired one-for-one with the removals in Window_Unloaded; adding a
            // handler here requires removing it there.
            App.DSetTALRANIA.OnStockBalanceLastData += DSetTALRANIA_OnStockBalanceLastData;
            App.DSetTALRANIA.OnQuoteDataChanged += DSetTALRANIA_OnQuoteDataChanged;
        }

        /// <summary>
        /// Acts only when the event's code list contains the selected stock, and falls back to
        /// ClosePrice when there is no positive traded price; for example, LastTradedPrice 0 and
        /// ClosePrice 1250 show "1,250".
        /// </summary>
        private void DSetTALRANIA_OnQuoteDataChanged(object sender, QuoteDataEventArgs e)
        {
            if (e.CodeList.Contains(LastStockID))
            {                
                S21DSet.QuoteRow quoteRow = App.DSetTALRANIA.Quote.FindByCode(LastStockID);
                if (quoteRow == null) return;

                lastPrice = quoteRow.LastTradedPrice;
                if (lastPrice <= 0) lastPrice = quoteRow.ClosePrice;

                txtPrice.Text = lastPrice.ToString("N0");
            }
        }

        /// <summary>
        /// Compares client IDs case-insensitively and converts the balance to whole lots; for
        /// example, balance 1500 with lotSize 100 gives Floor(15) = "15".
        /// </summary>
        private void DSetTALRANIA_OnStockBalanceLastData(object sender, StockBalanceDataEventArgs e)
        {
            if (e.ClientID.ToUpper() != cboClient.Text.ToUpper()) return;

            txtBalance.Text = (Math.Floor(App.doubletryparse(e.Balance) / lotSize)).ToString("N0");
        }

        private void cboClient_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A negative index means nothing is selected, so there is no row to read.
            if (cboClient.SelectedIndex < 0) return;
            
            // Indexes the Client table by the combo index, which relies on the combo items being
            // that same table in the same order.
            S21DSet.ClientRow clientRow = App.DSetTALRANIA.Client[cboClient.SelectedIndex];
            if (clientRow != null)
            {
                txtBalance.Text = "0";
                tbClientName.Text = clientRow.ClientName;

                ClearSmart();

                // Requests the balance for the new client and the currently displayed stock; the
                // answer arrives later through DSetTALRANIA_OnStockBalanceLastData.
                App.RequestStockBalance(clientRow.ClientID, cboStock.Text, "RG");
            }
        }

        private void cboStock_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (cboStock.SelectedIndex < 0) return;

            S21DSet.StockRow stockRow = App.DSetTALRANIA.Stock[cboStock.SelectedIndex];
            if (stockRow == null) return;

            tbStockName.Text = stockRow.StockName;
            tbLiquidity.Text = App.GetLiquidity(stockRow.StockID);

            // Passes the new stock code to OB.
            OB.GetData(stockRow.StockID);

            txtBalance.Text = "0";
            // Clearing lastPrice and moving LastStockID means only quotes for the new stock will
            // refill txtPrice.
            lastPrice = 0;
            LastStockID = stockRow.StockID;

            ClearSmart();

            // For a suspended stock only a message is shown: lotSize is not reloaded and no
            // balance is requested, so txtBalance stays "0".
            if (App.CekSuspendStock(stockRow.SuspendSell))
            {
                ShowMessage("Stock Already Suspend!!!");
            }
            else
            {
                lotSize = App.GetStockLotSize(stockRow.StockID);
                App.RequestStockBalance(cboClient.Text, stockRow.StockID, "RG");
            }
        }

        /// <summary>
        /// Unchecks both sides; the checkbox handlers also keep the two sides mirrored, so they end
        /// up in the same state.
        /// </summary>
        private void ClearSmart()
        {
            chkStopLoss.IsChecked = false;
            chkTakeProfit.IsChecked = false;
        }

        /// <summary>
        /// Shows the text in a new, non-modal NotifikasiGeneral window with an empty first
        /// argument.
        /// </summary>
        private void ShowMessage(string theMessage)
        {
            NotifikasiGeneral n = new NotifikasiGeneral();
            n.SetMessage("", theMessage, true);
            n.Show();
        }

        private void Send_Click(object sender, RoutedEventArgs e)
        {
            // Nothing is generated or sent unless validasiArms passes every check.
            if (!validasiArms()) return;

            //clientorderID 1 untuk profit
            //clientorderID 2 untuk stoploss
            App.GenerateClientOrderID();

            string condition = "";
            string qty = "";
            string price = "";

            // Uses the two values after App.ClientOrderId; for example, ClientOrderId 500 gives
            // "501" for take profit and "502" for stop loss.
            string clientOrderID = (App.ClientOrderId + 1).ToString();
            string clientOrderID_oco = (App.ClientOrderId + 2).ToString();

            ConfirmOrder confirm = new ConfirmOrder();
            // The dialog shows only the first ID and txtPrice; if it is not confirmed, nothing is
            // sent and the window stays open.
            confirm.SetMessage("OCO", cboStock.Text, txtPrice.Text, "0", cboClient.Text, clientOrderID);
            if (confirm.ShowDialog() != true) return;

            //send profit
            if (chkTakeProfit.IsChecked == true)
            {
                // Quantity and price are sent as the parsed doubles re-rendered with ToString, not
                // as the "N0" text shown in the boxes.
                qty = App.doubletryparse(txtProfitQtyValue.Text).ToString();
                price = App.doubletryparse(txtProfitValue.Text).ToString();

                // The take-profit condition has the form "Q." + stock + ".56>=" + price, and it is
                // sent with the flag true, the tag "BuyOnUp@" plus the first ID, and the profit
                // GTC text.
                condition = "Q." + cboStock.Text + ".56>=" + price;
                App.sendSmartOrder(condition, cboClient.Text, clientOrderID, cboStock.Text
                , qty, price, true, "BuyOnUp@" + clientOrderID, cboProfitGTC.Text);

                System.Threading.Thread.Sleep(2);
            }

                       
            //send stoploss
            if (chkStopLoss.IsChecked == true)
            {
                qty = App.doubletryparse(txtLossQtyValue.Text).ToString();
                price = App.doubletryparse(txtLossValue.Text).ToString();

                //kondisi >0 supaya stock yg stocknya kosong gk di trigger
                condition = "Q." + cboStock.Text + ".56<=" + price + "&&Q." + cboStock.Text + ".56>0";
                // Sent with the second ID and the flag false, but its tag reuses the first ID, so
                // both orders carry the same base ID in their tags.
                App.sendSmartOrder(condition, cboClient.Text, clientOrderID_oco, cboStock.Text
                , qty, price, false, "SellOnDrop@" + clientOrderID, cboLossGTC.Text);
            }
            // Closing raises Unloaded, which removes the event handlers.
            this.Close();
        }

        /// <summary>
        /// Turning a side off zeroes its four boxes and clears the GTC date. Enabling follows the
        /// checked state, and the mirror at the end sets chkTakeProfit, whose handler writes the
        /// same value back; WPF raises no event for an unchanged IsChecked, so this stops after one
        /// round.
        /// </summary>
        private void chkStopLoss_Checked(object sender, RoutedEventArgs e)
        {
            if (chkStopLoss.IsChecked == false)
            {
                tbLossGTCDay.Text = "";

                txtLossPercent.Text = "0";
                txtLossValue.Text = "0";
                txtLossQtyPercent.Text = "0";
                txtLossQtyValue.Text = "0";
            }

            chkLossGTC.IsEnabled = chkStopLoss.IsChecked == true;
            txtLossPercent.IsEnabled = chkStopLoss.IsChecked == true;
            txtLossValue.IsEnabled = chkStopLoss.IsChecked == true;
            txtLossQtyPercent.IsEnabled = chkStopLoss.IsChecked == true;
            txtLossQtyValue.IsEnabled = chkStopLoss.IsChecked == true;

            //stoploss saying profittake di centang otomatis
            chkTakeProfit.IsChecked = chkStopLoss.IsChecked == true;
        }

        /// <summary>
        /// Turning GTC off resets the day list to index 0 (1 day) and mirrors the state to the
        /// profit side.
        /// </summary>
        private void chkLossGTC_Checked(object sender, RoutedEventArgs e)
        {
            cboLossGTC.IsEnabled = chkLossGTC.IsChecked == true;
            if (chkLossGTC.IsChecked == false) cboLossGTC.SelectedIndex = 0;

            //stoploss saying profittake di centang otomatis
            chkProfitGTC.IsChecked = chkLossGTC.IsChecked == true;
        }

        private void cboLossGTC_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Index -1 means no selection; resetting to 0 re-enters this handler with a valid
            // index.
            if (cboLossGTC.SelectedIndex < 0)
            {
                cboLossGTC.SelectedIndex = 0;
            }
            // Passes the day count as a string, for example index 4 gives "5", and shows the
            // returned date as dd-MMM-yyyy.
            tbLossGTCDay.Text = App.Calculatedate((cboLossGTC.SelectedIndex + 1).ToString()).ToString("dd-MMM-yyyy");

            //stoploss saying profittake di centang otomatis
            cboProfitGTC.SelectedIndex = cboLossGTC.SelectedIndex;
        }

        private void txtLossPercent_TextChanged(object sender, TextChangedEventArgs e)
        {
            // The focus check makes only typing trigger a recomputation, so programmatic writes
            // from the partner handler do not bounce back.
            if (txtLossPercent.IsFocused)
            {
                // When App.absolute returns true the text is replaced with "0.00", which raises
                // this handler again while the box still has focus.
                if (App.absolute(txtLossPercent.Text)) txtLossPercent.Text = "0.00";

                // This local lastPrice shadows the field and reads the displayed price instead.
                double lastPrice = App.doubletryparse(txtPrice.Text);
                if (lastPrice == 0) return;

                double percent = App.doubletryparse(txtLossPercent.Text) / 100;
                // For example, price 1000 and 5% give 1000 - 50 = 950 before App.FloorPriceFraksi
                // adjusts it.
                double price = App.FloorPriceFraksi(lastPrice - (percent * lastPrice));
                txtLossValue.Text = price.ToString("N0");
            }
        }

        private void txtLossValue_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (txtLossValue.IsFocused)
            {
                if (App.absolute(txtLossValue.Text))
                {
                    txtLossValue.Text = "0";
                    return;
                }

                double price = App.doubletryparse(txtLossValue.Text);
                double lastPrice = App.doubletryparse(txtPrice.Text);
                // No percent is computed for a zero price or a trigger at or above the last price.
                if (lastPrice == 0 || lastPrice <= price) return;

                //hardcode koma karena klo pakai ',' dan lagi hold backspace smua di anggap desimal
                string txtlossValue = "";
                string priceText = "";
                txtlossValue = txtLossValue.Text.Replace(",", "");
                priceText = this.txtPrice.Text.Replace(",", "");
                // The value is only adjusted and reformatted once it has at least as many digits
                // as the price, so a partly typed number is not rewritten; the caret is then moved
                // to the end.
                if (txtlossValue.Length >= priceText.Length)
                {
                    price = App.FloorPriceFraksi(price);
                    txtLossValue.Text = price.ToString("N0");
                    txtLossValue.Select(txtLossValue.Text.Length, 0);
                }

                // For example, last 1000 and trigger 950 give ((1000 - 950) / 1000) * 100 =
                // "5.00".
                txtLossPercent.Text = (((lastPrice - price) / lastPrice) * 100).ToString("N2");
            }
        }

        private void txtLossQtyPercent_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (txtLossQtyPercent.IsFocused)
            {
                if (App.absolute(txtLossQtyPercent.Text)) txtLossQtyPercent.Text = "0.00";
                // Caps the percent at 100 so the quantity cannot exceed the balance.
                if (App.doubletryparse(txtLossQtyPercent.Text) > 100) txtLossQtyPercent.Text = "100";

                double balance = App.doubletryparse(txtBalance.Text);
                if (balance == 0) return;

                double percent = App.doubletryparse(txtLossQtyPercent.Text) / 100;
                // The balance is in lots; for example, 15 lots at 50% give Floor(7.5) = 7.
                double qty = Math.Floor(percent * balance);
                txtLossQtyValue.Text = qty.ToString("N0");
            }
        }

        private void txtLossQtyValue_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (txtLossQtyValue.IsFocused)
            {
                if (App.absolute(txtLossQtyValue.Text))
                {
                    txtLossQtyPercent.Text = "0";
                    txtLossQtyValue.Text = "0";
                    return;
                }

                double balance = App.doubletryparse(txtBalance.Text);
                // A quantity above the balance is replaced by the balance text itself.
                if (App.doubletryparse(txtLossQtyValue.Text) > balance) txtLossQtyValue.Text = txtBalance.Text;

                if (balance == 0) return;

                double qty = App.doubletryparse(txtLossQtyValue.Text);
                // For example, 7 of 15 lots give "46.67".
                txtLossQtyPercent.Text = ((qty / balance) * 100).ToString("N2");
            }
        }

        /// <summary>
        /// Mirrors chkStopLoss_Checked: turning off zeroes the profit boxes, and the last line
        /// mirrors the state back to the stop-loss side.
        /// </summary>
        private void chkTakeProfit_Checked(object sender, RoutedEventArgs e)
        {
            if (chkTakeProfit.IsChecked == false)
            {
                tbProfitGTCDay.Text = "";

                txtProfitPercent.Text = "0";
                txtProfitValue.Text = "0";
                txtProfitQtyPercent.Text = "0";
                txtProfitQtyValue.Text = "0";
            }

            chkProfitGTC.IsEnabled = chkTakeProfit.IsChecked == true;
            txtProfitPercent.IsEnabled = chkTakeProfit.IsChecked == true;
            txtProfitValue.IsEnabled = chkTakeProfit.IsChecked == true;
            txtProfitQtyPercent.IsEnabled = chkTakeProfit.IsChecked == true;
            txtProfitQtyValue.IsEnabled = chkTakeProfit.IsChecked == true;

            //stoploss saying profittake di centang otomatis
            chkStopLoss.IsChecked = chkTakeProfit.IsChecked == true;
        }

        /// <summary>
        /// Same pairing as chkLossGTC_Checked, copying this state to the loss side.
        /// </summary>
        private void chkProfitGTC_Checked(object sender, RoutedEventArgs e)
        {
            cboProfitGTC.IsEnabled = chkProfitGTC.IsChecked == true;
            if (chkProfitGTC.IsChecked == false) cboProfitGTC.SelectedIndex = 0;

            //stoploss saying profittake di centang otomatis
            chkLossGTC.IsChecked = chkProfitGTC.IsChecked == true;
        }

        /// <summary>
        /// Same index handling and date display as cboLossGTC_SelectionChanged, copying the index
        /// to the loss list.
        /// </summary>
        private void cboProfitGTC_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (cboProfitGTC.SelectedIndex < 0)
            {
                cboProfitGTC.SelectedIndex = 0;
            }

            tbProfitGTCDay.Text = App.Calculatedate((cboProfitGTC.SelectedIndex + 1).ToString()).ToString("dd-MMM-yyyy");

            //stoploss saying profittake di centang otomatis
            cboLossGTC.SelectedIndex = cboProfitGTC.SelectedIndex;
        }

        private void txtProfitPercent_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (txtProfitPercent.IsFocused)
            {
                if (App.absolute(txtProfitPercent.Text)) txtProfitPercent.Text = "0.00";

                double lastPrice = App.doubletryparse(txtPrice.Text);
                if (lastPrice == 0) return;

                double percent = App.doubletryparse(txtProfitPercent.Text);
                // For example, price 1000 and 5% give 1000 + 50 = 1050 before App.FloorPriceFraksi
                // adjusts it.
                double price = App.FloorPriceFraksi(lastPrice + ((percent / 100) * lastPrice));
                txtProfitValue.Text = price.ToString("N0");
            }
        }

        private void txtProfitValue_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (txtProfitValue.IsFocused)
            {
                if (App.absolute(txtProfitValue.Text))
                {
                    txtProfitValue.Text = "0";
                    return;
                }

                double price = App.doubletryparse(txtProfitValue.Text);
                double lastPrice = App.doubletryparse(txtPrice.Text);
                // A take-profit trigger must be above the last price; otherwise the percent is
                // left unchanged.
                if (lastPrice == 0 || lastPrice >= price) return;

                //hardcode koma karena klo pakai ',' dan lagi hold backspace smua di anggap desimal
                string txtProffitValue = "";
                string priceText = "";
                txtProffitValue = txtProfitValue.Text.Replace(",", "");
                priceText = this.txtPrice.Text.Replace(",", "");
                if (txtProffitValue.Length >= priceText.Length)
                {
                    price = App.FloorPriceFraksi(price);
                    txtProfitValue.Text = price.ToString("N0");
                    txtProfitValue.Select(txtProfitValue.Text.Length, 0);
                }

                // For example, last 1000 and trigger 1050 give "5.00".
                txtProfitPercent.Text = (((price - lastPrice) / lastPrice) * 100).ToString("N2");
            }
        }

        /// <summary>
        /// Same clamp and floor as the loss quantity, applied to the profit side.
        /// </summary>
        private void txtProfitQtyPercent_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (txtProfitQtyPercent.IsFocused)
            {
                if (App.absolute(txtProfitQtyPercent.Text)) txtProfitQtyPercent.Text = "0.00";
                if (App.doubletryparse(txtProfitQtyPercent.Text) > 100) txtProfitQtyPercent.Text = "100";

                double balance = App.doubletryparse(txtBalance.Text);
                if (balance == 0) return;

                double percent = App.doubletryparse(txtProfitQtyPercent.Text) / 100;
                double qty = Math.Floor(percent * balance);
                txtProfitQtyValue.Text = qty.ToString("N0");
            }
        }

        /// <summary>
        /// Same balance cap and percent as txtLossQtyValue_TextChanged.
        /// </summary>
        private void txtProfitQtyValue_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (txtProfitQtyValue.IsFocused)
            {
                if (App.absolute(txtProfitQtyValue.Text))
                {
                    txtProfitQtyPercent.Text = "0";
                    txtProfitQtyValue.Text = "0";
                    return;
                }

                double balance = App.doubletryparse(txtBalance.Text);
                if (App.doubletryparse(txtProfitQtyValue.Text) > balance) txtProfitQtyValue.Text = txtBalance.Text;

                if (balance == 0) return;

                double qty = App.doubletryparse(txtProfitQtyValue.Text);
                txtProfitQtyPercent.Text = ((qty / balance) * 100).ToString("N2");
            }
        }

        /// <summary>
        /// Checks run in order and the first failure shows its message and returns false: at least
        /// one side must be checked, and for each checked side both trigger boxes and both quantity
        /// boxes must be nonzero, with the stop below and the profit above txtPrice.
        /// </summary>
        private bool validasiArms()
        {
            
                
                if (chkStopLoss.IsChecked == false && chkTakeProfit.IsChecked == false)
                {
                    ShowMessage("Must select at least one Smart Order type");
                    return false;
                }

                //additional validation
                double stopValue = 0;
                double lastPrice = App.doubletryparse(txtPrice.Text);
                if (chkStopLoss.IsChecked == true)
                {
                    // Both the percent and the price box must be nonzero.
                    if (App.doubletryparse(txtLossPercent.Text) == 0 || App.doubletryparse(txtLossValue.Text) == 0)
                    {
                        ShowMessage("Sell On Drop Trigger Condition must not zero");
                        return false;
                    }
                    if (App.doubletryparse(txtLossQtyPercent.Text) == 0 || App.doubletryparse(txtLossQtyValue.Text) == 0)
                    {
                        ShowMessage("Sell On Drop Quantity must not zero");
                        return false;
                    }

                    lastPrice = App.doubletryparse(txtPrice.Text);
                    stopValue = App.doubletryparse(txtLossValue.Text);
                    if (stopValue >= lastPrice)
                    {
                        ShowMessage("Sell On Drop must lower than last price");
                        return false;
                    }
                }

                if (chkTakeProfit.IsChecked == true)
                {
                    if (App.doubletryparse(txtProfitPercent.Text) == 0 || App.doubletryparse(txtProfitValue.Text) == 0)
                    {
                        ShowMessage("Buy On Up Trigger Condition must not zero");
                        return false;
                    }
                    if (App.doubletryparse(txtProfitQtyPercent.Text) == 0 || App.doubletryparse(txtProfitQtyValue.Text) == 0)
                    {
                        ShowMessage("Buy On Up Quantity must not zero");
                        return false;
                    }

                    lastPrice = App.doubletryparse(txtPrice.Text);
                    stopValue = App.doubletryparse(txtProfitValue.Text);
                    if (stopValue <= lastPrice)
                    {
                        ShowMessage("Buy On Up must higher than last price");
                        return false;
                    }
                }

                return true;
            
        }
    }
}
