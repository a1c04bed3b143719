/*
 * Marker attribute for a class or interface, allowed once per type and inherited by subclasses.
 */
using System;

namespace TorveNor.Design.ConfigurationStorage.Attributes
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface, AllowMultiple = false, Inherited = true)]
    public sealed class NotWritableAttribute : Attribute
    {
    }
}
