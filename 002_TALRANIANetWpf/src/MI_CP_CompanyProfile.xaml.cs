/*
 * Shows a company profile web page for a fixed stock code and the logged-in user's ID in an
 * embedded browser that loads with the window and is closed and disposed on unload.
 */
using System.Windows;
using System.Windows.Input;

namespace TALRANIA.Net.Wpf
{
    /// <summary>
    /// Interaction logic for MI_CP_CompanyProfile.xaml
    /// </summary>
    public partial class MI_CP_CompanyProfile : Window
    {
        public MI_CP_CompanyProfile()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            string path = Intraday.Url + "/CompanyProfile?StockID=AALI&UserID=" + App.DSetTALRANIA.LoginData.UserId;

            try
            {
                // Navigates only when App.RemoteFileExists returns true; any exception from the
                // check or navigation is swallowed, leaving the view blank.
                if (App.RemoteFileExists(path))
                    wbView.Navigate(path);
            }
            catch
            {
            }
        }

        private void Window_Unloaded(object sender, RoutedEventArgs e)
        {
            wbView.Close();
            wbView.Dispose();
        }

        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove requires the left button to be down, hence the check.
            if (e.LeftButton == MouseButtonState.Pressed)
                this.DragMove();
        }

        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
