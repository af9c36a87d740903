using System;
using System.IO;

namespace EvdeFen.Internal.System
{
    /// <summary>
    /// Log file writer: Gs.l(path) opens the log, G(level, message) appends a line.
    /// </summary>
    internal class Gs
    {
        /// <summary>
        /// Static, so writers in one process never mix lines, even for the same file; other
        /// processes are not covered by this lock.
        /// </summary>
        private static Object fileLock = new Object();
        private String path;

        private Gs(String path)
        {
            this.path = path;
        }

        public static Gs l(String path)
        {
            return new Gs(path);
        }

        public void G(int level, String message)
        {
            lock (fileLock)
            {
                // Local time with no offset, followed by the level number in brackets.
                File.AppendAllText(this.path, DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss.fff") + " [" + level + "] " + message + Environment.NewLine);
            }
        }
    }
}
