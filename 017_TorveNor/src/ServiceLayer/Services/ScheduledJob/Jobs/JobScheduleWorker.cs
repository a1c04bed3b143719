using System;
using System.Linq;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;

namespace TorveNor.ServiceLayer.Services.ScheduledJob.Jobs
{
    /// <summary>
    /// Runs the pending runs (JobPending) of one job queue: every pass on the job server takes
    /// the runs that are due, queues their jobs and removes the records, then queues itself again.
    /// A pending run is recorded by AddPendingJob, for example when a failed job is retried.
    /// JobScheduleWorkerWatcher keeps one worker per queue alive.
    /// </summary>
    public class JobScheduleWorker : IThreadJob
    {
        private const string DEFAULT_ID = "Job Schedule Worker";

        /// <summary>
        /// Time between two passes.
        /// </summary>
        private static readonly TimeSpan PASS_INTERVAL = TimeSpan.FromSeconds(30);

        private static Log log = new Log("Job Schedule");
        private static ORM<JobPending> pendingOrm = new ORM<JobPending>();
        private static ORM<JobSchedule> jobOrm = new ORM<JobSchedule>();

        private readonly AbstractUserContext userContext;
        private readonly string queueName;

        public JobScheduleWorker(AbstractUserContext userContext) : this(userContext, null)
        {
        }

        /// <summary>
        /// A worker for a job queue other than the default one.
        /// </summary>
        public JobScheduleWorker(AbstractUserContext userContext, string queueName)
        {
            this.userContext = userContext;
            this.queueName = queueName;
        }

        public string Id
        {
            get { return GetId(queueName); }
        }

        private string QueueName
        {
            get { return queueName ?? JobScheduleLoader.JOB_SERVICE_QUEUE; }
        }

        /// <summary>
        /// The thread job id of the worker of a queue; the default queue's worker is "Job
        /// Schedule Worker".
        /// </summary>
        public static string GetId(string queueName)
        {
            return string.IsNullOrEmpty(queueName) || queueName == JobScheduleLoader.JOB_SERVICE_QUEUE
                ? DEFAULT_ID
                : DEFAULT_ID + " - " + queueName;
        }

        public static bool AmIJobServer()
        {
            return JobScheduleLoader.AmIJobServer();
        }

        /// <summary>
        /// Records a run of the job at the given time on its queue (the default queue when none is
        /// given); failure marks a run that retries a failed one.
        /// </summary>
        public static void AddPendingJob(string jobScheduleId, string queueName, DateTime scheduledStart, bool failure)
        {
            if (string.IsNullOrEmpty(jobScheduleId))
                throw new ArgumentNullException("jobScheduleId");
            pendingOrm.Store(new JobPending
            {
                Id = Guid.NewGuid().ToString(),
                JobId = jobScheduleId,
                QueueName = string.IsNullOrEmpty(queueName) ? JobScheduleLoader.JOB_SERVICE_QUEUE : queueName,
                ScheduledStart = scheduledStart,
                Failure = failure
            });
        }

        public void Run()
        {
            try
            {
                if (!AmIJobServer())
                    return;

                DateTime now = DateUtilities.Now();
                JobPending[] due = pendingOrm.Fetch(new WhereCondition[]
                {
                    new FieldWhereCondition("queue_name", QueryMatchType.Equals, QueueName),
                    new FieldWhereCondition("scheduled_start", QueryMatchType.LessThanOrEqualTo, now)
                });

                foreach (JobPending pending in due.OrderBy(p => p.ScheduledStart))
                {
                    try
                    {
                        JobSchedule jobSchedule = jobOrm.Fetch(pending.JobId, false, false);
                        if (jobSchedule != null && jobSchedule.Active && !ScheduledJobWorker.IsJobRunning(jobSchedule.JobScheduleID))
                        {
                            ThreadJobService.AddToQueue(now, new ScheduledJobWorker(userContext, jobSchedule, true), jobSchedule.OverrideJobQueueName ?? QueueName, null, false);
                        }
                    }
                    catch (Exception ex)
                    {
                        log.LogError(this, ex);
                    }
                    finally
                    {
                        pendingOrm.Delete(pending.Id);
                    }
                }
            }
            catch (Exception ex)
            {
                log.LogError(this, "error running pending jobs");
                log.LogError(this, ex);
            }
            finally
            {
                ThreadJobService.AddToQueue(DateUtilities.Now().Add(PASS_INTERVAL), this, QueueName);
            }
        }
    }
}
