using MacAddress.Common.Logging;
using System;
using System.Threading;
using System.Windows.Forms;

namespace MacAddress
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            // The mutex is created already owned, so only the first copy gets it here with a zero
            // timeout. Any later copy gets false at once, shows the message and exits.
            if (mutex.WaitOne(TimeSpan.Zero, true))
            {
                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);
                Application.ThreadException += new ThreadExceptionEventHandler(CommonExceptionHandlingMethod);
                Application.Run(new Form1());
                mutex.ReleaseMutex();
            }
            else
            {
                MessageBox.Show("Only one instance of Desk Monitor can be running at a time.");
            }
        }

        private static void CommonExceptionHandlingMethod(object sender, ThreadExceptionEventArgs t)
        {
            try
            {
                LogFactory.Logger.Error("Exception caught of in the highest level");
                LogFactory.Logger.Error(t.Exception);

                // An unhandled UI-thread exception restarts the app: it closes the single-instance
                // mutex so the new copy can take it, launches the executable from the startup
                // folder, then kills this process, so the tray tool never stays stopped.
                mutex.Close();
                System.Diagnostics.Process.Start(System.IO.Path.Combine(Application.StartupPath, "MacAddress.exe"));
                System.Diagnostics.Process.GetCurrentProcess().Kill();
            }
            catch (Exception exc)
            {
                LogFactory.Logger.Error(exc);
            }
        }
        /// <summary>
        /// Named system-wide, so every running copy must use this exact name for the
        /// single-instance check to hold.
        /// </summary>
        private static Mutex mutex = new Mutex(true, "{C38F5065-20A9-4182-B010-AB727E5DD662}");
    }
}
