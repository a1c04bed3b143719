using System;

namespace NorbeTix.UI.Core
{
    /// <summary>
    /// Defines the properties of a control that corresponds to a SilverComponent.
    /// This class cannot be inherited
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public sealed class SilverComponentAttribute : Attribute
    {
        /// <summary>
        /// Label used for the component in the toolbox. It is set only through the constructor, so
        /// it is fixed once the attribute is applied.
        /// </summary>
        public string ToolboxLabel { get; private set; }

        /// <summary>
        /// Set description about the component.
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Creates the instance of <c>SilverComponent</c> attribute with specified toolbox label.
        /// </summary>
        /// <param name="toolboxLabel">Toolbox label for this component.</param>
        public SilverComponentAttribute(string toolboxLabel)
        {
            ToolboxLabel = toolboxLabel;
        }
    }
}
