using System.ServiceModel;

using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.Logging;
using TorveNor.ServiceLayer.Services.ContextData;

namespace TorveNor.ServiceLayer.Services.ClientEvents
{
    /// <summary>
    /// This interface is implemented on global services (Folder Services specifically)
    /// It allows the client to make subscribe to those services and wait for events
    /// </summary>
    [ServiceContract]
    public interface IWaitForEventService : IAuthenticatedService
    {
        /// <summary>
        /// folderIds and clientEvents default to null when the caller omits them.
        /// </summary>
        [OperationContract]
        DataPair[] WaitForEvents(AbstractUserContext userContext, string clientEventsSessionID, string[] folderIds = null, string[] clientEvents = null);

        /// <summary>
        /// Same wait as WaitForEvents, also passing client-side monitoring entries; here every
        /// filter argument must be given.
        /// </summary>
        [OperationContract]
        DataPair[] WaitForEventsWithLogging(AbstractUserContext userContext, string clientEventsSessionID, string[] folderIds, string[] clientEvents, ClientSideMonitoringEntry[] entries);
    }

}
