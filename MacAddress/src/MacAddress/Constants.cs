/*
 * Holds app-wide settings: base URLs for the web API and Microsoft Graph, and the MSAL authority,
 * client id, redirect URI and API resource id that the authentication service uses to build its
 * client and scope. It also holds a polling interval, a secret value and the names of HTTP
 * headers.
 */
namespace MacAddress
{
    public static class Constants
    {
        public const string ApiUrl = "https://app.workplace.example/api/";

        public const string  Authority = "https://login.microsoftonline.com/common";

        public const string WebApiResourceId = "api://<web-api-app-id>";

        public const string ClientId = "<client-id>";
        public const string RedirectUri = "https://VelroRelNative";

        public const string MSGraphURL = "https://graph.microsoft.com/v1.0/";

        public const int AvailabilityPollingInterval = 600000;

        public const string AuthApiSecret = "<auth-api-secret>";

        public const string AccountTypeHeaderName = "AccountType";

        public const string AccountIdHeaderName = "AccountId";

        public const string IsResidentHeaderName = "IsResident";

        public const string IsMemberHeaderName = "IsMember";

        public const string UserTimeZoneHeaderName = "UserTimeZone";

        public const string UserKeyHeaderName = "UserKey";

        public const string EmailHeaderName = "Email";
        /// <summary>
        /// Unlike the const members, this is a mutable static field, so it can be changed at
        /// runtime.
        /// </summary>
        public static string NetworkErrorMessage = "A connection error has occurred. Please try again later.";
    }
}
