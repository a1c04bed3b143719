/*
 * Polls a file's last-write time at a fixed interval through ThreadJobService and calls a
 * parameterless callback when that time changes. The constructor queues the first run one interval
 * ahead. Each Run queues the job again, so polling goes on for as long as the service keeps
 * running jobs. The first check that finds the file only records a baseline and does not fire the
 * callback.
 */
using System;
using System.IO;
using TorveNor.ServiceLayer;
using static TorveNor.ServiceLayer.Settings;
using TorveNor.Utilities;

namespace TorveNor
{
    /// <summary>
    /// This ThreadJob checks the file to see if it's been updated at the specified interval.
    /// When it detects an updated file, it calls the callback method with no parameters
    /// </summary>
    public class CheckFileThreadJob : IThreadJob
    {
        private string fileName;
        private CallbackMethod methodToCall;
        private TimeSpan howMuchTimeBetween;
        /// <summary>
        /// This stays null until a run finds the instance started and the file present.
        /// </summary>
        private DateTime? lastCheck = null;

        public CheckFileThreadJob(string fileName, CallbackMethod methodToCall, TimeSpan howMuchTimeBetween)
        {
            this.fileName = fileName;
            this.methodToCall = methodToCall;
            this.howMuchTimeBetween = howMuchTimeBetween;

            ThreadJobService.AddToQueue(DateUtilities.FastNow().AddSeconds(howMuchTimeBetween.TotalSeconds), this);
        }

        public string Id
        {
            get { return fileName + " CheckJob"; }
        }

        public void Run()
        {
            // While the instance is not started or the file is missing, nothing is compared, but
            // the job is still queued again below.
            if (InstanceSettings.Status == InstanceStatus.Started && File.Exists(fileName))
            {
                if (!this.lastCheck.HasValue)
                {
                    this.lastCheck = File.GetLastWriteTime(this.fileName);
                }
                else if (this.lastCheck.Value != File.GetLastWriteTime(this.fileName))
                {
                    this.lastCheck = File.GetLastWriteTime(this.fileName);
                    methodToCall();
                }
            }

            // The job is queued again on every path, so a skipped check does not stop the polling.
            ThreadJobService.AddToQueue(DateUtilities.FastNow().Add(this.howMuchTimeBetween), this);
        }

        public delegate void CallbackMethod();
    }
}
