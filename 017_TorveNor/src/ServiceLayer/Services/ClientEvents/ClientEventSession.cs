/*
 * Holds one client's event subscriptions, its queue of pending events, its context values and its
 * registered sub-entities. StoreEvent sends each event to the thread's current ThreadEventSink
 * when that sink belongs to this session. Otherwise it keeps the event only if it matches a
 * subscription, squashes or merges it with queued events, enqueues it and wakes the client.
 * Batched events are held for about 0.75 seconds before the wakeup. GetEvents drains the queue
 * under the same lock.
 */
using TorveNor.Utilities;
using TorveNor.ServiceLayer.Services.ContextData;
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading;
using TorveNor.Utilities.FrameworkUnitTests;
using TorveNor.Hubs;
using TorveNor.Utilities.Extensions;

namespace TorveNor.ServiceLayer.Services.ClientEvents
{
    public class ClientEventSession : IDisposable
    {
        private static Log log = new Log("ClientEvents");

        public ClientEventSession(string userId, string clientEventsSessionId)
        {     
            this.CreatedOn = DateUtilities.Now();
            this.UserId = userId;
            this.ClientEventsSessionId = clientEventsSessionId;
            // Each entry is (eventId, data, time enqueued).
            this.queues = new ConcurrentQueue<Tuple<string, object, DateTime>>();
        }


        public string UserId { get; private set; }
        public string ClientEventsSessionId { get; private set; }

        public DateTime LastWakeup { get; set; }

        private ConcurrentQueue<Tuple<string, object, DateTime>> queues;

        private DateTime? releaseBatchWhen;

        /// <summary>
        /// A snapshot of the queue, so enumerating it does not block writers.
        /// </summary>
        public Tuple<string, object, DateTime>[] AllEvents
        {
            get
            {
                return this.queues.ToArray();
            }
        }

        private DateTime lastEventPickup;
        public DateTime LastEventPickup
        {
            get
            {
                return this.lastEventPickup;
            }
            set
            {
                this.lastEventPickup = value;
            }
        }

        private DateTime lastPing;
        public DateTime LastPing
        {
            get
            {
                return this.lastPing;
            }
            set
            {
                this.lastPing = value;
            }
        }

        /// <summary>
        /// Holds a listing of all the event's ids that this client has subscribed to
        /// </summary>
        private TimeBoundCache<string, string> subscriptions = new TimeBoundCache<string, string>(TimeSpan.FromMinutes(20), TimeSpan.FromMinutes(25));

        public IEnumerable<string> Subscriptions
        {
            get
            {
                return this.subscriptions.AllKeys;
            }
        }

        public bool HasSubscriptions {
            get {
                return this.subscriptions.Size > 0;
            }
        }

        internal int SubscriptionsCount {
            get {
                return this.subscriptions.Size;
            }
        }

        public bool IsSubscribedTo(string eventId)
        {
            return this.subscriptions[eventId] != null;
        }

        /// <summary>
        /// There may be some values that this client needs to hold
        /// and keep track of as it is using this event support structure.
        /// </summary>
        private Dictionary<string, string> contextValues = new Dictionary<string, string>();

        private Dictionary<string, object> subEntities = new Dictionary<string, object>();

        public DateTime CreatedOn
        {
            get;
            private set;
        }

        public bool HasContextValue(string name)
        {
            // Guards against null or blank names. GetContextValue and SetContextValue have no such
            // guard, so a null name reaches the dictionary.
            return (this.contextValues != null && !String.IsNullOrWhiteSpace(name) && this.contextValues.ContainsKey(name));
        }

        public string GetContextValue(string name)
        {
            string result = null;
            if (this.contextValues.TryGetValue(name, out result))
            {
                return result;
            }

            return null;
        }

        public void SetContextValue(string name, string value)
        {
            this.contextValues[name] = value;
        }

        public void SubscribeTo(string[] eventIds)
        {
            if (eventIds == null || eventIds.Length == 0) {
                return;
            }

            // The client is woken only if at least one id is new. Re-subscribing to ids it already
            // has sends nothing.
            var newSubscritionAdded = false;
            foreach (var eventId in eventIds)
            {
                if (this.subscriptions[eventId] == null) {
                    this.subscriptions[eventId] = eventId;
                    newSubscritionAdded = true;
                }
            }

            if (newSubscritionAdded) {
                this.Wakeup();
            }
        }

        /// <summary>
        /// Pushes to the client through the hub and releases a waiting request, if there is one.
        /// Every wakeup path in this class ends here.
        /// </summary>
        internal void Wakeup()
        {
            ClientEventsHub.SendEvent(this);
            // A WaitForEvents call holding the request open for this session returns now.
            this._waitHandle?.Set();
        }

