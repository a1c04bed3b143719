/*
 * Schedules jobs onto named in-process queues, each a ThreadJobBase created the first time its
 * name is used, and reports what those queues hold. Every AddToQueue overload funnels into the
 * five-argument version. For persistent jobs, that version first writes a PersistentThreadData
 * record, then queues the job here only when it is due soon. The shuttingDown flag, set by
 * ShutDown, turns adds and removals into no-ops and makes Queues empty. AllJobs, HasJobInQueue and
 * the report code read the same queue dictionary.
 */
#region Using Directives

using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;
using System;
using System.Collections.Concurrent;
using System.Linq;

#endregion

namespace TorveNor
{
    public static class ThreadJobService
    {
        private static Log LOG = new Log("Thread Jobs");

        /// <summary>
        /// Set only by ShutDown and never cleared here, so after a shutdown every later add or
        /// removal is ignored.
        /// </summary>
        private static bool shuttingDown = false;
        /// <summary>
        /// Queues are created lazily by InternalAddThreadJob and dropped by ShutDown; loops over
        /// its values take SyncRoot.
        /// </summary>
        private static SyncDictionary<string, ThreadJobBase> namedQueues = new SyncDictionary<string, ThreadJobBase>();
        /// <summary>
        /// ThreadStatic gives each thread its own value, which stays null on a thread until
        /// assigned there.
        /// </summary>
        [ThreadStatic]
        public static ThreadJobInfo CurrentJob;
        /// <summary>
        /// HasJobInQueue counts a queue as busy when it has an entry here, even if nothing is
        /// waiting in it.
        /// </summary>
        private static ConcurrentDictionary<string, Tuple<DateTime, IThreadJob>> currentJobsByQueue = new ConcurrentDictionary<string, Tuple<DateTime, IThreadJob>>();

        /// <summary>
        /// Loads and saves the persisted record of each IPersistentThreadJob, keyed by the job's
        /// Id.
        /// </summary>
        private static ORM<PersistentThreadData> persistentOrm = new ORM<PersistentThreadData>();

        public const string LOW_PRIORITY_JOB_QUEUE_NAME = "Low Priority Queue";
        public const string PRIORITY_JOB_QUEUE_NAME = "Priority Queue";
        public const string DEFAULT_JOB_QUEUE_NAME = "Default Queue";

        /// <summary>
        /// Unlike Queues, this neither checks shuttingDown nor locks SyncRoot.
        /// </summary>
        public static string[] AllQueues
        {
            get
            {
                return namedQueues.Keys.ToArray();
            }
        }

        public static void AddToQueue(DateTime runWhen, IThreadJob job)
        {
            AddToQueue(runWhen, job, DEFAULT_JOB_QUEUE_NAME, null);
        }
        public static void AddToPriorityQueue(DateTime runWhen, IThreadJob job)
        {
            AddToQueue(runWhen, job, PRIORITY_JOB_QUEUE_NAME, null);
        }

        public static void AddToQueue(DateTime runWhen, IThreadJob job, JobStateHandler handler)
        {
            AddToQueue(runWhen, job, DEFAULT_JOB_QUEUE_NAME, handler);
        }

        public static void AddToQueue(DateTime runWhen, IThreadJob job, string queueName)
        {
            AddToQueue(runWhen, job, queueName, null);
        }

        /// <summary>
        /// Passes requeueIfExists as true, so a job whose Id is already queued is still handed to
        /// Add.
        /// </summary>
        public static void AddToQueue(DateTime runWhen, IThreadJob job, string queueName, JobStateHandler handler)
        {
            ThreadJobService.AddToQueue(runWhen, job, queueName, handler, true);
        }

        public static void AddToQueue(DateTime runWhen, IThreadJob job, string queueName, JobStateHandler handler, bool requeueIfExists)
        {
            if (ThreadJobService.shuttingDown)
            {
                return;
            }
            // Logged before the null default below, so a null name is logged as empty.
            ThreadJobService.LOG.Debug("Job being added to queue " + queueName);
            if (queueName == null)
            {
                queueName = ThreadJobService.DEFAULT_JOB_QUEUE_NAME;
            }
            if (job is IPersistentThreadJob)
            {
                // Reusing an existing record keeps its Generation counting upward, e.g. a stored
                // Generation of 3 becomes 4 after this call.
                PersistentThreadData persThread = ThreadJobService.persistentOrm.Fetch(job.Id, false, false);
                if (persThread == null)
                {
                    persThread = new PersistentThreadData();
                }
                persThread.Id = job.Id;
                persThread.JobData = WritableHelper.Write(job);
                persThread.NextRunTime = runWhen;
                persThread.QueueName = queueName;
                persThread.ThreadJobType = job.GetType().Name;
                persThread.Generation++;

                // Only jobs due within ten minutes run here: runWhen at now plus 5 minutes is
                // leased and queued, while now plus 30 minutes is only stored.
                if (runWhen < Utilities.DateUtilities.Now().AddMinutes(10))
                { //run in this process
                    String machine = Environment.MachineName;
                    // Takes the first current address, or null when the machine reports none.
                    String ip = IPVerifier.GetCurrentIps().FirstOrDefault() == null ? null : IPVerifier.GetCurrentIps().FirstOrDefault().ToString();

                    persThread.LeaseReferenceId = SequentialGuid.NewGuid().ToString();
                    persThread.LeasedByMachine = machine;
                    persThread.LeasedByIp = ip;
                    persThread.LeasedByProcessName = queueName;
                    // The lease runs five minutes past the scheduled time, e.g. runWhen 10:00 is
                    // leased until 10:05.
                    persThread.LeasedUntil = runWhen.AddMinutes(5);
                    persThread.Store();
                    (job as IPersistentThreadJob).LeaseId = persThread.LeaseReferenceId;
                    ThreadJobService.InternalAddThreadJob(runWhen, job, queueName, handler, requeueIfExists);
                }
                else
                { //storing for another process to pick up
                    // No lease fields are set on this path, so a fetched record keeps whatever
                    // lease values it already had.
                    persThread.Store();
                }
            }
            else
            {
                // Non-persistent jobs skip storage entirely and are only held in memory.
                ThreadJobService.InternalAddThreadJob(runWhen, job, queueName, handler, requeueIfExists);
            }
        }


