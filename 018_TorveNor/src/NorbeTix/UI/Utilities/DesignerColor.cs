/*
 * Describes a designer color as either a solid color or a gradient, with an opacity and an
 * optional theme brush key. Every member carries WritableValue and DataMember, so it can be stored
 * and serialized. Two instances count as equal when all six members match by
 * DataUtilities.CompareObjects. The Transparent property hands out a fresh solid instance on each
 * read.
 */
using System;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.ServiceLayer.Services.Theme;
using TorveNor.Utilities.Data;

using System.Runtime.Serialization;

namespace NorbeTix.UI.Utilities
{
    [Writable]
    [DataContract]
    public class DesignerColor
    {
        public DesignerColor()
        {
            // Opacity starts at full (1.0), so a new color is opaque unless it is set. The other
            // members keep their defaults: null strings and array, and default enum values.
            this.Opacity = 1.0;
        }

        [WritableValue]
        [DataMember]
        public double Opacity
        {
            get;
            set;
        }

        [WritableValue]
        [DataMember]
        public string ColorName
        {
            get;
            set;
        }

        [WritableValue]
        [DataMember]
        public string ThemeBrushKey
        {
            get;
            set;
        }

        [WritableValue]
        [DataMember]
        public DesignerGradientDirection GradientDirection
        {
            get;
            set;
        }
        [WritableValue]
        [DataMember]
        public DesignerGradient[] GradientDefinition
        {
            get;
            set;
        }


        [WritableValue]
        [DataMember]
        public ThemeGradientType Type
        {
            get;
            set;
        }


        static public DesignerColor Transparent
        {
            get
            {
                // A new object is built on every read, so a caller may change the returned
                // instance without affecting later reads.
                return new DesignerColor() { ColorName = "Transparent", Type = ThemeGradientType.SolidColor };
            }
        }
        public override bool Equals(object obj)
        {
            if (obj is DesignerColor)
            {
                DesignerColor dfColor = (DesignerColor)obj;
                // GradientDefinition is an array, so whether two separate arrays with the same
                // items match depends on how CompareObjects treats arrays.
                return (DataUtilities.CompareObjects(dfColor.ColorName, this.ColorName) &&
                    DataUtilities.CompareObjects(dfColor.GradientDefinition, this.GradientDefinition) &&
                    DataUtilities.CompareObjects(dfColor.GradientDirection, this.GradientDirection) &&
                    DataUtilities.CompareObjects(dfColor.Opacity, this.Opacity) &&
                    DataUtilities.CompareObjects(dfColor.ThemeBrushKey, this.ThemeBrushKey) &&
                    DataUtilities.CompareObjects(dfColor.Type, this.Type));
            }

            // Any argument that is not a DesignerColor, null included, goes to object.Equals,
            // which can then only return false.
            return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
}
