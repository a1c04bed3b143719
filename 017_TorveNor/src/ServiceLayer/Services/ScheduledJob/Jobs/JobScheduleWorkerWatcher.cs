/*
 * Keeps job schedule workers running: each pass checks the thread job service for a worker on the
 * default queue and one per override queue named by active job schedules, queuing a new
 * JobScheduleWorker where the queue or that worker's job id is missing. Run ends in Initialize,
 * which requeues this watcher five minutes ahead, so the checks repeat.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Data.ORMapper;
using TorveNor.Utilities;

namespace TorveNor.ServiceLayer.Services.ScheduledJob.Jobs
{
    public class JobScheduleWorkerWatcher : IThreadJob, IInitializable
    {
        public string Id
        {
            get
            {
                return "Job Schedule Watcher";
            }
        }
        public void Run()
        {
            try
            {
                // Both snapshots are read once and reused for every queue checked in this pass.
                var queuesIHave = ThreadJobService.Queues;
                var jobs = ThreadJobService.AllJobs;

                // Check default queue first
                if (
                    (queuesIHave == null || !queuesIHave.Contains("JobServiceDefault"))
                     || (jobs ?? new JobsInQueue[0]).FirstOrDefault(j => j.JobId == "Job Schedule Worker") == null
                    )
                {
                    new Log("Work Queue").Info("Job Schedule Worker is NOT running");
                    // Re-added when the default queue is unknown to the service or no job with id
                    // "Job Schedule Worker" exists; the new worker is due now.
                    ThreadJobService.AddToQueue(DateUtilities.Now(),
                        new JobScheduleWorker(new ServiceLayer.Utilities.SystemUserContext()),
                        "JobServiceDefault");
                }

                // Check queues specified on job schedules
                var queueNames = GetQueueNames();
                // Each override queue is checked the same way, with the job id from
                // JobScheduleWorker.GetId(queue) and a worker built for that queue.
                foreach (var queue in queueNames)
                {
                    if
                       ((queuesIHave == null || !queuesIHave.Contains(queue))
                         || (jobs ?? new JobsInQueue[0]).FirstOrDefault(j => j.JobId == JobScheduleWorker.GetId(queue)) == null
                        )
                    {
                        new Log("Work Queue").Info("Job Schedule Worker is NOT running for queue" + queue);
                        ThreadJobService.AddToQueue(DateUtilities.Now(),
                            new JobScheduleWorker(new ServiceLayer.Utilities.SystemUserContext(), queue),
                            queue);
                    }
                }

            }
            finally
            {
                // Sits in finally so that an exception during the checks still schedules the next
                // pass.
                Initialize();
            }
        }

        /// <summary>
        /// Example: schedules with override names A, A and B, plus an inactive one naming C, yield
        /// A and B; schedules with a null or empty name are skipped.
        /// </summary>
        private string[] GetQueueNames()
        {
            return EntityCache<JobSchedule>.GetCache()
                .AllEntities
                .Where(j => j.Active &&
                    !j.Deleted &&
                    !string.IsNullOrEmpty(j.OverrideJobQueueName))
                .Select(j => j.OverrideJobQueueName)
                .Distinct()
                .ToArray();
        }
        public void Initialize()
        {
            // Re-run every 5 mins
            ThreadJobService.AddToPriorityQueue(DateUtilities.Now().AddMinutes(5), this);
        }
    }
}
