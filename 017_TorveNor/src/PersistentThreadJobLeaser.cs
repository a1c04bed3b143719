/*
 * Recurring thread job that keeps persistent job leases alive. Initialize schedules its first run
 * three minutes out. Each Run renews the lease of every persistent job the thread job service
 * currently holds, then reschedules itself one minute later.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer;
using TorveNor.Utilities;
using System;
using System.Linq;

namespace TorveNor
{
    public class PersistentThreadJobLeaser : IThreadJob, IInitializable
    {
        static ORM<PersistentThreadData> orm = new ORM<PersistentThreadData>();
        
        public string Id 
        { 
            get{ 
                return "AutoReset Thread Leaser"; 
            }
        }

        public void Run()
        {
            // Leases should be renewed before they expire
            try
            {
                Array.ForEach(ThreadJobService.AllJobs.OfType<IPersistentThreadJob>().ToArray(),
                    (j) =>
                    {
                        // Renews for 2 minutes, twice the rerun interval, so each lease is
                        // extended well before it runs out.
                        orm.RenewLease(j.LeaseId, "PersistentJob", TimeSpan.FromMinutes(2));
                    }
                );
            }
            finally
            {
                // Rescheduling in finally keeps the cycle going when a renewal throws, though the
                // remaining jobs of that pass wait for the next run.
                ThreadJobService.AddToPriorityQueue(DateUtilities.Now().AddMinutes(1), this);
            }
        }

        public void Initialize()
        {
             ThreadJobService.AddToPriorityQueue(DateUtilities.Now().AddMinutes(3), this);
        }
    }
}
