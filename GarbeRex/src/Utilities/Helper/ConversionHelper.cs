using System;

namespace GarbeRex.Utilities.Helper
{
    /// <summary>
    /// Conversions for values sent in request headers.
    /// </summary>
    public static class ConversionHelper
    {
        /// <summary>
        /// The id of the local time zone, sent in the UserTimeZone header.
        /// </summary>
        public static string GetCurrentTimeZoneId()
        {
            return TimeZoneInfo.Local.Id;
        }
    }
}
