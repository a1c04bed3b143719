/*
 * Keeps per-client event sessions in a time-bound cache and routes server events to them. Callers
 * register a session for an account, subscribe it to event ids, and then collect queued events by
 * fetching, pinging or long-polling. Senders use the SendEvent overloads or the broadcasts. These
 * first pass the event to the cache registry and an optional event processor, then store it on
 * each matching local session and wake that session. When no session is subscribed, the event is
 * parked in a short-lived global queue, which is drained into a session when it subscribes or is
 * recreated. A thread can defer wakeups between HoldEventsOnThread and ReleaseEventsOnThread, and
 * a thread-static policy can block sending altogether.
 */
#nullable disable
using TorveNor.Design.Report.Service.Attributes;
using TorveNor.Utilities.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Exception = System.Exception;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.Session;
using TorveNor.ServiceLayer.Services.PeerCache;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using TorveNor.Utilities.AOP;
using TorveNor.Utilities.Messaging;
using TorveNor.Utilities.Profiler;
using System.ServiceModel;

namespace TorveNor.ServiceLayer.Services.ClientEvents
{
    /// <summary>
    /// Contract for the client events service. Every operation except Echo carries the caller's
    /// user context and a client event session id, which is the key into the session cache.
    /// </summary>
    public interface IClientEventsService : IAuthenticatedService
    {
        void RegisterSession(AbstractUserContext userContext, String clientEventsSessionId);
        void UnRegisterSession(AbstractUserContext userContext, String clientEventsSessionId);
        void RegisterForEvents(AbstractUserContext userContext, String clientEventsSessionId, String[] eventIDs);
        void UnRegisterForEvents(AbstractUserContext userContext, String clientEventsSessionId, String[] eventIDs);
        void RegisterForEvent(AbstractUserContext userContext, String clientEventsSessionId, String eventID);
        void UnRegisterForEvent(AbstractUserContext userContext, String clientEventsSessionId, String eventID);
        /// <summary>
        /// Returns the events for all of the session's current subscriptions, because it passes no
        /// event ids to the three-argument overload.
        /// </summary>
        DataPair[] GetEventsForSession(AbstractUserContext userContext, string clientEventsSessionId);
        DataPair[] GetEventsForSession(AbstractUserContext userContext, string clientEventsSessionId, String[] clientEvents);
        void SaveClientSideMonitoringEntries(AbstractUserContext userContext, TorveNor.Utilities.Logging.ClientSideMonitoringEntry[] logEntries);
        /// <summary>
        /// The returned flag says whether the session already holds events, which tells the client
        /// to fetch them now.
        /// </summary>
        bool PingWithFolders(AbstractUserContext userContext, String clientEventsSessionId, String[] folderIds, string[] clientEventIds);
        bool Ping(AbstractUserContext userContext, String clientEventsSessionId);
        bool PingWithFoldersAndClientParameters(AbstractUserContext userContext, String clientEventsSessionId, String[] folderIds, String[] clientEvents, SessionParameters[] parms);
        void SetSessionParameters(AbstractUserContext userContext, String clientEventsSessionId, SessionParameters[] parms);
        void SetSessionParameter(AbstractUserContext userContext, String clientEventsSessionId, String name, String value);
        void RemoveFolderRegistration(AbstractUserContext userContext, string clientEventSessionId, string folderID);

        /// <summary>
        /// Takes no user context or session, so it can be called before any session exists.
        /// </summary>
        [OperationContract]
        void Echo();

        /// <summary>
        /// Lets a client learn whether its parameters survived on the owning server and must be
        /// sent again.
        /// </summary>
        [OperationContract()]
        [ForwardCallToClientEventsOwner( false )]
        bool HasSessionParameters( AbstractUserContext userContext, string clientEventsSessionId );

        /// <summary>
        /// The sender's own session is excluded from delivery, and the message reaches every other
        /// session, whether or not that session is subscribed.
        /// </summary>
        [OperationContract]
        [ForwardCallToClientEventsOwner( false )]
        void BroadcastEvent( AbstractUserContext userContext, string clientEventsSessionId, string eventID, ActionMessage message );

        /// <summary>
        /// Not forwarded, so the answer describes the server that receives the call rather than the
        /// owner.
        /// </summary>
        [OperationContract]
        bool IsClientEventsSessionCacheOwner( AbstractUserContext userContext, string clientEventsSessionId );

        /// <summary>
        /// Also answered locally, for the same reason as IsClientEventsSessionCacheOwner.
        /// </summary>
        [OperationContract]
        bool RemoveClientEventsSessionCacheOwner( AbstractUserContext userContext, string clientEventsSessionId );
    }

    /// <summary>
    /// All state lives in static fields, so every instance, including the one behind Instance,
    /// shares the same sessions, queues and wakeup lists.
    /// </summary>
    [RegisterUser]
    [WaitForInitialization]
    [ExcludeFromFlowStepFactory]
    [LogMethodException]
    [AutoRegisterService("ClientEventsService", typeof(IClientEventsService))]
    public sealed class ClientEventsService : AuthenticatedService, IClientEventsService
    {
        /// <summary>
        /// Bus on which session-gone and visible-folders-changed messages are published, keyed by
        /// this name in NotificationBusRepository.
        /// </summary>
        public const String NotificationBusName = "ClientEventsServiceBus";
        /// <summary>
        /// Guards the read-append-write of global queue lists in SendEvent and the drain in
        /// GetGlobalEvents, so appends and drains of the same id do not interleave.
        /// </summary>
        static object lockObject = new Object();

        private static Log log = new Log("ClientEvents");

        /// <summary>
        /// Running number printed in the profiling debug lines of the senders.
        /// </summary>
        private static long eventsCount;

        /// <summary>
        /// Session id to session. Entries are kept for 20 minutes on a 25-minute cleaning cycle and
        /// are disposed when they expire, and each cleaned entry triggers a ClientSessionMessage
        /// through OnRegisteredSessionsRemovedFromCache.
        /// </summary>
        internal static TimeBoundCache<String, ClientEventSession> registeredSessions;
        /// <summary>
        /// Event id to the values sent while no session was subscribed, kept for five minutes so
        /// that a session subscribing shortly afterwards still receives them.
        /// </summary>
        private static TimeBoundCache<String, List<Object>> globalQueues;

        /// <summary>
        /// When set, the SendEvent overloads hand each event to it first and stop local delivery if
        /// it returns false. Passing byPassProcessor true skips it.
        /// </summary>
        private static IEventsProcessor eventProcessor;

        public static IEventsProcessor EventProcessor
        {
            get { return ClientEventsService.eventProcessor; }
            // Static, so assigning it affects every sender in the process from then on.
            set { ClientEventsService.eventProcessor = value; }
        }

        /// <summary>
        /// Per thread. A ThreadStatic initializer runs only on the thread that initialises the
        /// class, so other threads start with the default value of the enum type rather than this
        /// one.
        /// </summary>
        [ThreadStatic]
        static ThreadBroadcastPolicy policy = ThreadBroadcastPolicy.Broadcast;


        /// <summary>
        /// Block makes every SendEvent overload on this thread return without delivering anything.
        /// BroadcastEvent and BroadcastEventToAllUsers do not read it.
        /// </summary>
        public static void SetThreadBroadcastPolicy(ThreadBroadcastPolicy policy)
        {
            ClientEventsService.policy = policy;
        }

        public static ThreadBroadcastPolicy GetThreadBroadcastPolicy()
        {
            return ClientEventsService.policy;
        }

