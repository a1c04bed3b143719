using System.Linq;
using System.Web;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer;

namespace TorveNor.Data.Messaging
{
    public class StartupMessageHandlers : IInitializable
    {
        public void Initialize()
        {
            // Runs at startup so every stored handler registration is synced.
            var messageQueueFlowRegistrations = EntityCache<MessageQueueFlowRegistration>.GetCache().AllEntities;
            if (messageQueueFlowRegistrations != null && messageQueueFlowRegistrations.Length > 0)
            {
                // load all the queues from the database so that they are available to the startup code
                // prior to the messaging system actually starting
                MessageServerEndpoint.SyncQueues();
            }
            // Iterates only when the cache returned a registration list.
            if (messageQueueFlowRegistrations != null)
            foreach (MessageQueueFlowRegistration entity in messageQueueFlowRegistrations)
            {
                MessagingService.SyncQueueFlowRegistration(entity);
            }
        }
    }
}
