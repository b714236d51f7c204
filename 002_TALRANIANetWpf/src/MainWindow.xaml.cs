using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using TALRANIA.Net.Data;

namespace TALRANIA.Net.Wpf
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        DispatcherTimer tmrIdle = new DispatcherTimer();
        Dictionary<string, UserControl> workspaces = new Dictionary<string, UserControl>();

        /// <summary>
        /// The terminal's main window: a menu of its screens, the workspaces as tabs, the
        /// composite index strip, the hotkeys, and the lock after idle time.
        /// </summary>
        public MainWindow()
        {
            this.InitializeComponent();
            tmrIdle.Interval = new TimeSpan(0, 0, 5);
            tmrIdle.Tick += TmrIdle_Tick;
            tmrIdle.Start();
        }

        #region Screens
        /// <summary>
        /// Opens the screen named by the menu item's Tag: a window, a control in a window of its
        /// own, a workspace tab or a chart page.
        /// </summary>
        private void Open_Click(object sender, RoutedEventArgs e)
        {
            string name = (string)((MenuItem)sender).Tag;
            switch (name)
            {
                case "WS01":
                case "WS02":
                case "WS03":
                case "WS04":
                    ShowWorkspace(name);
                    return;
                case "Chart":
                    ShowBrowser("Chart").BrowseChart(App.StockID == "" ? "COMPOSITE" : App.StockID);
                    return;
                case "IntradayChart":
                    ShowBrowser("Intraday Chart").BrowseIntraday(App.StockID == "" ? "COMPOSITE" : App.StockID);
                    return;
                case "HeatMap":
                    MnuHeatMap_Click(sender, e);
                    return;
                case "OrderTrackingLayout":
                    App.OrderTrack++;
                    break;
                case "FavStocksLayout":
                    FavStocksLayout watchlist = new FavStocksLayout();
                    ShowControl(watchlist, "Watchlist").Closing += (s, a) => watchlist.CloseFavStock();
                    watchlist.InitFavStock();
                    return;
            }

            object screen = Activator.CreateInstance(Type.GetType("TALRANIA.Net.Wpf." + name));
            if (screen is Window)
                ((Window)screen).Show();
            else
                ShowControl((UserControl)screen, (string)((MenuItem)sender).Header);
        }

        private Window ShowControl(UserControl control, string title)
        {
            Window host = new Window { Title = title, Content = control, Width = 900, Height = 600, Background = Background };
            host.Show();
            return host;
        }

        private Browser ShowBrowser(string title)
        {
            Browser browser = new Browser();
            ShowControl(browser, title);
            return browser;
        }

        private void ShowWorkspace(string name)
        {
            UserControl workspace;
            if (!workspaces.TryGetValue(name, out workspace))
            {
                workspace = (UserControl)Activator.CreateInstance(Type.GetType("TALRANIA.Net.Wpf." + name));
                workspaces[name] = workspace;
                tabWorkspaces.Items.Add(new TabItem { Header = name, Content = workspace });
                workspace.GetType().GetMethod("init").Invoke(workspace, null);
            }
            tabWorkspaces.SelectedItem = workspace.Parent;
        }
        #endregion

        #region Called by other screens
        public void Window_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.F2)
                new OrderBuy().Show();
            else if (e.Key == Key.F4)
                new OrderSell().Show();
            else if (e.Key == Key.System && e.SystemKey == Key.W)
                new OrderWithdraw().Show();
            else
                return;
            // A key forwarded by a workspace control would bubble on to this window's own handler.
            e.Handled = true;
        }

        public void OrderAmend_Click(object sender, RoutedEventArgs e)
        {
            foreach (S21DSet.OrderRow order in App.DSetTALRANIA.Order)
                order.Selected = false;
            SelectOrderOf(sender);
            new OrderAmend().Show();
        }

        public void OrderWithdraw_Click(object sender, RoutedEventArgs e)
        {
            SelectOrderOf(sender);
            new OrderWithdraw().Show();
        }

        /// <summary>
        /// Marks the order of the list row whose button was pressed.
        /// </summary>
        private static void SelectOrderOf(object sender)
        {
            object row = ((FrameworkElement)sender).DataContext;
            S21DSet.OrderRow order = row as S21DSet.OrderRow ?? (row is DataRowView ? ((DataRowView)row).Row as S21DSet.OrderRow : null);
            if (order != null)
                order.Selected = true;
        }

        /// <summary>
        /// Buy on a bid (App.TrxID 1), sell on an offer (2), with App.StockID and App.Price.
        /// </summary>
        public void OrderQuick_Click(object sender, RoutedEventArgs e)
        {
            if (App.TrxID == 1)
                new OrderBuy().Show();
            else if (App.TrxID == 2)
                new OrderSell().Show();
        }

        public void MnuHeatMap_Click(object sender, RoutedEventArgs e)
        {
            ShowBrowser("Heat Map").HeatMap();
        }

        public void WebReport_Click(object sender, RoutedEventArgs e)
        {
            new WebReporting().Show();
        }
        #endregion

        /// <summary>
        /// After paramPINIdleLogout idle minutes the terminal locks until the password is given
        /// again; without it the terminal ends.
        /// </summary>
        private void TmrIdle_Tick(object sender, EventArgs e)
        {
            if (App.LogonState != App.eLogonState.eStPIN)
                return;
            if (App.IdleTimeDetector.GetIdleTimeInfo().IdleTime.TotalMinutes < App.paramPINIdleLogout)
                return;

            App.ExitLoginState(App.eLogonState.eStLogin);
            Login unlock = new Login { Owner = this };
            if (unlock.ShowDialog() != true)
                Close();
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            tmrIdle.Stop();
            foreach (UserControl workspace in workspaces.Values)
                workspace.GetType().GetMethod("SaveStocks").Invoke(workspace, null);
            App.ProgramState = App.eProgramState.eStStop;
        }
    }
}
