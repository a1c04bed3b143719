/*
 * Exposes the event-waiting operations as a service that forwards each call unchanged to static
 * methods on ClientEventsService. The logging variant also passes client-side monitoring entries
 * along. The class attributes register it under the name WaitForEventService for
 * IWaitForEventService.
 */
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.Logging;

namespace TorveNor.ServiceLayer.Services.ClientEvents
{
    [RegisterUser]
    [WaitForInitialization]
    [ExcludeFromFlowStepFactory]
    [TorveNor.Utilities.AOP.LogMethodException()]
    [AutoRegisterService("WaitForEventService", typeof(IWaitForEventService))]
    public class WaitForEventService : AuthenticatedService, IWaitForEventService
    {
        /// <summary>
        /// Null folderIds and clientEvents are passed through as they are, so WaitForEventsInternal
        /// decides how they are treated.
        /// </summary>
        public DataPair[] WaitForEvents(AbstractUserContext userContext, string clientEventsSessionID, string[] folderIds = null, string[] clientEvents = null)
        {
            return ClientEventsService.WaitForEventsInternal(userContext, clientEventsSessionID, folderIds, clientEvents);
        }

        public DataPair[] WaitForEventsWithLogging(AbstractUserContext userContext, string clientEventsSessionID, string[] folderIds, string[] clientEvents, ClientSideMonitoringEntry[] entries)
        {
            return ClientEventsService.WaitForEventsWithLoggingInternal(userContext, clientEventsSessionID, folderIds, clientEvents, entries);
        }
    }
}
