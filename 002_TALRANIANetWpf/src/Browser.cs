/*
 * Hosts a WebView2 control and loads pages from the Intraday base URL into it. Each page method
 * builds its address from a stock code and the logged-in user's ID in App.DSetTALRANIA.LoginData,
 * and every one of them hands the result to Navigate, which is the only place the web view is
 * driven.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.Wpf;

namespace TALRANIA.Net.Wpf
{
    /// <summary>
    /// Interaction logic for Browser.xaml
    /// </summary>
    public partial class Browser : UserControl
    {
        public Browser()
        {
            InitializeComponent();
        }

        /// <summary>
        /// A null or empty url is ignored, and new Uri throws unless url is an absolute address.
        /// Assigning Source lets the WPF control start its own initialization and navigation. The
        /// direct CoreWebView2.Navigate call only runs when the core already exists, and any
        /// exception from it is ignored.
        /// </summary>
        public void Navigate(string url)
        {
            if (string.IsNullOrEmpty(url))
                return;

            wbView.Source = new Uri(url);
            wbView.EnsureCoreWebView2Async();

            if (wbView != null && wbView.CoreWebView2 != null)
            {
                try
                {
                    wbView.CoreWebView2.Navigate(url);
                }
                catch
                {

                }
            }
        }

        /// <summary>
        /// This differs from BrowseIntraday only in leaving IsIntraday empty. When no stock is
        /// given, the query uses COMPOSITE.
        /// </summary>
        public void BrowseChart(string Stock = "COMPOSITE")
        {
            string url = Intraday.Url + "/HTML_EMBED/All/charting.html?StockID=" + Stock + "&IsIntraday=&IsLightTheme=&IsSyariah=&UserID=" + App.DSetTALRANIA.LoginData.UserId + "&v=11021201021 ";
            Navigate(url);
        }

        public void BrowseIntraday(string Stock = "COMPOSITE")
        {
            string url = Intraday.Url + "/HTML_EMBED/All/charting.html?StockID=" + Stock + "&IsIntraday=true&IsLightTheme=&IsSyariah=&UserID=" + App.DSetTALRANIA.LoginData.UserId + "&v=11021201021 ";
            Navigate(url);
        }

        /// <summary>
        /// The heat map page takes no stock or user parameters.
        /// </summary>
        public void HeatMap()
        {
            string url = Intraday.Url + "/HeatMap";
            Navigate(url);
        }

        /// <summary>
        /// This requests the given stock, AALI when none is given, as does IncomeStatement.
        /// </summary>
        public void CompanyProfile(string Stock = "AALI")
        {
            string url = Intraday.Url + "/CompanyProfile?StockID=" + Stock + "&UserID=" + App.DSetTALRANIA.LoginData.UserId;
            Navigate(url);
        }

        public void IncomeStatement(string Stock = "AALI")
        {
            string url = Intraday.Url + "/IncomeStatement?StockID=" + Stock + "&UserID=" + App.DSetTALRANIA.LoginData.UserId;
            Navigate(url);
        }
    }
}
