/*
 * Runs a WPF window where the user picks a client and a stock, watches its live price and
 * holdings, and places a take-profit and/or stop-loss smart order on that holding. Window_Loaded
 * binds the combo boxes to the shared App.DSetTALRANIA tables and subscribes to its quote and
 * balance events. The selection handlers then record LastStockID and request a balance, and the
 * events refresh txtPrice and txtBalance. Each price and quantity pair of percent and value boxes
 * recomputes its partner from txtPrice or txtBalance. Send_Click validates, sends one order per
 * ticked type and closes the window, and Window_Unloaded detaches the events.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace TALRANIA.Net.Wpf
{
    /// <summary>
    /// Interaction logic for SmartOrderPortfolio.xaml
    /// </summary>
    public partial class SmartOrderPortfolio : Window
    {
        public SmartOrderPortfolio()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Set only by the quote handler, which shows it in txtPrice; the calculations below read
        /// txtPrice, not this field. It is reset to 0 on each stock change.
        /// </summary>
        private double lastPrice = 0;
        /// <summary>
        /// Shares per lot for the selected stock, from App.GetStockLotSize. It divides the raw
        /// balance in the balance handler, so txtBalance is a lot count. It is only assigned when
        /// the selected stock is not suspended.
        /// </summary>
        private double lotSize = 0;
        /// <summary>
        /// Stock whose quotes drive txtPrice; quote events for any other code are ignored.
        /// </summary>
        string LastStockID = "";

        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            
        }

        /// <summary>
        /// The handlers attached in Window_Loaded belong to the shared App.DSetTALRANIA. If they
        /// stayed attached, they would keep this window referenced and running after it closes.
        /// </summary>
        private void Window_Unloaded(object sender, RoutedEventArgs e)
        {
            App.DSetTALRANIA.OnStockBalanceLastData -= DSetTALRANIA_OnStockBalanceLastData;
            App.DSetTALRANIA.OnQuoteDataChanged -= DSetTALRANIA_OnQuoteDataChanged;
        }
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Setting SelectedIndex to 0 raises SelectionChanged, so the first client and first
            // stock load at once through their selection handlers.
            cboClient.ItemsSource = App.DSetTALRANIA.Client;
            cboClient.DisplayMemberPath = "ClientID";
            cboClient.SelectedIndex = 0;

            cboStock.ItemsSource = App.DSetTALRANIA.Stock;
            cboStock.DisplayMemberPath = "StockID";
            cboStock.SelectedIndex = 0;

            OB.HideComboBox();

            // Both GTC lists hold "1" to "30"; the selection handlers turn index i into i+1 days.
            for (int i = 1; i <= 30; i++)
            {
                cboLossGTC.Items.Add(i.ToString());
                cboProfitGTC.Items.Add(i.ToString());
            }
            cboLossGTC.SelectedIndex = 0;
            cboProfitGTC.SelectedIndex = 0;
            // Subscribed after the controls are filled, and removed again in Window_Unloaded.
            App.DSetTALRANIA.OnStockBalanceLastData += DSetTALRANIA_OnStockBalanceLastData;
            App.DSetTALRANIA.OnQuoteDataChanged += DSetTALRANIA_OnQuoteDataChanged;
           
        }
        /// <summary>
        /// e.CodeList holds the codes whose quotes changed; only a change to LastStockID is looked
        /// up and shown.
        /// </summary>
        private void DSetTALRANIA_OnQuoteDataChanged(object sender, TALRANIA.Net.Data.QuoteDataEventArgs e)
        {
            if (e.CodeList.Contains(LastStockID))
            {
                var theRow = App.DSetTALRANIA.Quote.FindByCode(LastStockID);
                if (theRow == null) return;

                lastPrice = theRow.LastTradedPrice;
                // With no positive traded price, the close price is shown instead. The N0 format
                // drops decimals, and it inserts group separators, which Send_Click and the value
                // handlers strip or reparse.
                if (lastPrice <= 0) lastPrice = theRow.ClosePrice;

                txtPrice.Text = lastPrice.ToString("N0");
            }
        }

        /// <summary>
        /// The client ID is compared case-insensitively with the combo text, and the stock is not
        /// checked. Example: balance "2550" with lotSize 100 gives 25.5, floored to 25, shown as
        /// "25".
        /// </summary>
        private void DSetTALRANIA_OnStockBalanceLastData(object sender, TALRANIA.Net.Data.StockBalanceDataEventArgs e)
        {
            if (e.ClientID.ToUpper() != cboClient.Text.ToUpper()) return;

            txtBalance.Text = Math.Floor(App.doubletryparse(e.Balance) / lotSize).ToString("N0");
        }

        /// <summary>
        /// A new client resets the balance display and unticks both order types before asking for
        /// that client's balance of the current stock. "RG" is passed as it stands.
        /// </summary>
        private void cboClient_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (cboClient.SelectedIndex < 0) return;

            var theClient = App.DSetTALRANIA.Client[cboClient.SelectedIndex];
            if (theClient != null)
            {
                txtBalance.Text = "0";
                tbClientName.Text = theClient.ClientName;

                ClearSmart();
                App.RequestStockBalance(theClient.ClientID, cboStock.Text, "RG");
            }
        }

        /// <summary>
        /// LastStockID is set before the suspend check, so quotes for a suspended stock still
        /// update txtPrice. A suspended stock stops before the lot size and balance request, so
        /// txtBalance stays "0" and the quantity handlers have nothing to work from.
        /// </summary>
        private void cboStock_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (cboStock.SelectedIndex < 0) return;

            var theStock = App.DSetTALRANIA.Stock[cboStock.SelectedIndex];
            if (theStock == null) return;

            tbStockName.Text = theStock.StockName;
            tbLiquidity.Text = App.GetLiquidity(theStock.StockID);
            OB.GetData(theStock.StockID);
            
            txtBalance.Text = "0";
            lastPrice = 0;

            LastStockID = theStock.StockID;

            ClearSmart();
            if (App.CekSuspendStock(theStock.SuspendSell))
            {
                ShowMessage("Stock Already Suspend!!!");
                return;
            }

            lotSize = App.GetStockLotSize(theStock.StockID);
            App.RequestStockBalance(cboClient.Text, theStock.StockID, "RG");
        }
        /// <summary>
        /// Only unticks the two boxes; resetting the fields happens in chkStopLoss_Checked and
        /// chkTakeProfit_Checked, which handle the unticked state.
        /// </summary>
        private void ClearSmart()
        {
            chkStopLoss.IsChecked = false;
            chkTakeProfit.IsChecked = false;
        }

        /// <summary>
        /// Shows a non-modal notification; callers return straight after it, so validation stops at
        /// the first failure.
        /// </summary>
        void ShowMessage(string theMessage)
        {
            NotifikasiGeneral notif = new NotifikasiGeneral();
            notif.SetMessage("", theMessage, true);
            notif.Show();
        }

        /// <summary>
        /// Orders are sent only when validasiArms passes and the confirmation dialog is not
        /// cancelled.
        /// </summary>
        private void Send_Click(object sender, RoutedEventArgs e)
        {
            if (!validasiArms()) return;

            // After GenerateClientOrderID, take-profit uses ClientOrderId+1 and stop-loss
            // ClientOrderId+2. Both carry a tag ending in "@" plus the +1 id, so the pair shares
            // one reference.
            App.GenerateClientOrderID();
            string Condition = "";

            string Qty = "";
            string Price = "";
            
            string cliLoss = (App.ClientOrderId + 1).ToString();
            string cliloss2 = (App.ClientOrderId + 2).ToString();

            ConfirmOrder confirm = new ConfirmOrder();
            confirm.SetMessage("SP", cboStock.Text, txtPrice.Text, "0", cboClient.Text,cliLoss);
            if (confirm.ShowDialog() == false)
            {
                return;
            }

            if (chkTakeProfit.IsChecked.Value)
            {
                // Quantity and price are reparsed with App.doubletryparse and rewritten with the
                // default ToString, so the order gets a plain number instead of the N0 display
                // text.
                Qty = App.doubletryparse(txtProfitQtyValue.Text).ToString();
                Price = App.doubletryparse(txtProfitValue.Text).ToString();
                // Example: stock "ABCD" with price 1050 gives "Q.ABCD.56>=1050", the trigger for
                // reaching the target.
                Condition = "Q." + cboStock.Text + ".56>=" + Price;

                App.sendSmartOrder(Condition, cboClient.Text, cliLoss, cboStock.Text, Qty, Price, false, "PortfolioTakeProfit@" + cliLoss, cboProfitGTC.Text);
                System.Threading.Thread.Sleep(2);
            }

            if (chkStopLoss.IsChecked.Value)
            {
                Qty = App.doubletryparse(txtLossQtyValue.Text).ToString();
                Price = App.doubletryparse(txtLossValue.Text).ToString();
                // The added "&&Q.ABCD.56>0" part stops a zero reading from satisfying the "<="
                // test.
                Condition = "Q." + cboStock.Text + ".56<=" + Price + "&&Q." + cboStock.Text + ".56>0";
                App.sendSmartOrder(Condition, cboClient.Text, cliloss2, cboStock.Text, Qty, Price, false, "PortfolioStopLoss@" + cliLoss, cboLossGTC.Text);

            }

            // Closing raises Unloaded, which detaches the data handlers.
            Close();
        }

        /// <summary>
        /// Unticking clears the stop-loss fields and the GTC date, then every stop-loss input is
        /// enabled or disabled to match the box. chkLossGTC's own tick is left as it was.
        /// </summary>
        private void chkStopLoss_Checked(object sender, RoutedEventArgs e)
        {
            if (!chkStopLoss.IsChecked.Value)
            {
                tbLossGTCDay.Text = "";
                txtLossPercent.Text = "0";
                txtLossValue.Text = "0";
                txtLossQtyPercent.Text = "0";
                txtLossQtyValue.Text = "0";
            }

            chkLossGTC.IsEnabled = chkStopLoss.IsChecked.Value;
            txtLossPercent.IsEnabled = chkStopLoss.IsChecked.Value;
            txtLossValue.IsEnabled = chkStopLoss.IsChecked.Value;
            txtLossQtyPercent.IsEnabled = chkStopLoss.IsChecked.Value;
            txtLossQtyValue.IsEnabled = chkStopLoss.IsChecked.Value;

        }


        /// <summary>
        /// Turning GTC off disables the combo and returns it to index 0, which is one day.
        /// </summary>
        private void chkLossGTC_Checked(object sender, RoutedEventArgs e)
        {
            cboLossGTC.IsEnabled = chkLossGTC.IsChecked.Value;
            if (!chkLossGTC.IsChecked.Value) cboLossGTC.SelectedIndex = 0;
        }

        /// <summary>
        /// An index of -1 is forced back to 0, which raises this handler again with a valid index.
        /// Example: index 4 gives "5" to App.Calculatedate, and the date is shown as dd-MMM-yyyy.
        /// </summary>
        private void cboLossGTC_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (cboLossGTC.SelectedIndex < 0)
            {
                cboLossGTC.SelectedIndex = 0;
            }
            
            int GTCDay;
            GTCDay = cboLossGTC.SelectedIndex + 1;
            tbLossGTCDay.Text = App.Calculatedate(GTCDay.ToString()).ToString("dd-MMM-yyyy");
                
        }
        /// <summary>
        /// Acts only while this box has focus, so text set here by the value handler does not loop
        /// back. Example: price 1000 at 5% gives 1000 - 50 = 950, which App.FloorPriceFraksi then
        /// adjusts.
        /// </summary>
        private void txtLossPercent_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (txtLossPercent.IsFocused)
            {
                if (App.absolute(txtLossPercent.Text)) txtLossPercent.Text = "0.00";

                double lastprice = App.doubletryparse(txtPrice.Text);
                if (lastprice == 0) return;

                double selectedpercent = App.doubletryparse(txtLossPercent.Text) / 100;
                double reffprice = App.FloorPriceFraksi(lastprice - (selectedpercent * lastprice));
                txtLossValue.Text = reffprice.ToString("N0");
            }

           
        }


        /// <summary>
        /// Nothing is recalculated when there is no price or when the entered value is not below
        /// it. The value is snapped with App.FloorPriceFraksi and the caret moved to the end only
        /// once its digit count, after removing commas, reaches the price's. Shorter input is left
        /// as typed. Example: price "1,000" has 4 digits, so typing "955" is not snapped, and the
        /// percent becomes (1000-955)/1000*100 = "4.50".
        /// </summary>
        private void txtLossValue_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (txtLossValue.IsFocused)
            {
                if (App.absolute(txtLossValue.Text))
                {
                    txtLossValue.Text = "0";
                    return;
                }

                double inputval = App.doubletryparse(txtLossValue.Text);
                double lastprice = App.doubletryparse(txtPrice.Text);

                if (lastprice == 0 || lastprice <= inputval) return;

                string tempprice, temploss;

                temploss=txtLossValue.Text.Replace(",", "");
                tempprice=txtPrice.Text.Replace(",", "");
                
                if (! (temploss.Length  < tempprice.Length))
                { 
                    inputval = App.FloorPriceFraksi(inputval); 
                    txtLossValue.Text = inputval.ToString("N0");
                    txtLossValue.Select(txtLossValue.Text.Length, 0);
                }

                txtLossPercent.Text = ((lastprice - inputval) / lastprice * 100).ToString("N2");

            }

        }

        /// <summary>
        /// The percent is capped at 100, and the shares are floor(percent × balance). Example: 30%
        /// of 25 gives 7.5, floored to "7".
        /// </summary>
        private void txtLossQtyPercent_TextChanged(object sender, TextChangedEventArgs e)
        {

            if (txtLossQtyPercent.IsFocused)
            {

                if (App.absolute(txtLossQtyPercent.Text)) txtLossQtyPercent.Text = "0.00";
                if (App.doubletryparse(txtLossQtyPercent.Text) > 100) txtLossQtyPercent.Text = "100";


                double totalsharesperstock = App.doubletryparse(txtBalance.Text);
                if (totalsharesperstock == 0) return;

                double selectedpercent = App.doubletryparse(txtLossQtyPercent.Text) / 100;
                double reffshares = Math.Floor(selectedpercent * totalsharesperstock);
                txtLossQtyValue.Text = reffshares.ToString("N0");
            }
        }


        /// <summary>
        /// A value above the balance is replaced with the balance text. That change re-enters this
        /// handler while focused, and the second pass then finds a value within range. Example: 10
        /// of a balance of 25 gives "40.00".
        /// </summary>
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

                double totalsharesperstock = App.doubletryparse(txtBalance.Text);
                if (App.doubletryparse(txtLossQtyValue.Text) > totalsharesperstock)
                {
                    txtLossQtyValue.Text = txtBalance.Text;
                }
                if (totalsharesperstock == 0) return;

                double userinput = App.doubletryparse(txtLossQtyValue.Text);

                txtLossQtyPercent.Text = ((userinput / totalsharesperstock) * 100).ToString("N2");

            }
        }


        /// <summary>
        /// Same as chkStopLoss_Checked, applied to the take-profit inputs.
        /// </summary>
        private void chkTakeProfit_Checked(object sender, RoutedEventArgs e)
        {
            if (!chkTakeProfit.IsChecked.Value)
            {
                tbProfitGTCDay.Text = "";
                txtProfitPercent.Text = "0";
                txtProfitValue.Text = "0";
                txtProfitQtyPercent.Text = "0";
                txtProfitQtyValue.Text = "0";
            }

            chkProfitGTC.IsEnabled = chkTakeProfit.IsChecked.Value;
            txtProfitPercent.IsEnabled = chkTakeProfit.IsChecked.Value;
            txtProfitValue.IsEnabled = chkTakeProfit.IsChecked.Value;
            txtProfitQtyPercent.IsEnabled = chkTakeProfit.IsChecked.Value;
            txtProfitQtyValue.IsEnabled = chkTakeProfit.IsChecked.Value;
        }

        /// <summary>
        /// Same as chkLossGTC_Checked, applied to the take-profit GTC combo.
        /// </summary>
        private void chkProfitGTC_Checked(object sender, RoutedEventArgs e)
        {
            cboProfitGTC.IsEnabled = chkProfitGTC.IsChecked.Value;
            if (!chkProfitGTC.IsChecked.Value) cboProfitGTC.SelectedIndex = 0;
        }

        /// <summary>
        /// Same day mapping as cboLossGTC_SelectionChanged: index plus one, passed to
        /// App.Calculatedate.
        /// </summary>
        private void cboProfitGTC_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (cboProfitGTC.SelectedIndex < 0)
            {
                cboProfitGTC.SelectedIndex = 0;
            }

            int GTCDay;
            GTCDay = cboProfitGTC.SelectedIndex + 1;
            
            tbProfitGTCDay.Text = App.Calculatedate(GTCDay.ToString()).ToString("dd-MMM-yyyy");
        }

        /// <summary>
        /// Example: price 1000 at 5% gives 1000 + 50 = 1050, which App.FloorPriceFraksi then
        /// adjusts.
        /// </summary>
        private void txtProfitPercent_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (txtProfitPercent.IsFocused)
            {
                if (App.absolute(txtProfitPercent.Text)) txtProfitPercent.Text = "0.00";

                double lastprice = App.doubletryparse(txtPrice.Text);
                if (lastprice == 0) return;

                double selectedpercent = App.doubletryparse(txtProfitPercent.Text);
                double reffprice = App.FloorPriceFraksi(lastprice + ((selectedpercent / 100) * lastprice));
                txtProfitValue.Text = reffprice.ToString("N0");
            }


        }


        /// <summary>
        /// Same as txtLossValue_TextChanged with the direction reversed: it only works on values
        /// above the price. The percent is (value - price) / price, so 1050 over 1000 gives "5.00".
        /// </summary>
        private void txtProfitValue_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (txtProfitValue.IsFocused)
            {
                if (App.absolute(txtProfitValue.Text))
                {
                    txtProfitValue.Text = "0";
                    return;
                }

                double inputval = App.doubletryparse(txtProfitValue.Text);
                double lastprice = App.doubletryparse(txtPrice.Text);

                if (lastprice == 0 || lastprice >= inputval) return;


                string tempprice, temploss;

                
                temploss = txtProfitValue.Text.Replace(",", "");
                tempprice = txtPrice.Text.Replace(",", "");

                if (!(temploss.Length < tempprice.Length))
                { 
                    inputval = App.FloorPriceFraksi(inputval);
                    txtProfitValue.Text = inputval.ToString("N0");
                    txtProfitValue.Select(txtProfitValue.Text.Length, 0);
                }

                txtProfitPercent.Text = ((inputval - lastprice) / lastprice * 100).ToString("N2");

            }

        }

        /// <summary>
        /// Same capping and floor as the stop-loss quantity percent, taken from txtBalance.
        /// </summary>
        private void txtProfitQtyPercent_TextChanged(object sender, TextChangedEventArgs e)
        {

            if (txtProfitQtyPercent.IsFocused)
            {

                if (App.absolute(txtProfitQtyPercent.Text)) txtProfitQtyPercent.Text = "0.00";
                if (App.doubletryparse(txtProfitQtyPercent.Text) > 100) txtProfitQtyPercent.Text = "100";

                double totalsharesperhari = App.doubletryparse(txtBalance.Text);
                if (totalsharesperhari == 0) return;

                double selectedpercent = App.doubletryparse(txtProfitQtyPercent.Text) / 100;
                double reffshares = Math.Floor(selectedpercent * totalsharesperhari) ;
                txtProfitQtyValue.Text = reffshares.ToString("N0");
            }
        }


        /// <summary>
        /// Same clamping to the balance and percent calculation as txtLossQtyValue_TextChanged.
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

                double totalsharesperstock = App.doubletryparse(txtBalance.Text);
                if (App.doubletryparse(txtProfitQtyValue.Text) > totalsharesperstock)
                {
                    txtProfitQtyValue.Text = txtBalance.Text;
                }
                if (totalsharesperstock == 0) return;

                double userinput = App.doubletryparse(txtProfitQtyValue.Text);

                txtProfitQtyPercent.Text = ((userinput / totalsharesperstock) * 100).ToString("N2");

            }
        }

        /// <summary>
        /// Checks run in order and the first failure shows its message and returns false. At least
        /// one type must be ticked. For each ticked type, both trigger boxes and both quantity
        /// boxes must be non-zero. The stop price must be below txtPrice and the profit price above
        /// it.
        /// </summary>
        private bool validasiArms()
        {
            if (chkStopLoss.IsChecked.Value==false && chkTakeProfit.IsChecked.Value==false)
            {
                ShowMessage("Must select at least one Smart Order type");
                return false;
            }
            double reffprice = 0;
            double lastprice = App.doubletryparse(txtPrice.Text);
            if (chkStopLoss.IsChecked.Value == true)
            {
                // Either box at zero rejects the order.
                if (App.doubletryparse(txtLossPercent.Text) == 0 || App.doubletryparse(txtLossValue.Text) == 0)
                {
                    ShowMessage("Stop Loss Trigger Condition must not zero");
                    return false;
                }
                if (App.doubletryparse(txtLossQtyPercent.Text) == 0 || App.doubletryparse(txtLossQtyValue.Text) == 0)
                {
                    ShowMessage("Stop Loss Quantity must not zero");
                    return false;
                }

                lastprice = App.doubletryparse(txtPrice.Text);
                reffprice = App.doubletryparse(txtLossValue.Text);
                if (reffprice >= lastprice)
                {
                    ShowMessage("Stop Loss must lower than last price");
                    return false;
                }
            }


            // The take-profit checks mirror the stop-loss ones, but the target must be strictly
            // above txtPrice.
            if (chkTakeProfit.IsChecked.Value == true)
            {
                if (App.doubletryparse(txtProfitPercent.Text) == 0 || App.doubletryparse(txtProfitValue.Text) == 0)
                {
                    ShowMessage("Take Profit Trigger Condition must not zero");
                    return false;
                }
                if (App.doubletryparse(txtProfitQtyPercent.Text) == 0 || App.doubletryparse(txtProfitQtyValue.Text) == 0)
                {
                    ShowMessage("Take Profit Quantity must not zero");
                    return false;
                }
                lastprice = App.doubletryparse(txtPrice.Text);
                reffprice = App.doubletryparse(txtProfitValue.Text);
                if (reffprice <= lastprice)
                {
                    ShowMessage("Take Profit must higher than last price");
                    return false;
                }

            }

            return true;
        }

    }
}
