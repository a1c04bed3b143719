/*
 * Watches the log settings file and, when its write time changes, resets the log settings and
 * loggers. Initialize queues the first run 180 seconds out, and each Run then queues the next one
 * 60 seconds later. When a change is flagged by HasFileUpdatedFromPortal, Run only stores the new
 * time and clears the flag, without a reset.
 */
using TorveNor.ServiceLayer;
using TorveNor.Utilities;
using TorveNor.Utilities.Logging;
using System;
using System.IO;

namespace TorveNor
{
    public class CheckLogSettings : IThreadJob, IInitializable
    {
        public string Id => "Check Log Category Settings";

        /// <summary>
        /// MinValue means no baseline yet, so the first Run only records the file time.
        /// </summary>
        private DateTime fileDateTime = DateTime.MinValue;
        public void Run()
        {
            if (fileDateTime == DateTime.MinValue)
            {
                fileDateTime = File.GetLastWriteTime(LogSettings.LogSettingsFilePath);
            }
            else
            {
                // Any exception from the file check or the reset is swallowed, so the job is still
                // queued again.
                try
                {
                    if (LogSettings.HasFileUpdatedFromPortal)
                    {
                        fileDateTime = File.GetLastWriteTime(LogSettings.LogSettingsFilePath);
                        LogSettings.HasFileUpdatedFromPortal = false;
                    }
                    else if (File.GetLastWriteTime(LogSettings.LogSettingsFilePath) != fileDateTime)
                    {
                        fileDateTime = File.GetLastWriteTime(LogSettings.LogSettingsFilePath);
                        LogSettings.ResetLogSettingsAndLoggers();
                    }
                }
                catch
                {
                }
            }
            ThreadJobService.AddToQueue(DateUtilities.Now().AddSeconds(60), this);
        }

        public void Initialize()
        {
            ThreadJobService.AddToQueue(DateUtilities.Now().AddSeconds(180), this);
        }
    }
}
