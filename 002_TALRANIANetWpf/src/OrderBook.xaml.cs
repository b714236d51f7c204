/*
 * Shows a quote summary and a two-sided order book for one stock code on a WPF canvas. GetData
 * picks the code, clears the display and requests a quote. Loading the control subscribes to two
 * App.DSetTALRANIA events, and unloading or DestroyEvents removes them. Quote updates fill the
 * summary text blocks and store the close price, which the order book drawing uses to color
 * markers and highlight prices. Best-quote updates split the code's order book rows into bids and
 * offers, total their lots, shade two ratio bars and redraw the canvas row by row.
 */
using System.Windows;
using System.Windows.Controls;
using System.Collections.ObjectModel;
using TALRANIA.Net.Data;
using System.Windows.Shapes;
using System.Windows.Media;
using System;
using System.Data;

namespace TALRANIA.Net.Wpf
{
    /// <summary>
    /// Interaction logic for OrderBook.xaml
    /// </summary>
    /// 
    public partial class OrderBook : UserControl
    {
        /// <summary>
        /// Code currently shown, used by both event handlers as a filter; it starts empty, so the
        /// first GetData with any non-empty code counts as a change.
        /// </summary>
        private string lastStockId = "";
        /// <summary>
        /// Rebuilt on each best-quote event and read only by DisplayOrderBook; the offer collection
        /// below works the same way.
        /// </summary>
        ObservableCollection<DataBid> dtBid = new ObservableCollection<DataBid>();
        ObservableCollection<DataOffer> dtOffer = new ObservableCollection<DataOffer>();
        /// <summary>
        /// Set from each matching quote update and compared against order book prices; it stays 0
        /// until the first quote, so until then every positive price counts as above close.
        /// </summary>
        private int ClosePrice = 0;
        public OrderBook()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Removing with a new delegate works because delegates compare equal by target and method.
        /// This must mirror the subscriptions in OB_Canvas_Loaded.
        /// </summary>
        public void DestroyEvents()
        {
            if(App.DSetTALRANIA != null)
            {
                App.DSetTALRANIA.OnQuoteDataChanged -= new EventHandler<QuoteDataEventArgs>(DSetTALRANIA_OnQuoteDataChanged);
                App.DSetTALRANIA.OnBestQuoteDataChanged -= new EventHandler<BestQuoteEventArgs>(DSetTALRANIA_OnBestQuoteDataChanged);
            }
        }

        /// <summary>
        /// Subscribes only if the data set exists at load time; if App.DSetTALRANIA is null then,
        /// this control gets no updates.
        /// </summary>
        private void OB_Canvas_Loaded(object sender, RoutedEventArgs e)
        {
            if (App.DSetTALRANIA != null)
            {
                App.DSetTALRANIA.OnQuoteDataChanged += new EventHandler<QuoteDataEventArgs>(DSetTALRANIA_OnQuoteDataChanged);
                App.DSetTALRANIA.OnBestQuoteDataChanged += new EventHandler<BestQuoteEventArgs>(DSetTALRANIA_OnBestQuoteDataChanged);
            }

        }

