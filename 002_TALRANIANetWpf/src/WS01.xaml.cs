/*
 * Sets up four stock boards, OB1 to OB4, and fills each from its own saved setting. SaveStocks
 * reads each board's last stock back into those settings and persists them, so the boards reopen
 * on the same stocks.
 */
namespace TALRANIA.Net.Wpf
{
	using System.Windows;
	using System.Windows.Controls;
    
	/// <summary>
	/// Interaction logic for WS01.xaml
	/// </summary>
    public partial class WS01 : UserControl
    {  
        public WS01()
        {
			this.InitializeComponent();
        }

        public void init()
        {
            OB1.InsertStockBoard();
            OB2.InsertStockBoard();
            OB3.InsertStockBoard();
            OB4.InsertStockBoard();

            // Every board has InsertStockBoard called before any GetData call. Each board then
            // reads a separate setting, LastStock_OB1 to LastStock_OB4.
            OB1.GetData(Properties.Settings.Default.LastStock_OB1);
            OB2.GetData(Properties.Settings.Default.LastStock_OB2);
            OB3.GetData(Properties.Settings.Default.LastStock_OB3);
            OB4.GetData(Properties.Settings.Default.LastStock_OB4);


        }

        public void SaveStocks()
        {
            // A last stock of three characters or fewer leaves that board's setting untouched, so
            // the earlier value is kept. Save then persists all four settings together.
            if (OB1.GetLastStock().Length > 3) Properties.Settings.Default.LastStock_OB1 = OB1.GetLastStock();
            if (OB2.GetLastStock().Length > 3) Properties.Settings.Default.LastStock_OB2 = OB2.GetLastStock();
            if (OB3.GetLastStock().Length > 3) Properties.Settings.Default.LastStock_OB3 = OB3.GetLastStock();
            if (OB4.GetLastStock().Length > 3) Properties.Settings.Default.LastStock_OB4 = OB4.GetLastStock();

            Properties.Settings.Default.Save();
        }
    }
}
