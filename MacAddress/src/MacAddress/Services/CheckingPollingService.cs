/*
 * Tracks the computer's active network adapter and keeps the desk check-in state in line with it.
 * Start runs one polling loop that, while a JWT and an API access key are stored in settings,
 * calls GetMacAddress every 15 seconds. Without a key it makes up to three tries to get an account
 * id and key, and if all fail it shows a warning balloon and signs the form out. A second loop
 * reads the current MAC every 5 seconds and raises MacAddressChanged. GetMacAddress compares the
 * adapter's MAC with the MacAddressToCheck setting and checks the old address out and the new one
 * in, reporting through CheckedInChange and LastCheckedChanged.
 */
using MacAddress;
using MacAddress.Common.Logging;
using GarbeRex;
using GarbeRex.Models;
using GarbeRex.Models.ApiWrappers;
using GarbeRex.Services;
using System;
using System.Linq;
using System.Net.NetworkInformation;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace MacAddress.Services
{
    public class CheckingPollingService
    {
        private CancellationTokenSource cancellationTokenSource;
        /// <summary>
        /// Static with a count of 1, so only one GetMacAddress call runs at a time, even across
        /// instances, and each call sees the settings the previous call wrote.
        /// </summary>
        private static SemaphoreSlim semaphoreSlim = new SemaphoreSlim(1, 1);
        public event EventHandler<UsbDockingchangeStatusResponse> CheckedInChange;
        public event EventHandler<string> MacAddressChanged;
        public event EventHandler<string> LastCheckedChanged;
        private static AzureAuthenticationService authenticationService = new AzureAuthenticationService();
        /// <summary>
        /// Starts signalled so the first loop can enter. Each loop resets it on entry and sets it
        /// again on exit, so only one polling loop runs at a time.
        /// </summary>
        private readonly AutoResetEvent autoResetEvent = new AutoResetEvent(true);
        private static IWebApiService webApiService = WebApiService.Instance;
        private Form1 form;
        private Task macAddressLoop;
        public CheckingPollingService(Form1 _form)
        {
            form = _form;
        }

        public void Start()
        {
            Task.Run(async () =>
            {
                // Cancels the previous loop's token so that loop leaves its while loop and sets
                // the event. This task then blocks at WaitOne until that happens, which can take
                // until the old loop finishes its current GetMacAddress and 15-second delay.
                cancellationTokenSource?.Cancel();

                if (autoResetEvent.WaitOne())
                {
                    // The finally sets the event even when an exception ends the loop, so a later
                    // Start can still take over.
                    try
                    {
                        cancellationTokenSource = new CancellationTokenSource();
                        while (!cancellationTokenSource.IsCancellationRequested)
                        {
                            // A missing setting gives null, so ?.ToString() with IsNullOrEmpty
                            // treats a missing token the same as an empty one, meaning signed out.
                            if (!string.IsNullOrEmpty (Properties.Settings.Default["JwtAccessToken"]?.ToString()))
                            {
                                if (!string.IsNullOrEmpty(Properties.Settings.Default["ApiAccessKey"]?.ToString()))
                                {
                                    await GetMacAddress();
                                    await Task.Delay(15000);
                                }
                                else
                                {
                                    // Up to three tries. The check at the top of each try stops as
                                    // soon as a key has been stored.
                                    for (int i = 0; i < 3; i++)
                                    {
                                        if (!string.IsNullOrEmpty(Properties.Settings.Default["ApiAccessKey"]?.ToString()))
                                        {
                                            break;
                                        }

                                        // The account id is put on ApiRequiredInfo and into
                                        // settings before the key is requested.
                                        var accountId = await webApiService.EnsureAccountExists();
                                        webApiService.ApiRequiredInfo.AccountId = accountId;
                                        Properties.Settings.Default["AccountId"] = accountId;
                                        var apiAccessKey = await webApiService.GetApiAccessKey();
                                        webApiService.ApiRequiredInfo.ApiAccessKey = apiAccessKey;
                                        Properties.Settings.Default["ApiAccessKey"] = apiAccessKey;
                                    }

                                    // Still no key after three tries: warn the user and sign the
                                    // form out.
                                    if (string.IsNullOrEmpty(Properties.Settings.Default["ApiAccessKey"]?.ToString()))
                                    {
                                        NotifyIcon notificationIcon = new NotifyIcon()
                                        {
                                            Icon = System.Drawing.SystemIcons.Warning,
                                            BalloonTipTitle = "Something went wrong!",
                                            BalloonTipText = "Please sign in again.",
                                            BalloonTipIcon = ToolTipIcon.None,
                                            Visible = true
                                        };
                                        notificationIcon.ShowBalloonTip(5000);
                                        await form.signOut();
                                    }
                                }

                                // Leaves right after a pass once cancelled, so a replaced loop
                                // does not poll again.
                                if (cancellationTokenSource.IsCancellationRequested)
                                {
                                    break;
                                }
                            }
                            else
                            {
                                // Signed out: wait a second before looking for a JWT again,
                                // instead of spinning.
                                await Task.Delay(1000);
                            }
                        }
                    }
                    finally
                    {
                        //Release the lock
                        autoResetEvent.Set();
                    }
                }
            });

            // This loop has no cancellation token and runs until the process exits, so it is
            // started only by the first Start.
            macAddressLoop = macAddressLoop ?? Task.Run(async () => {
                while (true)
                {
                    // Not guarded by the semaphore. It only reads adapters and writes
                    // CurrentMacAddress.
                    getCurrentMacAddress();
                    await Task.Delay(5000);
                }
            });
        }

        /// <summary>
        /// Picks adapters that are up, are not loopback, and have no "vethernet" in their name.
        /// OrderBy on a bool puts false first, so wired adapters come before Wi-Fi. For example,
        /// with Ethernet and Wi-Fi both up, the Ethernet MAC is used.
        /// </summary>
        public void getCurrentMacAddress()
        {
            var nics = NetworkInterface.GetAllNetworkInterfaces().ToList();
            string currentMacAddress = Properties.Settings.Default["CurrentMacAddress"].ToString();

            // best description of algorythm: https://stackoverflow.com/a/27567092
            var nic = nics.Where(x => x.OperationalStatus == OperationalStatus.Up && x.NetworkInterfaceType != NetworkInterfaceType.Loopback && !x.Name.ToLower().Contains("vethernet")).OrderBy(x => x.NetworkInterfaceType == NetworkInterfaceType.Wireless80211).FirstOrDefault();
            if (nic != null)
            {
                var macAddress = nic.GetPhysicalAddress().ToString();
                if (currentMacAddress == macAddress)
                {
                    // Raised even when the MAC is unchanged, so listeners get a fresh value every
                    // 5 seconds.
                    MacAddressChanged?.Invoke(null, currentMacAddress);
                    return;
                }
                else
                {
                    Properties.Settings.Default["CurrentMacAddress"] = macAddress;
                    MacAddressChanged?.Invoke(null, macAddress);
                    return;
                }
            }
            // With no qualifying adapter, the empty string is stored and reported.
            Properties.Settings.Default["CurrentMacAddress"] = "";
            MacAddressChanged?.Invoke(null, "");
        }

        /// <summary>
        /// A response with a desk stores the MAC in MacAddressToCheck, so later polls treat it as
        /// the checked-in address. CheckedInChange is raised either way, with a null result when
        /// CheckinDesk returned null after an unauthorized sign-out.
        /// </summary>
        private async Task CheckInAsync(string macAddress)
        {
            // Only null is skipped. An empty address still goes to the API.
            if (macAddress != null)
            {
                
                var response = await VelroRelApiCall.CheckinDesk(macAddress);

                if (response?.Result?.Desk != null)
                {
                    LogFactory.Logger.Info("desk found");
                    Properties.Settings.Default["MacAddressToCheck"] = macAddress;
                    CheckedInChange?.Invoke(this, response?.Result);
                }
                else
                {
                    CheckedInChange?.Invoke(this, response?.Result);
                }
                LastCheckedChanged?.Invoke(null, "");
            }   
        }

        /// <summary>
        /// Only a successful checkout clears MacAddressToCheck and raises CheckedInChange with
        /// null. CheckoutDesk returns false on an unauthorized response, which leaves the stored
        /// address in place.
        /// </summary>
        public async Task CheckOutAsync(string macAddress)
        {
            if (macAddress != null)
            {
                bool checkedOut = await VelroRelApiCall.CheckoutDesk(macAddress);
                if (checkedOut)
                {
                    Properties.Settings.Default["MacAddressToCheck"] = string.Empty;

                    CheckedInChange?.Invoke(this, null);
                }
                LastCheckedChanged?.Invoke(null, "");
                return;
            }          
        }

        /// <summary>
        /// Example traces. Stored "AABB" and current "CCDD": check out AABB, then check in CCDD.
        /// Stored empty and current "CCDD": check in only. Same non-empty value: check in again on
        /// every poll. Both empty: raise CheckedInChange with null and make no API call.
        /// </summary>
        public async Task GetMacAddress()
        {
            await semaphoreSlim.WaitAsync();
            string macAddressToCheck = Properties.Settings.Default["MacAddressToCheck"].ToString();
            try
            {
                // With no connection it returns without raising any event, and the finally still
                // releases the semaphore.
                if (!Utilities.Utils.CheckForInternetConnection())
                {
                    LogFactory.Logger.Info("No Internet");
                    return;
                }
                var nics = NetworkInterface.GetAllNetworkInterfaces().ToList();
                // best description of algorythm: https://stackoverflow.com/a/27567092
                var nic = nics.Where(x => x.OperationalStatus == OperationalStatus.Up && x.NetworkInterfaceType != NetworkInterfaceType.Loopback && !x.Name.ToLower().Contains("vethernet")).OrderBy(x => x.NetworkInterfaceType == NetworkInterfaceType.Wireless80211).FirstOrDefault();
                // No qualifying adapter gives an empty address, as getCurrentMacAddress reports it.
                string newMacAddress = nic?.GetPhysicalAddress().ToString() ?? string.Empty;
                if (newMacAddress != macAddressToCheck)
                {
                    if (!string.IsNullOrEmpty(macAddressToCheck))
                    {
                        // desk changed; check out previous mac address first
                        await this.CheckOutAsync(macAddressToCheck);
                    }
                    await this.CheckInAsync(newMacAddress);
                }
                else
                {
                    if (string.IsNullOrEmpty(newMacAddress))
                    {
                        this.CheckedInChange?.Invoke(this, null);
                    } else
                    {
                        await this.CheckInAsync(newMacAddress);
                    }
                }
            }
            finally
            {
                // Released in finally, so an early return or an exception does not block every
                // later poll.
                semaphoreSlim.Release();
            }
        }
    }
}