        /// <summary>
        /// Receives the entries that clients send through SaveClientSideMonitoringEntries.
        /// </summary>
        static readonly Log CLIENT_SIDE_LOG = new Log("Client Side Logging");

        /// <summary>
        /// Builds both caches once per process and hooks cleaning of sessions, so listeners on the
        /// bus learn when a session has expired.
        /// </summary>
        static ClientEventsService()
        {
            registeredSessions = new TimeBoundCache<string, ClientEventSession>(keepObjectsTimespan: TimeSpan.FromMinutes(value: 20.0), cleanCacheTime: TimeSpan.FromMinutes(value: 25.0))
                                       {
                                           DisposeExpiredItems = true
                                       };
            globalQueues = new TimeBoundCache<string, List<Object>>(keepObjectsTimespan: TimeSpan.FromMinutes(value: 5.0), cleanCacheTime: TimeSpan.FromMinutes(1.0));
            registeredSessions.OnCleanItemFromCache += OnRegisteredSessionsRemovedFromCache;
        }

        /// <summary>
        /// Called by the session cache when it cleans an item. The key is the client event session
        /// id.
        /// </summary>
        private static void OnRegisteredSessionsRemovedFromCache(object key, object value)
        {
            SendClientSessionMessage(key.ToString());
        }

        /// <summary>
        /// Publishes a message carrying only the id. It is used both when a session expires and
        /// when a client unregisters.
        /// </summary>
        private static void SendClientSessionMessage(String sessionId)
        {
            NotificationBusRepository.GetBus(NotificationBusName)
                                     .Send(new ClientSessionMessage()
                                               {
                                                   SessionId = sessionId
                                               });
        }

        /// <summary>
        /// Tells bus listeners that the session's set of visible folders may have changed. Every
        /// ping sends it, whether or not folder ids were passed.
        /// </summary>
        private static void SendVisibleFoldersUpdatedMessage(String sessionId)
        {
            NotificationBusRepository.GetBus(NotificationBusName)
                                     .Send(new ClientSessionVisibleFolderChangedMessage()
                                               {
                                                   SessionId = sessionId
                                               });
        }

        /// <summary>
        /// Session ids whose wakeup is deferred on this thread. Dispose releases whatever list the
        /// current thread holds, not necessarily this instance, so a held list can be ended by a
        /// using block.
        /// </summary>
        private class WakeupList : List<string>, IDisposable
        {
            public void Dispose()
            {
                ReleaseEventsOnThread();
            }
        }

        /// <summary>
        /// Null means senders wake sessions immediately. Non-null means senders only record session
        /// ids here until ReleaseEventsOnThread wakes them.
        /// </summary>
        static ThreadVariable<WakeupList> threadPooledWakeups = new ThreadVariable<WakeupList>(name: "ClientEventWakeupPools");

        /// <summary>
        /// Lazily creates the sink stack on ClientEventSession.eventSink, then pushes and returns a
        /// new sink, so nested calls stack their sinks.
        /// </summary>
        internal static ThreadEventSink GetThreadEventSink()
        {
            if (ClientEventSession.eventSink == null)
            {
                ClientEventSession.eventSink = new Stack<ThreadEventSink>();
            }
            return new ThreadEventSink().Also(action: tes => ClientEventSession.eventSink.Push(tes));
        }

        /// <summary>
        /// Same as the parameterless overload, except that the sink is built with an event id.
        /// </summary>
        internal static ThreadEventSink GetThreadEventSink(String eventId)
        {
            if (ClientEventSession.eventSink == null)
            {
                ClientEventSession.eventSink = new Stack<ThreadEventSink>();
            }
            return new ThreadEventSink(eventId).Also(action: tes => ClientEventSession.eventSink.Push(tes));
        }

        /// <summary>
        /// When the current context has a client event session, the action runs inside a fresh
        /// sink, and the sink's GetEvents result is discarded before the sink is disposed. Without
        /// a session the action simply runs.
        /// </summary>
        public static void IgnoreClientEvents(Action action)
        {
            if (!String.IsNullOrEmpty(UserContextHolder.GetCurrent().ClientEventSessionId))
            {
                using (ThreadEventSink sink = GetThreadEventSink())
                {
                    action();
                    sink.GetEvents();
                }
            }
            else
            {
                action();
            }
        }

        public ClientEventsService()
            : base()
        {
        }

        /// <summary>
        /// Resolved through ServicesHolder, which creates a ClientEventsService on first use.
        /// </summary>
        public static IClientEventsService Instance
        {
            get
            {
                return ServicesHolder.GetService<IClientEventsService>(createIfNotExists: () => new ClientEventsService());
            }
        }

        /// <summary>
        /// Delegates to the static routine, so static callers and service callers follow the same
        /// registration rules.
        /// </summary>
        public void RegisterSession(AbstractUserContext userContext, String clientEventsSessionId)
        {
            RegisterSessionInternal(userContext: userContext, clientEventsSessionId: clientEventsSessionId);
        }

        /// <summary>
        /// An invalid context returns silently before the null-id check, so a null id with a bad
        /// context does not throw. A missing session is created. An existing session is replaced by
        /// a fresh, empty one only when it belongs to another account. For example, if session "s1"
        /// is held by account A and account B registers "s1", B gets a new session and A's queued
        /// events and subscriptions are dropped, while A registering "s1" again keeps everything.
        /// </summary>
        internal static void RegisterSessionInternal(AbstractUserContext userContext, String clientEventsSessionId)
        {
            log.Debug(message: "Registering session {0}", arguments: clientEventsSessionId);
            if (!ValidateContext(context: userContext))
            {
                return;
            }
            if (clientEventsSessionId == null)
            {
                throw new ArgumentNullException(paramName: "clientEventsSessionId");
            }
            ClientEventSession session = registeredSessions[key: clientEventsSessionId];
            Account account = userContext.GetAccount();
            if (session == null || session.UserId != account.AccountID)
            {
                log.Debug(message: "Registering account {0} to session {1}", arguments: new object[] { account.AccountID, clientEventsSessionId });
                registeredSessions[key: clientEventsSessionId] = new ClientEventSession(userId: account.AccountID, clientEventsSessionId: clientEventsSessionId);
            }
        }

        /// <summary>
        /// A null id only logs. Otherwise the session message goes out both before and after the
        /// entry is removed, and all of the session's subscriptions are dropped before removal.
        /// </summary>
        public void UnRegisterSession(AbstractUserContext userContext, String clientEventsSessionId)
        {
            log.Debug(message: "Unregister session {0}", arguments: clientEventsSessionId);
            if (!ValidateContext(context: userContext))
            {
                return;
            }

            if (clientEventsSessionId == null)
            {
                log.Debug(message: "No event session sent");
                return;
            }
            SendClientSessionMessage(sessionId: clientEventsSessionId);
            var session = registeredSessions[key: clientEventsSessionId];
            if (session != null)
            {
                // Snapshots the subscriptions before Unsubscribe runs over them.
                session.Unsubscribe(eventIds: session.Subscriptions.ToArray());
                registeredSessions.Remove(key: clientEventsSessionId);
            }
            SendClientSessionMessage(sessionId: clientEventsSessionId);
        }

