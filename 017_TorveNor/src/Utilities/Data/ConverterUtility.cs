using System;
using System.Drawing;
using System.Globalization;
using System.Text.RegularExpressions;

namespace TorveNor.Utilities.Data
{
    /// <summary>
    /// Turns the color names the designers store (a known color name, "#RGB", "#RRGGBB",
    /// "#AARRGGBB", "rgb(r, g, b)" or "rgba(r, g, b, a)") into colors for documents.
    /// </summary>
    public static class ConverterUtility
    {
        /// <summary>
        /// Empty when the name is empty or not a color.
        /// </summary>
        public static Color ConvertToForeColor(string colorName)
        {
            if (string.IsNullOrWhiteSpace(colorName))
                return Color.Empty;
            string name = colorName.Trim();

            if (name.StartsWith("#"))
            {
                string hex = name.Substring(1);
                if (hex.Length == 3)
                    hex = string.Concat(hex[0], hex[0], hex[1], hex[1], hex[2], hex[2]);
                if (hex.Length == 6)
                    hex = "FF" + hex;
                uint argb;
                if (hex.Length == 8 && uint.TryParse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out argb))
                    return Color.FromArgb(unchecked((int)argb));
                return Color.Empty;
            }

            if (name.StartsWith("rgb", StringComparison.OrdinalIgnoreCase))
            {
                string[] parts = Regex.Replace(name, "[rgba\\( )]", "", RegexOptions.IgnoreCase).Split(',');
                if (parts.Length < 3)
                    return Color.Empty;
                int alpha = 255;
                double opacity;
                if (parts.Length > 3 && double.TryParse(parts[3], NumberStyles.Float, CultureInfo.InvariantCulture, out opacity))
                    alpha = (int)Math.Round(Math.Max(0, Math.Min(1, opacity)) * 255);
                return Color.FromArgb(alpha, int.Parse(parts[0], CultureInfo.InvariantCulture), int.Parse(parts[1], CultureInfo.InvariantCulture), int.Parse(parts[2], CultureInfo.InvariantCulture));
            }

            Color known = Color.FromName(name);
            return known.IsKnownColor ? known : Color.Empty;
        }
    }
}
