/*
 * Loads reverse corporate actions into a grid once the window has loaded. RequestJson sends a POST
 * of "{}" to CorporateAction.UrlReverse, and Result receives the CAReverse[] reply.
 */
using System.Windows;
using System.Windows.Input;

namespace TALRANIA.Net.Wpf
{
    /// <summary>
    /// Interaction logic for MI_CA_Reverse.xaml
    /// </summary>
    public partial class MI_CA_Reverse : Window
    {
        public MI_CA_Reverse()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            this.RequestJson();
        }

        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Pressing the left button wherever this window gets the event lets the user drag the
            // whole window, and DragMove needs that button to be down.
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
                var req = new Intraday.HttpWebRequestState<CorporateAction.CAReverse[]>();
                req.StartRequestJson(CorporateAction.UrlReverse, Result, "POST", "{}", "application/json");
            }
            catch { }
        }
        
        private void Result(CorporateAction.CAReverse[] data)
        {
            if (data != null)
            {
                this.theGrid.ItemsSource = data;
            }
        }
    }
}
