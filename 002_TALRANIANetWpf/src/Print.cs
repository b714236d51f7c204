/*
 * Builds HTML reports from the shared in-memory data set App.DSetTALRANIA and launches each
 * finished file. There are three reports: a trade list grouped by client, a list of all orders,
 * and one client's portfolio. Each public print method deletes its previous output file, writes
 * the page line by line through DoWrite, closes the writer and passes the path to Process.Start;
 * on an exception it only logs to the console. In the trade list, printTradeList finds the clients
 * that have trades and walks each client's buy orders, then sell orders. For each order it asks
 * SelectTradeByMarketOrderID to write merged trade lines and return the traded amount, which it
 * totals per client and for the whole report.
 */
using System;
using System.IO;
using TALRANIA.Net.Data;

namespace TALRANIA.Net.Wpf
{
/// <summary>
/// Its only state is the trade-list row counter; each public method produces one complete report
/// file on its own.
/// </summary>
internal class Print
{
	/// <summary>
	/// Running row number for the trade list. It is shared by every SelectTradeByMarketOrderID call
	/// within one report, so numbering continues across clients and across buy and sell sections.
	/// printTradeList sets it to 0 before the first client.
	/// </summary>
	int autoNo=0;
	/// <summary>
	/// Writes PrintTradeList.html. It has the company header, then for each client with trades a
	/// table of buy lines followed by sell lines and a Buy/Sell/Total summary, then overall Total
	/// Buy, Total Sell and Grand Total. Amounts come from RT_Trade Amount values, not from order
	/// prices.
	/// </summary>
	public void printTradeList()
	{
		// Relative path, so the file is written to the process's current working directory.
		string OutputFile = @"PrintTradeList.html";
		
		// The old file is removed because FileMode.OpenOrCreate does not truncate; a shorter new
		// report written over a longer old one would otherwise keep the old tail.
		if (File.Exists(OutputFile))
		{
			File.Delete(OutputFile);
		}

		FileStream fs = null;
		try 
		{
			fs = new FileStream(OutputFile, FileMode.OpenOrCreate, FileAccess.Write);

			TextWriter writer = new StreamWriter(fs);

			// Leaves an outer table row and cell open; the closing tags written after the client
			// loop end them.
			PrintHeaderCompany(writer);

			// Orders sorted by client then stock. Each client pass below rescans this whole array,
			// so buy and sell lines within a client follow this sort.
			S21DSet.OrderRow[] drOrder = (S21DSet.OrderRow[])App.DSetTALRANIA.Order.Select("OrderID>0","ClientID,StockID ASC");
			autoNo=0;
		
			// Clients are taken from trades, not orders, so a client with orders but no trade rows
			// gets no section. Because the rows are sorted by ClientID, the list built below holds
			// each ID once, in ClientID order.
			S21DSet.RT_TradeRow[] dr = (S21DSet.RT_TradeRow[])App.DSetTALRANIA.RT_Trade.Select("MarketOrderID>0","ClientID,StockID ASC");  
			System.Collections.Generic.List<string> ClientIDarray=new System.Collections.Generic.List<string>();
			foreach(S21DSet.RT_TradeRow row in dr) 
			{ 
				if(ClientIDarray.Contains(row.ClientID)) 
					continue; 

				ClientIDarray.Add(row.ClientID);
			}
			
			double TotBuy=0;
			double TotSell=0;
			double TotalBuy=0;
			double TotalSell=0;
			double GrandTotal=0;

			for(int i=0;i<ClientIDarray.Count;i++)
			{
				PrintHeaderClientID(writer, ClientIDarray[i]);
				for (int j = 0; j < drOrder.Length; j++) 
				{
					if (drOrder[j].ClientID != ClientIDarray[i])
						continue;

					// Only "B" orders are summed in this loop and only "S" orders in the next, so
					// any other BuySell value is left out of the report.
					if (drOrder[j].BuySell != "B")
						continue;

					// Orders with no done lot are skipped. For the rest, every trade row sharing
					// the order's MarketOrderID is written and its Amount added.
					if (drOrder[j].DoneLot > 0)
					{
						TotBuy += SelectTradeByMarketOrderID(writer,drOrder[j].MarketOrderID);
					}
				}

				// A spacer row between buy and sell lines appears only when the buy amount is
				// above 0.
				if(TotBuy>0)
					DoWrite("<tr><td><br></td></tr>", writer);

				for (int j = 0; j < drOrder.Length; j++) 
				{
					if (drOrder[j].ClientID != ClientIDarray[i])
						continue;

					if (drOrder[j].BuySell != "S")
						continue;

					if (drOrder[j].DoneLot > 0)
					{
						TotSell += SelectTradeByMarketOrderID(writer,drOrder[j].MarketOrderID);
					}
				}
				DoWrite("<tr><td style='font-size: 1px' colspan='13'><hr></td></tr>", writer);

				// Per-client summary. Total is Buy plus Sell: buys of 1,500,000 and sells of
				// 700,000 show Total 2,200,000. The "#,##0" format rounds to whole units with
				// group separators.
				DoWrite("<table border='0' width='100%'>", writer);
				DoWrite("<tr>", writer);
				DoWrite("<td width='25%' style='font-size: 12px; font-weight: bold'>Buy : </td>", writer);
				DoWrite("<td width='75%' style='font-size: 12px;'>" +TotBuy.ToString("#,##0")+ "</td>", writer);
				DoWrite("</tr><tr>", writer);
				DoWrite("<td style='font-size: 12px; font-weight: bold'>Sell : </td>", writer);
				DoWrite("<td style='font-size: 12px;'>" +TotSell.ToString("#,##0")+ "</td>", writer);
				DoWrite("</tr><tr>", writer);
				DoWrite("<td style='font-size: 12px; font-weight: bold'>Total : </td>", writer);
				DoWrite("<td style='font-size: 12px;'>" +(TotBuy+TotSell).ToString("#,##0")+ "</td>", writer);
				DoWrite("</tr>", writer);
				DoWrite("</table>", writer);

				// Per-client sums roll into the report totals and are reset, so the next client
				// starts at 0.
				TotalBuy+=TotBuy;
				TotalSell+=TotSell;
				TotBuy=0;
				TotSell=0;
			}
			// These closing tags end the row and cell left open by PrintHeaderCompany.
			DoWrite("<tr><td style='font-size: 1px' colspan='13'><hr></td></tr>", writer);
			DoWrite("</table>", writer);
			DoWrite("</td></tr>", writer);
			DoWrite("</table>", writer);
			GrandTotal=TotBuy+TotSell;
			
			DoWrite("<table border='0' width='100%'>", writer);
			DoWrite("<tr>", writer);
			DoWrite("<td width='25%' style='font-size: 12px; font-weight: bold'>Total Buy : </td>", writer);
			DoWrite("<td width='75%' style='font-size: 12px;'>" +TotalBuy.ToString("#,##0")+ "</td>", writer);
			DoWrite("</tr><tr>", writer);
			DoWrite("<td style='font-size: 12px; font-weight: bold'>Total Sell : </td>", writer);
			DoWrite("<td style='font-size: 12px;'>" +TotalSell.ToString("#,##0")+ "</td>", writer);
			DoWrite("</tr><tr>", writer);
			DoWrite("<td style='font-size: 12px; font-weight: bold'>Grand Total : </td>", writer);
			// Grand Total is computed here from the report totals TotalBuy and TotalSell.
			DoWrite("<td style='font-size: 12px;'>" +(TotalBuy+TotalSell).ToString("#,##0")+ "</td>", writer);
			DoWrite("</tr>", writer);
			DoWrite("</table>", writer);

			
			DoWrite("</BODY>", writer);
			DoWrite("</HTML>", writer);

			// Closing the writer also closes fs. Setting fs to null keeps the catch block from
			// closing it a second time.
			writer.Close();
			fs = null;

			// Launches the finished file through Process.Start. If this throws, the catch block
			// only logs it, and the file is already complete.
			System.Diagnostics.Process.Start(OutputFile);
		}
		catch (Exception ea)
		{
			// Errors only go to the console. The file may be left partly written; it is closed
			// and not opened.
			Console.WriteLine("Exception GenerateCode = " + ea);
			if (fs != null)
				fs.Close();
			fs = null;
		}
	}



