/*
 * Turns DesignerColor values into CSS color text, compares two colors field by field, and hands
 * out palette colors in rotation. Solid colors take one of two routes. GetColorString goes through
 * ConvertToSolidColorBrush and HtmlColorToRgba and writes "rgba(r, g, b, opacity)".
 * GetRGBAColorString and GetCssFromColor use GetRGBAColor, which divides opacity by 255 and adds
 * ';'. Gradient types give null or an empty string, and GenerateColor keeps no position of its
 * own.
 */
using NorbeTix.UI.Utilities;
using TorveNor.ServiceLayer.Services.Theme;
using TorveNor.Utilities;
using System;
using System.Drawing;
using System.Globalization;
using System.Linq;

namespace ZalvoVia.Mvc.Host.Helpers
{
    public static class DesignerColorUtilities
    {
        /// <summary>
        /// Sixteen solid, fully opaque entries that GenerateColor walks through in order, wrapping
        /// from the last back to the first.
        /// </summary>
        private static DesignerColor[] colors =
        {
            new DesignerColor {ColorName = "#659CD2", Type = ThemeGradientType.SolidColor, Opacity = 1},
            new DesignerColor {ColorName = "#C45F41", Type = ThemeGradientType.SolidColor, Opacity = 1},
            new DesignerColor {ColorName = "#FFCF2D", Type = ThemeGradientType.SolidColor, Opacity = 1},
            new DesignerColor {ColorName = "#8AC153", Type = ThemeGradientType.SolidColor, Opacity = 1},
            new DesignerColor {ColorName = "#A9A3BD", Type = ThemeGradientType.SolidColor, Opacity = 1},
            new DesignerColor {ColorName = "#B1A1B1", Type = ThemeGradientType.SolidColor, Opacity = 1},
            new DesignerColor {ColorName = "#9DC2B3", Type = ThemeGradientType.SolidColor, Opacity = 1},
            new DesignerColor {ColorName = "#B5B5B5", Type = ThemeGradientType.SolidColor, Opacity = 1},
            new DesignerColor {ColorName = "#98C1DC", Type = ThemeGradientType.SolidColor, Opacity = 1},
            new DesignerColor {ColorName = "#C1C0AE", Type = ThemeGradientType.SolidColor, Opacity = 1},
            new DesignerColor {ColorName = "#ADBDC0", Type = ThemeGradientType.SolidColor, Opacity = 1},
            new DesignerColor {ColorName = "#2F8CE2", Type = ThemeGradientType.SolidColor, Opacity = 1},
            new DesignerColor {ColorName = "#DCDCDC", Type = ThemeGradientType.SolidColor, Opacity = 1},
            new DesignerColor {ColorName = "#F4F4F4", Type = ThemeGradientType.SolidColor, Opacity = 1},
            new DesignerColor {ColorName = "#F4F4F4", Type = ThemeGradientType.SolidColor, Opacity = 1},
            new DesignerColor {ColorName = "#A3A3A3", Type = ThemeGradientType.SolidColor, Opacity = 1},
        };

        /// <summary>
        /// Only SolidColor yields text, with opacity written unscaled; both gradient types, any
        /// other type and a null color return null.
        /// </summary>
        public static String GetColorString(this DesignerColor color)
        {
            if (color == null)
            {
                return null;
            }
            switch (color.Type)
            {
                case ThemeGradientType.SolidColor:
                    return ConvertToSolidColorBrush(color);
                case ThemeGradientType.LinearHorizontal:
                    break;
                case ThemeGradientType.LinearDiagonalTopLeftToBottomRight:
                    break;
            }
            return null;
        }

        /// <summary>
        /// Same type rules as GetColorString, but the RGBA string is built by GetRGBAColor,
        /// as in the server's HtmlHelperExtensions.
        /// </summary>
        public static String GetRGBAColorString(this DesignerColor color)
        {
            if (color == null)
            {
                return null;
            }

            // For the name "#FF102030" with opacity 255 this gives "rgba(16,32,48,1.0);", while
            // GetColorString gives "rgba(16, 32, 48, 255)" for the same color.
            switch (color.Type)
            {
                case ThemeGradientType.SolidColor:
                    return GetRGBAColor(color.ColorName, color.Opacity);
                case ThemeGradientType.LinearHorizontal:
                    break;
                case ThemeGradientType.LinearDiagonalTopLeftToBottomRight:
                    break;
            }

            return null;
        }