        /// <summary>
        /// When this server has no session for the id, the call is also sent to the owning server
        /// if the cache owner provider returns a ClientEventsServiceClient. The local path below
        /// still runs afterwards and creates a local session.
        /// </summary>
        public void RegisterForEvents(AbstractUserContext userContext, String clientEventsSessionId, string[] eventIDs)
        {
            log.Debug(message: "Register for events {0}", arguments: clientEventsSessionId);
            //if local session doesn't exist, call event service remotely
            ClientEventSession session;
            // This lookup neither creates nor throws when the session is missing. It still throws
            // ArgumentException when both the id and the context's session id are blank, and it
            // does so before the argument checks below.
            if (GetClientEventSession(userContext: userContext, sessionId: clientEventsSessionId) == null)
            {
                var cacheOwnerProvider = new ClientEventsCacheOwnerProvider();
                // The as-cast yields null for an owner client of any other type, and in that case
                // nothing is forwarded.
                var clientWithKey = cacheOwnerProvider.GetOwnerClient(cacheKey: clientEventsSessionId) as ClientEventsServiceClient;
                if (clientWithKey != null)
                {
                    clientWithKey.RegisterForEvents(userContext: UserContextHolder.GetCurrent(), clientEventsSessionId: clientEventsSessionId, eventIDs: eventIDs);
                }
            }

            if (!ValidateContext(context: userContext))
            {
                return;
            }

            if (clientEventsSessionId == null)
            {
                throw new ArgumentNullException(paramName: "clientEventsSessionId");
            }
            if (eventIDs == null)
            {
                throw new ArgumentNullException(paramName: "eventIDs");
            }

            // Read again after RegisterSession because registration stores a new object under the
            // id.
            session = registeredSessions[key: clientEventsSessionId];
            if (session == null)
            {
                RegisterSession(userContext: userContext, clientEventsSessionId: clientEventsSessionId);
                session = registeredSessions[key: clientEventsSessionId];
            }
            session.SubscribeTo(eventIds: eventIDs);
            // Values queued globally under these ids while nobody was subscribed are moved into
            // this session. GetGlobalEvents empties those queues, so only the first subscriber
            // receives them. For example, SendEvent("x", v) with no subscribers queues v, a
            // session subscribing to "x" within five minutes receives v, and the next subscriber
            // does not.
            foreach (DataPair pair in GetGlobalEvents(eventIds: eventIDs))
            {
                session.StoreEvent(eventId: pair.Name, data: pair.OutputValue, skipSink: false);
            }
        }

        /// <summary>
        /// A missing session is not an error here, and nothing is created or forwarded.
        /// </summary>
        public void UnRegisterForEvents(AbstractUserContext userContext, String clientEventsSessionId, string[] eventIDs)
        {
            log.Debug(message: "UnRegister for events session {0}", arguments: clientEventsSessionId);
            if (!ValidateContext(context: userContext))
            {
                return;
            }

            if (clientEventsSessionId == null)
            {
                throw new ArgumentNullException(paramName: "clientEventsSessionId");
            }
            if (eventIDs == null)
            {
                throw new ArgumentNullException(paramName: "eventIDs");
            }
            var session = registeredSessions[key: clientEventsSessionId];

            if (session != null)
            {
                session.Unsubscribe(eventIds: eventIDs);
            }
        }

        public void RegisterForEvent(AbstractUserContext userContext, String clientEventsSessionId, string eventID)
        {
            this.RegisterForEvents(userContext: userContext, clientEventsSessionId: clientEventsSessionId, eventIDs: new string[] { eventID });
        }

        public void UnRegisterForEvent(AbstractUserContext userContext, String clientEventsSessionId, string eventID)
        {
            this.UnRegisterForEvents(userContext: userContext, clientEventsSessionId: clientEventsSessionId, eventIDs: new string[] { eventID });
        }

        /// <summary>
        /// Null event ids make the internal routine use all of the session's current subscriptions.
        /// </summary>
        public DataPair[] GetEventsForSession(AbstractUserContext userContext, string clientEventsSessionId)
        {
            return GetEventsForSession(userContext: userContext, clientEventsSessionId: clientEventsSessionId, clientEvents: null);
        }

        public DataPair[] GetEventsForSession(AbstractUserContext userContext, string clientEventsSessionId, string[] clientEvents)
        {
            return GetEventsForSessionInternal(userContext: userContext, clientEventsSessionId: clientEventsSessionId, clientEvents: clientEvents);
        }

        /// <summary>
        /// Fetching for a session id other than the context's own is only logged. Refusal happens
        /// only on an account mismatch. A missing session is registered for the caller and seeded
        /// with the requested subscriptions and their global events. An invalid context yields an
        /// empty array instead of an exception.
        /// </summary>
        internal static DataPair[] GetEventsForSessionInternal(AbstractUserContext userContext, string clientEventsSessionId, string[] clientEvents)
        {
            if (clientEventsSessionId != userContext.ClientEventSessionId)
            {
                log.Warn(message: "Session fetching events for a session that is not theirs {0} ", arguments: userContext.GetAccount().EmailAddress);
            }
            if (!ValidateContext(context: userContext))
            {
                return new DataPair[0];
            }

            if (clientEventsSessionId == null)
            {
                throw new ArgumentNullException(paramName: "clientEventsSessionId");
            }
            var session = GetClientEventSessionInternal(userContext: userContext, clientEventsSessionId: clientEventsSessionId, clientEvents: clientEvents);
            if (session != null && session.UserId != userContext.GetAccount().AccountID)
            {
                log.Warn(message: "Events not returned for session {0} owned by another account", arguments: clientEventsSessionId);
                return new DataPair[0];
            }
            session.LastWakeup = DateTime.MinValue;
            
            // Ids from the client are merged only when their count differs from the session's
            // subscription count. For example, a session subscribed to a and b that receives a and
            // c has two ids either way, so no merge happens.
            if (clientEvents.IsNotEmpty())
            {
                if (session != null && clientEvents.Length != session.SubscriptionsCount)
                {
                    log.Debug(message: "Merging event subscriptions for session {0}", arguments: clientEventsSessionId);
                    session.MergeSubscriptions(eventIds: clientEvents);
                }
            }
            else
            {
                // With no ids from the client, every current subscription is fetched.
                clientEvents = session.Subscriptions.ToArray();
            }
            var events = new List<DataPair>();
            events.AddRange(collection: session.GetEvents(eventsIds: clientEvents));
            log.Debug(message: "Getting events {0} for session {1}", arguments: new object[] { events.Count == 0 ? "No Events" : events.Count.ToString(), clientEventsSessionId });
            return events.ToArray();
        }

        /// <summary>
        /// How long a WaitForEvents call holds the request open when the session has no events.
        /// </summary>
        private static readonly TimeSpan WAIT_FOR_EVENTS_TIMEOUT = TimeSpan.FromSeconds(25);

        /// <summary>
        /// Long poll: registers the folders and events like a ping, then, when the session holds no
        /// events, waits until one is stored (the session's wakeup) or the timeout passes, and
        /// returns the session's events.
        /// </summary>
        internal static DataPair[] WaitForEventsInternal(AbstractUserContext userContext, string clientEventsSessionId, string[] folderIds, string[] clientEvents)
        {
            if (!ValidateContext(context: userContext))
            {
                return new DataPair[0];
            }
            // The ping returns true when events are already waiting. In that case the wait is
            // skipped and the events are returned at once.
            if (!PingWithFoldersInternal(userContext: userContext, clientEventsSessionId: clientEventsSessionId, folderIds: folderIds, clientEventIds: clientEvents))
            {
                // Looked up without creating, because the ping has just created the session if it
                // was missing.
                var session = GetClientEventSessionInternal(userContext: userContext, sessionId: clientEventsSessionId, createIfMissing: false, throwErrorIfMissing: false);
                if (session != null)
                {
                    // Not disposed here: a wakeup on another thread may still set it after the wait.
                    var waitHandle = new System.Threading.ManualResetEvent(false);
                    // The handle is installed before HasEvents is checked, so an event stored
                    // between the check and WaitOne still sets it, and the wait ends early instead
                    // of running the full 25 seconds.
                    session.WaitHandle = waitHandle;
                    try
                    {
                        if (!session.HasEvents())
                        {
                            waitHandle.WaitOne(WAIT_FOR_EVENTS_TIMEOUT);
                        }
                    }
                    finally
                    {
                        // Cleared in finally, so later wakeups find no handle once this request
                        // has stopped waiting.
                        session.WaitHandle = null;
                    }
                }
            }
            return GetEventsForSessionInternal(userContext: userContext, clientEventsSessionId: clientEventsSessionId, clientEvents: clientEvents);
        }