	/// <summary>
	/// Writes the trade lines of one market order into the current client table and returns the sum
	/// of Amount over every matching RT_Trade row. With no matching rows it writes nothing and
	/// returns 0. Rows are read in the order Select returns them. Only consecutive trades at the
	/// same price are merged, so a price that returns after another price starts a new line.
	/// </summary>
	private double SelectTradeByMarketOrderID(TextWriter writer, string MarketOrderID)
	{
		string ClientID = "";
		string StockID = "";
		string BuySell = "";
		string EntryTime = "";
		string MatchTime = "";
		string strOrderID = "";
		string MarketOrderIDtrd = "";
		string CounterPartBrokerID = "";
		S21DSet.RT_TradeRow[] dr = (S21DSet.RT_TradeRow[])App.DSetTALRANIA.RT_Trade.Select("MarketOrderID = " + MarketOrderID);  

		double Amount = 0;
		double Matchlot=0;
		double MatchTrdPrice=0;
		if (dr != null && dr.Length > 0)
		{
			for (int j = 0; j < dr.Length; j++) 
			{
				// Amount is summed over every trade, whether or not its lot is merged into the
				// pending line.
				Amount += dr[j].Amount;

				// An empty ClientID means no line is pending yet, so the first row loads all
				// pending-line fields.
				if (ClientID == "")
				{
					ClientID = dr[j].ClientID;
					StockID = dr[j].StockID;
					BuySell = dr[j].BuySell;
					MatchTrdPrice = dr[j].TradePrice;
					Matchlot = dr[j].TradeLot;
					EntryTime = dr[j].OrderTime;
					MatchTime = dr[j].TradeTime;
					strOrderID = dr[j].OrderID.ToString("N0");
					MarketOrderIDtrd = dr[j].MarketOrderID;
					CounterPartBrokerID = dr[j].CounterPartBrokerID;
				}
				else
				{
					// A trade at a different price adds nothing here; it is loaded as the new
					// pending line once the current one is written.
					if (MatchTrdPrice == dr[j].TradePrice)
					{
						Matchlot += dr[j].TradeLot;
					}
				}
				// Trades for one market order are merged into display lines by price. A line is
				// written on the last trade or when the price changes, and both on a last trade at
				// a new price. For example, two trades at 100 with lots 2 and 3 give one line:
				// price 100, lot 5.
				int lines = (MatchTrdPrice != dr[j].TradePrice ? 1 : 0) + (j == (dr.Length-1) ? 1 : 0);
				// Each pass writes the pending line and then loads the current row as the new
				// pending line. Trace: pending price 100 lot 5, and the last trade is at 105 lot
				// 4, so lines = 2. Pass one writes 100/5 and loads 105/4; pass two writes 105/4.
				for (; lines > 0; lines--)
				{
					autoNo++;
					DoWrite("<tr>", writer);
					DoWrite("<td style='font-size: 12px;'>" +autoNo.ToString()+ "</td>", writer);
					DoWrite("<td style='font-size: 12px;'>" +ClientID+ "</td>", writer);
					DoWrite("<td style='font-size: 12px;'>" +StockID+ "</td>", writer);
					DoWrite("<td style='font-size: 12px;'>" +BuySell+ "</td>", writer);
					DoWrite("<td style='font-size: 12px;'>" +MatchTrdPrice.ToString("N0")+ "</td>", writer);
					// Lot and Done Lot both show the merged lot.
					DoWrite("<td style='font-size: 12px;'>" +Matchlot.ToString("N0")+ "</td>", writer);
					DoWrite("<td style='font-size: 12px;'>" +Matchlot.ToString("N0")+ "</td>", writer);
					// The status column always holds the fixed value M.
					DoWrite("<td style='font-size: 12px;'>" +"M"+ "</td>", writer);
					DoWrite("<td style='font-size: 12px;'>" +EntryTime+ "</td>", writer);
					DoWrite("<td style='font-size: 12px;'>" +MatchTime+ "</td>", writer);
					DoWrite("<td style='font-size: 12px;'>" +strOrderID+ "</td>", writer);
					DoWrite("<td style='font-size: 12px;'>" +MarketOrderIDtrd+ "</td>", writer);
					DoWrite("<td style='font-size: 12px;'>" +CounterPartBrokerID+ "</td>", writer);
					DoWrite("</tr>", writer);

					// After a price change that is not the last trade, this reload makes the
					// current row the pending line that later same-price trades add to.
					ClientID = dr[j].ClientID;
					StockID = dr[j].StockID;
					BuySell = dr[j].BuySell;
					MatchTrdPrice = dr[j].TradePrice;
					Matchlot = dr[j].TradeLot;
					EntryTime = dr[j].OrderTime;
					MatchTime = dr[j].TradeTime;
					strOrderID = dr[j].OrderID.ToString("N0");
					MarketOrderIDtrd = dr[j].MarketOrderID;
					CounterPartBrokerID = dr[j].CounterPartBrokerID;
				}
			}
		}

		// printTradeList adds the returned amount to TotBuy or TotSell.
		return Amount;
	}


