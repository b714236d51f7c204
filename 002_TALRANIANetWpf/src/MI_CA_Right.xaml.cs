/*
 * Fetches CARight records when the window loads and shows them in theGrid. It does this by posting
 * an empty JSON object to CorporateAction.UrlRight with Result as the callback.
 */
using System.Windows;
using System.Windows.Input;

namespace TALRANIA.Net.Wpf
{
    /// <summary>
    /// Interaction logic for MI_CA_Right.xaml
    /// </summary>
    public partial class MI_CA_Right : Window
    {
        public MI_CA_Right()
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
            try
            {
                var req = new Intraday.HttpWebRequestState<CorporateAction.CARight[]>();
                req.StartRequestJson(CorporateAction.UrlRight, Result, "POST", "{}", "application/json");
            }
            catch { }
        }
        
        /// <summary>
        /// Result is the callback handed to StartRequestJson. It binds only non-null arrays, so a
        /// null reply leaves the grid's previous source in place.
        /// </summary>
        private void Result(CorporateAction.CARight[] data)
        {
            if (data != null)
            {
                this.theGrid.ItemsSource = data;
            }
        }
    }
}
