/*
 * Runs one job schedule when the thread job service reaches its queued time, then records the
 * outcome and sets up the schedule's next state. Run refetches the schedule and stops if it is
 * deleted, inactive, no longer on the job server, or moved to a later time. Otherwise it writes a
 * JobScheduleLog entry and calls RunTarget while the schedule id sits in a process-wide running
 * list. It then stores the completion, error and next run time. A returned next time requeues the
 * schedule, and a null one applies the schedule's ActionOnInactive. JobScheduleLoader uses the
 * static checks IsJobRunning and JobWasStartedAndAssumedAlive before it queues new workers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Services.ScheduledJob.Jobs;
using TorveNor.ServiceLayer.Utilities;
using TorveNor;
using TorveNor.Utilities;

namespace TorveNor.ServiceLayer.Services.ScheduledJob
{
    class ScheduledJobWorker:IThreadJob
    {
        private JobSchedule jobSchedule;
        /// <summary>
        /// Static and shared by all workers in the process, and only used under a lock on itself. It
        /// holds the ids of schedules from the running check until the finally block empties it.
        /// </summary>
        private static List<string> runningJobs = new List<string>();
        private Log log = new Log ("Scheduled Job");
        /// <summary>
        /// True for a manually triggered run: it sets RunWhen to now, marks the log as manual, and
        /// is cleared once the schedule is requeued.
        /// </summary>
        private bool _runNow;
        private AbstractUserContext userContext;

        public ScheduledJobWorker(AbstractUserContext userContext, JobSchedule jobSchedule, bool runNow = false)
        {
            this.userContext = userContext;
            // The worker id is the schedule id.
            this.Id = jobSchedule.JobScheduleID;
            this.jobSchedule = jobSchedule;
            _runNow = runNow;
        }
        private static ORM<JobSchedule> orm = new ORM<JobSchedule>();
        private static ORM<JobScheduleLog> logORM = new ORM<JobScheduleLog>();

        public string Id { get; set; }

        /// <summary>
        /// Returns true if the job id provided is currently running.
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public static bool IsJobRunning(string id)
        {
            lock (runningJobs)
            {
                return runningJobs.Contains(id);
            }
        }
        
        public void Run()
        {
            // The schedule may have been loaded minutes earlier, so it is reread to pick up
            // deactivation, deletion or a new run time made since then.
            orm.Refetch(jobSchedule, false, false);

            if (jobSchedule.Deleted)
                return;

            if (!jobSchedule.Active)
            {
                log.LogWarn(null, string.Format("Cannot run scheduled job. Job is not active", jobSchedule.EntityName));
                return; // catch in case the job schedule was manually set to inactive
            }

            if (!JobScheduleLoader.AmIJobServer())
            {
                log.LogDebugFilteredForDuplicates(this, "No Longer Job Server");
                return; // make certain it is the job server
            }

            if (_runNow)
            {
                jobSchedule.RunWhen = DateUtilities.Now();
                // RunWhen is stored before the check below, so a manual run is not treated as
                // moved to a later time.
                orm.Store(jobSchedule, false, false, "run_when");
            }

            // If RunWhen still lies in the future, this queue entry is stale; the schedule is
            // requeued at its stored time and nothing runs now.
            if (jobSchedule.Active && JobScheduleLoader.AmIJobServer() && jobSchedule.RunWhen > DateTime.Now)
            {
                // it has been moved out, so this is a job duplicate
                ScheduledJobService.AddJobToQueue(new SystemUserContext(), jobSchedule, null);
                return;
            }

            JobScheduleLog jobLog;

            // check if the job had a runwhen value
            if (jobSchedule.RunWhen == null)
            {
                // Computes the time from the last run's end and logs it as an error. A null result
                // deactivates the schedule, and a future time requeues and stores it. A time at or
                // before now falls through and runs the job at once.
                jobSchedule.RunWhen = jobSchedule.GetInitialRunTime(jobSchedule.LastRunEndDate);
                log.LogError(this, "Job was not scheduled to run, calculated next run time as " + jobSchedule.RunWhen); // hard fail

                if (jobSchedule.RunWhen == null)
                {
                    jobSchedule.Active = false;
                    orm.Store(jobSchedule, false, false, "run_when", "active");
                    return;
                }
                else if (jobSchedule.RunWhen > DateUtilities.Now())
                {
                    ScheduledJobService.AddJobToQueue(new SystemUserContext(), jobSchedule, JobScheduleLoader.JOB_SERVICE_QUEUE);
                    orm.Store(jobSchedule, false, false, "run_when");
                    return;
                }
            }


            // The log records which machine ran the job and when, for the planned start and the
            // actual start.
            jobLog = new JobScheduleLog();
            jobLog.Id = Guid.NewGuid().ToString();
            jobLog.JobScheduleId = jobSchedule.JobScheduleID;
            jobLog.JobName = jobSchedule.EntityName;
            jobLog.ScheduledStart = jobSchedule.RunWhen;
            jobLog.WhenStarted = DateUtilities.Now();
            jobLog.MachineName = System.Environment.MachineName;
            jobLog.MachineIp = IPVerifier.GetCurrentIps().FirstOrDefault() == null ? null: IPVerifier.GetCurrentIps().FirstOrDefault().ToString();
            jobLog.ManuallyTriggered = _runNow;

            if (jobLog.ManuallyTriggered)
            {
                jobLog.ManuallyTriggeredBy = UserContextHolder.GetRootUserContext().GetCurrentUserString();
            }

            var now = DateUtilities.FastNow();
            // For example, a job due at 10:00 that starts at 10:12 is 12 minutes late and is
            // logged as an error. One starting at 10:03 gets a warning, and one under a minute
            // late gets no message.
            var amountLate = now - jobSchedule.RunWhen;
            if (amountLate!= null && amountLate.Value.TotalMinutes > 10)
            {
                log.LogError(this, "Schedule Job: " + jobSchedule.EntityName + " is over 10 min late.  this is often caused by long running jobs.  If this is a problem, set the override queue name in the job schedule object");
            }
            else if (amountLate != null && amountLate.Value.TotalMinutes >= 1)
            {
                log.LogWarn(this, "Schedule Job: " + jobSchedule.EntityName + " is over 1 min late.  this is often caused by long running jobs.  If this is a problem, set the override queue name in the job schedule object");
            }

            log.LogDebug(null, "Running worker");

            // Workers sharing one schedule object wait for each other here; workers with separate
            // copies are kept apart by runningJobs.
            lock (jobSchedule)
            {
                // A second worker for the same id while this one runs records a failed log entry
                // and does not run the job. The check and the add are one step, so two workers
                // holding distinct copies of the schedule cannot both pass.
                bool doubleQueued;
                lock (runningJobs)
                {
                    // Monitor locks are reentrant, so IsJobRunning can take the runningJobs lock
                    // again here.
                    doubleQueued = IsJobRunning(jobSchedule.JobScheduleID);
                    if (!doubleQueued)
                    {
                        runningJobs.Add(jobSchedule.JobScheduleID);
                    }
                }
                if (doubleQueued)
                {
                    log.LogWarn(this, "job got double queued {0}", jobSchedule.JobScheduleID); // hard failure on and Double jobs picked up
                    jobLog.EndedInError = true;
                    jobLog.ErrorMessage = "Job Was Double Queued. Not Running.";
                    jobLog.WhenCompleted = System.DateTime.Now;
                    jobLog.Store();
                    return;
                }

                DateTime? nextRunTime;
                try
                {
                    // The log is stored before RunTarget, so a started run stays recorded even if
                    // RunTarget throws; the exception then propagates and the code below is
                    // skipped.
                    new DynamicORM().Store(jobLog);
                    nextRunTime = jobSchedule.RunTarget();
                    
                    if (nextRunTime != null)
                    {
                        jobLog.NextRunTime = nextRunTime;
                    }
                    jobLog.WhenCompleted = DateUtilities.Now();

                    // The static exception slot is read and reset after each run, so an error
                    // reported during RunTarget marks this log entry as failed.
                    if (JobSchedule.lastReportedException != null)
                    {
                        jobLog.EndedInError = true;
                        jobLog.ErrorMessage = JobSchedule.lastReportedException.ToString();
                        JobSchedule.lastReportedException = null;
                    }

                    ((DynamicORM)orm).Store(jobLog);
                }
                finally
                {
                    lock (runningJobs)
                    {
                        // Removing the id in finally keeps a throwing job from being reported as
                        // running for the rest of the process.
                        runningJobs.Remove(jobSchedule.JobScheduleID);
                    }
                }
                
                bool deleted = false;
                // With no next time, Archive clears RunWhen and deactivates and hides the
                // schedule. Delete does the same and then deletes the row below. Any other
                // ActionOnInactive value leaves the fields unchanged.
                if (nextRunTime == null)
                {
                    if (jobSchedule.ActionOnInactive == NoAdditionalScheduleAction.Archive)
                    {
                        jobSchedule.RunWhen = null;
                        jobSchedule.Active = false;
                        jobSchedule.Hidden = true;
                    }
                    else if(jobSchedule.ActionOnInactive == NoAdditionalScheduleAction.LeaveActive)
                    {
                        // DateTime.MaxValue keeps the schedule active, but the loader's due-time
                        // query never selects it.
                        jobSchedule.RunWhen = DateTime.MaxValue;
                    }
                    else if (jobSchedule.ActionOnInactive == NoAdditionalScheduleAction.Delete)
                    {
                        jobSchedule.RunWhen = null;
                        jobSchedule.Active = false;
                        jobSchedule.Hidden = true;
                        deleted = true;
                    }
                    
                }
                else
                {
                    jobSchedule.RunWhen = nextRunTime;

                    // _runNow is cleared only when AddJobToQueue reports success.
                    if (ScheduledJobService.AddJobToQueue(new SystemUserContext(), jobSchedule, JobScheduleLoader.JOB_SERVICE_QUEUE))
                    {
                        _runNow = false;
                    }
                }

                // The user context is registered only for the final store or delete, and is
                // removed in finally even if the write throws.
                UserContextHolder.Register(userContext);
                try
                {
                    if (deleted)
                    {
                        orm.Delete(jobSchedule);
                    }
                    else
                    {
                        orm.Store(jobSchedule);
                    }
                }
                finally
                {
                    UserContextHolder.UnRegister(userContext);
                }

            }

        }

        public override string ToString()
        {
            return jobSchedule.EntityName + " [" + jobSchedule.JobScheduleID + "]";
        }

        public static bool JobWasStartedAndAssumedAlive(string jobScheduleId, DateTime? runWhen)
        {
            // Fetches this schedule's logs planned to start no later than one hour from now.
            JobScheduleLog[] existingLogs = logORM.Fetch(new[]
            {
                new FieldWhereCondition("job_schedule_id", QueryMatchType.Equals, jobScheduleId),
                // this should get rid of it being long running jobs
                new FieldWhereCondition("scheduled_start", QueryMatchType.LessThanOrEqualTo, DateUtilities.Now().AddHours(1))
            });

            foreach (JobScheduleLog log in existingLogs)
            {
                // This null check below avoids the null ref exception that comes when firstRun is false but scheduledStart of JobScheduleLog still is null.
                if ((runWhen.HasValue || log.ScheduledStart.HasValue)
                    && !(runWhen.HasValue && log.ScheduledStart.HasValue && Round(runWhen.Value) == Round(log.ScheduledStart.Value))
                ) 
                {
                    continue;
                }

                // True only when the matching log has no start time and was written from this
                // machine's first IP.
                if (log.WhenStarted == null && log.MachineIp == IPVerifier.GetCurrentIps().FirstOrDefault().ToString())
                {
                    return true;
                }
                // The first matching log decides the result, and later logs are not examined.
                return false;
            }

            return false;
        }

        private static DateTime Round(DateTime scheduledStart)
        {
            // Truncates rather than rounds, so 10:00:00.999 becomes 10:00:00; the result has
            // DateTimeKind.Unspecified.
            return new DateTime(scheduledStart.Year, scheduledStart.Month, scheduledStart.Day, scheduledStart.Hour, scheduledStart.Minute, scheduledStart.Second);
        }
    }
}
