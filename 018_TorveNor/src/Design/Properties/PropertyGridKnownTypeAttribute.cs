using System;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.Design.Properties
{
    /// <summary>
    /// Used to add a known subtype so that the property grid can show this as an option.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = true, Inherited = true)]
    public sealed class PropertyGridKnownTypeAttribute : Attribute
    {
        public string Label { get; private set; }
        public string TypeName { get; private set; }

        /// <summary>
        /// Stores the type's FullName, which has no assembly part. A null type throws
        /// NullReferenceException here.
        /// </summary>
        public PropertyGridKnownTypeAttribute(string label, Type type) : this(label, type.FullName) { }

        /// <summary>
        /// No validation is done, so a null label or type name is stored as given.
        /// </summary>
        public PropertyGridKnownTypeAttribute(string label, string typeName) {
            Label = label;
            TypeName = typeName;
        }
    }
}
