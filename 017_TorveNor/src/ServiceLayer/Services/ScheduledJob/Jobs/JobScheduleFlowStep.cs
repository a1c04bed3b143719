/*
 * Exposes scheduled-job actions as flow steps: running a JobScheduleWorker once under a system
 * user context, and listing the jobs the thread job service holds.
 */
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.StepImplementations;

namespace TorveNor.ServiceLayer.Services.ScheduledJob.Jobs
{
    [ShapeImageAndColorProvider(null, "flow step images|flow_data.svg")]
    [AutoRegisterMethodsOnClass(true, new string[] { "System", "Advanced", "Scheduled Jobs" })]
    public class JobScheduleFlowStep
    {
        public void QueueJobScheduleJobsNow()
        {
            JobScheduleWorker worker = new JobScheduleWorker(new ServiceLayer.Utilities.SystemUserContext());
            worker.Run();
        }

        public void RestartLoader()
        {
            JobScheduleWorker worker = new JobScheduleWorker(new ServiceLayer.Utilities.SystemUserContext());
        }
        public JobsInQueue[] GetAllJobsInQueue()
        {
            // Callers should allow for a null result, as JobScheduleWorkerWatcher does when it
            // reads the same property.
            return ThreadJobService.AllJobs;
        }
    }
}
