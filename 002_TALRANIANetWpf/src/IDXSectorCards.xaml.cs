/*
 * A window with one StockCard per code in App.ListSector, each in index mode and named from
 * App.ListSectorName at the same position. Loading requests a quote and subscribes for each code;
 * unloading releases quote interest for the same codes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Threading;

namespace TALRANIA.Net.Wpf
{
    /// <summary>
    /// Interaction logic for IDXSectorCards.xaml
    /// </summary>
    public partial class IDXSectorCards : Window
    {
        public IDXSectorCards()
        {
            InitializeComponent();
        }

        private void Window_Unloaded(object sender, RoutedEventArgs e)
        {
            foreach (string s in App.ListSector)
                App.IqpInfoComm.DeinterestingOnQuote(s);
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            int i = 0;
            foreach (string s in App.ListSector)
            {
                App.RequestStockQuote(s, "RG");
                App.Subscribe(s);

                Thread.Sleep(5);

                StockCard card = new StockCard();
                card.Width = 100;
                // ListSectorName must have at least as many entries as ListSector, in the same
                // order.
                card.SetValue("I", s, App.ListSectorName[i++]);
                myWrapPanel.Children.Add(card);
            }
        }
    }
}
