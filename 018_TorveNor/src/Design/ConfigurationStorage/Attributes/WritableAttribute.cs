/*
 * Marks a class or interface, and any type deriving from it, as writable.
 */
using System;

namespace TorveNor.Design.ConfigurationStorage.Attributes
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface, AllowMultiple = false, Inherited = true)]
    public sealed class WritableAttribute : Attribute
    {

    }
}
