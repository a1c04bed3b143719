using System;

namespace TorveNor.ServiceLayer
{
    /// <summary>
    /// Names the entity type a service contract works on.
    /// </summary>
    [AttributeUsage(AttributeTargets.Interface | AttributeTargets.Class)]
    public class ServiceEntityDefinitionAttribute : Attribute
    {
        public ServiceEntityDefinitionAttribute(Type entityType)
        {
            EntityType = entityType;
        }

        public Type EntityType { get; private set; }
    }
}
