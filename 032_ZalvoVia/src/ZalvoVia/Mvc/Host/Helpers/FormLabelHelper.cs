/*
 * Turns label attributes and an alignment into an inline CSS string, and picks CSS class names for
 * horizontal alignment. GetStyle first sets each property to a default and overrides it from the
 * attributes. It then formats the properties into one declaration list sized to fill the element.
 * A linear-gradient style is appended when the label color has a gradient definition.
 */
using NorbeTix.UI.Utilities;
using System;
using TorveNor.Design.Properties;
using System.Linq;
using Welnotec.Components;

namespace ZalvoVia.Mvc.Host.Helpers
{
    public class FormLabelHelper
    {
        public static string GetStyle(LabelAttributes Attributes, LabelAlignment labelAlignment)
        {
            string FontFamilysValue = Attributes.FontFamily;
            string boldValue = "Normal";
            string italicValue = "Normal";
            // A missing color name falls back to "#FF000000".
            string colorName = Attributes.LabelColor.ColorName == null ? "#FF000000" : Attributes.LabelColor.ColorName;
            string textDecoration = "none";
            double fontSizeValue = Attributes.FontSize;
            string textTrimmedColorName = colorName;
            string afterLabelValueAlignment = labelAlignment.ToString();

            // A color containing '#' keeps only the text after its first three characters, so
            // "#FF000000" becomes "#000000"; names without '#' pass through unchanged.
            if (colorName.Contains('#'))
            {
                textTrimmedColorName = "#" + colorName.Substring(3);
            }

            if (Attributes.IsBold)
            {
                boldValue = "Bold";
            }

            if (Attributes.IsItalic)
            {
                italicValue = " Italic";
            }

            if (Attributes.IsUnderlined)
            {
                textDecoration = "underline";
            }

            string finalStyle = string.Empty;

            // Font size is written in px, and the alignment enum's name becomes the text-align
            // value.
            finalStyle += String.Format("width:100%;height:100%;font-family:{0};font-weight:{1};font-style:{2};color:{3};text-decoration:{4};font-size:{5}px;text-align:{6};"
                                        , FontFamilysValue,
                                        boldValue,
                                        italicValue,
                                        textTrimmedColorName,
                                        textDecoration,
                                        fontSizeValue,
                                        afterLabelValueAlignment
                                        );

            string gradientColorStyle = string.Empty;

            if (Attributes.LabelColor.GradientDefinition != null)
            {
                gradientColorStyle = RalroRel.Utilities.HtmlHelperExtensions.GetStyleForLinearGradientColor(Attributes.LabelColor.GradientDefinition, Attributes.LabelColor.GradientDirection);
            }

            finalStyle += gradientColorStyle;

            return finalStyle;
        }

        public static string GetClassNameForHorizontalAlignment(LabelAlignment labelAlignment)
        {
            string alignment = labelAlignment.ToString();
            string returnValue = string.Empty;

            // Right and Center map to the same class, and any alignment name other than Left,
            // Right or Center throws ArgumentOutOfRangeException.
            switch (alignment)
            {
                case "Left":
                    returnValue
                    = "Display_Vertically_Left_In_Center_Of_Div Action-text-center";
                    break;
                case "Right":
                    returnValue
                    = "Display_In_Center_Of_Div";
                    break;
                case "Center":
                    returnValue
                    = "Display_In_Center_Of_Div";
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
            return returnValue;
        }
    }

}
