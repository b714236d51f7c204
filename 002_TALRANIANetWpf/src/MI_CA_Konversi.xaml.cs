/*
 * Shows conversion corporate actions. On load, RequestJson posts an empty JSON object to
 * CorporateAction.UrlKonversi through a request object typed to CAKonversi[], and Result binds the
 * array it gets back to theGrid.
 */
using System.Windows;
using System.Windows.Input;

namespace TALRANIA.Net.Wpf
{
    /// <summary>
    /// Interaction logic for MI_CA_Konversi.xaml
    /// </summary>
    public partial class MI_CA_Konversi : Window
    {
        public MI_CA_Konversi()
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
            // Any exception raised while building or starting the request is dropped here, so the
            // window stays open and the grid keeps whatever it held.
            try
            {
                var req = new Intraday.HttpWebRequestState<CorporateAction.CAKonversi[]>();
                req.StartRequestJson(CorporateAction.UrlKonversi, Result, "POST", "{}", "application/json");
            }
            catch { }
        }
        
        private void Result(CorporateAction.CAKonversi[] data)
        {
            if (data != null)
            {
                this.theGrid.ItemsSource = data;
            }
        }
    }
}
