using System;

namespace TorveNor.Design.Properties.Internal
{
    /// <summary>
    /// Arguments class for the <see cref="PropertyGeneratorEventHandler"/>.
    /// </summary>
    public sealed class PropertyGeneratorEventArgs : EventArgs
    {
        /// <summary>
        /// Property generator.
        /// </summary>
        public IPropertyGenerator Property { get; private set; }

        /// <summary>
        /// Constructor.
        /// </summary>
        public PropertyGeneratorEventArgs(IPropertyGenerator property)
        {
            // Used to carry the generator whose value changed.
            this.Property = property;
        }
    }
}
