/*
 * Pairs a display label with a type's full name for a property or field; several may be applied,
 * and they are inherited.
 */
using System;

namespace TorveNor.Design.Properties
{
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = true, Inherited = true)]
    public sealed class PropertyGridKnownTypeAttribute : Attribute
    {
        public string Label
        {
            private set;
            get;
        }

        public string TypeName
        {
            private set;
            get;
        }

        /// <summary>
        /// Stores type.FullName, which carries no assembly name.
        /// </summary>
        public PropertyGridKnownTypeAttribute(string label, Type type) : this(label, type.FullName)
        {
        }
        public PropertyGridKnownTypeAttribute(string label, string typeName)
        {
            this.Label = label;
            this.TypeName = typeName;
        }
    }
}
