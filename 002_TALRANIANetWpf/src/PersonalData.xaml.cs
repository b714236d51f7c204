/*
 * Displays personal details for one of the logged-in user's clients. The combo box is filled from
 * App.DSetTALRANIA.Client in table order, so a selected index also indexes the matching table row.
 * Each selection change shows the client name and starts an asynchronous JSON GET to the report
 * service under Intraday.Url. The PersonData callback fills the detail fields only if the
 * response's CLIENTID still equals the current clientid.
 */
using static TALRANIA.Net.Wpf.Intraday;
using System.Windows;
using System.Windows.Input;
using TALRANIA.Net.Data;

namespace TALRANIA.Net.Wpf
{
    public partial class PersonalData : Window
    {
        /// <summary>
        /// Holds the ID of the client whose details were last requested; the callback compares
        /// against it to drop responses that belong to an earlier selection.
        /// </summary>
        private string clientid = "";

        #region Constructor and Destructor
        public PersonalData()
        {
            InitializeComponent();
        }
        #endregion

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if (App.DSetTALRANIA.Client.Count > 0)
            {
                foreach (S21DSet.ClientRow row in App.DSetTALRANIA.Client)
                    this.cboClientID.Items.Add(row.ClientID);

                // The first client's ID and name are shown at once; the detail fields are filled
                // only when a selection change calls GetData.
                this.cboClientID.Text = App.DSetTALRANIA.Client[0].ClientID;
                this.tbClientName.Text = App.DSetTALRANIA.Client[0].ClientName;
            }
        }

        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
                this.DragMove();
        }

        private void BtnClear_Click(object sender, RoutedEventArgs e)
        {
            // Clearing sets every detail field to "-" but leaves the client ID and name as they
            // are.
            tbAddress.Text = "-";
            tbBank.Text = "-";
            tbCBestAcc.Text = "-";
            tbClientCategory.Text = "-";
            tbEmail.Text = "-";
            tbIDCardExpireDate.Text = "-";
            tbInvestorAcc.Text = "-";
            tbNationality.Text = "-";
            tbNPWP.Text = "-";
            tbOccupation.Text = "-";
            tbOffice.Text = "-";
            tbPlaceDateBirth.Text = "-";
            tbSID.Text = "-";
            tbTradingID.Text = "-";
        }

        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void GetData()
        {
            // SelectedIndex maps straight to a Client row because the combo items were added in
            // table order.
            clientid = App.DSetTALRANIA.Client[cboClientID.SelectedIndex].ClientID;
            tbClientName.Text = App.DSetTALRANIA.Client[cboClientID.SelectedIndex].ClientName;

            string url = Intraday.Url + "/service/ReportService.svc/GetClientData?ClientID=" + clientid;
            try
            {
                HttpWebRequestState<PersonData> httpReq = new HttpWebRequestState<PersonData>();
                // The call returns before data arrives and results are delivered to PersonData;
                // any exception while starting the request is ignored, leaving the fields
                // unchanged.
                httpReq.StartRequestJson(url, new HttpWebRequestState<PersonData>.CallbackResult(PersonData), "GET", "{}", "application/json");
            }
            catch
            {
            }
        }

        private void CboClientID_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            tbClientName.Text = App.DSetTALRANIA.Client[cboClientID.SelectedIndex].ClientName;
            GetData();
        }

        private void PersonData(PersonData dt)
        {
            if (dt == null)
                return;

            if (dt.CLIENTID == clientid)
            {
                tbAddress.Text = dt.ADDRESS;
                tbBank.Text = dt.BANK;
                tbCBestAcc.Text = dt.CBEST;
                tbClientCategory.Text = dt.CLIENT_CATEGORY;
                tbEmail.Text = dt.EMAIL;
                // Card number and expiry share one field, e.g. IDCARD "A1" and IDCARD_EXPIRE "B2"
                // display as "A1 / B2".
                tbIDCardExpireDate.Text = dt.IDCARD + " / " + dt.IDCARD_EXPIRE;
                tbInvestorAcc.Text = dt.KVESTOR;
                tbNationality.Text = dt.NATIONALITY;
                tbNPWP.Text = dt.NPWP;
                tbOccupation.Text = dt.OCCUPATION;
                tbOffice.Text = dt.OFFICE;
                tbPlaceDateBirth.Text = dt.BIRTHPLACE + ", " + dt.BIRTHDATE;
                tbSID.Text = dt.SID;
                tbTradingID.Text = dt.TRADINGID;
            }
        }
    }
}
