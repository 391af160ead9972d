/*
 * Appends timestamped, typed lines to app.log in the site's App_Data folder. Init sets the file
 * path and must run before any Write. The shorter Write overloads default to Info and no
 * exception, then pass to the full one.
 */
using System;
using System.IO;
using System.Web.Hosting;

namespace Ellavan.Logger
{
    /// <summary>
    /// Appends dated lines to App_Data/app.log under the site's root.
    /// </summary>
    public static class AppLog
    {
        public enum LogMessageType
        {
            Info,
            Error,
            Fatal
        }

        /// <summary>
        /// Serializes appends so lines from concurrent threads are written one at a time.
        /// </summary>
        private static readonly object writeLock = new object();
        private static string logFile;

        public static void Init()
        {
            string dir = HostingEnvironment.MapPath("~/App_Data");
            Directory.CreateDirectory(dir);
            logFile = Path.Combine(dir, "app.log");
        }

        public static void Write(string message)
        {
            Write(message, LogMessageType.Info);
        }

        public static void Write(string message, LogMessageType type)
        {
            Write(message, type, null);
        }

        public static void Write(string message, LogMessageType type, Exception ex)
        {
            // The type prints by enum name, such as [Error], after the local time with
            // milliseconds.
            string line = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " [" + type + "] " + message + Environment.NewLine;
            if (ex != null)
            {
                // The exception's ToString adds its type, message and stack trace on the following
                // lines.
                line += ex + Environment.NewLine;
            }
            lock (writeLock)
            {
                File.AppendAllText(logFile, line);
            }
        }
    }
}
