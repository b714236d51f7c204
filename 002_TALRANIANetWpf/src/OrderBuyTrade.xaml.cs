/*
 * Fetches trades for a stock code by posting JSON to the intraday server's TradeList endpoint,
 * then fills the grid with the returned array when the callback runs.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace TALRANIA.Net.Wpf
{
    /// <summary>
    /// Interaction logic for OrderBuyTrade.xaml
    /// </summary>
    public partial class OrderBuyTrade : UserControl
    {
        public OrderBuyTrade()
        {
            InitializeComponent();
        }

        public void GetData(string Code)
        {
            // Any exception here, including one from a null Code, is swallowed and the grid is
            // left as it was.
            try
            {
                // The code is trimmed and upper-cased, so " abc " is sent as "ABC".
                var json = "{\"stock\":\"" + Code.Trim().ToUpper() + "\",\"seq\":\"0\",\"count\":\"10\",\"version\":\"0\"}";
                Intraday.HttpWebRequestState<Intraday.MarketTrade[]> state = new Intraday.HttpWebRequestState<Intraday.MarketTrade[]>();
                state.StartRequestJson(Intraday.Server + "TradeList", new Intraday.HttpWebRequestState<Intraday.MarketTrade[]>.CallbackResult(Result), "POST", json, "application/json");
            }
            catch {}
        }

        void Result(Intraday.MarketTrade[] data)
        {
            // A null result keeps the rows already shown.
            if(data != null)
                theGrid.ItemsSource = data;
        }
    }
}
