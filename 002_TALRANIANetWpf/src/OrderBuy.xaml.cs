/*
 * Runs a buy-order entry window. The user picks a client and a stock, then enters price, lots,
 * shares or amount, and CountAmount keeps the other fields in step using the stock's lot size.
 * CheckOrderBuy checks the entry and splits the lots into parts (normal, random or max-quantity).
 * It can ask for confirmation, then sends each part through App.SendOrder, optionally spread
 * across the client's auto-split accounts. The add buttons and Alt hotkeys all go through
 * CheckOrderBuy, then clear fields to a different depth. Trade-limit updates arrive through an
 * App.DSetTALRANIA event that is subscribed on load and removed on unload.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using TALRANIA.Net.Data;
using TALRANIA.Net;
using OrderBook = TALRANIA.Net.Wpf.OrderBook;

namespace TALRANIA.Net.Wpf
{
    /// <summary>
    /// Interaction logic for OrderBuy.xaml
    /// </summary>
    public partial class OrderBuy : System.Windows.Window
    {
        public OrderBuy()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Loaded from Properties.Settings.Default.ConfirmOrder in Window_Loaded; when true,
        /// CheckOrderBuy shows a ConfirmOrder dialog before anything is sent.
        /// </summary>
        private bool confirm= true;
        /// <summary>
        /// Which field the user last typed in, set by the TextChanged handlers before CountAmount
        /// runs: 1 price, 2 lots, 3 shares, 4 amount.
        /// </summary>
        private int flag= 0;
        /// <summary>
        /// Toggled by BtnBasket_Click; it only drives the basket border colour and the send-time
        /// fields.
        /// </summary>
        private bool BasketClick= false;
        /// <summary>
        /// Expiry code whose border is currently highlighted, so SetExpire can turn it off before
        /// highlighting OrderExpire.
        /// </summary>
        private string lastexpire= "0";
        /// <summary>
        /// Expiry code passed to every App.SendOrder call: "0" from the day button, "S" from the
        /// session button, "6" from the GTC button.
        /// </summary>
        private string OrderExpire= "0";
        /// <summary>
        /// Counter raised around the send and message paths and lowered after them.
        /// </summary>
        private int isClose= 0;
        /// <summary>
        /// Split mode whose border is currently highlighted, kept so SetSplit can clear it.
        /// </summary>
        private string LastSplit = "0";
        /// <summary>
        /// Split mode read by CheckOrderBuy: "1" normal, "2" max quantity, "3" random.
        /// </summary>
        private string Split = "0";
        private bool NoApprove = false;
        private string ClientCategory = "";
        /// <summary>
        /// Shares per lot for the selected stock, set in TxtStockID_SelectionChanged. It stays 0
        /// until a stock is picked, and the max-lot buttons skip their calculation while it is 0.
        /// </summary>
        private double lotSize = 0;
        /// <summary>
        /// When true, each split part is spread across the client's auto-split accounts.
        /// ClearClientSplit turns it off after every completed send.
        /// </summary>
        private bool ClientSplit = false;
        private int lastTabPos = 0;

        /// <summary>
        /// Binds Alt+A, Alt+O, Alt+I, Alt+M and Alt+X to the five add handlers. Each goes through
        /// CheckOrderBuy and then clears to a different depth or closes the window. Any exception
        /// while binding is swallowed, so the window still opens without the shortcuts.
        /// </summary>
        private void AddHotKeys()
        {
            try
            {
                //Add control Alt A for shorcut
                RoutedCommand oneKey = new RoutedCommand();
                oneKey.InputGestures.Add(new KeyGesture(Key.A, ModifierKeys.Alt));
                CommandBindings.Add(new CommandBinding(oneKey, BtnAdd_Click));

                //Add control Alt O for shorcut
                RoutedCommand twoKey = new RoutedCommand();
                twoKey.InputGestures.Add(new KeyGesture(Key.O, ModifierKeys.Alt));
                CommandBindings.Add(new CommandBinding(twoKey, BtnAddStock_Click));

                //Add control Alt I for shorcut
                RoutedCommand threeKey = new RoutedCommand();
                threeKey.InputGestures.Add(new KeyGesture(Key.I, ModifierKeys.Alt));
                CommandBindings.Add(new CommandBinding(threeKey, BtnAddPrice_Click));

                //Add control Alt M for shorcut
                RoutedCommand fourKey = new RoutedCommand();
                fourKey.InputGestures.Add(new KeyGesture(Key.M, ModifierKeys.Alt));
                CommandBindings.Add(new CommandBinding(fourKey, BtnAddSame_Click));

                //Add control Alt X for shorcut
                RoutedCommand fiveKey = new RoutedCommand();
                fiveKey.InputGestures.Add(new KeyGesture(Key.X, ModifierKeys.Alt));
                CommandBindings.Add(new CommandBinding(fiveKey, BtnAddExit_Click));
            }
            catch { }
        }

        /// <summary>
        /// Removes the trade-limit handler added in Window_Loaded, so events arriving after the
        /// window is gone no longer reach its text boxes.
        /// </summary>
        private void Window_Unloaded(object sender, RoutedEventArgs e)
        {
            App.DSetTALRANIA.OnTradeLimitLastData -= DSetTALRANIA_OnTradeLimitLastData;
        }

        /// <summary>
        /// Sets the defaults first: calling the Day and Normal-split handlers highlights their
        /// borders and sets OrderExpire to "0" and Split to "1". It then fills the client and stock
        /// combos in the same order as their tables. The selection handlers rely on this, because
        /// they index the tables by SelectedIndex.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            AddHotKeys();
            App.DSetTALRANIA.OnTradeLimitLastData += new EventHandler<TradeLimitDataEventArgs>(DSetTALRANIA_OnTradeLimitLastData);

            BtnDayOrder_Click(sender, e);
            BtnSplitNormal_Click(sender, e);

            confirm = Properties.Settings.Default.ConfirmOrder;
            if (App.DSetTALRANIA.Client.Count > 0)
            {
                foreach (S21DSet.ClientRow row in App.DSetTALRANIA.Client)
                    txtClientID.Items.Add(row.ClientID);
                
                txtClientID.Text = App.DSetTALRANIA.Client[0].ClientID;
                txtClientName.Text = App.DSetTALRANIA.Client[0].ClientName;
            }

            if (App.DSetTALRANIA.Stock.Count > 0)
            {
                foreach (S21DSet.StockRow row in App.DSetTALRANIA.Stock)
                {
                    txtStockID.Items.Add(row.StockID);

                    // App.StockID carries a stock chosen elsewhere; it is cleared once matched so
                    // a later window does not preselect it again.
                    if (App.StockID != "")
                    {
                        if (App.StockID == row.StockID)
                        {
                            txtStockID.Text = row.StockID;
                            txtStockName.Text = row.StockName;
                            App.StockID = "";
                        }
                    }
                }
            }

            // App.Price is used once, like App.StockID. Focus moves to the lot box because only
            // the quantity is still left to enter.
            if (App.Price != "")
            {
                txtPrice.Text = App.Price;
                txtQty.Focus();
                App.Price = "";
            }

            if (App.StatusUser == 4)
                HideMenu();

            // The client-split toggle is shown only when at least one auto-split row is loaded.
            if (App.DSetTALRANIA.ClientAutoSplit.Count > 0)
            {
                tbClientSplit.Visibility = Visibility.Visible;
                borderClientSplit.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Used for users with App.StatusUser 4. It hides the basket, send-time, split and GTC
        /// controls and the add-same button. Split and expiry keep the defaults set on load.
        /// </summary>
        private void HideMenu()
        {
            tr_bdrBasketOrder.Visibility = Visibility.Hidden;
            tr_bdrHour.Visibility = Visibility.Hidden;
            tr_bdrMin.Visibility = Visibility.Hidden;
            tr_bdrSec.Visibility = Visibility.Hidden;
            tr_bdrSplitTime.Visibility = Visibility.Hidden;
            tr_btnBasket.Visibility = Visibility.Hidden;
            tr_btnGTCOrderBorder.Visibility = Visibility.Hidden;
            tr_chkMaxQtyBorder.Visibility = Visibility.Hidden;
            tr_chkNormalBorder.Visibility = Visibility.Hidden;
            tr_chkRandomBorder.Visibility = Visibility.Hidden;
            tr_recSplit.Visibility = Visibility.Hidden;
            tr_tbBasketOrder.Visibility = Visibility.Hidden;
            tr_tbMaxQty.Visibility = Visibility.Hidden;
            tr_tbNormal.Visibility = Visibility.Hidden;
            tr_tbRandom.Visibility = Visibility.Hidden;
            tr_tbRangeFrom.Visibility = Visibility.Hidden;
            tr_tbRangeTo.Visibility = Visibility.Hidden;
            tr_tbSendingTime.Visibility = Visibility.Hidden;
            tr_tbSplitTime.Visibility = Visibility.Hidden;
            tr_txtGTC.Visibility = Visibility.Hidden;
            tr_txtRangeFrom.Visibility = Visibility.Hidden;
            tr_txtRangeTo.Visibility = Visibility.Hidden;
            tr_txtSendHour.Visibility = Visibility.Hidden;
            tr_txtSendMin.Visibility = Visibility.Hidden;
            tr_txtSendSec.Visibility = Visibility.Hidden;
            tr_txtSplitMethod.Visibility = Visibility.Hidden;
            tr_txtSplitTime.Visibility = Visibility.Hidden;
            btnAddSame.Visibility = Visibility.Hidden;
        }

        

        /// <summary>
        /// Ignores limits for other clients, comparing IDs without case. The limit is shown with N0
        /// grouping, so 12500000 appears as 12,500,000 under a culture with comma grouping.
        /// </summary>
        private void DSetTALRANIA_OnTradeLimitLastData(object sender, TradeLimitDataEventArgs e)
        {
            if (e.ClientID.ToUpper() != txtClientID.Text.ToUpper()) return;

            txtLimit.Text = (App.doubletryparse(e.TradeLimit)).ToString("N0");
        }

        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.isClose++;
            this.Close();
        }

        /// <summary>
        /// Opens a non-modal notification and returns at once; isClose goes up and back down around
        /// it, so it ends unchanged.
        /// </summary>
        private void ShowMessage(string theMessage)
        {
            this.isClose++;

            NotifikasiGeneral notif = new NotifikasiGeneral();
            notif.SetMessage("", theMessage, true);
            notif.Show();
               
            this.isClose--;

        }

        /// <summary>
        /// Recalculates the fields that depend on the one the user is typing in, chosen by flag. An
        /// empty or "0" price zeroes the amount and stops. With lotSize 100 and price 500: typing 3
        /// lots gives 300 shares and amount 150,000. Typing 250 shares floors to 2 lots and amount
        /// 100,000. Typing amount 120,000 gives 120,000/500/100 = 2.4, floored to 2 lots and 200
        /// shares.
        /// </summary>
        private void CountAmount()
        {
            if (string.IsNullOrEmpty(txtPrice.Text) || txtPrice.Text == "0")
            {
                txtAmount.Text = "0";
                return;
            }

            double dprice = App.doubletryparse(txtPrice.Text);
            string ret;
            // Price edit: shows how many whole lots the current trade limit buys, e.g. limit
            // 1,000,000 at price 500 and lotSize 100 gives 20.
            if (this.flag == 1)
            {
                if (dprice<= 0)
                {
                    ShowMessage("Price must in numeric");
                    ret= "0";
                    txtAmount.Text = ret;
                    txtPrice.Text = ret;
                }
                else
                   txtLimitInLot.Text = Math.Floor(App.doubletryparse(txtLimit.Text) / (dprice * lotSize)).ToString("N0");
            }
            else if (this.flag== 2)
            {
                if (string.IsNullOrEmpty(this.txtQty.Text) || txtQty.Text == "0")
                {
                    ret= "0";
                    txtAmount.Text= ret;
                    txtShare.Text = ret;
                }
                else
                {
                    double dprice2 = App.doubletryparse(this.txtQty.Text);
                    if (dprice2<= 0)
                    {
                        ShowMessage("Lot must in numeric");
                        ret = "0";
                        txtAmount.Text = ret;
                        txtShare.Text = ret;
                    }
                    else
                    {
                        this.txtShare.Text = (dprice2 * lotSize).ToString("N0");
                        this.txtAmount.Text = (dprice * dprice2 * lotSize).ToString("N0");
                    }
                }
            }
            else if (this.flag== 3)
            {
                if (string.IsNullOrEmpty(this.txtShare.Text) || txtShare.Text == "0")
                {
                    ret = "0";
                    txtAmount.Text = ret;
                    txtQty.Text = ret;
                }
                else
                {
                    double dqty = App.doubletryparse(this.txtShare.Text);
                    if (dqty <= 0)
                    {
                        ShowMessage("Share must in numeric");
                        ret = "0";
                        txtAmount.Text = ret;
                        txtQty .Text = ret;
                    }
                    else
                    {
                        // Shares are rounded down to whole lots, and the amount is then worked out
                        // from those lots, not from the typed shares.
                        txtQty.Text = (Math.Floor((dqty / lotSize))).ToString("N0");
                        double dqty2 = App.doubletryparse(txtQty.Text);
                       this.txtAmount.Text = (dprice * dqty2 * lotSize).ToString("N0");
                    }
                }

            }
            else if (this.flag == 4)
            {
                if (string.IsNullOrEmpty(this.txtAmount.Text) || txtAmount.Text == "0")
                {
                    ret = "0";
                    txtShare.Text = ret;
                    txtQty.Text = ret;
                }
                else
                {
                    double damount = App.doubletryparse(this.txtAmount.Text);
                    if (damount <= 0)
                    {
                        ShowMessage("Amount must in numeric");
                        ret = "0";
                        txtShare.Text = ret;
                        txtQty.Text = ret;
                    }
                    else
                    {
                        double dqty = Math.Floor(App.doubletryparse(this.txtAmount.Text) / dprice / lotSize);
                        txtQty.Text = dqty.ToString("N0");
                        txtShare.Text = (dqty * lotSize).ToString("N0");
                    }
                }

            }
        }

        /// <summary>
        /// The IsFocused checks in this and the other TextChanged handlers make only user typing
        /// recalculate. When CountAmount writes into a field that is not focused, its handler does
        /// nothing, which avoids a chain of recalculations.
        /// </summary>
        private void TxtPrice_TextChanged(object sender, TextChangedEventArgs e)
        {
            if ( txtPrice.IsFocused )
            {
                this.flag = 1;
                this.CountAmount();
            }
        }

        private void TxtQty_TextChanged(object sender, TextChangedEventArgs e)
        {
            if ( txtQty.IsFocused)
            {
                this.flag = 2;
                this.CountAmount();
            }
        }

        private void TxtShare_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (txtShare.IsFocused)
            {
                this.flag= 3;
                this.CountAmount();
            }
        }

        /// <summary>
        /// Lets the window be dragged by pressing the left button anywhere on it.
        /// </summary>
        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                this.DragMove();
                return;
            }
        }

        /// <summary>
        /// Shows the toggle state by colouring the border behind a button: one colour for on,
        /// another for off.
        /// </summary>
        private void SetCheckBoxColor(Border chkBorder, bool isclick)
        {
            if (isclick)
            {
                chkBorder.Background = (Brush)new BrushConverter().ConvertFrom("#fce76a");
            }
            else
            {
                chkBorder.Background = (Brush)new BrushConverter().ConvertFrom("#000000");
            }
        }

        private void BtnBasket_Click(object sender, RoutedEventArgs e)
        {
            this.BasketClick= !this.BasketClick;
            SetCheckBoxColor(tr_bdrBasketOrder, this.BasketClick);
            if (this.BasketClick)
            {
                // The sending time defaults to five seconds from now.
                DateTime sendTime = DateTime.Now.AddSeconds(5);
                tr_txtSendHour.Text = sendTime.Hour.ToString();
                tr_txtSendMin.Text= sendTime.Minute.ToString();
                tr_txtSendSec.Text= sendTime.Second.ToString();
                return;
            }
            // Turning basket mode off puts the placeholder words back in the send-time boxes.
            tr_txtSendHour.Text= "Hour";
            tr_txtSendMin.Text= "Min";
            tr_txtSendSec.Text= "Sec";
        }
        /// <summary>
        /// Turns off the border of the previous expiry and highlights the new one. An unknown code
        /// leaves no border lit.
        /// </summary>
        private void SetExpire()
        {
            if (lastexpire == "0")
                SetCheckBoxColor(btnDayOrderBorder, false);
            else if (lastexpire == "S")
                SetCheckBoxColor(btnSessionBorder, false);
            else if (lastexpire == "6")
                SetCheckBoxColor(tr_btnGTCOrderBorder, false);

            if (OrderExpire == "0")
                SetCheckBoxColor(btnDayOrderBorder , true);
            else if (OrderExpire == "S")
                SetCheckBoxColor(btnSessionBorder, true );
            else if (OrderExpire == "6")
                SetCheckBoxColor(tr_btnGTCOrderBorder , true);

            lastexpire = OrderExpire;

        }
        private void BtnDayOrder_Click(object sender, RoutedEventArgs e)
        {
            OrderExpire = "0";
            this.SetExpire();
        }

        private void BtnSession_Click(object sender, RoutedEventArgs e)
        {
            OrderExpire = "S";
            this.SetExpire();
        }

        private void BtnGTCOrder_Click(object sender, RoutedEventArgs e)
        {
            OrderExpire= "6";
            this.SetExpire();
        }

        /// <summary>
        /// Converts the typed amount to whole lots, then recomputes shares and amount from those
        /// lots. Amount 1,000,000 at price 3,000 and lotSize 100 gives floor(3.33) = 3 lots, 300
        /// shares and amount 900,000.
        /// </summary>
        private void BtnAutoLot_Click(object sender, RoutedEventArgs e)
        {
            double dAmount = App.doubletryparse(txtAmount.Text);  

            if (dAmount <= 0)
            {
                ShowMessage("Please entry amount");
                return;

            }

            double dPrice = App.doubletryparse(txtPrice.Text);  

            if (dPrice <= 0)
            {
                ShowMessage("Please entry price");
                return;

            }


            

            if (dPrice > 0 && lotSize > 0)
            {
                txtQty.Text = (Math.Floor(dAmount / (lotSize * dPrice))).ToString("N0");
                txtShare.Text = (App.doubletryparse(txtQty.Text) * lotSize).ToString("N0");
                txtAmount.Text = (dPrice * App.doubletryparse(txtQty.Text) * lotSize).ToString("N0");
            }
        }

        /// <summary>
        /// Same calculation as BtnAutoLot_Click, but it starts from the trade limit shown in
        /// txtLimit instead of the typed amount.
        /// </summary>
        private void BtnMaxLimitx_Click(object sender, RoutedEventArgs e)
        {
            double dLimit = App.doubletryparse(txtLimit.Text);
            if (dLimit <= 0)
            {
                ShowMessage("Limit must more than zero");
                return;
            }

            double dPrice = App.doubletryparse(txtPrice.Text);
            if (dPrice <= 0)
            {
                ShowMessage("Please entry price");
                return;
            }

            if (dPrice > 0 && lotSize > 0)
            {
                txtQty.Text = (Math.Floor(dLimit / (lotSize * dPrice))).ToString("N0");
                txtShare.Text = (App.doubletryparse(txtQty.Text) * lotSize).ToString("N0");
                txtAmount.Text = (dPrice * App.doubletryparse(txtQty.Text) * lotSize).ToString("N0");
            }
        }

        /// <summary>
        /// Uses the client's AC plus Deposit as the budget. If no cash row is loaded yet, it only
        /// requests one and returns, so the button has to be pressed again once the data has
        /// arrived. A budget of zero or less does nothing.
        /// </summary>
        private void BtnMaxCash_Click(object sender, RoutedEventArgs e)
        {
            S21DSet.Client_CashRow rowAC = App.DSetTALRANIA.Client_Cash.FindByClientID(txtClientID.Text);
            if (rowAC == null)
            {
                App.RequestClientCash(txtClientID.Text);
                return;
            }

            double dLimit = rowAC.AC + rowAC.Deposit;
            if (dLimit<=0) return;

            double dPrice = App.doubletryparse(txtPrice.Text);
            if (dPrice>0 && lotSize>0)
            {
                txtQty.Text = (Math.Floor(dLimit/(lotSize*dPrice))).ToString("N0");
                txtShare.Text = (App.doubletryparse(txtQty.Text) * lotSize).ToString("N0");
                txtAmount.Text = (dPrice  * App.doubletryparse(txtQty.Text) * lotSize).ToString("N0");
            }
        }

        private void TxtRangeTo_TextChanged(object sender, TextChangedEventArgs e)
        {

        }

        private void TxtRangeFrom_TextChanged(object sender, TextChangedEventArgs e)
        {

        }

        /// <summary>
        /// Returns true only after the orders have been handed to App.SendOrder. A failed check or
        /// a cancelled confirmation returns false, and the callers then leave the form as it is.
        /// The steps are: check the entry, build the split quantities, generate an order ID,
        /// confirm, then send.
        /// </summary>
        private bool CheckOrderBuy()
        {
            bool ret = false;

            if (App.doubletryparse(txtQty.Text) == 0 || App.doubletryparse(txtPrice.Text) == 0)
            {
                ShowMessage("Enty Not Valid!!!");
                return ret;
            }

            // The stock must exist in the Stock table and must not be buy-suspended. rowStock is
            // used below, so the null case has to return here.
            S21DSet.StockRow rowStock = App.DSetTALRANIA.Stock.FindByStockID(txtStockID.Text);
            if (rowStock != null)
            {
                if (App.CekSuspendStock(rowStock.SuspendBuy))
                {

                    MessageBox.Show("Stock Already Suspend!!!");
                    return ret;
                }
            }
            else
            {
                MessageBox.Show("Security Not Valid!!!");
                return ret;
            }

            // Only clients in the "MARGIN" category get the App.CekMargin check on the stock's
            // Margin value.
            if (ClientCategory == "MARGIN")
            {
                if (App.CekMargin(rowStock.Margin))
                {
                    ShowMessage("This account is for margin stocks only");
                    return ret;
                }
            }

            // Number of parts to send. TxtSplitTime_TextChanged resets the box to "1" when a value
            // of zero or less is typed.
            int SplitTime = (int)App.doubletryparse((tr_txtSplitTime.Text));

            double[] SplitQty = new double[SplitTime];
            double curqty = App.doubletryparse(txtQty.Text);
            double qty = Math.Floor(curqty / SplitTime);
            
            // Normal split: equal parts of floor(qty / SplitTime), with the last part taking the
            // remainder. Example: 10 lots over 3 parts gives 3, 3 and 4.
            if (Split == "1")
            {
                for (int i = 0; i < SplitTime; i++)
                {
                    if (i == SplitTime - 1)
                    {
                        SplitQty[i] = curqty;
                        curqty = 0;
                    }
                    else if (curqty >= qty)
                    {
                        SplitQty[i] = qty;
                        curqty -= qty;
                    }
                    else
                    {
                        SplitQty[i] = curqty;
                        curqty = 0;
                        break;
                    }
                }
            }
            else if (Split == "3")
            {

                // Random split: each part is 1 to 24 percent of the lots still left, floored, then
                // clamped to the range boxes. A part that would use up the rest, or the last slot,
                // takes all that remains and ends the loop.
                Random r = new Random();
                int minQty = (int)App.doubletryparse(tr_txtRangeFrom.Text);
                int maxQty = (int)App.doubletryparse(tr_txtRangeTo.Text);
                int rq = 0;
                int intqty = (int)curqty / SplitTime;

                for (int i = 0; i < SplitTime; i++)
                {
                    // When the lot count equals the number of parts, every part is fixed at the
                    // per-part share and the range is narrowed to it.
                    if (SplitTime == curqty)
                    {

                        rq = intqty;
                        minQty = intqty;
                        maxQty = intqty;
                    } 
                    else
                    {
                        rq = r.Next(1, 25);
                        rq = (int)Math.Floor((rq / 100.0) * curqty);
                    }
                    if (rq < minQty) rq = minQty;
                    if (rq > maxQty) rq = maxQty;

                    if (rq >= curqty || (i + 1) == SplitTime)
                    {
                        SplitQty[i] = curqty;
                        curqty = 0;
                        // Moving i to the last index ends the loop once the remaining lots have
                        // been put into one part.
                        i = SplitTime - 1;
                    }
                    else
                    {
                        SplitQty[i] = rq;
                        curqty = curqty - rq;
                    }
                }
            }

            // This runs only in Max Qty mode, the only case where curqty still holds the whole
            // quantity, whatever the split time. It breaks the order into parts of at most
            // App.MaxLotPerOrder lots, with the last part taking the rest; a smaller order is one part.
            if (curqty > 0)
            {
                // Number of parts, rounded up: 250 lots with App.MaxLotPerOrder 100 gives 2.5, so
                // 3 parts of 100, 100 and 50.
                double TotalMaxLot = (double)curqty / App.MaxLotPerOrder;
                SplitTime = (int)Math.Floor(TotalMaxLot);

                if (TotalMaxLot > SplitTime)
                    SplitTime++;

                SplitQty = new double[SplitTime];

                for (int i = 0; i < SplitTime; i++)
                {
                    if (curqty > App.MaxLotPerOrder)
                    {
                        SplitQty[i] = App.MaxLotPerOrder;
                        curqty-= App.MaxLotPerOrder;
                    }
                    else
                    {
                        SplitQty[i]= curqty;
                        curqty = 0;
                    }
                }
            }

            // The ID is generated before the confirmation so the dialog can show it; a cancel
            // returns without sending.
            App.GenerateClientOrderID();
            if (confirm)
            {
                ConfirmOrder win  = new ConfirmOrder();
                win.SetMessage("B", txtStockID.Text, txtPrice.Text, txtQty.Text, txtClientID.Text, App.ClientOrderId.ToString());
                if (!win.ShowDialog().Value ) return ret;
            }

            // m counts the orders already sent in this call and is added to App.ClientOrderId
            // before each send. Parts of zero lots are skipped.
            int m = 0;
            for (int i = 0; i < SplitQty.Length; i++)
            {
                if (SplitQty[i] > 0)
                {
                    if (ClientSplit)
                    {
                        // Each part is divided among the client's auto-split accounts by Percent,
                        // floored: a 10-lot part at 30 percent sends 3 lots to that account. If
                        // the client has no rows, the part goes to the selected client as usual.
                        S21DSet.ClientAutoSplitRow[] rowAS = App.GetClientAutoSplit(txtClientID.Text);
                        if (rowAS!=null && rowAS.Length>0)
                        {
                            for (int j=0;j<rowAS.Length;j++)
                            {
                                double oQty = Math.Floor(SplitQty[i] * (rowAS[j].Percent/100)); 
                                // A share that floors to no lot is not sent.
                                if (oQty <= 0)
                                    continue;
                                App.ClientOrderId = App.ClientOrderId + m;
                                m++;
                                // Auto-split orders pass "0" where the normal path passes the
                                // shown trade limit.
                                App.SendOrder(rowAS[j].ClientID.ToUpper()  , "B", txtStockID.Text, txtPrice.Text, oQty.ToString(), "0", "0", OrderExpire, "0");
                            }   
                        }
                        else
                        {
                            App.ClientOrderId = App.ClientOrderId + m;
                            m++;
                            App.SendOrder(txtClientID.Text, "B", txtStockID.Text, txtPrice.Text, SplitQty[i].ToString(), this.txtLimit.Text, "0", OrderExpire, "0");
                        }
                    } else
                    {
                        App.ClientOrderId = App.ClientOrderId + m;
                        m++;
                        App.SendOrder(txtClientID.Text, "B", txtStockID.Text, txtPrice.Text, SplitQty[i].ToString(), this.txtLimit.Text, "0", OrderExpire, "0");
                    }
                }
            }
                // Client split turns off after every completed send, so it has to be switched on
                // again for each order.
                this.ClearClientSplit();
                return true;
        }

        /// <summary>
        /// Sends the order and, on success, clears stock, price and quantities for a fresh entry.
        /// </summary>
        private void BtnAdd_Click(object sender, RoutedEventArgs e)
        {
            isClose++;
            if (CheckOrderBuy()) BtnClear_Click(sender, e);
            isClose--;
        }

        /// <summary>
        /// On success, keeps the stock and clears price and quantities.
        /// </summary>
        private void BtnAddStock_Click(object sender, RoutedEventArgs e)
        {
            isClose++;
            if (CheckOrderBuy()) Clear(1);
            isClose--;
        }

        /// <summary>
        /// On success, keeps stock and price and clears the quantities only.
        /// </summary>
        private void BtnAddPrice_Click(object sender, RoutedEventArgs e)
        {
            isClose++;
            if (CheckOrderBuy()) Clear(2);
            isClose--;
        }

        /// <summary>
        /// Passes 5, which hits the default case of Clear, so every entry field is kept for
        /// repeating the same order.
        /// </summary>
        private void BtnAddSame_Click(object sender, RoutedEventArgs e)
        {
            this.isClose++;
            if (CheckOrderBuy()) Clear(5);
            this.isClose--;
        }


        /// <summary>
        /// Closes the window only when the order was sent; otherwise it stays open with the entry
        /// intact.
        /// </summary>
        private void BtnAddExit_Click(object sender, RoutedEventArgs e)
        {
            isClose++;
            if (CheckOrderBuy()) this.Close();
        }

        /// <summary>
        /// The parameter picks how much is cleared: 0 everything, 1 all but the stock, 2 all but
        /// stock and price, anything else none. The limit is always blanked, and a fresh trade
        /// limit is requested for the current client and stock. The reply arrives through
        /// DSetTALRANIA_OnTradeLimitLastData.
        /// </summary>
        private void Clear(int flag=0)
        {
            switch (flag)
            {
                case 0:
                    txtStockID.Text = "";
                    txtStockName.Text = "";
                    txtPrice.Text = "";
                    txtQty.Text = "";
                    txtShare.Text = "";
                    txtAmount.Text = "";
                    break;
                case 1:
                    txtPrice.Text = "";
                    txtQty.Text = "";
                    txtShare.Text = "";
                    txtAmount.Text = "";
                    break;
                case 2:
                    txtQty.Text = "";
                    txtShare.Text = "";
                    txtAmount.Text = "";
                    break;
                default:
                    break;
            }
            this.txtLimit.Text = "";

            App.RequestTradeLimit(txtClientID.Text, txtStockID.Text, "RG");
        }

        private void BtnClear_Click(object sender, RoutedEventArgs e)
        {
            Clear(0);
        }

        private void TxtSplitTime_TextChanged(object sender, TextChangedEventArgs e)
        {
            double dSplit = App.doubletryparse(tr_txtSplitTime.Text);
            
            if (dSplit <= 0)
            {
                ShowMessage("Split time salah!");
                tr_txtSplitTime.Text = "1";
                return;

            }
        }

        /// <summary>
        /// Same highlight hand-over as SetExpire, applied to the three split-mode borders.
        /// </summary>
        private void SetSplit()
        {
            if (LastSplit == "1")
                SetCheckBoxColor(tr_chkNormalBorder, false);
            else if (LastSplit == "2")
                SetCheckBoxColor(tr_chkMaxQtyBorder, false);
            else if (LastSplit == "3")
                SetCheckBoxColor(tr_chkRandomBorder, false);

            if (Split == "1")
                SetCheckBoxColor(tr_chkNormalBorder, true);
            else if (Split == "2")
                SetCheckBoxColor(tr_chkMaxQtyBorder, true);
            else if (Split== "3")
                SetCheckBoxColor(tr_chkRandomBorder, true);

            LastSplit = Split;
        }

        private void BtnSplitNormal_Click(object sender, RoutedEventArgs e)
        {
            Split = "1";
            this.SetSplit();
        }

        private void BtnSplitMaxQty_Click(object sender, RoutedEventArgs e)
        {
            Split = "2";
            this.SetSplit();
        }

        /// <summary>
        /// The Client table is indexed by SelectedIndex, which matches because Window_Loaded adds
        /// the combo items in table order. Category and NoApprove are cached, and the limit is
        /// reset to 0 until the requested trade limit arrives. A fixed stock ID is used for the
        /// request when no stock has been entered.
        /// </summary>
        private void TxtClientID_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (txtClientID.SelectedIndex<0) return;

            S21DSet.ClientRow rowClient = App.DSetTALRANIA.Client[txtClientID.SelectedIndex];
            if (rowClient != null)
            {
                ClientCategory = rowClient.ClientCategory;
                NoApprove = (rowClient.NoApprove == "1" ? true : false);
                txtLimit.Text = "0";
                txtClientName.Text = rowClient.ClientName;
                App.RequestTradeLimit(rowClient.ClientID, txtStockID.Text.Length > 0 ? txtStockID.Text : "AALI", "RG");
            }
        }

        private void TxtClientID_GotFocus(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Indexes the Stock table by SelectedIndex, like the client handler. A buy-suspended stock
        /// is rejected before anything else changes, so lotSize and the fields keep the previous
        /// stock's values.
        /// </summary>
        private void TxtStockID_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (txtStockID.SelectedIndex < 0) return;

            S21DSet.StockRow rowStock = App.DSetTALRANIA.Stock[txtStockID.SelectedIndex];
            if (rowStock == null) return;

            if (App.CekSuspendStock(rowStock.SuspendBuy))
            {
                ShowMessage("Stock Already Suspend!!!");
                return;
            }

            // The tooltip depends on which of three codes the SectorID contains; otherwise the
            // previous tooltip stays.
            if (rowStock.SectorID.Contains("ABX")) txtStockID.ToolTip = "Saham Papan Akselerasi";
            else  if (rowStock.SectorID.Contains("MBX")) txtStockID.ToolTip = "Saham Papan Utama";
                else if (rowStock.SectorID.Contains("DBX")) txtStockID.ToolTip = "Saham Papan Development";

            // lotSize is set here, and every lot, share and amount calculation in the window
            // depends on it.
            lotSize = App.GetStockLotSize(rowStock.StockID);
            txtStockID.Text = rowStock.StockID;
            txtStockName.Text = rowStock.StockName;
            OB.GetData(rowStock.StockID);
            if (lastTabPos==0)
                tabTrade.GetData(rowStock.StockID);

            this.txtLimit.Text = "0";
            txtLQ.Text = App.GetLiquidity(rowStock.StockID);
            App.RequestTradeLimit(txtClientID.Text, rowStock.StockID , "RG");
        }

        private void Window_Deactivated(object sender, EventArgs e)
        {
        }

        private void BtnSplitRandom_Click(object sender, RoutedEventArgs e)
        {
            Split = "3";
            this.SetSplit();
        }

        private void btnClientSplit_Click(object sender, RoutedEventArgs e)
        {
            ClientSplit = !ClientSplit;
            this.SetCheckBoxColor(borderClientSplit, ClientSplit);
        }

        private void ClearClientSplit()
        {
            ClientSplit = false;
            this.SetCheckBoxColor(borderClientSplit, ClientSplit);
        }

        /// <summary>
        /// Resets the trade tab button to a transparent background with white text, then empties
        /// CanvasTab. Only tab 0 has styling.
        /// </summary>
        private void tabColor()
        {
            switch (lastTabPos)
            {
                case 0:
                    btnTabTrade.Background = new SolidColorBrush(System.Windows.Media.Colors.Transparent);
                    btnTabTradeTxt.Foreground = new SolidColorBrush(System.Windows.Media.Colors.White);
                    break;
                case 1:
                    break;
                case 2:
                    break;
                default:
                    break;
            }
            CanvasTab.Children.Clear();
        }

        private void BtnTabTrade_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Function-key navigation: F5 stock, F6 client, F7 price and F8 lots. Price and lots are
        /// also selected so typing replaces them.
        /// </summary>
        private void Window_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key== System.Windows.Input.Key.F5)
               txtStockID.Focus();
            else if (e.Key == System.Windows.Input.Key.F7)
            {
                txtPrice.Focus();
                txtPrice.SelectAll();
            }
            else if (e.Key == System.Windows.Input.Key.F8)
            {
                txtQty.Focus();
                txtQty.SelectAll();
            }
            else if (e.Key == System.Windows.Input.Key.F6)
                txtClientID.Focus();
            
            
        }

        /// <summary>
        /// Selecting on focus lets a new value overwrite the old one without deleting it first; the
        /// lot and amount boxes do the same.
        /// </summary>
        private void TxtPrice_GotFocus(object sender, RoutedEventArgs e)
        {
            txtPrice.SelectAll();
        }

        private void TxtQty_GotFocus(object sender, RoutedEventArgs e)
        {
            txtQty.SelectAll();
        }

        /// <summary>
        /// Typing an amount works backwards to lots and shares through flag 4 in CountAmount.
        /// </summary>
        private void TxtAmount_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (txtAmount.IsFocused)
            {
                this.flag= 4;
                this.CountAmount();
            }
        }

        private void TxtAmount_GotFocus(object sender, RoutedEventArgs e)
        {
            txtAmount.SelectAll();
        }

        private void BtnTabPorto_Click(object sender, RoutedEventArgs e)
        {
            
         }

        private void BtnTabOrder_Click(object sender, RoutedEventArgs e)
        {
        }
    }
}
