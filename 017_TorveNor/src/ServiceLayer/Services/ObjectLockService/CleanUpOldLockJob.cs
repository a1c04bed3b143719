/*
 * This job runs hourly and, only on the job server of a clustered installation, deletes stored
 * object locks whose locked_until is more than 90 minutes old. Initialize queues the first run an
 * hour ahead. Each Run requeues itself in its finally block, so the cycle continues even after a
 * failed delete.
 */
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Services.Portal;
using System;
using Me = TorveNor.ServiceLayer.Services.Portal.PlatformServer;

namespace TorveNor.ServiceLayer.Services.ObjectLockService
{
    public class CleanUpOldLockJob : IThreadJob, IInitializable
    {
        public string Id { get => "Cleanup Old Locks"; }

        public void Run()
        {
            try
            {
                // For example, a run at 12:00 removes locks with locked_until before 10:30.
                if (ModuleSettingsAccessor<ClusteringSettings>.GetSettings().TurnOnClustering && Me.GetMe(true).IsJobServer)
                    ObjectLockService.orm.Delete(new FieldWhereCondition("locked_until", QueryMatchType.LessThan, DateTime.Now.Subtract(TimeSpan.FromHours(1.5))));
            }
            finally
            {
                ThreadJobService.AddToQueue(DateTime.Now.AddHours(1), this);
            }
        }

        public void Initialize()
        {
            ThreadJobService.AddToQueue(DateTime.Now.AddHours(1), (IThreadJob)this);

        }
    }
}