        /// <summary>
        /// Writes the client's monitoring entries to the client side log, then waits for events as
        /// WaitForEventsInternal does.
        /// </summary>
        internal static DataPair[] WaitForEventsWithLoggingInternal(AbstractUserContext userContext, string clientEventsSessionId, string[] folderIds, string[] clientEvents, ClientSideMonitoringEntry[] entries)
        {
            // Entries are logged first and without context validation, because
            // SaveClientSideMonitoringEntries checks nothing but the array.
            Instance.SaveClientSideMonitoringEntries(userContext, entries);
            return WaitForEventsInternal(userContext, clientEventsSessionId, folderIds, clientEvents);
        }

        /// <summary>
        /// Creates a missing session and seeds it with the client's subscriptions and any globally
        /// queued events for them. An existing session is returned untouched. The result is null
        /// when registration refuses the context.
        /// </summary>
        internal static ClientEventSession GetClientEventSessionInternal(AbstractUserContext userContext, string clientEventsSessionId, string[] clientEvents)
        {
            var session = registeredSessions[key: clientEventsSessionId];
            if (session == null)
            {
                RegisterSessionInternal(userContext: userContext, clientEventsSessionId: clientEventsSessionId);
                session = registeredSessions[key: clientEventsSessionId];
                if(session != null)
                {
                    session.MergeSubscriptions(eventIds: clientEvents);
                    foreach (DataPair pair in GetGlobalEvents(eventIds: clientEvents))
                    {
                        session.StoreEvent(eventId: pair.Name, data: pair.OutputValue, skipSink: false);
                    }
                }
            }
            return session;
        }

        /// <summary>
        /// Only ClientSideLogEntry items are written, and other entry kinds are skipped. A blank
        /// category goes to "Client Side Logging", and any other category gets the "CSL: " prefix,
        /// so category "grid" becomes "CSL: grid". Exception text is wrapped in a new Exception
        /// only when it is non-empty. A null or empty array does nothing.
        /// </summary>
        public void SaveClientSideMonitoringEntries(AbstractUserContext userContext, ClientSideMonitoringEntry[] logEntries)
        {
            if (logEntries != null && logEntries.Length > 0)
            {
                foreach (ClientSideMonitoringEntry entry in logEntries)
                {
                    if (entry is ClientSideLogEntry clientSideLogEntry)
                    {
                        var logData = new LogData(timeStamp: clientSideLogEntry.Timestamp,
                            level: clientSideLogEntry.Severity,
                            category: String.IsNullOrWhiteSpace(value: clientSideLogEntry.Category) ? "Client Side Logging" : "CSL: " + clientSideLogEntry.Category,
                            message: clientSideLogEntry.Message)
                                      {
                                          Exception = String.IsNullOrEmpty(clientSideLogEntry.Exception) ? null : new Exception(clientSideLogEntry.Exception)
                                      };
                        CLIENT_SIDE_LOG.Write(data: logData);
                    }
                }
            }
        }

        /// <summary>
        /// Null folders and event ids leave the folder registration and subscriptions as they are,
        /// but the visible-folders message is still sent.
        /// </summary>
        [DoNotProfile]
        public bool Ping(AbstractUserContext userContext, String clientEventsSessionId)
        {
            return this.PingWithFolders(userContext: userContext, clientEventsSessionId: clientEventsSessionId, folderIds: null, clientEventIds: null);
        }

        [DoNotProfile()]
        public bool PingWithFolders(AbstractUserContext userContext, String clientEventsSessionId, String[] folderIds, string[] clientEventIds)
        {
            return PingWithFoldersInternal(userContext: userContext, clientEventsSessionId: clientEventsSessionId, folderIds: folderIds, clientEventIds: clientEventIds);
        }

        /// <summary>
        /// Creates the session if this server lacks it, merges the sent event ids and drains their
        /// global queues, and stamps LastPing. It replaces the session's folders when a list is
        /// sent and returns whether the session holds events. That flag drives both client polling
        /// and WaitForEventsInternal.
        /// </summary>
        internal static bool PingWithFoldersInternal(AbstractUserContext userContext, String clientEventsSessionId, String[] folderIds, string[] clientEventIds)
        {
            if (!ValidateContext(context: userContext))
            {
                return false;
            }
            var clientSession = GetClientEventSessionInternal(userContext: userContext, sessionId: clientEventsSessionId, createIfMissing: true, throwErrorIfMissing: false);
            if(clientEventIds.IsNotEmpty())
            {
                clientSession.MergeSubscriptions(eventIds: clientEventIds);
                foreach (DataPair pair in GetGlobalEvents(eventIds: clientEventIds))
                {
                    clientSession.StoreEvent(eventId: pair.Name, data: pair.OutputValue, skipSink: false);
                }
            }
            if (clientEventIds.IsNotEmpty() && clientSession != null && clientEventIds.Length != clientSession.SubscriptionsCount)
            {
                log.Debug(message: "Merging event subscriptions for session {0}", arguments: clientEventsSessionId);
                clientSession.MergeSubscriptions(eventIds: clientEventIds);
            }

            clientSession.LastPing = DateUtilities.FastNow();
            if (folderIds != null)
            {
                // An empty array still replaces the folders. Only null leaves them alone.
                FolderService.SetUserFolders(userContext: userContext, clientEventSessionId: clientEventsSessionId, folderIds: folderIds);
            }
            SendVisibleFoldersUpdatedMessage(sessionId: clientEventsSessionId);
            var anotherEvent = clientSession.HasEvents();

            if (anotherEvent && log.IsDebugEnabled)
            {
                log.Debug(message: "ping from {0} - with events in client event session", arguments: clientEventsSessionId);
            }
            if (log.IsDebugEnabled && !anotherEvent)
            {
                log.Debug(message: "ping from {0} - no events", arguments: clientEventsSessionId);
            }

            // Pinging another session id than the context's own is allowed and only logged,
            // filtered for duplicates.
            if (clientEventsSessionId != userContext.ClientEventSessionId)
            {
                log.LogDebugFilteredForDuplicates(sourceObject: typeof(ClientEventsService), message: "Session pinging for a session that is not theirs {0} ", arguments: userContext.GetAccount().EmailAddress);
            }

            return anotherEvent;
        }