        /// <summary>
        /// The two stops at the same offset make a hard edge instead of a blend, and the brush runs
        /// top to bottom. With ratio 0.7, color1 fills the top 70% and color2 the bottom 30%; ratio
        /// 1.0 gives all color1.
        /// </summary>
        public Brush GenerateTwoColorBrush(System.Windows.Media.Color color1, System.Windows.Media.Color color2, double ratio)
        {
            GradientStopCollection gradientStops = new GradientStopCollection();
            gradientStops.Add(new GradientStop(color1, 0));
            gradientStops.Add(new GradientStop(color1, ratio));
            gradientStops.Add(new GradientStop(color2, ratio));
            gradientStops.Add(new GradientStop(color2, 1));

            LinearGradientBrush lGBrush = new LinearGradientBrush(gradientStops);

            lGBrush.StartPoint = new System.Windows.Point(.5, 0);
            lGBrush.EndPoint = new System.Windows.Point(.5, 1);
            return lGBrush;
        }
        private void DSetTALRANIA_OnQuoteDataChanged(object sender, QuoteDataEventArgs e)
        {
            // Ignores batches that do not include the displayed code.
            if (!e.CodeList.Contains(this.lastStockId)) return;
            S21DSet.QuoteRow row = App.DSetTALRANIA.Quote.FindByCode(this.lastStockId);
            if (row != null)
            {
                double perchenge = 0;
                // The guard avoids dividing by zero; with PriceChange 50 and ClosePrice 1000 the
                // text is "5.00%".
                if (row.ClosePrice > 0) perchenge = ((double)row.PriceChange / (double)row.ClosePrice) * 100;
                txtChg.Text = row.PriceChange.ToString("N0");
                txtChgPercent.Text = perchenge.ToString("N2") + "%";
                txtClose.Text = row.ClosePrice.ToString("N0");
                // Values are shown in thousands with a "k" suffix, so 2,500,000 becomes "2,500k".
                txtDSellValue.Text = (row.BrokerDomesticSellerValue / 1000d).ToString("N0") + "k";
                txtFBuyValue.Text = (row.BrokerForeignBuyerValue / 1000d).ToString("N0") + "k";
                txtHigh.Text = row.HighTradedPrice.ToString("N0");
                txtLastPrice.Text = row.LastTradedPrice.ToString("N0");
                txtLow.Text = row.LowTradePrice.ToString("N0");
                txtOpen.Text = row.OpenPrice.ToString("N0");
                // The cast drops any fraction, and CanvasText compares prices against this value
                // formatted with N0.
                ClosePrice = (int)row.ClosePrice;
                // The notation is only rewritten when a remark is present; otherwise the previous
                // text and tooltip stay.
                if (row.Remark.Length > 0)
                {
                    txtNotasi.Text = TALRANIA.Net.Remarks2.GetNotasiKhusus(row.Remark);
                    txtNotasi.ToolTip = TALRANIA.Net.Remarks2.GetNotasiKhususRemark(txtNotasi.Text);
                }
            }
          
        }

        /// <summary>
        /// Draws an outline only, with black fill and the given color as the stroke; CanvasSetColor
        /// below fills and strokes with the same color.
        /// </summary>
        private void CanvasSetColorEmpty(Rectangle thRectangle, string cColor)
        {
            thRectangle.Fill = (SolidColorBrush)new BrushConverter().ConvertFrom("#000000");
            thRectangle.Stroke = (SolidColorBrush)new BrushConverter().ConvertFrom(cColor);
        }

        private void CanvasSetColor(Rectangle thRectangle, string cColor)
        {
            thRectangle.Fill = (SolidColorBrush)new BrushConverter().ConvertFrom(cColor);
            thRectangle.Stroke = (SolidColorBrush)new BrushConverter().ConvertFrom(cColor);
        }

        /// <summary>
        /// Input is upper-cased and stripped of apostrophes, so "abc'd" becomes "ABCD". Asking
        /// again for the code already shown does nothing, so repeated calls do not re-request the
        /// quote.
        /// </summary>
        public void GetData(string StockID)
        {
            if (string.IsNullOrEmpty(StockID)) return;
            StockID = StockID.ToUpper().Replace("'", "");
            if (this.lastStockId != StockID)
            {
                // Drops interest in the old code before switching; on the first call the old code
                // is the empty string.
                if (App.IqpInfoComm != null) App.IqpInfoComm.DeinterestingOnQuote(this.lastStockId);
                this.lastStockId = StockID;
                this.txtStockID.Text = this.lastStockId;

                if (this.CanvasBidOffer != null) ClearData();
                // The reply is expected through the two subscribed events, which repaint the
                // cleared display.
                App.RequestStockQuote(this.lastStockId, "");
            }
        }

