/*
 * Logs the user on to the server, or unlocks a terminal locked for idleness; which of the two is
 * fixed when the window is built, from App.LogonState. A logon stores the credentials in LoginData
 * and calls App.Relogin. It then polls every 200 ms for the user's RTUser row, giving up after
 * five seconds or at the first server message. An unlock only compares the password with the one
 * already stored and answers through DialogResult.
 */
using System;
using System.Windows;
using System.Windows.Threading;
using TALRANIA.Net.Data;

namespace TALRANIA.Net.Wpf
{
    /// <summary>
    /// Interaction logic for Login.xaml
    /// </summary>
    public partial class Login : Window
    {
        DispatcherTimer tmrWait = new DispatcherTimer();
        /// <summary>
        /// Read at construction: any state other than logged off means the idle lock opened this
        /// window as a dialog.
        /// </summary>
        bool locked = App.LogonState != App.eLogonState.eStLogoff;
        DateTime loginSent;
        /// <summary>
        /// Time allowed for the logon answer; at 200 ms per tick that is about 25 polls.
        /// </summary>
        static readonly TimeSpan AnswerWait = new TimeSpan(0, 0, 5);

        /// <summary>
        /// Logs on to the server; when the terminal is locked for idleness it only asks the
        /// password of the user already logged on.
        /// </summary>
        public Login()
        {
            this.InitializeComponent();
            tmrWait.Interval = new TimeSpan(0, 0, 0, 0, 200);
            tmrWait.Tick += TmrWait_Tick;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if (locked)
            {
                Title = "Locked";
                txtUserId.Text = App.DSetTALRANIA.LoginData.UserId;
                txtTerminalId.Text = App.DSetTALRANIA.LoginData.TerminalId;
                txtUserId.IsEnabled = false;
                txtTerminalId.IsEnabled = false;
                txtStatus.Text = "Idle too long: enter your password.";
                txtPassword.Focus();
                return;
            }

            // Reached only for a fresh logon; the locked case skips this check and the message
            // subscription.
            if (App.IsAlreadyRunningAndNeedToClose())
            {
                Close();
                return;
            }
            App.DSetTALRANIA.OnMessage += DSetTALRANIA_OnMessage;
            txtUserId.Focus();
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            tmrWait.Stop();
            App.DSetTALRANIA.OnMessage -= DSetTALRANIA_OnMessage;
            // Closed before a logon, the terminal ends through App's stop state.
            if (!locked && App.ProgramState != App.eProgramState.eStRun)
                App.ProgramState = App.eProgramState.eStStop;
        }

        private void BtnLogin_Click(object sender, RoutedEventArgs e)
        {
            if (txtUserId.Text.Trim() == "" || txtPassword.Password == "" || txtTerminalId.Text.Trim() == "")
            {
                txtStatus.Text = "Fill in user id, password and terminal id.";
                return;
            }

            if (locked)
            {
                // The unlock is checked against the stored password only, with nothing sent to the
                // server.
                if (txtPassword.Password != App.DSetTALRANIA.LoginData.Password)
                {
                    txtStatus.Text = "Wrong password.";
                    return;
                }
                App.ExitLoginState(App.eLogonState.eStPIN);
                // Setting DialogResult closes the dialog and makes the owner's ShowDialog return
                // true.
                DialogResult = true;
                return;
            }

            App.DSetTALRANIA.LoginData.UserId = txtUserId.Text.Trim();
            App.DSetTALRANIA.LoginData.Password = txtPassword.Password;
            App.DSetTALRANIA.LoginData.TerminalId = txtTerminalId.Text.Trim();
            App.Relogin();
            txtStatus.Text = "Logging in...";
            btnLogin.IsEnabled = false;
            // Start of the five-second wait that TmrWait_Tick measures.
            loginSent = DateTime.Now;
            tmrWait.Start();
        }

        /// <summary>
        /// The logon answer puts the user's row, with the user's status, into the data set.
        /// </summary>
        private void TmrWait_Tick(object sender, EventArgs e)
        {
            S21DSet.RTUserRow user = App.DSetTALRANIA.RTUser.FindByUserID(App.DSetTALRANIA.LoginData.UserId);
            if (user == null)
            {
                if (DateTime.Now - loginSent < AnswerWait)
                    return;
                tmrWait.Stop();
                btnLogin.IsEnabled = true;
                txtStatus.Text = "No answer from the server: try again.";
                return;
            }

            tmrWait.Stop();
            App.StatusUser = user.StatusUser;
            // ProgramState becomes run before Close below, so Window_Closed does not turn it into
            // stop.
            App.ProgramState = App.eProgramState.eStRun;
            App.ExitLoginState(App.eLogonState.eStPIN);
            // The lock delay comes from the idletime setting, in minutes.
            App.paramPINIdleLogout = Properties.Settings.Default.idletime;

            MainWindow main = new MainWindow();
            // The main window is made the application's main window and shown before this one
            // closes.
            Application.Current.MainWindow = main;
            main.Show();
            Close();
        }

        private void DSetTALRANIA_OnMessage(object sender, RTMessageEventArgs e)
        {
            // A message that arrives when no logon is waiting is ignored. One that arrives during
            // the wait ends the wait and shows its text.
            if (!tmrWait.IsEnabled)
                return;
            tmrWait.Stop();
            btnLogin.IsEnabled = true;
            txtStatus.Text = e.Message;
        }

        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            // As the lock dialog, false makes the owner close the terminal. Otherwise Close leads
            // Window_Closed to set the stop state.
            if (locked)
                DialogResult = false;
            else
                Close();
        }
    }
}
