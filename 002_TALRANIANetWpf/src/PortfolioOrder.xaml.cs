/*
 * Shows one client's orders in a grid, copied from the shared order table
 * `App.DSetTALRANIA.Order`. `SetData` stores the client ID and rebuilds the list. `Loaded`
 * subscribes to three data-set events (order save, real-time order change, all-order data), and
 * each one triggers the same full rebuild; `Unloaded` removes them again. Each rebuild clears the
 * `ObservableCollection` and refills it with string-formatted display models for rows whose client
 * ID matches exactly, then assigns it to `theGrid`.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using System.Windows;
using TALRANIA.Net.Data;

namespace TALRANIA.Net.Wpf
{
    /// <summary>
    /// User Control to display Order Client Portfolio
    /// </summary>
    public partial class PortfolioOrder
    {
        // List of orders to be bound to datagrid
        private ObservableCollection<Order> ListOrder = new ObservableCollection<Order>();

        // Client ID of the last query
        private String LastClientID = "";

        public PortfolioOrder()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Removes exactly the three handlers that `Loaded` adds, so a control that has left the
        /// tree stops rebuilding on data-set events; keep both lists in step, or handlers
        /// accumulate each time the control is reloaded.
        /// </summary>
        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            App.DSetTALRANIA.OnOrderSaveData -= DSetTALRANIA_OnOrderSaveData;
            App.DSetTALRANIA.OnRTOrderChangedData -= DSetTALRANIA_OnRTOrderChangedData;
            App.DSetTALRANIA.OnAllOrderLastData -= DSetTALRANIA_OnAllOrderLastData;
        }

        /// <summary>
        /// Rebuilds right after subscribing, so a client ID set through `SetData` before the
        /// control loaded is shown without waiting for the next event.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            App.DSetTALRANIA.OnOrderSaveData += DSetTALRANIA_OnOrderSaveData;
            App.DSetTALRANIA.OnRTOrderChangedData += DSetTALRANIA_OnRTOrderChangedData;
            App.DSetTALRANIA.OnAllOrderLastData += DSetTALRANIA_OnAllOrderLastData;

            // Display new data
            DisplayOrderList();
        }

        /// <summary>
        /// The event arguments of all three handlers are ignored; any order change causes a full
        /// rebuild for the current client.
        /// </summary>
        private void DSetTALRANIA_OnAllOrderLastData(object sender, EventArgs e)
        {
            DisplayOrderList();
        }

        private void DSetTALRANIA_OnRTOrderChangedData(object sender,
            S21DSet.RTOrderChangedEventArgs e)
        {
            DisplayOrderList();
        }

        private void DSetTALRANIA_OnOrderSaveData(object sender,
                                      RTOrderSaveEventArgs e)
        {
            DisplayOrderList();
        }

        /// <summary>
        /// USER CONTROL MAIN INTERFACE
        /// </summary>
        /// <param name="ClientID"></param>
        public void SetData(String ClientID)
        {
            // An empty or null ID is stored as is, and `DisplayOrderList` then returns before
            // clearing, so the grid keeps the previous client's rows.
            LastClientID = ClientID;
            DisplayOrderList();
        }

        /// <summary>
        /// Both early returns come before `Clear`, so an empty order table or an unset client
        /// leaves the last shown rows unchanged. Otherwise every table row is scanned and matched
        /// by exact, case-sensitive client ID.
        /// </summary>
        private void DisplayOrderList()
        {
            // Check if order data is ready
            if (App.DSetTALRANIA.Order.Count == 0) return;

            // No client ID
            if (String.IsNullOrEmpty(LastClientID)) return;

            // Clear the list
            ListOrder.Clear();

            // Reference object
            S21DSet.OrderRow rOrder;

            // Access Row in O orders
            for (int n = 0; n < App.DSetTALRANIA.Order.Count; n++)
            {
                // Get reference
                rOrder = App.DSetTALRANIA.Order[n];

                // Not matching client ID?
                if (LastClientID != rOrder.ClientID) continue;

                // Add new item
                Order rData = new Order();
                rData.ClientID = rOrder.ClientID;
                rData.Check = rOrder.Selected;
                rData.Status = rOrder.OrderStatus;
                rData.EntryTime = rOrder.EntryTime;
                // Date is the machine's current date at rebuild time, in day-month-two-digit-year
                // form, not a value taken from the order row.
                rData.Date = DateTime.Now.ToString("dd-MM-yy");
                rData.ID = rOrder.OrderID.ToString();
                rData.IDXOrderID = rOrder.MarketOrderID;
                rData.BoardID = rOrder.BoardID;
                rData.StockID = rOrder.StockID;
                // "N0" rounds to a whole number with group separators in the current culture, e.g.
                // 1234.6 becomes "1,235" under an English culture.
                rData.Price = rOrder.OrderPrice.ToString("N0");
                rData.BuySell = rOrder.BuySell;
                rData.Lot = rOrder.OrderLot.ToString("N0");
                rData.Value = rOrder.Amount.ToString("N0");
                rData.DoneLot = rOrder.DoneLot.ToString("N0");
                rData.OSLot = rOrder.OutstandingLot.ToString("N0");

                // Add to list
                ListOrder.Add(rData);
            }

            // Update datagrid
            theGrid.ItemsSource = ListOrder;
        }

        /// <summary>
        /// Model for displaying order
        /// </summary>
        public class Order
        {
            /// <summary>
            /// These are plain auto-properties with no change notification, so editing an item
            /// after it is added would not refresh the grid; the list is rebuilt instead.
            /// </summary>
            public String ClientID { get; set; }
            public bool Check { get; set; }
            public String Status { get; set; }
            public String EntryTime { get; set; }
            public String Date { get; set; }
            public String ID { get; set; }
            public String IDXOrderID { get; set; }
            public String BoardID { get; set; }
            public String StockID { get; set; }
            public String Price { get; set; }
            public String BuySell { get; set; }
            public String Lot { get; set; }
            public String Value { get; set; }
            public String DoneLot { get; set; }
            public String OSLot { get; set; }
        }
    }
}
