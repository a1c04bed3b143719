using System;

namespace TorveNor.ServiceLayer.MappedServices.StartMethodService
{
    /// <summary>
    /// Marks a class that registers itself when the platform starts (through IInitializable), so
    /// it is created without being named anywhere else.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class AutoRegisterClassAttribute : Attribute
    {
    }
}
