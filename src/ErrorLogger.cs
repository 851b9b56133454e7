using System;
using System.IO;

namespace MixConfigurator
{
    /// <summary>
    /// Appends error texts to a log file in the user's application-data folder.
    /// </summary>
    public static class ErrorLogger
    {
        private static readonly object sync = new object();

        /// <summary>
        /// Writes the text with a time stamp. Called in catch blocks and on worker threads, so it
        /// never throws; a text that cannot be written is dropped.
        /// </summary>
        public static void LogErrorFile(string text)
        {
            try
            {
                string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "MixConfigurator");
                lock (sync)
                {
                    Directory.CreateDirectory(folder);
                    File.AppendAllText(Path.Combine(folder, "errors.log"), DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " " + text + Environment.NewLine);
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
