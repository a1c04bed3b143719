/*
 * Holds the font and color settings for a label as writable properties, grouped under "Label
 * Attributes" for the designer's property editor. The parameterless constructor sets Arial at size
 * 11 in solid black. The copy constructor runs it first, so a null source leaves those defaults in
 * place. AllFonts supplies the dropdown choices for FontFamily.
 */
using System;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Services.Theme;


namespace NorbeTix.UI.Utilities
{
    [Writable]
    public class LabelAttributes
    {
        public LabelAttributes()
        {
            FontFamily = "Arial";
            FontSize = 11d;
            LabelColor = new DesignerColor() { ColorName = "Black", Type = ThemeGradientType.SolidColor };
        }

        public LabelAttributes(LabelAttributes attributes)
            : this()
        {
            if (attributes != null)
            {
                // LabelColor is copied by reference, so the new instance and the source share one
                // DesignerColor object. Changing that color through either one changes it for
                // both.
                this.LabelColor = attributes.LabelColor;
                this.FontFamily = attributes.FontFamily;
                this.FontSize = attributes.FontSize;
                this.IsBold = attributes.IsBold;
                this.IsItalic = attributes.IsItalic;
                this.IsUnderlined = attributes.IsUnderlined;
            }
        }

        [WritableValue]
        [SelectStringEditor("AllFonts", SelectStringEditorType.DropdownList, true)]
        [PropertyClassification(20, "Font Family", new[] { "Label Attributes" })]
        public string FontFamily { get; set; }

        [PropertyHidden]
        public string[] AllFonts
        {
            get
            {
                // A new array is built on each read. The SelectStringEditor on FontFamily names
                // this property as its source of choices, and "Default" is offered as one of them.
                return new string[]
                {
                    "Default",
                    "Arial",
                    "Arial Black",
                    "Comic Sans MS",
                    "Courier New",
                    "Georgia",
                    "Lucida Grande",
                    "Times New Roman",
                    "Trebuchet MS",
                    "Verdana"
                };
            }
        }

        [WritableValue]
        [PropertyClassification(30, "Font Size", new[] { "Label Attributes" })]
        public double FontSize { get; set; }

        /// <summary>
        /// At 70 this has the highest classification number in the group, while bold, italic and
        /// underline use 40 to 60, even though this property is declared before them.
        /// </summary>
        [WritableValue]
        [PropertyClassification(70, "Label Color", new[] { "Label Attributes" })]
        public DesignerColor LabelColor { get; set; }
        
        [WritableValue]
        [PropertyClassification(40, "Bold", new[] { "Label Attributes" })]
        public bool IsBold { get; set; }
        
        [WritableValue]
        [PropertyClassification(50, "Italic", new[] { "Label Attributes" })]
        public bool IsItalic { get; set; }
        
        [WritableValue]
        [PropertyClassification(60, "Underlined", new[] { "Label Attributes" })]
        public bool IsUnderlined { get; set; }

        public override string ToString()
        {
            // Only family and size appear here: the defaults give "Font: Arial, 11 px". Bold,
            // italic, underline and color are left out.
            return string.Format("Font: {0}, {1} px", FontFamily, FontSize);
        }
    }
}
