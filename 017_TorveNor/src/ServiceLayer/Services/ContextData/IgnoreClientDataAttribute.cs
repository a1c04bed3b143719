using System;

namespace TorveNor.ServiceLayer.Services.ContextData
{
    /// <summary>
    /// Marks a data class that is not sent to the client as client data.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public class IgnoreClientDataAttribute : Attribute
    {
    }
}
