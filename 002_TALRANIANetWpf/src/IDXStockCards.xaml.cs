/*
 * Shows price cards for every stock in a chosen sector, with one extra card for the sector itself.
 * Picking a sector drops quote interest in the stocks shown before and clears both panels. It then
 * adds the sector card to the top panel and one card per stock whose SectorID contains the sector
 * code to the lower panel. Each card follows a quote request and a subscription for its code.
 * ListStock holds the codes currently on screen; it drives unsubscribing on a sector change or on
 * unload, and it fills the favourites view when the tab selection changes.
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
    /// Interaction logic for IDXStockCards.xaml
    /// </summary>
    public partial class IDXStockCards : Window
    {
        #region "Declaration"

        /// <summary>
        /// Codes of the stock cards now on screen; the sector card is never added, so Deinteresting
        /// never releases its code.
        /// </summary>
        List<string> ListStock = new List<string>();       

        #endregion

        #region "Init"

        public IDXStockCards()
        {
            InitializeComponent();
        }
       
        private void Window_Unloaded(object sender, RoutedEventArgs e)
        {
            Deinteresting();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            foreach (string s in App.ListSector)
                cboSector.Items.Add(s);

            // When the text matches an item, the combo box selects it, and SelectionChanged builds
            // the first set of cards.
            cboSector.Text = "LQ45";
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
            // A cleared selection gives -1, and there is nothing to build for it.
            if (cboSector.SelectedIndex < 0) return;
            Deinteresting();

            ListStock.Clear();
            myWrapPanelTop.Children.Clear();            
            myWrapPanel.Children.Clear();
            
            // ListSector and ListSectorName are read with the same index as the combo box items
            // added in Window_Loaded, so all three must stay in the same order.
            string codesec = App.ListSector[cboSector.SelectedIndex];
            Request("I", codesec, App.ListSectorName[cboSector.SelectedIndex]);

            // LIKE '%code%' matches any SectorID that contains the code, so a stock listed under
            // several sectors shows up under each of them; single quotes are doubled so they stay
            // literal inside the filter.
            Data.S21DSet.StockRow[] rows = (Data.S21DSet.StockRow[])App.DSetTALRANIA.Stock.Select("SectorID LIKE '%" + ("" + codesec).Replace("'", "''") + "%'");
            if (rows != null && rows.Length > 0)
            {
                foreach (Data.S21DSet.StockRow row in rows)
                {                    
                    Request("S", row.StockID, row.StockName, row.NotifikasiDetail);
                }
            }
        }

        /// <summary>
        /// IS picks the panel: "S" cards go to the lower panel and into ListStock, "I" cards go to
        /// the top panel, and any other value builds a card that is never shown.
        /// </summary>
        private void Request(string IS, string Code, string name, string isNotasi = "")
        {
            App.RequestStockQuote(Code, "RG");
            App.Subscribe(Code);
            // wait for update data from ip
            Thread.Sleep(5);

            // The sleep blocks the UI thread for 5 ms per card, so a sector card plus 45 stocks
            // adds about 230 ms.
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
            // Runs on every tab selection change: it hands every code on screen to the favourites
            // view and then redraws it.
            foreach (string s in ListStock)
                favStocks.AddStock(s);
            favStocks.DisplayData();
        }
    }
}
