/*
 * Shared configuration: the API base address read from the application's appSettings,
 * authentication parameters, request header names used by WebApiHttpClientManager, and a
 * user-facing network error message.
 */
namespace MacAddress
{
    public static class Constants
    {
        #region WebApi URLs, Headers

        /// <summary>
        /// Read when the class is first used; if the ApiUrl key is absent this is null, and
        /// building a client in WebApiHttpClientManager then throws.
        /// </summary>
        public static readonly string ApiUrl = System.Configuration.ConfigurationManager.AppSettings["ApiUrl"];

        #endregion WebApi URLs, Headers

        #region Authentication Parameters

        public const string Authority = "https://login.microsoftonline.com/common";
        public const string WebApiResourceId = "api://YOUR_WEB_API_RESOURCE_ID";
        public const string ClientId = "YOUR_CLIENT_ID";
        public const string RedirectUri = "https://nativeclient.example";
        public const string MSGraphURL = "https://graph.microsoft.com/v1.0/";
        public const int AvailabilityPollingInterval = 600000; //10 minutes

        #endregion Authentication Parameters

        #region Default Values

        public const string AuthApiSecret = "YOUR_AUTH_API_SECRET";

        #endregion Default Values

        #region Request Headers

        /// <summary>
        /// DefaultClient sends each of these header names except UserKeyHeaderName, filling the
        /// values from ApiRequiredInfo and the local environment.
        /// </summary>
        public const string AccountTypeHeaderName = "AccountType";
        public const string AccountIdHeaderName = "AccountId";
        public const string IsResidentHeaderName = "IsResident";
        public const string IsMemberHeaderName = "IsMember";
        public const string UserTimeZoneHeaderName = "UserTimeZone";
        public const string UserKeyHeaderName = "UserKey";
        public const string EmailHeaderName = "Email";
        public const string VersionNumber = "DeskMonitorVersionNo";

        public const string ApiAccessKeyHeaderName = "ApiAccessKey";

        #endregion Request Headers

        public static string NetworkErrorMessage = "A connection error has occurred. Please try again later.";
    }
}
