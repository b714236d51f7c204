/*
 * Window for requesting a cash withdrawal for one of the loaded clients. Choosing a client sends
 * requests for the client's position, portfolio header and current ratio. The answers arrive as
 * events from App.DSetTALRANIA and are applied only when they match the client shown in cboClient.
 * The position data yields the net cash figure shown in tbNetCash, which then caps the amount
 * typed in txtAmount. The withdraw button confirms the request, checks the amount against net cash
 * again, and sends an order packet built from fixed values, the chosen client's ids and the
 * amount. The handlers are attached on load and detached on unload.
 */
namespace TALRANIA.Net.Wpf
{
    using System;
    using TALRANIA.ProtocolFraming.RemoteTrading;
    using TALRANIA.Net.Data;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Controls;

    public partial class WithdrawCash : Window
    { 
        /// <summary>
        /// These fields are filled from the selected client's row in cboClient_SelectionChanged.
        /// They are copied into the order packet, so they stay null until a client with a matching
        /// row has been selected.
        /// </summary>
        private string OfficeID, SalesPersonID, DealerID, ControllerID, TradingAccount, ComplianceID;
        public WithdrawCash()
        {
            this.InitializeComponent();  
        }
 
        /// <summary>
        /// Detaching the three handlers stops the shared data set from updating this closed
        /// window's controls.
        /// </summary>
        private void Window_Unloaded(object sender, RoutedEventArgs e)
        {
            App.DSetTALRANIA.OnClientPositionPortfolioData -= DSetTALRANIA_OnClientPositionPortfolioData;
            App.DSetTALRANIA.OnClientPortfolioHeaderData -= DSetTALRANIA_OnClientPortfolioHeaderData;
            App.DSetTALRANIA.OnCurrentRatio -= DSetTALRANIA_OnCurrentRatio;
        }

        /// <summary>
        /// Clients are listed in the same order as the Client table, because
        /// cboClient_SelectionChanged maps SelectedIndex back to a row of that table.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if (App.DSetTALRANIA.Client.Count > 0)
            {

                foreach (S21DSet.ClientRow s in App.DSetTALRANIA.Client)
                    cboClient.Items.Add(s.ClientID);

                cboClient.Text = App.DSetTALRANIA.Client[0].ClientID;

            }

            App.DSetTALRANIA.OnClientPositionPortfolioData += new EventHandler<ClientPositionPorfolioDataEventArgs>(DSetTALRANIA_OnClientPositionPortfolioData);
            App.DSetTALRANIA.OnClientPortfolioHeaderData += new EventHandler<RTClientPortfolioHeaderEventArgs>(DSetTALRANIA_OnClientPortfolioHeaderData);
            App.DSetTALRANIA.OnCurrentRatio += new EventHandler<CurrentRatioEventArgs>(DSetTALRANIA_OnCurrentRatio);
        }

        /// <summary>
        /// The ratio is scaled to a percentage. Example: a ratio that parses to 0.125 is shown as
        /// "12.50%".
        /// </summary>
        private void DSetTALRANIA_OnCurrentRatio(object sender, CurrentRatioEventArgs e)
        {
            if (e.ClientID == cboClient.Text)
            {
                var ratio = App.doubletryparse(e.ClientRatio) * 100; 
                tbRatio.Text = ratio.ToString("N2") + "%";
            } 
        }

        /// <summary>
        /// Bank account and bank id 1 go to the RDN box, and account and id 3 go to the withdrawal
        /// box, each on two lines.
        /// </summary>
        private void DSetTALRANIA_OnClientPortfolioHeaderData(object sender, RTClientPortfolioHeaderEventArgs e)
        {
            if (cboClient.Text != e.Data.ClientId) return;

            tbRDNAcc.Text = e.Data.BankAccountNo1 + Environment.NewLine + e.Data.BankID1;
            tbWdAcc.Text = e.Data.BankAccountNo3 + Environment.NewLine + e.Data.BankID3;

        }

