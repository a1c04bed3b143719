using System;

namespace TorveNor.Design.Properties
{
    /// <summary>
    /// Marks a member that holds a reference to another component: the named property of the
    /// referenced component (for example its ComponentRegistrationId) and the kind of component.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public class CrossRefAttribute : Attribute
    {
        public CrossRefAttribute(string referencedPropertyName, Entity.ComponentType componentType)
        {
            ReferencedPropertyName = referencedPropertyName;
            ComponentType = componentType;
        }

        public string ReferencedPropertyName { get; private set; }

        public Entity.ComponentType ComponentType { get; private set; }
    }
}
