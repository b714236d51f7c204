/*
 * Shows a trade confirmation for one client on one date in a window the user can drag. On load it
 * fills the client combo from the Client table in App.DSetTALRANIA and sets the date to today.
 * After that, each change of client or date calls GetClientData, which asks the report service's
 * GenerateTC endpoint for that client and date and hands the returned header list to Result.
 * Result copies the first header's contact fields, fees and totals into the text blocks and
 * rebuilds ListTrade, the collection the grid shows, from its buy and sell details. The combo's
 * items follow the Client table's order, so its selected index is used as a row index into that
 * table.
 */
using Microsoft.Toolkit.Wpf.UI.Controls;
using Newtonsoft.Json;
using TALRANIA.Net.Data;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;


namespace TALRANIA.Net.Wpf
{
    /// <summary>
    /// Interaction logic for TradeConfirmation.xaml
    /// </summary>
    public partial class TradeConfirmation : Window
    {
        /// <summary>
        /// Shared by Result and Filter and set as theGrid's ItemsSource. The same instance stays
        /// bound, so later Clear and Add calls show in the grid without reassigning it.
        /// </summary>
        ObservableCollection<Trade> ListTrade = new ObservableCollection<Trade>();
        public TradeConfirmation()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            dtPicker.SelectedDate = DateTime.Now.Date;
            if (App.DSetTALRANIA.Client.Count > 0)
            {
                // Items are added in table order, so combo item i matches Client[i].
                // CboClientID_SelectionChanged and GetClientData rely on this when they index the
                // table with SelectedIndex.
                foreach (S21DSet.ClientRow tmp in App.DSetTALRANIA.Client)
                    cboClientID.Items.Add(tmp.ClientID);

                // Row 0 is also the first combo item, so the name shown matches the ID shown.
                cboClientID.Text = App.DSetTALRANIA.Client[0].ClientID;
                txtClientName.Text = App.DSetTALRANIA.Client[0].ClientName;
            }
            // Subscribed only after the date has been set to today, so that first assignment does
            // not start a request.
            dtPicker.SelectedDateChanged += DtPicker_SelectedDateChanged;
        }

