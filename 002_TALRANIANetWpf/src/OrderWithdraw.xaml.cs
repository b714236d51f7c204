/*
 * Shows the orders picked elsewhere in a grid and sends withdraw requests for the checked ones. On
 * load, rows of the shared App.DSetTALRANIA.Order table that have Selected set and a status other
 * than A, W, R or M are copied into display-only Order objects bound to theGrid. Withdraw, by
 * button or Alt+W, asks the user to confirm and builds one RTOrderWithdrawData per checked order.
 * It marks each matching table row with status "w" and sends the frames through App.AllComm.
 * Unloading resets App.TrxID and clears every row's Selected flag, so the next opening starts with
 * nothing selected.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using TALRANIA.Net.Data;
using TALRANIA.ProtocolFraming.RemoteTrading;

namespace TALRANIA.Net.Wpf
{
    public partial class OrderWithdraw : Window
    {
        /// <summary>
        /// Flattened, string-formatted copy of one order row for the grid; Check starts as the
        /// row's Selected flag and is what BtnWithdraw_Click reads to decide which orders to
        /// withdraw.
        /// </summary>
        public class Order
        {
            public bool Check { get; set; }
            public string Status { get; set; }
            public string EntryTime { get; set; }
            public string Date { get; set; }
            public string ID { get; set; }
            public string IDXOrderID { get; set; }
            public string BoardID { get; set; }
            public string StockID { get; set; }
            public string Price { get; set; }
            public string BuySell { get; set; }
            public string Lot { get; set; }
            public string Value { get; set; }
            public string DoneLot { get; set; }
            public string DoneValue { get; set; }
            public string OSLot { get; set; }
            public string OSValue { get; set; }
        }

        /// <summary>
        /// Backs the grid and is rebuilt by DisplayOrderList, so BtnWithdraw_Click only ever sees
        /// rows that passed the display filter.
        /// </summary>
        ObservableCollection<Order> ListOrder = new ObservableCollection<Order>();

        #region Constructor and Destructor
        public OrderWithdraw()
        {
            InitializeComponent();
        }

        /// <summary>
        /// AcceptChanges commits the Selected resets so they are not left as pending row
        /// modifications in the DataSet.
        /// </summary>
        private void Window_Unloaded(object sender, RoutedEventArgs e)
        {
            App.TrxID = 0;
            int count = App.DSetTALRANIA.Order.Count;
            for (int i = 0; i < count; i++)
                App.DSetTALRANIA.Order[i].Selected = false;

            App.DSetTALRANIA.Order.AcceptChanges();
        }
        #endregion

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            DisplayOrderList();
        }

        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            // While Alt is held, WPF reports the letter in SystemKey rather than Key, so Alt+W is
            // matched there; every other key goes to the main window's handler so its shortcuts
            // still work here.
            if (Keyboard.IsKeyDown(Key.LeftAlt) 
            || Keyboard.IsKeyDown(Key.RightAlt))
            {
                if (e.SystemKey == Key.W)
                {
                    BtnWithdraw_Click(sender, new RoutedEventArgs());
                }
                else
                {
                    ((MainWindow)Application.Current.MainWindow).Window_KeyDown(sender, e);
                }
            }
            else
            {
                ((MainWindow)Application.Current.MainWindow).Window_KeyDown(sender, e);
            }
        }

        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
                this.DragMove();
        }

        private void DisplayOrderList()
        {
            // With an empty table the method returns at once, and the grid keeps whatever
            // ItemsSource it already had.
            if (App.DSetTALRANIA.Order.Count == 0)
                return;

            ListOrder.Clear();
            S21DSet.OrderRow o;
            int count = App.DSetTALRANIA.Order.Count;

            for (int i = 0; i < count; i++)
            {
                Order z = new Order();
                o = App.DSetTALRANIA.Order[i];

                if (!o.Selected)
                    continue;

                if (OrderNotShow(o.OrderStatus))
                    continue;

                z.Check = o.Selected;
                z.Status = o.OrderStatus;
                z.EntryTime = o.EntryTime;
                // The Date column shows today's date, not a value taken from the row.
                z.Date = DateTime.Now.ToString("dd-MM-yy");
                z.ID = o.OrderID.ToString();
                z.IDXOrderID = o.MarketOrderID;
                z.BoardID = o.BoardID;
                z.StockID = o.StockID;
                z.Price = o.OrderPrice.ToString("N0");
                z.BuySell = o.BuySell;
                z.Lot = o.OrderLot.ToString("N0");
                z.Value = o.Amount.ToString("N0");
                z.DoneLot = o.DoneLot.ToString("N0");
                // Done and outstanding values are volume times order price, e.g. DoneVolume 500 at
                // OrderPrice 1250 gives "625,000" with N0 under comma grouping.
                z.DoneValue = (o.DoneVolume * o.OrderPrice).ToString("N0");
                z.OSLot = o.OutstandingLot.ToString("N0");
                z.OSValue = (o.OutstandingVolume * o.OrderPrice).ToString("N0");

                ListOrder.Add(z);
            }

            this.theGrid.ItemsSource = ListOrder;
        }

        /// <summary>
        /// Statuses are upper-cased before matching, so the lowercase "w" written after a withdraw
        /// also hides the row from later lists.
        /// </summary>
        private bool OrderNotShow(string value)
        {
            switch (value.ToUpper())
            {
                case "A":
                    return true;
                case "W":
                    return true;
                case "R":
                    return true;
                case "M":
                    return true;
            }
            return false;
        }

        private void BtnWithdraw_Click(object sender, RoutedEventArgs e)
        {
            ConfirmGeneral c = new ConfirmGeneral();
            c.SetMessage("Withdraw", "Are you sure ?");
            if (!c.ShowDialog().Value)
                return;

            bool ReloadOrderData = false;
            List<RTData> WithdrawOrderData = new List<RTData>();
            foreach (Order z in ListOrder)
            {
                if (z.Check)
                {
                    // An ID of "0" is not sent; it sets a flag so the full order list is requested
                    // from the server after the other withdrawals go out.
                    if (z.ID == "0")
                    {
                        ReloadOrderData = true;
                        continue;
                    }

                    RTOrderWithdrawData theOrder = new RTOrderWithdrawData();
                    theOrder.OrderId = z.ID;
                    theOrder.Status = z.Status;
                    theOrder.UserId = App.DSetTALRANIA.LoginData.UserId;
                    theOrder.TerminalId = App.DSetTALRANIA.LoginData.TerminalId;
                    
                    WithdrawOrderData.Add(theOrder);

                    // Single quotes in the ID are doubled so the DataTable.Select filter
                    // expression stays valid; the first match is marked withdrawn locally and
                    // deselected.
                    S21DSet.OrderRow[] _row = (S21DSet.OrderRow[])App.DSetTALRANIA.Order.Select("OrderID = '" + (z.ID ?? "").Replace("'", "''") + "'");
                    if (_row != null && _row.Length > 0)
                    {
                        _row[0].OrderStatus = "w";
                        _row[0].Selected = false;
                        App.DSetTALRANIA.Order.AcceptChanges();
                    }
                }
            }

            // One framing object builds every request, and each order goes out as its own frame.
            RemoteTradingFraming theOrderFrame = new RemoteTradingFraming();
            for (int i = 0; i < WithdrawOrderData.Count; i++)
                App.AllComm.SendDataRT(theOrderFrame.CreateFrame(WithdrawOrderData[i], 0));

            if (ReloadOrderData)
            {
                App.RTradeComm.RequestAllOrder(App.DSetTALRANIA.LoginData.UserId, App.StatusUser);
            }

            Close();
        }

        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }


    }
}
