/*
 * A small tile that shows one quote row's name, last value and change, and colours its background
 * by the sign of the change. SetValue fixes the code and mode before display. GetData reads the
 * row from App.DSetTALRANIA.Quote on load and again on each quote change event that lists that
 * code. Mode "I" shows index fields to two decimals; mode "S" shows price fields as whole numbers.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace TALRANIA.Net.Wpf
{
    /// <summary>
    /// Interaction logic for StockCard.xaml
    /// </summary>
    public partial class StockCard : UserControl
    {
        public StockCard()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Only "I" and "S" select fields. Any other value leaves the last and change text
        /// untouched and keeps the change at 0.
        /// </summary>
        private string IS = "";
        private string lastCode = "";

        public void SetValue(string IndexStock, string code, string name, string isNotasi = "")
        {
            IS = IndexStock;
            lastCode = code;
            tbStock.Text = lastCode;
            
            // A non-empty note goes to the tooltip text and greys the code.
            if (!string.IsNullOrEmpty(isNotasi))
            {
                tbToolTip.Text = isNotasi.Trim();
                tbStock.Foreground = (SolidColorBrush)new BrushConverter().ConvertFrom("#444444");
            }
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            App.DSetTALRANIA.OnQuoteDataChanged -= DSetTALRANIA_OnQuoteDataChanged;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            App.DSetTALRANIA.OnQuoteDataChanged += DSetTALRANIA_OnQuoteDataChanged;
            GetData();
        }

        private void DSetTALRANIA_OnQuoteDataChanged(object sender, Data.QuoteDataEventArgs e)
        {
            // Ignores events that do not list this card's code.
            if (!e.CodeList.Contains(lastCode))
                return;

            GetData();
        }

        private void GetData()
        {
            Data.S21DSet.QuoteRow r = App.DSetTALRANIA.Quote.FindByCode(lastCode);
            if (r != null)
            {
                tbStockName.Text = r.Name;

                double chg = 0;
                if (IS == "I")
                {
                    tbLast.Text = r.LastIndex.ToString("N2");

                    double percent = 0;
                    // The percentage is computed only when CloseIndex is positive and is 0
                    // otherwise. A change of 15 on a close of 7,500 shows 0.20%.
                    if (r.CloseIndex > 0)
                        percent = (r.IndexChange / r.CloseIndex) * 100;
                    tbChg.Text = r.IndexChange.ToString("N2") + " [" + percent.ToString("N2") + "%]";

                    chg = r.IndexChange;
                }
                else if (IS == "S")
                {
                    tbLast.Text = r.LastTradedPrice.ToString("N0");
                    tbChg.Text = r.PriceChange.ToString("N0") + " [" + r.PercentageChange + "%]";
                    chg = r.PriceChange;
                }

                // A zero change leaves the background unchanged, so the card keeps its previous
                // colour.
                if (chg > 0)
                    theGrid.Background = (SolidColorBrush)new BrushConverter().ConvertFrom("#1C9F4A");
                else if (chg < 0)
                    theGrid.Background = (SolidColorBrush)new BrushConverter().ConvertFrom("#E23C2F");
            }
        }
    }
}