        private void DtPicker_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            // Reloads the confirmation for the new date and the client currently selected in the
            // combo.
            GetClientData("", "");
        }

        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove is only valid while the left button is down and throws
            // InvalidOperationException otherwise, so the check must come first.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                DragMove();
            }
        }

        private void BtnClear_Click(object sender, RoutedEventArgs e)
        {
        }

        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
        
        private void CboClientID_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectedIndex is used directly as a row index into the Client table. This works
            // because the combo was filled in table order.
            txtClientName.Text = App.DSetTALRANIA.Client[cboClientID.SelectedIndex].ClientName;

            GetClientData("", "");
        }

        private void GetData()
        {
        }

        /// <summary>
        /// Builds the GenerateTC query from the Client row at the combo's selected index and from
        /// the picker's date. It then starts the request, passing Result as the method that
        /// receives the header list. With no date selected nothing is requested, and the displayed
        /// fields keep their values. Any exception thrown while starting the request is caught and
        /// dropped.
        /// </summary>
        private void GetClientData(String ClientID, String Tgl)
        {
            string ID = App.DSetTALRANIA.Client[cboClientID.SelectedIndex].ClientID;
            string url = Intraday.Url + "/service/ReportService.svc/GenerateTC?ClientID=" + ID;

            if (dtPicker.SelectedDate == null)
                return;
            // The date goes into the query as month/day/year with slashes, whatever the culture.
            url += "&Date=" + dtPicker.SelectedDate.Value.ToString("MM/dd/yyyy", System.Globalization.CultureInfo.InvariantCulture);

            try
            {
                // The type argument matches Result's parameter type, since Result is handed over
                // as the callback.
                var webUrl = new Intraday.HttpWebRequestState<List<TCHeader>>();
                webUrl.StartRequestJson(url, Result, "GET", "{}", "application/json");
            }
            catch
            {

            }
        }

        /// <summary>
        /// Only the first header in the list is shown; any further headers are ignored. A null or
        /// empty list shows an empty header, so no field keeps the previous client's data.
        /// </summary>
        void Result(List<TCHeader> tmp)
        {
            List<TCHeader> items = new List<TCHeader>();
            // One blank header lets the code below run once and clear every field. ADDRESS is set
            // so that Split has a string to work on. The constructor gives empty detail lists, so
            // both loops add nothing.
            if (tmp == null || tmp.Count == 0)
                tmp = new List<TCHeader> { new TCHeader { ADDRESS = "" } };

            if (tmp != null)
            {
                if (tmp.Count > 0)
                {
                    items = tmp;

                    tbReference.Text = items[0].REF;
                    tbCurrency.Text = items[0].CURRENCY;
                    tbCommision.Text = items[0].COMMISSION.ToString();
                    tbOffice.Text = items[0].OFFICE;
                    tbSalesID.Text = items[0].SALES;
                    tbSID.Text = items[0].SID_CBEST;

                    // A single slash splits the address into two display lines; text after a
                    // second slash is dropped, e.g. "A/B/C" shows "A" and "B". Without a slash the
                    // raw address is shown, line breaks included, and tbAddress2 is emptied.
                    string[] Address = items[0].ADDRESS.Split('/');
                    if (Address.Length > 1)
                    {
                        tbAddress.Text = Address[0].Replace("\r\n", " ");
                        tbAddress2.Text = Address[1].Replace("\r\n", " ");
                    }
                    else
                    {
                        tbAddress.Text = items[0].ADDRESS;
                        tbAddress2.Text = "";
                    }
                    tbPhoneMobile.Text = items[0].PHONE;
                    tbFax.Text = items[0].FAX;
                    tbEmail.Text = items[0].EMAIL;

                    // Each rate is multiplied by 100 and shown with four decimals, e.g. 0.0015
                    // becomes 0.1500%. The separators follow the current culture.
                    tbBrokerFee.Text = (items[0].BROKERAGEFEE_VALUE * 100).ToString("N4") + "%";
                    tbVATBroker.Text = (items[0].VATBROKER_VALUE * 100).ToString("N4") + "%";
                    tbJSXLevy.Text = (items[0].JSXLEVY_VALUE * 100).ToString("N4") + "%";
                    tbKPEI.Text = items[0].KPEI_VALUE;
                    // N0 rounds to a whole number with group separators, e.g. 1234567.6 shows as
                    // 1,234,568 under an en-US culture.
                    tbGrossBuy.Text = items[0].GROSS_BUY.ToString("N0");
                    tbBrokerFeeBuy.Text = items[0].BROKERAGEFEE_BUY.ToString("N0");
                    tbVATBrokerBuy.Text = items[0].VATBROKER_BUY.ToString("N0");
                    tbJSXLevyBuy.Text = items[0].JSXLEVY_BUY.ToString("N0");
                    tbKPEIBuy.Text = items[0].KPEI_BUY.ToString("N0");
                    tbGrossSell.Text = items[0].GROSS_SELL.ToString("N0");
                    tbBrokerFeeSell.Text = items[0].BROKERAGEFEE_SELL.ToString("N0");
                    tbVATBrokerSell.Text = items[0].VATBROKER_SELL.ToString("N0");
                    tbJSXLevySell.Text = items[0].JSXLEVY_SELL.ToString("N0");
                    tbKPEISell.Text = items[0].KPEI_SELL.ToString("N0");

                    tbTotalChargesBuy.Text = items[0].TOTALCHG_BUY.ToString("N0");
                    tbTotalBuy.Text = items[0].TOTALAMOUNT_BUY.ToString("N0");
                    tbFromAO.Text = items[0].TOTALPAYRECEIVE_VALUE.ToString("N0");
                    tbTotalChargesSell.Text = items[0].TOTALCHG_SELL.ToString("N0");
                    tbSalesTax.Text = items[0].SALESTAX.ToString("N0");
                    tbTotalSell.Text = items[0].TOTALAMOUNT_SELL.ToString("N0");
                    

                    // Cleared before refilling so rows from the previous client or date do not
                    // remain. Numbering runs through the buys and then the sells, e.g. two buys
                    // and one sell give rows 1, 2 and 3.
                    ListTrade.Clear();
                    int no = 1;
                    foreach(TCDetail detail in items[0].DETAIL_BUY)
                    {
                        Trade newTrade = new Trade();
                        newTrade.No = no.ToString();
                        newTrade.Stock = detail.STOCK;
                        newTrade.Lot = detail.LOT.ToString("N0");
                        newTrade.Share = detail.SHARE.ToString("N0");
                        newTrade.Price = detail.PRICE.ToString("N0");
                        newTrade.Buy = detail.BUY.ToString("N0");
                        // A buy row fills only the Buy column; Sell stays blank.
                        newTrade.Sell = "";

                        no++;
                        ListTrade.Add(newTrade);
                    }

                    foreach (TCDetail detail in items[0].DETAIL_SELL)
                    {
                        Trade newTrade = new Trade();
                        newTrade.No = no.ToString();
                        newTrade.Stock = detail.STOCK;
                        newTrade.Lot = detail.LOT.ToString("N0");
                        newTrade.Share = detail.SHARE.ToString("N0");
                        newTrade.Price = detail.PRICE.ToString("N0");
                        // A sell row fills only the Sell column; Buy stays blank.
                        newTrade.Buy = "";
                        newTrade.Sell = detail.SELL.ToString("N0");

                        no++;
                        ListTrade.Add(newTrade);
                    }

                    // With no details the grid keeps whatever ItemsSource it had. If that is
                    // already ListTrade, the grid now shows it empty, because the collection was
                    // just cleared.
                    if (ListTrade.Count > 0)
                        theGrid.ItemsSource = ListTrade;

                }
            }            
        }

        /// <summary>
        /// Blocking variant of GetClientData: it waits until the whole reply is read and returns
        /// the headers instead of displaying them. It takes the client ID from the combo's text
        /// rather than from the Client table. It returns null when no date is selected. It returns
        /// an empty list when the reply is empty, when it equals the empty-object text below, or
        /// when any step throws.
        /// </summary>
        public List<TCHeader> GetClientDataOld(String ClientID, String Tgl)
        {
            List<TCHeader> items = new List<TCHeader>();
            string url = Intraday.Url + "/service/ReportService.svc/GenerateTC?ClientID=" + cboClientID.Text;

            if (dtPicker.SelectedDate == null)
                return null;
            url += "&Date=" + dtPicker.SelectedDate.Value.ToString("MM/dd/yyyy", System.Globalization.CultureInfo.InvariantCulture);

            try
            {
                WebRequest request = WebRequest.Create(url);

                request.Method = "GET";

                using (WebResponse response = request.GetResponse())
                {
                    using (Stream dataStream = response.GetResponseStream())
                    {
                        // Open the stream using a StreamReader for easy access.
                        StreamReader reader = new StreamReader(dataStream);
                        // Read the content.
                        string responseFromServer = reader.ReadToEnd();
                        if (!string.IsNullOrEmpty(responseFromServer))
                        {
                            // That exact reply text is treated as no data; any other text goes to
                            // the deserializer.
                            if ((responseFromServer != "{  }\r\n"))
                            {
                                // Line breaks are removed everywhere in the text, including inside
                                // string values, before Json.NET parses it into headers.
                                responseFromServer = responseFromServer.Replace("\r\n", "");
                                items = JsonConvert.DeserializeObject<List<TCHeader>>(responseFromServer);
                            }
                        }

                        // Clean up the streams and the response.
                        reader.Close();
                        dataStream.Close();
                        response.Close();
                    }
                }                
            }
            catch
            {

            }

            return items;
        }

        /// <summary>
        /// Builds rows from the App.DSetTALRANIA.RT_Trade table instead of the service. Every row
        /// whose ClientID contains the upper-cased text of txtClientName is appended to ListTrade,
        /// which is not cleared first. When that text is empty, a message box is shown and nothing
        /// is added.
        /// </summary>
        private void Filter()
        {
            if(string.IsNullOrEmpty(txtClientName.Text))
            {
                MessageBox.Show("No Client");
            }
            else
            {
                int no = 1;
                Trade newTrade;
                foreach (S21DSet.RT_TradeRow tmp in App.DSetTALRANIA.RT_Trade)
                {
                    if (tmp.ClientID.Contains(txtClientName.Text.ToUpper()))
                    {
                        newTrade = new Trade();
                        newTrade.No = no.ToString();
                        newTrade.Stock = tmp.StockID;
                        newTrade.Lot = tmp.TradeLot.ToString();
                        newTrade.Share = tmp.TradeVolume.ToString();
                        newTrade.Price = tmp.TradePrice.ToString();
                        // Amount goes to Buy for "B" and to Sell for "S". Any other code leaves
                        // both columns null.
                        if (tmp.BuySell == "B")
                            newTrade.Buy = tmp.Amount.ToString();
                        else if (tmp.BuySell == "S")
                            newTrade.Sell = tmp.Amount.ToString();

                        ListTrade.Add(newTrade);
                    }
                }

                if (ListTrade.Count > 0)
                    theGrid.ItemsSource = ListTrade;
            }
        }

        /// <summary>
        /// Header of a trade confirmation as read from the GenerateTC JSON, with Json.NET mapping
        /// keys to these property names. Result shows the *_VALUE fee fields as percentages after
        /// multiplying by 100, and shows the buy and sell fields as whole amounts.
        /// </summary>
        public class TCHeader
        {
            /// <summary>
            /// Empty detail lists let a reply that omits DETAIL_BUY or DETAIL_SELL be looped over
            /// without a null check. Result's blank fallback header relies on the same thing.
            /// </summary>
            public TCHeader()
            {
                DETAIL_BUY = new List<TCDetail>();
                DETAIL_SELL = new List<TCDetail>();
            }

            public string ADDRESS { get; set; }
            public decimal BROKERAGEFEE_BUY { get; set; }
            public decimal BROKERAGEFEE_SELL { get; set; }
            public decimal BROKERAGEFEE_VALUE { get; set; }
            public string CLIENTID { get; set; }
            public string CLIENTNAME { get; set; }
            public decimal COMMISSION { get; set; }
            public string CURRENCY { get; set; }
            public string DATE { get; set; }
            public List<TCDetail> DETAIL_BUY { get; set; }
            public List<TCDetail> DETAIL_SELL { get; set; }
            public string DUEDATE { get; set; }
            public string EMAIL { get; set; }
            public string FAX { get; set; }
            public double GROSS_BUY { get; set; }
            public double GROSS_SELL { get; set; }
            public decimal JSXLEVY_BUY { get; set; }
            public decimal JSXLEVY_SELL { get; set; }
            public decimal JSXLEVY_VALUE { get; set; }
            public decimal KPEI_BUY { get; set; }
            public decimal KPEI_SELL { get; set; }
            public string KPEI_VALUE { get; set; }
            public string OFFICE { get; set; }
            public decimal OTC_BUY { get; set; }
            public decimal OTC_SELL { get; set; }
            public string PAYRECEIVE_DESC { get; set; }
            public string PAYRECEIVE_DESC2 { get; set; }
            public string PHONE { get; set; }
            public string REF { get; set; }
            public string SALES { get; set; }
            public decimal SALESTAX { get; set; }
            public string SAVINGS_BANK { get; set; }
            public string SAVINGS_NAME { get; set; }
            public string SAVINGS_NO { get; set; }
            public string SID_CBEST { get; set; }
            public double TOTALAMOUNT_BUY { get; set; }
            public double TOTALAMOUNT_SELL { get; set; }
            public decimal TOTALCHG_BUY { get; set; }
            public decimal TOTALCHG_SELL { get; set; }
            public string TOTALPAYRECEIVE_TEXT { get; set; }
            public decimal TOTALPAYRECEIVE_VALUE { get; set; }
            public decimal VATBROKER_BUY { get; set; }
            public decimal VATBROKER_SELL { get; set; }
            public decimal VATBROKER_VALUE { get; set; }
            public decimal WHT_BUY { get; set; }
            public decimal WHT_SELL { get; set; }
            public decimal WHT_VALUE { get; set; }
        }

        /// <summary>
        /// One traded line from a header's buy or sell details. Result reads BUY for lines in
        /// DETAIL_BUY and SELL for lines in DETAIL_SELL.
        /// </summary>
        public class TCDetail
        {
            public double BUY { get; set; }
            public string BUYSELL { get; set; }
            public double LOT { get; set; }
            public decimal PRICE { get; set; }
            public double SELL { get; set; }
            public double SHARE { get; set; }
            public string STOCK { get; set; }
        }

        /// <summary>
        /// Grid row with every value already formatted as text, so the grid shows exactly the
        /// strings built in Result or Filter. Buy or Sell is left blank depending on the side.
        /// </summary>
        public class Trade
        {
            public string No { get; set; }
            public string Stock { get; set; }
            public string Lot { get; set; }
            public string Share { get; set; }
            public string Price { get; set; }
            public string Buy { get; set; }
            public string Sell { get; set; }
        }
    }
}
