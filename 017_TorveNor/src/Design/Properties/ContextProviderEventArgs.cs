/*
 * Event data for a context provider change: the event type, the node's path and the node itself,
 * all set by the constructor and read-only afterwards.
 */
using System;

namespace TorveNor.Design.Properties
{
    public sealed class ContextProviderEventArgs : EventArgs
    {
        public ContextProviderEventType EventType { get; private set; }

        public String[] Path { get; private set; }

        public ContextNode Node { get; private set; }

        public ContextProviderEventArgs(ContextProviderEventType eventType, String[] path, ContextNode node)
        {
            EventType = eventType;
            Path = path;
            Node = node;
        }
    }
}
