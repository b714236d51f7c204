/*
 * Shows one client's stock holdings in a grid with running totals, fed from the shared
 * App.DSetTALRANIA dataset. SetDataSource picks the client, keeps its ID in LastID and fills the
 * grid. The dataset's portfolio-detail event reruns that query for the same ID, while its
 * stock-update event only recomputes the totals. Handlers are attached on Loaded and detached on
 * Unloaded, so an unloaded control gets no events. A cell click copies a stock code into
 * App.StockID.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using TALRANIA.Net.Data;

namespace TALRANIA.Net.Wpf
{
    /// <summary>
    /// Interaction logic for ClientStockLayout.xaml
    /// </summary>
    public partial class ClientStockLayout : UserControl
    {
        /// <summary>
        /// Client ID last passed to SetDataSource; CalculateTotal and the portfolio-detail handler
        /// both filter by it.
        /// </summary>
        private string LastID = "";

        public ClientStockLayout()
        {
            InitializeComponent();
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            if (App.DSetTALRANIA != null)
            {
                // Detaching here keeps the shared dataset from calling into a control that is no
                // longer shown.
                App.DSetTALRANIA.OnClientPortfolioDetailData -= DSetTALRANIA_OnClientPortfolioDetailData;
                App.DSetTALRANIA.OnUpdateClientStock -= DSetTALRANIA_OnUpdateClientStock;
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (App.DSetTALRANIA != null)
            {
                App.DSetTALRANIA.OnClientPortfolioDetailData += DSetTALRANIA_OnClientPortfolioDetailData;
                App.DSetTALRANIA.OnUpdateClientStock += DSetTALRANIA_OnUpdateClientStock;
            }
        }

        public void SetDataSource(string ID)
        {
            LastID = ID;
            // Doubling single quotes stops an ID such as O'Neil (sent as O''Neil) from ending the
            // filter's string literal, and a null ID is turned into an empty string before the
            // query.
            S21DSet.Client_StockRow[] rowsArray = (S21DSet.Client_StockRow[])App.DSetTALRANIA.Client_Stock.Select("ClientID='" + (ID ?? "").Replace("'", "''") + "' AND NetBalance>0");
            theGrid.ItemsSource = rowsArray;
            CalculateTotal();
        }

        private void DSetTALRANIA_OnUpdateClientStock(object sender, EventArgs e)
        {
            // The grid's row objects stay as they are here; only the totals are summed again from
            // the table.
            CalculateTotal();
        }

        private void DSetTALRANIA_OnClientPortfolioDetailData(object sender, ClientPorfolioDetailDataEventArgs e)
        {
            // Rebuilds the grid for the remembered client, so new portfolio detail shows without
            // the caller passing the ID again.
            SetDataSource(LastID);
        }

        private void CalculateTotal()
        {
            double TotalMarketVal = 0;
            double TotalStockVal = 0;
            double TotalGainLoss = 0;
            double TotalCollateralVal = 0;
            foreach (S21DSet.Client_StockRow row in App.DSetTALRANIA.Client_Stock)
            {
                // Totals take the rows the grid shows: this client's, with a NetBalance above 0.
                if (row.ClientID != LastID || row.NetBalance <= 0)
                    continue;
                TotalMarketVal += row.MarketVal;
                TotalStockVal += row.StockVal;
                TotalGainLoss += row.Unrealized;
                TotalCollateralVal += row.LqValue;
            }
            // N0 rounds to whole numbers with group separators, e.g. 1234567.6 shows as 1,234,568
            // in an en-US culture.
            tbTotalMarketVal.Text = TotalMarketVal.ToString("N0");
            tbTotalStockVal.Text = TotalStockVal.ToString("N0");
            tbTotalGainLoss.Text = TotalGainLoss.ToString("N0");
            tbTotalCollateralVal.Text = TotalCollateralVal.ToString("N0");
            // At a total of exactly zero the text takes back its own colour.
            if (TotalGainLoss > 0)
                tbTotalGainLoss.Foreground = (System.Windows.Media.SolidColorBrush)new System.Windows.Media.BrushConverter().ConvertFrom("Green");
            else if (TotalGainLoss < 0)
                tbTotalGainLoss.Foreground = (System.Windows.Media.SolidColorBrush)new System.Windows.Media.BrushConverter().ConvertFrom("Red");
            else
                tbTotalGainLoss.ClearValue(System.Windows.Controls.TextBlock.ForegroundProperty);

        }
        private void CellClick(object sender, MouseButtonEventArgs e)
        {
            DataGridCell dgc = sender as DataGridCell;
            if (dgc == null)
                return;            
            // A DataGridCell's ToString gives its type name, a colon and its content. The trimmed
            // text between the first and second colon is taken as the stock code, and a cell with
            // no colon leaves App.StockID unchanged.
            string ss = dgc.ToString();
            string[] sp = ss.Split(':');
            if (sp.Length > 1)
                App.StockID = sp[1].Trim();
        }
    }



}
