/*
 * Lists one broker's per-stock trade summary for today in a draggable window, sending type "D". On
 * load the broker combo is filled from the Broker table, and each selection posts a JSON request
 * to TradeSummaryByStock. Result puts the returned array into the grid. Header clicks sort the
 * matching column through App.SortDataGrid, flipping direction on every click.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace TALRANIA.Net.Wpf
{
    public partial class MI_NetBuySellBrokerDomestic : Window
    {
        
		#region Initialization
        /// <summary>
        /// This single flag is toggled by every header, so direction alternates across clicks
        /// whatever column is clicked; the first click gives ascending.
        /// </summary>
        bool Sort=false;
		public MI_NetBuySellBrokerDomestic()
		{
			InitializeComponent();
		}
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Adding items in Broker table order keeps combo index N equal to Broker row N, which
            // the selection handler relies on.
            for (int i = App.DSetTALRANIA.Broker.Count, N = 0; N < i; N++)
                cboBrokerID.Items.Add(App.DSetTALRANIA.Broker[N].BrokerID);

            if (cboBrokerID.Items.Count > 0)
                cboBrokerID.Text = "AO";
        }


        private void Window_Unloaded(object sender, RoutedEventArgs e)
        {
        }
        private void Window_Deactivated(object sender, System.EventArgs e)
        {

        }
		private void Window_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Dragging starts only while the left button is down.
            if (e.LeftButton == System.Windows.Input.MouseButtonState.Pressed)
                DragMove();
        }
        #endregion

         private void CboBrokerID_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // With no broker text there is nothing to query, so no request is made.
            if (string.IsNullOrEmpty(cboBrokerID.Text))
                return;
            
            // The Broker row at the combo's index supplies the ID rather than the combo text
            // itself.
            string BrokerID = App.DSetTALRANIA.Broker[cboBrokerID.SelectedIndex].BrokerID;
            try
            {
                // dateFrom and dateTo are both today's local date as yyyy-MM-dd, giving a one-day
                // range.
                string data = "{\"brokerId\": \"" + BrokerID + "\"," +
                                "\"type\": \"D\"," +
                                "\"dateFrom\": \"" + System.DateTime.Now.ToString("yyyy-MM-dd") + "\"," +
                                "\"dateTo\": \"" + System.DateTime.Now.ToString("yyyy-MM-dd") + "\"," +
                                "\"version\": \"1\"}";

                var state = new Intraday.HttpWebRequestState<Intraday.TradeSummary[]>();
                // The asynchronous request delivers its TradeSummary array to Result after this
                // handler has already returned.
                state.StartRequestJson(Intraday.Server + "TradeSummaryByStock", Result, "POST", data, "application/json");
            }
            catch
            { }
        }
        private void Result(Intraday.TradeSummary[] data)
        {
            // On a null reply the grid keeps whatever rows it had.
            if (data != null)
                theGrid.ItemsSource = data;
        }

        private void Stock_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
           TextBlock header = (TextBlock)sender;

            // Each caption selects a column index from 0 to 11; for example "S.Vol" sorts column
            // 6, and unknown captions are ignored.
            switch (header.Text)
            {
                case "Stock":
                    Sorting(0);
                    break;
                case "B.Freq":
                    Sorting(1);
                    break;
                case "B.Vol":
                    Sorting(2);
                    break;
                case "B.Val":
                    Sorting(3);
                    break;
                case "B.Avg":
                    Sorting(4);
                    break;
                case "S.Freq":
                    Sorting(5);
                    break;
                case "S.Vol":
                    Sorting(6);
                    break;
                case "S.Val":
                    Sorting(7);
                    break;
                case "S.Avg":
                    Sorting(8);
                    break;
                case "Net Vol":
                    Sorting(9);
                    break;
                case "Net Val":
                    Sorting(10);
                    break;
                case "Net Avg":
                    Sorting(11);
                    break;
                default:
                    break;
            }
        }
        void Sorting(int Col)
        {
            Sort =! Sort;
            if (Sort)
                App.SortDataGrid(theGrid, Col, ListSortDirection.Ascending);
            else
                App.SortDataGrid(theGrid, Col, ListSortDirection.Descending);
        }
       
    }
}
