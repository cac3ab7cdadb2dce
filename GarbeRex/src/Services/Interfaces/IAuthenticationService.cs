using GarbeRex.Models.Results;
using System.Threading.Tasks;

namespace GarbeRex.Services.Interfaces
{
    /// <summary>
    /// Signs the current user in and out.
    /// </summary>
    public interface IAuthenticationService
    {

        /// <summary>
        /// Attempts to login using the current user.
        /// </summary>
        Task<AuthenticationResult> SignIn();

        Task SignOut();
    }
}
