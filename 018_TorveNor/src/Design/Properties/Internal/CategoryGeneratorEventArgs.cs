using System;

namespace TorveNor.Design.Properties.Internal
{
    /// <summary>
    /// Arguments class for the <see cref="CategoryGeneratorEventHandler"/>.
    /// </summary>
    public sealed class CategoryGeneratorEventArgs : EventArgs
    {
        /// <summary>
        /// Generator that is being changed.
        /// </summary>
        public IGenerator Generator { get; private set; }

        /// <summary>
        /// Event type.
        /// </summary>
        public ContextProviderEventType EventType { get; private set; }

        /// <summary>
        /// Constructor.
        /// </summary>
        public CategoryGeneratorEventArgs(IGenerator generator, ContextProviderEventType eventType)
        {
            // The generator affected; EventType tells listeners whether it was added, deleted or
            // updated.
            this.Generator = generator;
            this.EventType = eventType;
        }
    }
}
