/*
 * Captures the events raised during one flow of work so they can be handed to the client together.
 * ThreadEventSink gives itself its own client event session. While a sink is on top of the
 * thread's sink stack, that session's StoreEvent diverts events into the sink. Disposing the sink
 * replays the captured events into the session and pops the stack. ThreadEventSinkDisposer runs
 * when the thread's async context is cleared and disposes the sink left on top.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Utilities.Threading;
using TorveNor.Utilities;

namespace TorveNor.ServiceLayer.Services.ClientEvents
{
    /// <summary>
    /// This class is used to capture all the events generated in a single flow that will ultimately get pushed back to the client.
    /// </summary>
    public class ThreadEventSink : IDisposable
    {
        protected ClientEventSession clientEventSession;
        private List<DataPair> events;
        private object addLock = new object();

        /// <summary>
        /// Ctor that creates a new 'ghost' session to capture the incoming events.
        /// </summary>
        public ThreadEventSink() 
        {
            this.events = new List<DataPair>();
            this.clientEventSession = ClientEventsService.GetClientEventSessionInternal(null, null, true, true);
        }

        /// <summary>
        /// Subscribes the sink's session to eventId, so events replayed on Dispose pass the
        /// session's subscription check and are not discarded.
        /// </summary>
        public ThreadEventSink(string eventId)
            : this()
        {
            if (!this.clientEventSession.IsSubscribedTo(eventId)) 
            {
                this.clientEventSession.SubscribeTo(new string[]{ eventId });
            }
        }

        public string GetClientEventSessionId()
        {
            return this.clientEventSession.ClientEventsSessionId;
        }

        public DataPair[] GetEvents()
        {
            lock (addLock)
            {
                var result = this.events.ToArray();
                this.events.Clear();
                return result;
            }
        }

        /// <summary>
        /// Removes and returns only the events with this id. Others stay captured.
        /// </summary>
        public DataPair[] GetEvents(string eventId) 
        {
            DataPair[] result;
            lock (addLock)
            {
                result = Enumerable.ToArray(Enumerable.Where(this.events, (e) => { return e.Name == eventId; }));
                foreach (var item in result)
                {
                    this.events.Remove(item);
                }
            }
            return result;
        }


        /// <summary>
        /// The event merges into the first captured mergeable event that accepts it, whatever that
        /// event's id. It is appended only when no merge takes place.
        /// </summary>
        public void AddEvent(string eventId, object eventData) 
        {
            lock (addLock)
            {
                var dataWasMerged = false;
                if (eventData is IMergeableEvent)
                {
                    var mergeable = (IMergeableEvent)eventData;
                    foreach (var mergeTarget in this.events.Select((d) 
                             => { return d.OutputValue; }).OfType<IMergeableEvent>())
                    {
                        if (mergeable.CanMergeInto(mergeTarget))
                        {
                            mergeable.MergeInto(mergeTarget);
                            dataWasMerged = true;
                            break;
                        }
                    }
                }
                if (!dataWasMerged) {
                    this.events.Add(new DataPair(eventId, eventData));
                }
            }
        }

        /// <summary>
        /// Draining through GetEvents leaves the sink empty. Storing with skipSink true sends the
        /// events straight into the session's queue instead of back into this sink.
        /// </summary>
        public void Dispose()
        {
            var events = this.GetEvents();
            if (ArrayUtilities.IsNotEmpty(events) && this.clientEventSession != null)
            {
                Array.ForEach(events, (e) =>
                {
                    if (e != null)
                    {
                        this.clientEventSession.StoreEvent(e.Name, e.OutputValue, true);
                    }
                    else
                    {
                        LogConstants.FLOW_STEP.Error("Disposing Event Sink and an event in the list was null");
                    }
                });
            }

            // Pops whatever sink is on top of this thread's stack. Sinks are expected to be
            // disposed in reverse order of creation.
            if (ClientEventSession.eventSink != null && ClientEventSession.eventSink.Count > 0) 
            {
                ClientEventSession.eventSink.Pop();
            } 
            else 
            {
                LogConstants.SYSTEM.Warn("Trying to dispose client event sink, but stack is null or empty and cannot be popped.");
            }
        }
    }

    /// <summary>
    /// Makes use of the static ThreadStack 
    /// </summary>
    sealed class ThreadEventSinkDisposer : TorveNor.Utilities.Threading.AutoRegisteredAsyncResettable
    {
        #region IAsyncResettable Members
        public override void Reset()
        {
        }

        /// <summary>
        /// The stack field is cleared before the top sink is disposed. That sink's Dispose
        /// therefore finds no stack, takes its warning branch, and still stores its events. Sinks
        /// below the top are not disposed here.
        /// </summary>
        public override void Clear()
        {
            var sinkStack = ClientEventSession.eventSink;
            ClientEventSession.eventSink = null;
            if (sinkStack != null && sinkStack.Count > 0) 
            {
                sinkStack.Peek().Dispose();
            }
        }
        #endregion
    }
}
