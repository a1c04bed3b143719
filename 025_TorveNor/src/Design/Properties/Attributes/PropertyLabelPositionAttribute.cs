using System;

namespace TorveNor.Design.Properties.Attributes
{
    /// <summary>
    /// Where the generated name label for the property will be placed within the UI
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = false)]
    public class PropertyLabelPositionAttribute : Attribute
    {
        public ContextPropertyNodeLabelPosition LabelPosition { get; set; }
        /// <summary>
        /// Stores the position only; the designer reads it when it lays out the label.
        /// </summary>
        public PropertyLabelPositionAttribute(ContextPropertyNodeLabelPosition labelPosition)
        {
            this.LabelPosition = labelPosition;
        }
    }
}
