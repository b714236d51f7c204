/*
 * A confirmation dialog that shows an order's stock, price, lot, client and order ID and returns
 * the user's yes or no through DialogResult. SetMessage fills the fields and picks the title text
 * and colour from an order-type code. The OK and Cancel handlers set isClose before closing, and
 * the Deactivated handler checks that flag; any other loss of focus closes the dialog without a
 * choice. The arrow keys move focus between the two buttons and restyle them.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Input;

namespace TALRANIA.Net.Wpf
{
    /// <summary>
    /// Interaction logic for ConfirmOrder.xaml
    /// </summary>
    public partial class ConfirmOrder : Window
    {
        public ConfirmOrder()
        {
            this.InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Set on load so the dialog stays above other windows while it waits for an answer.
            this.Topmost = true;
        }

        public void SetMessage(string BuySell, string Stock, string Price,string orderLot, string ClientID, string ClientOrderID)
        {
            // "B" keeps the title and colour from the markup. Each other known code replaces the
            // title. The amend and withdraw codes also relabel the ID caption to ORDERID, and "AB"
            // keeps the markup colour. An unknown code changes nothing here but still fills the
            // fields below.
            if(BuySell == "B")
            {

            }
            else if(BuySell == "S")
            {
                theTittle.Text = "SELL CONFIRMATION";
                theTittle.Foreground = (SolidColorBrush)(new BrushConverter().ConvertFrom("#14cb00"));
            }
            else if (BuySell == "AB")
            {
                theTittle.Text = "AMEND CONFIRMATION";
                tbClientOrderID.Text = "ORDERID";
            }
            else if(BuySell == "AS")
            {
                theTittle.Text = "AMEND CONFIRMATION";
                tbClientOrderID.Text = "ORDERID";
                theTittle.Foreground = (SolidColorBrush)(new BrushConverter().ConvertFrom("#14cb00"));
            }
            else if(BuySell == "WD")
            {
                theTittle.Text = "WITHDRAW CONFIRMATION";
                tbClientOrderID.Text = "ORDERID";
                theTittle.Foreground = (SolidColorBrush)(new BrushConverter().ConvertFrom("#FFFFFF"));
            }
            else if (BuySell == "SB")
            {
                theTittle.Text = "SMART BUY CONFIRMATION";
                theTittle.Foreground = (SolidColorBrush)(new BrushConverter().ConvertFrom("#ff0000"));
            }
            else if (BuySell == "SS")
            {
                theTittle.Text = "SMART SELL CONFIRMATION";
                theTittle.Foreground = (SolidColorBrush)(new BrushConverter().ConvertFrom("#14cb00"));
            }
            else if (BuySell == "SP")
            {
                theTittle.Text = "SMART PORTFOLIO CONFIRMATION";
                theTittle.Foreground = (SolidColorBrush)(new BrushConverter().ConvertFrom("#14cb00"));
            }
            else if (BuySell == "OCO")
            {
                theTittle.Text = "ONE CANCEL OTHER CONFIRMATION";
                theTittle.Foreground = (SolidColorBrush)(new BrushConverter().ConvertFrom("#FFFFFF"));
            }

            // The values are copied as given, with no formatting or checks, whatever the code was.
            txtStock.Text = Stock;
            txtPrice.Text = Price;
            txtLot.Text = orderLot;
            txtClient.Text = ClientID;
            txtClientOrderID.Text = ClientOrderID;
        }

        /// <summary>
        /// variable to determine whether the window is closed or not yet.
        /// </summary>
        private bool isClose = false; 

        /// <summary>
        /// When this window losses focus, just close it.
        /// </summary>
        private void Window_Deactivated(object sender, System.EventArgs e)
        {
            // When the window loses focus without a button press, it closes with DialogResult
            // unset, which a modal caller reads as false. The flag stops a second Close call while
            // OK or Cancel is already closing the window.
            if(!isClose) Close();
        }

        /// <summary>
        /// yes
        /// </summary>
        private void BtnOK_Click(object sender, RoutedEventArgs e)
        {
            // The flag is set first because assigning DialogResult on a modal window already
            // begins closing it, which may raise Deactivated.
            isClose = true;
            DialogResult = true;
            Close();
        }

        /// <summary>
        /// no
        /// </summary>
        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Same order as OK, for the same reason, so Deactivated sees the flag before the close
            // starts.
            isClose = true;
            DialogResult = false;
            Close();
        }

        //when the left or right arrow key is pressed, move the focus between the buttons.
        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Left)
            {
                // Left makes OK the focused and highlighted button (larger, yellow) and resets
                // Cancel to small white. Right mirrors this, and other keys change nothing.
                btnOK.Focus();
                btnOK.FontSize = 14;
                btnOK.Foreground = (SolidColorBrush)(new BrushConverter().ConvertFrom("#ffe445"));
                btnCancel.FontSize = 10;
                btnCancel.Foreground = (SolidColorBrush)(new BrushConverter().ConvertFrom("#ffffff"));
            }
            else if(e.Key == Key.Right)
            {
                btnCancel.Focus();
                btnOK.FontSize = 10;
                btnOK.Foreground = (SolidColorBrush)(new BrushConverter().ConvertFrom("#ffffff"));
                btnCancel.FontSize = 14;
                btnCancel.Foreground = (SolidColorBrush)(new BrushConverter().ConvertFrom("#ffe445"));
            }


        }

        //when this window pressed, you can move this window.
        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove needs the left button held down, so other buttons are ignored here.
            if (e.LeftButton == MouseButtonState.Pressed)
                DragMove();
        }
    }
}
