/*
 * Presents CASplit records from CorporateAction.UrlSplit in a grid. They are requested once when
 * the window loads and bound by the Result callback.
 */
using System.Windows;
using System.Windows.Input;

namespace TALRANIA.Net.Wpf
{
    /// <summary>
    /// Interaction logic for MI_CA_Split.xaml
    /// </summary>
    public partial class MI_CA_Split : Window
    {
        public MI_CA_Split()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            this.RequestJson();
        }

        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed) DragMove();
        }
        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void RequestJson()
        {
            // No retry or error display follows a failure: exceptions thrown while setting up the
            // request are caught and discarded, so the grid stays as it was loaded.
            try
            {
                var req = new Intraday.HttpWebRequestState<CorporateAction.CASplit[]>();
                req.StartRequestJson(CorporateAction.UrlSplit, Result, "POST", "{}", "application/json");
            }
            catch { }
        }
        
        private void Result(CorporateAction.CASplit[] data)
        {
            if (data != null)
            {
                // Assigning the array replaces any rows shown before.
                this.theGrid.ItemsSource = data;
            }
        }
    }
}
