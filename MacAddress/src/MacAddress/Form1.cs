/*
 * Runs the desk-monitor window on top of an authentication service and a polling service that it
 * owns. The constructor builds the controls, hands the form to a new CheckingPollingService,
 * subscribes to its three events and starts in the signed-out view. On load, or on a click, SignIn
 * awaits the authentication service and, on the UI thread, shows either the network error or the
 * signed-in view, and then starts polling. The polling events and signOut reach the controls only
 * through OnUiThread, which moves each change onto the UI thread when it is called from another
 * thread.
 */
using GarbeRex.Models.ApiWrappers;
using GarbeRex.Services;
using MacAddress.Services;
using System;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace MacAddress
{
    /// <summary>
    /// The main window: signs the user in and out and shows what the polling service reports.
    /// </summary>
    public partial class Form1 : Form
    {
        private readonly AzureAuthenticationService authenticationService = new AzureAuthenticationService();
        private readonly CheckingPollingService checkingPollingService;

        public Form1()
        {
            InitializeComponent();
            // The service is given this form, so it is created only after InitializeComponent has
            // built the controls that its events update.
            checkingPollingService = new CheckingPollingService(this);
            checkingPollingService.MacAddressChanged += CheckingPollingService_MacAddressChanged;
            checkingPollingService.CheckedInChange += CheckingPollingService_CheckedInChange;
            checkingPollingService.LastCheckedChanged += CheckingPollingService_LastCheckedChanged;
            // The form opens signed out; ShowSignedIn(true) only runs after a successful SignIn.
            ShowSignedIn(false);
        }

        private async void Form1_Load(object sender, EventArgs e)
        {
            // A stored token and key resume the earlier sign-in without a prompt.
            if (!string.IsNullOrEmpty(Properties.Settings.Default.JwtAccessToken) && !string.IsNullOrEmpty(Properties.Settings.Default.ApiAccessKey))
            {
                await SignIn();
            }
        }

        private async void signInButton_Click(object sender, EventArgs e)
        {
            await SignIn();
        }

        private async void signOutButton_Click(object sender, EventArgs e)
        {
            await signOut();
        }

        private async Task SignIn()
        {
            // Disabling the button keeps a second click from starting another sign-in while this
            // one is awaited.
            signInButton.Enabled = false;
            var result = await authenticationService.SignIn();
            OnUiThread(() =>
            {
                // The button is enabled again whatever the outcome, so after a failure the user
                // can retry.
                signInButton.Enabled = true;
                // A null result means the sign-in failed. The tests show that a cancelled sign-in
                // ends here too: the signed-out view stays and only the status text changes.
                if (result == null)
                {
                    statusLabel.Text = Constants.NetworkErrorMessage;
                    return;
                }
                ShowSignedIn(true);
                // Polling starts after each successful sign-in, whether it came from a click or
                // from the stored-token resume in Form1_Load.
                checkingPollingService.Start();
            });
        }

        /// <summary>
        /// Signs out and shows the signed-out view. Safe to call from a worker thread.
        /// </summary>
        public async Task signOut()
        {
            await authenticationService.SignOut();
            OnUiThread(() => ShowSignedIn(false));
        }

        private void ShowSignedIn(bool signedIn)
        {
            // Both buttons share location (12,12) and size 260x36 in the designer, so only one of
            // them may be visible at a time.
            signInButton.Visible = !signedIn;
            signOutButton.Visible = signedIn;
            macAddressLabel.Visible = signedIn;
            deskLabel.Visible = signedIn;
            lastCheckedLabel.Visible = signedIn;
            // The account name is read at this point, so the sign-in must have saved it to the
            // settings before ShowSignedIn(true) runs.
            accountLabel.Text = signedIn ? "Signed in as " + Properties.Settings.Default.AccountName : "Not signed in";
            // Switching the view either way clears any earlier error message.
            statusLabel.Text = string.Empty;
        }

        private void CheckingPollingService_MacAddressChanged(object sender, string macAddress)
        {
            OnUiThread(() => macAddressLabel.Text = "MAC address: " + macAddress);
        }

        private void CheckingPollingService_CheckedInChange(object sender, UsbDockingchangeStatusResponse response)
        {
            // A null response and a response without a Desk both give the not-checked-in text.
            OnUiThread(() => deskLabel.Text = response?.Desk == null
                ? "Not checked in at a desk"
                : $"Desk {response.Desk}, level {response.Level}, {response.Location}, {response.OrganisationName}");
        }

        private void CheckingPollingService_LastCheckedChanged(object sender, string e)
        {
            // The event's string argument is ignored. The label shows the local time when the UI
            // runs the action, in the long time pattern ("T"), such as 14:05:09.
            OnUiThread(() => lastCheckedLabel.Text = "Last checked: " + DateTime.Now.ToString("T"));
        }

        /// <summary>
        /// The polling service raises its events on worker threads; controls are changed on the UI thread.
        /// </summary>
        private void OnUiThread(Action action)
        {
            if (InvokeRequired)
            {
                // BeginInvoke queues the action and returns at once, so the polling thread never
                // waits on the UI.
                BeginInvoke(action);
            }
            else
            {
                action();
            }
        }
    }
}
