using System;

namespace TorveNor.ServiceLayer
{
    /// <summary>
    /// Marks a service contract whose calls need an authenticated user context.
    /// </summary>
    [AttributeUsage(AttributeTargets.Interface | AttributeTargets.Class)]
    public class AuthenticatedServiceAttribute : Attribute
    {
        public AuthenticatedServiceAttribute()
        {
        }
    }
}
