/*
 * A user control with twelve boards, OB01 to OB12, whose chosen stocks are restored from and
 * written back to one pipe-separated application setting. init prepares every board and hides its
 * total, then splits the setting and loads each board from the part at its own position.
 * SaveStocks builds the same string from each board's last stock, so the two methods must keep the
 * same board order. The boards come from the XAML, so init can only run after the constructor's
 * InitializeComponent.
 */
using System.Data;
using System.Windows;
using System.Windows.Controls;
using TALRANIA.Net.Wpf;

namespace TALRANIA.Net.Wpf
{
    /// <summary>
    /// Interaction logic for WS04.xaml
    /// </summary>
    public partial class WS04 : UserControl
    {
        public WS04()
        {
            InitializeComponent();
        }
        public void init()
        {
            // Every board is prepared and has its total hidden before any board loads data.
            OB01.InsertStockBoard();
            OB02.InsertStockBoard();
            OB03.InsertStockBoard();
            OB04.InsertStockBoard();
            OB05.InsertStockBoard();
            OB06.InsertStockBoard();
            OB07.InsertStockBoard();
            OB08.InsertStockBoard();
            OB09.InsertStockBoard();
            OB10.InsertStockBoard();
            OB11.InsertStockBoard();
            OB12.InsertStockBoard();
            OB01.HideTotal();
            OB02.HideTotal();
            OB03.HideTotal();
            OB04.HideTotal();
            OB05.HideTotal();
            OB06.HideTotal();
            OB07.HideTotal();
            OB08.HideTotal();
            OB09.HideTotal();
            OB10.HideTotal();
            OB11.HideTotal();
            OB12.HideTotal();
            string Stocks = TALRANIA.Net.Wpf.Properties.Settings.Default.WS04Stocks;
            string[] Aset = Stocks.Split('|');
            // At least twelve parts are required, or no board loads at all; an empty setting
            // splits into one empty part and is skipped.
            if (Aset.Length > 11)
            {
                // Part 0 goes to OB01, part 1 to OB02, and so on, matching the order SaveStocks
                // writes. Parts of three characters or fewer are left unloaded.
                if (Aset[0].Length > 3) OB01.GetData(Aset[0]);
                if (Aset[1].Length > 3) OB02.GetData(Aset[1]);
                if (Aset[2].Length > 3) OB03.GetData(Aset[2]);
                if (Aset[3].Length > 3) OB04.GetData(Aset[3]);
                if (Aset[4].Length > 3) OB05.GetData(Aset[4]);
                if (Aset[5].Length > 3) OB06.GetData(Aset[5]);
                if (Aset[6].Length > 3) OB07.GetData(Aset[6]);
                if (Aset[7].Length > 3) OB08.GetData(Aset[7]);
                if (Aset[8].Length > 3) OB09.GetData(Aset[8]);
                if (Aset[9].Length > 3) OB10.GetData(Aset[9]);
                if (Aset[10].Length > 3) OB11.GetData(Aset[10]);
                if (Aset[11].Length > 3) OB12.GetData(Aset[11]);
            }
        }
        public void SaveStocks()
        {
            // A board with a name of three characters or fewer keeps its place as an empty part.
            string Stocks = "";
            // Assigning here rather than appending gives the same result, since Stocks is still
            // empty.
            if (OB01.GetLastStock().Length > 3) Stocks = OB01.GetLastStock() + "|"; else Stocks = Stocks + "|";
            if (OB02.GetLastStock().Length > 3) Stocks = Stocks + OB02.GetLastStock() + "|"; else Stocks = Stocks + "|";
            if (OB03.GetLastStock().Length > 3) Stocks = Stocks + OB03.GetLastStock() + "|"; else Stocks = Stocks + "|";
            if (OB04.GetLastStock().Length > 3) Stocks = Stocks + OB04.GetLastStock() + "|"; else Stocks = Stocks + "|";
            if (OB05.GetLastStock().Length > 3) Stocks = Stocks + OB05.GetLastStock() + "|"; else Stocks = Stocks + "|";
            if (OB06.GetLastStock().Length > 3) Stocks = Stocks + OB06.GetLastStock() + "|"; else Stocks = Stocks + "|";
            if (OB07.GetLastStock().Length > 3) Stocks = Stocks + OB07.GetLastStock() + "|"; else Stocks = Stocks + "|";
            if (OB08.GetLastStock().Length > 3) Stocks = Stocks + OB08.GetLastStock() + "|"; else Stocks = Stocks + "|";
            if (OB09.GetLastStock().Length > 3) Stocks = Stocks + OB09.GetLastStock() + "|"; else Stocks = Stocks + "|";
            if (OB10.GetLastStock().Length > 3) Stocks = Stocks + OB10.GetLastStock() + "|"; else Stocks = Stocks + "|";
            if (OB11.GetLastStock().Length > 3) Stocks = Stocks + OB11.GetLastStock() + "|"; else Stocks = Stocks + "|";
            // OB12 adds no trailing separator, so the string always has eleven separators and
            // twelve parts. With only OB01 holding "ABCD", the result is "ABCD" followed by eleven
            // pipes, which init accepts.
            if (OB12.GetLastStock().Length > 3) Stocks = Stocks + OB12.GetLastStock();
            TALRANIA.Net.Wpf.Properties.Settings.Default.WS04Stocks = Stocks;
            // Saving persists the setting so that the next init reads these stocks.
            TALRANIA.Net.Wpf.Properties.Settings.Default.Save();
        }
    }
}
