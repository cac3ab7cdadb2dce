/*
 * Creates a new HttpClient on every call, each based at the configured ApiUrl and routed through
 * RefreshTokenHttpDelegationHandler over a fresh HttpClientHandler. DefaultClient adds identity
 * and environment headers from the given ApiRequiredInfo; AuthorizedClient adds a bearer token on
 * top, while ApiAccessKeyAuthorizedClient adds the access-key header instead. The class is a
 * lazily created singleton, and both authorizing methods store the info they receive on it.
 */
using MacAddress;
using GarbeRex.Interfaces;
using GarbeRex.Models;
using GarbeRex.Utilities.Helper;
using System;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Reflection;

namespace GarbeRex.Utilities
{
    public sealed class WebApiHttpClientManager : IWebApiHttpClientManager
    {
        /// <summary>
        /// Volatile so the unlocked check in Instance never sees a partly built object.
        /// </summary>
        private static volatile WebApiHttpClientManager instance;
        private static object syncRoot = new object();

        /// <summary>
        /// Overwritten by every authorizing call, so it holds the info most recently passed by any
        /// caller.
        /// </summary>
        public ApiRequiredInfo apiRequiredInfo { get; set; }

        /// <summary>
        /// Prevents a default instance of the <see cref="WebApiHttpClientManager"/> class from being created.
        /// </summary>
        private WebApiHttpClientManager()
        {
        }

        /// <summary>
        /// Gets the singleton object of <see cref="WebApiHttpClientManager"/>.
        /// </summary>
        /// <value>
        /// The singleton object of the WebApiHttpClientManager.
        /// </value>
        public static WebApiHttpClientManager Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (syncRoot)
                    {
                        // Repeated under the lock so two threads that both passed the first check
                        // create only one instance.
                        if (instance == null)
                        {
                            instance = new WebApiHttpClientManager();
                        }
                    }
                }

                return instance;
            }
        }

        /// <summary>
        /// Default Http client uses proper authentication and culture headers for calling HTTP actions.
        /// </summary>
        /// <param name="info">Authntication info</param>
        /// <returns>Http Client object with proper authentication and culture headers.</returns>
        public HttpClient DefaultClient(ApiRequiredInfo info)
        {
            // The Uri is built outside the try, so a missing or relative ApiUrl throws to the
            // caller.
            HttpClient client = new HttpClient(new RefreshTokenHttpDelegationHandler(new HttpClientHandler())) { BaseAddress = new Uri(Constants.ApiUrl) };

            // Headers are added in order and the first failure silently ends the sequence; a null
            // info, for example, stops at the account id header and returns a client carrying only
            // the version and account type headers.
            try
            {
                client.DefaultRequestHeaders.Add(Constants.VersionNumber, Assembly.GetEntryAssembly().GetName().Version.ToString());
                client.DefaultRequestHeaders.Add(Constants.AccountTypeHeaderName, "Microsoft");
                client.DefaultRequestHeaders.Add(Constants.AccountIdHeaderName, info.AccountId.ToString());
                client.DefaultRequestHeaders.Add(Constants.EmailHeaderName, info.AccountName);
                client.DefaultRequestHeaders.Add(Constants.UserTimeZoneHeaderName, ConversionHelper.GetCurrentTimeZoneId());
                client.DefaultRequestHeaders.Add(Constants.IsResidentHeaderName, info.IsResident.ToString());
                client.DefaultRequestHeaders.Add(Constants.IsMemberHeaderName, info.IsMember.ToString());
            }
            catch (Exception)
            {
            }

            return client;
        }

        public HttpClient AuthorizedClient(ApiRequiredInfo info)
        {
            apiRequiredInfo = info;

            HttpClient client = DefaultClient(info);
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", apiRequiredInfo.AccessToken);

            return client;
        }

        public HttpClient ApiAccessKeyAuthorizedClient(ApiRequiredInfo info,bool state)
        {
            apiRequiredInfo = info;

            HttpClient client = DefaultClient(info);
            client.DefaultRequestHeaders.Add(Constants.ApiAccessKeyHeaderName, info.ApiAccessKey);
           
            return client;
        }
    }
}
