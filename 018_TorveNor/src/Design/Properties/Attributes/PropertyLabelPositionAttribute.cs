/*
 * Stores the label position chosen for one property. The attribute may be used once per property
 * and is not inherited.
 */
using System;

namespace TorveNor.Design.Properties.Attributes
{
    /// <summary>
    /// Allows sepcification of desired label position
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = false)]
    public class PropertyLabelPositionAttribute : Attribute
    {
        public ContextPropertyNodeLabelPosition LabelPosition { get; set; }
        /// <summary>
        /// Assigns the given enum value with no checks.
        /// </summary>
        public PropertyLabelPositionAttribute(ContextPropertyNodeLabelPosition labelPosition)
        {
            this.LabelPosition = labelPosition;
        }
    }
}
