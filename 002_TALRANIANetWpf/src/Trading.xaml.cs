using System.Windows;
using System.Windows.Controls;

namespace TALRANIA.Net.Wpf
{
    /// <summary>
    /// Interaction logic for Trader.xaml
    /// </summary>
    public partial class Trader : UserControl
    {
        public Trader()
        {
            // Loads the markup layout; without this call the panel renders empty.
            this.InitializeComponent();
        }
    }
}
