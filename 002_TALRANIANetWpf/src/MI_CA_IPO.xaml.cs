/*
 * Lists IPO corporate actions in a grid. Window_Loaded calls RequestJson, which posts an empty
 * JSON object to CorporateAction.UrlIPO and hands Result to the request as the callback that
 * receives the array.
 */
using System.Windows;
using System.Windows.Input;

namespace TALRANIA.Net.Wpf
{
    /// <summary>
    /// Interaction logic for MI_CA_IPO.xaml
    /// </summary>
    public partial class MI_CA_IPO : Window
    {
        public MI_CA_IPO()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            this.RequestJson();
        }

        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove works only while the left mouse button is down, so this check stops a press
            // of another button from making it throw.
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
                var req = new Intraday.HttpWebRequestState<CorporateAction.CAIpo[]>();
                req.StartRequestJson(CorporateAction.UrlIPO, Result, "POST", "{}", "application/json");
            }
            catch { }
        }
        
        private void Result(CorporateAction.CAIpo[] data)
        {
            if (data != null)
            {
                this.theGrid.ItemsSource = data;
            }
        }
    }
}
