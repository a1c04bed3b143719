/*
 * Service contract for client event sessions. Clients register and unregister a session, ping it
 * with folder ids and client events, and set session parameters. They subscribe and unsubscribe
 * from event ids, fetch events as DataPair arrays, broadcast an ActionMessage, and query or remove
 * the session's cache owner. Almost every operation takes an AbstractUserContext and a session id
 * string. ForwardCallToClientEventsOwner(false) marks every session operation from
 * UnRegisterSession through BroadcastEvent except RegisterSession. Echo,
 * SaveClientSideMonitoringEntries and the two cache-owner operations also lack it.
 */
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.Logging;
using TorveNor.Utilities.Messaging;
using System;
using System.ServiceModel;

namespace TorveNor.ServiceLayer.Services.ClientEvents
{
    [ServiceContract]
    public interface IClientEventsService : IAuthenticatedService
    {
        [OperationContract()]
        [ForwardCallToClientEventsOwner( false )]
        void UnRegisterSession( AbstractUserContext userContext, string clientEventsSessionId );

        // This should not be forwarded so the session will be created if it doesn't exist.
        [OperationContract()]
        void RegisterSession( AbstractUserContext userContext, string clientEventsSessionId );

        /// <summary>
        /// Ping is marked Obsolete, so code compiled against it gets a warning. PingWithFolders and
        /// PingWithFoldersAndClientParameters take the same session id plus folder ids, client
        /// event strings and, in the second, SessionParameters.
        /// </summary>
        [OperationContract()]
        [ForwardCallToClientEventsOwner( false )]
        [Obsolete]
        bool Ping( AbstractUserContext userContext, string clientEventsSessionId );

        [OperationContract()]
        [ForwardCallToClientEventsOwner( false )]
        bool PingWithFolders( AbstractUserContext userContext, string clientEventsSessionId, string[] folderIds, string[] clientEvents );

        [OperationContract()]
        [ForwardCallToClientEventsOwner( false )]
        bool PingWithFoldersAndClientParameters( AbstractUserContext userContext, string clientEventsSessionId, string[] folderIds, string[] clientEvents, SessionParameters[] parms );

        [OperationContract()]
        [ForwardCallToClientEventsOwner( false )]
        bool HasSessionParameters( AbstractUserContext userContext, string clientEventsSessionId );

        [OperationContract()]
        [ForwardCallToClientEventsOwner( false )]
        void SetSessionParameters( AbstractUserContext userContext, string clientEventsSessionId, SessionParameters[] parms );

        [OperationContract()]
        [ForwardCallToClientEventsOwner( false )]
        void SetSessionParameter( AbstractUserContext userContext, string clientEventsSessionId, string name, string value );

        /// <summary>
        /// MessageParameter sets the wire name to clientEventSessionId, which is spelled
        /// differently from the C# parameter. Renaming either side changes the message element that
        /// existing callers send.
        /// </summary>
        [OperationContract()]
        [ForwardCallToClientEventsOwner( false )]
        void RemoveFolderRegistration( AbstractUserContext userContext, [MessageParameter( Name = "clientEventSessionId" )] string clientEventsSessionId, string folderID );

        [OperationContract()]
        [ForwardCallToClientEventsOwner( false )]
        void RegisterForEvents( AbstractUserContext userContext, string clientEventsSessionId, string[] eventIDs );
        
        [OperationContract()]
        [ForwardCallToClientEventsOwner( false )]
        void UnRegisterForEvents( AbstractUserContext userContext, string clientEventsSessionId, string[] eventIDs );

        [OperationContract()]
        [ForwardCallToClientEventsOwner( false )]
        void RegisterForEvent( AbstractUserContext userContext, string clientEventsSessionId, string eventID );

        [OperationContract()]
        [ForwardCallToClientEventsOwner( false )]
        void UnRegisterForEvent( AbstractUserContext userContext, string clientEventsSessionId, string eventID );

        /// <summary>
        /// The null default for clientEvents only helps C# callers of the interface. It does not
        /// change the WCF message shape.
        /// </summary>
        [OperationContract()]
        [ForwardCallToClientEventsOwner( false )]
        DataPair[] GetEventsForSession( AbstractUserContext userContext, string clientEventsSessionId, string[] clientEvents = null );

        [OperationContract]
        [ForwardCallToClientEventsOwner( false )]
        void BroadcastEvent( AbstractUserContext userContext, string clientEventsSessionId, string eventID, ActionMessage message );

        /// <summary>
        /// Echo takes no user context or session id and returns nothing, unlike every other
        /// operation here.
        /// </summary>
        [OperationContract]
        void Echo();

        [OperationContract]
        void SaveClientSideMonitoringEntries( AbstractUserContext userContext, ClientSideMonitoringEntry[] logEntries );

        /// <summary>
        /// Takes the same context and session id as the forwarded operations but has no forwarding
        /// attribute.
        /// </summary>
        [OperationContract]
        bool IsClientEventsSessionCacheOwner( AbstractUserContext userContext, string clientEventsSessionId );

        [OperationContract]
        bool RemoveClientEventsSessionCacheOwner( AbstractUserContext userContext, string clientEventsSessionId );
    }
}
