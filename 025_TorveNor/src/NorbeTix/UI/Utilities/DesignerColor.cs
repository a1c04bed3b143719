using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using TorveNor.ServiceLayer.Services.Theme;
using TorveNor.Design.Properties;
using TorveNor.Utilities.Data;
using TorveNor.Design.ConfigurationStorage.Attributes;

namespace NorbeTix.UI.Utilities
{
    [Writable]
    [DataContract]
    public class DesignerColor
    {
        public DesignerColor()
        {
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
            get { return new DesignerColor() { ColorName = "Transparent", Opacity = 0, Type = ThemeGradientType.SolidColor }; }
        }

        public override bool Equals(object obj)
        {
            DesignerColor theOther = obj as DesignerColor;
            if (theOther != null)
            {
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
            if (String.IsNullOrEmpty(ColorName))
            {
                if (String.IsNullOrEmpty(ThemeBrushKey))
                    return "Designer Color";
                return ThemeBrushKey;
            }
            return ColorName;
        }


        public static DesignerColor Solid(string nameOrHex) => new DesignerColor() { ColorName = nameOrHex, Type = ThemeGradientType.SolidColor };
    }

    [Writable]
    [DataContract]
    public class DesignerGradient : INotifyPropertyChanged
    {
        [WritableValue]
        [PropertyHidden]
        public string designerColor;
        [DataMember]
        public string Color
        {
            get { return designerColor; }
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
            FontFamily = "Arial";
            FontSize = 11;
            LabelColor = new DesignerColor() { ColorName = "Black", Type = ThemeGradientType.SolidColor };
        }
        public LabelAttributes(LabelAttributes attributes) : this()
        {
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
            return string.Format("Font: {0}, {1} px", FontFamily, FontSize);
        }
    }

   
}
