using TorveNor.ServiceLayer;

namespace TorveNor.Utilities.Profiler
{
    /// <summary>
    /// Runs the current-session summary and then requeues itself 60 seconds ahead on the same named
    /// queue. This makes it repeat about once a minute after Initialize schedules the first run.
    /// </summary>
    public class ProfileSummaryJob: IThreadJob, IInitializable
    {
        private readonly string QUEUE_NAME = "ProfileSummary-Queue";

        public string Id
        {
            get { return "Profiling Summary"; }
        }
        public void Run()
        {
            ProfilerService.SummarizeCurrentSession();
            ThreadJobService.AddToQueue(DateUtilities.Now().AddSeconds(60),this, QUEUE_NAME);
        }

        public void Initialize()
        {
            ThreadJobService.AddToQueue(DateUtilities.Now().AddSeconds(60), this, QUEUE_NAME);
        }
    }
}
