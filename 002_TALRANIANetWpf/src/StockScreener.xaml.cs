/*
 * Shows the remote screener page in an embedded web view, navigating only when
 * App.RemoteFileExists reports the address available. Any exception during that check or
 * navigation is swallowed, which leaves the view blank. Unloading closes and disposes the view.
 */
using Microsoft.Toolkit.Wpf.UI.Controls;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace TALRANIA.Net.Wpf
{
    /// <summary>
    /// Interaction logic for StockScreener.xaml
    /// </summary>
    public partial class StockScreener : Window
    {
        public StockScreener()
        {
            InitializeComponent();
        }
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            string url = Intraday.Url + "/Screener?UserID=TEST_ONLY&UserLoginToken=TEST_ONLY";
            try
            {
                if (App.RemoteFileExists(url))
                    wbView.Navigate(url);
            }
            catch
            {
                return;
            }
        }

        private void Window_Unloaded(object sender, RoutedEventArgs e)
        {
            // The view is closed before disposal.
            wbView.Close();
            wbView.Dispose();
        }
        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
                this.DragMove();
        }

        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
