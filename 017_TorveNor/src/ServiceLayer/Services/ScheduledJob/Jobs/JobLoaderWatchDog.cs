/*
 * A thread job that looks for the job schedule loader among the queued jobs and, when it is
 * absent, logs an error to the "Work Queue" log and builds a new JobScheduleLoader with the system
 * user context and a ten-minute TimeSpan. Each run queues this same instance again five minutes
 * ahead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using TorveNor.Utilities;
using TorveNor.ServiceLayer.Services.ScheduledJob.Jobs;
using System.ServiceProcess;
using System.Configuration.Install;
using System.Collections;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.Email;
using System.Collections.Concurrent;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor;

namespace TorveNor.ServiceLayer.Services.ScheduledJob.Jobs
{
    public class JobLoaderWatchDog : IThreadJob
    {
        public string Id
        {
            get
            {
                return "Job Loader Watchdog";
            }
        }
        public void Run()
        {
            try
            {
                JobsInQueue[] allJobs = ThreadJobService.AllJobs;
                // A null AllJobs is treated as an empty array, so the loader counts as not running
                // instead of the lookup failing.
                bool jobLoaderNotRunning = (allJobs ?? new JobsInQueue[0]).FirstOrDefault(j => j.JobId == JobScheduleLoader.id) == null;
                if (jobLoaderNotRunning)
                {
                    new Log("Work Queue").LogError(this, "Job Schedule Loader is NOT running");
                    JobScheduleLoader jobLoader = new JobScheduleLoader(new SystemUserContext(), TimeSpan.FromMinutes(10));
                }
            }
            finally
            {
                // Because this is in finally, the watchdog is requeued on "Priority Queue" even
                // when the check throws, though the exception still leaves Run.
                ThreadJobService.AddToQueue(DateUtilities.Now().AddMinutes(5), this, "Priority Queue");
            }
        }
    }
}