        /// <summary>
        /// A null context falls back to the current thread's context, and a blank id falls back to
        /// the context's session id. When both are blank it throws ArgumentException. Creation goes
        /// through Instance.RegisterSession, so an invalid context leaves the session missing, and
        /// the result is then null or InvalidOperationException depending on throwErrorIfMissing.
        /// </summary>
        internal static ClientEventSession GetClientEventSessionInternal(AbstractUserContext userContext = null, String sessionId = null, bool createIfMissing = false, bool throwErrorIfMissing = true)
        {
            if (userContext == null)
            {
                userContext = UserContextHolder.GetCurrent();
            }
            if (String.IsNullOrWhiteSpace(value: sessionId))
            {
                sessionId = userContext.ClientEventSessionId;
            }
            if (String.IsNullOrWhiteSpace(value: sessionId))
            {
                throw new ArgumentException(message: "Client Event SessionId is not provided nor setup on user context");
            }
            var session = registeredSessions[key: sessionId];
            if (createIfMissing && session == null)
            {
                Instance.RegisterSession(userContext: userContext, clientEventsSessionId: sessionId);
                session = registeredSessions[key: sessionId];
            }
            if (throwErrorIfMissing && session == null)
            {
                throw new InvalidOperationException(message: "Client Event Session not found. { id: '" + sessionId + "' }");
            }
            return session;
        }

        /// <summary>
        /// Unlike the static method, this wrapper defaults to returning null instead of throwing
        /// when the session is missing.
        /// </summary>
        internal ClientEventSession GetClientEventSession(AbstractUserContext userContext, String sessionId, bool createIfMissing = false, bool throwErrorIfMissing = false)
        {
            return GetClientEventSessionInternal(userContext: userContext, sessionId: sessionId, createIfMissing: createIfMissing, throwErrorIfMissing: throwErrorIfMissing);
        }

        /// <summary>
        /// Creates the session when it is missing, so parameter calls with a valid context always
        /// have a session to work on.
        /// </summary>
        private ClientEventSession GetClientSession(AbstractUserContext userContext, String clientEventsSessionId)
        {
            return GetClientEventSession(userContext: userContext, sessionId: clientEventsSessionId, createIfMissing: true);
        }

        /// <summary>
        /// Parameters are set after the ping, so they land on the session that the ping may just
        /// have created.
        /// </summary>
        public bool PingWithFoldersAndClientParameters(AbstractUserContext userContext, String clientEventsSessionId, String[] folderIds, String[] clientEvents, SessionParameters[] parms)
        {
            var result = PingWithFolders(userContext: userContext, clientEventsSessionId: clientEventsSessionId, folderIds: folderIds, clientEventIds: clientEvents);
            SetSessionParameters(userContext: userContext, clientEventsSessionId: clientEventsSessionId, parms: parms);
            return result;
        }

        /// <summary>
        /// The session is created as a side effect, so a server that has lost the session answers
        /// false and the client knows to send its parameters again.
        /// </summary>
        public bool HasSessionParameters(AbstractUserContext userContext, String clientEventsSessionId)
        {
            var currentCEventSession = GetClientSession(userContext, clientEventsSessionId);

            return currentCEventSession != null && !currentCEventSession.GetContextValueNames().IsEmpty();
        }

        /// <summary>
        /// Forwards to the owning server when there is no local session, as RegisterForEvents does,
        /// and then also creates a local session and sets the parameters on it. Parameters are
        /// applied in array order, one SetContextValue call each, and null parms sets nothing.
        /// </summary>
        public void SetSessionParameters(AbstractUserContext userContext, String clientEventsSessionId, SessionParameters[] parms)
        {
            if (GetClientEventSession(userContext, clientEventsSessionId) == null)
            {
                var cacheOwnerProvider = new ClientEventsCacheOwnerProvider();
                var clientWithKey = cacheOwnerProvider.GetOwnerClient(cacheKey: clientEventsSessionId) as ClientEventsServiceClient;
                if (clientWithKey != null)
                {
                    clientWithKey.SetSessionParameters(userContext: UserContextHolder.GetCurrent(), clientEventsSessionId: clientEventsSessionId, parms: parms);
                }
            }

            var currentCEventSession = GetClientSession(userContext, clientEventsSessionId);
            if (parms != null && currentCEventSession != null)
            {
                Array.ForEach(array: parms, action: p => currentCEventSession.SetContextValue(name: p.Name, value: p.Value));
            }
        }

        public void SetSessionParameter(AbstractUserContext userContext, String clientEventsSessionId, String name, String value)
        {
            SetSessionParameters(userContext: userContext, clientEventsSessionId: clientEventsSessionId, parms: new SessionParameters[] { new SessionParameters() { Name = name, Value = value } });
        }

        /// <summary>
        /// Folder ids double as event ids. The folder's subscription is dropped from the session,
        /// FolderService forgets the folder for this session, and listeners are told the visible
        /// folders changed. No context validation is done.
        /// </summary>
        public void RemoveFolderRegistration(AbstractUserContext userContext, string clientEventSessionId, string folderID)
        {
            var session = registeredSessions[key: clientEventSessionId];
            if (session != null)
            {
                session.Unsubscribe(eventIds: new string[] { folderID });
            }
            FolderService.RemoveFolderRegistration(userContext: userContext, clientEventSessionId: clientEventSessionId, folderID: folderID);
            SendVisibleFoldersUpdatedMessage(sessionId: clientEventSessionId);
        }

        /// <summary>
        /// Empty body, so a call that returns is the whole answer.
        /// </summary>
        [WaitForInitialization]
        public void Echo()
        {
        }

        /// <summary>
        /// Dropped entirely while the instance is starting. Otherwise it sends an instance-scoped
        /// copy under eventID + ".FOR_INSTANCE" and hands a broadcast to the cache registry. It
        /// then stamps SenderSessionId on the one shared message object, and every receiving
        /// session stores that same object.
        /// </summary>
        [UserCheck]
        public void BroadcastEvent(AbstractUserContext userContext, String clientEventsSessionId, string eventID, ActionMessage message)
        {
            if (TorveNor.ServiceLayer.Settings.InstanceSettings.Status == InstanceStatus.Starting)
            {
                return;
            }
            InstanceAwareClientEventHelper.SendEvent(eventID: eventID + ".FOR_INSTANCE", data: message);
            CacheRegistry.DeliverEvent(
                broadcast: true,
                eventData: new EventData(userId: null, clientEventSessionId: null, eventId: eventID, data: new DataPair(name: "value", value: message)));
            log.Debug(message: "[Profiling] [{0}] Broadcast Event", arguments: eventsCount++);
            log.Debug(message: "event type: {0}", arguments: message == null ? "null" : message.GetType().Name);
            var sessions = GetClienteventSession(func: session => session.ClientEventsSessionId != clientEventsSessionId);
            if (sessions == null)
            {
                return;
            }
            message.SenderSessionId = clientEventsSessionId;
            
            foreach (var session in sessions)
            {
                session.StoreEvent(eventId: eventID, data: message, skipSink: false);
                // With a held wakeup list on this thread, the session id is recorded once. Without
                // one, the session is woken at once.
                var wPool = threadPooledWakeups.Value;
                if (wPool != null)
                {
                    log.Debug(message: "adding event to queued events " + session);
                    if (!wPool.Contains(item: session.ClientEventsSessionId))
                    {
                        wPool.Add(item: session.ClientEventsSessionId);
                    }
                }
                else
                {
                    log.Debug(message: "Sending wakeup to " + session);
                    SendWakeup(session: new[] { session });
                }
            }
        }

        /// <summary>
        /// Starts deferring wakeups on the current thread. Calling again while a list is held keeps
        /// that list, so nested holds share it and the first release sends all wakeups.
        /// </summary>
        public static void HoldEventsOnThread()
        {
            if (threadPooledWakeups.Value == null)
            {
                threadPooledWakeups.Value = new WakeupList();
            }
        }

