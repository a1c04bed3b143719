/*
 * Describes a color for the designer: a named, hex or rgb color with an opacity, a theme brush
 * key, or a gradient, and it can be serialized as a data contract. Equality compares all six
 * settings. Helpers convert between rgb and rgba strings, with the alpha carried in Opacity. Any
 * string converts implicitly to a solid color.
 */
using System;
using NorbeTix.UI.Utilities;
using TorveNor.Design.ConfigurationStorage.Attributes;
using System.Runtime.Serialization;
using Welnotec.Components;
using System.Text.RegularExpressions;
using TorveNor.ServiceLayer.Services.Theme;
using TorveNor.Utilities.Data;

namespace NorbeTix.UI.Utilities
{
    [Writable]
    [DataContract]
    public class DesignerColor
    {
        /// <summary>
        /// Opacity starts fully opaque. The other settings keep their type defaults.
        /// </summary>
        public DesignerColor()
        {
            this.Opacity = 1;
        }

        [WritableValue]
        [DataMember]
        [ClientOption(true)]
        public double Opacity
        {
            get;
            set;
        }

        [WritableValue]
        [DataMember]
        [ClientOption(true)]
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

        [ClientOption(true)]
        [WritableValue]
        [DataMember]
        public ThemeGradientType Type
        {
            get;
            set;
        }

        public static DesignerColor Transparent
        {
            get
            {
                // A new instance is returned on each read, so callers can change it freely.
                return new DesignerColor()
                {
                    ColorName = "Transparent",
                    Opacity = 0,
                    Type = ThemeGradientType.SolidColor
                };
            }
        }

        public override bool Equals(object obj)
        {
            DesignerColor other = obj as DesignerColor;

            if (other != null)
            {
                // Each of the six properties is compared through DataUtilities.CompareObjects. A
                // null or non-DesignerColor argument falls back to object.Equals.
                return DataUtilities.CompareObjects(other.ColorName, this.ColorName)
                    && DataUtilities.CompareObjects(other.GradientDefinition, this.GradientDefinition)
                    && DataUtilities.CompareObjects(other.GradientDirection, this.GradientDirection)
                    && DataUtilities.CompareObjects(other.Opacity, this.Opacity)
                    && DataUtilities.CompareObjects(other.ThemeBrushKey, this.ThemeBrushKey)
                    && DataUtilities.CompareObjects(other.Type, this.Type);
            }
            return base.Equals(obj);
        }
        
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override string ToString()
        {
            // The text shown is ColorName if set, else ThemeBrushKey, else "Designer Color".
            if (string.IsNullOrEmpty(ColorName))
            {
                if (string.IsNullOrEmpty(ThemeBrushKey))
                    return "Designer Color";
                else
                    return ThemeBrushKey;
            }
            else
                return ColorName;
        }

        public static DesignerColor Solid(string nameOrHex)
        {
            return new DesignerColor() { ColorName = nameOrHex, Type = ThemeGradientType.SolidColor };
        }

        public string ToRgbaOrDefault()
        {
            // A name that does not start with "rgb" is logged as an error and returned unchanged.
            if (!this.ColorName.StartsWith("rgb"))
            {
                TorveNor.ServiceLayer.LogConstants.SERVICE_LAYER.Error("ColorName must be RGB to convert to RGBA string");
                return this.ColorName;
            }

            // Strips the letters r, g, b, a, the parentheses and spaces, leaving "10,20,30" to split.
            // Fewer than three parts throws.
            string[] rgb = Regex.Replace(this.ColorName, "[rgba\\( )]", "").Split(',');
            
            // Only the first three parts are used, and Opacity supplies the alpha. So "rgba(10,
            // 20, 30, 0.4)" with Opacity 0.5 gives "rgba(10, 20, 30, 0.5)".
            return $"rgba({rgb[0]}, {rgb[1]}, {rgb[2]}, {this.Opacity})";
        }

        public static DesignerColor FromRgba(string rgbaString)
        {
            var color = new DesignerColor();

            // Input that is not rgb is logged, and a default color is returned with ColorName null
            // and Opacity 1.
            if (!rgbaString.StartsWith("rgb"))
            {
                TorveNor.ServiceLayer.LogConstants.SERVICE_LAYER.Error("string must be RGB(A) to convert with this method.");
                return color;
            }

            // "rgba(10, 20, 30, 0.5)" splits into ["10", "20", "30", "0.5"]. That gives ColorName
            // "rgba(10, 20, 30)" and Opacity 0.5, read with double.Parse in the current culture.
            // Without a fourth part the opacity is 1.
            string[] rgba = Regex.Replace(rgbaString, "[rgba\\( )]", "").Split(',');

            color.ColorName = $"rgba({rgba[0]}, {rgba[1]}, {rgba[2]})";
            color.Opacity = rgba.Length > 3 ? double.Parse(rgba[3]) : 1;

            return color;
        }

        /// <summary>
        /// Lets a plain name or hex string stand wherever a DesignerColor is expected, producing a
        /// solid color.
        /// </summary>
        public static implicit operator DesignerColor(string nameOrHex)
        {
            return DesignerColor.Solid(nameOrHex);
        }
    }
}
