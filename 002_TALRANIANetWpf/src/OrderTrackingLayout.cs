/*
 * Shows the queue of orders at one stock, side and price, fetched with
 * Intraday.WebConsole_GetOrderTrack. The query comes either from an open order picked in cboOrder
 * or from a chosen stock, side and price. Every path ends in GetData, which refills the grid's
 * collection and keeps running totals of queued volume and value. The public Request fills the
 * inputs from outside and then fetches. Changing stock or side, or pressing Return in the price
 * box, fetches again from the current inputs.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using System.Data;
using System.Collections.ObjectModel;

namespace TALRANIA.Net.Wpf
{
    /// <summary>
    /// Interaction logic for OrderTrackingLayout.xaml
    /// </summary>
    public partial class OrderTrackingLayout : UserControl
    {
        public OrderTrackingLayout()
        {
            InitializeComponent();
        }

        /// <summary>
        /// One grid row. queue is the 1-based position, done is volume minus outstanding, and
        /// queueVolume and queueValue are running totals.
        /// </summary>
        public class ListOrder
        {
            public int queue { get; set; }
            public string orderID { get; set; }
            public double volume { get; set; }
            public double done { get; set; }
            public double outstanding { get; set; }
            public double queueVolume { get; set; }
            public double queueValue { get; set; }
            public string orderTime { get; set; }
            public string investorType { get; set; }
        }
        private ObservableCollection<ListOrder> dt = new ObservableCollection<ListOrder>();

        /// <summary>
        /// "B" selects the first side entry and "S" the second; any other value leaves the
        /// selection alone. Changing cboSide may itself raise SelectionChanged and fetch from the
        /// inputs as they stand before the fetch below.
        /// </summary>
        public void Request(string MarketOrderID,string Stock, string Side, string Price)
        {
            if (Side == "B")
                cboSide.SelectedIndex = 0;
            else if (Side == "S")
                cboSide.SelectedIndex = 1;

            cboStock.Text = Stock;
            txtPrice.Text = Price;

            GetData(MarketOrderID, Stock, Side, Price);
        }

        /// <summary>
        /// A non-empty MarketOrderID is looked up on its own; otherwise the lookup uses stock, side
        /// and price. Any exception is ignored, and the grid keeps whatever it holds at that point.
        /// </summary>
        private void GetData(string MarketOrderID,string Stock, string Side, string Price)
        {
            Intraday.OrderTrack d = new Intraday.OrderTrack();
            try
            {
                if (string.IsNullOrEmpty(MarketOrderID))
                    d = Intraday.WebConsole_GetOrderTrack("", Stock, Side, Price);
                else
                    d = Intraday.WebConsole_GetOrderTrack(MarketOrderID, "", "", "");

                dt.Clear();
                if (d != null)
                {
                    if (d.data.Count > 0)
                    {
                        int q = 1;
                        double v = 0;
                        double n = 0;

                        foreach (Intraday.ListOrder data in d.data)
                        {
                            ListOrder o = new ListOrder();
                            o.queue = q;
                            o.orderID = data.orderID;
                            o.volume = data.volume;
                            o.done = data.volume - data.outstanding;
                            o.outstanding = data.outstanding;
                            // The totals start at the second order. With outstanding 10, 20 and 30
                            // at a price of 100, queueVolume runs 0, 20, 50 and queueValue runs 0,
                            // 2,000, 5,000.
                            if (q > 1)
                            {
                                v += o.outstanding;
                                n += o.outstanding * d.price;
                            }
                            o.queueVolume = v;
                            o.queueValue = n;
                            o.orderTime = data.orderTime;
                            o.investorType = data.investorType;
                            q++;

                            dt.Add(o);
                        }
                    }
                }
                // The same collection instance is assigned on every call.
                theGrid.ItemsSource = dt;
            }
            catch
            {

            }
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // Decrements the shared App.OrderTrack count when the control leaves the tree.
            App.OrderTrack--;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // AALI becomes the default text whenever the stock list has any entries.
            cboStock.ItemsSource = App.DSetTALRANIA.Stock;
            cboStock.DisplayMemberPath = "StockID";

            if (cboStock.Items.Count > 0)
                cboStock.Text = "AALI";

            cboSide.Items.Add("Buy (Bid)");
            cboSide.Items.Add("Sell (Offer)");
            cboSide.SelectedIndex = 0;

            // DataTable.Select returns an array of rows with OrderStatus 'O' as of load time.
            // Orders that change status later are not reflected in the list.
            cboOrder.ItemsSource = App.DSetTALRANIA.Order.Select("OrderStatus = 'O'");
            cboOrder.DisplayMemberPath = "MarketOrderID";
        }

        private void cboOrder_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (cboOrder.SelectedIndex < 0)
                return;

            // Text still holds the previous pick while the selection changes.
            string marketOrderID = ((DataRow)cboOrder.SelectedItem)["MarketOrderID"].ToString();
            if (string.IsNullOrEmpty(marketOrderID))
                return;

            GetData(marketOrderID,"", "", "");
        }

        /// <summary>
        /// Fetches only when a listed stock is selected, the price is non-empty and a side is
        /// chosen. Side index 1 maps to "S" and anything else to "B", and the price is passed
        /// exactly as typed.
        /// </summary>
        private void Request()
        {
            if (cboStock.SelectedIndex < 0)
                return;

            if (string.IsNullOrEmpty(txtPrice.Text))
                return;

            if (cboSide.SelectedIndex < 0)
                return;

            string side = "B";
            if (cboSide.SelectedIndex == 1)
                side = "S";

            GetData("", App.DSetTALRANIA.Stock[cboStock.SelectedIndex].StockID, side, txtPrice.Text);
        }

        private void cboStock_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            Request();
        }

        private void cboSide_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            Request();
        }

        private void txtPrice_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
                Request();
        }

        /// <summary>
        /// Runs on every key, using the combo text as it stands when the key goes down. Empty text
        /// falls through to the stock, side and price lookup with all values empty.
        /// </summary>
        private void cboOrder_KeyDown(object sender, KeyEventArgs e)
        {
            GetData(cboOrder.Text, "", "", "");
        }
    }
}
