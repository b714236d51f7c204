/*
 * Keeps a watchlist of stock codes and shows floor-pivot levels for them in a grid. Codes come
 * from Pivot.txt on load and from the Add button; each new code gets quote interest and a quote
 * request. When the shared dataset reports changed quotes, Process computes the pivot, three
 * resistance and three support levels for each watched code. It writes them both into the shared
 * quote row and into the private table behind the grid, importing the row on the first update. On
 * unload the handler is detached, the list is saved joined by '|', and all interest and grid rows
 * are removed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using TALRANIA.Net.Data;

namespace TALRANIA.Net.Wpf
{
    /// <summary>
    /// Interaction logic for PivotCalculator.xaml
    /// </summary>
    public partial class PivotCalculator : Window
    {
        #region "Declaration"

        /// <summary>
        /// A private copy of the quote table for the grid. Rows are imported from
        /// App.DSetTALRANIA.Quote, so removing them here leaves the shared table alone.
        /// </summary>
        S21DSet dsMarketInfo = new S21DSet();        
        /// <summary>
        /// The watchlist: Process runs only for codes in it, and this list is what gets saved to
        /// Pivot.txt.
        /// </summary>
        List<string> listStock= new List<string>();

        #endregion

        #region "Init"

        public PivotCalculator()
        {
            InitializeComponent();
        }      

        private void Window_Unloaded(object sender, RoutedEventArgs e)
        {
            // Detaching stops the shared dataset from calling into this window after it closes.
            App.DSetTALRANIA.OnQuoteDataChanged -= new EventHandler<QuoteDataEventArgs>(DSetTALRANIA_OnQuoteDataChanged);
            string text = "";
            foreach (string s in listStock)
                text += s + "|";
            App.SaveData("Pivot.txt", text);
            DeinterestingAll();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The grid is bound only to the private table, which stays empty until the first quote
            // change for a watched code arrives.
            theGrid.ItemsSource = dsMarketInfo.Quote;
            cboStocks.ItemsSource = App.DSetTALRANIA.Stock;
            cboStocks.DisplayMemberPath = "StockID";
            App.DSetTALRANIA.OnQuoteDataChanged += new EventHandler<QuoteDataEventArgs>(DSetTALRANIA_OnQuoteDataChanged);

            string text = App.LoadData("Pivot.txt");
            string[] ar = text.Split(new char[] { '|' });            
            foreach (string s in ar)
                InsertCode(s);
        }

        private void DSetTALRANIA_OnQuoteDataChanged(object sender, QuoteDataEventArgs e)
        {
            if (e == null) return;
            // Changed codes that are not on the watchlist are ignored.
            for (int i = 0; i < e.CodeList.Count;i++)
            {
                if (listStock.Contains(e.CodeList[i]))
                {
                    Process(e.CodeList[i]);                    
                }
            }
        }      

        #endregion

        #region "Method"

        /// <summary>
        /// With high 110, low 90 and close 100: pivot 100, R1 110, R2 120, R3 130, S1 90, S2 80, S3
        /// 70.
        /// </summary>
        private void Process(string Code)
        {
            S21DSet.QuoteRow row = App.DSetTALRANIA.Quote.FindByCode(Code);
            if (row != null)
            {
                double pivot = (row.HighTradedPrice +
                    row.LowTradePrice +
                    row.ClosePrice) / 3F;

                // Levels are stored as text formatted with "N0", i.e. rounded to whole numbers
                // with the current culture's group separators.
                row.PivotPoint = pivot.ToString("N0");
                row.ResistantLevel1 = (2 * pivot - row.LowTradePrice).ToString("N0");
                row.ResistantLevel2 = (pivot + row.HighTradedPrice - row.LowTradePrice).ToString("N0");
                row.ResistantLevel3 = (row.HighTradedPrice + 2 * (pivot - row.LowTradePrice)).ToString("N0");
                row.SupportLevel1 = (2 * pivot - row.HighTradedPrice).ToString("N0");
                row.SupportLevel2 = (pivot - (row.HighTradedPrice - row.LowTradePrice)).ToString("N0");
                row.SupportLevel3 = (row.LowTradePrice - 2 * (row.HighTradedPrice - pivot)).ToString("N0");
                // Color compares the last price with the close, and ColorOp compares the average
                // price with the close.
                row.Color = GetColor(row.LastTradedPrice, row.ClosePrice);
                row.ColorOp = GetColor(row.AveragePrice, row.ClosePrice);

                // pivot data
                S21DSet.QuoteRow piv_row = dsMarketInfo.Quote.FindByCode(Code);
                if (piv_row != null)
                {
                    piv_row.PivotPoint = pivot.ToString("N0");
                    piv_row.ResistantLevel1 = (2 * pivot - row.LowTradePrice).ToString("N0");
                    piv_row.ResistantLevel2 = (pivot + row.HighTradedPrice - row.LowTradePrice).ToString("N0");
                    piv_row.ResistantLevel3 = (row.HighTradedPrice + 2 * (pivot - row.LowTradePrice)).ToString("N0");
                    piv_row.SupportLevel1 = (2 * pivot - row.HighTradedPrice).ToString("N0");
                    piv_row.SupportLevel2 = (pivot - (row.HighTradedPrice - row.LowTradePrice)).ToString("N0");
                    piv_row.SupportLevel3 = (row.LowTradePrice - 2 * (row.HighTradedPrice - pivot)).ToString("N0");
                    piv_row.Color = GetColor(row.LastTradedPrice, row.ClosePrice);
                    piv_row.ColorOp = GetColor(row.AveragePrice, row.ClosePrice);
                }
                else
                    dsMarketInfo.Quote.ImportRow(row);
            }
        }

        /// <summary>
        /// Returns "Lime" above the close, "Red" below it, and "Yellow" when equal.
        /// </summary>
        private string GetColor(double price, double close)
        {
            if (price > close)
                return "Lime";
            else if (price < close)
                return "Red";
            else
                return "Yellow";
        }
      
        #endregion

        #region "Button Events"

        private void Add_Click(object sender, RoutedEventArgs e)
        {
            // The combo box text is the StockID shown for the chosen row, or whatever the user
            // typed.
            InsertCode(cboStocks.Text);
        }

        private void Delete_Click(object sender, RoutedEventArgs e)
        {
            // Only a code on the watchlist is removed; its interest and grid row go with it.
            if (listStock.Contains(cboStocks.Text))
            {
                listStock.Remove(cboStocks.Text);
                RemoveCode(cboStocks.Text);
            }            
        }

        private void Clear_Click(object sender, RoutedEventArgs e)
        {
            // Empties the watchlist, so the text saved on unload is empty as well.
            DeinterestingAll();
        }

        private void InsertCode(string Code)
        {
            // Empty codes and duplicates are skipped, which also drops the empty entry left by the
            // trailing '|' in Pivot.txt.
            if (string.IsNullOrEmpty(Code)) return;
            if (listStock.Contains(Code)) return;

            listStock.Add(Code);
            // The code's grid row appears only once a quote change event for it reaches Process.
            App.IqpInfoComm.InterestingOnQuote(Code);
            App.RequestStockQuote(Code, "RG");
        }

        private void RemoveCode(string Code)
        {
            App.IqpInfoComm.DeinterestingOnQuote(Code);
            // No row exists if no quote change arrived before removal.
            S21DSet.QuoteRow row = dsMarketInfo.Quote.FindByCode(Code);
            if (row != null) dsMarketInfo.Quote.RemoveQuoteRow(row);
        }

        private void DeinterestingAll()
        {
            // RemoveCode leaves listStock untouched, so the loop is safe to run, and the list is
            // cleared afterwards.
            foreach (string s in listStock)
                RemoveCode(s);
            listStock.Clear();
        }      

      #endregion


    }
}
