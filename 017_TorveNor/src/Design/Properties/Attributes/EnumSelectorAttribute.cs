using System;

namespace TorveNor.Design.Properties.Attributes
{
    /// <summary>
    /// Marks an enum (or a property of an enum type) for an enum selector, and gives the value the
    /// selector starts from; each subclass names the default of its enum.
    /// </summary>
    [AttributeUsage(AttributeTargets.Enum | AttributeTargets.Class | AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false, Inherited = true)]
    public abstract class EnumSelectorAttribute : Attribute
    {
        public abstract object Default { get; }
    }
}
