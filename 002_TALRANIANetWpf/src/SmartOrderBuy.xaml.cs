/*
 * Collects a buy order for one client and stock, and sends it as a smart buy or a plain buy, with
 * an optional stop-loss and take-profit order linked to it. On load it binds the client and stock
 * lists and subscribes to quote and trade-limit events from App.DSetTALRANIA. Quote events keep
 * lastPrice current for the chosen stock, and trade-limit events fill txtLimit for the chosen
 * client. Changing the client or stock resets the limit, clears the smart options and requests a
 * new limit. Typing in the price, lot, percent and value boxes recomputes the amount and keeps
 * each stop-loss and take-profit percent in step with its value. Send_Click runs validasiArms and
 * a confirmation, then sends the orders under IDs offset from App.ClientOrderId.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using TALRANIA.Net.Data;


namespace TALRANIA.Net.Wpf
{    
    public partial class SmartOrderBuy : System.Windows.Window
    {
        /// <summary>
        /// Last traded price of LastStockID, or its close price when the trade price is not above
        /// zero. It is 0 until a quote arrives and is reset to 0 on each stock change.
        /// SmartBuy_Checked compares the order price with it to choose the trigger direction, and
        /// validasiArms asks for confirmation when the two are equal.
        /// </summary>
        private double lastPrice = 0;
        /// <summary>
        /// Shares per lot for the chosen stock, read from App.GetStockLotSize when the stock
        /// changes; CalculateAmount multiplies by it.
        /// </summary>
        private double lotSize = 0;

        /// <summary>
        /// Stock whose quote events update lastPrice; it is set only in cboStock_SelectionChanged.
        /// </summary>
        private string LastStockID = "";

        public SmartOrderBuy()
        {
            InitializeComponent();
        }

        private void Window_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {

        }

        private void Window_Unloaded(object sender, RoutedEventArgs e)
        {
            // App.DSetTALRANIA outlives this window, so its handlers must be removed here. A new
            // delegate with the same target and method removes the one added in Window_Loaded.
            App.DSetTALRANIA.OnTradeLimitLastData -= new EventHandler<TradeLimitDataEventArgs>(DSetTALRANIA_OnTradeLimitLastData);
            App.DSetTALRANIA.OnQuoteDataChanged -= new EventHandler<QuoteDataEventArgs>(DSetTALRANIA_OnQuoteDataChanged);
        }

        /// <summary>
        /// Binds both combo boxes, fills the GTC choices and subscribes to the data-set events that
        /// Window_Unloaded later removes.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            cboClient.ItemsSource = App.DSetTALRANIA.Client;
            cboClient.DisplayMemberPath = "ClientID";
            cboClient.SelectedIndex = 0;

            cboStock.ItemsSource = App.DSetTALRANIA.Stock;
            cboStock.DisplayMemberPath = "StockID";
            cboStock.SelectedIndex = 0;

            OB.HideComboBox();

            // Adds the strings "1" to "30"; cboSmartBuyGTC_SelectionChanged relies on index 0
            // meaning "1" and index 29 meaning "30".
            for (int i = 1; i <= 30; i++)
                cboSmartBuyGTC.Items.Add(i.ToString());

            App.DSetTALRANIA.OnTradeLimitLastData += new EventHandler<TradeLimitDataEventArgs>(DSetTALRANIA_OnTradeLimitLastData);
            App.DSetTALRANIA.OnQuoteDataChanged += new EventHandler<QuoteDataEventArgs>(DSetTALRANIA_OnQuoteDataChanged);
        }

        /// <summary>
        /// Reacts only when the changed codes include the tracked stock; if the quote lookup
        /// returns null, lastPrice keeps its previous value.
        /// </summary>
        private void DSetTALRANIA_OnQuoteDataChanged(object sender, QuoteDataEventArgs e)
        {
            if (e.CodeList.Contains(LastStockID))
            {
                var q = App.DSetTALRANIA.Quote.FindByCode(LastStockID);
                if (q == null)
                    return;
                                
                // Fallback example: a LastTradedPrice of 0 with a ClosePrice of 1,500 gives a
                // lastPrice of 1,500.
                lastPrice = q.LastTradedPrice;
                if (lastPrice <= 0)
                    lastPrice = q.ClosePrice;
            }

        }

        

        /// <summary>
        /// Replies are matched to the client shown in cboClient, ignoring case and surrounding
        /// spaces, so limits for other clients are ignored.
        /// </summary>
        private void DSetTALRANIA_OnTradeLimitLastData(object sender, TradeLimitDataEventArgs e)
        {            
            if (e == null)
                return;                        

            if (e.ClientID.ToUpper().Trim() != cboClient.Text.Trim().ToUpper())
                return;

            // Values at or below zero show as "0"; others use the current culture's N0 format,
            // e.g. 2500000 becomes "2,500,000" in en-US.
            var tmp = App.doubletryparse(e.TradeLimit);
            if (tmp <= 0)
                txtLimit.Text = "0";
            else
                txtLimit.Text = tmp.ToString("N0");            
        }

        /// <summary>
        /// SelectedIndex indexes App.DSetTALRANIA.Client directly, so the combo items and that
        /// collection must stay in the same order.
        /// </summary>
        private void cboClient_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (cboClient.SelectedIndex < 0)
                return;                                

            var row = App.DSetTALRANIA.Client[cboClient.SelectedIndex];
            if (row != null)
            {                
                // The limit shows "0" until the reply to the request below arrives through
                // DSetTALRANIA_OnTradeLimitLastData.
                txtLimit.Text = "0";
                tbClientName.Text = row.ClientName;

                ClearSmart();

                // The request pairs the new client with whatever stock text is currently shown.
                App.RequestTradeLimit(row.ClientID, cboStock.Text, "RG");
            }
        }
        
        /// <summary>
        /// Indexes App.DSetTALRANIA.Stock by SelectedIndex, so the same ordering rule as for
        /// clients applies.
        /// </summary>
        private void cboStock_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (cboStock.SelectedIndex < 0)
                return;
            
            var row = App.DSetTALRANIA.Stock[cboStock.SelectedIndex];
            if (row == null) return; 
                tbStockName.Text = row.StockName;
                tbLiquidity.Text = App.GetLiquidity(row.StockID);

                OB.GetData(row.StockID);

                txtLimit.Text = "0";
                // lastPrice is zeroed so a price from the previous stock can't decide the smart
                // buy direction; it stays 0 until a quote for the new stock arrives.
                lastPrice = 0;
                LastStockID = row.StockID;
                ClearSmart();
                lotSize = App.GetStockLotSize(row.StockID);
                // For a suspended stock, the method returns before the trade limit is requested.
                if (App.CekSuspendStock(row.SuspendBuy))
                {
                    ShowMessage("Stock Already Suspend!!!");                    
                    return;
                }

                App.RequestTradeLimit(cboClient.Text, row.StockID, "RG");
        }

        /// <summary>
        /// Runs only on focused edits of price or lot, so text set by code does not refresh the
        /// amount.
        /// </summary>
        private void CalculateAmount()
        {
            var tmpPrice = App.doubletryparse(txtPrice.Text);
            var tmpLot = App.doubletryparse(txtLot.Text);
            // For example, 2 lots with lotSize 100 at price 1,000 give 200,000. lotSize stays 0
            // until a stock is chosen.
            var amount = tmpLot * lotSize * tmpPrice;

            txtAmount.Text = amount.ToString("N0");
        }

        /// <summary>
        /// Unchecks all three smart options; callers use it after a client, stock or price change,
        /// so the options must be chosen again for the new values.
        /// </summary>
        private void ClearSmart()
        {
            chkSmartBuy.IsChecked = false;
            chkStopLoss.IsChecked = false;
            chkTakeProfit.IsChecked = false;
        }

        /// <summary>
        /// The IsFocused check limits this to user typing. Editing the price also clears the smart
        /// options, since their trigger direction and stop-loss and take-profit values were based
        /// on the old price.
        /// </summary>
        private void txtPrice_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (txtPrice.IsFocused)
            {
                CalculateAmount();
                ClearSmart();
            }
        }

        private void txtLot_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (txtLot.IsFocused)
            {                
                CalculateAmount();
            }
        }

        /// <summary>
        /// Show is non-modal, so callers carry on or return at once while the message stays open.
        /// </summary>
        private void ShowMessage(string theMessage)
        {
            var msgbox = new NotifikasiGeneral();
            msgbox.SetMessage("", theMessage, true);
            msgbox.Show();
        }

        private void Send_Click(object sender, RoutedEventArgs e)
        {
            if (!validasiArms()) return;

            // The three IDs below are offsets from App.ClientOrderId as it stands after this call;
            // e.g. 500 gives 501 for the buy, 502 for the stop loss and 503 for the take profit.
            App.GenerateClientOrderID();
            var trigger = "";
            var trigItem = "";
            var price = "";
            
            var newOrderID = (App.ClientOrderId + 1).ToString();
            var sellOrderID = (App.ClientOrderId + 2).ToString();
            var takeProfitOrderID = (App.ClientOrderId + 3).ToString();

            var confirmWindow = new ConfirmOrder();
            confirmWindow.SetMessage("SB", cboStock.Text, txtPrice.Text, txtLot.Text, cboClient.Text, newOrderID);
            // A cancelled confirmation returns before any order is sent.
            if (!confirmWindow.ShowDialog().Value) return;

            if (chkSmartBuy.IsChecked.Value)
            {
                // The direction comes from the text SmartBuy_Checked wrote to tbSmartBuyTrigger;
                // if it holds neither word, trigger stays empty. The below case also requires the
                // same quote field to be above zero.
                if (tbSmartBuyTrigger.Text.ToUpper().Contains("ABOVE"))
                    trigger = "Q."+ cboStock.Text +".56>=" + App.doubletryparse(txtPrice.Text).ToString();
                else if (tbSmartBuyTrigger.Text.ToUpper().Contains("BELOW"))
                    trigger = "Q." + cboStock.Text + ".56<=" + App.doubletryparse(txtPrice.Text).ToString() + "&&Q."+ cboStock.Text +".56>0";

                // In this block trigItem carries the lot count; the stop-loss and take-profit
                // blocks reuse it for the reference to the buy order.
                trigItem = App.doubletryparse(txtLot.Text).ToString();
                price = App.doubletryparse(txtPrice.Text).ToString();
                // Any release choice other than "AT PRICE" replaces the typed price with
                // App.GetQuote for that choice.
                if (cboSmartBuyRelease.Text.Trim().ToUpper() != "AT PRICE")
                    price = App.GetQuote(cboStock.Text, cboSmartBuyRelease.Text);
                // Only this call passes true for the flag, and it is the only one given the chosen
                // GTC value; the label is e.g. "SmartBuy@501".
                App.sendSmartOrder(trigger, cboClient.Text, newOrderID, cboStock.Text, trigItem, price, true, "SmartBuy@" + newOrderID, cboSmartBuyGTC.Text);
                System.Threading.Thread.Sleep(2);
            }
            else
            {                
                // Without Smart Buy, the buy goes out as a plain order right away, under
                // App.ClientOrderId, which the stop-loss and take-profit blocks below key on.
                App.SendOrder(cboClient.Text, "B", cboStock.Text, txtPrice.Text, txtLot.Text, txtLimit.Text, "0", "0", "0");                
                newOrderID = App.ClientOrderId.ToString();
            }

            

            // The trigger needs the quote field at or below the stop value, the buy order
            // reference above zero and the quote field above zero. newOrderID is the smart buy ID
            // (e.g. 501) or, without smart buy, App.ClientOrderId (e.g. 500).
            if (chkStopLoss.IsChecked.Value)
            {
                trigItem = "CO." + cboClient.Text + "." + newOrderID + ".DONE";
                trigger = "Q."+ cboStock.Text +".56<=" + App.doubletryparse(txtStopLossValue.Text).ToString() + "&&" + trigItem + ">0" + "&&Q." + cboStock.Text + ".56>0";
                price = App.doubletryparse(txtStopLossValue.Text).ToString();
                if (cboStopLossRelease.Text.Trim().ToUpper() != "AT PRICE")
                    price = App.GetQuote(cboStock.Text, cboStopLossRelease.Text);
                // Sent with GTC "1" and a label naming both orders, e.g. "StopLoss@502@501".
                App.sendSmartOrder(trigger, cboClient.Text, sellOrderID, cboStock.Text, trigItem, price, false, "StopLoss@" + sellOrderID + "@" + newOrderID, "1");
                System.Threading.Thread.Sleep(2);
            }

            if (chkTakeProfit.IsChecked.Value)
            {
                trigItem = "CO." + cboClient.Text + "." + newOrderID + ".DONE";
                // Unlike the stop loss, no quote-above-zero term is added; the label follows the
                // same pattern, e.g. "TakeProfitBuy@503@501".
                trigger = "Q."+ cboStock.Text +".56>=" + App.doubletryparse(txtTakeProfitValue.Text).ToString() + "&&" + trigItem + ">0";
                price = App.doubletryparse(txtTakeProfitValue.Text).ToString();
                if (cboTakeProfitRelease.Text.Trim().ToUpper() != "AT PRICE")
                    price = App.GetQuote(cboStock.Text, cboTakeProfitRelease.Text);
                App.sendSmartOrder(trigger, cboClient.Text, takeProfitOrderID, cboStock.Text, trigItem, price, false, "TakeProfitBuy@" + takeProfitOrderID + "@" + newOrderID, "1");
            }

            Close(); 
        }

        #region Smart Order Handler
        
        /// <summary>
        /// A price at or above lastPrice gives "Equal or Above", a lower one "Equal or Below"; e.g.
        /// lastPrice 1,000 and price 1,050 give "Equal or Above". With no quote yet, lastPrice is
        /// 0, so any non-negative price gives "Equal or Above".
        /// </summary>
        private void SmartBuy_Checked(object sender, RoutedEventArgs e)
        {            
            if (chkSmartBuy.IsChecked.Value)
            {
                if (App.doubletryparse(txtPrice.Text) >= lastPrice)
                {
                    tbSmartBuyTrigger.Text = "Equal or Above";
                }
                else if(App.doubletryparse(txtPrice.Text) < lastPrice)
                {  
                    tbSmartBuyTrigger.Text = "Equal or Below";
                }

                // Passing null is fine because cboSmartBuyGTC_SelectionChanged never reads its
                // event args; the call refreshes the expiry date shown.
                cboSmartBuyGTC_SelectionChanged(sender, null);                
            }
            else
            {
                chkBoxGTC.IsChecked = false;
                tbSmartBuyTrigger.Text = "";
                cboSmartBuyRelease.SelectedIndex = 0;
            }

            // The GTC checkbox and the release choice are enabled only while smart buy is checked.
            chkBoxGTC.IsEnabled = chkSmartBuy.IsChecked.Value;
            cboSmartBuyRelease.IsEnabled = chkSmartBuy.IsChecked.Value;
        }

        private void StopLoss_Checked(object sender, RoutedEventArgs e)
        {
            // Unchecking resets percent, value and release to their defaults, so old figures don't
            // reappear when the box is checked again.
            if (!chkStopLoss.IsChecked.Value)
            {
                txtStopLossPercent.Text = "0";
                txtStopLossValue.Text = "0";
                cboStopLossRelease.SelectedIndex = 0;
            }
            
            txtStopLossPercent.IsEnabled = chkStopLoss.IsChecked.Value;
            txtStopLossValue.IsEnabled = chkStopLoss.IsChecked.Value;
            cboStopLossRelease.IsEnabled = chkStopLoss.IsChecked.Value;            
        }

        private void TakeProfit_Checked(object sender, RoutedEventArgs e)
        {
            if (!chkTakeProfit.IsChecked.Value)
            {
                txtTakeProfitPercent.Text = "0";
                txtTakeProfitValue.Text = "0";
                cboTakeProfitRelease.SelectedIndex = 0;
            }
            
            txtTakeProfitPercent.IsEnabled = chkTakeProfit.IsChecked.Value;
            txtTakeProfitValue.IsEnabled = chkTakeProfit.IsChecked.Value;
            cboTakeProfitRelease.IsEnabled = chkTakeProfit.IsChecked.Value;
        }

        /// <summary>
        /// Turning GTC off puts the count back to "1" and shows today's date.
        /// </summary>
        private void chkBoxGTC_Checked(object sender, RoutedEventArgs e)
        {
            cboSmartBuyGTC.IsEnabled = chkBoxGTC.IsChecked.Value;
            if (!cboSmartBuyGTC.IsEnabled)
            {
                cboSmartBuyGTC.Text = "1";
                tbSmartBuyGTCDay.Text = DateTime.Now.ToString("dd-MMM-yyyy");
            }

        }

        /// <summary>
        /// With nothing selected the index is forced to 0. SelectedIndex + 1 is passed as a string
        /// (index 4 gives "5"), and the returned date is shown as dd-MMM-yyyy.
        /// </summary>
        private void cboSmartBuyGTC_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (cboSmartBuyGTC.SelectedIndex < 0)
            {
                cboSmartBuyGTC.SelectedIndex = 0;
            }
            tbSmartBuyGTCDay.Text = App.Calculatedate((cboSmartBuyGTC.SelectedIndex + 1).ToString()).ToString("dd-MMM-yyyy");
        }

        private void txtStopLossPercent_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (txtStopLossPercent.IsFocused)
            {                
                // When App.absolute returns true for the text, it is replaced before the value is
                // computed.
                if (App.absolute(txtStopLossPercent.Text)) txtStopLossPercent.Text = "0.00";

                var price = App.doubletryparse(txtPrice.Text);
                if (price == 0) return;

                var percent = App.doubletryparse(txtStopLossPercent.Text);                
                // Example: a price of 1,000 at 5% gives 950 before App.FloorPriceFraksi adjusts
                // it.
                var triggerPrice = App.FloorPriceFraksi(price - (percent / 100 * price));
                txtStopLossValue.Text = triggerPrice.ToString("N0");                
            }
        }

        private void txtStopLossValue_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (txtStopLossValue.IsFocused)
            {
                if (App.absolute(txtStopLossValue.Text))
                {
                    txtStopLossValue.Text = "0";
                    return;
                }

                var triggerPrice = App.doubletryparse(txtStopLossValue.Text);
                var price = App.doubletryparse(txtPrice.Text);

                // Nothing is recomputed while the price is 0 or the trigger is not below the
                // price, since a stop loss must lie under the order price.
                if (price == 0 || price <= triggerPrice) return;

                var tmpTrigger = "";
                var tmpPrice = "";

                tmpTrigger = txtStopLossValue.Text.Replace(",", "");
                tmpPrice = txtPrice.Text.Replace(",", "");

                // The value is adjusted by App.FloorPriceFraksi only once it has as many digits as
                // the price, with commas removed, so a number still being typed is left alone. The
                // caret then moves to the end of the rewritten text.
                if (tmpTrigger.Length >= tmpPrice.Length)
                {
                    triggerPrice = App.FloorPriceFraksi(triggerPrice);
                    txtStopLossValue.Text = triggerPrice.ToString("N0");
                    txtStopLossValue.Select(txtStopLossValue.Text.Length, 0);
                }

                // Example: a price of 1,000 and a trigger of 950 give 5.00.
                var percent = ((price - triggerPrice) / price) * 100;
                txtStopLossPercent.Text = (percent).ToString("N2");
                return;
            }
        }

        private void txtTakeProfitPercent_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (txtTakeProfitPercent.IsFocused)
            {
                if (App.absolute(txtTakeProfitPercent.Text)) txtTakeProfitPercent.Text = "0";

                var price = App.doubletryparse(txtPrice.Text);
                if (price == 0) return;

                var percent = App.doubletryparse(txtTakeProfitPercent.Text);
                // Example: a price of 1,000 at 10% gives 1,100 before App.FloorPriceFraksi adjusts
                // it.
                var triggerPrice = App.FloorPriceFraksi(price * (1 + (percent / 100)));
                txtTakeProfitValue.Text = triggerPrice.ToString("N0");                
            }
        }

        private void txtTakeProfitValue_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (txtTakeProfitValue.IsFocused)
            {
                if (App.absolute(txtTakeProfitValue.Text))
                {
                    txtTakeProfitValue.Text = "0";
                    return;
                }

                var triggerPrice = App.doubletryparse(txtTakeProfitValue.Text);
                var price = App.doubletryparse(txtPrice.Text);

                // This mirrors the stop-loss rule: nothing is recomputed unless the trigger is
                // above a non-zero price.
                if (price == 0 || triggerPrice <= price) return;

                var tmpTrigger = "";
                var tmpPrice = "";

                tmpTrigger = txtTakeProfitValue.Text.Replace(",", "");
                tmpPrice = txtPrice.Text.Replace(",", "");

                if (tmpTrigger.Length >= tmpPrice.Length)
                {
                    triggerPrice = App.FloorPriceFraksi(triggerPrice);
                    txtTakeProfitValue.Text = triggerPrice.ToString("N0");
                    txtTakeProfitValue.Select(txtTakeProfitValue.Text.Length, 0);
                }

                // Example: a price of 1,000 and a trigger of 1,100 give 10.00.
                var percent = ((triggerPrice - price) / price) * 100;
                txtTakeProfitPercent.Text = (percent).ToString("N2");
            }

        }

        #endregion

        #region validasi Smart Order

        /// <summary>
        /// Checks in order and returns false at the first failure: at least one option checked,
        /// confirmation when the smart buy price equals lastPrice, then each checked stop loss and
        /// take profit non-zero and on the correct side of the order price.
        /// </summary>
        private bool validasiArms()
        {
            if (!chkSmartBuy.IsChecked.Value && !chkStopLoss.IsChecked.Value && !chkTakeProfit.IsChecked.Value)
            {
                ShowMessage("Must select at least one Smart Order type");
                return false;
            }

            var stopLossPrice = 0.0;
            var price = App.doubletryparse(txtPrice.Text);

            if (chkSmartBuy.IsChecked.Value)
            {
                if (lastPrice == price)
                {
                    var confirm = new ConfirmGeneral();
                    confirm.SetMessage("Smart Buy", "Order will send to the market immediately because order price same as last done price (to cancel click Cancel) ? ");
                    if (!confirm.ShowDialog().Value) return false;
                }
            }
            
            if (chkStopLoss.IsChecked.Value)
            {
                // The value test compares the raw text with "0", the text the reset and the
                // App.absolute branch write, while a zero percent is caught after parsing.
                if (App.doubletryparse(txtStopLossPercent.Text) == 0 || txtStopLossValue.Text == "0")
                {
                    ShowMessage("Stop Loss Trigger Condition must not zero");
                    return false;
                }

                price = App.doubletryparse(txtPrice.Text);
                stopLossPrice = App.doubletryparse(txtStopLossValue.Text);
                if (stopLossPrice >= price)
                {
                    ShowMessage("Stop Loss must smaller than order price");
                    return false;
                }
            }
            
            if (chkTakeProfit.IsChecked.Value)
            {
                if (App.doubletryparse(txtTakeProfitPercent.Text) == 0 || txtTakeProfitValue.Text == "0")
                {
                    ShowMessage("Take Profit Trigger Condition must not zero");
                    return false;
                }

                price = App.doubletryparse(txtPrice.Text);
                var takeProfitPrice = App.doubletryparse(txtTakeProfitValue.Text);
                if (takeProfitPrice <= price)
                {
                    ShowMessage("Take Profit must greater than order price");
                    return false;
                }

            }
            return true;
        }

        #endregion

        #region Auto Clear Text box
        
        /// <summary>
        /// Selecting the whole text on focus lets the first keystroke replace the old price;
        /// txtLot_GotFocus does the same for the lot.
        /// </summary>
        private void txtPrice_GotFocus(object sender, RoutedEventArgs e)
        {
            txtPrice.SelectAll();
        }

        private void txtLot_GotFocus(object sender, RoutedEventArgs e)
        {
            txtLot.SelectAll();
        }

        #endregion
    }
}
