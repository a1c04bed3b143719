namespace TorveNor.Design.Properties
{
    using System;

    /// <summary>
    /// Specifies the property editor to use for the property.  If present, the specified class instance will be instantiated by the property grid
    /// infrastructure to provide the editor as well as the display string.  This provides an extensibility point for specifying custom renderings
    /// and interactions for working with these properties.
    /// </summary>
    [System.AttributeUsage(System.AttributeTargets.Class | System.AttributeTargets.Property | System.AttributeTargets.Field | System.AttributeTargets.Parameter, AllowMultiple = false, Inherited = true)]
    public class PropertyEditorAttribute : System.Attribute
    {
        /// <summary>
        /// A null or empty value falls back to ClassName in MvcViewName.
        /// </summary>
        private string mvcViewName;

        /// <summary>
        /// The IPropertyEditor to use to edit this property
        /// </summary>
        public string ClassName { get; private set; }
        /// <summary>
        /// Gets the MVC view name.
        /// </summary>
        /// <value>
        /// The MVC view name.
        /// </value>
        public string MvcViewName
        {
            get
            {
                if (String.IsNullOrEmpty(this.mvcViewName))
                {
                    // With no explicit view name, the view uses the editor class name.
                    return this.ClassName;
                }
                else
                {
                    return this.mvcViewName;
                }
            }
            private set
            {
                this.mvcViewName = value;
            }
        }
        /// <summary>
        /// Gets the height.
        /// </summary>
        /// <value>
        /// The height.
        /// </value>
        public double? Height { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="PropertyEditorAttribute"/> class.
        /// </summary>
        /// <param name="className">Name of the class.</param>
        /// <exception cref="System.ArgumentNullException">className</exception>
        public PropertyEditorAttribute(string className)
        {
            // An empty string is refused as well, but it is still reported as
            // ArgumentNullException.
            if (string.IsNullOrEmpty(className)) throw new System.ArgumentNullException("className");
            this.ClassName = className;
        }

        /// <summary>
        /// Constructor to set height for a horizontal (text limited) editor
        /// </summary>
        /// <param name="className">The property editor to use to edit this property</param>
        /// <param name="height">The height.</param>
        public PropertyEditorAttribute(string className, double height)
            : this(className)
        {
            // Height stays null unless a height constructor sets it.
            this.Height = height;
        }

        /// <summary>
        /// Both names are required here. This overload does not chain to the one-argument
        /// constructor, so it repeats the className check.
        /// </summary>
        public PropertyEditorAttribute(string className, string mvcViewName)
        {
            if (string.IsNullOrEmpty(className)) throw new System.ArgumentNullException("className");
            if (string.IsNullOrEmpty(mvcViewName)) throw new System.ArgumentNullException("mvcViewName");
            this.ClassName = className;
            this.MvcViewName = mvcViewName;
        }

        /// <summary>
        /// Constructor to set height for a horizontal (text limited) editor
        /// </summary>
        /// <param name="className">The property editor to use to edit this property</param>
        /// <param name="height">The height.</param>
        public PropertyEditorAttribute(string className, string mvcViewName, double height)
            : this(className, mvcViewName)
        {
            this.Height = height;
        }

        /// <summary>
        /// Gets the type of the view for the property to edit.
        /// </summary>
        /// <returns></returns>
        public virtual PropertyEditorInformation GetPropertyContext()
        {
            // Only the class name is carried over. The path, name and index are left for the
            // caller to fill in.
            return new PropertyEditorInformation(this.ClassName);
        }

        /// <summary>
        /// Gets the type override.
        /// </summary>
        /// <value>
        /// The type override.
        /// </value>
        public virtual Type TypeOverride { get { return null; } }

        /// <summary>
        /// Converts the specified value to the target type.
        /// </summary>
        /// <param name="targetType">Type of the target.</param>
        /// <param name="value">The value.</param>
        /// <returns></returns>
        public virtual object Convert(Type targetType, object value)
        {
            // The default conversion passes the value through unchanged.
            return value;
        }

        /// <summary>
        /// Gets the validation issues.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="data">The data.</param>
        /// <returns></returns>
        public virtual ValidationIssue[] GetValidationIssues(object value, TorveNor.Design.Flow.Mapping.DataDescription data)
        {
            // Null means no issues. Callers must treat null the same as an empty array.
            return null;
        }
    }

    /// <summary>
    /// Attribute for delivering the same information as the IsRuntimeSelectedPropertyEditor interface.
    /// </summary>
    public class RuntimeSelectablePropertyEditorAttribute : System.Attribute
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RuntimeSelectablePropertyEditorAttribute"/> class.
        /// </summary>
        public RuntimeSelectablePropertyEditorAttribute() { }
    }

    /// <summary>
    /// Put this attribute on a property to make it focus when the editor loads.
    /// </summary>
    public class FocusAttribute : System.Attribute
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="FocusAttribute"/> class.
        /// </summary>
        public FocusAttribute() { }
    }

}
