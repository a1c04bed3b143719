/*
 * Queue entry that starts a job's flow on a thread queue and, for interval jobs, requeues itself
 * after each run. Each entry captures the job's modified date when created; Run refetches the job
 * and quits if it was deleted or that date no longer matches, so entries made before a save end
 * their chains while DoInit or AfterSave create replacements. Startup jobs are queued once to run
 * immediately. ResetIntervalEvent reruns DoInit when the cluster notification is applied.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.ServiceLayer.Services.PeerCache;
using TorveNor.ServiceLayer.Services.Portal;
using System;
using System.Runtime.Serialization;

namespace TorveNor.ServiceLayer.Services.ScheduledJob
{
    public class RunIntervalJob : IThreadJob
    {
        private AbstractThreadBasedJob job;
        /// <summary>
        /// Null for a single chain; 1 to Count for parallel chains, used in both Id and the queue
        /// name.
        /// </summary>
        readonly int? _number;
        private DateTime modifyDate;

        public RunIntervalJob(AbstractThreadBasedJob job, int? number)
        {
            this.job = job;
            _number = number;
            this.modifyDate = job.ModifiedDate;
            // The constructor schedules itself, so creating an instance is all callers do.
            QueueMe();
        }

        public string Id
        {
            get
            {
                if (_number == null)
                    return job.EntityName;
                else
                    return string.Format("{0}-{1}", job.EntityName, _number);
            }
        }

        public void Run()
        {
            AbstractThreadBasedJob storedJob = new DynamicORM().Fetch(job.GetType(), job.GetPrimaryKeyValue()) as AbstractThreadBasedJob;
            if (storedJob == null || storedJob.Deleted)
                return;
            // A different time-of-day text means the job was saved after this entry was made; this
            // return sits outside the try, so the finally does not requeue and the chain ends.
            if (storedJob.ModifiedDate.ToLongTimeString() != this.modifyDate.ToLongTimeString())
                return;

            try
            {
                // Job server and enabled checks happen on every run, so toggling them pauses the
                // chain without removing it. A RunOnce startup job is disabled when queued, so it
                // skips the enabled check.
                if (storedJob.OnlyRunOnJobServer && !PlatformServer.GetMe(true).IsJobServer)
                    return;
                if (!storedJob.Enabled && !(storedJob is StartupScheduledJob && ((StartupScheduledJob)storedJob).RunOnce))
                    return;
                if (!string.IsNullOrEmpty(storedJob.RunFlowId))
                    FlowEngine.Start(FlowEngine.LoadFlowByID(job.RunFlowId), new FlowStateData());
            }
            catch (Exception e)
            {
                // Errors are logged, not rethrown, so a failing flow does not stop the chain.
                new Log("Scheduled Job").Warn(e, "Error running Job " + job.EntityName);
            }
            finally
            {
                // Requeueing in finally covers both errors and the early returns inside the try;
                // startup jobs never requeue.
                if (storedJob is IntervalScheduleJob)
                {
                    QueueMe();
                }
            }
        }
        private void QueueMe()
        {
            // Each numbered chain gets its own queue, e.g. "Scheduled Jobs" and number 3 give
            // "Scheduled Jobs3".
            string queueName = job.ThreadQueueName + (_number == null ? "" : _number.ToString());
            if (job is IntervalScheduleJob)
            {
                // The next run is set from when the previous Run reaches this point, not from its
                // scheduled time.
                ThreadJobService.AddToQueue(DateTime.Now.Add((job as IntervalScheduleJob).Interval), this, queueName);
            }
            else
            {
                ThreadJobService.AddToQueue(DateTime.Now, this, queueName);
            }
        }

        public static void DoInit()
        {
            var intervalJobs = new ORM<IntervalScheduleJob>().Fetch();
            foreach (IntervalScheduleJob job in intervalJobs)
            {
                QueueIntervalJobs(job);
            }
            var job2s = new ORM<StartupScheduledJob>().Fetch();
            foreach (StartupScheduledJob job in job2s)
            {
                // RunOnce jobs were stored disabled by an earlier DoInit, so they are skipped here
                // from then on.
                if (!job.Enabled)
                    continue;
                // The job is stored once, with RunOnce jobs already disabled, before the entry is
                // queued, so the entry takes the stored modified date (the store stamps it).
                job.ModifiedDate = DateTime.Now;
                if (job.RunOnce)
                {
                    job.Enabled = false;
                }
                job.Store();
                new RunIntervalJob(job, null);
            }
        }

        public static void QueueIntervalJobs(IntervalScheduleJob intervalScheduleJob)
        {
            // Count of 1 or less, including 0 or negative, gives one unnumbered chain; Count 3
            // gives chains numbered 1, 2 and 3.
            if (intervalScheduleJob.Count > 1)
            {
                int i = 0;
                while (i < intervalScheduleJob.Count)
                {
                    i++;
                    new RunIntervalJob(intervalScheduleJob, i);
                }
            }
            else
            {
                new RunIntervalJob(intervalScheduleJob, null);
            }
        }
    }

    [Writable]
    [DataContract]
    public class ResetIntervalEvent : NotifyServerEvent
    {
        public override void Apply(string sourceIp)
        {
            // Queues interval and startup jobs again on the server applying the event.
            RunIntervalJob.DoInit();
        }

        public override string ToString()
        {
            return "Reset Interval Job";
        }
    }
}
