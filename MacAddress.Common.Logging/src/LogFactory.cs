/*
 * Lazily builds one log4net logger on first access, using double-checked locking so configuration
 * and creation happen once even under concurrent calls.
 */
using log4net;
using System;

namespace MacAddress.Common.Logging
{
    public static class LogFactory
    {
        /// <summary>
        /// Volatile lets the unlocked null check see the reference another thread published.
        /// </summary>
        private static volatile ILog logger;
        private static readonly object syncRoot = new Object();

        /// <summary>
        /// The shared logger, created once and configured from the program's config file.
        /// </summary>
        public static ILog Logger
        {
            get
            {
                if (logger == null)
                {
                    lock (syncRoot)
                    {
                        // Rechecked inside the lock because another thread may have created it
                        // while this one waited.
                        if (logger == null)
                        {
                            // Configuration runs before the logger is fetched.
                            log4net.Config.XmlConfigurator.Configure();
                            logger = LogManager.GetLogger(typeof(LogFactory));
                        }
                    }
                }

                return logger;
            }
        }
    }
}
