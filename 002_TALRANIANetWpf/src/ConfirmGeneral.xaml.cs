using System.ComponentModel;
using System.Windows;

namespace TALRANIA.Net.Wpf
{
    /// <summary>
    /// Interaction logic for ConfirmGeneral.xaml
    /// </summary>
    public partial class ConfirmGeneral : Window
    {
        /// <summary>
        /// Yes/No question; ShowDialog gives true only for YES, and false however else it closes.
        /// </summary>
        public ConfirmGeneral()
        {
            this.InitializeComponent();
        }

        public void SetMessage(string title, string message)
        {
            txtTitle.Text = title;
            txtMessage.Text = message;
        }

        private void BtnYes_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        private void BtnNo_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            if (DialogResult == null)
                DialogResult = false;
        }
    }
}