        /// <summary>
        /// The handler only takes effect when this call creates the queue; later calls passing a
        /// different handler leave the existing queue's handler unchanged.
        /// </summary>
        internal static void InternalAddThreadJob(DateTime runWhen, IThreadJob job, string queueName, JobStateHandler handler, bool requeueIfExists)
        {
            ThreadJobBase queue = ThreadJobService.namedQueues.GetOrAdd(queueName, (newQueue) => new ThreadJobBase(handler, newQueue));

            // With requeueIfExists false, a job already in the queue is left as it is and this
            // call does nothing.
            if (!requeueIfExists && queue.Contains(job.Id))
            {
                return;
            }

            queue.Add(job, runWhen, true);

            // These reads only feed the debug message below.
            IThreadJob currentJob = ThreadJobService.namedQueues[queueName].GetRunningJob();
            int waitingJobsCount = ThreadJobService.namedQueues[queueName].WaitingJobsCount;
            int queuedJobsCount = ThreadJobService.namedQueues[queueName].QueuedJobsCount;

            ThreadJobService.LOG.Debug("Queue [{0}] has {1} waiting jobs and {2} queued. The current executing job is {3}", queueName, waitingJobsCount, queuedJobsCount, currentJob != null ? currentJob.ToString() : "[NONE]");
        }

        /// <summary>
        /// Removes the Id from every queue, because the caller does not say which queue holds it.
        /// </summary>
        public static void RemoveFromQueue(string jobId)
        {
            if (ThreadJobService.shuttingDown)
            {
                return;
            }

            lock (namedQueues.SyncRoot)
            {
                foreach (ThreadJobBase queue in namedQueues.Values)
                {
                    queue.Remove(jobId);
                }
            }
        }

        public static void ShutDown()
        {
            // The flag is set before the queues stop, so AddToQueue rejects new work while they
            // are being shut down and cleared.
            shuttingDown = true;

            lock (namedQueues.SyncRoot)
            {
                foreach (ThreadJobBase queue in namedQueues.Values)
                {
                    queue.ShutDown();
                }

                namedQueues.Clear();
            }
        }

        /// <summary>
        /// Returns a snapshot taken under the lock, which is empty once shutdown has begun.
        /// </summary>
        public static string[] Queues
        {
            get
            {
                if (ThreadJobService.shuttingDown)
                {
                    return new string[] { };
                }

                lock (namedQueues.SyncRoot)
                {
                    return namedQueues.Keys.ToArray();
                }
            }
        }

        /// <summary>
        /// Lists each queue's jobs by RunWhen, with a running job moved to the front. For example,
        /// with A due at 10:00, B at 10:05 and running, and C at 10:10, A gets Order 0, B is
        /// inserted first with Order 0, and C gets Order 2, so the list reads B, A, C.
        /// </summary>
        public static JobsInQueue[] AllJobs
        {
            get
            {
                String[] queueNames = ThreadJobService.Queues;
                var results = new System.Collections.Generic.List<JobsInQueue>();

                foreach (String queueName in queueNames)
                {
                    var jobs = new System.Collections.Generic.List<JobsInQueue>();
                    foreach (ThreadJobInfo jobEntry in namedQueues[queueName].AllQueuedJobs.OrderBy(item => item.RunWhen))
                    {
                        var job = new JobsInQueue(jobEntry.Job);
                        job.JobDescription = string.Format("{0}{1}", jobEntry.State == JobState.Running ? "[CURRENTLY RUNNING] " : "", jobEntry.Job);
                        job.JobId = jobEntry.Job.Id;
                        job.JobType = jobEntry.Job.GetType().Name;
                        job.QueueName = queueName;
                        job.ScheduledWhen = jobEntry.RunWhen;
                        job.State = jobEntry.State.ToString();
                        if (jobEntry.State == JobState.Running)
                        {
                            job.Order = 0;
                            jobs.Insert(0, job);
                        }
                        else
                        {
                            job.Order = jobs.Count;
                            jobs.Add(job);
                        }
                    }
                    if (jobs.Count > 0)
                    {
                        results.AddRange(jobs);
                    }
                }
                return results.ToArray();
            }
        }


        /// <summary>
        /// Returns false for an unknown queue name. Otherwise it returns true when the queue has
        /// queued jobs or currentJobsByQueue has an entry for it.
        /// </summary>
        public static bool HasJobInQueue(string queueName)
        {
            ThreadJobBase threadJobBase = null;
            if (namedQueues.TryGetValue(queueName, out threadJobBase))
            {
                return threadJobBase.AllQueuedJobs.Length > 0 || currentJobsByQueue.ContainsKey(queueName);
            }
            else
            {
                return false;
            }
        }
    }
}
