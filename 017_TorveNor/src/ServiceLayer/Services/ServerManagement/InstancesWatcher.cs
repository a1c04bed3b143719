using System;
using TorveNor.Utilities;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer.Services.ServerManagement
{
    /// <summary>
    /// Self-rescheduling job: each run refreshes auto-start status, starts instances that should be
    /// running, then queues itself again one minute later.
    /// </summary>
    public class InstancesWatcher : IThreadJob
    {
        const string QUEUE_NAME = "instances_watcher";

        public string Id
        {
            get { return this.id; }
        }

        private string id = Guid.NewGuid().ToString();

        public void Run()
        {
            try
            {
                InstanceUtility.RefreshAutoStartInstancesStatus(UserContextHolder.GetCurrent());

                //system will try to start all instances, that are supposed to run, but they are not
                InstanceService.Instance.StartAllInstances(UserContextHolder.GetCurrent());
            }
            finally
            {
                // Rescheduling is in a finally block, so the watcher is queued again even when
                // an exception is thrown earlier in Run.
                ThreadJobService.AddToQueue(DateUtilities.Now() + TimeSpan.FromMinutes(1), this, QUEUE_NAME);
            }
        }

        /// <summary>
        /// Each call queues another watcher; calling it twice gives two cycles running every
        /// minute.
        /// </summary>
        public static void Initialize()
        {
            ThreadJobService.AddToQueue(DateUtilities.Now(), new InstancesWatcher(), QUEUE_NAME);
        }
    }
}
