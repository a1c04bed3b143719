/*
 * Thins out a batch of outgoing client events. When the batch has at least ten node-change
 * notifications, they are grouped by context ID. Each group whose size reaches that context's
 * threshold is replaced by one RefreshPropertyGridEvent. Initialize registers a new instance with
 * BeforeSendEventsProcessorFactory. Events that are kept stay in their relative order, and refresh
 * events are added at the end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ClientEvents;
using TorveNor.ServiceLayer.Services.ContextData;

namespace TorveNor.Design.Properties
{
    public class ContextProviderBeforeSendEventsProcessor : IBeforeSendEventsProcessor, IInitializable
    {
        private const int EVENTS_THRESHOLD = 10;

        public void Initialize()
        {
            BeforeSendEventsProcessorFactory.Add(new ContextProviderBeforeSendEventsProcessor());
        }

        public DataPair[] Process(DataPair[] events)
        {
            var propertyChangeEvents = events.Where(s => s.OutputValue is ContextProviderNodeChangedNotification).ToArray();
            // Below the overall count of ten, the same array is returned untouched, whatever the
            // per-context thresholds are.
            if (propertyChangeEvents.Count() < EVENTS_THRESHOLD) return events;

            // Group changed events by context provider's id
            var contextProviderChangeEvents = propertyChangeEvents.GroupBy(s => (s.OutputValue as ContextProviderNodeChangedNotification).ContextId);
            var res = new List<DataPair>(events);
            foreach (var contextProviderChangeEvent in contextProviderChangeEvents)
            {
                var notification = contextProviderChangeEvent.FirstOrDefault().OutputValue as ContextProviderNodeChangedNotification;
                
                // For example, take 12 notifications: 8 for context A with threshold 5 and 4 for
                // context B with the default of 10. A's 8 become one refresh event, and B's 4 are
                // kept.
                int threshold = GetThreshold(notification);

                if (contextProviderChangeEvent.Count() >= threshold)
                {
                    // Replace changed events in this group with single refresh event
                    res.RemoveAll(s => contextProviderChangeEvent.Contains(s));
                    var refreshEvent = new RefreshPropertyGridEvent(contextProviderChangeEvent.Key);
                    // The refresh event takes the name of the group's first pair.
                    res.Add(new DataPair(contextProviderChangeEvent.FirstOrDefault().Name, refreshEvent));
                }
            }
            return res.ToArray();
        }

        private int GetThreshold(ContextProviderNodeChangedNotification notification)
        {
            // Only a ReflectionContextProvider can give its own threshold. Any other provider, or
            // none, gets the default of 10, and so does a reflection provider that returns no
            // value.
            var reflectionCP =
                ContextProviderRegistration.Get(notification?.ContextId, true, true, false) as ReflectionContextProvider;
            if (reflectionCP != null)
            {
                var threshold = reflectionCP.GetRefreshProprtyGridThreshhold();
                if (!threshold.HasValue)
                    return EVENTS_THRESHOLD;
                return threshold.GetValueOrDefault();
            }

            return EVENTS_THRESHOLD;
        }
    }
}
