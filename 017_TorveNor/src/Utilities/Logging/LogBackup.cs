using TorveNor.ServiceLayer;
using System;
using System.IO;

namespace TorveNor.Utilities.Logging
{
    /// <summary>
    /// Records failures of the logging itself in a plain text file beside the logs, written
    /// directly so that it works when the loggers do not.
    /// </summary>
    public static class LogBackup
    {
        private static readonly object lockObj = new object();

        private static string BackupFilePath
        {
            get
            {
                string folder = Path.Combine(BaseDirectoryConstant.BaseDirectory, "Logs");
                // If the Logs folder cannot be created, the file goes in the base directory.
                try
                {
                    Directory.CreateDirectory(folder);
                }
                catch
                {
                    folder = BaseDirectoryConstant.BaseDirectory;
                }
                return Path.Combine(folder, AppDomain.CurrentDomain.FriendlyName + ".LoggingErrors.log");
            }
        }

        /// <summary>
        /// Callers use this from their catch blocks, so a failure to write the file is not passed
        /// on.
        /// </summary>
        public static void WriteLoggingErrorInBackupFile(Exception ex)
        {
            try
            {
                lock (lockObj)
                {
                    File.AppendAllText(BackupFilePath, string.Format("{0:yyyy-MM-dd HH:mm:ss.fff} {1}{2}", DateTime.Now, ex, Environment.NewLine));
                }
            }
            catch { }
        }
    }
}
