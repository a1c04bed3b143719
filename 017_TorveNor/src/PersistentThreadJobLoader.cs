/*
 * Recurring job that claims due persistent thread jobs from storage and hands them to the thread
 * job service. Each Run takes a fresh id and repeatedly leases the next stored record due within
 * ten minutes. It deserializes that record's job, copies the lease reference onto it, and queues
 * it at its recorded time and queue, stopping once no record comes back. Initialize starts the
 * cycle one minute out, and each run reschedules itself ten minutes later.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using static TorveNor.Design.ConfigurationStorage.DataGraph;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer;
using TorveNor.Utilities;
using TorveNor.Utilities.Extensions;
using System.Threading;

namespace TorveNor
{
    public class PersistentThreadJobLoader : IThreadJob, IInitializable
    {
        static ORM<PersistentThreadData> orm = new ORM<PersistentThreadData>();
        public string Id 
        { 
            get{ 
                return "AutoReset Thread Job Loader"; 
            }
        }
        
        public void Run()
        {
            try
            {
                // Give the next lease a Unique Id to check against
                string id = SequentialGuid.NewGuid().ToString();

                PersistentThreadData nextLeasedEntity = GetNext(id);
                while (nextLeasedEntity != null)
                {
                    IPersistentThreadJob job = WritableHelper.Read(nextLeasedEntity.JobData, ReferenceUpdatePolicy.ForceUpdate) as IPersistentThreadJob;
                    job.LeaseId = nextLeasedEntity.LeaseReferenceId;
                    
                    ThreadJobService.InternalAddThreadJob(nextLeasedEntity.NextRunTime, job, nextLeasedEntity.QueueName, null, true);
                    nextLeasedEntity = GetNext(id);
                }
            }
            finally
            {
                ThreadJobService.AddToPriorityQueue(DateUtilities.Now().AddMinutes(10), this);
            }
        }

        static PersistentThreadData GetNext(string id)
        {
            // The due-time filter and the lease expiry both use now plus ten minutes, the same
            // span as the rerun interval.
            return orm.GetLeasedEntity(id,"PersistentJob", 
                new WhereCondition[] { 
                    new FieldWhereCondition("next_run_time",QueryMatchType.LessThan, DateUtilities.Now().AddMinutes(10)),
                }, DateUtilities.Now().AddMinutes(10));
         }

        public void Initialize()
        {
            ThreadJobService.AddToPriorityQueue(DateUtilities.Now().AddMinutes(1), this);
        }
    }
}
