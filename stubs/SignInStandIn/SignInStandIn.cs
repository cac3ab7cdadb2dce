// SignInStandIn: a plain stand-in for the Microsoft sign-in (MSAL) calls that AzureAuthenticationService
// makes; not Microsoft's library. MacAddress builds against it instead of the Microsoft.Identity.Client
// package with -p:SignInStandIn=true, because the Microsoft identity platform can't be reached here and
// MSAL's interactive window is an embedded browser that Mono can't show. No Microsoft service is called:
// the interactive sign-in signs in the account named in the environment variable SIGNIN_STANDIN_ACCOUNT,
// with a JWT-shaped, unsigned access token naming it; unset or empty, it fails as a cancelled sign-in does.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace Microsoft.Identity.Client
{
    public interface IAccount
    {
        string Username { get; }
    }

    public interface IPublicClientApplication
    {
        AcquireTokenInteractiveParameterBuilder AcquireTokenInteractive(IEnumerable<string> scopes);

        Task<IEnumerable<IAccount>> GetAccountsAsync();

        Task RemoveAsync(IAccount account);
    }

    public class MsalException : Exception
    {
        public MsalException(string message) : base(message)
        {
        }
    }

    public class AuthenticationResult
    {
        public string AccessToken { get; internal set; }

        public IAccount Account { get; internal set; }
    }

    public sealed class PublicClientApplicationBuilder
    {
        public static PublicClientApplicationBuilder Create(string clientId)
        {
            return new PublicClientApplicationBuilder();
        }

        public PublicClientApplicationBuilder WithAuthority(string authorityUri, bool validateAuthority = true)
        {
            return this;
        }

        public PublicClientApplicationBuilder WithRedirectUri(string redirectUri)
        {
            return this;
        }

        public IPublicClientApplication Build()
        {
            return new PublicClientApplication();
        }
    }

    public sealed class AcquireTokenInteractiveParameterBuilder
    {
        private readonly PublicClientApplication application;

        internal AcquireTokenInteractiveParameterBuilder(PublicClientApplication application)
        {
            this.application = application;
        }

        public Task<AuthenticationResult> ExecuteAsync()
        {
            string username = Environment.GetEnvironmentVariable("SIGNIN_STANDIN_ACCOUNT");
            if (string.IsNullOrEmpty(username))
            {
                throw new MsalException("authentication_canceled: SIGNIN_STANDIN_ACCOUNT is not set.");
            }

            var account = new Account { Username = username };
            application.Accounts.Add(account);
            string token = Base64Url("{\"alg\":\"none\",\"typ\":\"JWT\"}") + "." + Base64Url("{\"preferred_username\":\"" + username + "\"}") + ".";
            return Task.FromResult(new AuthenticationResult { AccessToken = token, Account = account });
        }

        private static string Base64Url(string json)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(json)).TrimEnd('=').Replace('+', '-').Replace('/', '_');
        }
    }

    internal class Account : IAccount
    {
        public string Username { get; set; }
    }

    internal class PublicClientApplication : IPublicClientApplication
    {
        internal readonly List<IAccount> Accounts = new List<IAccount>();

        public AcquireTokenInteractiveParameterBuilder AcquireTokenInteractive(IEnumerable<string> scopes)
        {
            return new AcquireTokenInteractiveParameterBuilder(this);
        }

        public Task<IEnumerable<IAccount>> GetAccountsAsync()
        {
            return Task.FromResult<IEnumerable<IAccount>>(Accounts.ToList());
        }

        public Task RemoveAsync(IAccount account)
        {
            Accounts.Remove(account);
            return Task.CompletedTask;
        }
    }
}
