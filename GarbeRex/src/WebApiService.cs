/*
 * Sends the program's web API requests. Each public method gets a new HttpClient from the
 * WebApiHttpClientManager singleton, built from the shared ApiRequiredInfo, sends one request,
 * converts the reply through one of the private parsers and disposes the client.
 * EnsureAccountExists and GetApiAccessKey use the bearer-token client; CheckDeskIn and
 * CheckDeskOut use the access-key client and send nothing while any local TCP connection uses port
 * 443. Failures turn into default return values, except that the forbidden-status exception is
 * logged and rethrown by the two desk calls.
 */
using MacAddress;
using MacAddress.Common.Logging;
using Newtonsoft.Json;
using GarbeRex.Interfaces;
using GarbeRex.Models;
using GarbeRex.Models.ApiWrappers;
using GarbeRex.Utilities;
using System;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Text;
using System.Threading.Tasks;

namespace GarbeRex
{
    public class WebApiService : IWebApiService
    {
        private static readonly object syncRoot = new object();

        /// <summary>
        /// Used by every parser; JSON nulls are skipped, so target members keep their defaults.
        /// </summary>
        private static readonly JsonSerializerSettings JsonSettings = new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore };
        private static volatile WebApiService instance;

        /// <summary>
        /// Must be set before any request; a null value makes CheckDeskIn and CheckDeskOut throw
        /// during client creation, while the other two methods return their defaults.
        /// </summary>
        public ApiRequiredInfo ApiRequiredInfo { get; set; }

        public WebApiService()
        {
        }

        /// <summary>
        /// Gets web api service.
        /// </summary>
        /// <value>
        /// The IWebApiService instance.
        /// </value>
        public static IWebApiService Instance
        {
            // The second check inside the lock stops two threads that both saw null from each
            // creating an instance.
            get
            {
                if (instance == null)
                {
                    lock (syncRoot)
                    {
                        if (instance == null)
                        {
                            instance = new WebApiService();
                        }
                    }
                }

                return instance;
            }
        }

        public async Task<int> EnsureAccountExists()
        {
            // Stays 0 unless a success response deserializes to a non-null object, so 0 also
            // covers every failure, including a forbidden response.
            var accountExistsId = 0;
            try
            {
                using (var client = WebApiHttpClientManager.Instance.AuthorizedClient(ApiRequiredInfo))
                {
                    var httpResponse = await client.GetAsync("v2/account/ensureAccountExists");

                    if (httpResponse.IsSuccessStatusCode)
                    {
                        var responseString = await httpResponse.Content.ReadAsStringAsync();

                        // Property names match case-insensitively, so a body such as {"id":42}
                        // yields 42.
                        var response = JsonConvert.DeserializeObject<EnsureAccountExistsResponse>(responseString);
                        if (response != null)
                        {
                            accountExistsId = response.Id;
                        }
                    }
                }
            }
            catch (Exception)
            {
            }

            return accountExistsId;
        }

        /// <summary>
        /// Returns unigue key from API to be used in conjustion with UsbMacAddress for all subsequent API calls
        /// </summary>
        /// <returns></returns>
        public async Task<string> GetApiAccessKey()
        {
            // Returned when the request or parsing fails; a parsed wrapper lacking Result gives
            // null instead.
            string apiAccessKey = string.Empty;
            try
            {
                using (var client = WebApiHttpClientManager.Instance.AuthorizedClient(ApiRequiredInfo))
                {
                    var collection = new { workspaceID = 2, UsbMacAddress = "MACADRESS4" };

                    var stringContent = new StringContent(JsonConvert.SerializeObject(collection), Encoding.UTF8, "application/json");

                    var httpResponse = await client.PostAsync("DeskMonitorApiKeyGenerator/GenerateApiKeyForDeskMonitor", stringContent);

                    // The whole body is read as a ResultGeneric<string>; the parser forces
                    // IsSuccess to true, so only Result is used.
                    var response = await ParseGenericHttpResponse<string>(httpResponse);
                    if (response != null)
                    {
                        apiAccessKey = response.Result;
                    }
                }
            }
            catch (Exception)
            {
            }

            return apiAccessKey;
        }

        /// <summary>
        /// Returns null for missing or zero-length content, for unparsable JSON, and for a JSON
        /// null body, where setting IsSuccess on the null result throws and is swallowed. A null
        /// ContentLength (unknown length) is not zero, so that body is still read.
        /// </summary>
        private async Task<ResultGeneric<T>> ParseGenericHttpResponse<T>(HttpResponseMessage httpResponse)
        {
            ResultGeneric<T> result = null;
            if (httpResponse?.Content != null && httpResponse.Content.Headers.ContentLength != 0)
            {
                string response = await httpResponse.Content.ReadAsStringAsync();
                try
                {
                    result = JsonConvert.DeserializeObject<ResultGeneric<T>>(response, JsonSettings);
                    result.IsSuccess = true;
                }
                catch (Exception)
                {
                }
            }
            return result;
        }


