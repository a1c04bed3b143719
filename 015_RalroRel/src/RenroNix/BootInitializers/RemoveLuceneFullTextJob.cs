/*
 * Upgrade step at ImportComplete on all hosts that looks up the scheduled job with id
 * "RebuildingLuceneFullTextData_Job" under a system user context. If that job exists, it deletes
 * the job's JobSchedule record.
 */
using TorveNor.ServiceLayer;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Services.ScheduledJob;
using TorveNor.ServiceLayer.Utilities;

namespace RenroNix.BootInitializers
{
    public class RemoveLuceneFullTextJob : IBootInitializable, IInitializeUpgrade
    {
        public void Initialize()
        {
            // SystemUserContext is passed in place of a user context for the lookup.
            JobSchedule luceneFullTextScheduleEntity = ScheduledJobService.Instance.GetByID(new SystemUserContext(), "RebuildingLuceneFullTextData_Job");
            // Null means the job is already gone, so nothing is deleted and a repeat run has no
            // effect.
            if (luceneFullTextScheduleEntity != null)
            {
                new ORM<JobSchedule>().Delete(luceneFullTextScheduleEntity);
            }
        }

        public int Ordinal { get { return 1350; } }
        public InitializableHost[] Environments
        {
            get
            {
                return new InitializableHost[]
                {
                    InitializableHost.User,
                    InitializableHost.Control,
                    InitializableHost.Unmanaged
                };
            }
        }

        public InitializablePhase Phase
        {
            get
            {
                return InitializablePhase.ImportComplete;
            }
        }

        public string Name
        {
            get
            {
                return "Remove Lucene Full Text Job";
            }
        }

        public System.Version OnlyRunIfUpgradingFrom => new System.Version("3.0.0.20070");
    }
}
