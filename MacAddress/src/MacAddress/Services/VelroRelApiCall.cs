/*
 * Static wrappers over the web API service's desk check-in and check-out, used by the polling
 * service. An unauthorized check-in signs the user out and returns null, and other check-in
 * exceptions are thrown on to the caller. An unauthorized checkout calls SignIn and returns false,
 * so the caller keeps its stored address.
 */
using GarbeRex;
using GarbeRex.Models;
using GarbeRex.Models.ApiWrappers;
using GarbeRex.Services;
using System;
using System.Threading.Tasks;

namespace MacAddress.Services
{
    class VelroRelApiCall
    {
        private static IWebApiService webApiService = WebApiService.Instance;
        private static AzureAuthenticationService authenticationService = new AzureAuthenticationService();

        public static async Task<ResultGeneric<UsbDockingchangeStatusResponse>> CheckinDesk(string macAddress)
        {

            try
            {
                return await webApiService.CheckDeskIn(macAddress);
            }
            catch (UnauthorizedAccessException)
            {
                await authenticationService.SignOut();
                return null;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public static async Task<bool> CheckoutDesk(string macAddress)
        {
            try
            {
                return await webApiService.CheckDeskOut(macAddress);
            }
            catch (UnauthorizedAccessException)
            {
                await authenticationService.SignIn();
                return false;
            }
        }
    }
}