	/// <summary>
	/// Starts the HTML document and writes the company block, including the current local time
	/// formatted as dd MMM yyyy - HH:mm:ss. The month name follows the current culture. It ends
	/// with an open row and a two-column cell that the caller must close after writing its content.
	/// </summary>
	private void PrintHeaderCompany(TextWriter writer) 
	{
		DoWrite("<HTML><HEAD><TITLE>", writer);
		DoWrite("TradeList Listing", writer);
		DoWrite("</TITLE></HEAD>", writer);
		DoWrite("<BODY style='font-size: 12pt'>", writer);

		DoWrite("<table border='0' width='100%'>", writer);
		DoWrite("<tr>", writer);
		DoWrite("<td width='50%'>&nbsp;<b><font size='4'>AOnline</font></b></td>", writer);
		DoWrite("<td width='50%' rowspan='2' align='right'><b><font size='7'>TRADE LIST</font></b></td>", writer);
		DoWrite("</tr>", writer);
		DoWrite("<tr>", writer);
		DoWrite("<td width='50%'><b><font size='4'>&nbsp;PT. EXAMPLE SECURITIES</font></b></td>", writer);
		DoWrite("</tr>", writer);
		
		DoWrite("<tr>", writer);
		DoWrite("<td width='50%'>&nbsp;Example Tower 3rd floor</td>", writer);
		DoWrite("<td width='50%' align='right' style='font-size: 12px; font-weight: bold'>" +DateTime.Now.ToString("dd MMM yyyy - HH:mm:ss") + "</td>", writer);
		DoWrite("</tr>", writer);

		DoWrite("<tr>", writer);
		DoWrite("<td width='50%'>&nbsp;Jl. Contoh Raya No. 1</td>", writer);
		DoWrite("<td width='50%'>&nbsp;</td>", writer);
		DoWrite("</tr>", writer);
		DoWrite("<tr>", writer);
		DoWrite("<td width='50%'>&nbsp;Jakarta 10000 Indonesia</td>", writer);
		DoWrite("<td width='50%'>&nbsp;</td>", writer);
		DoWrite("</tr>", writer);
		DoWrite("<tr>", writer);
		DoWrite("<td width='50%'>&nbsp;Tel.&nbsp; : +62-21-555 0100</td>", writer);
		DoWrite("<td width='50%'>&nbsp;</td>", writer);
		DoWrite("</tr>", writer);
		DoWrite("<tr>", writer);
		DoWrite("<td width='50%'>&nbsp;Fax. : +62-21-555 0199</td>", writer);
		DoWrite("<td width='50%'>&nbsp;</td>", writer);
		DoWrite("</tr>", writer);
		DoWrite("<tr>", writer);
		DoWrite("<td width='100%' colspan='2' align='right' style='font-size: 10px; font-face:arial;font-weight:bold'>Draft Only</td>", writer);
		DoWrite("</tr>", writer);
		DoWrite("<tr>", writer);
		DoWrite("<td width='100%' colspan='2'>", writer);
	}

