using System;

namespace TorveNor.Utilities.Data
{
    /// <summary>
    /// Tells the DataMember Accessors to stop searching after the first level, ignoring the parent entirely.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false, AllowMultiple = false)]
    public sealed class DataMemberAccessorIgnoreParentAttribute : Attribute
    { }
}