        public void Unsubscribe(string[] eventIds)
        {
            if (eventIds == null || eventIds.Length == 0)
            {
                return;
            }

            foreach (var eventId in eventIds)
            {
                this.subscriptions.Remove(eventId);
            }
        }

        /// <summary>
        /// Unlike SubscribeTo, this overwrites entries and never wakes the client.
        /// </summary>
        internal void MergeSubscriptions(string[] eventIds)
        {
            if (ArrayUtilities.IsNotEmpty(eventIds)) {
                foreach (var eventId in eventIds) {
                    this.subscriptions[eventId] = eventId;
                }
            }
        }

        public void StoreEvent(string eventId, object data, bool skipSink = false)
        {

            if (UnitTestController.HasBehavior(UnitTestBehavior.NoClientEvents)) 
            {
                return;
            }

            ThreadEventSink eventSinkObj = null;

            // eventSink is ThreadStatic, so the sink stack is null on threads that never created
            // one.
            if (eventSink != null && eventSink.Count > 0) {
                eventSinkObj = eventSink.Peek();
            }

            // An event is captured by the sink only when the sink belongs to this same session.
            // skipSink lets ThreadEventSink.Dispose store its captured events here without sending
            // them back into itself.
            if (!skipSink && eventSinkObj != null && eventSinkObj.GetClientEventSessionId() == this.ClientEventsSessionId)
            {
                eventSinkObj.AddEvent(eventId, data);
                return;
            }

            // Result need to mmatch a subscription.
            if (this.subscriptions[eventId] == null)
            {
                log.Debug("ClientEventSession {0} does not have a subscription for {1} eventId. Event discarded.", this.ClientEventsSessionId, eventId);
                return;
            }

            // Squash the event.
            ISquashableEvent squashableEvent;
            // The new event absorbs every queued event with the same id that it can squash, and
            // those queued entries are removed. The new event is then queued below as usual.
            squashableEvent = data as ISquashableEvent;
            if (squashableEvent != null)
            {
                // lockObject is static, so every session's queue changes run under one shared
                // lock.
                lock (lockObject)
                {
                    var candidates = queues.Where(i => i.Item1 == eventId
                            && i.Item2 is ISquashableEvent 
                            && squashableEvent.CanSquash(i.Item2 as ISquashableEvent));

                    foreach (var candidate in candidates)
                    {
                        squashableEvent.Squash(candidate.Item2 as ISquashableEvent);
                        this.queues.RemoveItem(candidate);
                    }
                }
            }

            if (data is IMergeableEvent)
            {
                // Merge the event if it's mergeable.
                this.hasEvents = true;
                var dataWasMerged = false;
                lock (lockObject)
                {
                    // The event is merged into the first queued mergeable event with the same id
                    // that accepts it. After a merge the event itself is not queued.
                    foreach (var mergeTarget in queues.Where(e => e.Item1 == eventId).Select(e => e.Item2).OfType<IMergeableEvent>())
                    {
                        var mergeable = (IMergeableEvent)data;
                        if (mergeable.CanMergeInto(mergeTarget))
                        {
                            mergeable.MergeInto(mergeTarget);
                            dataWasMerged = true;
                            break;
                        }
                    }

                    // If we couldn't merge it into the queue, put it on the end.
                    if (!dataWasMerged)
                    {
                        queues.Enqueue(new Tuple<string, object, DateTime>(eventId, data, DateUtilities.FastNow()));
                    }
                    HandleBatchRelease(data);
                }
            }
            else
            {
                log.Debug("Adding {0} eventId to client {1}", eventId, this.ClientEventsSessionId);
                lock (lockObject)
                {
                    queues.Enqueue(new Tuple<string, object, DateTime>(eventId, data, DateUtilities.FastNow()));
                    HandleBatchRelease(data);
                }
            }
        }

        /// <summary>
        /// A batched event does not wake the client until its release time has passed. Example: the
        /// first batched event at t=0 sets release to t=0.75 and does not wake. Another at t=0.5
        /// also does not wake. One at t=1.0 clears the time and wakes. The trigger job or thread
        /// clear covers the gap. A non-batched event wakes the client at once.
        /// </summary>
        private void HandleBatchRelease(object data) 
        {
            if (data is IBatchedEvent)
            {
                BatchEventReleaseTrigger.AddSessionToRelease(this);
                if (!this.releaseBatchWhen.HasValue) {
                    this.releaseBatchWhen = DateTime.UtcNow.AddSeconds(0.75);
                }
                if (this.releaseBatchWhen.HasValue && this.releaseBatchWhen < DateTime.UtcNow)
                {
                    this.releaseBatchWhen = null;
                    this.Wakeup();
                }
            }
            else 
            { 
                this.Wakeup();
            }
        }