	/// <summary>
	/// Writes a client ID row, then opens a cell and a nested 13-column table with the trade-line
	/// headings between two horizontal rules. The trade lines written next go into that nested
	/// table.
	/// </summary>
	private void PrintHeaderClientID(TextWriter writer, string ClientID) 
	{
		DoWrite("<tr><td><br></td></tr>", writer);
		DoWrite("<tr>", writer);
		DoWrite("<td width='50%'>&nbsp;Client ID&nbsp; : " +ClientID+"</td>", writer);
		DoWrite("</tr>", writer);
		DoWrite("<tr>", writer);
		DoWrite("<td width='100%' colspan='2'>", writer);
		DoWrite("<table border='0' width='100%'>", writer);
		DoWrite("<tr>", writer);
		DoWrite("<td style='font-size: 1px' colspan='13'><hr></td>", writer);
		DoWrite("</tr>", writer);
		DoWrite("<tr>", writer);
		DoWrite("<td style='font-size: 12px; font-weight: bold'>No.</td>", writer);
		DoWrite("<td style='font-size: 12px; font-weight: bold'>Client ID</td>", writer);
		DoWrite("<td style='font-size: 12px; font-weight: bold'>Stock</td>", writer);
		DoWrite("<td style='font-size: 12px; font-weight: bold'>B/S</td>", writer);
		DoWrite("<td style='font-size: 12px; font-weight: bold'>Price</td>", writer);
		DoWrite("<td style='font-size: 12px; font-weight: bold'>Lot</td>", writer);
		DoWrite("<td style='font-size: 12px; font-weight: bold'>Done Lot</td>", writer);
		DoWrite("<td style='font-size: 12px; font-weight: bold'>Sts</td>", writer);
		DoWrite("<td style='font-size: 12px; font-weight: bold'>Entry Time</td>", writer);
		DoWrite("<td style='font-size: 12px; font-weight: bold'>Match Time</td>", writer);
		DoWrite("<td style='font-size: 12px; font-weight: bold'>OrderID</td>", writer);
		DoWrite("<td style='font-size: 12px; font-weight: bold'>Mrkt OrderID</td>", writer);
		DoWrite("<td style='font-size: 12px; font-weight: bold'>Counter Part</td>", writer);
		DoWrite("</tr>", writer);
		DoWrite("<tr>", writer);
		DoWrite("<td style='font-size: 1px' colspan='13'><hr></td>", writer);
		DoWrite("</tr>", writer);
		DoWrite("</tr>", writer);

	}

