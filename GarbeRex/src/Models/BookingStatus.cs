/*
 * Booking states, numbered from 0 for Booked to 5 for Unknown.
 */
namespace GarbeRex.Models
{
    public enum BookingStatus
    {
        Booked,
        Canceled,
        CheckedIn,
        CheckedOut,
        Declined,
        Unknown
    }
}
