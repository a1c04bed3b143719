/*
 * Event data for a change in a context provider: the kind of event, the category path and the
 * affected node, all fixed at construction and not checked for null.
 */
using System;

namespace TorveNor.Design.Properties
{
    public sealed class ContextProviderEventArgs : EventArgs
    {
        public ContextProviderEventType EventType { get; private set; }
        public string[] Path { get; private set; }
        public ContextNode Node { get; private set; }
        public ContextProviderEventArgs(ContextProviderEventType eventType, string[] path, ContextNode node)
        {
            this.EventType = eventType;
            this.Path = path;
            this.Node = node;
        }
    }
}
