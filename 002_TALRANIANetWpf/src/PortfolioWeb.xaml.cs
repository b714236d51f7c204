/*
 * Shows one client's portfolio in a WPF window: credit settings, cash position, stock holdings,
 * and a table of receivables and payables for today and the next two days. Client rows come from
 * the shared App.DSetTALRANIA dataset. Choosing a client fills the settings fields from that row
 * and sends requests whose replies arrive as dataset events. The window subscribes to those events
 * on load and unsubscribes on unload, and each handler ignores events for any client other than
 * the one in the combo box. A cash update recomputes net cash and then redraws the stock totals,
 * because total asset is market value plus the net cash text.
 */
using TALRANIA.Net.Data;
using System;
using System.Collections.ObjectModel;
using System.Drawing.Printing;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace TALRANIA.Net.Wpf
{
    /// <summary>
    /// Interaction logic for PortfolioWeb.xaml
    /// </summary>
    public partial class PortfolioWeb : Window
    {
        /// <summary>
        /// Row source for theGrid; DisplayClientCash clears and refills it with the AP, AR, DUE and
        /// BALANCE rows on each cash update.
        /// </summary>
        ObservableCollection<ArAPItems> ARAP = new ObservableCollection<ArAPItems>();

        public PortfolioWeb()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Removes the same five handlers added in Window_Loaded, so the dataset, which outlives
        /// this window, stops holding references to it and stops calling it.
        /// </summary>
        private void Window_Unloaded(object sender, RoutedEventArgs e)
        {
            App.DSetTALRANIA.OnTradeLimitLastData -= DSetTALRANIA_OnTradeLimitLastData;
            App.DSetTALRANIA.OnClientPositionPortfolioData -= DSetTALRANIA_OnClientPositionPortfolioData;
            App.DSetTALRANIA.OnClientPortfolioDetailData -= DSetTALRANIA_OnClientPortfolioDetailData;
            
            App.DSetTALRANIA.OnCurrentRatio -= DSetTALRANIA_OnCurrentRatio;
            App.DSetTALRANIA.OnAllOrderLastData -= DSetTALRANIA_OnAllOrderLastData;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Combo items are added in the same order as the Client table rows, which GetData
            // relies on when it indexes the table by SelectedIndex.
            if (App.DSetTALRANIA.Client.Count > 0)
            {
                foreach (S21DSet.ClientRow dr in App.DSetTALRANIA.Client)
                    cboClientID.Items.Add(dr.ClientID);

                // Only name and category are filled here; the limit and ratio fields are filled by
                // GetData when the selection changes.
                cboClientID.Text = App.DSetTALRANIA.Client[0].ClientID;
                tbName.Text = App.DSetTALRANIA.Client[0].ClientName;
                tbCategory.Text = App.DSetTALRANIA.Client[0].ClientCategory;
            }

            // Handlers are attached after the combo box is filled, so every incoming event is
            // compared with a client ID that is already set.
            App.DSetTALRANIA.OnTradeLimitLastData += DSetTALRANIA_OnTradeLimitLastData;
            App.DSetTALRANIA.OnClientPositionPortfolioData += DSetTALRANIA_OnClientPositionPortfolioData;
            App.DSetTALRANIA.OnClientPortfolioDetailData += DSetTALRANIA_OnClientPortfolioDetailData;
            App.DSetTALRANIA.OnCurrentRatio += DSetTALRANIA_OnCurrentRatio;
            App.DSetTALRANIA.OnAllOrderLastData += DSetTALRANIA_OnAllOrderLastData;
        }

        private void DSetTALRANIA_OnAllOrderLastData(object sender, EventArgs e)
        {
            // Order events carry no client ID, so every one refreshes the order view for the
            // client in the combo box.
            Order.SetData(cboClientID.Text);
        }

        /// <summary>
        /// Shows the client's current ratio and, from the cash row, the top-up and force-sell
        /// amounts. Example: Buy 1,000,000, Bid 0, Sell 0, Deposit 200,000 and AC 0 give total
        /// 800,000; CreditLimit 500,000 gives a minimum of 300,000; LQValue 1,000,000 with
        /// MarginRatio 50 gives top-up 800,000 - 500,000 = 300,000 and force-sell 300,000 / 0.5 =
        /// 600,000. Either amount is raised to the minimum if it falls below it.
        /// </summary>
        private void DSetTALRANIA_OnCurrentRatio(object sender, CurrentRatioEventArgs e)
        {
            if (cboClientID.Text == e.ClientID)
            {
                double dRatio = App.doubletryparse(e.ClientRatio);
                // The ratio arrives as a fraction, so 0.8523 shows as "85.23%".
                tbRatio.Text = (dRatio * 100).ToString("N2") + "%";

                S21DSet.Client_CashRow CRow = App.DSetTALRANIA.Client_Cash.FindByClientID(cboClientID.Text);
                if (CRow != null)
                {
                    double dTotalAsset = CRow.Buy + CRow.Bid - CRow.Sell - CRow.Deposit - CRow.AC;
                    double dMin = dTotalAsset - App.doubletryparse(CRow.CreditLimit);
                    // The margin here is a whole-number percentage and is divided by 100 in both
                    // formulas below.
                    double dMargin = App.doubletryparse(CRow.MarginRatio);

                    double dRes = 0;
                    if (dRatio > App.doubletryparse(CRow.TopUpRatio))
                    {
                        double dTopUpTemp = dTotalAsset - CRow.LQValue * dMargin / 100;
                        if (dTopUpTemp < dMin)
                            dRes = dMin;
                        else
                            dRes = dTopUpTemp;
                    }
                    // Shows 0 when the ratio does not exceed the top-up threshold.
                    tbTopUp.Text = dRes.ToString("N0");

                    dRes = 0;
                    if (dRatio > App.doubletryparse(CRow.ForceSellRatio))
                    {
                        double dSellTemp = (dTotalAsset - CRow.LQValue * dMargin / 100) / (1 - dMargin / 100);
                        if (dSellTemp < dMin)
                            dRes = dMin;
                        else
                            dRes = dSellTemp;
                    }
                    // Shows 0 when the ratio does not exceed the force-sell threshold.
                    tbForceSell.Text = dRes.ToString("N0");
                }
            }
        }

        private void DSetTALRANIA_OnClientPortfolioDetailData(object sender, ClientPorfolioDetailDataEventArgs e)
        {
            if (cboClientID.Text == e.ClientID)
                DisplayClientStock();
        }

        private void DSetTALRANIA_OnClientPositionPortfolioData(object sender, ClientPositionPorfolioDataEventArgs e)
        {
            if (cboClientID.Text == e.ClientID)
            {
                DisplayClientCash();
            }
        }

        private void DSetTALRANIA_OnTradeLimitLastData(object sender, TradeLimitDataEventArgs e)
        {
            if (cboClientID.Text == e.ClientID)
            {
                // The same limit value is shown in two places on the window.
                tbTradeLimit.Text = App.doubletryparse(e.TradeLimit).ToString("N0");
                tbTradeLimitCL.Text = App.doubletryparse(e.TradeLimit).ToString("N0");
            }
        }

        private void CboClientID_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectedIndex is -1 when no item is selected, and indexing the Client table with it
            // would fail.
            if (cboClientID.SelectedIndex < 0) return;

            GetData();
        }

        private void GetData()
        {
            // The selected index is used as a row index into the Client table, which holds because
            // the items were added in table order.
            string sClientID = App.DSetTALRANIA.Client[cboClientID.SelectedIndex].ClientID;

            tbName.Text = App.DSetTALRANIA.Client[cboClientID.SelectedIndex].ClientName;
            tbCategory.Text = App.DSetTALRANIA.Client[cboClientID.SelectedIndex].ClientCategory;
            
            // The stored value is joined with "00%" as text, so "1" shows as "100%".
            tbCashMargin.Text = App.DSetTALRANIA.Client[cboClientID.SelectedIndex].CashMargin + "00%";
            // Fractions are scaled to whole percentages, so 0.5 shows as "50%".
            tbLoanRatio.Text = (App.doubletryparse(App.DSetTALRANIA.Client[cboClientID.SelectedIndex].MarginRatio) * 100).ToString("N0") + "%";
            tbForceSellRatio.Text = (App.doubletryparse(App.DSetTALRANIA.Client[cboClientID.SelectedIndex].ForceSellRatio) * 100).ToString("N0") + "%";
            tbMaxLimit.Text = App.DSetTALRANIA.Client[cboClientID.SelectedIndex].MaxCreditLimit;
            
            tbStockMargin.Text = App.DSetTALRANIA.Client[cboClientID.SelectedIndex].StockMargin + "00%";
            tbTopUpRatio.Text = (App.doubletryparse(App.DSetTALRANIA.Client[cboClientID.SelectedIndex].TopUpRatio) * 100).ToString("N0") + "%";
            tbMinLimit.Text = App.DSetTALRANIA.Client[cboClientID.SelectedIndex].MinCreditLimit;
            tbCreditLimit.Text = App.doubletryparse(App.DSetTALRANIA.Client[cboClientID.SelectedIndex].CreditLimit).ToString("N0");

            // Results are not returned here; each request is answered through one of the events
            // subscribed in Window_Loaded. The trade limit request uses a fixed stock code and
            // board.
            App.RequestClientPortfolioDetail(sClientID);
            App.RequestTradeLimit(sClientID,"AALI","RG");
            App.RequestClientCash(sClientID);
            App.RequestCurrentRatio(sClientID);
            App.RequestAllOrder();
        }

        private void DisplayClientStock()
        {
            // Single quotes in the ID are doubled so the DataTable filter expression stays valid.
            S21DSet.Client_StockRow[] csrows = (S21DSet.Client_StockRow[])App.DSetTALRANIA.Client_Stock.Select("ClientID ='" + cboClientID.Text.Replace("'", "''") + "'");

            // With no holdings the stock list empties and the stock totals show zero.
            this.ClientStock.SetData(cboClientID.Text);

            double dMarketValue = 0, dLQValue = 0, dStockValue = 0, dUnrealize = 0;
            double dUnrealizePercent;
            // Each holding adds to the totals and is subscribed by stock ID.
            foreach (S21DSet.Client_StockRow csrow in csrows)
            {
                dLQValue = dLQValue + csrow.LqValue;
                dStockValue = dStockValue + csrow.StockVal;
                dMarketValue = dMarketValue + csrow.MarketVal;
                // Unrealized gain for a holding is its market value minus its stock value.
                dUnrealize = dUnrealize + (csrow.MarketVal - csrow.StockVal);
                App.Subscribe(csrow.StockID);
            }

            tbMarketValue.Text = dMarketValue.ToString("N0");
            tbUnrealize.Text = dUnrealize.ToString("N0");
            tbLqValue.Text = dLQValue.ToString("N0");
            // Net cash is parsed back from the text that DisplayClientCash last wrote, so a call
            // from the detail event uses the last shown net cash.
            tbTotalAsset.Text = (dMarketValue + App.doubletryparse(tbNetCash.Text)).ToString("N0");
            tbTotalAssetCL.Text = (dMarketValue + App.doubletryparse(tbNetCash.Text)).ToString("N0");

            dUnrealizePercent = 0;
            // A zero stock value leaves the percentage at 0 instead of dividing by zero. Example:
            // market 110,000 against stock 100,000 shows "10.00 %".
            if (dStockValue > 0)
                dUnrealizePercent = (dMarketValue - dStockValue) / dStockValue * 100;

            tbUnrealizePercent.Text = dUnrealizePercent.ToString("N2") + " %";
        }

        private void DisplayClientCash()
        {
            // No cash row for the client means none of the cash fields, dates or grid rows change.
            S21DSet.Client_CashRow CashRow = App.DSetTALRANIA.Client_Cash.FindByClientID(cboClientID.Text);
            // Displaying the cash position
            if (CashRow != null)
            {
                tbCash.Text = CashRow.Deposit.ToString("N0");
                tbBuy.Text = CashRow.Buy.ToString("N0");
                tbBuyCL.Text = CashRow.Buy.ToString("N0");
                tbRtBuy.Text = CashRow.BuyRT.ToString("N0");
                tbRTBuyCL.Text = CashRow.BuyRT.ToString("N0");
                tbBid.Text = CashRow.Bid.ToString("N0");
                tbBidCL.Text = CashRow.Bid.ToString("N0");
                tbInterest.Text = CashRow.Interest.ToString("N0");
                tbAC.Text = CashRow.AC.ToString("N0");
                tbSell.Text = CashRow.Sell.ToString("N0");
                tbSellCL.Text = CashRow.Sell.ToString("N0");
                tbRTSell.Text = CashRow.SellRT.ToString("N0");
                tbRTSellCL.Text = CashRow.SellRT.ToString("N0");
                tbOffer.Text = CashRow.Offer.ToString("N0");
                tbOfferCL.Text = CashRow.Offer.ToString("N0");
                // Net cash is Deposit + AC - Buy + Sell; Deposit 500, AC 0, Buy 300 and Sell 100
                // give 300.
                tbNetCash.Text = (CashRow.Deposit + CashRow.AC - CashRow.Buy + CashRow.Sell).ToString("N0");

                // Called only after tbNetCash is set, so total asset uses the new net cash.
                DisplayClientStock();

                // T0 is the local current date; T1 and T2 come from the cash row as text.
                tbDateT0.Text = DateTime.Now.ToString("yyyy/MM/dd");
                tbDateT1.Text = CashRow.DueDate1;
                tbDateT2.Text = CashRow.DueDate2;

                // The four rows are rebuilt on each update: DUE is AR minus AP for each day, and
                // BALANCE is cumulative. Example: Deposit 100, AC 0, AR today 50 and AP today 30
                // give T0 balance 120; AR+1 0 and AP+1 40 then give T1 balance 80.
                ARAP.Clear();
                ArAPItems newItem;
                newItem = new ArAPItems();
                newItem.ArAP = "AP";
                newItem.T0 = CashRow.APtoday;
                newItem.T1 = CashRow.APplus1;
                newItem.T2 = CashRow.APplus2;
                ARAP.Add(newItem);
                newItem = new ArAPItems();
                newItem.ArAP = "AR";
                newItem.T0 = CashRow.ARtoday;
                newItem.T1 = CashRow.ARplus1;
                newItem.T2 = CashRow.ARplus2;
                ARAP.Add(newItem);
                newItem = new ArAPItems();
                newItem.ArAP = "DUE";
                newItem.T0 = CashRow.ARtoday - CashRow.APtoday;
                newItem.T1 = CashRow.ARplus1 - CashRow.APplus1;
                newItem.T2 = CashRow.ARplus2 - CashRow.APplus2;
                ARAP.Add(newItem);
                newItem = new ArAPItems();
                newItem.ArAP = "BALANCE";
                newItem.T0 = CashRow.Deposit + CashRow.AC + CashRow.ARtoday - CashRow.APtoday;
                newItem.T1 = CashRow.Deposit + CashRow.AC + CashRow.ARtoday - CashRow.APtoday + CashRow.ARplus1 - CashRow.APplus1;
                newItem.T2 = CashRow.Deposit + CashRow.AC + CashRow.ARtoday - CashRow.APtoday + CashRow.ARplus1 - CashRow.APplus1 + CashRow.ARplus2 - CashRow.APplus2;
                ARAP.Add(newItem);

                // The same collection is assigned on every update.
                theGrid.ItemsSource = ARAP;
            }
        }

        private void WebReport_Click(object sender, RoutedEventArgs e)
        {
            // The cast throws if the application's main window is not a MainWindow.
            MainWindow mx = (MainWindow)Application.Current.MainWindow;
            mx.WebReport_Click(sender, e);
        }
        private void GenerateReport_Click(object sender, RoutedEventArgs e)
        {
            // Prints the portfolio for the client ID currently in the combo box.
            Print p2Print = new Print();
            p2Print.printPortfolio(cboClientID.Text);
        }

        /// <summary>
        /// Each section has a down/right button pair with only one visible at a time. Down
        /// collapses the section's grid so its space is freed; right shows it again. The buttons
        /// are Hidden, not Collapsed, so they keep their layout space.
        /// </summary>
        private void btnCLDown_Click(object sender, RoutedEventArgs e)
        {
            btnCLDown.Visibility = System.Windows.Visibility.Hidden;
            btnCLRight.Visibility = System.Windows.Visibility.Visible;

            GridClientLimit.Visibility = System.Windows.Visibility.Collapsed;
        }

        private void btnCLRight_Click(object sender, RoutedEventArgs e)
        {
            btnCLRight.Visibility = System.Windows.Visibility.Hidden;
            btnCLDown.Visibility = System.Windows.Visibility.Visible;

            GridClientLimit.Visibility = System.Windows.Visibility.Visible;
        }

        private void btnCCRight_Click(object sender, RoutedEventArgs e)
        {
            btnCCRight.Visibility = System.Windows.Visibility.Hidden;
            btnCCDown.Visibility = System.Windows.Visibility.Visible;

            GridClientCash.Visibility = System.Windows.Visibility.Visible;
        }

        private void btnCCDown_Click(object sender, RoutedEventArgs e)
        {
            btnCCRight.Visibility = System.Windows.Visibility.Visible;
            btnCCDown.Visibility = System.Windows.Visibility.Hidden;

            GridClientCash.Visibility = System.Windows.Visibility.Collapsed;
        }

        private void btnCIRight_Click(object sender, RoutedEventArgs e)
        {
            btnCIRight.Visibility = System.Windows.Visibility.Hidden;
            btnCIDown.Visibility = System.Windows.Visibility.Visible;

            GridClientInfo.Visibility = System.Windows.Visibility.Visible;
        }

        private void btnCIDown_Click(object sender, RoutedEventArgs e)
        {
            btnCIRight.Visibility = System.Windows.Visibility.Visible;
            btnCIDown.Visibility = System.Windows.Visibility.Hidden;

            GridClientInfo.Visibility = System.Windows.Visibility.Collapsed;
        }

        /// <summary>
        /// One row of theGrid: a label and amounts for today (T0) and the next two days (T1, T2).
        /// </summary>
        private class ArAPItems
        {
            public string ArAP { get; set; }
            public double T0 { get; set; }
            public double T1 { get; set; }
            public double T2 { get; set; }
        }
    }
}