        /// <summary>
        /// The list is taken and cleared under a lock on the shared ThreadVariable object, so its
        /// ids are read once. Each id still present in the session cache is then woken, and
        /// sessions that expired meanwhile are skipped.
        /// </summary>
        public static void ReleaseEventsOnThread()
        {   
            if (threadPooledWakeups.Value == null)
            {
                return;
            }   
            string[] threadSessions = null;
            lock (threadPooledWakeups)
            {
                threadSessions = threadPooledWakeups.Value == null ? null : threadPooledWakeups.Value.ToArray();
                threadPooledWakeups.Value = null;
            }
            foreach (var id in threadSessions)
            {
                var session = registeredSessions[key: id];
                if (session != null)
                {
                    SendWakeup(session: new[] { session });
                }
            }
        }

        /// <summary>
        /// Stores the event on every cached session without checking subscriptions, thread policy,
        /// starting status or the event processor, then wakes each session or defers the wakeup.
        /// </summary>
        public static void BroadcastEventToAllUsers(string eventID, IPlatformEvent data)
        {
            CacheRegistry.DeliverEvent(
                broadcast: true,
                eventData: new EventData(userId: null, clientEventSessionId: null, eventId: eventID, data: new DataPair(name: "value", value: data)));
            if (GetClientEventSessions() != null)
            {
                foreach (ClientEventSession session in GetClientEventSessions())
                {
                    // The is-test is true only for a non-null ObjectPlatformEvent. In that case
                    // the wrapped Value is stored, and otherwise the data itself is stored.
                    session.StoreEvent(eventId: eventID, data: (data as ObjectPlatformEvent) is ObjectPlatformEvent ? (data as ObjectPlatformEvent).Value : data, skipSink: false);
                    if (threadPooledWakeups.Value != null)
                    {
                        if (!threadPooledWakeups.Value.Contains(item: session.ClientEventsSessionId))
                        {
                            threadPooledWakeups.Value.Add(item: session.ClientEventsSessionId);
                        }
                    }
                    else
                    {
                        log.Debug(message: "Sending wakeup to " + session);
                        SendWakeup(session: new[] { session });
                    }
                }
            }

        }

        /// <summary>
        /// A broadcast goes to every session. Otherwise the event goes to subscribers of the id,
        /// narrowed to one account when UserId is set. Payloads that are not IPlatformEvent are
        /// wrapped in ObjectPlatformEvent, which the send methods unwrap again before storing.
        /// </summary>
        internal static void DeliverEvent(EventData eventData, bool broadcast)
        { 
            if (broadcast)
            {
                BroadcastEventToAllUsers(
                    eventID: eventData.EventId,
                    data: eventData.Data.OutputValue as IPlatformEvent != null 
                        ? eventData.Data.OutputValue as IPlatformEvent 
                        : new ObjectPlatformEvent(value: eventData.Data.OutputValue));
            }
            else
            {
                if (String.IsNullOrEmpty(value: eventData.UserId))
                {
                    SendEvent(
                        eventID: eventData.EventId,
                        data: eventData.Data.OutputValue as IPlatformEvent != null 
                            ? eventData.Data.OutputValue as IPlatformEvent 
                            : new ObjectPlatformEvent(value: eventData.Data.OutputValue));
                }
                else
                {
                    SendEvent(
                        userId: eventData.UserId,
                        eventID: eventData.EventId,
                        data: eventData.Data.OutputValue as IPlatformEvent != null 
                            ? eventData.Data.OutputValue as IPlatformEvent 
                            : new ObjectPlatformEvent(value: eventData.Data.OutputValue));
                }
            }
        }

        /// <summary>
        /// Sends an event that carries no data.
        /// </summary>
        public static void SendEvent(string eventID)
        {
            SendEvent(eventID: eventID, data: null, byPassProcessor: false);
        }

        public static void SendEvent(string eventID, IPlatformEvent data)
        {
            SendEvent(eventID: eventID, data: data, byPassProcessor: false);
        }

        /// <summary>
        /// The policy and starting checks come first, then the cache registry receives the event,
        /// and then the processor may veto local delivery by returning false. Locally, subscribed
        /// sessions receive the event, and when none is subscribed the unwrapped value goes to that
        /// id's global queue. Unlike the user-targeted overloads, a null InstanceSettings is
        /// tolerated here.
        /// </summary>
        public static void SendEvent(string eventID, IPlatformEvent data, bool byPassProcessor = false)
        {
            if (GetThreadBroadcastPolicy() == ThreadBroadcastPolicy.Block)
            {
                log.Debug(message: "event blocked because of thread type " + eventID);
                return;
            }
            if (TorveNor.ServiceLayer.Settings.InstanceSettings != null && TorveNor.ServiceLayer.Settings.InstanceSettings.Status == InstanceStatus.Starting)
            {
                return;
            }
            
            CacheRegistry.DeliverEvent(
                broadcast: false, 
                eventData: new EventData(userId: null, clientEventSessionId: null, eventId: eventID, data: new DataPair(name: "value", value: data)));
            if (!byPassProcessor && eventProcessor != null)
            {
                if (!eventProcessor.SendEvent(data: new EventData(userId: null, clientEventSessionId: null, eventId: eventID, data: new DataPair(name: "value", value: data))))
                {
                    return;
                }
            }
            if (log.IsDebugEnabled)
            {
                log.Debug(message: "[Profiling] [{0}] SendEvent [{1}] Event Type: {2} Event Source: {3}", arguments: 
                    new object[] { eventsCount++, eventID, data == null ? "null" : data.GetType().Name, new System.Diagnostics.StackTrace() });
            }
            // The subscriber set is fixed before folder filtering, so the empty test sees all
            // subscribers. A folder event for which every subscriber is filtered out is neither
            // stored nor queued globally.
            ClientEventSession[] clientEventSessionsSubscribedToEvent = GetClienteventSession(func: session => session.IsSubscribedTo(eventId: eventID)).ToArray();
            if (clientEventSessionsSubscribedToEvent.Length == 0)
            {
                log.Debug(message: "No sessions registered for event id " + eventID + " putting in global queue");
                lock (lockObject)
                {
                    // Read, append and write back under lockObject, so concurrent senders and
                    // drains of the same id do not lose values.
                    var events = globalQueues[eventID];
                    if (events == null)
                    {
                        events = new List<object>();
                    }
                    events.Add(item: data as ObjectPlatformEvent is ObjectPlatformEvent ? (data as ObjectPlatformEvent).Value : data);
                    globalQueues[eventID] = events;
                }
            }
            else
            {
                if (log.IsDebugEnabled)
                {
                    Array.ForEach(clientEventSessionsSubscribedToEvent, s => log.Debug("Adding " + eventID + " to session " + s));
                }
                // FolderMessage values without tree-structure impact reach only sessions whose
                // visible folders include that folder.
                clientEventSessionsSubscribedToEvent = clientEventSessionsSubscribedToEvent.Where(ces => EventIsForUser(clientEventSessionId: ces.ClientEventsSessionId, ev: data)).ToArray();
                foreach (var session in clientEventSessionsSubscribedToEvent)
                {
                    if (session.IsSubscribedTo(eventId: eventID))
                    {
                        log.Debug("registering events {0} for client: {1}", eventID, session.ClientEventsSessionId);
                        var d = (data as ObjectPlatformEvent) is ObjectPlatformEvent ? (data as ObjectPlatformEvent).Value : data;
                        // IBeforeEventStore payloads get BeforeStore called once for each
                        // receiving session, just before storing.
                        if (d is IBeforeEventStore store)
                        {
                            store.BeforeStore();
                        }
                        session.StoreEvent(eventId: eventID, data: d, skipSink: false);
                        var pool = threadPooledWakeups.Value;
                        if (pool != null)
                        {
                            log.Debug(message: "Sending event to wakeup pool " + session);
                            // Locked while checking and adding, so the id is added once.
                            lock (pool)
                            {
                                if (!pool.Contains(item: session.ClientEventsSessionId))
                                {
                                    pool.Add(item: session.ClientEventsSessionId);
                                }
                            }
                        }
                        else
                        {
                            log.Debug(message: "Sending wakeup to " + session);
                            // IBatchedEvent payloads are stored but trigger no wakeup here. They
                            // wait for the client's next poll or another event's wakeup.
                            if (!(d is IBatchedEvent))
                            {
                                SendWakeup(new ClientEventSession[] { session });
                            }
                        }
                    }
                    else
                    {
                        log.Debug("not registered for events {0} for client: {1}", eventID, session.ClientEventsSessionId);
                    }
                }
            }
        }

