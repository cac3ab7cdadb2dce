/*
 * Signs a user in with MSAL and loads the shared web API service with an access token, an account
 * id and an API access key. SignIn reuses the token and key stored in application settings when
 * both are present. Otherwise it runs an interactive login, asks the web API for the account id
 * and then for a key, and saves every value to settings. The MSAL client and the web API service
 * are static, so all instances share them. SignOut removes the first cached MSAL account and
 * resets the stored settings.
 */
using MacAddress.Common.Logging;
using Microsoft.Identity.Client;
using GarbeRex.Models;
using GarbeRex.Models.Results;
using GarbeRex.Services.Interfaces;
using System;
using System.Linq;
using System.Threading.Tasks;
using MacAddress;

namespace GarbeRex.Services
{
    public class AzureAuthenticationService : IAuthenticationService
    {
        private static IPublicClientApplication PublicClientApp { get; } = PublicClientApplicationBuilder
            .Create(Constants.ClientId)
            .WithAuthority(Constants.Authority, true)
            .WithRedirectUri(Constants.RedirectUri)
            .Build();

        private static IWebApiService webApiService = WebApiService.Instance;

        private async Task<Microsoft.Identity.Client.AuthenticationResult> SignInUserAndGetDetails()
        {
            // The scope is the web API resource id with "/user_impersonation" appended, which
            // requests delegated access to that API.
            string[] scopes = new string[] { Constants.WebApiResourceId + "/user_impersonation" };

            return await PublicClientApp.AcquireTokenInteractive(scopes)
                .ExecuteAsync().ConfigureAwait(true);
        }

        public async Task<Models.Results.AuthenticationResult> SignIn()
        {
            var res = new Models.Results.AuthenticationResult();
            try
            {
                // Login is skipped only when both the stored key and the stored token are
                // non-empty; the ?. lets a null setting count as empty.
                if (!(string.IsNullOrEmpty(MacAddress.Properties.Settings.Default["ApiAccessKey"]?.ToString())))
                {
                    if (!(string.IsNullOrEmpty(MacAddress.Properties.Settings.Default["JwtAccessToken"]?.ToString())))
                    {
                        webApiService.ApiRequiredInfo = new ApiRequiredInfo()
                        {
                            AccessToken = MacAddress.Properties.Settings.Default["JwtAccessToken"].ToString()
                        };

                        // The cast assumes the AccountId setting holds a boxed int.
                        webApiService.ApiRequiredInfo.AccountId = (int)MacAddress.Properties.Settings.Default["AccountId"];
                        webApiService.ApiRequiredInfo.ApiAccessKey = MacAddress.Properties.Settings.Default["ApiAccessKey"].ToString();

                        // On this path the returned result is the new, unfilled object, with no
                        // Email or AccountId set.
                        return res;
                    }
                }

                var msalResult = await SignInUserAndGetDetails();

                // The token is placed on the shared info before the account and key calls that
                // follow.
                webApiService.ApiRequiredInfo = new ApiRequiredInfo()
                {
                    AccessToken = msalResult.AccessToken
                };

                MacAddress.Properties.Settings.Default["JwtAccessToken"] = msalResult.AccessToken;

                int accountId = await webApiService.EnsureAccountExists();

                webApiService.ApiRequiredInfo.AccountId = accountId;
                MacAddress.Properties.Settings.Default["AccountId"] = accountId;

                string key = await webApiService.GetApiAccessKey();

                webApiService.ApiRequiredInfo.ApiAccessKey = key;
                MacAddress.Properties.Settings.Default["ApiAccessKey"] = key;

                res.Email = msalResult.Account.Username;
                MacAddress.Properties.Settings.Default["AccountName"] = res.Email;

                // Settings are saved once, after all values are gathered, so an exception in an
                // earlier step leaves nothing persisted.
                MacAddress.Properties.Settings.Default.Save();

                res.AccountId = accountId;

                return res;
            }
            catch (Exception ex)
            {
                // Any exception is logged and SignIn then returns null, so callers must handle a
                // null result.
                LogFactory.Logger.Error(ex);
            }

            return null;
        }

        public async Task SignOut()
        {
            var accounts = await PublicClientApp.GetAccountsAsync().ConfigureAwait(true);
            // Only the first cached account is removed.
            var accountToRemove = accounts.FirstOrDefault();

            try
            {
                await PublicClientApp.RemoveAsync(accountToRemove).ConfigureAwait(false);
                // Reset runs only if RemoveAsync succeeds; an MsalException is swallowed and the
                // stored settings are left as they were.
                MacAddress.Properties.Settings.Default.Reset();
            }
            catch (MsalException)
            {
            }
        }
    }
}
