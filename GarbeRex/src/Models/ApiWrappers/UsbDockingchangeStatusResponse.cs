/*
 * Desk location details deserialized from the check-in reply body and handed to CheckDeskIn's
 * caller inside a ResultGeneric.
 */
namespace GarbeRex.Models.ApiWrappers
{
    public class UsbDockingchangeStatusResponse
    {
        public string Level { get; set; }
        public string Location { get; set; }
        public string Desk { get; set; }
        public int DeskId { get; set; }
        public string OrganisationName { get; set; }
    }
}
