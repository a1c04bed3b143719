/*
 * Builds CSS declarations and HTML fragments for views that render designer-made layouts. Colors
 * arrive either as nine-character '#AARRGGBB' strings, recognized by a '#' and a length of 9, or
 * as any other CSS color text, which passes through unchanged. GetRGBAColor wraps its arguments
 * for GetSixDigitHexColorWithOpacity. GetStyleForLinearGradientColor uses GetRGBAColorForGradient
 * for stops, GetSixDigitHexColor for the old filter and GetRGBAColor for borders.
 * GetFontStyleFromLabelAttribute combines these with the font fallback table, the only shared
 * field. The grid, hashing, download and attribute helpers keep no state.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Resources;
using System.Security.Cryptography;
using System.Text;
using TorveNor;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Services.Theme;
using Microsoft.AspNetCore.Html;
using Microsoft.AspNetCore.Mvc.Rendering;
using Microsoft.AspNetCore.Mvc.ViewFeatures;
using Welnotec.Components;
using Welnotec.Designers.Forms.Containers;
using NorbeTix.UI.Utilities;

namespace RalroRel.Utilities
{
    /// <summary>
    /// HtmlHelper extension methods to convert DesignerColor to RGBA color, designerGradient to background css etc.
    /// </summary>
    public static class HtmlHelperExtensions
    {
        /// <summary>
        /// Maps a designer font name to a CSS font-family fallback list. Lookups use the default
        /// case-sensitive comparer, so 'arial' is not found and is returned unchanged by
        /// GetFontStack.
        /// </summary>
        private static Dictionary<String, String> fontStack = new Dictionary<String, String>()
                                                               {
                                                                   { "Arial", "Arial, Helvetica Neue, Helvetica, sans-serif" },
                                                                   { "Arial Black", "Arial Black, Arial Bold, Gadget, sans-serif" },
                                                                   { "Comic Sans MS", "Comic Sans, Comic Sans MS, Chalkboard, ChalkboardSE-Regular, Marker Felt, Purisa, cursive " },
                                                                   { "Courier New", "Courier New, Courier, Lucida Sans Typewriter, Lucida Typewriter, monospace" },
                                                                   { "Georgia", "Georgia, Times, Times New Roman, serif" },
                                                                   { "Times New Roman", "TimesNewRoman, Times New Roman, Times, Baskerville, Georgia, serif" },
                                                                   { "Trebuchet MS", "Trebuchet MS, Lucida Grande, Lucida Sans Unicode, Lucida Sans, Tahoma, sans-serif" },
                                                                   { "Verdana", "Verdana, Geneva, sans-serif" },
                                                                   { "Lucida Grande", "Lucida Grande, Lucida Sans Unicode, Lucida Sans, Geneva, Verdana, sans-serif"}
                                                               };

        /// <summary>
        /// Places the children on a columns-by-rows grid and returns one list per row. Each cell
        /// holds the child anchored there, the string 'taken' for a cell covered by another child's
        /// span, or 'empty'. Children are applied in order, so where spans overlap the later child
        /// wins. Example: in a 3x1 grid, a child at Column 1, Row 0 with ColumnSpan 2 gives
        /// ['empty', child, 'taken'].
        /// </summary>
        public static List<List<object>> SortGridChildren(this HtmlHelper html, IEnumerable<SilverGridChildInfo> children, int columns, int rows)
        {
            int columnCounter;

            // The grid is indexed [column, row], while the returned lists are row-major.
            object[,] gridValues = new Object[columns, rows];

            for (int r = 0; r < rows; r++)
            {
                for (int c = 0; c < columns; c++)
                {
                    gridValues[c, r] = null;
                }
            }

            foreach (var child in children)
            {
                // A span of 0 or less still covers one cell. Span cells past the grid edge are
                // skipped by the bound check below rather than reported.
                for (int rowsTakenUp = 0; rowsTakenUp < Math.Max(1, child.RowSpan); rowsTakenUp++)
                {
                    for (columnCounter = 0; columnCounter < Math.Max(1, child.ColumnSpan); columnCounter++)
                    {
                        if (columnCounter + child.Column <= gridValues.GetUpperBound(0) && rowsTakenUp + child.Row <= gridValues.GetUpperBound(1))
                            gridValues[columnCounter + child.Column, rowsTakenUp + child.Row] = "taken";
                    }
                }
                // Overwrites the anchor cell, which the span loop marked 'taken', with the child
                // itself. A child anchored outside the grid leaves no trace, because its span
                // cells lie outside too.
                if (gridValues.GetUpperBound(0) >= child.Column && gridValues.GetUpperBound(1) >= child.Row)
                    gridValues[child.Column, child.Row] = child;
            }

            var rowList = new List<List<object>>();
            for (int rowCount = 0; rowCount < rows; rowCount++)
            {
                var columnList = new List<object>();
                for (int columnCount = 0; columnCount < columns; columnCount++)
                {
                    // The marker is written and tested with the same literal; any other non-null
                    // value is a child.
                    if (gridValues[columnCount, rowCount] == "taken")
                        columnList.Add("taken");
                    else if (gridValues[columnCount, rowCount] == null)
                        columnList.Add("empty");
                    else
                        columnList.Add(gridValues[columnCount, rowCount]);
                }

                rowList.Add(columnList);
            }
            return rowList;
        }

        /// <summary>
        /// Hashes the ASCII bytes of input with MD5 and returns the 16-byte digest as 32 uppercase
        /// hex characters. Characters outside ASCII are encoded as '?' before hashing.
        /// </summary>
        public static string CreateMD5(string input)
        {
            // Use input string to calculate MD5 hash
            using (MD5 md5 = MD5.Create())
            {
                byte[] inputBytes = System.Text.Encoding.ASCII.GetBytes(input);
                byte[] hashBytes = md5.ComputeHash(inputBytes);

                // Convert the byte array to hexadecimal string
                StringBuilder sb = new StringBuilder();
                for (int i = 0; i < hashBytes.Length; i++)
                {
                    sb.Append(hashBytes[i].ToString("X2"));
                }
                return sb.ToString();
            }
        }

        /// <summary>
        /// Returns an inline style covering font family (expanded through the fallback table), size
        /// in px, color, italic, bold and underline. Null attributes give an empty string. A
        /// missing LabelColor, or a gradient type other than linear, leaves the color slot empty.
        /// </summary>
        public static string GetFontStyleFromLabelAttribute(this LabelAttributes labelAttributes)
        {
            string fontStyle = string.Empty;
            if (labelAttributes != null)
            {
                string foreColorStyle = string.Empty;
                if (labelAttributes.LabelColor != null)
                {
                    switch (labelAttributes.LabelColor.Type)
                    {
                        case ThemeGradientType.SolidColor:
                            // A solid color becomes 'color:' followed by an rgba value for
                            // '#AARRGGBB' input, or by the color name otherwise.
                            foreColorStyle = String.Format("color:{0}", HtmlHelperExtensions.GetSixDigitHexColorWithOpacity(null, labelAttributes));
                            break;
                        case ThemeGradientType.LinearGradient:
                            // With isBorderColor true the helper returns 'border-color:' plus the
                            // first stop at full opacity; renaming the property turns that into a
                            // plain text color taken from the first stop.
                            foreColorStyle += GetStyleForLinearGradientColor(labelAttributes.LabelColor.GradientDefinition, labelAttributes.LabelColor.GradientDirection, true,
                                false).Replace("border-color", "color");
                            break;
                        default:
                            foreColorStyle = string.Empty;
                            break;
                    }
                }
                // Example: Arial at size 12, bold, gives 'font-family:Arial, Helvetica Neue,
                // Helvetica, sans-serif;font-size:12px;', then the color slot and ';', then
                // 'font-style:normal;font-weight:bold;text-decoration:none;'.
                fontStyle = String.Format("font-family:{0};font-size:{1}px;{2};font-style:{3};font-weight:{4};text-decoration:{5};",
                    GetFontStack(labelAttributes.FontFamily),
                    labelAttributes.FontSize,
                    foreColorStyle,
                    labelAttributes.IsItalic ? "italic" : "normal",
                    labelAttributes.IsBold ? "bold" : "normal",
                    labelAttributes.IsUnderlined ? "underline" : "none");
            }
            return fontStyle;
        }

        /// <summary>
        /// Drops the alpha pair from a '#AARRGGBB' color, so '#80FF0000' becomes '#FF0000'. Only a
        /// nine-character value with a leading '#' and eight hex digits is changed. Anything else,
        /// including '#FF0000', is returned as given, and null or empty input gives an empty
        /// string.
        /// </summary>
        public static string GetSixDigitHexColor(this HtmlHelper html, string colorName)
        {
            if (!string.IsNullOrEmpty(colorName))
            {
                int intOut;
                if (colorName.Contains("#") && colorName.Length == 9 &&
                    Int32.TryParse(colorName.Remove(0, 1), System.Globalization.NumberStyles.HexNumber,
                                   System.Globalization.CultureInfo.InvariantCulture, out intOut))
                {
                    colorName = colorName.Remove(1, 2);
                }
            }
            else
            {
                colorName = "";
            }
            return colorName;
        }

        /// <summary>
        /// Check and return 6 digit hex colors
        /// </summary>
        public static string GetSixDigitHexColorWithOpacity(this HtmlHelper html, LabelAttributes attributes)
        {
            // Both attributes and its LabelColor must be non-null, since they are read without
            // checks.
            string colorName = attributes.LabelColor.ColorName;
            string rgbaColor = string.Empty;
            if (!string.IsNullOrEmpty(colorName))
            {
                Color color;
                if (colorName.Contains("#") && colorName.Length == 9)
                {
                    color = ColorTranslator.FromHtml(colorName);
                    // The alpha written in the string is ignored; Opacity (0..255) sets the alpha
                    // instead, printed with one decimal in invariant culture. Opacity 128 gives
                    // 128/255 = 0.502, written '0.5', so '#80FF0000' becomes 'rgba(255,0,0,0.5);'.
                    rgbaColor = string.Format(System.Globalization.CultureInfo.InvariantCulture,"rgba({0},{1},{2},{3:n1});", color.R, color.G, color.B, ((double)attributes.LabelColor.Opacity / 255d));
                }
                else
                {
                    color = Color.FromName(colorName);
                    // Any other text, such as 'red' or '#FF0000', is emitted as given with a
                    // trailing ';', and the opacity is not applied.
                    rgbaColor = String.Format("{0};", colorName);
                }
            }
            string backColor = String.Empty;
            return $"{rgbaColor}{backColor}";
            
        }

        /// <summary>
        /// Converts any CSS color into RGBA
        /// </summary>
        public static string GetRGBAColor(this HtmlHelper html, string colorName, double opacity)
        {
            // Runs a bare color and opacity through GetSixDigitHexColorWithOpacity, so the same
            // rules hold: opacity counts from 0 to 255, and only '#AARRGGBB' input turns into
            // rgba.
            return GetSixDigitHexColorWithOpacity(html, new LabelAttributes()
                                                            {
                                                                LabelColor = new DesignerColor()
                                                                                 {
                                                                                     ColorName = colorName,
                                                                                     Opacity = opacity
                                                                                 }
                                                            });
        }

        /// <summary>
        /// Returns an SVG linearGradient element with id 'SvgBackColor' and a single stop, so the
        /// fill is one flat color. Null or empty colorName gives an empty string.
        /// </summary>
        public static string GetColorForSVG(this HtmlHelper html, string colorName, double opacity)
        {
            if (!string.IsNullOrEmpty(colorName))
            {
                string svg = "<linearGradient y2=\"100%\" x2=\"0%\" y1=\"0%\" x1=\"0%\" id=\"SvgBackColor\">";
                // Multiplying by 1/255 turns the 0..255 opacity into an SVG stop-opacity: 255
                // gives '1.00' and 128 gives '0.50', printed in invariant culture.
                double percent = 0.00392156862745098 * opacity;
                if (colorName.Contains("#") && colorName.Length == 9)
                {
                    // Characters 3 to 8 are the red, green and blue pairs that follow '#' and the
                    // alpha pair, so '#80FF8000' gives rgb(255,128,0). Non-hex digits make
                    // Convert.ToInt32 throw a FormatException.
                    var redPart = Convert.ToInt32(colorName.Substring(3, 2), 16);
                    var greenPart = Convert.ToInt32(colorName.Substring(5, 2), 16);
                    var bluePart = Convert.ToInt32(colorName.Substring(7, 2), 16);
                    svg += String.Format("<stop offset=\"100%\" style=\"stop-color:{0};stop-opacity:{1}\"/>", String.Format("rgb({0},{1},{2})", redPart, greenPart, bluePart), percent.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture));
                }
                else
                {
                    svg += String.Format("<stop offset=\"100%\" style=\"stop-color:{0};stop-opacity:{1}\"/>", colorName, percent.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture));
                }
                svg += "</linearGradient>";
                return svg;
            }
            else
            {
                colorName = "";
            }
            return colorName;
        }

        /// <summary>
        /// Turns a color string into rgba() with the alpha taken from the string itself:
        /// '#80FF0000' has A = 128, giving about 0.502, printed unrounded with a '.' decimal point.
        /// Text without an alpha, such as '#FF0000' or 'red', gets an alpha of about 1. Null or
        /// empty input gives an empty string; text that ColorTranslator cannot parse throws.
        /// </summary>
        public static string GetRGBAColorForGradient(string colorName)
        {
            if (!string.IsNullOrEmpty(colorName))
            {
                    var color = ColorTranslator.FromHtml(colorName);
                    double percent = 0.00392156862745098 * color.A;
                    colorName = String.Format(System.Globalization.CultureInfo.InvariantCulture, "rgba({0},{1},{2},{3})", color.R, color.G, color.B, percent);
            }
            else
            {
                colorName = "";
            }
            return colorName;
        }

        /// <summary>
        /// With isBorderColor false, emits background-image declarations for the -ms, -moz, -o and
        /// -webkit prefixes, the unprefixed form and the older -webkit-gradient syntax, plus an old
        /// IE filter when there are at least two stops; designerGradients must then be non-null.
        /// With isBorderColor true, returns only the first stop's color as a border-color
        /// declaration, or as the bare color when getRawColor is set.
        /// </summary>
        public static string GetStyleForLinearGradientColor(DesignerGradient[] designerGradients, DesignerGradientDirection direction,
                                                      bool isBorderColor = false, bool getRawColor = false)
        {
            string linearGradient = String.Empty;
            string gradientWithColors = String.Empty;
            string gradientWithColorsForWebkitGradient = String.Empty;
            int count = 0;
            int index = 0;
            if (!isBorderColor)
            {
                foreach (var gradient in designerGradients)
                {
                    // Every stop starts with a comma so it can follow the direction keyword. Stops
                    // at offsets 0 and 0.5 give ',rgba(...) 0%,rgba(...) 50%' for the standard
                    // syntax and ',color-stop(0,rgba(...)),color-stop(0.5,rgba(...))' for the
                    // older webkit one.
                    gradientWithColors += String.Format(",{0} {1}%", GetRGBAColorForGradient(gradient.Color), Math.Round((gradient.Offset * 100), 0));
                    gradientWithColorsForWebkitGradient += String.Format(System.Globalization.CultureInfo.InvariantCulture, ",color-stop({1},{0})", GetRGBAColorForGradient(gradient.Color),
                                                                   Math.Round(gradient.Offset, 2));
                    count++;
                }
                switch (direction)
                {
                    case DesignerGradientDirection.North:
                        linearGradient = String.Format("background-image: -ms-linear-gradient(bottom {0});" +
                                                 "background-image: -moz-linear-gradient(bottom {0});" +
                                                 "background-image: -o-linear-gradient(bottom {0});" +
                                                 "background-image: -webkit-linear-gradient(bottom {0});" +
                                                 "background-image: linear-gradient(bottom {0});", gradientWithColors);
                        linearGradient +=
                            string.Format(
                                "background-image: -webkit-gradient(linear, left bottom, left top {0});",
                                gradientWithColorsForWebkitGradient);
                        // The filter uses only the first and last stops, as six-digit hex, and
                        // ignores middle stops. North, NorthEast, West and NorthWest pass the last
                        // stop as startColorstr; the other directions pass the first.
                        if (count >= 2)
                            linearGradient += String.Format("filter: progid:DXImageTransform.Microsoft.gradient( startColorstr='{0}', endColorstr='{1}',GradientType=0 )", GetSixDigitHexColor(null, designerGradients[count - 1].Color), GetSixDigitHexColor(null, designerGradients[0].Color));
                        break;
                    case DesignerGradientDirection.NorthEast:
                        linearGradient = String.Format("background-image: -ms-linear-gradient(bottom left {0});" +
                                                       "background-image: -moz-linear-gradient(bottom left {0});" +
                                                       "background-image: -o-linear-gradient(bottom left {0});" +
                                                       "background-image: -webkit-linear-gradient(bottom left {0});" +
                                                       "background-image: linear-gradient(bottom left {0});",
                                                       gradientWithColors);
                        
                        linearGradient +=
                            string.Format(
                                "background-image: -webkit-gradient(linear, left bottom, right top {0});",
                                gradientWithColorsForWebkitGradient);
                        if (count >= 2)
                            linearGradient += String.Format("filter: progid:DXImageTransform.Microsoft.gradient( startColorstr='{0}', endColorstr='{1}',GradientType=0 )", GetSixDigitHexColor(null, designerGradients[count - 1].Color), GetSixDigitHexColor(null, designerGradients[0].Color));
                        break;
                    case DesignerGradientDirection.East:
                        linearGradient = String.Format("background-image: -ms-linear-gradient(left {0});" +
                                                       "background-image: -moz-linear-gradient(left {0});" +
                                                       "background-image: -o-linear-gradient(left {0});" +
                                                       "background-image: -webkit-linear-gradient(left {0});" +
                                                       "background-image: linear-gradient(left {0});",
                                                       gradientWithColors);
                        
                        linearGradient +=
                            string.Format(
                                "background-image: -webkit-gradient(linear, left top, right top {0});",
                                gradientWithColorsForWebkitGradient);
                        // GradientType=1 is the filter's horizontal mode and is used only for East
                        // and West; every other direction uses the vertical mode 0.
                        if (count >= 2)
                            linearGradient += String.Format("filter: progid:DXImageTransform.Microsoft.gradient( startColorstr='{0}', endColorstr='{1}',GradientType=1 )", GetSixDigitHexColor(null, designerGradients[0].Color), GetSixDigitHexColor(null, designerGradients[count - 1].Color));
                        break;
                    case DesignerGradientDirection.SouthEast:
                        linearGradient = String.Format("background-image: -ms-linear-gradient(top left {0});" +
                                                       "background-image: -moz-linear-gradient(top left {0});" +
                                                       "background-image: -o-linear-gradient(top left {0});" +
                                                       "background-image: -webkit-linear-gradient(top left {0});" +
                                                       "background-image: linear-gradient(left top {0});",
                                                       gradientWithColors);
                        linearGradient +=
                            string.Format(
                                "background-image: -webkit-gradient(linear, left top, right bottom {0});",
                                gradientWithColorsForWebkitGradient);
                        if (count >= 2)
                            linearGradient += String.Format("filter: progid:DXImageTransform.Microsoft.gradient( startColorstr='{0}', endColorstr='{1}',GradientType=0 )", GetSixDigitHexColor(null, designerGradients[0].Color), GetSixDigitHexColor(null, designerGradients[count - 1].Color));
                        break;
                    case DesignerGradientDirection.South:
                        linearGradient = String.Format("background-image: -ms-linear-gradient(top {0});" +
                                                       "background-image: -moz-linear-gradient(top {0});" +
                                                       "background-image: -o-linear-gradient(top {0});" +
                                                       "background-image: -webkit-linear-gradient(top {0});" +
                                                       "background-image: linear-gradient(top {0});", gradientWithColors);
                        linearGradient +=
                            string.Format(
                                "background-image: -webkit-gradient(linear, left top, left bottom {0});",
                                gradientWithColorsForWebkitGradient);
                        if (count >= 2)
                            linearGradient += String.Format("filter: progid:DXImageTransform.Microsoft.gradient( startColorstr='{0}', endColorstr='{1}',GradientType=0 )", GetSixDigitHexColor(null, designerGradients[0].Color), GetSixDigitHexColor(null, designerGradients[count - 1].Color));
                        break;
                    case DesignerGradientDirection.SouthWest:
                        linearGradient = String.Format("background-image: -ms-linear-gradient(top right {0});" +
                                                       "background-image: -moz-linear-gradient(top right {0});" +
                                                       "background-image: -o-linear-gradient(top right {0});" +
                                                       "background-image: -webkit-linear-gradient(top right {0});" +
                                                       "background-image: linear-gradient(right top {0});",
                                                       gradientWithColors);
                        linearGradient +=
                            string.Format(
                                "background-image: -webkit-gradient(linear, right top, left bottom {0});",
                                gradientWithColorsForWebkitGradient);
                        if (count >= 2)
                            linearGradient += String.Format("filter: progid:DXImageTransform.Microsoft.gradient( startColorstr='{0}', endColorstr='{1}',GradientType=0 )", GetSixDigitHexColor(null, designerGradients[0].Color), GetSixDigitHexColor(null, designerGradients[count - 1].Color));
                        break;
                    case DesignerGradientDirection.West:
                        linearGradient = String.Format("background-image: -ms-linear-gradient(right {0});" +
                                                       "background-image: -moz-linear-gradient(right {0});" +
                                                       "background-image: -o-linear-gradient(right {0});" +
                                                       "background-image: -webkit-linear-gradient(right {0});" +
                                                       "background-image: linear-gradient(right {0});",
                                                       gradientWithColors);
                        linearGradient +=
                            string.Format(
                                "background-image: -webkit-gradient(linear, right top, left top {0});",
                                gradientWithColorsForWebkitGradient);
                        if (count >= 2)
                            linearGradient += String.Format("filter: progid:DXImageTransform.Microsoft.gradient( startColorstr='{0}', endColorstr='{1}',GradientType=1 )", GetSixDigitHexColor(null, designerGradients[count - 1].Color), GetSixDigitHexColor(null, designerGradients[0].Color));
                        break;
                    case DesignerGradientDirection.NorthWest:
                        linearGradient = String.Format("background-image: -ms-linear-gradient(bottom right {0});" +
                                                       "background-image: -moz-linear-gradient(bottom right {0});" +
                                                       "background-image: -o-linear-gradient(bottom right {0});" +
                                                       "background-image: -webkit-linear-gradient(bottom right {0});" +
                                                       "background-image: linear-gradient(right bottom {0});",
                                                       gradientWithColors);
                        linearGradient +=
                            string.Format(
                                "background-image: -webkit-gradient(linear, right bottom, left top {0});",
                                gradientWithColorsForWebkitGradient);
                        if (count >= 2)
                            linearGradient += String.Format("filter: progid:DXImageTransform.Microsoft.gradient( startColorstr='{0}', endColorstr='{1}',GradientType=0 )", GetSixDigitHexColor(null, designerGradients[count - 1].Color), GetSixDigitHexColor(null, designerGradients[0].Color));
                        break;
                    default:
                        // Any direction outside the eight compass values throws.
                        throw new ArgumentOutOfRangeException("direction");
                }
            }
            else
            {
                if (designerGradients != null && designerGradients.Length > 0)
                {
                    // Only the first stop is used, at full opacity, so a '#AARRGGBB' stop becomes
                    // rgba(r,g,b,1.0). Null or empty stops give an empty string.
                    string rawColor = GetRGBAColor(null, designerGradients[index].Color, 255);
                    if (getRawColor)
                    {
                        // Returns the color without the 'border-color:' wrapper.
                        return rawColor;
                    }
                    linearGradient += String.Format("border-color:{0};", rawColor);
                }
            }
            return linearGradient;
        }

        /// <summary>
        /// Returns a 'property:value;' declaration for a solid color. When several flags are set
        /// the last check wins, so font color beats background color, which beats border color;
        /// with no flag set the property name is empty. Gradient types and a null designerColor
        /// give an empty string.
        /// </summary>
        public static string ConvertToColor(this HtmlHelper html, DesignerColor designerColor, bool IsBorderColor, bool IsBackgroundColor, bool IsFontColor, bool getRawColor = false)
        {
            string colorType = "";
            if (IsBorderColor)
            {
                colorType = "border-color";
            }
            if (IsBackgroundColor)
            {
                colorType = "background-color";
            }
            if (IsFontColor)
            {
                colorType = "color";
            }
            if (designerColor != null)
            {
                string finalColor = string.Empty;
                switch (designerColor.Type)
                {
                    case ThemeGradientType.SolidColor:
                    finalColor = String.Format("{0}:{1};", colorType, GetRGBAColor(html, designerColor.ColorName, designerColor.Opacity));
                        break;
                    case ThemeGradientType.LinearGradient:
                        break;
                    case ThemeGradientType.RadialGradient:
                        break;
                    default:
                        finalColor = string.Empty;
                        break;
                }
                return finalColor;
            }
            else
                return "";
        }

        /// <summary>
        /// Downloads the image at imageURL through the default system proxy and returns its bytes
        /// as Base64, with no data: prefix. The call blocks until the download ends. Blank input or
        /// any failure during the download gives an empty string.
        /// </summary>
        public static string GetBase64StringForImageFromURL(string imageURL)
        {
            string base64 = string.Empty;
            if (!string.IsNullOrWhiteSpace(imageURL))
            {
                WebClient client = new WebClient();
                try
                {
                    client.Proxy = WebRequest.DefaultWebProxy;
                    byte[] imageBytes = client.DownloadData(imageURL);
                    base64 = Convert.ToBase64String(imageBytes);
                }
                catch (Exception)
                {
                }
                finally
                {
                    client.Dispose();
                }
            }
            return base64;
        }

        /// <summary>
        /// Builds a class name of the form 'align-{horizontal}-{vertical}' from the lowercased enum
        /// member names.
        /// </summary>
        public static string GetAlignmentCssClass(LabelAlignment horizontalAlignment, LabelVerticalAlignment verticalAlignment)
        {
            return String.Format("align-{0}-{1}", horizontalAlignment.ToString().ToLower(), verticalAlignment.ToString().ToLower());
        }

        /// <summary>
        /// Returns the fallback list for a known font and the name as given for any other; a null
        /// fontFamily makes the dictionary lookup throw.
        /// </summary>
        private static string GetFontStack(string fontFamily)
        {
            if (!fontStack.ContainsKey(fontFamily))
            {
                return fontFamily;
            }

            return fontStack[fontFamily];

        }
        
        /// <summary>
        /// Writes each entry as 'data-key=value ' with underscores in the key turned into hyphens,
        /// so { min_width: 100 } gives 'data-min-width=100 '. Values come from their ToString and
        /// are not quoted. A null dictionary gives an empty string.
        /// </summary>
        public static string RenderLayoutProperties(this IHtmlHelper html, Dictionary<string, object> layoutProperties)
        {
            if (layoutProperties == null)
                return string.Empty;
            var result = new StringBuilder();
            foreach (var property in layoutProperties)
            {
                result.Append(html.Raw($"data-{property.Key.Replace('_', '-')}={property.Value} "));
            }
            return result.ToString();
        }

        /// <summary>
        /// Returns url exactly as passed.
        /// </summary>
        public static string GetCleanUrl(this IHtmlHelper html, string url, bool isRelative)
        {
            return url;
        }

        /// <summary>
        /// Passes value through StringUtils.SanitizeHtml, then marks the result as raw so the view
        /// writes it without HTML-encoding it again.
        /// </summary>
        public static IHtmlContent RawSanitize(this HtmlHelper html, string value)
        {
            value = StringUtils.SanitizeHtml(value);
            return html.Raw(value);
        }

    }
}
