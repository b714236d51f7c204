/*
 * Shows the shared Bots table in a grid and keeps it in step with messages arriving on
 * App.AllComm. On load the window subscribes to OnReceiveDataArm, binds the grid and sends one
 * GetBotList request per client; on unload it unsubscribes. Incoming bytes are decoded as UTF-8
 * and split into records on char 3 and fields on char 2. A full record updates or adds a row keyed
 * by BotId, and a CreateBot or DeleteBot reply of "True" sends the list requests again. Delete
 * sends a DeleteBot message for each selected active row after the user confirms.
 */
using TALRANIA.Net.Data;
using TALRANIA.SecureMultiSocket;
using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;

namespace TALRANIA.Net.Wpf
{
    /// <summary>
    /// Interaction logic for SmartOrderList.xaml
    /// </summary>
    public partial class SmartOrderList : Window
    {
        public SmartOrderList()
        {
            InitializeComponent();
        }

        /// <summary>
        /// AllComm is shared by the whole app, so without this removal it would go on calling the
        /// handler of a closed window.
        /// </summary>
        private void Window_Unloaded(object sender, RoutedEventArgs e)
        {
            App.AllComm.OnReceiveDataArm -= AllComm_OnReceiveDataArm;
        }

        /// <summary>
        /// Used only so the receive handler can marshal itself onto the UI thread through
        /// Dispatcher.Invoke.
        /// </summary>
        private delegate void OnReceiveDataArm(object sender, ReceiveEventArgs e);

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The handler is attached before Request runs so that no reply to these requests is
            // missed.
            App.AllComm.OnReceiveDataArm += AllComm_OnReceiveDataArm;
            theGrid.ItemsSource = App.DSetTALRANIA.Bots;
            Request();
        }

