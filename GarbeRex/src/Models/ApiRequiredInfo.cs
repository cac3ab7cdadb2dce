/*
 * Caller-supplied identity and credentials that WebApiHttpClientManager turns into headers:
 * account fields, a bearer AccessToken, and an ApiAccessKey.
 */
namespace GarbeRex.Models
{
    public class ApiRequiredInfo
    {
        public int OrganisationId { get; set; }
        public string AccountType { get; set; }
        public int AccountId { get; set; }
        public string AccountName { get; set; }
        public bool IsResident { get; set; }
        public bool IsMember { get; set; }
        public string AccessToken { get; set; }
        public string ApiAccessKey { get; set; }

    }
}
