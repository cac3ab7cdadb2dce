using GarbeRex.Models;
using GarbeRex.Models.ApiWrappers;
using System.Net.Http;
using System.Threading.Tasks;

namespace GarbeRex
{
    /// <summary>
    /// Desk-booking API calls. ApiRequiredInfo must be set before any call.
    /// </summary>
    public interface IWebApiService
    {
        /// <summary>
        /// Ensures the account record exists in the database. If the account does not exist, a new account record will be created/
        /// </summary>
        /// <returns> ID of the existing account (int)</returns>
        Task<int> EnsureAccountExists();

        ApiRequiredInfo ApiRequiredInfo { get; set; }

        /// <summary>
        /// Null means the check-in failed or was skipped.
        /// </summary>
        Task<ResultGeneric<UsbDockingchangeStatusResponse>> CheckDeskIn(string usbDockingMacAddress);

        Task<bool> CheckDeskOut(string usbDockingMacAddress);

        Task<string> GetApiAccessKey();
    }
}
