namespace TorveNor.Design.Properties
{
    using System;

    /// <summary>
    /// Provides a hint for the editor in a polymorphic situation (where the interface or class you need to edit does not describe all possibilities).
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = true, Inherited = true)]
    public sealed class PropertyGridKnownTypeAttribute : System.Attribute
    {
        /// <summary>
        /// Gets the label.
        /// </summary>
        /// <value>
        /// The label.
        /// </value>
        public String Label { get; private set; }
        /// <summary>
        /// Gets the name of the type.
        /// </summary>
        /// <value>
        /// The name of the type.
        /// </value>
        public String TypeName { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="PropertyGridKnownTypeAttribute"/> class.
        /// </summary>
        /// <param name="label">The label.</param>
        /// <param name="type">The type.</param>
        public PropertyGridKnownTypeAttribute(String label, Type type)
            : this(label, type.FullName)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PropertyGridKnownTypeAttribute"/> class.
        /// </summary>
        /// <param name="label">The label.</param>
        /// <param name="typeName">Name of the type.</param>
        public PropertyGridKnownTypeAttribute(String label, String typeName)
        {
            // Neither value is checked, so a null label or type name is stored as given.
            this.Label = label;
            // The Type overload stores Type.FullName, which is null for generic parameters and
            // some constructed types.
            this.TypeName = typeName;
        }
    }
}
