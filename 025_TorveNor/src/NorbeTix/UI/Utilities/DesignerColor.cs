/*
 * Defines serialisable colour, gradient-stop and label-style settings for the designer, marked
 * Writable and DataContract so they can be stored and exchanged. DesignerColor keeps a colour
 * name, theme brush key, gradient stops and direction, gradient type and an Opacity held apart
 * from the name. Its helpers convert between "rgba(r, g, b, a)" strings and that split form.
 * DesignerGradient raises PropertyChanged when its colour or offset changes, and LabelAttributes
 * bundles font settings with a DesignerColor for text.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using TorveNor.ServiceLayer.Services.Theme;
using TorveNor.Design.Properties;
using TorveNor.Utilities.Data;
using TorveNor.Design.ConfigurationStorage.Attributes;
using System.Text.RegularExpressions;

namespace NorbeTix.UI.Utilities
{
    [Writable]
    [DataContract]
    public class DesignerColor
    {
        public DesignerColor()
        {
            // A new colour starts fully opaque; only Transparent and FromRgba set a lower value.
            Opacity = 1.0;
        }

        [WritableValue]
        [DataMember]
        public double Opacity { get; set; }

        [WritableValue]
        [DataMember]
        public string ColorName { get; set; }

        [WritableValue]
        [DataMember]
        public string ThemeBrushKey { get; set; }

        [WritableValue]
        [DataMember]
        public DesignerGradientDirection GradientDirection { get; set; }

        [WritableValue]
        [DataMember]
        public DesignerGradient[] GradientDefinition { get; set; }

        [WritableValue]
        [DataMember]
        public ThemeGradientType Type { get; set; }

        public static DesignerColor Transparent
        {
            // Every read builds a new instance, so changing the returned object never alters what
            // later reads return.
            get { return new DesignerColor() { ColorName = "Transparent", Opacity = 0, Type = ThemeGradientType.SolidColor }; }
        }

        public override bool Equals(object obj)
        {
            DesignerColor theOther = obj as DesignerColor;
            if (theOther != null)
            {
                // Two colours are equal only when all six settings match under CompareObjects.
                return
                    theOther.ColorName.CompareObjects(this.ColorName) &&
                    theOther.GradientDefinition.CompareObjects(this.GradientDefinition) &&
                    theOther.GradientDirection.CompareObjects(this.GradientDirection) &&
                    theOther.Opacity.CompareObjects(this.Opacity) &&
                    theOther.ThemeBrushKey.CompareObjects(this.ThemeBrushKey) &&
                    theOther.Type.CompareObjects(this.Type);
            }
            else
                return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override string ToString()
        {
            // Display falls back from ColorName to ThemeBrushKey to the fixed text "Designer
            // Color".
            if (String.IsNullOrEmpty(ColorName))
            {
                if (String.IsNullOrEmpty(ThemeBrushKey))
                    return "Designer Color";
                return ThemeBrushKey;
            }
            return ColorName;
        }


        public static DesignerColor Solid(string nameOrHex) => new DesignerColor() { ColorName = nameOrHex, Type = ThemeGradientType.SolidColor };

        /// <summary>
        /// Anything not starting with "rgb" is logged and returns a default opaque colour with no
        /// name.
        /// </summary>
        public static DesignerColor FromRgba(string rgbaString)
        {
            var color = new DesignerColor();

            // The test is case-sensitive, so "RGB(1, 2, 3)" is rejected; a null string throws
            // here.
            if (!rgbaString.StartsWith("rgb"))
            {
                TorveNor.ServiceLayer.LogConstants.SERVICE_LAYER.Error("string must be RGB(A) to convert with this method.");
                return color;
            }

            // Also strips "a", so "rgba(1, 2, 3, 0.4)" splits into four parts and the fourth
            // becomes Opacity 0.4; with three parts opacity is 1.
            string[] rgba = Regex.Replace(rgbaString, "[rgba\\( )]", "").Split(',');

            // The alpha is kept out of the name: "rgba(1, 2, 3, 0.4)" stores ColorName "rgba(1, 2,
            // 3)" and Opacity 0.4, and ToRgbaOrDefault turns that pair back into the original
            // string.
            color.ColorName = $"rgba({rgba[0]}, {rgba[1]}, {rgba[2]})";
            // double.Parse uses the current culture, so the decimal separator depends on it; a bad
            // value throws.
            color.Opacity = rgba.Length > 3 ? double.Parse(rgba[3]) : 1;

            return color;
        }

        /// <summary>
        /// Needs a non-null ColorName; anything not starting with "rgb" is logged and returned as
        /// is. "rgb(10, 20, 30)" with Opacity 0.5 gives "rgba(10, 20, 30, 0.5)".
        /// </summary>
        public string ToRgbaOrDefault()
        {
            if (!this.ColorName.StartsWith("rgb"))
            {
                TorveNor.ServiceLayer.LogConstants.SERVICE_LAYER.Error("ColorName must be RGB to convert to RGBA string");
                return this.ColorName;
            }

            // Strips the letters r, g, b, a, the parentheses and spaces, leaving "10,20,30" to split.
            // Fewer than three parts throws.
            string[] rgb = Regex.Replace(this.ColorName, "[rgba\\( )]", "").Split(',');

            // Opacity is formatted with the current culture, so its decimal separator can differ
            // from the one in the input.
            return $"rgba({rgb[0]}, {rgb[1]}, {rgb[2]}, {this.Opacity})";
        }

        /// <summary>
        /// Lets a plain name or hex string be assigned where a DesignerColor is expected, giving a
        /// solid colour.
        /// </summary>
        public static implicit operator DesignerColor(string nameOrHex)
        {
            return DesignerColor.Solid(nameOrHex);
        }
    }

    [Writable]
    [DataContract]
    public class DesignerGradient : INotifyPropertyChanged
    {
        /// <summary>
        /// Public field behind Color; writing it directly skips the PropertyChanged notification
        /// that the Color setter raises.
        /// </summary>
        [WritableValue]
        [PropertyHidden]
        public string designerColor;
        [DataMember]
        public string Color
        {
            get { return designerColor; }
            // Raises the event on every set, even when the value is unchanged.
            set { designerColor = value; OnPropertyChanged("Color"); }
        }

        [WritableValue]
        [PropertyHidden]
        public double designerOffset;
        [DataMember]
        public double Offset
        {
            get { return designerOffset; }
            set { designerOffset = value; OnPropertyChanged("Offset"); }
        }

        public override bool Equals(object obj)
        {
            DesignerGradient theOther = obj as DesignerGradient;
            if (theOther != null)
            {
                return
                    theOther.Color.CompareObjects(this.Color) &&
                    theOther.Offset.CompareObjects(this.Offset);
            }
            else
                return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }


        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string propertyName)
        {
            // Without subscribers the event is null, and this check keeps the call from throwing.
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

    }



    [DataContract]
    [Writable]
    public class LabelAttributes
    {
        public LabelAttributes()
        {
            // Defaults: Arial at size 11 with a solid black label colour.
            FontFamily = "Arial";
            FontSize = 11;
            LabelColor = new DesignerColor() { ColorName = "Black", Type = ThemeGradientType.SolidColor };
        }
        public LabelAttributes(LabelAttributes attributes) : this()
        {
            // A null source keeps the defaults from this(). LabelColor is copied by reference, so
            // both objects share one DesignerColor and a change to it shows in both.
            if (attributes != null)
            {
                LabelColor = attributes.LabelColor;
                FontFamily = attributes.FontFamily;
                FontSize = attributes.FontSize;
                IsBold = attributes.IsBold;
                IsItalic = attributes.IsItalic;
                IsUnderlined = attributes.IsUnderlined;
            }
        }
        [DataMember]
        [WritableValue]
        [SelectStringEditor("AllFonts", SelectStringEditorType.DropdownList, true)]
        [PropertyClassification(20, "Font Family", new string[]{ "Label Attributes" })]
        public string FontFamily { get; set; }

        [PropertyHidden(true)]
        public string[] AllFonts
        {
            get
            {
                // FontFamily's SelectStringEditor attribute names this property by the string
                // "AllFonts"; each read returns a new array.
                return new string[] { "Default", "Arial", "Arial Black", "Comic Sans MS", "Courier New", "Georgia", "Times New Roman", "Trebuchet MS", "Verdana", "Roboto"   };
            }
        }

        [DataMember]
        [WritableValue]
        [PropertyClassification(30, "Font Size", new string[] { "Label Attributes" })]
        public double FontSize { get; set; }

        [DataMember]
        [WritableValue]
        [PropertyClassification(70, "Label Color", new string[] { "Label Attributes" })]
        public DesignerColor LabelColor { get; set; }

        [DataMember]
        [WritableValue]
        [PropertyClassification(40, "Bold", new string[] { "Label Attributes" })]
        public bool IsBold { get; set; }

        [DataMember]
        [WritableValue]
        [PropertyClassification(50, "Italic", new string[] { "Label Attributes" })]
        public bool IsItalic { get; set; }

        [DataMember]
        [WritableValue]
        [PropertyClassification(60, "Underlined", new string[] { "Label Attributes" })]
        public bool IsUnderlined { get; set; }

        public override string ToString()
        {
            // Defaults give "Font: Arial, 11 px".
            return string.Format("Font: {0}, {1} px", FontFamily, FontSize);
        }
    }

   
}
