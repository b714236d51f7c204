// Stand-in for the WebView control of Microsoft.Toolkit.Wpf.UI.Controls.WebView (not served by NuGet): it hands on to WebView2.
using System;
using Microsoft.Web.WebView2.Wpf;

namespace Microsoft.Toolkit.Wpf.UI.Controls
{
    /// <summary>
    /// A web view with the members the terminal's screens call, shown by WebView2.
    /// </summary>
    public class WebView : WebView2
    {
        public void Navigate(string url)
        {
            Source = new Uri(url);
        }

        /// <summary>
        /// Leaves the page; the control stays usable until it is disposed.
        /// </summary>
        public void Close()
        {
            if (CoreWebView2 != null)
                CoreWebView2.Stop();
        }
    }
}
