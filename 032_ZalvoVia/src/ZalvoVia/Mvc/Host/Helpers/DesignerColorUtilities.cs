/*
 * Extension and helper methods that turn DesignerColor values into CSS-ready strings, compare them
 * field by field, parse hex color text and hand out colors from a fixed palette in turn. Solid
 * colors become rgba text through HtmlColorToRgba or HtmlHelperExtensions.GetRGBAColor. Linear
 * gradients are rendered by Helpers.GetStyleForLinearGradientColor, and other types produce null
 * or an empty string depending on the method. GenerateColor keeps no position of its own: the
 * caller holds the palette index and passes it back on each call.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Security.Authentication;
using System.Web.UI;
using NorbeTix.UI.Utilities;
using ZalvoVia.Mvc.Host.Areas.HtmlPage.Utilities;
using TorveNor;
using TorveNor.ServiceLayer.Services.Theme;
using TorveNor.Utilities;
using ZalvoVia.Mvc.Host.Areas.HtmlPage.Models;
using TorveNor.Utilities.Xml;




namespace ZalvoVia.Mvc.Host.Helpers
{
    /// <summary>
    /// Utility class for helping with colors
    /// </summary>
    public static class DesignerColorUtilities
    {
        /// <summary>
        /// Returns null for a null or non-solid color, otherwise an rgba string; for example,
        /// #659CD2 at opacity 1 gives "rgba(101, 156, 210, 1)".
        /// </summary>
        public static string GetColorString(this DesignerColor color)
        {
            if (color == null || color.Type != ThemeGradientType.SolidColorBrush)
                return null;

            return ConvertToSolidColorBrush(color);
        }

        /// <summary>
        /// Applies the same null rule as GetColorString, but takes its text from
        /// HtmlHelperExtensions.GetRGBAColor.
        /// </summary>
        public static string GetRGBAColorString(this DesignerColor color)
        {
            if (color == null || color.Type != ThemeGradientType.SolidColorBrush)
                return null;

            return HtmlHelperExtensions.GetRGBAColor(null, color.ColorName, color.Opacity);

        }

        
        /// <summary>
        /// Two nulls are equal, and a null never equals a non-null. Otherwise every field must
        /// match exactly. ColorName is compared case-sensitively, so "#fff" and "#FFF" differ, and
        /// Opacity uses exact double equality.
        /// </summary>
        public static bool AreEquals(DesignerColor x, DesignerColor y)
        {
            if (x == null && y == null)
                return true;

            if (x == null && y != null)
                return false;

            if (x != null && y == null)
                return false;

            if (x.Type != y.Type)
                return false;

            if (x.ColorName != y.ColorName)
                return false;

            if (x.Opacity != y.Opacity)
                return false;

            if (x.ThemeBrushKey != y.ThemeBrushKey)
                return false;

            if (x.GradientDirection != y.GradientDirection)
                return false;

            if (!ArrayUtilities.AreEqual(x.GradientDefinition, y.GradientDefinition))
                return false;

            return true;
        }

        /// <summary>
        /// Palette of 16 solid, fully opaque colors that GenerateColor hands out in order. Every
        /// caller gets the same instances, so changing a returned color changes the palette.
        /// </summary>
        static DesignerColor[] colors = 
            new []
            {
                new DesignerColor { ColorName = "#659CD2" , Type = ThemeGradientType.SolidColorBrush , Opacity = 1.0}  ,
                new DesignerColor { ColorName = "#C45F41" , Type = ThemeGradientType.SolidColorBrush , Opacity = 1.0}  ,     
                new DesignerColor { ColorName = "#FFCF2D" , Type = ThemeGradientType.SolidColorBrush , Opacity = 1.0}  ,
                new DesignerColor { ColorName = "#8AC153" , Type = ThemeGradientType.SolidColorBrush , Opacity = 1.0}  ,
                new DesignerColor { ColorName = "#A9A3BD" , Type = ThemeGradientType.SolidColorBrush , Opacity = 1.0}  ,
                new DesignerColor { ColorName = "#B1A1B1" , Type = ThemeGradientType.SolidColorBrush , Opacity = 1.0}  ,
                new DesignerColor { ColorName = "#9DC2B3" , Type = ThemeGradientType.SolidColorBrush , Opacity = 1.0}  ,
                new DesignerColor { ColorName = "#B5B5B5" , Type = ThemeGradientType.SolidColorBrush , Opacity = 1.0}  ,
                new DesignerColor { ColorName = "#98C1DC" , Type = ThemeGradientType.SolidColorBrush , Opacity = 1.0}  ,
                new DesignerColor { ColorName = "#C1C0AE" , Type = ThemeGradientType.SolidColorBrush , Opacity = 1.0}  ,
                new DesignerColor { ColorName = "#ADBDC0" , Type = ThemeGradientType.SolidColorBrush , Opacity = 1.0}  ,
                new DesignerColor { ColorName = "#2F8CE2" , Type = ThemeGradientType.SolidColorBrush , Opacity = 1.0}  ,  
                new DesignerColor { ColorName = "#DCDCDC" , Type = ThemeGradientType.SolidColorBrush , Opacity = 1.0}  ,
                new DesignerColor { ColorName = "#F4F4F4" , Type = ThemeGradientType.SolidColorBrush , Opacity = 1.0}  ,   
                new DesignerColor { ColorName = "#F4F4F4" , Type = ThemeGradientType.SolidColorBrush , Opacity = 1.0}  ,
                new DesignerColor { ColorName = "#A3A3A3" , Type = ThemeGradientType.SolidColorBrush , Opacity = 1.0}   

            };
        
        private static string ConvertToSolidColorBrush(DesignerColor color)
        {
            if (color.Type != ThemeGradientType.SolidColorBrush)
                throw new ArgumentException("color is not a SolidColorBrush");
            return HtmlColorToRgba(color.ColorName, color.Opacity);
        }

        private static string HtmlColorToRgba(string color, double opacity)
        {
            // Text already in rgb or rgba form is returned unchanged, and the opacity argument is
            // not applied to it.
            if (color != null && color.StartsWith("rgb", StringComparison.OrdinalIgnoreCase))
                return color;
            var rgbColor = System.Drawing.ColorTranslator.FromHtml(color);
            // InvariantCulture keeps the decimal point in the opacity a dot, giving 0.5 rather
            // than 0,5 under some cultures.
            return String.Format(System.Globalization.CultureInfo.InvariantCulture, "rgba({0}, {1}, {2}, {3})", rgbColor.R, rgbColor.G, rgbColor.B, opacity);
        }

        /// <summary>
        /// Advances the caller's index to the next palette position and returns that color. A null
        /// index starts at 0, and 15 wraps to 0. The index must be null or a valid palette
        /// position.
        /// </summary>
        public static DesignerColor GenerateColor(ref int? currentIndex)
        {
           currentIndex = GetIndexOfNextSuitableDesignerColor(currentIndex ?? -1);

           return colors[currentIndex.Value];
        }

        private static int? GetIndexOfNextSuitableDesignerColor(int startIndex)
        {
            var itemIndex = startIndex;

            // With 16 entries the loop body runs once; it would repeat only if the step landed
            // back on the start index.
            do
            {
                itemIndex = (itemIndex + 1) % colors.Count();
            }
            while (startIndex == itemIndex);

            return itemIndex;
        }

        /// <summary>
        /// Parses RRGGBB or AARRGGBB text with an optional #; for example, "#80FF0000" gives alpha
        /// 128, red 255, green 0 and blue 0. Channels that are not parsed stay 255. A failure in
        /// the RGB part is swallowed, so "#F00" gives red 240 with green and blue 255, while bad
        /// alpha digits throw.
        /// </summary>
        public static Color HexColor(string hex)
        {
            hex = hex.Replace("#", "");
            byte a = 255;
            byte r = 255;
            byte g = 255;
            byte b = 255;
            int start = 0;

            //handle ARGB strings (8 characters long)
            if (hex.Length == 8)
            {
                a = byte.Parse(hex.Substring(0, 2), System.Globalization.NumberStyles.HexNumber);
                start = 2;
            }

            //convert RGB characters to bytes
            try
            {
                r = byte.Parse(hex.Substring(start, 2), System.Globalization.NumberStyles.HexNumber);
                g = byte.Parse(hex.Substring(start + 2, 2), System.Globalization.NumberStyles.HexNumber);
                b = byte.Parse(hex.Substring(start + 4, 2), System.Globalization.NumberStyles.HexNumber);
            }
            catch { }

            return Color.FromArgb(a, r, g, b);
        }

        /// <summary>
        /// Returns a CSS declaration for the color's type: a background-color for solid colors and
        /// the gradient style for linear gradients. Null, radial and any other types give an empty
        /// string.
        /// </summary>
        public static string GetCssFromColor(DesignerColor color)
        {
            string cssColor = string.Empty;
            if (color == null)
            {
                return cssColor;
            }
            switch (color.Type)
            {
                case ThemeGradientType.SolidColorBrush:
                    cssColor = String.Format("background-color:{0};", HtmlHelperExtensions.GetRGBAColor(null, color.ColorName, color.Opacity));
                    break;
                case ThemeGradientType.LinearGradientBrush:
                    cssColor = Helpers.GetStyleForLinearGradientColor(color.GradientDefinition, color.GradientDirection, false, false);
                    break;
                case ThemeGradientType.RadialGradientBrush:
                    break;
                default:

                    cssColor = string.Empty;
                    break;
            }

            return cssColor;
        }
    }
}
