/*
 * Displays public-expose corporate actions in theGrid. The only data path runs from Window_Loaded
 * to RequestJson, which posts an empty JSON body to CorporateAction.UrlPublicExpose, and then to
 * the Result callback.
 */
using System.Windows;
using System.Windows.Input;

namespace TALRANIA.Net.Wpf
{
    /// <summary>
    /// Interaction logic for MI_CA_PublicExpose.xaml
    /// </summary>
    public partial class MI_CA_PublicExpose : Window
    {
        public MI_CA_PublicExpose()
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
                var req = new Intraday.HttpWebRequestState<CorporateAction.CAPublicExpose[]>();
                req.StartRequestJson(CorporateAction.UrlPublicExpose, Result, "POST", "{}", "application/json");
            }
            catch { }
        }
        
        private void Result(CorporateAction.CAPublicExpose[] data)
        {
            // A null array is ignored, leaving ItemsSource as it was instead of clearing it, while
            // a non-null array, even an empty one, replaces the rows.
            if (data != null)
            {
                this.theGrid.ItemsSource = data;
            }
        }
    }
}
