/*
 * Shows the shared stock table in a grid bound directly to App.DSetTALRANIA.Stock when the window
 * loads.
 */
using System.Windows;
using System.Windows.Controls;

namespace TALRANIA.Net.Wpf
{
    /// <summary>
    /// Interaction logic for StockValuation.xaml
    /// </summary>
    public partial class StockValuation : Window
    {
        #region "Init"

        public StockValuation()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            theGrid.ItemsSource = App.DSetTALRANIA.Stock;
        }      

        #endregion
    }
}
