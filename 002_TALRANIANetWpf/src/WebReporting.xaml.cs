/*
 * Opens the reporting page in an embedded browser. Only while the logon state is eStPIN, the
 * address carries the user id, a timestamp and a SHA-1 hex digest built from the user id, the
 * upper-cased password and that timestamp.
 */
namespace TALRANIA.Net.Wpf
{
	using System;
	using System.Linq;
	using System.Text;
	using System.Windows;
	using System.Windows.Controls;
	
	using TALRANIA.Net.Data;
    using System.Security.Cryptography;

public partial class WebReporting : Window
	{
		public WebReporting()
		{
			this.InitializeComponent();
		}

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            var tstamp = ConvertToTimestamp();

            string uid = App.DSetTALRANIA.LoginData.UserId;

            SHA1 sha1 = System.Security.Cryptography.SHA1.Create();
            // The hashed text is the user id, then the upper-cased password, then the timestamp in
            // decimal, joined with no separators.
            byte[] inputBytes = System.Text.Encoding.UTF8.GetBytes(uid + App.DSetTALRANIA.LoginData.Password.ToUpper() + tstamp.ToString());
            byte[] hash = sha1.ComputeHash(inputBytes);

            // step 2, convert byte array to hex string

            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < hash.Length; i++)
            {
                // The "x2" format gives two lowercase hex digits per byte, so the 20-byte SHA-1
                // result becomes a 40-character string.
                sb.Append(hash[i].ToString("x2"));
            }
 
            // Any logon state other than eStPIN gets the plain page with no query string.
            if (App.LogonState != App.eLogonState.eStPIN)
                webBrowser.Navigate(Intraday.Url + "/Default.aspx");
            else
                webBrowser.Navigate(Intraday.Url + "/Default.aspx?uid=" + uid + "&ep=" + tstamp.ToString() + "&dg=" + sb.ToString());

        }

        private long ConvertToTimestamp()
        {
            // The count of whole seconds from 1970-01-01 to the local clock's current time, with
            // the fraction truncated by the cast.
            long timestamp = (long)(DateTime.Now - new DateTime(1970, 1, 1, 0, 0, 0)).TotalSeconds;
            return timestamp;
        }
    }
}
