/*
 * Event data naming the property generator an event concerns, set once at construction.
 */
using System;
using TorveNor.Design.Properties.Attributes;

namespace TorveNor.Design.Properties.Internal
{
    public sealed class PropertyGeneratorEventArgs : EventArgs
    {
        public IPropertyGenerator Property { get; private set; }

        public PropertyGeneratorEventArgs(IPropertyGenerator property)
        {
            this.Property = property;
        }
    }
}
