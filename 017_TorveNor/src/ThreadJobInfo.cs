using System;

namespace TorveNor
{
    /// <summary>
    /// A job held by a job queue (ThreadJobBase): the job, when it is due, and where it stands.
    /// </summary>
    public class ThreadJobInfo
    {
        public ThreadJobInfo(IThreadJob job, DateTime runWhen)
        {
            Job = job;
            RunWhen = runWhen;
            State = JobState.Waiting;
        }

        public IThreadJob Job { get; private set; }

        public DateTime RunWhen { get; private set; }

        public JobState State { get; internal set; }
    }
}
