/*
 * Collects the current and new password for the logged-in user, checks them locally and, after a
 * modal confirmation, sends a change-password request frame over the remote-trading connection. On
 * success of the local checks the window records the new password in shared App state and closes
 * itself.
 */
using System.Windows;
using System.Windows.Controls;


using TALRANIA.ProtocolFraming.RemoteTrading;

namespace TALRANIA.Net.Wpf
{
    /// <summary>
    /// Interaction logic for ChangePassword.xaml
    /// </summary>
    public partial class ChangePassword : Window
    {
        public ChangePassword()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The user ID comes from the stored login data, and this text box value is what goes
            // into the request.
            txtUserID.Text = App.DSetTALRANIA.LoginData.UserId;
            txtOldPass.SelectAll();
        }

        private void BtnClear_Click(object sender, RoutedEventArgs e)
        {
            txtOldPass.Password = "";
            txtNewPass.Password = "";
            txtConfirmPass.Password = "";
        }

        private void MessageGeneral(string tittle, string message)
        {
            NotifikasiGeneral msg = new NotifikasiGeneral();
            msg.SetMessage(tittle, message, true);
            msg.Show();
        }
        private void BtnSubmit_Click(object sender, RoutedEventArgs e)
        {
            // Checks run in order, so a new password equal to the old one is reported before any
            // mismatch with the confirmation.
            if (txtOldPass.Password == txtNewPass.Password)
            {
                MessageGeneral("Change Password", "New Password cannot same with current Password");
            }
            else if (txtNewPass.Password != txtConfirmPass.Password)
            {
                MessageGeneral("Change Password", "New Password must same with Confirm Password");
            }
            else
            {
                ConfirmGeneral msg = new ConfirmGeneral();
                msg.SetMessage("Change Password", "Are you sure?");
                // Nothing is sent unless the confirmation dialog returns true.
                if (msg.ShowDialog().Value)
                {
                    var dataRT = new RTData();
                    var changePassword = new RTChangePasswordDataRequest(dataRT);
                    changePassword.UserId = txtUserID.Text;
                    changePassword.OldPassword = txtOldPass.Password;
                    changePassword.NewPassword = txtNewPass.Password;

                    var framingFormRT = new RemoteTradingFraming();
                    var framingSubmitChangePassword = framingFormRT.CreateFrame(changePassword, 0);
                    App.AllComm.SendDataRT(framingSubmitChangePassword);
                    
                    // These App flags are set as soon as the frame is handed to SendDataRT,
                    // without waiting for any reply in this window.
                    App.isChangePass = true;
                    App.NewPass = txtNewPass.Password;

                    // Reuses the close handler so the window closes the same way as the Close
                    // button.
                    BtnClose_Click(sender, e);
                }
            }
        }

        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
