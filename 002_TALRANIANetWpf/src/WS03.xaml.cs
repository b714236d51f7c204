/*
 * Sets up six stock boards and restores them from the pipe-separated WS03Stocks setting, one field
 * per board in order OB1 to OB6. SaveStocks writes the same layout back, so the read and write
 * positions must stay in step.
 */
namespace TALRANIA.Net.Wpf
{
	using System;
	using System.Windows;
	using System.Windows.Controls;
    
	/// <summary>
	/// Interaction logic for WS03.xaml
	/// </summary>
    public partial class WS03 : UserControl
    {  
        public WS03()
        {
			this.InitializeComponent();
        }

        public void init()
        {
            OB1.InsertStockBoard();
            OB2.InsertStockBoard();
            OB3.InsertStockBoard();
            OB4.InsertStockBoard();
            OB5.InsertStockBoard();
            OB6.InsertStockBoard();

            // Each board also gets CutChangeTB after it is inserted and before its data is loaded.
            OB1.CutChangeTB();
            OB2.CutChangeTB();
            OB3.CutChangeTB();
            OB4.CutChangeTB();
            OB5.CutChangeTB();
            OB6.CutChangeTB();

            string dt = Properties.Settings.Default.WS03Stocks;

            string[] sa = dt.Split('|');

            // Six fields are needed before anything is restored. Within them, a field of three
            // characters or fewer skips only its own board.
            if (sa.Length > 5)
            {
                if (sa[0].Length > 3) OB1.GetData(sa[0]);
                if (sa[1].Length > 3) OB2.GetData(sa[1]);
                if (sa[2].Length > 3) OB3.GetData(sa[2]);
                if (sa[3].Length > 3) OB4.GetData(sa[3]);
                if (sa[4].Length > 3) OB5.GetData(sa[4]);
                if (sa[5].Length > 3) OB6.GetData(sa[5]);
            }
        }

        public void SaveStocks()
        {
            string dt = "";
            // A short or empty value still writes a pipe, so a blank board keeps the following
            // fields at their indexes. The sixth field ends without a separator, which yields
            // exactly six parts on split.
            if (OB1.GetLastStock().Length > 3) dt = OB1.GetLastStock() + "|"; else dt = dt + "|";
            if (OB2.GetLastStock().Length > 3) dt = dt + OB2.GetLastStock() + "|"; else dt = dt + "|";
            if (OB3.GetLastStock().Length > 3) dt = dt + OB3.GetLastStock() + "|"; else dt = dt + "|";
            if (OB4.GetLastStock().Length > 3) dt = dt + OB4.GetLastStock() + "|"; else dt = dt + "|";
            if (OB5.GetLastStock().Length > 3) dt = dt + OB5.GetLastStock() + "|"; else dt = dt + "|";
            if (OB6.GetLastStock().Length > 3) dt = dt + OB6.GetLastStock();

            Properties.Settings.Default.WS03Stocks = dt;
            Properties.Settings.Default.Save();
        }

    }
}
