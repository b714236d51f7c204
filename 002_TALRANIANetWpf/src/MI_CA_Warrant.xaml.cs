/*
 * Shows CAWarrant records in theGrid. Window_Loaded starts RequestJson, which posts an empty JSON
 * object to CorporateAction.UrlWarrant and passes Result to receive the array. The left button
 * drags the window and BtnClose closes it.
 */
using System.Windows;
using System.Windows.Input;

namespace TALRANIA.Net.Wpf
{
    /// <summary>
    /// Interaction logic for MI_CA_Warrant.xaml
    /// </summary>
    public partial class MI_CA_Warrant : Window
    {
        public MI_CA_Warrant()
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
                var req = new Intraday.HttpWebRequestState<CorporateAction.CAWarrant[]>();
                req.StartRequestJson(CorporateAction.UrlWarrant, Result, "POST", "{}", "application/json");
            }
            catch { }
        }
        
        private void Result(CorporateAction.CAWarrant[] data)
        {
            // Only a non-null array is bound: null leaves ItemsSource as it was, while an empty
            // array clears the rows.
            if (data != null)
            {
                this.theGrid.ItemsSource = data;
            }
        }
    }
}
