using DeskBookingApi;
using GarbeRex;
using GarbeRex.Models;
using GarbeRex.Models.ApiWrappers;
using GarbeRex.Services;
using log4net;
using log4net.Appender;
using MacAddress.Properties;
using MacAddress.Services;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MacAddress.Tests
{
    /// <summary>
    /// The desk-booking API replacement on the address that the tests' App.config names.
    /// </summary>
    public sealed class DeskBookingApiFixture : IDisposable
    {
        /// <summary>
        /// GetTempFileName creates an empty file. The test constructor writes "{}" into it before
        /// any check-in reads the file.
        /// </summary>
        public readonly string DesksPath = Path.GetTempFileName();
        /// <summary>
        /// The log collects lines from every test in the class, so the assertions search it with
        /// Contains or LastIndexOf instead of matching it whole.
        /// </summary>
        public readonly StringWriter Calls = new StringWriter();
        public readonly DeskBookingServer Server;

        public DeskBookingApiFixture()
        {
            Server = new DeskBookingServer("http://127.0.0.1:5081/", DesksPath, Calls);
            Server.Start();
        }

        public void Dispose()
        {
            // The listener is stopped before the desks file it reads is deleted.
            Server.Stop();
            File.Delete(DesksPath);
        }
    }

    /// <summary>
    /// Sign-in, sign-out, check-in and check-out through the program's own classes, against the
    /// API replacement and the sign-in stand-in.
    /// </summary>
    public class DeskMonitorTests : IClassFixture<DeskBookingApiFixture>
    {
        private const string Account = "ada@example.com";
        /// <summary>
        /// Has the same 12-hex-digit shape as a real address, but it is a known dock only in tests
        /// that pass it to ListDesks.
        /// </summary>
        private const string OldDock = "AABBCCDDEEFF";
        private readonly DeskBookingApiFixture api;
        private readonly AzureAuthenticationService authenticationService = new AzureAuthenticationService();
        private readonly CheckingPollingService pollingService;
        /// <summary>
        /// Every CheckedInChange response is kept in order, including null responses.
        /// </summary>
        private readonly List<UsbDockingchangeStatusResponse> checkedIn = new List<UsbDockingchangeStatusResponse>();
        /// <summary>
        /// Counts LastCheckedChanged events, where one completed pass adds one.
        /// </summary>
        private int lastChecked;

        public DeskMonitorTests(DeskBookingApiFixture api)
        {
            this.api = api;
            // Mono's Reset clears only values already loaded, so load them before resetting.
            _ = Settings.Default.AccountName;
            Settings.Default.Reset();
            Environment.SetEnvironmentVariable("SIGNIN_STANDIN_ACCOUNT", Account);
            // An empty JSON object makes every dock unknown unless a test calls ListDesks.
            File.WriteAllText(api.DesksPath, "{}");
            // No UI message loop runs here, so awaits must not wait for one.
            WindowsFormsSynchronizationContext.AutoInstall = false;
            // This Form1 is never shown, so its Load handler never runs and it never resumes a
            // sign-in or starts polling on its own.
            pollingService = new CheckingPollingService(new Form1());
            pollingService.CheckedInChange += (sender, response) => checkedIn.Add(response);
            pollingService.LastCheckedChanged += (sender, e) => lastChecked++;
        }

        private string CurrentMacAddress()
        {
            string macAddress = null;
            // This relies on getCurrentMacAddress raising MacAddressChanged before it returns; if
            // it does not, the method returns null.
            pollingService.MacAddressChanged += (sender, address) => macAddress = address;
            pollingService.getCurrentMacAddress();
            return macAddress;
        }

        private void ListDesks(params string[] docks)
        {
            // For example, ListDesks("AABBCCDDEEFF") writes {"AABBCCDDEEFF": {"Desk": "D-0",
            // "DeskId": 0, "Level": "0", "Location": "Wing 0", "OrganisationName": "Example
            // Ltd"}}. The index i gives each listed dock its own values.
            File.WriteAllText(api.DesksPath, "{" + string.Join(",", docks.Select((dock, i) =>
                $"\"{dock}\": {{\"Desk\": \"D-{i}\", \"DeskId\": {i}, \"Level\": \"{i}\", \"Location\": \"Wing {i}\", \"OrganisationName\": \"Example Ltd\"}}")) + "}");
        }

        private static void UseUnknownApiKey()
        {
            Settings.Default.ApiAccessKey = "unknown-key";
            // Both the saved key and the service's in-memory key are replaced, so whichever one a
            // call sends, the server finds no account for it and answers 403.
            WebApiService.Instance.ApiRequiredInfo = new ApiRequiredInfo { ApiAccessKey = "unknown-key" };
        }

        [Fact]
        public async Task SignInCreatesTheAccountIssuesAKeyAndSavesTheSettings()
        {
            var result = await authenticationService.SignIn();

            Assert.Equal(Account, result.Email);
            Assert.True(result.AccountId > 0);
            Assert.Equal(result.AccountId, Settings.Default.AccountId);
            Assert.Equal(Account, Settings.Default.AccountName);
            Assert.False(string.IsNullOrEmpty(Settings.Default.JwtAccessToken));
            // 32 characters is the length of the Guid "N" string that the server issues as a key.
            Assert.Equal(32, Settings.Default.ApiAccessKey.Length);
            Assert.Contains(Account + " POST DeskMonitorApiKeyGenerator/GenerateApiKeyForDeskMonitor -> 200", api.Calls.ToString());
        }

        [Fact]
        public async Task StoredSignInResumesWithoutAPrompt()
        {
            var signedIn = await authenticationService.SignIn();
            WebApiService.Instance.ApiRequiredInfo = null;
            Environment.SetEnvironmentVariable("SIGNIN_STANDIN_ACCOUNT", null);

            Assert.NotNull(await authenticationService.SignIn());
            Assert.Equal(signedIn.AccountId, WebApiService.Instance.ApiRequiredInfo.AccountId);
            Assert.Equal(Settings.Default.ApiAccessKey, WebApiService.Instance.ApiRequiredInfo.ApiAccessKey);
            Assert.Equal(Settings.Default.JwtAccessToken, WebApiService.Instance.ApiRequiredInfo.AccessToken);
        }

        [Fact]
        public void ACancelledSignInSavesNothingAndTheWindowSaysSo()
        {
            Environment.SetEnvironmentVariable("SIGNIN_STANDIN_ACCOUNT", null);
            using (var form = new Form1())
            {
                form.Show();
                ((Button)form.Controls["signInButton"]).PerformClick();

                // The controls are looked up by the names set in the designer.
                Assert.Equal("A connection error has occurred. Please try again later.", form.Controls["statusLabel"].Text);
                Assert.True(form.Controls["signInButton"].Visible);
            }
            Assert.Equal("", Settings.Default.JwtAccessToken);
        }

        [Fact]
        public async Task SignOutResetsTheSettingsAndTheWindow()
        {
            using (var form = new Form1())
            {
                // Shown before signing in, so Form1_Load resumes nothing and starts no polling loop
                // that would outlive this test and race the others on the shared settings.
                form.Show();
                // The form is already shown, so its Load handler has run and found no stored token
                // to resume.
                await authenticationService.SignIn();
                await form.signOut();

                Assert.Equal("", Settings.Default.JwtAccessToken);
                Assert.Equal("", Settings.Default.ApiAccessKey);
                Assert.Equal(0, Settings.Default.AccountId);
                Assert.True(form.Controls["signInButton"].Visible);
            }
        }

        [Fact]
        public void TheActiveAdapterMacAddressIsShownAndStored()
        {
            string macAddress = CurrentMacAddress();

            // The address is 12 upper-case hex digits with no separators, the same shape as the
            // dock keys in the desks file.
            Assert.Matches("^[0-9A-F]{12}$", macAddress);
            Assert.Equal(macAddress, Settings.Default.CurrentMacAddress);
        }

        [Fact]
        public async Task AKnownDockChecksInAtItsDesk()
        {
            string macAddress = CurrentMacAddress();
            // Listing the current address as a dock makes the next polling pass find a desk for
            // it.
            ListDesks(macAddress);
            await authenticationService.SignIn();

            await pollingService.GetMacAddress();

            Assert.Equal(macAddress, Settings.Default.MacAddressToCheck);
            var desk = checkedIn.Last();
            // These are the values that ListDesks gives the dock at index 0.
            Assert.Equal(new[] { "D-0", "0", "Wing 0", "Example Ltd" }, new[] { desk.Desk, desk.Level, desk.Location, desk.OrganisationName });
            Assert.Equal(1, lastChecked);
        }

        [Fact]
        public async Task AnUnknownDockChecksInNowhere()
        {
            await authenticationService.SignIn();

            await pollingService.GetMacAddress();

            // For an unknown dock the server answers with JSON null. Single() checks that exactly
            // one CheckedInChange was raised, and ?. accepts a null response.
            Assert.Null(checkedIn.Single()?.Desk);
            // A dock with no desk is not saved as the address to check out later.
            Assert.Equal("", Settings.Default.MacAddressToCheck);
            Assert.Equal(1, lastChecked);
        }

        [Fact]
        public async Task ANewDockChecksOutOfTheOldDeskFirst()
        {
            string macAddress = CurrentMacAddress();
            ListDesks(macAddress, OldDock);
            await authenticationService.SignIn();
            // Checking in at OldDock first gives the server a check-in held by this account, so
            // the check-out later in the pass is answered true.
            await WebApiService.Instance.CheckDeskIn(OldDock);
            Settings.Default.MacAddressToCheck = OldDock;

            await pollingService.GetMacAddress();

            string calls = api.Calls.ToString();
            int checkOut = calls.LastIndexOf($"CheckOut?UsbDeviceId={OldDock} -> 200 true");
            Assert.True(checkOut >= 0);
            // The check-in line coming after the check-out line proves that the old desk is left
            // before the new one is taken.
            Assert.True(calls.LastIndexOf($"CheckIn?UsbDeviceId={macAddress} -> 200") > checkOut);
            Assert.Equal(macAddress, Settings.Default.MacAddressToCheck);
        }

        [Fact]
        public async Task ARefusedCheckOutKeepsTheAddress()
        {
            await authenticationService.SignIn();
            Settings.Default.MacAddressToCheck = OldDock;

            // No desk lists OldDock, so the server holds no check-in for it and answers 200 false.
            await pollingService.CheckOutAsync(OldDock);

            Assert.Contains($"CheckOut?UsbDeviceId={OldDock} -> 200 false", api.Calls.ToString());
            Assert.Equal(OldDock, Settings.Default.MacAddressToCheck);
            Assert.Empty(checkedIn);
        }

        [Fact]
        public async Task OfflinePassCallsNothing()
        {
            await authenticationService.SignIn();
            Settings.Default.MacAddressToCheck = OldDock;
            // With the listener stopped, no call can reach the server. The finally block restarts
            // it even if the pass throws, so the later tests still have a server.
            api.Server.Stop();
            try
            {
                await pollingService.GetMacAddress();
            }
            finally
            {
                api.Server.Start();
            }

            Assert.Empty(checkedIn);
            Assert.Equal(0, lastChecked);
            // An offline pass raises no events and keeps the stored address.
            Assert.Equal(OldDock, Settings.Default.MacAddressToCheck);
            // This expects exactly one MemoryAppender in the log4net configuration the tests load.
            var log = LogManager.GetRepository().GetAppenders().OfType<MemoryAppender>().Single();
            Assert.Contains(log.GetEvents(), e => e.RenderedMessage == "No Internet");
        }

        [Fact]
        public async Task ForbiddenCheckInSignsOut()
        {
            ListDesks(CurrentMacAddress());
            await authenticationService.SignIn();
            UseUnknownApiKey();

            await pollingService.GetMacAddress();

            // A 403 on check-in gives a null response, clears the saved token, which signs the
            // user out, and stores no address.
            Assert.Null(checkedIn.Single());
            Assert.Equal("", Settings.Default.JwtAccessToken);
            Assert.Equal("", Settings.Default.MacAddressToCheck);
        }

        [Fact]
        public async Task ForbiddenCheckOutSignsInAgainAndKeepsTheAddress()
        {
            await authenticationService.SignIn();
            Settings.Default.MacAddressToCheck = OldDock;
            UseUnknownApiKey();

            await pollingService.CheckOutAsync(OldDock);

            Assert.Empty(checkedIn);
            Assert.Equal(OldDock, Settings.Default.MacAddressToCheck);
            Assert.NotEmpty(Settings.Default.JwtAccessToken);
            Assert.Equal(Settings.Default.JwtAccessToken, WebApiService.Instance.ApiRequiredInfo.AccessToken);
            // The pass still counts as checked once, although nothing was checked in.
            Assert.Equal(1, lastChecked);
        }

        [Fact]
        public async Task ARejectedTokenGivesNoAccountAndNoKey()
        {
            // The string has no dots, so the server finds no account in it and answers 401. The
            // service then returns 0 for the account id and an empty key.
            WebApiService.Instance.ApiRequiredInfo = new ApiRequiredInfo { AccessToken = "not-a-token" };

            Assert.Equal(0, await WebApiService.Instance.EnsureAccountExists());
            Assert.Equal("", await WebApiService.Instance.GetApiAccessKey());
        }
    }
}
