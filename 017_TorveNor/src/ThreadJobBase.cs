using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using TorveNor.Utilities;

namespace TorveNor
{
    /// <summary>
    /// One named job queue. Its jobs run one at a time, in the order they are due, on the queue's
    /// own background thread. A job is Waiting until it is due, Queued while it is due but another
    /// job of the queue runs, then Running. The state handler given at creation hears of every
    /// change (Erroneous with the exception, when a job throws).
    /// </summary>
    public class ThreadJobBase
    {
        private static Log log = new Log("Thread Jobs");

        /// <summary>
        /// The longest the worker sleeps before it looks at the clock again, so that a change of
        /// the clock is noticed.
        /// </summary>
        private static readonly TimeSpan MaxWait = TimeSpan.FromMinutes(1);

        private readonly string name;
        private readonly JobStateHandler handler;
        private readonly object sync = new object();
        private readonly List<ThreadJobInfo> jobs = new List<ThreadJobInfo>();
        private ThreadJobInfo running;
        private Thread worker;
        private bool shutDown;

        public ThreadJobBase(string name) : this(null, name)
        {
        }

        public ThreadJobBase(JobStateHandler handler, string name)
        {
            this.handler = handler;
            this.name = name;
        }

        /// <summary>
        /// Adds the job, due at runWhen. With replaceExisting, a job of the same Id that has not
        /// started yet is taken out first, so the job is held once, at its new time.
        /// </summary>
        public void Add(IThreadJob job, DateTime runWhen, bool replaceExisting)
        {
            ThreadJobInfo info = new ThreadJobInfo(job, runWhen);
            lock (sync)
            {
                if (shutDown)
                    return;

                if (replaceExisting)
                    jobs.RemoveAll(j => j.Job.Id == job.Id);
                jobs.Add(info);

                if (worker == null)
                {
                    worker = new Thread(Work) { IsBackground = true, Name = "Thread Jobs: " + name };
                    worker.Start();
                }
                Monitor.PulseAll(sync);
            }
            ReportState(job.Id, JobState.Waiting, null);
        }

        /// <summary>
        /// True when a job of this Id waits, is queued or runs.
        /// </summary>
        public bool Contains(string jobId)
        {
            lock (sync)
            {
                return jobs.Any(j => j.Job.Id == jobId) || (running != null && running.Job.Id == jobId);
            }
        }

        /// <summary>
        /// Takes the jobs of this Id that have not started out of the queue; a running job runs on.
        /// </summary>
        public void Remove(string jobId)
        {
            lock (sync)
            {
                jobs.RemoveAll(j => j.Job.Id == jobId);
                Monitor.PulseAll(sync);
            }
        }

        public IThreadJob GetRunningJob()
        {
            lock (sync)
            {
                return running?.Job;
            }
        }

        public int WaitingJobsCount
        {
            get
            {
                DateTime now = DateUtilities.Now();
                lock (sync)
                {
                    return jobs.Count(j => j.RunWhen > now);
                }
            }
        }

        public int QueuedJobsCount
        {
            get
            {
                DateTime now = DateUtilities.Now();
                lock (sync)
                {
                    return jobs.Count(j => j.RunWhen <= now);
                }
            }
        }

        public int RunningJobsCount
        {
            get
            {
                lock (sync)
                {
                    return running != null ? 1 : 0;
                }
            }
        }

        /// <summary>
        /// The running job and the jobs that wait or are queued, each with its current state.
        /// </summary>
        public ThreadJobInfo[] AllQueuedJobs
        {
            get
            {
                DateTime now = DateUtilities.Now();
                lock (sync)
                {
                    foreach (ThreadJobInfo info in jobs)
                        info.State = info.RunWhen <= now ? JobState.Queued : JobState.Waiting;
                    return (running != null ? new[] { running } : new ThreadJobInfo[0]).Concat(jobs).ToArray();
                }
            }
        }

        /// <summary>
        /// Drops the jobs not started and stops the worker once the running job, if any, is done.
        /// </summary>
        public void ShutDown()
        {
            lock (sync)
            {
                shutDown = true;
                jobs.Clear();
                Monitor.PulseAll(sync);
            }
        }

        private void Work()
        {
            while (true)
            {
                ThreadJobInfo next;
                lock (sync)
                {
                    next = null;
                    while (!shutDown)
                    {
                        // The earliest due job; of jobs due at the same time, the first added.
                        ThreadJobInfo first = null;
                        foreach (ThreadJobInfo info in jobs)
                        {
                            if (first == null || info.RunWhen < first.RunWhen)
                                first = info;
                        }

                        if (first == null)
                        {
                            Monitor.Wait(sync, MaxWait);
                            continue;
                        }

                        TimeSpan untilDue = first.RunWhen - DateUtilities.Now();
                        if (untilDue > TimeSpan.Zero)
                        {
                            Monitor.Wait(sync, untilDue < MaxWait ? untilDue : MaxWait);
                            continue;
                        }

                        jobs.Remove(first);
                        first.State = JobState.Running;
                        running = first;
                        next = first;
                        break;
                    }
                    if (next == null)
                    {
                        worker = null;
                        return;
                    }
                }

                RunJob(next);
            }
        }

        private void RunJob(ThreadJobInfo info)
        {
            ThreadJobService.CurrentJob = info;
            ReportState(info.Job.Id, JobState.Running, null);
            try
            {
                info.Job.Run();
                info.State = JobState.Completed;
                ReportState(info.Job.Id, JobState.Completed, null);
            }
            catch (Exception ex)
            {
                info.State = JobState.Erroneous;
                log.Error(ex, string.Format("Job {0} of queue {1} failed", info.Job.Id, name));
                ReportState(info.Job.Id, JobState.Erroneous, ex);
            }
            finally
            {
                ThreadJobService.CurrentJob = null;
                lock (sync)
                {
                    running = null;
                }
            }
        }

        private void ReportState(string jobId, JobState state, object stateData)
        {
            if (handler == null)
                return;
            try
            {
                handler(jobId, state, stateData);
            }
            catch (Exception ex)
            {
                log.Error(ex, "Job state handler failed");
            }
        }
    }
}
