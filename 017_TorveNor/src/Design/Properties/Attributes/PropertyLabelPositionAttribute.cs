/*
 * Records a ContextPropertyNodeLabelPosition for a property. It may appear once per property and
 * is not inherited by overriding properties.
 */
using System;

namespace TorveNor.Design.Properties.Attributes
{
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = false)]
    public class PropertyLabelPositionAttribute : Attribute
    {
        public ContextPropertyNodeLabelPosition LabelPosition { get; set; }

        public PropertyLabelPositionAttribute(ContextPropertyNodeLabelPosition labelPosition)
        {
            this.LabelPosition = labelPosition;
        }
    }
}