	/// <summary>
	/// Writes PrintAllOrder.html, listing every order with OrderID above 0, sorted by client, stock
	/// and entry time. Rows are numbered from 1 across the whole list, with a horizontal rule
	/// between clients. The company header is written inline here and in printPortfolio, separately
	/// from PrintHeaderCompany, so a header change has to be made in all three places.
	/// </summary>
	public void printAllOrder()
	{
		string OutputFile = @"PrintAllOrder.html";

		// Same delete-before-create handling as the trade list, for the same truncation reason.
		if (File.Exists(OutputFile))
		{
			File.Delete(OutputFile);
		}

		FileStream fs = null;
		try 
		{
			fs = new FileStream(OutputFile, FileMode.OpenOrCreate, FileAccess.Write);

			TextWriter writer = new StreamWriter(fs);
			
			DoWrite("<HTML><HEAD><TITLE>", writer);
			DoWrite("All Order Listing", writer);
			DoWrite("</TITLE></HEAD>", writer);
			DoWrite("<BODY style='font-size: 12pt'>", writer);

			DoWrite("<table border='0' width='100%'>", writer);
			DoWrite("<tr>", writer);
			DoWrite("<td width='50%'>&nbsp;<b><font size='4'>AOnline</font></b></td>", writer);
			DoWrite("<td width='50%' rowspan='2' align='right'><b><font size='7'>ORDER LIST</font></b></td>", writer);
			DoWrite("</tr>", writer);
			DoWrite("<tr>", writer);
			DoWrite("<td width='50%'><b><font size='4'>&nbsp;PT. EXAMPLE SECURITIES</font></b></td>", writer);
			DoWrite("</tr>", writer);
		
			DoWrite("<tr>", writer);
			DoWrite("<td width='50%'>&nbsp;Example Tower 3rd floor</td>", writer);
			DoWrite("<td width='50%' align='right' style='font-size: 12px; font-weight: bold'>" +DateTime.Now.ToString("dd MMM yyyy - HH:mm:ss") + "</td>", writer);
			DoWrite("</tr>", writer);

			DoWrite("<tr>", writer);
			DoWrite("<td width='50%'>&nbsp;Jl. Contoh Raya No. 1</td>", writer);
			DoWrite("<td width='50%'>&nbsp;</td>", writer);
			DoWrite("</tr>", writer);
			DoWrite("<tr>", writer);
			DoWrite("<td width='50%'>&nbsp;Jakarta 10000 Indonesia</td>", writer);
			DoWrite("<td width='50%'>&nbsp;</td>", writer);
			DoWrite("</tr>", writer);
			DoWrite("<tr>", writer);
			DoWrite("<td width='50%'>&nbsp;Tel.&nbsp; : +62-21-555 0100</td>", writer);
			DoWrite("<td width='50%'>&nbsp;</td>", writer);
			DoWrite("</tr>", writer);
			DoWrite("<tr>", writer);
			DoWrite("<td width='50%'>&nbsp;Fax. : +62-21-555 0199</td>", writer);
			DoWrite("<td width='50%'>&nbsp;</td>", writer);
			DoWrite("</tr>", writer);
			DoWrite("<tr>", writer);
			DoWrite("<td width='100%' colspan='2' align='right' style='font-size: 10px; font-face:arial;font-weight:bold'>Draft Only</td>", writer);
			DoWrite("</tr>", writer);
			DoWrite("<tr>", writer);
			DoWrite("<td width='100%' colspan='2'>", writer);

			DoWrite("<table border='0' width='100%'><tr>", writer);
			DoWrite("<td style='font-size: 1px' colspan='13'><hr></td></tr><tr>", writer);
			DoWrite("<td style='font-size: 12px; font-weight: bold'>No.</td>", writer);
			DoWrite("<td style='font-size: 12px; font-weight: bold'>Client ID</td>", writer);
			DoWrite("<td style='font-size: 12px; font-weight: bold'>Stock</td>", writer);
			DoWrite("<td style='font-size: 12px; font-weight: bold'>B/S</td>", writer);
			DoWrite("<td style='font-size: 12px; font-weight: bold'>Price</td>", writer);
			DoWrite("<td style='font-size: 12px; font-weight: bold'>Lot</td>", writer);
			DoWrite("<td style='font-size: 12px; font-weight: bold'>Sts</td>", writer);
			DoWrite("<td style='font-size: 12px; font-weight: bold'>Outs Lot</td>", writer);
			DoWrite("<td style='font-size: 12px; font-weight: bold'>Done Lot</td>", writer);
			DoWrite("<td style='font-size: 12px; font-weight: bold'>Entry Time</td>", writer);
			DoWrite("<td style='font-size: 12px; font-weight: bold'>Match Time</td>", writer);
			DoWrite("<td style='font-size: 12px; font-weight: bold'>OrderID</td>", writer);
			DoWrite("<td style='font-size: 12px; font-weight: bold'>Mrkt OrderID</td>", writer);
			DoWrite("</tr><tr><td style='font-size: 1px' colspan='13'><hr></td>", writer);
			DoWrite("</tr>", writer);

			// Unlike the trade list, orders with no done lot are listed too.
			S21DSet.OrderRow[] drOrder = (S21DSet.OrderRow[])App.DSetTALRANIA.Order.Select("OrderID > 0","ClientID,StockID,EntryTime ASC");
			int intCount=0;
			string clientId = "";
			for (int j = 0; j < drOrder.Length; j++) 
			{
				// The first row only records its client. A rule is written when a later row's
				// client differs, so none appears before the first client.
				if (clientId == "")
				{
					clientId = drOrder[j].ClientID;
				}
				else if (clientId != drOrder[j].ClientID)
				{
					DoWrite("</tr><tr><td style='font-size: 1px' colspan='13'><hr></td>", writer);
					DoWrite("</tr>", writer);
					clientId = drOrder[j].ClientID;
				}

				// intCount is never reset between clients, so numbering runs through the whole
				// list.
				intCount++;
				DoWrite("<td style='font-size: 12px;'>" +intCount.ToString()+ "</td>", writer);
				DoWrite("<td style='font-size: 12px;'>" +drOrder[j].ClientID+ "</td>", writer);
				DoWrite("<td style='font-size: 12px;'>" +drOrder[j].StockID+ "</td>", writer);
				DoWrite("<td style='font-size: 12px;'>" +drOrder[j].BuySell+ "</td>", writer);
				// Price, lot and the lot columns use plain ToString, without the N0 grouping used
				// in the other reports.
				DoWrite("<td style='font-size: 12px;'>" +drOrder[j].OrderPrice.ToString()+ "</td>", writer);
				DoWrite("<td style='font-size: 12px;'>" +drOrder[j].OrderLot.ToString()+ "</td>", writer);
				DoWrite("<td style='font-size: 12px;'>" +drOrder[j].OrderStatus+ "</td>", writer);
				DoWrite("<td style='font-size: 12px;'>" +drOrder[j].OutstandingLot.ToString()+ "</td>", writer);
				DoWrite("<td style='font-size: 12px;'>" +drOrder[j].DoneLot.ToString()+ "</td>", writer);
				DoWrite("<td style='font-size: 12px;'>" +drOrder[j].EntryTime+ "</td>", writer);
				DoWrite("<td style='font-size: 12px;'>" +drOrder[j].MatchTime+ "</td>", writer);
				DoWrite("<td style='font-size: 12px;'>" +drOrder[j].OrderID.ToString()+ "</td>", writer);
				DoWrite("<td style='font-size: 12px;'>" +drOrder[j].MarketOrderID+ "</td>", writer);
				DoWrite("</tr>", writer);
			}
			DoWrite("<tr><td style='font-size: 1px' colspan='13'><hr></td></tr>", writer);
			DoWrite("</table>", writer);
			DoWrite("</td></tr>", writer);
			DoWrite("</table>", writer);
			
			DoWrite("</BODY>", writer);
			DoWrite("</HTML>", writer);

			// As in the trade list, closing the writer closes fs, and the null keeps the catch
			// block from closing it again.
			writer.Close();
			fs = null;

			System.Diagnostics.Process.Start(OutputFile);
		}
		catch (Exception ea)
		{
			Console.WriteLine("Exception GenerateCode = " + ea);
			if (fs != null)
				fs.Close();
			fs = null;
		}
	}


