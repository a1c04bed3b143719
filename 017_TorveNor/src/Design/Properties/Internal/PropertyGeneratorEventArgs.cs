/*
 * Event data for ValueChanged that carries the property generator whose value changed.
 */
using System;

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
