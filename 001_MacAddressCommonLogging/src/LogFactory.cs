using log4net;
using System;

namespace MacAddress.Common.Logging
{
    public static class LogFactory
    {
        /// <summary>
        /// Volatile so a fully initialized logger is visible across threads.
        /// </summary>
        private static volatile ILog logger;
        /// <summary>
        /// Lock object for creating the shared logger.
        /// </summary>
        private static readonly object syncRoot = new Object();
    }
}
