/*
 * Shows the shared trade table in a draggable window and narrows the rows by stock, price, client
 * and buy/sell side. On load, the grid is bound to the table and the side combo is filled. A full
 * refresh is requested if the table is empty, and two data-set events are hooked so every
 * trade-list event re-runs the filter; unloading unhooks them. Filter rebuilds the grid source
 * each time by counting the active criteria and keeping only the rows that match all of them.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using TALRANIA.Net.Data;
using System.Windows.Controls;

namespace TALRANIA.Net.Wpf
{
    public partial class FormTradeList : Window
    {
        public FormTradeList()
        {
            InitializeComponent();
        }       
        private void Window_Unloaded(object sender, RoutedEventArgs e)
        {            
            // App.DSetTALRANIA outlives this window, so without these removals it would keep the
            // closed window reachable and keep calling Filter on it.
            App.DSetTALRANIA.OnMIAllTradeList -= DSetTALRANIA_OnMIAllTradeList;
            App.DSetTALRANIA.OnMITradeList -= DSetTALRANIA_OnMITradeList;            
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {            
            theGrid.ItemsSource = App.DSetTALRANIA.RT_Trade;
            InsertComboBox();
            // A full request is made only when the table has no rows; otherwise the rows already
            // held are shown.
            if (!(App.DSetTALRANIA.RT_Trade.Count > 0))
                btnRefresh_Click(sender, e);
            
            App.DSetTALRANIA.OnMIAllTradeList += DSetTALRANIA_OnMIAllTradeList;
            App.DSetTALRANIA.OnMITradeList += DSetTALRANIA_OnMITradeList;
        }

        private void DSetTALRANIA_OnMITradeList(object sender, EventArgs e)
        {
            Filter();
        }

        private void DSetTALRANIA_OnMIAllTradeList(object sender, EventArgs e)
        {
            Filter();
        }

        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                this.DragMove();
            }
        }

        private void InsertComboBox()
        {
            cboBuySell.Items.Add("ALL");
            cboBuySell.Items.Add("B");
            cboBuySell.Items.Add("S");

            // Index 0 is "ALL", which Filter treats as no side criterion.
            cboBuySell.SelectedIndex = 0;
        }

        /// <summary>
        /// Returns the item text at index, or "" when index is out of range, such as -1 when
        /// nothing is selected, which Filter then treats as no side filter.
        /// </summary>
        private string GetComboBoxText(ComboBox cbo, int index)
        {
            for (int i = 0; i < cbo.Items.Count; i++)
            {
                if (i == index)
                    return cbo.Items[i].ToString();
            }

            return "";
        }

        private void Filter()
        {
            // filterIndex counts the active criteria; a row is kept only when its own match count
            // equals it, so every active criterion must match.
            int filterIndex = 0;
            bool bFilterStockID = false;
            bool bFilterPrice = false;
            bool bFilterClientID = false;
            bool bFilterBuySell = false;

            if (!String.IsNullOrEmpty(tb_FilterStockID.Text))
            {
                bFilterStockID = true;
                filterIndex++;
            }

            if (!String.IsNullOrEmpty(tb_FilterPrice.Text))
            {
                bFilterPrice = true;
                filterIndex++;
            }

            if (!String.IsNullOrEmpty(tb_FilterClient.Text))
            {
                bFilterClientID = true;
                filterIndex++;
            }

            string strBuySell = GetComboBoxText(cboBuySell, cboBuySell.SelectedIndex).ToUpper();
            if (!String.IsNullOrEmpty(strBuySell))
            {
                if (strBuySell != "ALL")
                {
                    bFilterBuySell = true;
                    filterIndex++;
                }
            }

            List<S21DSet.RT_TradeRow> list = new List<S21DSet.RT_TradeRow>();

            foreach (S21DSet.RT_TradeRow item in App.DSetTALRANIA.RT_Trade)
            {
                int tmpIndex = 0;
                if (bFilterStockID)
                {
                    // Stock and client text are uppercased before a substring match, so "ab" finds
                    // "XABY"; price is matched as raw text against the price's string form.
                    if (item.StockID.Contains(tb_FilterStockID.Text.ToUpper()))
                        tmpIndex++;
                }

                if (bFilterPrice)
                {
                    if (item.TradePrice.ToString().Contains(tb_FilterPrice.Text))
                        tmpIndex++;
                }

                if (bFilterClientID)
                {
                    if (item.ClientID.Contains(tb_FilterClient.Text.ToUpper()))
                        tmpIndex++;
                }

                if (bFilterBuySell)
                {
                    // A substring test, so a side value merely containing "B" also passes.
                    if (item.BuySell.Contains(strBuySell))
                        tmpIndex++;
                }

                // Example: stock and price are filled, so filterIndex is 2; a row matching only
                // the stock has tmpIndex 1 and is dropped.
                if (filterIndex == tmpIndex)
                    list.Add(item);
            }

            // With no criteria, the grid is bound back to the live table; otherwise it gets a
            // snapshot array that stays fixed until Filter runs again.
            if (filterIndex > 0)
                theGrid.ItemsSource = list.ToArray();
            else
                theGrid.ItemsSource = App.DSetTALRANIA.RT_Trade;
        }
        
        private void tb_FilterStockID_TextChanged(object sender, TextChangedEventArgs e)
        {
            Filter();
        }

        private void cboBuySell_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            Filter();
        }
        
        private void btnRefresh_Click(object sender, RoutedEventArgs e)
        {
            App.RequestAllRTTradeData();
        }

        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
