using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using TALRANIA.Net.Data;

namespace TALRANIA.Net.Wpf
{
    /// <summary>
    /// User Control to display Stock Client Portfolio
    /// </summary>
    public partial class PortfolioStock
    {
        // List of stocks to be bound to datagrid
        private ObservableCollection<Data> ListStock = new ObservableCollection<Data>();

        // Client ID of the last query
        private String LastClientID = "";

        public PortfolioStock()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Pairs with Loaded so the handler is not attached twice when the control is loaded again.
        /// </summary>
        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            App.DSetTALRANIA.OnClientPortfolioDetailData -= DSetTALRANIA_OnClientPortfolioDetailData;
            
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            App.DSetTALRANIA.OnClientPortfolioDetailData += DSetTALRANIA_OnClientPortfolioDetailData;

            DisplayData();
        }

        private void DSetTALRANIA_OnClientPortfolioDetailData(object sender, ClientPorfolioDetailDataEventArgs e)
        {
            DisplayData();
        }

        public void SetData(String ClientID)
        {   
            LastClientID = ClientID;
            DisplayData();
        }

        /// <summary>
        /// Doubling single quotes keeps an ID containing an apostrophe literal inside the DataTable
        /// filter expression, and null is treated as empty. When the client has no rows, the method
        /// returns before clearing, so the previous client's holdings stay shown.
        /// </summary>
        private void DisplayData()
        {
            // Get data bal
            S21DSet.Client_StockRow[] data = (S21DSet.Client_StockRow[])App.DSetTALRANIA.Client_Stock.Select("ClientID ='" + (LastClientID ?? "").Replace("'", "''") + "'");

            // No data
            if (data.Length == 0) return;

            // Clear list
            ListStock.Clear();

            // Access items
            foreach (S21DSet.Client_StockRow row in data)
            {
                // Skip zero balance
                if (row.NetBalance <= 0) continue;

                // Create model
                Data m = new Data();

                // Set value
                m.StockID = row.StockID;
                // Rows with a net balance of zero or less are skipped before this point, so a
                // client holding only such rows gets an empty grid.
                m.Balance = row.Balance.ToString("N0");
                m.BalanceNet = row.NetBalance.ToString("N0");
                m.Avg = row.AvgPrice.ToString("N0");
                m.MarketPrice = row.MarketPrice.ToString("N0");
                m.ClosePrice = row.ClosePrice.ToString("N0");
                m.StockValue = row.StockVal.ToString("N0");
                m.MarketValue = row.MarketVal.ToString("N0");
                // Market value minus stock value, e.g. 1,200,000 - 1,000,000 = 200,000.
                m.Potential = (row.MarketVal - row.StockVal).ToString("N0");
                // Measured against the close price, not the average price, e.g. a market price of
                // 1,050 over a close of 1,000 gives "5.00"; no close price gives "0.00".
                m.PotentialPercent = (row.ClosePrice != 0 ? ((row.MarketPrice - row.ClosePrice) / row.ClosePrice)*100 : 0).ToString("N2");
                // Haircut and Liquidity are shown as stored, without formatting.
                m.Haircut = row.HairCut;
                m.Liquidity = row.Liquidity;

                // Add to list
                ListStock.Add(m);
            }

            // Bind data
            theGrid.ItemsSource = ListStock;
            
        }

        /// <summary>
        /// Model for displaying stock
        /// </summary>
        public class Data
        {
            public String StockID { get; set; }
            public String Balance { get; set; }
            public String BalanceNet { get; set; }
            public String Avg { get; set; }
            public String MarketPrice { get; set; }
            public String ClosePrice { get; set; }
            public String StockValue { get; set; }
            public String MarketValue { get; set; }
            public String Potential { get; set; }
            public String PotentialPercent { get; set; }
            public String Haircut { get; set; }
            public String Liquidity { get; set; }
        }
    }
}
