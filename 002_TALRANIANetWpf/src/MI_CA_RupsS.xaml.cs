/*
 * Lists CARupsSchedule records in theGrid. Loading the window triggers one POST of an empty JSON
 * object to CorporateAction.UrlRUPSS, and the request object calls Result with the typed array.
 */
using System.Windows;
using System.Windows.Input;

namespace TALRANIA.Net.Wpf
{
    /// <summary>
    /// Interaction logic for MI_CA_RupsS.xaml
    /// </summary>
    public partial class MI_CA_RupsS : Window
    {
        public MI_CA_RupsS()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            this.RequestJson();
        }

        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // The left-button check guards DragMove, which throws unless the primary mouse button
            // is down; presses of other buttons do nothing.
            if (e.LeftButton == MouseButtonState.Pressed) DragMove();
        }
        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void RequestJson()
        {
            try
            {
                var req = new Intraday.HttpWebRequestState<CorporateAction.CARupsSchedule[]>();
                req.StartRequestJson(CorporateAction.UrlRUPSS, Result, "POST", "{}", "application/json");
            }
            catch { }
        }
        
        private void Result(CorporateAction.CARupsSchedule[] data)
        {
            if (data != null)
            {
                this.theGrid.ItemsSource = data;
            }
        }
    }
}
