/*
 * Shape of the reply read by EnsureAccountExists, which uses only Id.
 */
namespace GarbeRex.Models.ApiWrappers
{
    public class EnsureAccountExistsResponse
    {
        public int Id { get; set; }

        public string Name { get; set; }

        public string Email { get; set; }

        public int? OrganisationId { get; set; }
    }
}
