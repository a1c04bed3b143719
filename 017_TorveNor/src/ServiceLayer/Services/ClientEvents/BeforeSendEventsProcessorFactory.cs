/*
 * Keeps a process-wide set of registered processors and passes an event array through each of them
 * in turn, with each handler receiving the array the previous one returned.
 */
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Utilities;
using System.Collections.Concurrent;

namespace TorveNor.ServiceLayer.Services.ClientEvents
{
    public static class BeforeSendEventsProcessorFactory
    {
        private static readonly ConcurrentBag<IBeforeSendEventsProcessor> handlers = new ConcurrentBag<IBeforeSendEventsProcessor>();

        public static void Add(IBeforeSendEventsProcessor value)
        {
            handlers.Add(value);
        }

        public static DataPair[] Process(DataPair[] events)
        {
            foreach (var handler in handlers)
            {
                // A ConcurrentBag has no guaranteed enumeration order, so chained handlers must
                // not rely on running in the order they were added.
                events = handler.Process(events);
            }
            return events;
        }
    }
}
