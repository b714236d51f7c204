/*
 * Code-behind for a window whose constructor only loads its XAML-defined layout and adds no
 * behavior.
 */
using Newtonsoft.Json;
using System.Windows;
using System.Windows.Controls;

namespace TALRANIA.Net.Wpf
{
    /// <summary>
    /// Interaction logic for MI_OrderDetail.xaml
    /// </summary>
    public partial class MI_OrderDetail : Window
    {
        public MI_OrderDetail()
        {
            InitializeComponent();
        }
    }
}
