using System;

namespace TorveNor.Design.ConfigurationStorage.Attributes
{
    /// <summary>
    /// Marks a form content class whose objects can be stored in the graph.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
    public sealed class WritableContentAttribute : Attribute
    {
    }
}