        /// <summary>
        /// Only FolderMessage values without tree-structure impact are filtered. They pass when the
        /// session's folder list has a folder with the message's FolderId and fail when the session
        /// has no list. For example, folders F1 and F2 with a message for F3 gives false. Every
        /// other event passes.
        /// </summary>
        private static bool EventIsForUser(string clientEventSessionId, IPlatformEvent ev)
        {
            var eventsAreForUser = true;
            if (ev is FolderMessage message && !message.TreeStructureImpact)
            {
                var folders = FolderService.GetUserFolders(clientEventSessionId: clientEventSessionId);
                if (folders != null)
                {
                    eventsAreForUser = folders.Any(predicate:f =>f != null && f.FolderId == message.FolderId);
                }
                else
                {
                    eventsAreForUser = false;
                }
            }
            return eventsAreForUser;
        }

        public static void SendEvent(string userId, string eventID, IPlatformEvent data)
        {
            SendEvent(userId: userId, eventID: eventID, data: data, byPassProcessor: false);
        }

        /// <summary>
        /// Delivers to each of the account's sessions that is subscribed to the id and passes the
        /// folder filter. Nothing is queued globally, so if no session of the user is subscribed
        /// the event is only logged.
        /// </summary>
        public static void SendEvent(string userId, string eventID, IPlatformEvent data, bool byPassProcessor = false)
        {
            if (GetThreadBroadcastPolicy() == ThreadBroadcastPolicy.Block)
            {
                log.Debug(message: "event blocked because of thread type " + eventID);
                return;
            }
            if (TorveNor.ServiceLayer.Settings.InstanceSettings.Status == InstanceStatus.Starting)
            {
                return;
            }
            CacheRegistry.DeliverEvent(
                broadcast: false,
                eventData: new EventData(userId: userId, clientEventSessionId: null, eventId: eventID, data: new DataPair(name: "value", value: data)));
            if (!byPassProcessor && eventProcessor != null)
            {
                log.Debug(message: "event processor is handling");
                if (!eventProcessor.SendEvent(data: new EventData(userId: userId, clientEventSessionId: null, eventId: eventID, data: new DataPair(name: "value", value: data))))
                {
                    return;
                }
            }
            log.Debug(message: "[Profiling] [{0}] SendEvent", arguments: eventsCount++);
            log.Info(message: "event type: {0}", arguments: data == null ? "null" : data.GetType().Name);
            log.Info(message: "event source: {0}", arguments: new System.Diagnostics.StackTrace().ToString());

            var clientEventSessions = GetClienteventSession(func: session => session.UserId == userId);
            if (clientEventSessions == null)
            {
                log.Debug("No session for user (cannot give them the event) " + userId);
                return;
            }
            clientEventSessions = clientEventSessions.Where(ces => EventIsForUser(clientEventSessionId: ces.ClientEventsSessionId, ev: data));
            foreach (var clientSession in clientEventSessions)
            {
                if (clientSession.IsSubscribedTo(eventId: eventID))
                {
                    log.Debug("User/Session " + userId + "/" + clientSession.ClientEventsSessionId + " having event " + eventID + " queued for delivery");
                    clientSession.StoreEvent(
                        eventId: eventID, 
                        data: data as ObjectPlatformEvent is ObjectPlatformEvent ? (data as ObjectPlatformEvent).Value : data, 
                        skipSink: false);
                    var wPool = threadPooledWakeups.Value;
                    if (wPool != null)
                    {
                        log.Debug(message: "Adding " + clientSession + " to wakeup queue");
                        if (!wPool.Contains(item: clientSession.ClientEventsSessionId))
                        {
                            wPool.Add(item: clientSession.ClientEventsSessionId);
                        }
                    }
                    else
                    {
                        log.Debug(message: "Sending wakeup to " + clientSession);
                        SendWakeup(session: new[] { clientSession });
                    }
                }
                else
                {
                    log.Debug("User/Session " + userId + "/" + clientSession.ClientEventsSessionId + " is not subscribed to event " + eventID);
                }
            }
        }

        public static void SendEvent(string userId, String clientEventSessionId, string eventID, IPlatformEvent data)
        {
            SendEvent(userId: userId, clientEventSessionId: clientEventSessionId, eventID: eventID, data: data, byPassProcessor: false);
        }

        /// <summary>
        /// Child sessions are those whose id has this parent id before its first "|". Each child
        /// gets the event through the session-specific overload, so account, subscription and
        /// folder checks still apply.
        /// </summary>
        public static void SendEventToChildren(string userId, String clientEventSessionId, string eventID, IPlatformEvent data, bool byPassProcessor = false)
        {
            var childSessionIds = GetChildrenClientEventSessionIds(parentClientEventSessionId: clientEventSessionId);
            foreach (var childId in childSessionIds ?? new string[0])
            {
                SendEvent(userId: userId, clientEventSessionId: childId, eventID: eventID, data: data, byPassProcessor: byPassProcessor);
            }
        }

        /// <summary>
        /// Scans every cached key. For parent "p1" it matches "p1|a" and "p1|b" but not "p1x|a". A
        /// parent id that itself contains "|" never matches, because only the part before the first
        /// "|" is compared.
        /// </summary>
        private static IEnumerable<string> GetChildrenClientEventSessionIds(string parentClientEventSessionId)
        {
            return registeredSessions
                .AllKeys
                .Where(id => id.Contains(value: "|") && (id.Split('|')[0] == parentClientEventSessionId));
        }

