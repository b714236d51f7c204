/*
 * Typed per-user settings of the terminal, each read and written through ApplicationSettingsBase
 * under its own name. When no saved value exists, the string in DefaultSettingValue is converted
 * to the property's type. The one shared instance is reached through Default.
 */
using System.Configuration;

namespace TALRANIA.Net.Wpf.Properties
{
    /// <summary>
    /// The terminal's user settings: screen choices, the servers it connects to (the first
    /// one tried, then the other) and the root of the web services.
    /// </summary>
    internal sealed class Settings : ApplicationSettingsBase
    {
        /// <summary>
        /// Synchronized wraps the instance so the settings can be used from more than one thread.
        /// </summary>
        private static Settings defaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string FavStock
        {
            get { return (string)this["FavStock"]; }
            set { this["FavStock"] = value; }
        }

        /// <summary>
        /// True until the user saves another value.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("True")]
        public bool ConfirmOrder
        {
            get { return (bool)this["ConfirmOrder"]; }
            set { this["ConfirmOrder"] = value; }
        }

        /// <summary>
        /// Minutes of idleness before the terminal locks. Login copies it into
        /// App.paramPINIdleLogout, which the main window compares with the idle minutes, so by
        /// default the lock comes after 5 minutes.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("5")]
        public int idletime
        {
            get { return (int)this["idletime"]; }
            set { this["idletime"] = value; }
        }

        /// <summary>
        /// One of four strings, OB1 to OB4, each empty until saved.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string LastStock_OB1
        {
            get { return (string)this["LastStock_OB1"]; }
            set { this["LastStock_OB1"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string LastStock_OB2
        {
            get { return (string)this["LastStock_OB2"]; }
            set { this["LastStock_OB2"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string LastStock_OB3
        {
            get { return (string)this["LastStock_OB3"]; }
            set { this["LastStock_OB3"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string LastStock_OB4
        {
            get { return (string)this["LastStock_OB4"]; }
            set { this["LastStock_OB4"] = value; }
        }

        /// <summary>
        /// WS02 to WS04 each have a saved string; WS01 has none.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string WS02Stocks
        {
            get { return (string)this["WS02Stocks"]; }
            set { this["WS02Stocks"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string WS03Stocks
        {
            get { return (string)this["WS03Stocks"]; }
            set { this["WS03Stocks"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string WS04Stocks
        {
            get { return (string)this["WS04Stocks"]; }
            set { this["WS04Stocks"] = value; }
        }

        /// <summary>
        /// Both server addresses default to the loopback address and both ports to 7788. Without
        /// saved values, the first server and the other one are the same.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("127.0.0.1")]
        public string Server1
        {
            get { return (string)this["Server1"]; }
            set { this["Server1"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("127.0.0.1")]
        public string Server2
        {
            get { return (string)this["Server2"]; }
            set { this["Server2"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("7788")]
        public int Port1
        {
            get { return (int)this["Port1"]; }
            set { this["Port1"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("7788")]
        public int Port2
        {
            get { return (int)this["Port2"]; }
            set { this["Port2"] = value; }
        }

        /// <summary>
        /// The root of the broker's web services, every host of them.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("http://127.0.0.1:7789")]
        public string WebServer
        {
            // Defaults to the loopback address on port 7789, one above the servers' default port.
            get { return (string)this["WebServer"]; }
            set { this["WebServer"] = value; }
        }
    }
}
