/*
 * Startup hook that queues every stored interval job and every enabled startup job by calling
 * RunIntervalJob.DoInit.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.PeerCache;
using TorveNor.ServiceLayer.Services.Portal;

namespace TorveNor.ServiceLayer.Services.ScheduledJob
{
    public class QueueInitializeJobs : IInitializable
    {
        public void Initialize()
        {
            RunIntervalJob.DoInit();
        }
    }
}
