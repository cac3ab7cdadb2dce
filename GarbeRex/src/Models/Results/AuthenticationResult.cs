/*
 * Sign-in outcome adding the signed-in email and account id.
 */
using GarbeRex.Models;

namespace GarbeRex.Models.Results
{
    public class AuthenticationResult : ResultBase
    {
        public string Email { get; set; }

        public int AccountId { get; set; }
    }
}
