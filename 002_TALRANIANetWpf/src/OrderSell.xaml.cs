/*
 * Runs a sell-order entry window. On load it fills the client and stock combo boxes from
 * App.DSetTALRANIA, takes a one-shot stock and price handed over through App.StockID and
 * App.Price, and listens for stock balance updates, which it shows in lots. Picking a stock sets
 * lotSize, and the price, lot, share and amount boxes rely on it to keep each other in step as the
 * user types. Toggle buttons keep the time in force, split mode, basket and client split choices
 * in fields and show them by painting borders through SetCheckBoxColor. Each submit button goes
 * through CheckOrderSell, which validates the entry, cuts the lots into pieces by the chosen split
 * mode, optionally asks for confirmation and sends each piece with App.SendOrder, possibly shared
 * across auto-split accounts; on success Clear keeps part of the form for the next order and asks
 * for a fresh balance.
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
    /// Interaction logic for OrderSell.xaml
    /// </summary>
    public partial class OrderSell : Window
    {
        /// <summary>
        /// Read from the ConfirmOrder setting on load; when true, CheckOrderSell shows the
        /// ConfirmOrder dialog before sending anything.
        /// </summary>
        bool confirm = true;
        /// <summary>
        /// Which box the user last typed in, as set by the TextChanged handlers: 1 price, 2 lots, 3
        /// shares; CountAmount picks its branch from it.
        /// </summary>
        int flag = 0;
        /// <summary>
        /// Basket toggle; when on, the sending-time boxes are filled with a time five seconds
        /// ahead.
        /// </summary>
        bool BasketClick = false;
        /// <summary>
        /// Time-in-force code whose border is currently painted, kept so SetExpire can unpaint it;
        /// it starts equal to OrderExpire.
        /// </summary>
        string lastexpire = "0";
        /// <summary>
        /// Time-in-force code passed to every App.SendOrder call: "0" day, "S" session, "6" GTC, as
        /// set by the matching buttons.
        /// </summary>
        string OrderExpire = "0";
        /// <summary>
        /// Split count last parsed from txtSplitTime, kept at 1 or more by
        /// TxtSplitTime_TextChanged.
        /// </summary>
        double split = 1;
        /// <summary>
        /// Split mode whose border is currently painted, kept so SetSplit can unpaint it.
        /// </summary>
        string LastSplit = "0";
        /// <summary>
        /// Chosen split mode: "1" normal, "2" max quantity, "3" random; it is "0" only until
        /// Window_Loaded selects normal.
        /// </summary>
        string Split = "0";
        /// <summary>
        /// Set from the selected client's NoApprove column, where "1" means true.
        /// </summary>
        bool NoApprove = false;
        /// <summary>
        /// Category of the selected client; "MARGIN" makes CheckOrderSell run the margin check on
        /// the stock.
        /// </summary>
        string ClientCategory = "";
        /// <summary>
        /// Shares per lot for the selected stock, set only in TxtStockID_SelectionChanged; it stays
        /// 0 until a stock is picked, and BtnAutoLot does nothing while it is 0.
        /// </summary>
        double lotSize = 0;
        /// <summary>
        /// Client split toggle; when on, CheckOrderSell shares each piece among the client's
        /// auto-split accounts, and ClearClientSplit turns it off after each successful send.
        /// </summary>
        bool ClientSplit = false;
        /// <summary>
        /// Selected tab index; TxtStockID_SelectionChanged loads the trade tab's data only while
        /// this is 0.
        /// </summary>
        int lastTabPos = 0;

        public OrderSell()
        {
            InitializeComponent();           
        }

        #region AddHotKeys
        /// <summary>
        /// Binds Alt+A, Alt+O, Alt+I, Alt+M and Alt+X to the five submit handlers, which fit the
        /// command's executed delegate because ExecutedRoutedEventArgs derives from
        /// RoutedEventArgs. Any exception is swallowed, so a failure leaves the keys after it
        /// unbound.
        /// </summary>
        void AddHotKeys()
        {
            try
            {
                RoutedCommand altK = new RoutedCommand();
                altK.InputGestures.Add(new KeyGesture(Key.A, ModifierKeys.Alt));
                CommandBindings.Add(new CommandBinding(altK, BtnAdd_Click));

                RoutedCommand altO = new RoutedCommand();
                altO.InputGestures.Add(new KeyGesture(Key.O, ModifierKeys.Alt));
                CommandBindings.Add(new CommandBinding(altO, BtnAddStock_Click));

                RoutedCommand altI = new RoutedCommand();
                altI.InputGestures.Add(new KeyGesture(Key.I, ModifierKeys.Alt));
                CommandBindings.Add(new CommandBinding(altI, BtnAddPrice_Click));

                RoutedCommand altM = new RoutedCommand();
                altM.InputGestures.Add(new KeyGesture(Key.M, ModifierKeys.Alt));
                CommandBindings.Add(new CommandBinding(altM, BtnAddSame_Click));

                RoutedCommand altX = new RoutedCommand();
                altX.InputGestures.Add(new KeyGesture(Key.X, ModifierKeys.Alt));
                CommandBindings.Add(new CommandBinding(altX, BtnAddExit_Click));
            }
            catch
            {

            }
        }
        #endregion

        #region misc
        /// <summary>
        /// Detaches from the App-wide balance event; without it the long-lived data set would keep
        /// calling this handler and keep the window referenced after it closes.
        /// </summary>
        private void Window_Unloaded(object sender, RoutedEventArgs e)
        {
            App.DSetTALRANIA.OnStockBalanceLastData -= DSetTALRANIA_OnStockBalanceLastData;
        }

        /// <summary>
        /// Hot keys and the balance subscription come first, then the two button handlers are
        /// called directly so the day order and normal split start painted as the defaults.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            AddHotKeys();

            App.DSetTALRANIA.OnStockBalanceLastData += DSetTALRANIA_OnStockBalanceLastData;
            BtnDayOrder_Click(sender, e);
            BtnSplitNormal_Click(sender, e);

            confirm = Properties.Settings.Default.ConfirmOrder;

            // Combo items are added in table order; both SelectionChanged handlers rely on this,
            // using SelectedIndex as a row index into the same tables.
            if (App.DSetTALRANIA.Client.Count > 0)
            {
                foreach (S21DSet.ClientRow Row in App.DSetTALRANIA.Client)
                    txtClientID.Items.Add(Row.ClientID);
                txtClientID.Text = App.DSetTALRANIA.Client[0].ClientID;
                txtClientName.Text = App.DSetTALRANIA.Client[0].ClientName;
            }

            if (App.DSetTALRANIA.Stock.Count > 0)
            {
                foreach (S21DSet.StockRow Row in App.DSetTALRANIA.Stock)
                {
                    txtStockID.Items.Add(Row.StockID);

                    // App.StockID, when not empty, preselects the matching stock and is then
                    // cleared, so a later window does not pick it up again.
                    if (App.StockID != "")
                        if(App.StockID == Row.StockID)
                        {
                            txtStockID.Text = Row.StockID;
                            txtStockName.Text = Row.StockName;
                            App.StockID = "";
                        }
                }
            }

            // App.Price is used once in the same way; focus moves to the lot box because the price
            // is already filled in.
            if(App.Price != "")
            {
                txtPrice.Text = App.Price;
                txtQty.Focus();
                App.Price = "";
            }

            // Users with status 4 get a reduced form without basket, GTC, sending-time, split and
            // add-same controls.
            if (App.StatusUser == 4)
                HideMenu();

            // The client split toggle appears only when some auto-split rows exist.
            if (App.DSetTALRANIA.ClientAutoSplit.Count > 0)
            {
                borderClientSplit.Visibility = Visibility.Visible;
                tbClientSplit.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Hidden rather than collapsed, so the layout keeps the space these controls take.
        /// </summary>
        private void HideMenu()
        {
            tr_bdrBasketOrder.Visibility = Visibility.Hidden;            
            tr_bdrGTC.Visibility = Visibility.Hidden;
            tr_bdrHour.Visibility = Visibility.Hidden;
            tr_bdrMin.Visibility = Visibility.Hidden;
            tr_bdrSec.Visibility = Visibility.Hidden;
            tr_bdrSplitMaxQty.Visibility = Visibility.Hidden;
            tr_bdrSplitNormal.Visibility = Visibility.Hidden;
            tr_bdrSplitRandom.Visibility = Visibility.Hidden;
            tr_bdrSplitTime.Visibility = Visibility.Hidden;
            tr_RecSplit.Visibility = Visibility.Hidden;
            tr_tbBasketOrder.Visibility = Visibility.Hidden;            
            tr_tbGTCOrder.Visibility = Visibility.Hidden;
            tr_tbMaxQty.Visibility = Visibility.Hidden;
            tr_tbNormal.Visibility = Visibility.Hidden;
            tr_tbRandom.Visibility = Visibility.Hidden;
            tr_tbRangeFrom.Visibility = Visibility.Hidden;
            tr_tbRangeTo.Visibility = Visibility.Hidden;
            tr_tbSendingTime.Visibility = Visibility.Hidden;
            tr_tbSplitMethod.Visibility = Visibility.Hidden;
            tr_tbSplitTime.Visibility = Visibility.Hidden;
            tr_txtRangeFrom.Visibility = Visibility.Hidden;
            tr_txtRangeTo.Visibility = Visibility.Hidden;
            btnAddSame.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Shows a balance pushed by the data set, ignoring any reply for a client or stock other
        /// than those now in the boxes. Shares are turned into whole lots: a balance of 1,250 with
        /// lotSize 100 shows as 12.
        /// </summary>
        private void DSetTALRANIA_OnStockBalanceLastData(object sender, StockBalanceDataEventArgs e)
        {
            if (e == null)
                return;
            if (e.ClientID != txtClientID.Text)
                return;
            if (e.StockID != txtStockID.Text)
                return;

            double dblBalance = App.doubletryparse(e.Balance);            
            txtBalance.Text = Math.Floor(dblBalance / lotSize).ToString("N0");
        }

       
        #endregion
        
        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Shows the text in a non-modal NotifikasiGeneral window, so the caller carries on
        /// straight away.
        /// </summary>
        private void ShowMessage(string theMessage)
        {
            NotifikasiGeneral Mess = new NotifikasiGeneral();
            Mess.SetMessage("", theMessage, true);
            Mess.Show();
        }

        #region CountTotal
        /// <summary>
        /// Recomputes the derived boxes from the one being edited, using flag and lotSize. With
        /// price 1,500 and lotSize 100, typing 3 lots gives 300 shares and amount 450,000; typing
        /// 250 shares gives floor(2.5) = 2 lots and amount 300,000, so a partial lot is dropped. An
        /// empty or zero price zeroes the amount before any branch runs.
        /// </summary>
        void CountAmount()
        {
            if (string.IsNullOrEmpty(txtPrice.Text) || txtPrice.Text == "0")    
            {
                txtAmount.Text = "0";
                return;
            }
            double dblPrice = App.doubletryparse(txtPrice.Text);            

            // The price branch only checks that the text parsed to a non-zero number; when it
            // passes, no other box is written.
            if (flag == 1)//Price 
            {
                if (dblPrice == 0)
                {
                    ShowMessage("Price must in numeric");
                    txtPrice.Text = txtAmount.Text = "0";
                    return;
                }                
            }
            else if (flag == 2)//Lot
            {
                if (string.IsNullOrEmpty(txtQty.Text) || txtQty.Text == "0")
                {
                    txtShare.Text = txtAmount.Text = "0";
                    return;
                }
                else
                {
                    double dblQty = App.doubletryparse(txtQty.Text);
                    if (dblQty == 0)
                    {
                        ShowMessage("Lot must in numeric");
                        txtShare.Text = txtAmount.Text = "0";
                        return;
                     }
                    txtShare.Text = (dblQty * lotSize).ToString("N0");
                    txtAmount.Text = (dblPrice * dblQty * lotSize).ToString("N0");
                }
            }
            else if (flag == 3) //Share
            {
                if (string.IsNullOrEmpty(txtShare.Text) || txtShare.Text == "0")
                {
                    txtQty.Text = txtAmount.Text = "0";
                    return;
                }
                else
                {                     
                    double dblShare = App.doubletryparse(txtShare.Text);
                    if (dblShare == 0)
                    {
                        ShowMessage("Share must in numeric");
                        txtQty.Text = txtAmount.Text = "0";
                        return;
                    }
                    else
                    {
                        txtQty.Text = (Math.Floor(dblShare / lotSize)).ToString("N0");
                        // The amount uses the floored lot count read back from the box, not the
                        // raw share count.
                        double dblQty = App.doubletryparse(txtQty.Text);
                        txtAmount.Text = (dblPrice * dblQty * lotSize).ToString("N0");
                    }
                }
            }            
        }        

        private void TxtPrice_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Acting only while this box has focus keeps the writes CountAmount makes into the
            // other boxes from re-entering the calculation with the wrong flag.
            if (txtPrice.IsFocused)
            {
                flag = 1;
                CountAmount();
            }
        }

        private void TxtQty_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Same focus rule as the price box; lot edits are mode 2.
            if (txtQty.IsFocused)
            {
                flag = 2;
                CountAmount();
            }
        }

        private void TxtShare_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Same focus rule; share edits are mode 3.
            if (txtShare.IsFocused)
            {
                flag = 3;
                CountAmount();
            }
        }

        #endregion

        #region misc

        /// <summary>
        /// A left-button press not handled by a control drags the whole window.
        /// </summary>
        private void Window_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (e.LeftButton == System.Windows.Input.MouseButtonState.Pressed)
                DragMove();
        }
        #endregion

        #region Basket Order
        /// <summary>
        /// Paints a toggle's border yellow when on and black when off; every toggle in the form
        /// shows its state this way.
        /// </summary>
        void SetCheckBoxColor(Border chkBorder, bool isclick)
        {
            if (isclick)
            {
                chkBorder.Background = (SolidColorBrush)new BrushConverter().ConvertFrom("#fce76a");
            }
            else
            {
                chkBorder.Background = (SolidColorBrush)new BrushConverter().ConvertFrom("#000000");
            }
        }

        /// <summary>
        /// Flips the basket toggle and repaints its border.
        /// </summary>
        private void BtnBasket_Click(object sender, RoutedEventArgs e)
        {
            BasketClick = !BasketClick;

            SetCheckBoxColor(tr_bdrBasketOrder, BasketClick);

            if (BasketClick)
            {
                // The sending time defaults to five seconds from now.
                DateTime sendTime = DateTime.Now.AddSeconds(5);
                // Parts are written without zero padding: at 09:59:57 the boxes get 10, 0 and 2.
                txtSendHour.Text = sendTime.Hour.ToString();
                txtSendMin.Text = sendTime.Minute.ToString();
                txtSendSec.Text = sendTime.Second.ToString();
            }
            else
            {
                // Turning the basket off puts the placeholder words back in the sending-time
                // boxes.
                txtSendHour.Text = "Hour";
                txtSendMin.Text = "Min";
                txtSendSec.Text = "Sec";
            }
        }
        #endregion

        #region TimeInForce
        /// <summary>
        /// Unpaints the previous code's border, paints the current one and remembers it, so
        /// OrderExpire must be set before the call. A code outside "0", "S" and "6" paints nothing.
        /// </summary>
        void SetExpire()
        {
            //last
            if (lastexpire == "0")
                SetCheckBoxColor(btnDayOrderBorder, false);
            else if (lastexpire == "S")
                SetCheckBoxColor(btnSessionBorder, false);
            else if (lastexpire == "6")
                SetCheckBoxColor(tr_bdrGTC, false);
            //now
            if (OrderExpire == "0")
                SetCheckBoxColor(btnDayOrderBorder, true);
            else if (OrderExpire == "S")
                SetCheckBoxColor(btnSessionBorder, true);
            else if (OrderExpire == "6")
                SetCheckBoxColor(tr_bdrGTC, true);

            // Without this, the next call would unpaint the wrong border and two choices would
            // show as selected.
            lastexpire = OrderExpire;
        }

        private void BtnDayOrder_Click(object sender, RoutedEventArgs e)
        {
            OrderExpire = "0";
            SetExpire();
        }

        private void BtnSession_Click(object sender, RoutedEventArgs e)
        {
            OrderExpire = "S";
            SetExpire();
        }

        private void BtnGTCOrder_Click(object sender, RoutedEventArgs e)
        {
            OrderExpire = "6";
            SetExpire();
        }
        #endregion

        #region Right Panel
        /// <summary>
        /// Works out lots from a target amount as floor(amount / (lotSize × price)). With amount
        /// 1,000,000, price 1,500 and lotSize 100 that is floor(6.67) = 6 lots and 600 shares, and
        /// the amount box is rewritten to 900,000 to match what will be sent.
        /// </summary>
        private void BtnAutoLot_Click(object sender, RoutedEventArgs e)
        {
            double dblAmount = App.doubletryparse(txtAmount.Text);
            if(dblAmount <= 0)
            {
                ShowMessage("Please entry amount");
                return;
            }
            double dblPrice = App.doubletryparse(txtPrice.Text);
            if (dblPrice <= 0)
            {
                ShowMessage("Please entry price");
                return;
            }

            // lotSize is 0 until a stock is picked; this guard keeps the division away from that
            // case, and then nothing changes.
            if (dblPrice > 0 && lotSize > 0)
            {
                txtQty.Text = Math.Floor(dblAmount / (lotSize * dblPrice)).ToString("N0");
                txtShare.Text = (App.doubletryparse(txtQty.Text) * lotSize).ToString("N0");
                txtAmount.Text = (dblPrice * App.doubletryparse(txtQty.Text) * lotSize).ToString("N0");
            }                
        }

        /// <summary>
        /// Copies the shown balance, which is already in whole lots, into the lot box.
        /// </summary>
        private void BtnMaxLimitx_Click(object sender, RoutedEventArgs e)
        {
            txtQty.Text = txtBalance.Text;            
        }
        #endregion

        #region Sending Time
        private void TxtRangeTo_TextChanged(object sender, TextChangedEventArgs e)
        {

        }

        private void TxtRangeFrom_TextChanged(object sender, TextChangedEventArgs e)
        {

        }
        #endregion

        /// <summary>
        /// Validates the form, builds the lot pieces, confirms and sends. It returns false on a
        /// failed check or a cancelled dialog, and true once the send loop ends. The checks run in
        /// order: non-zero lots and price, a known stock not suspended for selling, then the margin
        /// rule.
        /// </summary>
        bool CheckOrderSell()
        {
            bool confirmOrder = false;

            if (App.doubletryparse(txtQty.Text) == 0 || App.doubletryparse(txtPrice.Text) == 0)
            {
                ShowMessage("Enty Not Valid!!!");
                return confirmOrder;
            }

            S21DSet.StockRow CekStock = App.DSetTALRANIA.Stock.FindByStockID(txtStockID.Text);
            if (CekStock != null)
            {
                if (App.CekSuspendStock(CekStock.SuspendSell))
                {
                    ShowMessage("Stock Already Suspend!!!");
                    return confirmOrder;
                }
            }
            else
            {
                ShowMessage("Security Not Valid!!!");
                return confirmOrder;
            }

            // For MARGIN clients App.CekMargin is asked about the stock's Margin column, and a
            // true answer blocks the order.
            if (ClientCategory == "MARGIN")
            {
                if (App.CekMargin(CekStock.Margin))
                {
                    ShowMessage("This account is for margin stocks only");
                    return confirmOrder;
                }
            }

            // The split count comes from the box, which TxtSplitTime_TextChanged keeps at 1 or
            // more; normal is the even share of lots per piece.
            int SplitCount = (int)App.doubletryparse(txtSplitTime.Text);
            double[] splitlotsize = new double[SplitCount];
            double dblLots = App.doubletryparse(txtQty.Text);            
            double normal = Math.Floor(dblLots / SplitCount);

            // Normal mode gives each piece normal lots and puts the remainder in the last: 10 lots
            // in 3 pieces gives 3, 3, 4. With more pieces than lots, normal is 0: 2 lots in 3
            // pieces gives 0, 0, 2, and the zero pieces are skipped when sending.
            if (Split == "1") //Normal
            {
                for (int i = 0; i < SplitCount; i++)
                {
                    if (i == SplitCount - 1) //record last
                    {
                        splitlotsize[i] = dblLots;
                        dblLots = 0;
                    }
                    else
                    {
                        if (dblLots >= normal)
                        {
                            splitlotsize[i] = normal;
                            dblLots = dblLots - normal;
                        }
                        else
                        {
                            splitlotsize[i] = dblLots;
                            dblLots = 0;
                            break;
                        }
                    }

                }
            }
            else if (Split == "3") //Ramdom
            {
                // Random mode draws each piece as a percentage of what is left, clamped to the
                // From and To range. The last piece, or any draw that reaches the remainder, takes
                // everything left.
                Random rnd = new Random();
                int RandomRangeFrom = (int)App.doubletryparse(tr_txtRangeFrom.Text);
                int RandomRangeTo = (int)App.doubletryparse(tr_txtRangeTo.Text);
                int ramdom;
                int normalqty = (int)dblLots / SplitCount;

                for (int i = 0; i < SplitCount; i++)
                {                    
                    // When there is exactly one lot per piece, each piece is forced to that even
                    // size, and the range is narrowed to it for the rest of the loop.
                    if(SplitCount == dblLots)
                    {
                        ramdom = normalqty;
                        RandomRangeFrom = normalqty;
                        RandomRangeTo = normalqty;
                    }
                    else
                    {
                        // Next(1, 25) returns 1 to 24 because its upper bound is exclusive; with
                        // 80 lots left, a draw of 10 gives floor(8.0) = 8 lots before clamping.
                        ramdom = rnd.Next(1, 25);//% random 1-25 
                        ramdom = (int)Math.Floor((double)ramdom / 100 * dblLots);
                    }

                    if (ramdom < RandomRangeFrom)
                        ramdom = RandomRangeFrom;

                    if (ramdom > RandomRangeTo)
                        ramdom = RandomRangeTo;

                    if (ramdom >= dblLots || i + 1 == SplitCount) //record last
                    {
                        splitlotsize[i] = dblLots;
                        dblLots = 0;
                        // Setting i to the last index ends the loop after this piece.
                        i = SplitCount - 1;
                    }
                    else
                    {
                        splitlotsize[i] = ramdom;
                        dblLots = dblLots - ramdom;                        
                    }                    
                }
            }

            // Only Max Qty mode leaves dblLots untouched, because the Normal and Random loops
            // always run it down to 0. So this block runs only in that mode, whatever the split
            // count. It cuts the order into pieces no larger than App.MaxLotPerOrder; a smaller
            // order is one piece.
            if (dblLots > 0)
            {
                // qdiv rounded up gives the number of pieces: 25 lots with App.MaxLotPerOrder 10
                // gives 2.5, so 3 pieces of 10, 10 and 5.
                double qdiv = dblLots / App.MaxLotPerOrder;                
                SplitCount = (int)Math.Floor(qdiv);
                if (qdiv > SplitCount)
                    SplitCount++;

                splitlotsize = new double[SplitCount];

                for (int i = 0; i < SplitCount; i++)
                {
                    if (dblLots > App.MaxLotPerOrder)
                    {
                        splitlotsize[i] = App.MaxLotPerOrder;
                        dblLots = dblLots - App.MaxLotPerOrder;
                    }
                    else
                    {
                        splitlotsize[i] = dblLots;
                        dblLots = 0;
                    }
                }
            }

            // The new client order id is made before the dialog so the dialog can show it.
            App.GenerateClientOrderID();

            if (confirm)
            {
                ConfirmOrder cf = new ConfirmOrder();
                cf.SetMessage("S", txtStockID.Text, txtPrice.Text, txtQty.Text, txtClientID.Text, App.ClientOrderId.ToString());
                // A false dialog result returns before anything is sent.
                if (cf.ShowDialog().Value == false)
                    return confirmOrder;
            }

            // App.ClientOrderId is advanced by this running count before each send, so for four
            // sends the id moves from base to base+1, base+3 and base+6.
            int splitcount = 0;

            for (int i = 0; i < splitlotsize.Length; i++)
            {
                // Zero pieces, which Normal and Random modes can leave, send nothing.
                if (splitlotsize[i] > 0)
                {
                    if (ClientSplit)
                    {
                        // Each auto-split row gets floor(piece × Percent / 100) lots under its own
                        // client id in upper case: a 10-lot piece with rows at 60 and 40 percent
                        // sends 6 and 4, while 33 percent gives floor(3.3) = 3.
                        S21DSet.ClientAutoSplitRow[] Row = App.GetClientAutoSplit(txtClientID.Text);
                        if (Row != null && Row.Length > 0)
                        {
                            for(int j = 0; j < Row.Length; j++)
                            {
                                double splitpercent = Math.Floor(splitlotsize[i] * (Row[j].Percent / 100));
                                // A share that floors to no lot is not sent.
                                if (splitpercent <= 0)
                                    continue;
                                App.ClientOrderId += splitcount;
                                splitcount++;

                                App.SendOrder(Row[j].ClientID.ToUpper(), "S", txtStockID.Text, txtPrice.Text, splitpercent.ToString(), "0", "0", OrderExpire, "0");
                            }
                        }                        
                        else
                        {
                            // With no auto-split rows for the client, the piece goes out under the
                            // selected client, as if client split were off.
                            App.ClientOrderId += splitcount;
                            splitcount++;

                            App.SendOrder(txtClientID.Text, "S", txtStockID.Text, txtPrice.Text, splitlotsize[i].ToString(), "0", txtShare.Text, OrderExpire, "0");
                        }
                    }
                    else
                    {
                        App.ClientOrderId += splitcount;
                        splitcount++;

                        App.SendOrder(txtClientID.Text, "S", txtStockID.Text, txtPrice.Text, splitlotsize[i].ToString(), "0", txtShare.Text, OrderExpire, "0");
                    }
                }
            }

            // Client split is switched off after each successful send, so it must be turned on
            // again for the next order.
            ClearClientSplit();
            return true;
        }

        #region BUTTON
        /// <summary>
        /// Each submit button sends through CheckOrderSell and clears by its own mode only on
        /// success; the Alt hot keys reach these same handlers.
        /// </summary>
        private void BtnAdd_Click(object sender, RoutedEventArgs e)
        {
            if (CheckOrderSell())
            Clear(0);
        }

        private void BtnAddStock_Click(object sender, RoutedEventArgs e)
        {
            if (CheckOrderSell())
                Clear(1);
        }

        private void BtnAddPrice_Click(object sender, RoutedEventArgs e)
        {
            if (CheckOrderSell())
                Clear(2);
        }

        /// <summary>
        /// Mode 5 matches no case in Clear, so the whole entry stays for sending the same order
        /// again.
        /// </summary>
        private void BtnAddSame_Click(object sender, RoutedEventArgs e)
        {
            if (CheckOrderSell())
            Clear(5);
        }

        /// <summary>
        /// The window closes only after a successful send; a failed check or a cancelled
        /// confirmation keeps it open.
        /// </summary>
        private void BtnAddExit_Click(object sender, RoutedEventArgs e)
        {
            if (CheckOrderSell())
            Close();
        }

        /// <summary>
        /// Clears in levels: 0 empties everything, 1 keeps the stock, 2 keeps stock and price, and
        /// any other value keeps all fields. The parameter hides the field of the same name, so the
        /// CountAmount mode is untouched. The balance is always blanked and requested again; the
        /// reply comes back through DSetTALRANIA_OnStockBalanceLastData.
        /// </summary>
        private void Clear(int flag = 0)
        {
            switch (flag)
            {
                case 0: //clear all
                    txtStockID.Text = "";
                    txtStockName.Text = "";
                    txtPrice.Text = "";
                    txtQty.Text = "";
                    txtShare.Text = "";
                    txtAmount.Text = "";
                    break;
                case 1: //same stock
                    txtPrice.Text = "";
                    txtQty.Text = "";
                    txtShare.Text = "";
                    txtAmount.Text = "";
                    break;
                case 2: //same price
                    txtQty.Text = "";
                    txtShare.Text = "";
                    txtAmount.Text = "";
                    break;
            }
            txtBalance.Text = "";
            App.RequestStockBalance(txtClientID.Text, txtStockID.Text, txtBoard.Text);
        }

        private void BtnClear_Click(object sender, RoutedEventArgs e)
        {
            Clear(0); 
        }
        #endregion

        #region Split Methode
        /// <summary>
        /// Keeps the split count positive: a value that parses to 0 or less shows a message and
        /// resets the box to 1, which fires this handler again with a valid value.
        /// </summary>
        private void TxtSplitTime_TextChanged(object sender, TextChangedEventArgs e)
        {
            split = App.doubletryparse(txtSplitTime.Text);
            if(split <= 0)
            {
                ShowMessage("Split time salah!");
                txtSplitTime.Text = "1";
                split = 1;
            }
        }

        /// <summary>
        /// Unpaints the previous split mode's border, paints the current one and remembers it, so
        /// Split must be set before the call.
        /// </summary>
        void SetSplit()
        {
            if (LastSplit == "1")            
                SetCheckBoxColor(tr_bdrSplitNormal, false);            
            else if (LastSplit == "2")
                SetCheckBoxColor(tr_bdrSplitMaxQty, false);
            else if (LastSplit == "3")
                SetCheckBoxColor(tr_bdrSplitRandom, false);

            if (Split == "1")
                SetCheckBoxColor(tr_bdrSplitNormal, true);                
            else if (Split == "2")
                SetCheckBoxColor(tr_bdrSplitMaxQty, true);
            else if (Split == "3")
                SetCheckBoxColor(tr_bdrSplitRandom, true);

            LastSplit = Split;
        }

        private void BtnSplitNormal_Click(object sender, RoutedEventArgs e)
        {
            Split = "1";

            SetSplit();            
        }

        private void BtnSplitMaxQty_Click(object sender, RoutedEventArgs e)
        {
            Split = "2";

            SetSplit();
        }
        #endregion

        #region event combo
        /// <summary>
        /// SelectedIndex is used as a row index into the Client table, which holds because
        /// Window_Loaded added the items in table order. The client's category and NoApprove are
        /// kept for later checks, and the balance is zeroed and requested for this client in the
        /// current stock.
        /// </summary>
        private void TxtClientID_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (txtClientID.SelectedIndex < 0)
                return;
            S21DSet.ClientRow CK = App.DSetTALRANIA.Client[txtClientID.SelectedIndex];
            if (CK != null)
            {
                ClientCategory = CK.ClientCategory;
                NoApprove = CK.NoApprove == "1" ? true : false;
                txtBalance.Text = "0";
                txtClientName.Text = CK.ClientName;
                App.RequestStockBalance(CK.ClientID, txtStockID.Text, txtBoard.Text);
            }
        }
        private void TxtClientID_GotFocus(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// SelectedIndex indexes the Stock table the same way. A stock suspended for selling stops
        /// here with a message, leaving lotSize, the name and the side panels as they were for the
        /// previous stock; otherwise the tooltip names the board from the sector code.
        /// </summary>
        private void TxtStockID_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (txtStockID.SelectedIndex < 0)
                return;
            S21DSet.StockRow CS = App.DSetTALRANIA.Stock[txtStockID.SelectedIndex];
            if (CS == null)
                return;

            if (App.CekSuspendStock(CS.SuspendSell))
            {
                ShowMessage("Stock Already Suspend!!!");
                return;
            }

            if (CS.SectorID.Contains("ABX"))
                txtStockID.ToolTip = "Saham Papan Akselerasi";
            else if (CS.SectorID.Contains("MBX"))
                txtStockID.ToolTip = "Saham Papan Utama";
            else if (CS.SectorID.Contains("DBX"))
                txtStockID.ToolTip = "Saham Papan Development";

            // This is the only place lotSize is set, so the lot, share and amount calculations
            // work only after a stock has been picked here.
            lotSize = App.GetStockLotSize(CS.StockID);
            txtStockID.Text = CS.StockID;
            txtStockName.Text = CS.StockName;

            //OrderBook
            OB.GetData(CS.StockID);

            // The trade tab's data is loaded only while that tab is the selected one.
            if(lastTabPos == 0)
                tabTrade.GetData(CS.StockID);

            txtBalance.Text = "0";
            txtLQ.Text = App.GetLiquidity(CS.StockID);
            App.RequestStockBalance(txtClientID.Text, txtStockID.Text, txtBoard.Text);
        }
        #endregion
        
        private void Window_Deactivated(object sender, EventArgs e)
        {
        }

        private void BtnSplitRandom_Click(object sender, RoutedEventArgs e)
        {
            Split = "3";

            SetSplit();
        }

        private void btnClientSplit_Click(object sender, RoutedEventArgs e)
        {
            ClientSplit = !ClientSplit;
            SetCheckBoxColor(borderClientSplit, ClientSplit);
        }

        private void ClearClientSplit()
        {
            ClientSplit = false;
            SetCheckBoxColor(borderClientSplit, ClientSplit);
        }

        #region TAB
        /// <summary>
        /// Resets the trade tab button to a transparent background with white text and empties
        /// CanvasTab; cases 1 and 2 change no colours.
        /// </summary>
        void tabColor()
        {
            switch (lastTabPos)
            {
                case 0:
                    btnTabTrade.Background = new SolidColorBrush(Colors.Transparent);
                    btnTabTradeTxt.Foreground = new SolidColorBrush(Colors.White);
                    break;
                case 1:
                    break;
                case 2:
                    break;
            }

            CanvasTab.Children.Clear();

        }
        private void BtnTabTrade_Click(object sender, RoutedEventArgs e)
        {
        }
        #endregion

        /// <summary>
        /// F5 moves to the stock, F6 to the client, F7 to the price and F8 to the lots; price and
        /// lots also select their text so typing replaces it.
        /// </summary>
        private void Window_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {            
            if (e.Key == System.Windows.Input.Key.F5)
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
        /// Selecting on focus lets a newly typed value overwrite the old one.
        /// </summary>
        private void TxtPrice_GotFocus(object sender, RoutedEventArgs e)
        {
            txtPrice.SelectAll();
        }

        private void TxtQty_GotFocus(object sender, RoutedEventArgs e)
        {
            txtQty.SelectAll();
        }

        private void BtnTabPorto_Click(object sender, RoutedEventArgs e)
        {
        }

        private void BtnTabOrder_Click(object sender, RoutedEventArgs e)
        {
        }
    }
}