        /// <summary>
        /// Nulls match only each other. Otherwise every field must match, with opacity compared as
        /// exact doubles and names as case-sensitive strings, so "#ffffff" and "#FFFFFF" differ.
        /// </summary>
        public static bool AreEquals(DesignerColor x, DesignerColor y)
        {
            if (x == null && y == null)
            {
                return true;
            }
            if (x == null && y != null)
            {
                return false;
            }
            if (x != null && y == null)
            {
                return false;
            }
            if (x.Type != y.Type)
            {
                return false;
            }
            if (x.ColorName != y.ColorName)
            {
                return false;
            }
            if (x.Opacity != y.Opacity)
            {
                return false;
            }
            if (x.ThemeBrushKey != y.ThemeBrushKey)
            {
                return false;
            }
            if (x.GradientDirection != y.GradientDirection)
            {
                return false;
            }
            if (!ArrayUtilities.AreEqual(x.GradientDefinition, y.GradientDefinition))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Same as HtmlHelperExtensions.GetRGBAColor of the server: for "#AARRGGBB" the alpha
        /// comes from opacity on a 0 to 255 scale; other names pass through. Ends in ';'.
        /// </summary>
        private static string GetRGBAColor(string colorName, double opacity)
        {
            if (string.IsNullOrEmpty(colorName))
            {
                return string.Empty;
            }
            // Only a 9-character name containing '#' is parsed; a 7-character "#102030" falls
            // through and is passed on as typed.
            if (colorName.Contains("#") && colorName.Length == 9)
            {
                Color color = ColorTranslator.FromHtml(colorName);
                // The fourth component is opacity / 255 with one decimal in invariant culture: 255
                // gives 1.0 and 128 gives 0.5.
                return string.Format(CultureInfo.InvariantCulture, "rgba({0},{1},{2},{3:n1});", color.R, color.G, color.B, opacity / 255d);
            }
            return String.Format("{0};", colorName);
        }

        private static String ConvertToSolidColorBrush(DesignerColor color)
        {
            if (color.Type != ThemeGradientType.SolidColor)
            {
                throw new ArgumentException("color is not a SolidColorBrush");
            }
            return HtmlColorToRgba(color.ColorName, color.Opacity);
        }

        private static String HtmlColorToRgba(String color, double opacity)
        {
            //done to support html colors (html colors have only alpha=1). 
            if (color != null && color.StartsWith("rgb", StringComparison.OrdinalIgnoreCase))
            {
                // Text starting with "rgb" or "rgba", in any case, comes back unchanged and the
                // opacity is ignored.
                return color;
            }
            // Names starting with '#' go to HexColor, others to Color.FromName, where an unknown
            // name gives all-zero channels. For example, "#102030" with opacity 0.5 yields
            // "rgba(16, 32, 48, 0.5)".
            Color parsedColor = color != null && color.StartsWith("#") ? HexColor(color) : Color.FromName(color);
            return String.Format(CultureInfo.InvariantCulture, "rgba({0}, {1}, {2}, {3})", parsedColor.R, parsedColor.G, parsedColor.B, opacity);
        }

        public static DesignerColor GenerateColor(ref int? currentIndex)
        {
            // A null index starts at -1, so the first color is entry 0, and the new index goes
            // back through ref: 15 is followed by 0.
            currentIndex = GetIndexOfNextSuitableDesignerColor(currentIndex ?? -1);
            return colors[currentIndex.Value];
        }

        private static int? GetIndexOfNextSuitableDesignerColor(int startIndex)
        {
            int candidateIndex = startIndex;
            // Steps one place forward modulo the palette size, so an index of 20 wraps to 5; the
            // loop repeats only if it lands on the start index, which with sixteen entries never
            // happens.
            do
            {
                candidateIndex = (candidateIndex + 1) % colors.Count();

            } while (startIndex == candidateIndex);

            return candidateIndex;
        }

        public static Color HexColor(string hex)
        {
            hex = hex.Replace("#", "");
            byte a = 255;
            byte r = 255;
            byte g = 255;
            byte b = 255;
            var start = 0;

            // With eight digits the first pair is alpha: "80102030" gives alpha 128 and RGB 16,
            // 32, 48. This parse sits outside the try, so a bad alpha pair throws.
            if (hex.Length == 8)
            {
                a = byte.Parse(hex.Substring(0, 2), System.Globalization.NumberStyles.HexNumber);
                start = 2;
            }

            // Parse and length errors are swallowed and keep the channels read so far, the rest
            // staying at 255: "abc" gives red 171 with green and blue 255.
            try
            {
                r = byte.Parse(hex.Substring(start, 2), System.Globalization.NumberStyles.HexNumber);
                g = byte.Parse(hex.Substring(start + 2, 2), System.Globalization.NumberStyles.HexNumber);
                b = byte.Parse(hex.Substring(start + 4, 2), System.Globalization.NumberStyles.HexNumber);
            }
            catch
            { }
            return Color.FromArgb(a, r, g, b);
        }

        public static String GetCssFromColor(DesignerColor color)
        {
            String backgroundColorCSS = String.Empty;
            if (color == null)
            {
                return backgroundColorCSS;
            }
            // The ';' from GetRGBAColor closes the declaration, so "red" gives
            // "background-color:red;"; gradients, other types and null give an empty string.
            switch (color.Type)
            {
                case ThemeGradientType.SolidColor:
                    backgroundColorCSS = string.Format("background-color:{0};",GetRGBAColor(color.ColorName, color.Opacity));
                    break;
                case ThemeGradientType.LinearHorizontal:
                case ThemeGradientType.LinearDiagonalTopLeftToBottomRight:
                    break;

                default:
                    backgroundColorCSS = String.Empty;
                    break;
            }
            return backgroundColorCSS;
        }
    }
}
