/*
 * Marker attribute for a class or interface, allowed once per type and inherited; WritableHolder
 * carries it as [Writable].
 */
using System;

namespace TorveNor.Design.ConfigurationStorage.Attributes
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface, AllowMultiple = false, Inherited = true)]
    public sealed class WritableAttribute : Attribute
    {
    }
}