	/// <summary>
	/// Writes PrintPortfolio.html with the Client_Stock holdings of the one client passed in,
	/// sorted by stock. Each holding gets one numbered row with average and market price, net
	/// balance as volume, stock and market value, and the unrealized amount, all formatted N0.
	/// </summary>
	public void printPortfolio(string ClientID)
	{
		string OutputFile = @"PrintPortfolio.html";

		if (File.Exists(OutputFile))
		{
			File.Delete(OutputFile);
		}

		FileStream fs = null;
		try 
		{
			fs = new FileStream(OutputFile, FileMode.OpenOrCreate, FileAccess.Write);

			TextWriter writer = new StreamWriter(fs);
			
			DoWrite("<HTML><HEAD><TITLE>", writer);
			DoWrite("Portfolio", writer);
			DoWrite("</TITLE></HEAD>", writer);
			DoWrite("<BODY style='font-size: 12pt'>", writer);

			DoWrite("<table border='0' width='100%'>", writer);
			DoWrite("<tr>", writer);
			DoWrite("<td width='50%'>&nbsp;<b><font size='4'>AOnline</font></b></td>", writer);
			DoWrite("<td width='50%' rowspan='2' align='right'><b><font size='7'>Client Portfolio</font></b></td>", writer);
			DoWrite("</tr>", writer);
			DoWrite("<tr>", writer);
			DoWrite("<td width='50%'><b><font size='4'>&nbsp;PT. EXAMPLE SECURITIES</font></b></td>", writer);
			DoWrite("</tr>", writer);
		
			DoWrite("<tr>", writer);
			DoWrite("<td width='50%'>&nbsp;Example Tower 3rd floor</td>", writer);
			DoWrite("<td width='50%' align='right' style='font-size: 12px; font-weight: bold'>" +DateTime.Now.ToString("dd MMM yyyy - HH:mm:ss") + "</td>", writer);
			DoWrite("</tr>", writer);

			DoWrite("<tr>", writer);
			DoWrite("<td width='50%'>&nbsp;Jl. Contoh Raya No. 1</td>", writer);
			DoWrite("<td width='50%'>&nbsp;</td>", writer);
			DoWrite("</tr>", writer);
			DoWrite("<tr>", writer);
			DoWrite("<td width='50%'>&nbsp;Jakarta 10000 Indonesia</td>", writer);
			DoWrite("<td width='50%'>&nbsp;</td>", writer);
			DoWrite("</tr>", writer);
			DoWrite("<tr>", writer);
			DoWrite("<td width='50%'>&nbsp;Tel.&nbsp; : +62-21-555 0100</td>", writer);
			DoWrite("<td width='50%'>&nbsp;</td>", writer);
			DoWrite("</tr>", writer);
			DoWrite("<tr>", writer);
			DoWrite("<td width='50%'>&nbsp;Fax. : +62-21-555 0199</td>", writer);
			DoWrite("<td width='50%'>&nbsp;</td>", writer);
			DoWrite("</tr>", writer);
			DoWrite("<tr>", writer);
			DoWrite("<td width='100%' colspan='2' align='right' style='font-size: 10px; font-face:arial;font-weight:bold'>Draft Only</td>", writer);
			DoWrite("</tr>", writer);
			DoWrite("<tr>", writer);
			DoWrite("<td width='100%' colspan='2'>", writer);

			DoWrite("<table border='0' width='100%'><tr>", writer);
			DoWrite("<td style='font-size: 1px' colspan='13'><hr></td></tr><tr>", writer);
			DoWrite("<td style='font-size: 12px; font-weight: bold'>No.</td>", writer);
			DoWrite("<td style='font-size: 12px; font-weight: bold'>ClientID</td>", writer);
			DoWrite("<td style='font-size: 12px; font-weight: bold'>Stock</td>", writer);
			DoWrite("<td style='font-size: 12px; font-weight: bold'>Avg Price</td>", writer);
			DoWrite("<td style='font-size: 12px; font-weight: bold'>Market Price</td>", writer);
			DoWrite("<td style='font-size: 12px; font-weight: bold'>Volume</td>", writer);
			DoWrite("<td style='font-size: 12px; font-weight: bold'>Stock Value</td>", writer);
			DoWrite("<td style='font-size: 12px; font-weight: bold'>Market Value</td>", writer);
			DoWrite("<td style='font-size: 12px; font-weight: bold'>Unrealize</td>", writer);
			DoWrite("</tr><tr><td style='font-size: 1px' colspan='9'><hr></td>", writer);
			DoWrite("</tr>", writer);

			// Single quotes in the ID are doubled so the value stays one string literal in the
			// DataTable filter expression; for example a'b becomes 'a''b'. A null ID is treated as
			// an empty string.
			S21DSet.Client_StockRow[] drClientStock = (S21DSet.Client_StockRow[])App.DSetTALRANIA.Client_Stock.Select("ClientID ='" +(ClientID ?? "").Replace("'", "''")+ "'","ClientID,StockID ASC");
			int intCount=0;
			string clientId = "";
			for (int j = 0; j < drClientStock.Length; j++) 
			{
				// Same client-change separator logic as printAllOrder.
				if (clientId == "")
				{
					clientId = drClientStock[j].ClientID;
				}
				else if (clientId != drClientStock[j].ClientID)
				{
					DoWrite("</tr><tr><td style='font-size: 1px' colspan='13'><hr></td>", writer);
					DoWrite("</tr>", writer);
					clientId = drClientStock[j].ClientID;
				}
				
				intCount++;
				DoWrite("<td style='font-size: 12px;'>" +intCount.ToString()+ "</td>", writer);
				DoWrite("<td style='font-size: 12px;'>" +drClientStock[j].ClientID+ "</td>", writer);
				DoWrite("<td style='font-size: 12px;'>" +drClientStock[j].StockID+ "</td>", writer);
				DoWrite("<td style='font-size: 12px;'>" +drClientStock[j].AvgPrice.ToString("N0")+ "</td>", writer);
				DoWrite("<td style='font-size: 12px;'>" +drClientStock[j].MarketPrice.ToString("N0")+ "</td>", writer);
				DoWrite("<td style='font-size: 12px;'>" +drClientStock[j].NetBalance.ToString("N0")+ "</td>", writer);
				DoWrite("<td style='font-size: 12px;'>" +drClientStock[j].StockVal.ToString("N0")+ "</td>", writer);
				DoWrite("<td style='font-size: 12px;'>" +drClientStock[j].MarketVal.ToString("N0")+ "</td>", writer);
				DoWrite("<td style='font-size: 12px;'>" +drClientStock[j].Unrealized.ToString("N0")+ "</td>", writer);
				DoWrite("</tr>", writer);
			}
			DoWrite("<tr><td style='font-size: 1px' colspan='13'><hr></td></tr>", writer);
			DoWrite("</table>", writer);
			DoWrite("</td></tr>", writer);
			DoWrite("</table>", writer);
			
			DoWrite("</BODY>", writer);
			DoWrite("</HTML>", writer);

			writer.Close();
			fs = null;

			System.Diagnostics.Process.Start(OutputFile);
		}
		catch (Exception ea)
		{
			Console.WriteLine("Exception GenerateCode = " + ea);
			if (fs != null)
				fs.Close();
			fs = null;
		}
	}

	/// <summary>
	/// Writes one line and flushes at once, so everything written before an exception is already in
	/// the file when the catch block closes the stream. Every report writes all of its output
	/// through here.
	/// </summary>
	private void DoWrite(string line, TextWriter writer)
	{
		writer.WriteLine(line);
		writer.Flush();
	}

    }
}
