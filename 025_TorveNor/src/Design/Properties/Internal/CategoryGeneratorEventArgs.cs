/*
 * Event data pairing the generator a structure change concerns with the kind of change; both root
 * generators pass Update with a generator found by path.
 */
using System;
using TorveNor.Design.Properties.Attributes;

namespace TorveNor.Design.Properties.Internal
{
    public sealed class CategoryGeneratorEventArgs : EventArgs
    {
        public IGenerator Generator { get; private set; }
        public ContextProviderEventType EventType { get; private set; }

        public CategoryGeneratorEventArgs(IGenerator generator, ContextProviderEventType eventType)
        {
            this.Generator = generator;
            this.EventType = eventType;
        }
    }
}
