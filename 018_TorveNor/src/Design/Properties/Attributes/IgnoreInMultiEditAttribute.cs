/*
 * Marker attribute that carries no data. It may be applied once per property and is not inherited.
 */
using System;

namespace TorveNor.Design.Properties.Attributes
{
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = false)]
    public sealed class IgnoreInMultiEditAttribute : Attribute
	{
		public IgnoreInMultiEditAttribute()
		{
		}
	}
}
