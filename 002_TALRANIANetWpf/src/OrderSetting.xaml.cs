/*
 * Lets the user edit two persisted settings: the idle time before logout, in minutes, and whether
 * orders need confirming. On load, the stored minutes are mapped to one of four combo-box entries;
 * on save, after a confirmation dialog, the selected index is mapped back to minutes.
 */
using System.Windows;
using System.Windows.Controls;

namespace TALRANIA.Net.Wpf
{
    public partial class OrderSetting : Window
    {
        #region Initialization
        public OrderSetting()
        {
            InitializeComponent();
        }
        #endregion

        #region Initialize form controls
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            cboIdleTime.Items.Add("5 Minutes");
            cboIdleTime.Items.Add("30 Minutes");
            cboIdleTime.Items.Add("1 Hour");
            cboIdleTime.Items.Add("2 Hours");

            var iTime = Properties.Settings.Default.idletime;
            // A stored value other than 5, 30, 60 or 120 leaves the combo box unselected, and Save
            // then leaves idletime unchanged.
            if (iTime == 5)
                cboIdleTime.SelectedIndex = 0;
            else if (iTime == 30)
                cboIdleTime.SelectedIndex = 1;
            else if (iTime == 60)
                cboIdleTime.SelectedIndex = 2;
            else if (iTime == 120)
                cboIdleTime.SelectedIndex = 3;

            chkConfirmOrder.IsChecked = Properties.Settings.Default.ConfirmOrder;
        }
        #endregion

        #region Save changes
        private void Save_Click(object sender, RoutedEventArgs e)
        {
            var dlgConfirm = new ConfirmGeneral();
            dlgConfirm.SetMessage("Order Setting", "Save settings ?");
            // Any result other than true cancels, with nothing changed.
            if (!(bool)dlgConfirm.ShowDialog())
                return;

            Properties.Settings.Default.ConfirmOrder = chkConfirmOrder.IsChecked.Value;

            if (cboIdleTime.SelectedIndex == 0)
                Properties.Settings.Default.idletime = 5;
            else if (cboIdleTime.SelectedIndex == 1)
                Properties.Settings.Default.idletime = 30;
            else if (cboIdleTime.SelectedIndex == 2)
                Properties.Settings.Default.idletime = 60;
            else if (cboIdleTime.SelectedIndex == 3)
                Properties.Settings.Default.idletime = 120;
            
            // Copied to the application-wide field so the new timeout takes effect in the running
            // app.
            App.paramPINIdleLogout = Properties.Settings.Default.idletime;

            // Until this call the changes exist only in memory.
            Properties.Settings.Default.Save();
            
            Close();
        }
        #endregion
    }
}