        /// <summary>
        /// Targets one session, and only when it belongs to userId and is subscribed. Unlike the
        /// other SendEvent overloads, it does not call CacheRegistry.DeliverEvent, so only sessions
        /// in this server's cache can receive it.
        /// </summary>
        public static void SendEvent(string userId, String clientEventSessionId, string eventID, IPlatformEvent data, bool byPassProcessor = false)
        {
            if (GetThreadBroadcastPolicy() == ThreadBroadcastPolicy.Block)
            {
                log.Debug(message: "event blocked because of thread type " + eventID);
                return;
            }
            if (TorveNor.ServiceLayer.Settings.InstanceSettings.Status == InstanceStatus.Starting)
            {
                return;
            }
            if (!byPassProcessor && eventProcessor != null)
            {
                log.Debug(message: "sending event to event processor " + eventID);
                if (!eventProcessor.SendEvent(data: new EventData(userId: userId, clientEventSessionId: clientEventSessionId, eventId: eventID, data: new DataPair(name: "value", value: data))))
                {
                    return;
                }
            }
            log.Debug(message: "[Profiling] [{0}] SendEvent", arguments: eventsCount++);
            log.Info(message: "event type: {0}", arguments: data == null ? "null" : data.GetType().Name);
            log.Info(message: "event source: {0}", arguments: new System.Diagnostics.StackTrace().ToString());
            var clientEventSessions = GetClienteventSession(func: session => (session.UserId == userId) && session.ClientEventsSessionId == clientEventSessionId);
            if (clientEventSessions == null)
            {
                log.Debug("no sessions for event " + eventID);
                return;
            }
            clientEventSessions = clientEventSessions.Where(ces => EventIsForUser(clientEventSessionId: ces.ClientEventsSessionId, ev: data));
            foreach (var clientSession in clientEventSessions)
            {
                if (clientSession.IsSubscribedTo(eventId: eventID))
                {
                    log.Debug("User/Session " + userId + "/" + clientSession.ClientEventsSessionId + " is having event " + eventID + " queued for delivery");
                    clientSession.StoreEvent(
                        eventId: eventID, 
                        data: data as ObjectPlatformEvent is ObjectPlatformEvent ? (data as ObjectPlatformEvent).Value : data, 
                        skipSink: false);
                    var wPool = threadPooledWakeups.Value;
                    if (wPool != null)
                    {
                        log.Debug(message: "User/Session " + userId + " is added to wakeup list");
                        if (!wPool.Contains(item: clientSession.ClientEventsSessionId))
                        {
                            wPool.Add(item: clientSession.ClientEventsSessionId);
                        }
                    }
                    else
                    {
                        log.Debug(message: "Sending wakeup to " + clientSession);
                        SendWakeup(session: new[] { clientSession });
                    }
                }
                else
                {
                    log.Debug("User/Session " + userId + "/" + clientSession.ClientEventsSessionId + " is not subscribed to event " + eventID);
                }
            }
        }

        /// <summary>
        /// The folder id is used as the event id, so sessions subscribed to that folder through
        /// pings or RegisterForEvents receive it.
        /// </summary>
        public static void SendFolderChangedMessage(string folderId)
        {
            SendEvent(eventID: folderId,
                      data: new FolderChangedMessage(folderId: folderId));
        }

        /// <summary>
        /// True when any session in this server's cache is subscribed to the id.
        /// </summary>
        public static bool AreSubscriptionForEvent(string eventId)
        {
            var clientEventSessions = GetClienteventSession(func: session => session.IsSubscribedTo(eventId: eventId));
            return clientEventSessions != null && clientEventSessions.Count() > 0;
        }

        /// <summary>
        /// Turns every failure into false with a duplicate-filtered debug log: a null context, an
        /// invalid session value on a SessionUserContext, or a missing account or account id. Other
        /// context types skip the session-value check.
        /// </summary>
        private static bool ValidateContext(AbstractUserContext context)
        {
            try
            {
                if (context == null)
                {
                    throw new ArgumentNullException(paramName: "context");
                }

                if (context is SessionUserContext)
                {
                    String sessionValue = (context as SessionUserContext).SessionValue;

                    if (!SessionService.GetInstance().IsValid(sessionValue: sessionValue))
                    {
                        log.LogDebugFilteredForDuplicates(sourceObject: null, message: "Invalid Session Value {0}", arguments: sessionValue);
                        return false;
                    }
                }
                Account account = context.GetAccount();
                if (account == null || String.IsNullOrEmpty(value: account.AccountID))
                {
                    throw new ArgumentException(message: "No account linked to this user context.");
                }
                return true;
            }
            catch (Exception e)
            {
                log.LogDebugFilteredForDuplicates(sourceObject: null, message: e.Message);
                return false;
            }
        }

        /// <summary>
        /// Filters the raw cache contents lazily, so the predicate runs as the caller enumerates.
        /// </summary>
        private static IEnumerable<ClientEventSession> GetClienteventSession(Func<ClientEventSession, bool> func)
        {
            return registeredSessions
                        .GetAllRaw()
                        .Where(func);
        }

        /// <summary>
        /// Drains the queue of each requested id under lockObject and returns its non-null values
        /// as pairs named by the event id. For example, queue "x" holding v1, null and v2 yields
        /// (x, v1) and (x, v2) and leaves "x" empty. Null or empty id arrays and null ids give
        /// nothing.
        /// </summary>
        private static IEnumerable<DataPair> GetGlobalEvents(String[] eventIds)
        {
            var events = new List<DataPair>();
            if (eventIds.IsNotEmpty())
            {
                lock (lockObject)
                {
                    foreach (var eventId in eventIds)
                    {
                        if (eventId != null)
                        {
                            var globalEvents = globalQueues[eventId];
                            if (globalEvents != null)
                            {
                                events.AddRange(collection: globalEvents
                                    .Where(predicate: data => data != null)
                                    .Select(selector: data => new DataPair(name: eventId, value: data)));
                                globalEvents.Clear();
                                globalQueues[eventId] = globalEvents;
                            }
                        }
                    }
                }
            }
            return events;
        }

        /// <summary>
        /// Raw cached sessions, used by broadcasts and by callers outside the class.
        /// </summary>
        public static ClientEventSession[] GetClientEventSessions()
        {
            return registeredSessions.GetAllRaw();
        }

        /// <summary>
        /// Calls Wakeup on each given session. WaitForEventsInternal relies on this to end its wait
        /// early.
        /// </summary>
        public static void SendWakeup(params ClientEventSession[] session)
        {
            log.Debug(message: "Sending wakeups");
            foreach (ClientEventSession clientSession in session)
            {
                clientSession.Wakeup();
            }
        }

        /// <summary>
        /// Diagnostic snapshot with one row per queued event per session, carrying the session's
        /// fetch, wakeup and ping times. Null data shows as "No Data". Each global queue key adds
        /// one row without its values, even when its list has been drained empty.
        /// </summary>
        internal static ClientEventResult[] GetAllResults()
        {
            List<ClientEventResult> results = new List<ClientEventResult>();
            if (registeredSessions != null)
            {
                foreach (ClientEventSession session in registeredSessions.AllValues)
                {
                    foreach (var eventTuple in session.AllEvents)
                    {
                        ClientEventResult newResult = new ClientEventResult();
                        results.Add(newResult);
                        newResult.EventSession = session.ClientEventsSessionId;
                        newResult.LastEventFetch = session.LastEventPickup;
                        newResult.LastWakeupSent = session.LastWakeup;
                        newResult.LastPing = session.LastPing;
                        newResult.EventId = eventTuple.Item1;
                        newResult.ObjectData = eventTuple.Item2 != null ? eventTuple.Item2.ToString() : "No Data";
                        newResult.WhenQueued = eventTuple.Item3;
                    }
                }
            }
            if (globalQueues != null)
            {
                foreach (String id in globalQueues.AllKeys)
                {
                    ClientEventResult newResult = new ClientEventResult();
                    results.Add(newResult);
                    newResult.EventSession = "Global Session";
                    newResult.EventId = id;
                }
            }
            return results.ToArray();
        }

        /// <summary>
        /// Answered by this server alone: true when the session is already in its local cache. A
        /// session is never created here.
        /// </summary>
        public bool IsClientEventsSessionCacheOwner(AbstractUserContext userContext, string clientEventsSessionId)
        {
            return GetClientEventSessionInternal(userContext: userContext, sessionId: clientEventsSessionId, createIfMissing: false, throwErrorIfMissing: false) != null;
        }

        /// <summary>
        /// Returns true without changing any state.
        /// </summary>
        public bool RemoveClientEventsSessionCacheOwner(AbstractUserContext userContext, string clientEventsSessionId)
        {
            return true;
        }
    }
}
