/*
 * Shows four market index quotes from the shared dataset: full detail for COMPOSITE and the last
 * value for LQ45, IDX30 and KOMPAS100, plus a label naming the trading session. Loaded subscribes
 * to the dataset's quote-change event, requests each index quote and starts a one-second timer.
 * Unloaded releases the four indexes, unsubscribes and stops the timer, so the two handlers must
 * stay paired. Each quote event names the changed codes, and only the labels for those codes are
 * redrawn.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using TALRANIA.Net.Data;

namespace TALRANIA.Net.Wpf
{
    /// <summary>
    /// Interaction logic for CompositeDetail.xaml
    /// </summary>
    public partial class CompositeDetail : UserControl
    {
        /// <summary>
        /// Drives the session label; it is started in Loaded and stopped and unhooked in Unloaded.
        /// </summary>
        DispatcherTimer tmrTick = new DispatcherTimer();

        public CompositeDetail()
        {
            InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // In the designer the control returns before touching App.DSetTALRANIA, requesting
            // quotes or starting the timer.
            if (System.ComponentModel.DesignerProperties.GetIsInDesignMode(this))
                return;
            App.DSetTALRANIA.OnQuoteDataChanged += DSetTALRANIA_OnQuoteDataChanged;

            App.RequestIndexQuote("COMPOSITE");
            App.RequestIndexQuote("LQ45");
            App.RequestIndexQuote("IDX30");
            App.RequestIndexQuote("KOMPAS100");

            tmrTick.Interval = new TimeSpan(0, 0, 1);
            tmrTick.Tick += TmrTick_Tick;
            tmrTick.Start();
        }

        private void TmrTick_Tick(object sender, EventArgs e)
        {
            // Noon today in local time. Any moment after it reads as session 2, while noon itself
            // and anything earlier read as session 1, e.g. 11:59:59 and 12:00:00 give 1 and
            // 12:00:01 gives 2.
            DateTime t1 = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 12, 0, 0);
            int resultComparison = DateTime.Compare(DateTime.Now, t1);

            if (resultComparison > 0)
                txtTradeSession.Text = "TRADING SESSION 2";
            else
                txtTradeSession.Text = "TRADING SESSION 1";
        }

        private void DSetTALRANIA_OnQuoteDataChanged(object sender, QuoteDataEventArgs e)
        {
            // e.CodeList holds the codes that changed, so each label is refreshed only when its
            // own index is listed. A code not found in the Quote table leaves its label as it was.
            if (e.CodeList.Contains("COMPOSITE"))
            {
                UpdateCompositeDetail();                
            }
            if (e.CodeList.Contains("LQ45"))
            {
                S21DSet.QuoteRow QR = App.DSetTALRANIA.Quote.FindByCode("LQ45");
                if (QR != null)
                {
                    tbLQ45.Text = QR.LastIndex.ToString("N2");
                }
            }
            if (e.CodeList.Contains("IDX30"))
            {
                S21DSet.QuoteRow QR = App.DSetTALRANIA.Quote.FindByCode("IDX30");
                if (QR != null)
                {
                    tbIDX30.Text = QR.LastIndex.ToString("N2");
                }
            }
            if (e.CodeList.Contains("KOMPAS100"))
            {
                S21DSet.QuoteRow QR = App.DSetTALRANIA.Quote.FindByCode("KOMPAS100");
                if (QR != null)
                {
                    tbKompas100.Text = QR.LastIndex.ToString("N2");
                }
            }
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            App.DeinterestingStockIndex("COMPOSITE");
            App.DeinterestingStockIndex("LQ45");
            App.DeinterestingStockIndex("IDX30");
            App.DeinterestingStockIndex("KOMPAS100");
            App.DSetTALRANIA.OnQuoteDataChanged-= DSetTALRANIA_OnQuoteDataChanged;
            tmrTick.Stop();
            tmrTick.Tick -= TmrTick_Tick;
        }

        private void UpdateCompositeDetail()
        {
            S21DSet.QuoteRow QR = App.DSetTALRANIA.Quote.FindByCode("COMPOSITE");            
            if (QR != null)
            {
                IDXBelowLast.Text = QR.LastIndex.ToString("N2");
                // Only a rise gets an explicit plus sign; a fall already carries its minus from
                // the formatting, and zero shows as 0.00.
                IDXBelowChg.Text = (QR.IndexChange > 0 ? "+" : "") + QR.IndexChange.ToString("N2");

                double tcp = 0;
                // Percent change is the move against the previous close, e.g. a change of 25 on a
                // close of 5000 gives 0.500%. A close of zero or less shows 0.000% instead of
                // dividing.
                if (QR.CloseIndex > 0)
                {
                    tcp = (QR.IndexChange / QR.CloseIndex) * 100;
                    IDXBelowChgPer.Text = tcp.ToString("N3") + "%";
                }
                else
                    IDXBelowChgPer.Text = "0.000%";

                IDXBelowPrev.Text = QR.CloseIndex.ToString("N2");
                IDXBelowHigh.Text = QR.HighIndex.ToString("N2");
                IDXBelowOpen.Text = QR.OpenIndex.ToString("N2");
                IDXBelowLow.Text = QR.LowIndex.ToString("N2");
                // The last value, the change and the percent all take their colour from the sign
                // of the same IndexChange.
                KasiLabelWarna(IDXBelowLast,QR.IndexChange);
                KasiLabelWarna(IDXBelowChg, QR.IndexChange);
                KasiLabelWarna(IDXBelowChgPer, QR.IndexChange);
            }
        }

        /// <summary>
        /// Colours a label by the sign of a value: bright green above zero, red below, yellow at
        /// exactly zero.
        /// </summary>
        void KasiLabelWarna(TextBlock Labelnya, double Nilainya)
        {
            if (Nilainya > 0)
                Labelnya.Foreground = (System.Windows.Media.SolidColorBrush)new System.Windows.Media.BrushConverter().ConvertFrom("#1aff00");
            else if (Nilainya < 0)
                Labelnya.Foreground = (System.Windows.Media.SolidColorBrush)new System.Windows.Media.BrushConverter().ConvertFrom("#ff0000");
            else
                Labelnya.Foreground = (System.Windows.Media.SolidColorBrush)new System.Windows.Media.BrushConverter().ConvertFrom("#ffe545");
        }
    }
}
