/*
 * A WPF user control that lists the shared order table in a grid, hiding rows whose BuySell is
 * "8", and shows count, open, matched and total lot and value figures. On load it binds the grid,
 * requests all orders if the table is empty, subscribes to the dataset's order events and
 * recomputes the figures, and each event recomputes them again. On unload it commits row changes
 * and unsubscribes. SetDataSource can show a filtered list, but the figures always come from the
 * full table.
 */
using TALRANIA.Net.Data;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace TALRANIA.Net.Wpf
{
    public partial class OrderListLayaout : UserControl
    {
        public OrderListLayaout()
        {
            InitializeComponent();
        }
        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            App.DSetTALRANIA.Order.AcceptChanges();
            // Unsubscribing stops the dataset from keeping a reference to this control and
            // updating it after it is unloaded.
            App.DSetTALRANIA.OnAllOrderLastData -= DSetTALRANIA_OnAllOrderLastData;
            App.DSetTALRANIA.OnRTOrderChangedData -= DSetTALRANIA_OnRTOrderChangedData;
        }
        private void SetDataSourceDefault()
        {
            // The grid binds to the live table, and the filter on its DefaultView hides the "8"
            // rows that CalculateTotal and SetDataSource also skip; DefaultView is one view per
            // table, so anything else bound through it sees the same filter.
            theGrid.ItemsSource = App.DSetTALRANIA.Order;

            (theGrid.ItemsSource as System.Data.DataTable).DefaultView.RowFilter = "BuySell <> '8'";
        }

        public void HideCol()
        {
            IDXID.Visibility = Visibility.Hidden;
            OrderExpire.Visibility = Visibility.Hidden;
            GrdHeader.Visibility = Visibility.Collapsed;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            SetDataSourceDefault();

            // A full request is made only when nothing is loaded yet; btnRefresh forces one at any
            // time.
            if (App.DSetTALRANIA.Order.Count <= 0)
                App.RequestAllOrder();

            App.DSetTALRANIA.OnAllOrderLastData += DSetTALRANIA_OnAllOrderLastData;
            App.DSetTALRANIA.OnRTOrderChangedData += DSetTALRANIA_OnRTOrderChangedData;

            CalculateTotal();

        }

        private void DSetTALRANIA_OnRTOrderChangedData(object sender, S21DSet.RTOrderChangedEventArgs e)
        {
            CalculateTotal();
        }

        private void DSetTALRANIA_OnAllOrderLastData(object sender, EventArgs e)
        {
            CalculateTotal();
        }

        /// <summary>
        /// Status O or E counts the whole order as open, P splits it into an outstanding open part
        /// and a done matched part, M counts it as matched, and every other status only adds to the
        /// totals. A P order with DoneVolume 400 at OrderPrice 100 adds 40,000 to the matched
        /// value.
        /// </summary>
        private void CalculateTotal()
        {
            double os_lot = 0, os_val = 0;
            double mt_lot = 0, mt_val = 0;
            double totalOrderLot = 0, totalOrderVal = 0;
            int count = 0;

            foreach (var order in App.DSetTALRANIA.Order)
            {
                if (order.BuySell == "8")
                    continue;
                count++;

                if (order.OrderStatus == "O" || order.OrderStatus == "E")
                {
                    os_lot += order.OrderLot;
                    os_val += order.Amount;
                }
                else if (order.OrderStatus == "P")
                {
                    os_lot += order.OutstandingLot;
                    os_val += order.OutstandingVolume * order.OrderPrice;

                    mt_lot += order.DoneLot;
                    mt_val += order.DoneVolume * order.OrderPrice;
                }
                else if (order.OrderStatus == "M")
                {
                    mt_lot += order.OrderLot;
                    mt_val += order.Amount;
                }
                totalOrderLot += order.OrderLot;
                totalOrderVal += order.Amount;

            }

            // "N0" uses group separators and rounds away decimals.
            tbCount.Text = count.ToString("N0");
            tbOpenLot.Text = os_lot.ToString("N0");
            tbOpenVal.Text = os_val.ToString("N0");

            tbDoneLot.Text = mt_lot.ToString("N0");
            tbDoneVal.Text = mt_val.ToString("N0");

            tbTotalLot.Text = totalOrderLot.ToString("N0");
            tbTotalVal.Text = totalOrderVal.ToString("N0");
        }

        /// <summary>
        /// A null list rebinds to the live table; otherwise the kept rows go into an array, a
        /// snapshot that does not pick up later additions or removals.
        /// </summary>
        public void SetDataSource(List<S21DSet.OrderRow> data = null)
        {
            if (data == null)
            {
                SetDataSourceDefault();
                return;
            }
            List<S21DSet.OrderRow> dtTemp = new List<S21DSet.OrderRow>();
            foreach (var d in data)
            {
                if (d.BuySell == "8")
                    continue;

                dtTemp.Add(d);
            }

            theGrid.ItemsSource = dtTemp.ToArray();
        }
        private void Amend_Click(object sender, RoutedEventArgs e)
        {
            ((MainWindow)Application.Current.MainWindow).OrderAmend_Click(sender, e);
        }

        private void Withdraw_Click(object sender, RoutedEventArgs e)
        {
            ((MainWindow)Application.Current.MainWindow).OrderWithdraw_Click(sender, e);
        }

        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            // Every row is marked, including the hidden "8" rows, and AcceptChanges commits the
            // change so the rows are not left as modified.
            foreach (var order in App.DSetTALRANIA.Order)
                order.Selected = true;
            App.DSetTALRANIA.Order.AcceptChanges();
        }
        private void CheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            foreach (var order in App.DSetTALRANIA.Order)
                order.Selected = false;
            App.DSetTALRANIA.Order.AcceptChanges();
        }

        private void btnRefresh_Click(object sender, RoutedEventArgs e)
        {
            App.RequestAllOrder();
        }
    }
}
