/*
 * Marker attribute with no members for classes and interfaces; derived types inherit it, and it
 * may be applied at most once.
 */
using System;

namespace TorveNor.Design.ConfigurationStorage.Attributes
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface, AllowMultiple = false, Inherited = true)]
    public sealed class WritableAttribute : Attribute
    {
    }
}
