/*
 * Client-side proxy for the remote client events service, plus a serializable culture-change
 * event. Each method packs its arguments into named RestParameter values in signature order. It
 * calls ServiceBaseUrl plus the fixed JS path plus its own operation name. It returns a bool or
 * DataPair array when the signature has one. The operations cover session registration, pings that
 * carry folder and event lists, session parameters, event subscription and polling, broadcasting,
 * session cache ownership and uploading client-side monitoring entries. The class keeps no state
 * of its own beyond the const path, so this code places no order on the calls.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Security.Cryptography.X509Certificates;
using TorveNor.Data.Messaging;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Utilities.Logging;
using TorveNor.Utilities.Messaging;
using TorveNor.Utilities.RESTServices;
using Newtonsoft.Json;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Services.PeerCache;

namespace TorveNor.ServiceLayer.Services.ClientEvents
{
    /// <summary>
    /// Only the two DataMember properties take part in DataContract serialization: the culture name
    /// and the account it applies to.
    /// </summary>
    [DataContract]
    public class UserCultureChangedEvent : IPlatformEvent
    {
        [DataMember]
        public string CultureName { get; set; }

        [DataMember]
        public string AccountId { get; set; }
    }

    /// <summary>
    /// Each public method's name is also the remote operation name appended to the URL, so renaming
    /// a method here does not rename the operation it calls.
    /// </summary>
    public class ClientEventsServiceClient : BaseAuthenticatedRestServiceClient, IClientEventsService, IAuthenticatedService
    {
        /// <summary>
        /// Sits between the base URL and the operation name. For example, Ping calls ServiceBaseUrl
        /// + "/API/ClientEventsService/JS/Ping". Because of the leading slash, the base URL should
        /// have no trailing slash.
        /// </summary>
        private const string ServicePath = "/API/ClientEventsService/JS/";

        /// <summary>
        /// The base URL, which includes the instance name, goes to the base class; the methods
        /// below read it back as ServiceBaseUrl.
        /// </summary>
        public ClientEventsServiceClient(string baseUrlWithInstanceName) : base(baseUrlWithInstanceName)
        {
        }

        /// <summary>
        /// Counterpart of RegisterSession below: both send the same two parameters to different
        /// operations.
        /// </summary>
        public void UnRegisterSession(AbstractUserContext userContext, string clientEventsSessionId)
        {
            var parameters = new List<RestParameter>
            {
                new RestParameter("userContext", userContext),
                new RestParameter("clientEventsSessionId", clientEventsSessionId)
            };
            RestServiceHelper.Call(ServiceBaseUrl + ServicePath + "UnRegisterSession", parameters.ToArray());
        }

        /// <summary>
        /// Returns nothing; only the call is made.
        /// </summary>
        public void RegisterSession(AbstractUserContext userContext, string clientEventsSessionId)
        {
            var parameters = new List<RestParameter>
            {
                new RestParameter("userContext", userContext),
                new RestParameter("clientEventsSessionId", clientEventsSessionId)
            };
            RestServiceHelper.Call(ServiceBaseUrl + ServicePath + "RegisterSession", parameters.ToArray());
        }

        /// <summary>
        /// Ping sends only context and session id, and reads a bool from the reply through
        /// Call&lt;bool&gt;. The two variants below send a superset of these parameters.
        /// </summary>
        public bool Ping(AbstractUserContext userContext, string clientEventsSessionId)
        {
            var parameters = new List<RestParameter>
            {
                new RestParameter("userContext", userContext),
                new RestParameter("clientEventsSessionId", clientEventsSessionId)
            };
            return RestServiceHelper.Call<bool>(ServiceBaseUrl + ServicePath + "Ping", parameters.ToArray());
        }

        /// <summary>
        /// Adds the folder ids and client event names to the basic ping.
        /// </summary>
        public bool PingWithFolders(AbstractUserContext userContext, string clientEventsSessionId, string[] folderIds, string[] clientEvents)
        {
            var parameters = new List<RestParameter>
            {
                new RestParameter("userContext", userContext),
                new RestParameter("clientEventsSessionId", clientEventsSessionId),
                new RestParameter("folderIds", folderIds),
                new RestParameter("clientEvents", clientEvents)
            };
            return RestServiceHelper.Call<bool>(ServiceBaseUrl + ServicePath + "PingWithFolders", parameters.ToArray());
        }

        /// <summary>
        /// Adds session parameters on top of PingWithFolders, so one call can both ping and update
        /// them.
        /// </summary>
        public bool PingWithFoldersAndClientParameters(AbstractUserContext userContext, string clientEventsSessionId, string[] folderIds, string[] clientEvents, SessionParameters[] parms)
        {
            var parameters = new List<RestParameter>
            {
                new RestParameter("userContext", userContext),
                new RestParameter("clientEventsSessionId", clientEventsSessionId),
                new RestParameter("folderIds", folderIds),
                new RestParameter("clientEvents", clientEvents),
                new RestParameter("parms", parms)
            };
            return RestServiceHelper.Call<bool>(ServiceBaseUrl + ServicePath + "PingWithFoldersAndClientParameters", parameters.ToArray());
        }

        /// <summary>
        /// Reads only a bool flag; the parameters themselves are not returned by any method here.
        /// </summary>
        public bool HasSessionParameters(AbstractUserContext userContext, string clientEventsSessionId)
        {
            var parameters = new List<RestParameter>
            {
                new RestParameter("userContext", userContext),
                new RestParameter("clientEventsSessionId", clientEventsSessionId)
            };
            return RestServiceHelper.Call<bool>(ServiceBaseUrl + ServicePath + "HasSessionParameters", parameters.ToArray());
        }

        /// <summary>
        /// Sends a whole SessionParameters array at once; SetSessionParameter below sends a single
        /// name and value as plain strings.
        /// </summary>
        public void SetSessionParameters(AbstractUserContext userContext, string clientEventsSessionId, SessionParameters[] parms)
        {
            var parameters = new List<RestParameter>
            {
                new RestParameter("userContext", userContext),
                new RestParameter("clientEventsSessionId", clientEventsSessionId),
                new RestParameter("parms", parms)
            };
            RestServiceHelper.Call(ServiceBaseUrl + ServicePath + "SetSessionParameters", parameters.ToArray());
        }

        public void SetSessionParameter(AbstractUserContext userContext, string clientEventsSessionId, string name, string value)
        {
            var parameters = new List<RestParameter>
            {
                new RestParameter("userContext", userContext),
                new RestParameter("clientEventsSessionId", clientEventsSessionId),
                new RestParameter("name", name),
                new RestParameter("value", value)
            };
            RestServiceHelper.Call(ServiceBaseUrl + ServicePath + "SetSessionParameter", parameters.ToArray());
        }

        /// <summary>
        /// Here the session id goes under the name clientEventSessionId, spelled without the s used
        /// by the other methods.
        /// </summary>
        public void RemoveFolderRegistration(AbstractUserContext userContext, string clientEventSessionId, string folderID)
        {
            var parameters = new List<RestParameter>
            {
                new RestParameter("userContext", userContext),
                new RestParameter("clientEventSessionId", clientEventSessionId),
                new RestParameter("folderID", folderID)
            };
            RestServiceHelper.Call(ServiceBaseUrl + ServicePath + "RemoveFolderRegistration", parameters.ToArray());
        }

        /// <summary>
        /// This plural form and UnRegisterForEvents take an eventIDs array. RegisterForEvent and
        /// UnRegisterForEvent send a single eventID string to their own operations.
        /// </summary>
        public void RegisterForEvents(AbstractUserContext userContext, string clientEventsSessionId, string[] eventIDs)
        {
            var parameters = new List<RestParameter>
            {
                new RestParameter("userContext", userContext),
                new RestParameter("clientEventsSessionId", clientEventsSessionId),
                new RestParameter("eventIDs", eventIDs)
            };
            RestServiceHelper.Call(ServiceBaseUrl + ServicePath + "RegisterForEvents", parameters.ToArray());
        }

        public void UnRegisterForEvents(AbstractUserContext userContext, string clientEventsSessionId, string[] eventIDs)
        {
            var parameters = new List<RestParameter>
            {
                new RestParameter("userContext", userContext),
                new RestParameter("clientEventsSessionId", clientEventsSessionId),
                new RestParameter("eventIDs", eventIDs)
            };
            RestServiceHelper.Call(ServiceBaseUrl + ServicePath + "UnRegisterForEvents", parameters.ToArray());
        }

        public void RegisterForEvent(AbstractUserContext userContext, string clientEventsSessionId, string eventID)
        {
            var parameters = new List<RestParameter>
            {
                new RestParameter("userContext", userContext),
                new RestParameter("clientEventsSessionId", clientEventsSessionId),
                new RestParameter("eventID", eventID)
            };
            RestServiceHelper.Call(ServiceBaseUrl + ServicePath + "RegisterForEvent", parameters.ToArray());
        }

        public void UnRegisterForEvent(AbstractUserContext userContext, string clientEventsSessionId, string eventID)
        {
            var parameters = new List<RestParameter>
            {
                new RestParameter("userContext", userContext),
                new RestParameter("clientEventsSessionId", clientEventsSessionId),
                new RestParameter("eventID", eventID)
            };
            RestServiceHelper.Call(ServiceBaseUrl + ServicePath + "UnRegisterForEvent", parameters.ToArray());
        }

        /// <summary>
        /// Returns all the events pending for the session as data pairs.
        /// </summary>
        public DataPair[] GetEventsForSession(AbstractUserContext userContext, string clientEventsSessionId)
        {
            // Passes null for clientEvents instead of leaving it out, so both overloads build the
            // same three-parameter list and call the same operation.
            return GetEventsForSession(userContext, clientEventsSessionId, null);
        }

        /// <summary>
        /// Returns the pending events as a DataPair array deserialized from the reply. clientEvents
        /// can narrow which events are wanted.
        /// </summary>
        public DataPair[] GetEventsForSession(AbstractUserContext userContext, string clientEventsSessionId, string[] clientEvents)
        {
            var parameters = new List<RestParameter>
            {
                new RestParameter("userContext", userContext),
                new RestParameter("clientEventsSessionId", clientEventsSessionId),
                new RestParameter("clientEvents", clientEvents)
            };
            return RestServiceHelper.Call<DataPair[]>(ServiceBaseUrl + ServicePath + "GetEventsForSession", parameters.ToArray());
        }

        /// <summary>
        /// The ActionMessage object is passed as the value of the message parameter, together with
        /// the target eventID and the sending session.
        /// </summary>
        public void BroadcastEvent(AbstractUserContext userContext, string clientEventsSessionId, string eventID, ActionMessage message)
        {
            var parameters = new List<RestParameter>
            {
                new RestParameter("userContext", userContext),
                new RestParameter("clientEventsSessionId", clientEventsSessionId),
                new RestParameter("eventID", eventID),
                new RestParameter("message", message)
            };
            RestServiceHelper.Call(ServiceBaseUrl + ServicePath + "BroadcastEvent", parameters.ToArray());
        }

        /// <summary>
        /// This is the only operation sent without a user context; the empty list becomes an empty
        /// parameter array.
        /// </summary>
        public void Echo()
        {
            var parameters = new List<RestParameter>();
            RestServiceHelper.Call(ServiceBaseUrl + ServicePath + "Echo", parameters.ToArray());
        }

        /// <summary>
        /// Asks the server behind this client whether it owns the cache entry for the given client
        /// events session, in the same way the cache owner providers query a server through its
        /// client.
        /// </summary>
        public bool IsClientEventsSessionCacheOwner(AbstractUserContext userContext, string clientEventsSessionId)
        {
            var parameters = new List<RestParameter>
            {
                new RestParameter("userContext", userContext),
                new RestParameter("clientEventsSessionId", clientEventsSessionId)
            };
            return RestServiceHelper.Call<bool>(ServiceBaseUrl + ServicePath + "IsClientEventsSessionCacheOwner", parameters.ToArray());
        }

        /// <summary>
        /// Also sends context and session id and returns a bool from the service.
        /// </summary>
        public bool RemoveClientEventsSessionCacheOwner(AbstractUserContext userContext, string clientEventsSessionId)
        {
            var parameters = new List<RestParameter>
            {
                new RestParameter("userContext", userContext),
                new RestParameter("clientEventsSessionId", clientEventsSessionId)
            };
            return RestServiceHelper.Call<bool>(ServiceBaseUrl + ServicePath + "RemoveClientEventsSessionCacheOwner", parameters.ToArray());
        }

        /// <summary>
        /// Uploads a whole batch of client-side monitoring entries in one call, with no reply
        /// value.
        /// </summary>
        public void SaveClientSideMonitoringEntries(AbstractUserContext userContext, ClientSideMonitoringEntry[] logEntries)
        {
            var parameters = new List<RestParameter>
            {
                new RestParameter("userContext", userContext),
                new RestParameter("logEntries", logEntries)
            };
            RestServiceHelper.Call(ServiceBaseUrl + ServicePath + "SaveClientSideMonitoringEntries", parameters.ToArray());
        }
    }

}
