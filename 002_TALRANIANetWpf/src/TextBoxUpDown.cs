/*
 * An integer spinner that keeps a non-negative Value in step with its text box. The buttons step
 * the value by one, and typing a parsable number sets it.
 */
using System.Windows;
using System.Windows.Controls;

namespace TALRANIA.Net.Wpf
{
    /// <summary>
    /// Interaction logic for TextBoxUpDown.xaml
    /// </summary>
    public partial class TextBoxUpDown : UserControl
    {
        private int _Value = 0;

        public TextBoxUpDown()
        {
            InitializeComponent();
        }

        public int Value
        {
            get { return _Value; }
            // Zero and negative values are stored as 0, so typing -5 ends with Value 0 and the box
            // showing "0".
            set
            {
                if (value > 0)
                    _Value = value;
                else
                    _Value = 0;
                txtNum.Text = _Value.ToString();
            }
        }

        private void btnUp_Click(object sender, RoutedEventArgs e)
        {
            Value++;
        }

        private void btnDown_Click(object sender, RoutedEventArgs e)
        {
            if (Value > 0)
                Value--;
        }

        private void txtNum_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Guards against TextChanged firing before txtNum is assigned.
            if (txtNum == null)
                return;

            // Text that does not parse as an integer leaves Value unchanged.
            if (int.TryParse(txtNum.Text, out int v))
                Value = v;
        }
    }
}
