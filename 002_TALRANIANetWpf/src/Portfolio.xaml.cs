/*
 * Shows one client's cash position, margin ratios and stock holdings in a draggable window,
 * drawing every figure from the shared App.DSetTALRANIA dataset. On load it fills the client combo
 * from the Client table, subscribes three dataset events and draws the cash and stock panels once.
 * Picking a client or pressing refresh sends portfolio-detail, trade-limit and cash requests
 * through App, and the dataset events that follow redraw the panels. Unloading removes the same
 * three handlers, because the dataset is shared through App and would otherwise keep calling into
 * a closed window.
 */
using Newtonsoft.Json.Linq;
using TALRANIA.Net.Data;
using System;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace TALRANIA.Net.Wpf
{
    /// <summary>
    /// Interaction logic for Portfolio.xaml
    /// </summary>
    public partial class Portfolio : Window
    {
        public Portfolio()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Must detach exactly the handlers attached in Window_Loaded; it is called from
        /// Window_Unloaded.
        /// </summary>
        private void Unload()
        {
            App.DSetTALRANIA.OnTradeLimitLastData -= DSetTALRANIA_OnTradeLimitLastData;
            App.DSetTALRANIA.OnClientPositionPortfolioData -= DSetTALRANIA_OnClientPositionPortfolioData;
            App.DSetTALRANIA.OnClientPortfolioDetailData -= DSetTALRANIA_OnClientPortfolioDetailData;
        }
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Combo items are added in Client table order, so a combo index also indexes the
            // table, which GetData and the selection handler rely on.
            if (App.DSetTALRANIA.Client.Count > 0)
            {
                foreach (S21DSet.ClientRow c in App.DSetTALRANIA.Client)
                    cboClientID.Items.Add(c.ClientID);

                cboClientID.Text = App.DSetTALRANIA.Client[0].ClientID;
                tbClientName.Text = App.DSetTALRANIA.Client[0].ClientName;
            }

            // Handlers are attached only after the combo is filled, so every handler can read the
            // current client from cboClientID.Text.
            App.DSetTALRANIA.OnTradeLimitLastData += DSetTALRANIA_OnTradeLimitLastData;
            App.DSetTALRANIA.OnClientPositionPortfolioData += DSetTALRANIA_OnClientPositionPortfolioData;
            App.DSetTALRANIA.OnClientPortfolioDetailData += DSetTALRANIA_OnClientPortfolioDetailData;

            DisplayClientCash();
            DisplayClientStock();
        }

        private void DisplayClientStock()
        {
            // Single quotes are doubled for the DataTable filter syntax, so a client ID A'B
            // becomes the literal 'A''B'.
            S21DSet.Client_StockRow[] S21DSetClient_Stock =
                (S21DSet.Client_StockRow[])App.DSetTALRANIA.Client_Stock.Select(
                    "ClientID ='" + cboClientID.Text.Replace("'", "''") + "'");

            // With no holdings the grid empties and the totals show zero.
            theGrid.ItemsSource = S21DSetClient_Stock;

            double mValue = 0;
            double LQ = 0;
            double stockVal = 0;
            double gainLoss = 0;
            // Each holding adds to the totals and is passed to App.Subscribe by its StockID.
            foreach (S21DSet.Client_StockRow stock in S21DSetClient_Stock)
            {
                LQ += stock.LqValue;
                stockVal += stock.StockVal;
                mValue += stock.MarketVal;
                gainLoss += stock.MarketVal - stock.StockVal;

                App.Subscribe(stock.StockID);
            }

            tbLQvalue.Text = "IDR " + LQ.ToString("N0");
            tbStovkVal.Text = "IDR " + stockVal.ToString("N0");
            tbTotalAvg.Text = stockVal.ToString("N0");
            tbMarketVal.Text = "IDR " + mValue.ToString("N0");
            tbTotalMarket.Text = mValue.ToString("N0");
            tbUnrealizedUpper.Text = "IDR " + gainLoss.ToString("N0");
            tbUnrealizedBelow.Text = gainLoss.ToString("N0");
            // Percentage gain over cost, guarded against a zero cost: cost 1,000,000 and market
            // value 1,100,000 give 10.00 %.
            double perc = 0;
            if (stockVal > 0)
                perc = (mValue - stockVal) / stockVal * 100;
            tbUnrealizePercent.Text = perc.ToString("N2") + " %";
        }
        /// <summary>
        /// Redraws for any client, unlike the cash and trade-limit handlers, because the filter
        /// already narrows rows to the shown client.
        /// </summary>
        private void DSetTALRANIA_OnClientPortfolioDetailData(object sender, ClientPorfolioDetailDataEventArgs e)
        {
            DisplayClientStock();
        }
        private void DisplayClientCash()
        {
            // Without a cash row for the client, every cash label keeps its previous text.
            S21DSet.Client_CashRow S21CashRow = App.DSetTALRANIA.Client_Cash.FindByClientID(cboClientID.Text);
            if (S21CashRow != null)
            {
                double ratio = App.GetCurrentRatio(cboClientID.Text, 1, 0d);
                tbSavingAcc.Text = "IDR " + (S21CashRow.Deposit + S21CashRow.AC).ToString("N0");
                tbNetAC.Text = "IDR " + (S21CashRow.Deposit + S21CashRow.AC + S21CashRow.Sell - S21CashRow.Buy).ToString("N0");

                tbTopUpRatio.Text = (App.doubletryparse(S21CashRow.TopUpRatio) * 100).ToString("N2") + " %";
                tbTradingRatio.Text = (App.doubletryparse(S21CashRow.MarginRatio) * 100).ToString("N2") + " %";
                tbForceSellRatio.Text = (App.doubletryparse(S21CashRow.ForceSellRatio) * 100).ToString("N2") + " %";
                tbCurrentRatio1.Text = ratio.ToString("N2") + " %";
                tbCurrentRatio2.Text = ratio.ToString("N2") + " %";
                tbCurrentRatio3.Text = ratio.ToString("N2") + " %";

                // Worked example: Buy 500, Bid 100, Sell 50, Deposit 200, AC 50 give a portValue
                // of 300; a CreditLimit of 200 then gives an OverLimit of 100.
                double portValue = S21CashRow.Buy + S21CashRow.Bid - S21CashRow.Sell - S21CashRow.Deposit - S21CashRow.AC;
                double OverLimit = portValue - App.doubletryparse(S21CashRow.CreditLimit);
                // Only a positive excess is written. Otherwise the label is emptied, as are the
                // top-up and force-sell labels when their ratio is not passed.
                if (OverLimit > 0)
                    tbOverLimit.Text = OverLimit.ToString("N0");
                else
                    tbOverLimit.Text = "";

                double marginRatio = App.doubletryparse(S21CashRow.MarginRatio);
                // The current ratio is already a percentage, so the stored fraction is scaled by
                // 100 before the comparison.
                if (ratio > App.doubletryparse(S21CashRow.TopUpRatio) * 100)
                {
                    // With LQValue 400 and marginRatio 50, tempVal is 300 - 200 = 100; the larger
                    // of tempVal and OverLimit is shown.
                    var tempVal = portValue - S21CashRow.LQValue * marginRatio / 100;
                    if (tempVal < OverLimit)
                        tbTopUp.Text = (OverLimit).ToString("N0");
                    else
                        tbTopUp.Text = tempVal.ToString("N0");
                }
                else
                    tbTopUp.Text = "";

                if (ratio > App.doubletryparse(S21CashRow.ForceSellRatio) * 100)
                {
                    // Same shortfall as for top-up, divided by 1 - marginRatio/100: 100 / 0.5 =
                    // 200 with the numbers above.
                    var tempVal = (portValue - S21CashRow.LQValue * marginRatio / 100) / (1 - marginRatio / 100);
                    if (tempVal < OverLimit)
                        tbForceSell.Text = (OverLimit).ToString("N0");
                    else
                        tbForceSell.Text = tempVal.ToString("N0");
                }
                else
                    tbForceSell.Text = "";
            }

        }
        
        private void DSetTALRANIA_OnClientPositionPortfolioData(object sender, ClientPositionPorfolioDataEventArgs e)
        {
            // Events for other clients are ignored.
            if (cboClientID.Text == e.ClientID)
            {
                DisplayClientCash();
            }
        }

        private void DSetTALRANIA_OnTradeLimitLastData(object sender, TradeLimitDataEventArgs e)
        {
            if (cboClientID.Text == e.ClientID)
            {
                tbTradeLimit.Text = "IDR " + App.doubletryparse(e.TradeLimit).ToString("N0");
            }
        }
        
        private void GetData()
        {
            // SelectedIndex is -1 when nothing is selected, so no requests go out.
            if (cboClientID.SelectedIndex < 0)
                return;

            string clientID = App.DSetTALRANIA.Client[cboClientID.SelectedIndex].ClientID;

            App.RequestClientPortfolioDetail(clientID);
            // The stock and board codes are fixed; only the client varies between calls.
            App.RequestTradeLimit(clientID, "AALI", "RG");
            App.RequestClientCash(clientID);
        }
        private void BtnRefresh_Click(object sender, RoutedEventArgs e)
        {
            GetData();
        }
        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void CboClientID_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Uses the same index-to-row match as GetData to show the client name before
            // requesting fresh data.
            tbClientName.Text = App.DSetTALRANIA.Client[cboClientID.SelectedIndex].ClientName;
            GetData();
        }

        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
                this.DragMove();
        }

        private void Window_Unloaded(object sender, RoutedEventArgs e)
        {
            this.Unload();
        }
    }
}
