using System;

namespace TorveNor.Design.Properties.Attributes
{
    /// <summary>
    /// A property with this attribute will be ignored if it is a part of a multi-edit.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = false)]
    public sealed class IgnoreInMultiEditAttribute : Attribute { }
}