        /// <summary>
        /// Resets both panels to zeros; ratio 1.0 makes both bars fully black. txtNotasi and
        /// ClosePrice are left as they were.
        /// </summary>
        private void ClearData()
        {
            // Order Book
            this.CanvasBidOffer.Children.Clear();
            this.totalBid.Text = "0";
            this.totalOffer.Text = "0";
            this.rectBuy.Fill = GenerateTwoColorBrush(System.Windows.Media.Colors.Black, System.Windows.Media.Colors.Red, 1.0);
            this.rectSell.Fill = GenerateTwoColorBrush(System.Windows.Media.Colors.Black, (System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#1aff00"), 1.0);
            this.bidPercent.Text = "0%";
            this.offerPercent.Text = "0%";
           

            // By Information
            this.txtChg.Text = "0";
            this.txtChgPercent.Text = "0 %";
            this.txtClose.Text = "0";
            this.txtDSellValue.Text = "0";
            this.txtFBuyValue.Text = "0";
            this.txtHigh.Text = "0";
            this.txtLastPrice.Text = "0";
            this.txtLow.Text = "0";
            this.txtOpen.Text = "0";
        }

        /// <summary>
        /// Bids and offers are drawn independently, so row i of each side shares a vertical
        /// position even when the sides differ in length. Bid columns sit at x 6, 29, 71 and 80;
        /// offer columns at 130, 184, 195 and 241.
        /// </summary>
        private void DisplayOrderBook()
        {
            // Canvas
            this.CanvasBidOffer.Children.Clear();
            // lastX is the row pitch and lastY the top margin: row i sits at y = 5 + 14 * i, so
            // the third row (i = 2) is at 33.
            int lastX = 14, lastY = 5;

            // Create Buy
            for (int i = 0; i < dtBid.Count; i++)
            {
                // Frequency
                CanvasText(6, lastY + (i * lastX), dtBid[i].BidFreq, 0);

                // Buy
                CanvasText(29, lastY + (i * lastX), dtBid[i].BidLot, 0);

                // Rectangle Check
                CanvasRectangle(71, lastY + (i * lastX), dtBid[i].BidPrice);

                // Price Of Buy
                CanvasText(80, lastY + (i * lastX), dtBid[i].BidPrice, 0, true);
            }

            // Create Offer
            for (int i = 0; i < dtOffer.Count; i++)
            {
                // Price Of Offer
                CanvasText(130, lastY + (i * lastX), dtOffer[i].OffPrice, 45, true);

                // Rectangle Check
                CanvasRectangle(184, lastY + (i * lastX), dtOffer[i].OffPrice);

                // Sell
                CanvasText(195, lastY + (i * lastX), dtOffer[i].OffLot, 0);

                // Frequency
                CanvasText(241, lastY + (i * lastX), dtOffer[i].OffFreq, 0);
            }
        }
        /// <summary>
        /// Picks a marker from the price against ClosePrice. With ClosePrice 1000, 995 gets a red
        /// bar, 1005 a green bar, and 1000 a yellow circle.
        /// </summary>
        private void CanvasRectangle(int x, int y, string theprice)
        {
            var price = App.doubletryparse(theprice);
            if (price < ClosePrice) //Buy Rectangle
            {
                Rectangle rectangle = new Rectangle
                {
                    Width = 3.6,
                    Height = 8.9,
                    Fill = (SolidColorBrush)new BrushConverter().ConvertFrom("#ff0000")
                };
                Canvas.SetLeft(rectangle, x);
                Canvas.SetTop(rectangle, y);
                CanvasBidOffer.Children.Add(rectangle);
            }
            else if (price > ClosePrice)// Offer
            {
                Rectangle rectangle = new Rectangle
                {
                    Width = 3.6,
                    Height = 8.9,
                    Fill = (SolidColorBrush)new BrushConverter().ConvertFrom("#1aff00")
                };
                Canvas.SetLeft(rectangle, x);
                Canvas.SetTop(rectangle, y);
                CanvasBidOffer.Children.Add(rectangle);

            }
            else
            {
                System.Windows.Shapes.Ellipse rectangle = new System.Windows.Shapes.Ellipse
                {
                    Width = 8.2,
                    Height = 8.2,
                    Fill = (SolidColorBrush)new BrushConverter().ConvertFrom("#ffe545")
                };
                // The circle is wider than the bars, so it is shifted 2 left to stay roughly
                // centered on the same column.
                Canvas.SetLeft(rectangle, x - 2);
                Canvas.SetTop(rectangle, y);
                CanvasBidOffer.Children.Add(rectangle);
            }
        }
        /// <summary>
        /// A non-zero width gives a fixed-width, right-aligned cell ending at x + width; zero
        /// leaves natural width starting at x.
        /// </summary>
        private void CanvasText(double x, double y, string text, double width = 0, bool isPrice = false)
        {
            var textBlock = new System.Windows.Controls.TextBlock();
            textBlock.Text = text;
            if (width != 0)
            {
                textBlock.Width = width;
                textBlock.TextAlignment = TextAlignment.Right;
            }
            textBlock.FontFamily = new System.Windows.Media.FontFamily("Lato");
            textBlock.FontSize = 10;
            textBlock.FontStyle = System.Windows.FontStyles.Normal;
            textBlock.FontWeight = System.Windows.FontWeights.Bold;
            // A price cell whose text equals the close price turns yellow.
            if (isPrice && text == ClosePrice.ToString("N0"))
                textBlock.Foreground = (SolidColorBrush)new BrushConverter().ConvertFrom("#ffe445");
            else
                textBlock.Foreground = (SolidColorBrush)new BrushConverter().ConvertFrom("#ffffff");

            Canvas.SetLeft(textBlock, x);
            Canvas.SetTop(textBlock, y);
            CanvasBidOffer.Children.Add(textBlock);
        }
        private void DSetTALRANIA_OnBestQuoteDataChanged(object sender, BestQuoteEventArgs e)
        {
            // Both buffers are emptied on every event, including events for other codes, but only
            // a matching code redraws the canvas.
            dtBid.Clear();
            dtOffer.Clear();
            if (e.Code != this.lastStockId) return;
            if (App.DSetTALRANIA == null) return;
            // The code is placed inside a quoted filter literal for DataTable.Select; GetData
            // strips apostrophes so the literal stays closed.
            DataRow[] rows = App.DSetTALRANIA.OrderBook.Select("StockCode='" + this.lastStockId + "'");
            // With no rows nothing on screen changes and the previous book stays visible.
            if (rows == null || rows.Length == 0) { }
            else
            {
                double TotalLOTBUY = 0;
                double TotalLOTOFFER = 0;
                foreach (S21DSet.OrderBookRow row in rows)
                {
                    double tryParseNumber = App.doubletryparse(row.Number);
                    double tryParseLot = App.doubletryparse(row.Lot);
                    double tryParsePrice = App.doubletryparse(row.Price);
                    // Rows with a zero count, lot or price are skipped and add nothing to the
                    // totals.
                    if (tryParseNumber == 0)
                        continue;
                    if (tryParseLot == 0)
                        continue;
                    if (tryParsePrice == 0)
                        continue;
                    // Only "B" and "S" are used; any other side value is ignored. Rows keep the
                    // order Select returned them in.
                    if (row.BuySell == "B")
                    {
                        dtBid.Add(new DataBid() { BidFreq = tryParseNumber.ToString("N0"), BidLot = tryParseLot.ToString("N0"), BidPrice = tryParsePrice.ToString("N0") });
                        TotalLOTBUY += tryParseLot;
                    }
                    else if (row.BuySell == "S")
                    {
                        dtOffer.Add(new DataOffer() { OffFreq = tryParseNumber.ToString("N0"), OffLot = tryParseLot.ToString("N0"), OffPrice = tryParsePrice.ToString("N0") });
                        TotalLOTOFFER += tryParseLot;
                    }
                }

                this.totalBid.Text = TotalLOTBUY.ToString("N0");
                this.totalOffer.Text = TotalLOTOFFER.ToString("N0");
                var tt = TotalLOTBUY + TotalLOTOFFER;
                double nbidingTemplat = 0; double nofferingTemplat = 0;
                // With no lots both shares stay 0, so 1 - 0 makes both bars fully black and both
                // percentages read "0%".
                if (tt > 0)
                {
                    nbidingTemplat = TotalLOTBUY / tt;
                    nofferingTemplat = TotalLOTOFFER / tt;
                }
                // With 300 bid lots and 100 offer lots the shares are 0.75 and 0.25; the buy bar
                // is black on the top 25% and red below, and the texts read "75%" and "25%".
                this.rectBuy.Fill = GenerateTwoColorBrush(System.Windows.Media.Colors.Black, System.Windows.Media.Colors.Red, 1 - nbidingTemplat);
                this.rectSell.Fill = GenerateTwoColorBrush(System.Windows.Media.Colors.Black, (System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#1aff00"), 1 - nofferingTemplat);

                // Percentage Buy and Offer
                this.bidPercent.Text = (nbidingTemplat * 100).ToString("N0") + "%";
                this.offerPercent.Text = (nofferingTemplat * 100).ToString("N0") + "%";

                // Display order book ;
                DisplayOrderBook();
               
            }
        }
        /// <summary>
        /// Detaching on unload keeps the data set from calling into a control that is no longer
        /// shown.
        /// </summary>
        private void OB_Canvas_Unloaded(object sender, RoutedEventArgs e)
        {
            DestroyEvents();
        }

        /// <summary>
        /// Holds one bid row as strings already formatted with N0 for display; DataOffer below
        /// holds an offer row the same way.
        /// </summary>
        public class DataBid
        {
            public string BidFreq { get; set; }
            public string BidLot { get; set; }
            public string BidPrice { get; set; }
        }

        public class DataOffer
        {
            public string OffPrice { get; set; }
            public string OffLot { get; set; }
            public string OffFreq { get; set; }
        }
    }
}
