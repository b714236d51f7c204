/*
 * Shows the shared trade table `App.DSetTALRANIA.RT_Trade` in a grid, with optional stock ID,
 * price, client and buy/sell filters plus totals of lot and amount. `Loaded` binds the table,
 * fills the buy/sell combo box, requests a full download if the table is empty, and subscribes to
 * two trade-list events. Each event, a stock ID edit or a combo change re-runs `Filter`. `Filter`
 * either shows the live table or a new array of rows passing every active condition, and always
 * rewrites the count and totals.
 */
using System;
using TALRANIA.Net.Data;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using TALRANIA.Net;
using TALRANIA.Net.Communication;

namespace TALRANIA.Net.Wpf {
    /// <summary>
    /// User control to display trade streaming
    /// </summary>
    public partial class TradeListLayout {

        #region "INITIRAL"

        public TradeListLayout() {
            InitializeComponent();
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e) {
            App.DSetTALRANIA.OnMIAllTradeList -= DSetTALRANIA_OnMIAllTradeList;
            App.DSetTALRANIA.OnMITradeList -= DSetTALRANIA_OnMITradeList;
        }

        /// <summary>
        /// When `RT_Trade` is null the method returns before binding or subscribing, so the grid
        /// stays empty until the control is loaded again.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e) {

            // No data
            if (App.DSetTALRANIA.RT_Trade == null) return;

            // First assignment of data source
            theGrid.ItemsSource = App.DSetTALRANIA.RT_Trade;

            // Insert items combo box
            InsertComboBox();

            // No data?
            if (App.DSetTALRANIA.RT_Trade.Count <= 0) btnRefresh_Click(sender, e);

            // Add event listener
            App.DSetTALRANIA.OnMIAllTradeList += DSetTALRANIA_OnMIAllTradeList;
            App.DSetTALRANIA.OnMITradeList += DSetTALRANIA_OnMITradeList;

            // Filter
            Filter();
        }

        #endregion
        #region "DATA STREAM"

        private void DSetTALRANIA_OnMITradeList(object sender, EventArgs e) {
            Filter();
        }

        private void DSetTALRANIA_OnMIAllTradeList(object sender, EventArgs e) {
            Filter();
        }

        #endregion

        #region "UTILITIES"

        private void InsertComboBox() {
            cboBuySell.Items.Clear();
            cboBuySell.Items.Add("ALL");
            cboBuySell.Items.Add("B");
            cboBuySell.Items.Add("S");
            cboBuySell.SelectedIndex = 0;
        }

        /// <summary>
        /// Returns the item text at the given index, or "" when the index is out of range,
        /// including -1 for no selection; `Filter` treats "" the same as "ALL".
        /// </summary>
        private String GetComboBoxText(System.Windows.Controls.ComboBox cbo, int index) {
            for (int n = 0; n < cbo.Items.Count; n++) {
                if (n == index) return cbo.Items[n].ToString();
            }
            return "";
        }

        #endregion

        #region FILTERING AROUND

        /// <summary>
        /// Each non-empty input adds one to `count`, and a row is kept only when its own `match`
        /// equals `count`, so all active conditions must hold together. Checks are substring tests:
        /// stock ID and client input are uppercased first, and price compares the row's default
        /// number text with the raw input, so "50" matches 500 and 1050.
        /// </summary>
        private void Filter() {

            // Count conditions
            int count = 0;
            bool chkstockid = false;
            bool chkprice = false;
            bool chkclient = false;
            bool chkbs = false;

            // Has stock id
            if (!String.IsNullOrEmpty(tbStockID.Text)) {
                chkstockid = true;
                count++;
            }

            // Has price
            if (!String.IsNullOrEmpty(tbPrice.Text)) {
                chkprice = true;
                count++;
            }

            // Has client ID
            if (!String.IsNullOrEmpty(tbClient.Text)) {
                chkclient = true;
                count++;
            }

            // Has buy sell?
            String bstext = GetComboBoxText(cboBuySell, cboBuySell.SelectedIndex).ToUpper();
            // Uppercasing lets a lowercase item text still match "ALL"; any other text becomes a
            // substring condition on `BuySell`.
            if ( !String.IsNullOrEmpty(bstext) && bstext!="ALL") {
                chkbs = true;
                count++;
            }

            // Item matching
            double tlot = 0;
            // `num` counts matching rows; it is only used on the filtered path, since the
            // unfiltered count comes from the table itself.
            double tamt = 0;
            double num = 0;

            // No condition
            if (count == 0) {

                // With no condition the grid is bound to the live table rather than a copy, and
                // the totals sum every row.
                theGrid.ItemsSource = App.DSetTALRANIA.RT_Trade;

                // Count total
                foreach (S21DSet.RT_TradeRow row in App.DSetTALRANIA.RT_Trade) {
                    tlot += row.TradeLot;
                    tamt += row.Amount;
                }

                // Display value
                tbCount.Text = App.DSetTALRANIA.RT_Trade.Count.ToString("N0");

            }
            else {
                
                // Create empty list
                List<S21DSet.RT_TradeRow> arr = new List<S21DSet.RT_TradeRow>();

                // Compare each data
                foreach (S21DSet.RT_TradeRow row in App.DSetTALRANIA.RT_Trade) {

                    // Match condition
                    int match = 0;

                    // Stock ID condition
                    if (chkstockid && row.StockID.Contains(tbStockID.Text.ToUpper())) match++;

                    // Price condition
                    if (chkprice && row.TradePrice.ToString().Contains(tbPrice.Text)) match++;

                    // Client ID condition
                    if (chkclient && row.ClientID.Contains(tbClient.Text.ToUpper())) match++;

                    // Buy sell condition
                    if (chkbs && row.BuySell.Contains(bstext)) match++;

                    // Matching
                    if (count == match) {
                        // For example, stock input "AB" with "B" selected gives `count` 2, so a
                        // row must contain "AB" in `StockID` and "B" in `BuySell` to be listed and
                        // added to the totals.
                        arr.Add(row);
                        tlot += row.TradeLot;
                        tamt += row.Amount;
                        num++;
                    }
                }

                // Show value
                tbCount.Text = num.ToString("N0");

                // Update grid
                theGrid.ItemsSource = arr.ToArray();
            }

            // Update total
            tbTotalLot.Text = tlot.ToString("N0");
            // The totals cover only the rows now shown in the grid, filtered or not.
            tbTotalAmount.Text = tamt.ToString("N0");
        }

        private void tbStockID_TextChanged(object sender, TextChangedEventArgs e) {
            Filter();
        }

        private void cboBuySell_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            Filter();
        }

        /// <summary>
        /// Only sends the request; this method does not re-filter, so new rows appear when a
        /// subscribed trade-list event runs `Filter`.
        /// </summary>
        private void btnRefresh_Click(object sender, RoutedEventArgs e) {
            App.RequestAllRTTradeData();
        }

        #endregion

    }

}
