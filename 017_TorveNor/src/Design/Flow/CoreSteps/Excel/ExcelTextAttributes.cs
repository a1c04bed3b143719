/*
 * Holds the text formatting for an Excel header or footer section, adding a justification to
 * LabelAttributes and rendering the settings as a format-code string in ToString. The default
 * constructor sets Arial at size 15 in solid black. The copy constructor starts from those
 * defaults and then overwrites them with the source's values.
 */
using NorbeTix.UI.Utilities;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using System;
using System.Runtime.Serialization;
using Welnotec.Components;

namespace TorveNor.Design.Flow.CoreSteps.Excel
{
    [Writable]
    [DataContract]
    public class ExcelTextAttributes : LabelAttributes
    { 
        public const string DEFAULT_FONT_FAMILY = "Arial";

        public ExcelTextAttributes()
        {
            FontFamily = DEFAULT_FONT_FAMILY;
            FontSize = 15;
            LabelColor = new DesignerColor { ColorName = "Black",  Type = TorveNor.ServiceLayer.Services.Theme.ThemeGradientType.SolidColor };
        }

        /// <summary>
        /// Chains to the default constructor, so a null argument gives the default Arial/15/black
        /// attributes.
        /// </summary>
        public ExcelTextAttributes(ExcelTextAttributes attributes) : this()
        {
            if(attributes != null)
            {
                this.LabelColor = attributes.LabelColor;
                this.FontFamily = attributes.FontFamily;
                this.FontSize = attributes.FontSize;
                this.IsBold = attributes.IsBold;
                this.IsItalic = attributes.IsItalic;
                this.IsUnderlined = attributes.IsUnderlined;
                this.Justification = attributes.Justification;
            }
        }

        [ClientOption(true)]
        [DataMember]
        [WritableValue]
        [PropertyClassification(0, "Text Justification", new[] { "Label Attributes" })]
        public ExcelTextJustification Justification { get; set; }

        /// <summary>
        /// Builds header/footer formatting codes: alignment first, then size, font, bold, italic,
        /// underline and colour. A size 12 bold red left-aligned label gives
        /// "&amp;L&amp;12&amp;\"font\"&amp;B&amp;K" plus the colour hex.
        /// </summary>
        public override string ToString()
        {
            // Size comes first in the code string; for the defaults this gives &15&"Arial".
            string ret = $"&{FontSize}&\"{FontFamily}\"";

            if (IsBold) ret += $"&B";
            if (IsItalic) ret += "&I";
            if (IsUnderlined) ret += "&U";

            // The colour is looked up by its name and written as hex after the &K code.
            var color = CyroTec.HtmlToOpenXml.HtmlColor.Parse(LabelColor.ColorName);
            ret += $"&K{color.ToHexString()}";

            // The alignment code is prepended last so that it leads the string; a Justification
            // value not matched here adds no alignment code.
            switch (Justification)
            {
                case ExcelTextJustification.Left:
                    ret = "&L" + ret;
                    break;
                case ExcelTextJustification.Center:
                    ret = "&C" + ret;
                    break;
                case ExcelTextJustification.Right:
                    ret = "&R" + ret;
                    break;
            }

            return ret;
        }
    }
}
