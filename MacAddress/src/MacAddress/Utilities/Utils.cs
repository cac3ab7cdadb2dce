/*
 * Reports connectivity by opening the URL in the InternetCheckUrl app setting. It returns true
 * once the stream opens, reads nothing from it, and returns false on any exception.
 */
using System.Net;

namespace MacAddress.Utilities
{
    public class Utils
    {
        public static bool CheckForInternetConnection()
        {
            try
            {
                using (var client = new WebClient())
                using (client.OpenRead(System.Configuration.ConfigurationManager.AppSettings["InternetCheckUrl"]))
                    return true;
            }
            catch
            {
                return false;
            }
        }
    }
}
