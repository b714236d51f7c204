/*
 * Shows price cards for every stock in a chosen sub-industry. The combo box lists
 * Remarks2.ListSubIndustry, showing each Value and selecting by Id. Picking an entry drops quote
 * interest in the stocks shown before, clears the panels, and adds one card to the lower panel for
 * each stock whose Remarks2 contains the Id. Each card follows a quote request and a subscription.
 * ListStock holds the codes currently shown; it is used to unsubscribe them and to fill the
 * favourites tab.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Threading;

namespace TALRANIA.Net.Wpf
{
    /// <summary>
    /// Interaction logic for IDXSubIndustryCards.xaml
    /// </summary>
    public partial class IDXSubIndustryCards : Window
    {
        #region "Declaration"

        /// <summary>
        /// Codes of the cards now on screen, released by Deinteresting before each rebuild and on
        /// unload.
        /// </summary>
        List<string> ListStock = new List<string>();

        #endregion

        #region "Init"

        public IDXSubIndustryCards()
        {
            InitializeComponent();
        }

        private void Window_Unloaded(object sender, RoutedEventArgs e)
        {
            Deinteresting();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The list has to be filled before it is bound, or the combo box stays empty.
            TALRANIA.Net.Remarks2.ListSubIndustry_Init();
            cboSector.ItemsSource = TALRANIA.Net.Remarks2.ListSubIndustry;
            cboSector.DisplayMemberPath = "Value";
            cboSector.SelectedValuePath = "Id";
            // Selecting index 0 raises SelectionChanged and loads the first sub-industry; the Text
            // assignment after it selects a matching item if one exists, and that selection loads
            // again.
            cboSector.SelectedIndex = 0;
            cboSector.Text = "Oil & Gas Production & Refinery";
        }       

        #endregion

        #region "Method"

        private void Deinteresting()
        {
            foreach (string s in ListStock)
                App.IqpInfoComm.DeinterestingOnQuote(s);
        }
        #endregion

        #region "Events"

        private void cboSector_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (cboSector.SelectedIndex < 0) return;
            Deinteresting();

            ListStock.Clear();
            myWrapPanelTop.Children.Clear();
            myWrapPanel.Children.Clear();

            // SelectedValue is the Id of the chosen item, because SelectedValuePath is "Id".
            string codesub = cboSector.SelectedValue.ToString();
            // The match is a substring test, so an Id of "1" would also match a Remarks2
            // containing "12"; single quotes are doubled to keep the filter valid.
            Data.S21DSet.StockRow[] rows = (Data.S21DSet.StockRow[])App.DSetTALRANIA.Stock.Select("Remarks2 LIKE '%" + codesub.Replace("'", "''") + "%'");
            if (rows != null && rows.Length > 0)
            {
                foreach (Data.S21DSet.StockRow row in rows)
                {
                    Request("S", row.StockID, row.StockName, row.NotifikasiDetail);
                }
            }
        }

        /// <summary>
        /// Only "S" is passed in this window, so every card lands in the lower panel and the top
        /// panel stays empty.
        /// </summary>
        private void Request(string IS, string Code, string name, string isNotasi = "")
        {
            App.RequestStockQuote(Code, "RG");
            App.Subscribe(Code);
            // wait for update data from ip
            Thread.Sleep(5);

            // Blocks the UI thread for 5 ms per card, so 40 stocks add about 200 ms to a selection
            // change.
            StockCard sc = new StockCard();
            sc.Width = 100;
            sc.SetValue(IS, Code, name, isNotasi);

            if (IS == "S")
            {
                myWrapPanel.Children.Add(sc);
                ListStock.Add(Code);
            }
            else if (IS == "I")
                myWrapPanelTop.Children.Add(sc);
        }

        #endregion

        private void TabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Every tab selection change hands all codes on screen to the favourites view and then
            // redraws it.
            foreach (string s in ListStock)
                favStocks.AddStock(s);
            favStocks.DisplayData();
        }
    }
}