        /// <summary>
        /// The event data is not used. Net cash is recomputed from the Client_Cash row of the
        /// client currently shown.
        /// </summary>
        private void DSetTALRANIA_OnClientPositionPortfolioData(object sender, ClientPositionPorfolioDataEventArgs e)
        {
            S21DSet.Client_CashRow crow = App.DSetTALRANIA.Client_Cash.FindByClientID(cboClient.Text);

            if (crow != null)
            {
                double ARPlus = crow.ARplus1 - crow.APplus1;

                double rt = crow.BuyRT - crow.SellRT;

                // Net cash is Deposit + AC + Interest - ARtoday + APtoday - Bid, minus ARplus1 -
                // APplus1 and BuyRT - SellRT only when those are positive. Example: 1,000,000 + 0
                // + 0 - 200,000 + 50,000 - 100,000 = 750,000. A positive ARPlus of 30,000 then
                // leaves 720,000. A negative rt of -10,000 is ignored, so 720,000 is shown.
                var nettcash = crow.Deposit + crow.AC + crow.Interest - crow.ARtoday + crow.APtoday - crow.Bid;

                if (ARPlus > 0) nettcash = nettcash - ARPlus;
                if (rt > 0) nettcash = nettcash - rt;

                tbNetCash.Text = nettcash.ToString("N0");
            }
        }
        /// <summary>
        /// Dragging with the left button anywhere on the window moves it.
        /// </summary>
        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
                DragMove();
        }

        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// The notice window opens modeless with Show, so code after ShowMessage keeps running.
        /// </summary>
        void ShowMessage(string theMessage)
        {
            NotifikasiGeneral dlg = new NotifikasiGeneral();
            dlg.SetMessage("", theMessage, true);
            dlg.Show();
        }
        /// <summary>
        /// A zero amount is rejected first. After confirmation, the amount is checked against net
        /// cash again before any packet is sent.
        /// </summary>
        private void btnWithdraw_Click(object sender, RoutedEventArgs e)
        {
            double amount = App.doubletryparse(txtAmount.Text);

            if (amount == 0)
            {
                ShowMessage("Withdraw amount not valid or  zero, please input again");
                txtAmount.Text = "0";
                return;
            }


            string message = "Withdraw\r";
            message = message + "Amount : " + amount.ToString("N0");

            ConfirmGeneral dlg = new ConfirmGeneral();

            dlg.SetMessage("Withdraw Cash", message);
            // Declining the confirmation returns before an order id is generated or anything is
            // sent.
            if (!dlg.ShowDialog().Value) return;

            double tradelimit = App.doubletryparse(tbNetCash.Text);

            // An amount above the displayed net cash ends the handler with no message and no
            // packet. The window also stays open.
            if (tradelimit < amount) return;

            // A new client order id is generated before the packet reads App.ClientOrderId, so
            // each request carries a fresh id.
            App.GenerateClientOrderID();

            RemoteTradingFraming framing = new RemoteTradingFraming();
            RTOrderSaveDataRequest packet = new RTOrderSaveDataRequest();

            // Most fields are fixed literals. Only the client, the investor type, the office,
            // sales, dealer, controller and compliance ids, the amount, the trade limit, the user
            // and terminal, and the times come from the current state.
            packet.OrderId = "0";
            packet.ClientOrderId = App.ClientOrderId.ToString();
            packet.MarketOrderId = "0";
            packet.OrderDate = DateTime.Now.ToString("MM/dd/yy");
            packet.MarketId = "BEJ";
            packet.BoardId = "RG";
            packet.BrokerId = "";
            packet.BuySell = "8";
            packet.OrderType = "LO";
            packet.OrderExpire = "6";
            packet.ExpireTime = DateTime.Now.ToString("MM/dd/yyyy") + " 16:15:00";
            packet.StockId = "AALI";
            packet.StockType = "RG";
            packet.StockOptionId = "";
            packet.Scriptless = "N";
            packet.LotInShare = "1";
            packet.Advertisement = "0";
            packet.ClientId = cboClient.Text;
            packet.InvestorType = TradingAccount;
            packet.CurrencyId = "IDR";
            packet.CounterpartUserId = "";
            packet.CounterpartInvestorType = "";
            packet.OrderPrice = "1";


            // The amount goes into OrderLot formatted with N0, so it is rounded to a whole number
            // with group separators. Example: 1500000.4 becomes "1,500,000" under a comma-grouping
            // culture.
            packet.OrderLot = amount.ToString("N0");

            packet.BasketOrder = "0";
            packet.BasketSendTime = DateTime.Now.ToString("HH:mm:ss");
            packet.OrderStatus = "o";
            packet.TradeLimit = tbNetCash.Text;
            packet.StockBalance = "0";
            packet.OverLimit = "0";
            packet.Short = "0";
            packet.ClientOfficeId = OfficeID;
            packet.SalesId = SalesPersonID;
            packet.DealerId = DealerID;
            packet.ControllerId = ControllerID;
            packet.DoneVolume = "0";
            packet.EntryTime = DateTime.Now.ToString("HH:mm:ss");
            packet.EntryBy = App.DSetTALRANIA.LoginData.UserId;
            packet.EntryTerminal = App.DSetTALRANIA.LoginData.TerminalId;
            packet.SaveStatus = "O";
            packet.UserId = App.DSetTALRANIA.LoginData.UserId;
            packet.NewClientId = cboClient.Text;
            packet.NewInvestorType = TradingAccount;
            packet.NewTradeLimit = "0";
            packet.NewOverLimit = "0";
            packet.Liquidity = "1";
            packet.CurrentRatio = "0";
            packet.Counter = "1";
            packet.TotalCounterSplit = "1";
            packet.OldLot = "1";
            packet.PrevOrderId = "0";
            packet.ComplianceID = ComplianceID;
            packet.HandleInst = "9";


            // The framed packet is sent first, then the same packet is added to the local order
            // data, and the window closes.
            App.AllComm.SendDataRT(framing.CreateFrame(packet, 0));
            App.DSetTALRANIA.AddDataOrder(packet);
            this.Close();

        }

        /// <summary>
        /// Selecting a client sends three requests whose answers come back through the handlers
        /// attached on load. These are the position and portfolio request, a portfolio header
        /// request, and a current ratio request.
        /// </summary>
        private void cboClient_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            string salesid = "0";
            string dealerid = "0";
            string controllerid = "0";
            // Sales, dealer and controller default to "0" when the logged-in user has no RTUser
            // row.
            S21DSet.RTUserRow urow = App.DSetTALRANIA.RTUser.FindByUserID(App.DSetTALRANIA.LoginData.UserId);

            if (urow != null)
            {
                salesid = urow.AsSales;
                dealerid = urow.AsDealer;
                controllerid = urow.AsController;
            }


            // SelectedIndex is used as a row index into the Client table. This works only because
            // Window_Loaded added the items in table order.
            string ClientId = App.DSetTALRANIA.Client[cboClient.SelectedIndex].ClientID;
            S21DSet.ClientRow crow = App.DSetTALRANIA.Client.FindByClientID(ClientId);

            if (crow != null)
            {
                App.RTradeComm.RequestClientPositionPortfolio(DateTime.Now.ToString("MM/dd/yy"), ClientId, salesid, dealerid, controllerid, "0", "0", crow.ClientID, crow.OfficeID);
                // A 10 ms pause separates the position request from the header request sent on the
                // client socket.
                System.Threading.Thread.Sleep(10);
                RemoteTradingFraming clientportheadereq = new RemoteTradingFraming();
                RTClientPortfolioHeaderDataRequest data = new RTClientPortfolioHeaderDataRequest();
                data.ClientId = ClientId;
                App.RTradeComm.ClientSocket.SendDataRT(clientportheadereq.CreateFrame(data, 0));
                
                // The bank boxes are cleared so the previous client's accounts are not shown
                // before the new header arrives.
                tbRDNAcc.Text = "";
                tbWdAcc.Text = "";

                OfficeID = crow.OfficeID;
                SalesPersonID = crow.SalesPersonID;
                DealerID = crow.DealerID;
                ControllerID = crow.ControllerID;
                TradingAccount = crow.Nationality;
                ComplianceID = crow.ComplianceID;
            }
            // The ratio request is sent even when no Client row was found, while the stored ids
            // then keep their earlier values.
            App.RequestCurrentRatio(ClientId);

        }

        /// <summary>
        /// Each edit is checked at once. A negative amount is reset to "0", and an amount above net
        /// cash is cut back to the net cash text, or to "0" when net cash is not positive.
        /// </summary>
        private void txtAmount_TextChanged(object sender, TextChangedEventArgs e)
        {
            double amount = App.doubletryparse(txtAmount.Text);

            if (amount < 0)
            {
                ShowMessage("Withdraw amount must greater than zero!!!");
                txtAmount.Text = "0";

            }
            else
            {
                double tradelimit = App.doubletryparse(tbNetCash.Text);
                if (amount > tradelimit)
                {
                    ShowMessage("Withdraw cash can’t be proceed. Withdraw amount more than cash available");
                    // Example: net cash "720,000" and typed 800000 gives a message, and the box
                    // then shows "720,000".
                    if (tradelimit > 0)
                        txtAmount.Text = tbNetCash.Text;
                    else
                        txtAmount.Text = "0";
                }

            }
        }
    }

}