        private void AllComm_OnReceiveDataArm(object sender, ReceiveEventArgs e)
        {
            // The event may fire on a non-UI thread. Invoke calls this same method again on the
            // dispatcher thread and waits, and that second call takes the else branch and touches
            // the table and grid.
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.Invoke(new OnReceiveDataArm(AllComm_OnReceiveDataArm), sender, e);
            }
            else
            {
                // ReceivedData is copied element by element into an array so it can be decoded as
                // one UTF-8 string.
                byte[] tmp = new byte[e.ReceivedData.Count];
                for (int i = 0; i < e.ReceivedData.Count; i++)
                {
                    tmp[i] = e.ReceivedData[i];
                }

                // A payload may carry several records. A trailing char 3 yields an empty last
                // record, which has a single empty field and so matches none of the cases below.
                var tmps = Encoding.UTF8.GetString(tmp).Split((char)3);
                foreach (var h in tmps)
                {
                    var t = h.Split((char)2);
                    // Records with all 21 fields are bot rows. Shorter ones are command replies such
                    // as "CreateBot" followed by "True", or incomplete rows, which are skipped.
                    if (t.Length > 20)
                    {
                        int BotId = (int)App.doubletryparse(t[0]);
                        // Only the part after the last '@' becomes the group. "A@B@C" gives "C",
                        // "A@C" gives "C" and "A" gives "", while the name is always the first
                        // part.
                        var Bot_RR_Group = t[1].Split('@');
                        string g = "";
                        if (Bot_RR_Group.Length > 2)
                        {
                            g = Bot_RR_Group[2];
                        }
                        else if (Bot_RR_Group.Length > 1)
                        {
                            g = Bot_RR_Group[1];
                        }
                        // Looking up the existing row by BotId means a repeated bot list updates
                        // rows in place and does not add duplicates.
                        var rs = App.DSetTALRANIA.Bots.Select("BotId='" + BotId.ToString() + "'");
                        if (rs != null && rs.Length > 0)
                        {
                            //Update
                            //update all except selected
                            rs[0]["BotId"] = BotId;
                            // The Selected column is not written in this branch, so a row the user
                            // has ticked stays ticked when the list is refreshed.
                            rs[0]["BotName"] = Bot_RR_Group[0];
                            rs[0]["Group"] = g;
                            rs[0]["ClientId"] = t[2];
                            rs[0]["ClientOrderID"] = t[3];
                            rs[0]["State"] = t[4];
                            rs[0]["StockID"] = t[5];
                            rs[0]["BuySell"] = t[6];
                            rs[0]["Rule"] = App.parsingRule(t[7]);
                            rs[0]["Price"] = App.parsingCode(t[8]);
                            rs[0]["Volume"] = App.parsingCode(t[9]);
                            rs[0]["FireAt"] = t[10];
                            rs[0]["VolumeFire"] = t[11];
                            rs[0]["PriceFire"] = t[12];
                            rs[0]["BotExpire"] = t[13];
                            rs[0]["EntryBy"] = t[14];
                            rs[0]["DeleteAt"] = t[15];
                            rs[0]["DeleteBy"] = t[16];
                            rs[0]["CreateAt"] = t[17];
                            rs[0]["RTOrderStatus"] = t[18];
                            rs[0]["RTOrderID"] = t[19];
                            rs[0]["Remarks"] = t[20];
                            // AcceptChanges is called after each record, so the table holds no
                            // pending edits between records.
                            App.DSetTALRANIA.Bots.AcceptChanges();
                        }
                        else
                        {
                            //Add new
                            var addRow = App.DSetTALRANIA.Bots.NewBotsRow();
                            // New rows start unselected, so Delete ignores them until the user
                            // ticks them.
                            addRow.Selected = false;
                            addRow.BotId = BotId;
                            addRow.BotName = Bot_RR_Group[0];
                            addRow.Group = g;
                            addRow.ClientId = t[2];
                            addRow.ClientOrderID = t[3];
                            addRow.State = t[4];
                            addRow.StockID = t[5];
                            addRow.BuySell = t[6];
                            addRow.Rule = App.parsingRule(t[7]);
                            addRow.Price = App.parsingCode(t[8]);
                            addRow.Volume = App.parsingCode(t[9]);
                            addRow.FireAt = t[10];
                            addRow.VolumeFire = t[11];
                            addRow.PriceFire = t[12];
                            addRow.BotExpire = t[13];
                            addRow.EntryBy = t[14];
                            addRow.DeleteAt = t[15];
                            addRow.DeleteBy = t[16];
                            addRow.CreateAt = t[17];
                            addRow.RTOrderStatus = t[18];
                            addRow.RTOrderID = t[19];
                            addRow.Remarks = t[20];

                            App.DSetTALRANIA.Bots.AddBotsRow(addRow);
                            App.DSetTALRANIA.Bots.AcceptChanges();
                        }
                    }
                    else
                    {
                        // The end-of-list marker needs no action because rows are already applied
                        // as each record arrives.
                        if (t[0] == "EndBotList")
                        {

                        }
                        else if (t[0] == "CreateBot" || t[0] == "DeleteBot")
                        {
                            if (t[1] == "True")
                                btnRefresh_Click(sender, new RoutedEventArgs());
                        }
                    }
                }
                // The grid is redrawn once, after every record in the payload has been applied.
                theGrid.Items.Refresh();
            }
        }

        /// <summary>
        /// Sends "GetBotList", char 2, the client ID and char 2 for each row of the Client table.
        /// If the table is empty, nothing is sent and the grid keeps its current rows.
        /// </summary>
        private void Request()
        {
            for (int i = 0; i < App.DSetTALRANIA.Client.Count; i++)
            {
                StringBuilder r = new StringBuilder();
                r.Append("GetBotList" + (char)2);
                r.Append(App.DSetTALRANIA.Client[i].ClientID + (char)2);
                App.AllComm.SendDataArm(Encoding.UTF8.GetBytes(r.ToString()));
            }
        }

        private void btnRefresh_Click(object sender, RoutedEventArgs e)
        {
            // This handler is also called directly by the receive handler after a successful
            // CreateBot or DeleteBot reply.
            Request();                
        }

        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
        }

        private void CheckBox_Unchecked(object sender, RoutedEventArgs e)
        {           
        }

        /// <summary>
        /// The fields are sent in the order ClientID, BotID, ClientOrderID and the logged-in
        /// UserId, each followed by char 2. The row is not removed here; the list changes only when
        /// the server's reply triggers a new request.
        /// </summary>
        private void delete(string ClientID, string BotID, string ClientOrderID)
        {
            StringBuilder r = new StringBuilder();
            r.Append("DeleteBot" + (char)2);
            r.Append(ClientID + (char)2);
            r.Append(BotID + (char)2);
            r.Append(ClientOrderID + (char)2);
            r.Append(App.DSetTALRANIA.LoginData.UserId + (char)2);
            App.AllComm.SendDataArm(Encoding.UTF8.GetBytes(r.ToString()));
        }
        private void Delete_Click(object sender, RoutedEventArgs e)
        {
            var d = new ConfirmGeneral();
            d.SetMessage("Delete Order", "Are you sure to delete these order ?");
            // Nothing is sent unless the dialog returns true.
            if (!d.ShowDialog().Value)
            {
                return;
            }
            foreach (var r in App.DSetTALRANIA.Bots)
            {
                if (!r.Selected)
                    continue;

                // State is compared after ToUpper, so "Active" and "active" also match. Selected
                // rows in any other state are only unticked.
                if (r.State.ToUpper() == "ACTIVE")
                    delete(r.ClientId, r.BotId.ToString(), r.ClientOrderID);

                // Every selected row is unticked, whether or not a delete was sent for it.
                r.Selected = false;
            }
        }
    }
}
