/*
 * Periodically loads the job schedules that are due and queues a ScheduledJobWorker for each one
 * on the thread job service, then queues itself to run again. The constructor first queues the
 * loader on "Priority Queue" two minutes out, and every Run reschedules itself after the
 * configured interval through UpdateNextRun, even when loading throws. Only the machine whose IP
 * matches the job server record fetches and queues schedules; any other machine just reschedules.
 * The static firstRun flag is shared by every loader in the process and widens the first fetch to
 * include schedules flagged to run on startup. A schedule with no run time gets one computed and
 * stored, or is deactivated when none can be computed.
 */
using System;
using System.Collections.Generic;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Services.Portal;
using TorveNor.Utilities;
using TorveNor;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer;
using static TorveNor.ServiceLayer.Services.ScheduledJob.Jobs.JobScheduleLoader;
using TorveNor.ServiceLayer.Services.ScheduledJob.Jobs;

namespace TorveNor.ServiceLayer.Services.ScheduledJob.Jobs
{
    public class JobScheduleLoader : IThreadJob
    {
        // what queue do we place jobs on
        public static string JOB_SERVICE_QUEUE = "JobServiceDefault";

        public static string id = "Job Schedule Loader";
        public string Id
        {
            get { return id; }
        }
        /// <summary>
        /// Cleared only after a Run gets through its whole loop without throwing, so a failed first
        /// load is retried as a first load next time.
        /// </summary>
        private static bool firstRun = true;

        private static ORM<JobSchedule> jobs = new ORM<JobSchedule>();
        private static ORM<JobScheduleLog> jobLogOrm = new ORM<JobScheduleLog>();
        private static Log log = new Log("Job Schedule");

        private AbstractUserContext userContext;
        /// <summary>
        /// Replaced on every Run by the latest fetch.
        /// </summary>
        private JobSchedule[] jobSchedule;
        private TimeSpan interval;
        public JobScheduleLoader(AbstractUserContext userContext, TimeSpan interval)
        {
            this.userContext = userContext;
            this.interval = interval;
            // The first load happens 120 seconds after construction; later loads are queued by
            // UpdateNextRun.
            ThreadJobService.AddToQueue(DateTime.Now.AddSeconds(120), this, "Priority Queue");
        }