        /// <summary>
        /// Returns null when local port 443 is in use, when the server answers an error status, when
        /// the response cannot be parsed or when any error occurs. A forbidden response instead
        /// throws UnauthorizedAccessException to the caller.
        /// </summary>
        public async Task<ResultGeneric<UsbDockingchangeStatusResponse>> CheckDeskIn(string usbDockingMacAddress)
        {
            // Created outside the try, so a failure here, such as a missing ApiUrl, reaches the
            // caller instead of becoming null.
            HttpClient client = WebApiHttpClientManager.Instance.ApiAccessKeyAuthorizedClient(ApiRequiredInfo,true);
            try
            {
                if (!IsPortAvailable())
                {
                    LogFactory.Logger.Error("ChangeTheStatusOfSpaceUsingUsbDockingMacAddress port 443 is not available");
                    return null;

                }

                HttpResponseMessage httpResponse = await client.PostAsync("deskMonitor/CheckIn?UsbDeviceId=" + usbDockingMacAddress, null);
                if (!httpResponse.IsSuccessStatusCode)
                {
                    return null;
                }
                return await ParseGenericHttpResponseResultOnly<UsbDockingchangeStatusResponse>(httpResponse);
            }
            catch (UnauthorizedAccessException ex)
            {
                LogFactory.Logger.Error(ex);
                throw ex;
            }
            catch (Exception)
            {
                return null;
            }
            finally
            {
                client.Dispose();
            }
        }




        /// <summary>
        /// Returns true only when the body parses as the boolean true.
        /// </summary>
        public async Task<bool> CheckDeskOut(string usbDockingMacAddress)
        {
            HttpClient client = WebApiHttpClientManager.Instance.ApiAccessKeyAuthorizedClient(ApiRequiredInfo,true);
            try
            {
                if (!IsPortAvailable())
                {
                    LogFactory.Logger.Error("ChangeTheStatusOfSpaceUsingUsbDockingMacAddress port 443 is not available");
                    return false;

                }

                // The status code is not checked here; an error response whose body is true still
                // returns true.
                HttpResponseMessage httpResponse = await client.PostAsync("deskMonitor/CheckOut?UsbDeviceId=" + usbDockingMacAddress, null);

                var response = await ParseBoolHttpResponse<bool>(httpResponse);

                return response.IsSuccess && response.Result;
            }
            catch (UnauthorizedAccessException ex)
            {
                LogFactory.Logger.Error(ex);
                throw ex;
            }
            catch (Exception)
            {
                return false;
            }
            finally
            {
                client.Dispose();
            }
        }


        /// <summary>
        /// Returns false as soon as any active TCP connection has local port 443, and true for an
        /// empty list; only the local end point is compared.
        /// </summary>
        private bool IsPortAvailable()
        {

            IPGlobalProperties ipGlobalProperties = IPGlobalProperties.GetIPGlobalProperties();
            TcpConnectionInformation[] connections = ipGlobalProperties.GetActiveTcpConnections();

            int port = 443;
            bool isAvailable = true;

            foreach (TcpConnectionInformation connectionInfo in connections)
            {
                if (connectionInfo.LocalEndPoint.Port == port)
                {
                    isAvailable = false;
                    break;
                }
            }
            return isAvailable;

        }


        /// <summary>
        /// The result exists before deserializing, so an unparsable body returns a non-null result
        /// with IsSuccess false and Result at its default; only missing or zero-length content
        /// returns null, and a JSON null body gives IsSuccess true with a null Result for a class
        /// type.
        /// </summary>
        private async Task<ResultGeneric<T>> ParseGenericHttpResponseResultOnly<T>(HttpResponseMessage httpResponse)
        {
            ResultGeneric<T> result = null;
            if (httpResponse?.Content != null && httpResponse.Content.Headers.ContentLength != 0)
            {
                string response = await httpResponse.Content.ReadAsStringAsync();
                try
                {
                    result = new ResultGeneric<T>();
                    result.Result = JsonConvert.DeserializeObject<T>(response, JsonSettings);
                    result.IsSuccess = true;
                }
                catch (Exception)
                {
                }
            }
            return result;
        }

        private async Task<ResultGeneric<bool>> ParseBoolHttpResponse<T>(HttpResponseMessage httpResponse)
        {
            // Never null, so CheckDeskOut reads IsSuccess without a null check; IsSuccess stays
            // false unless parsing succeeds.
            ResultGeneric<bool> result = new ResultGeneric<bool>();
            
            if (httpResponse?.Content != null && httpResponse.Content.Headers.ContentLength != 0)
            {
              
                string response = await httpResponse.Content.ReadAsStringAsync();
                try
                {                    
                    // bool.Parse takes only true or false, ignoring case and surrounding white
                    // space: "True" gives true, while 1 or a quoted "true" throws.
                    result.Result = bool.Parse(response);
                    result.IsSuccess = true;
                }
                catch (Exception)
                {
                }
            }
            return result;
        }






    }



}
