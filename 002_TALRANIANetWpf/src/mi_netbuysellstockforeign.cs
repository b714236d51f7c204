/*
 * Fetches and displays a broker-by-broker trade summary for the stock chosen in a combo box. The
 * combo box is filled from the shared Stock table on load; a selection change posts a request with
 * type "F" covering today, and the Result callback binds the array to the grid. Header clicks
 * choose a column index from 0 to 11 and sort, toggling direction each time.
 */
using System;
using System.Linq;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace TALRANIA.Net.Wpf
{
	public partial class MI_NetBuySellStockForeign : Window
	{
		/// <summary>
		/// Toggled on every header click regardless of column; true means ascending.
		/// </summary>
		bool Sort = false;
		public MI_NetBuySellStockForeign()
		{
			InitializeComponent();
		}
		#region " Form Method "
		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			// The combo mirrors Stock row for row, which the selection handler relies on when it
			// reads Stock[SelectedIndex].
			int StockCount = App.DSetTALRANIA.Stock.Count;
			for (int i = 0; i < StockCount; i++)
				cboStockID.Items.Add(App.DSetTALRANIA.Stock[i].StockID);
			if (cboStockID.Items.Count > 0)
				cboStockID.Text = "AALI";
		}
		private void Window_Unloaded(object sender, RoutedEventArgs e)
		{
		}
		private void Window_Deactivated(object sender, EventArgs e)
		{
		}
		private void Window_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
		{
			if (e.LeftButton == System.Windows.Input.MouseButtonState.Pressed)
				DragMove();
		}
		#endregion
		#region " Control Method "
		private void CboStockID_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
		{
			// Skips the request when no stock text is shown.
			if (string.IsNullOrEmpty(cboStockID.Text)) return;
			string StockCode = App.DSetTALRANIA.Stock[cboStockID.SelectedIndex].StockID;
			if (StockCode.Contains("-R"))
				StockCode = StockCode + "TN";
			try
			{
				string Request = "{\"stockId\": \"" + StockCode + "\",\"type\": \"F\",\"dateFrom\": \"" + System.DateTime.Now.ToString("yyyy-MM-dd") + "\",\"dateTo\": \"" + System.DateTime.Now.ToString("yyyy-MM-dd") + "\",\"version\": \"1\"}";
				Intraday.HttpWebRequestState<Intraday.TradeSummary[]> http = new Intraday.HttpWebRequestState<Intraday.TradeSummary[]>();
				// Result receives the TradeSummary array; exceptions from building or starting the
				// request are swallowed by the empty catch.
				http.StartRequestJson(Intraday.Server + "TradeSummaryByBroker", Result, "POST", Request, "application/json");
			} catch { }
		}
		#endregion
		#region " Request Result "
		void Result(Intraday.TradeSummary[] data)
		{
			// Leaves existing rows untouched when no data comes back.
			if (data != null)
				theGrid.ItemsSource = data;
		}
		#endregion
		#region " Sort Column "
		private void Stock_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			TextBlock sS = (TextBlock)sender;
			switch (sS.Text)
			{
				case "Broker": { Sorting(0); return; }
				case "B.Freq": { Sorting(1); return; }
				case "B.Vol": { Sorting(2); return; }
				case "B.Val": { Sorting(3); return; }
				case "B.Avg": { Sorting(4); return; }
				case "S.Freq": { Sorting(5); return; }
				case "S.Vol": { Sorting(6); return; }
				case "S.Val": { Sorting(7); return; }
				case "S.Avg": { Sorting(8); return; }
				case "Net Vol": { Sorting(9); return; }
				case "Net Val": { Sorting(10); return; }
				case "Net Avg": { Sorting(11); return; }
				default: return;
			}
		}
		private void Sorting(int Col)
		{
			// For example, clicking Broker then B.Vol sorts column 0 ascending, then column 2
			// descending.
			Sort = !Sort;
			if (Sort)
				App.SortDataGrid(theGrid, Col, System.ComponentModel.ListSortDirection.Ascending);
			else
				App.SortDataGrid(theGrid, Col, System.ComponentModel.ListSortDirection.Descending);
		}
		#endregion
	}
}
