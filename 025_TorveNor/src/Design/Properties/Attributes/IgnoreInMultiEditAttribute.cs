using System;

namespace TorveNor.Design.Properties.Attributes
{
    /// <summary>
    /// Property won't be diplayed in multiple select scenario.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = false)]
    public sealed class IgnoreInMultiEditAttribute : Attribute
    {
        /// <summary>
        /// Takes no settings; the attribute works only as a marker.
        /// </summary>
        public IgnoreInMultiEditAttribute()
        {
        }
    }
}