        public void Run()
        {
            try
            {

                if (!AmIJobServer())
                {
                    log.LogDebugFilteredForDuplicates(this, "No Jobs Queued - Not Job Server [1]");
                    // A machine that is not the job server fetches nothing and only keeps its own
                    // loop alive.
                    UpdateNextRun();
                    return;
                }
                if (firstRun)
                {
                    // Selects schedules whose active column is not false or is null, and that are
                    // due within 15 minutes, have no run time, or run on startup; for example, at
                    // 10:00 a schedule due 10:14 is selected and one due 10:16 is not.
                    jobSchedule = jobs.Fetch(new[]
                             { new AndWhereSet(
                                 new OrWhereSet(
                                     new FieldWhereCondition("run_when", QueryMatchType.LessThanOrEqualTo, DateUtilities.Now().AddMinutes(15)),
                                     new FieldWhereCondition("run_when", QueryMatchType.IsNull, null),
                                     new FieldWhereCondition("run_job_on_startup", QueryMatchType.Equals, true)
                                     ),
                                 new OrWhereSet(
                                     new FieldWhereCondition("active", QueryMatchType.DoesNotEqual, false),
                                     new FieldWhereCondition("active", QueryMatchType.IsNull, true)
                                     )
                                 ) });

                }
                else
                {
                    // The same query without the startup clause.
                    jobSchedule = jobs.Fetch(new[]
                             { new AndWhereSet(
                                 new OrWhereSet(
                                     new FieldWhereCondition("run_when", QueryMatchType.LessThanOrEqualTo, DateUtilities.Now().AddMinutes(15)),
                                     new FieldWhereCondition("run_when", QueryMatchType.IsNull, null)
                                     ),
                                 new OrWhereSet(
                                     new FieldWhereCondition("active", QueryMatchType.DoesNotEqual, false),
                                     new FieldWhereCondition("active", QueryMatchType.IsNull, true)
                                     )
                                 ) });
                }

                if (log.IsDebugEnabled)
                {
                    if (jobSchedule == null || jobSchedule.Length == 0)
                    {
                        log.LogDebug(this, "No jobs on server");
                    }
                    else
                    {
                        Array.ForEach(jobSchedule, js => log.LogDebug(this, "job to be run " + js.EntityName));
                    }
                }

                // check if jobs are set to run
                foreach (JobSchedule js in jobSchedule)
                {
                    // The query also returns rows with a null active column, so any of them that
                    // load as inactive are skipped here.
                    if (!js.Active)
                    {
                        log.LogDebug(this, "Job is disabled, cannot run " + js.EntityName);
                        continue;
                    }

                    // Skips schedules whose worker is running in this process right now.
                    if (ScheduledJobWorker.IsJobRunning(js.JobScheduleID))
                    {
                        log.LogDebug(this, "Job already running " + js.EntityName);
                        continue;
                    }

                    // Skips a schedule when a log row for this run time, written from this
                    // machine, has no start time.
                    if (ScheduledJobWorker.JobWasStartedAndAssumedAlive(js.JobScheduleID, js.RunWhen))
                    {
                        log.LogDebug(this, "Job already started and assumed to still be alive " + js.EntityName);
                        continue;
                    }

                    if (js.RunWhen == null)
                    {
                        // During the first load, startup schedules with no run time run at once;
                        // any other schedule gets its first time from GetInitialRunTime(null).
                        js.RunWhen = firstRun && js.RunJobOnStartup ? DateUtilities.Now() : js.GetInitialRunTime(null);

                        if (js.RunWhen == null)
                        {
                            log.LogDebug(this, "job not set to run " + js.EntityName);
                            // No run time can be computed, so the schedule is deactivated and only
                            // the active column is written.
                            js.Active = false;
                            jobs.Store(js, false, false, "active");
                            continue;
                        }
                        else
                        {
                            log.LogDebug(this, "setup runtime for job " + js.EntityName + " at " + js.RunWhen);
                            // Only run_when is written, so other columns in the row stay as they
                            // are.
                            jobs.Store(js, false, false, "run_when");
                        }
                    }

                    log.LogDebug(this, "running job - " + js.EntityName + " - " + js.RunWhen);
                    // add to queue
                    ThreadJobService.AddToQueue(js.RunWhen.Value, new ScheduledJobWorker(userContext, js), js.OverrideJobQueueName ?? JOB_SERVICE_QUEUE, null, false);
                }

                firstRun = false;
            }
            catch (Exception e)
            {
                // Errors are logged and swallowed; the finally block still reschedules the loader.
                log.LogError(this, "error loading jobs");
                log.LogError(this, e);
            }
            finally
            {
                UpdateNextRun();
            }
        }

        /// <summary>
        /// Returns true if this instance of the web app is the job server
        /// </summary>
        /// <returns></returns>
        internal static bool AmIJobServer()
        {
            // An offline instance never acts as the job server.
            if (Settings.GetSettings().Offline)
                return false;

            PlatformServer jobServer = PlatformServer.GetJobServer();

            if (jobServer != null)
            {
                // When no IP is found, this machine does not count as the job server.
                string currentIpAddress = IPVerifier.GetFirstOrClusterIP();

                if (currentIpAddress == null) 
                    return false;  // i am clustered, but there was no clusterIP set

                return currentIpAddress.ToString() == jobServer.IpAddress;
            }

            // Without a job server record, no machine loads jobs.
            return false;
        }

        private void UpdateNextRun()
        {
            // For example, with a 5-minute interval, a run finishing at 10:00 queues the next load
            // for 10:05.
            DateTime nextRun = DateUtilities.Now().Add(this.interval);
            ThreadJobService.AddToQueue(nextRun, this, "Priority Queue");
        }
    }
}
