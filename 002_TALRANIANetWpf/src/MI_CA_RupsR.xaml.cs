/*
 * Shows CARupsResult records. RequestJson, run once from Window_Loaded, posts "{}" as
 * application/json to CorporateAction.UrlRUPSR, and Result sets the returned array as the grid's
 * ItemsSource.
 */
using System.Windows;
using System.Windows.Input;

namespace TALRANIA.Net.Wpf
{
    /// <summary>
    /// Interaction logic for MI_CA_RupsR.xaml
    /// </summary>
    public partial class MI_CA_RupsR : Window
    {
        public MI_CA_RupsR()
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
            // The empty catch swallows any exception from creating or starting the request, so a
            // failure here shows no message and leaves the grid unchanged.
            try
            {
                var req = new Intraday.HttpWebRequestState<CorporateAction.CARupsResult[]>();
                req.StartRequestJson(CorporateAction.UrlRUPSR, Result, "POST", "{}", "application/json");
            }
            catch { }
        }
        
        private void Result(CorporateAction.CARupsResult[] data)
        {
            if (data != null)
            {
                this.theGrid.ItemsSource = data;
            }
        }
    }
}
