/*
 * Notice window with a title and a message. It closes on OK, on Escape or, when asked, after three
 * seconds on a timer.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

namespace TALRANIA.Net.Wpf
{
    /// <summary>
    /// Interaction logic for NotifikasiGeneral.xaml
    /// </summary>
    public partial class NotifikasiGeneral : Window
    {
        DispatcherTimer tmrClose = new DispatcherTimer();

        public NotifikasiGeneral()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// With timer true the notice closes itself after three seconds.
        /// </summary>
        public void SetMessage(string title, string message, bool timer)
        {
            txtTitle.Text = title;
            txtMessage.Text = message;
            // Without the timer the notice stays until the user closes it.
            if (timer)
            {
                tmrClose.Interval = new TimeSpan(0, 0, 3);
                tmrClose.Tick += (s, e) => Close();
                tmrClose.Start();
            }
        }

        private void BtnOK_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
                Close();
        }

        protected override void OnClosed(EventArgs e)
        {
            // Stopping the timer keeps it from ticking again after the window was closed by hand.
            tmrClose.Stop();
            base.OnClosed(e);
        }
    }
}