        /// <summary>
        /// The whole queue is swapped out under the lock, then filtered. Queued events whose id is
        /// not in eventsIds are discarded, not kept. Example: the queue holds A and B and the
        /// request is [A]; A is returned and B is lost.
        /// </summary>
        public DataPair[] GetEvents(string[] eventsIds)
        {
            List<DataPair> eventsData = new List<DataPair>();
            this.LastEventPickup = DateUtilities.FastNow();
            // Clearing the release time stops ReleaseBatchedEvents from waking a client that has
            // just collected its events.
            this.releaseBatchWhen = null;
            Tuple<string, object, DateTime>[] items;
            lock (lockObject)
            {
                items = queues.ToArray();
                queues.Clear();
                queues = new ConcurrentQueue<Tuple<string, object, DateTime>>();
            }
            foreach (Tuple<string, object, DateTime> pair in items)
            {
                if (eventsIds.Contains(pair.Item1))
                {
                    eventsData.Add(new DataPair(pair.Item1, pair.Item2));
                }
            }

            this.hasEvents = null;

            // The filtered events pass through the registered pre-send processors before they are
            // returned.
            return BeforeSendEventsProcessorFactory.Process(eventsData.ToArray());
        }

        public DataPair[] GetAllEvents()
        {
            return this.GetEvents(this.subscriptions.AllKeys);
        }

        private bool? hasEvents;
        /// <summary>
        /// Returns the cached flag set by the merge path when there is one. Otherwise it checks
        /// whether the queue holds anything.
        /// </summary>
        public bool HasEvents()
        {
            if (this.hasEvents.HasValue)
            {
                return this.hasEvents.Value;
            }
            return queues.Count != 0;
        }

        /// <summary>
        /// Set by the code that holds a client request open. Wakeup signals it.
        /// </summary>
        internal ManualResetEvent WaitHandle
        {
            get 
            {
                return this._waitHandle;
            }
            set 
            {
                this._waitHandle = value;
            }
        }

        private ManualResetEvent _waitHandle;
        private static object lockObject = new Object();

        /// <summary>
        /// Use thread static to get at the sinks from all locations
        /// </summary>
        [ThreadStatic]
        internal static Stack<ThreadEventSink> eventSink;


        public string[] GetContextValueNames()
        {
            return this.contextValues.Keys.ToArray();
        }

        /// <summary>
        /// Dictionary.Add throws on a duplicate id, so an id must be unregistered before it is
        /// reused.
        /// </summary>
        public string RegisterEntity(string entityId, object entity) 
        {
            this.subEntities.Add(entityId, entity);
            return entityId;
        }
        public object GetRegisteredEntity(string entityId) 
        {
            if (this.subEntities.ContainsKey(entityId)) 
            {
                return this.subEntities[entityId];
            }
            return null;
        }
        public T GetRegisteredEntity<T>(string entityId) where T : class
        {
            return this.GetRegisteredEntity(entityId) as T;
        }
        /// <summary>
        /// The entry is removed before it is disposed. With dispose false, the caller keeps
        /// ownership of the entity.
        /// </summary>
        public void UnregisterEntity(string entityId, bool dispose = true) 
        {
            if (this.subEntities.ContainsKey(entityId)) 
            {
                var entity = this.subEntities[entityId];
                this.subEntities.Remove(entityId);
                if (dispose && entity is IDisposable) 
                {
                    (entity as IDisposable).Dispose();
                }
            }
        }

        #region IDisposable

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);  // Don't need cleanup after dispose
        }

        ~ClientEventSession()
        {
            this.Dispose(false);
        }

        /// <summary>
        /// Sub-entities are disposed only on an explicit Dispose. The finalizer path does nothing,
        /// because those objects may already be finalized.
        /// </summary>
        private void Dispose(bool isDisposing)
        {
            if (isDisposing)
            {
                foreach (var disposable in this.subEntities.Values.OfType<IDisposable>().ToArray()) 
                { 
                    disposable.Dispose();
                }
                this.subEntities.Clear();
            }
        }
        #endregion

        /// <summary>
        /// Called by the trigger job for every session. It wakes only sessions that still have a
        /// batch release time set.
        /// </summary>
        public void ReleaseBatchedEvents()
        {
            if (this.releaseBatchWhen.HasValue)
            {
                this.Wakeup();
            }
        }
    }

    /// <summary>
    /// This class is used to transmit information back and forth from the ClientEventsSession.
    /// NOT all users will be registered with decisions (anonymous users) so these will have to be
    /// parameters that are passed in as a param to the initial startup.
    /// </summary>
    [DataContract]
    public class SessionParameters
    {
        private string name;

        [DataMember]
        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        private string value;

        [DataMember]
        public string Value
        {
            get { return this.value; }
            set { this.value = value; }
        }
    }
}
