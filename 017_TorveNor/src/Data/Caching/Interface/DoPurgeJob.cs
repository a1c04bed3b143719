/*
 * Schedules a background job that, every five minutes, calls `Purge` on each cache held by
 * `CacheFactory` that implements `ICachePurge`. It walks every instance group and every cache in
 * it. The next run is queued in a finally block, so a purge that throws still leaves the job
 * scheduled. Both the constructor and `Initialize` queue a run on `ThreadJobService`.
 */
using TorveNor.ServiceLayer;
using TorveNor.Utilities;
using System;

namespace TorveNor.Data.Caching.Interface
{
    public class DoPurgeJob : IThreadJob, IInitializable
    {
        private static Log log = new Log("Cache");

        public DoPurgeJob()
        {
            id = "Check Cache For Expired Items";
            UpdateNextRun();
        }

        public string Id
        {
            get
            {
                return this.id;
            }
        }

        public void Run()
        {
            try
            {
                foreach (string instanceName in CacheFactory.caches.Keys)
                {
                    var vals = CacheFactory.caches[instanceName];
                    foreach (string key in vals.Keys)
                    {
                        object o = vals[key];
                        if (o is ICachePurge)
                        {
                            (o as ICachePurge).Purge();
                        }
                    }
                }
            }
            finally
            {
                UpdateNextRun();
            }
        }

        private string id;

        private TimeSpan interval = TimeSpan.FromMinutes(5);

        private void UpdateNextRun()
        {
            // Queues this job to run one interval, five minutes, after the current time.
            ThreadJobService.AddToQueue(DateUtilities.Now().Add(interval), this);
        }

        public void Initialize()
        {
            UpdateNextRun();
        }
    }
}
