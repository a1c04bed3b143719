/*
 * Converts colors between System.Drawing.Color, packed 32-bit ARGB values and strings. A static
 * table maps packed values to color names. GetColorFromString parses "#RRGGBB", "#AARRGGBB",
 * comma-separated decimal "R,G,B" or "A,R,G,B", or a name looked up in that table without regard
 * to case. GetStringFromColor goes the other way: it gives a table name when the packed value
 * matches one and hex otherwise. The one-argument overloads call the two-argument ones, and
 * ToColor and ToUInt32 are exact inverses, so a color survives a round trip through either string
 * form.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace ZalvoVia.Mvc.Host.Helpers {
    public static class ColorUtilities {

        /// <summary>
        /// Keys are packed ARGB values with alpha in the top byte, as ToColor reads them. Values
        /// are the names that GetColorFromString accepts and GetStringFromColor returns. Keys are
        /// unique, so each packed value has at most one name, and a color whose packed value is
        /// absent is formatted as hex.
        /// </summary>
        private static readonly Dictionary<uint, string> stockColors;

        /// <summary>
        /// Fills the table once, before any member is first used. Add throws on a repeated key, so
        /// a duplicate key added here would make the type fail to initialize.
        /// </summary>
        static ColorUtilities() {
            stockColors = new Dictionary<uint, string>();
            stockColors.Add(4293982463, "AliceBlue");
            stockColors.Add(4294634455, "AntiqueWhite");
            stockColors.Add(4278321151, "Aqua");
            stockColors.Add(4286578644, "Aquamarine");
            stockColors.Add(4293984255, "Azure");
            stockColors.Add(4294309340, "Beige");
            stockColors.Add(4294960324, "Bisque");
            stockColors.Add(4278190080, "Black");
            stockColors.Add(4294962125, "BlanchedAlmond");
            stockColors.Add(4278190335, "Blue");
            stockColors.Add(4287245282, "BlueViolet");
            stockColors.Add(4289014314, "Brown");
            stockColors.Add(4292786311, "BurlyWood");
            stockColors.Add(4284456608, "CadetBlue");
            stockColors.Add(4286578432, "Chartreuse");
            stockColors.Add(4291979550, "Chocolate");
            stockColors.Add(4294934352, "Coral");
            stockColors.Add(4284782061, "CornflowerBlue");
            stockColors.Add(4294965468, "Cornsilk");
            stockColors.Add(4292613180, "Crimson");
            stockColors.Add(4278255615, "Cyan");
            stockColors.Add(4278190219, "DarkBlue");
            stockColors.Add(4278225803, "DarkCyan");
            stockColors.Add(4290283019, "DarkGoldenrod");
            stockColors.Add(4289309097, "DarkGray");
            stockColors.Add(4278215680, "DarkGreen");
            stockColors.Add(4290623339, "DarkKhaki");
            stockColors.Add(4287299723, "DarkMagenta");
            stockColors.Add(4283788079, "DarkOliveGreen");
            stockColors.Add(4294937600, "DarkOrange");
            stockColors.Add(4288230092, "DarkOrchid");
            stockColors.Add(4287299584, "DarkRed");
            stockColors.Add(4293498490, "DarkSalmon");
            stockColors.Add(4287609999, "DarkSeaGreen");
            stockColors.Add(4282924427, "DarkSlateBlue");
            stockColors.Add(4281290575, "DarkSlateGray");
            stockColors.Add(4278243025, "DarkTurquoise");
            stockColors.Add(4287889619, "DarkViolet");
            stockColors.Add(4294907027, "DeepPink");
            stockColors.Add(4278239231, "DeepSkyBlue");
            stockColors.Add(4285098345, "DimGray");
            stockColors.Add(4280193279, "DodgerBlue");
            stockColors.Add(4289864226, "Firebrick");
            stockColors.Add(4294966000, "FloralWhite");
            stockColors.Add(4280453922, "ForestGreen");
            stockColors.Add(4294902271, "Fuchsia");
            stockColors.Add(4292664540, "Gainsboro");
            stockColors.Add(4294506751, "GhostWhite");
            stockColors.Add(4294956800, "Gold");
            stockColors.Add(4292519200, "Goldenrod");
            stockColors.Add(4286611584, "Gray");
            stockColors.Add(4278222848, "Green");
            stockColors.Add(4289593135, "GreenYellow");
            stockColors.Add(4293984240, "Honeydew");
            stockColors.Add(4294928820, "HotPink");
            stockColors.Add(4291648604, "IndianRed");
            stockColors.Add(4283105410, "Indigo");
            stockColors.Add(4294967280, "Ivory");
            stockColors.Add(4293977740, "Khaki");
            stockColors.Add(4293322490, "Lavender");
            stockColors.Add(4294963445, "LavenderBlush");
            stockColors.Add(4286381056, "LawnGreen");
            stockColors.Add(4294965965, "LemonChiffon");
            stockColors.Add(4289583334, "LightBlue");
            stockColors.Add(4293951616, "LightCoral");
            stockColors.Add(4292935679, "LightCyan");
            stockColors.Add(4294638290, "LightGoldenrodYellow");
            stockColors.Add(4292072403, "LightGray");
            stockColors.Add(4287688336, "LightGreen");
            stockColors.Add(4294948545, "LightPink");
            stockColors.Add(4294942842, "LightSalmon");
            stockColors.Add(4280332970, "LightSeaGreen");
            stockColors.Add(4287090426, "LightSkyBlue");
            stockColors.Add(4286023833, "LightSlateGray");
            stockColors.Add(4289774814, "LightSteelBlue");
            stockColors.Add(4294967264, "LightYellow");
            stockColors.Add(4278255360, "Lime");
            stockColors.Add(4281519410, "LimeGreen");
            stockColors.Add(4294635750, "Linen");
            stockColors.Add(4294902015, "Magenta");
            stockColors.Add(4286578688, "Maroon");
            stockColors.Add(4284927402, "MediumAquamarine");
            stockColors.Add(4278190285, "MediumBlue");
            stockColors.Add(4290401747, "MediumOrchid");
            stockColors.Add(4287852763, "MediumPurple");
            stockColors.Add(4282168177, "MediumSeaGreen");
            stockColors.Add(4286277870, "MediumSlateBlue");
            stockColors.Add(4278254234, "MediumSpringGreen");
            stockColors.Add(4282962380, "MediumTurquoise");
            stockColors.Add(4291237253, "MediumVioletRed");
            stockColors.Add(4279834992, "MidnightBlue");
            stockColors.Add(4294311930, "MintCream");
            stockColors.Add(4294960353, "MistyRose");
            stockColors.Add(4294960309, "Moccasin");
            stockColors.Add(4294958765, "NavajoWhite");
            stockColors.Add(4278190208, "Navy");
            stockColors.Add(4294833638, "OldLace");
            stockColors.Add(4286611456, "Olive");
            stockColors.Add(4285238819, "OliveDrab");
            stockColors.Add(4294944000, "Orange");
            stockColors.Add(4294919424, "OrangeRed");
            stockColors.Add(4292505814, "Orchid");
            stockColors.Add(4293847210, "PaleGoldenrod");
            stockColors.Add(4288215960, "PaleGreen");
            stockColors.Add(4289720046, "PaleTurquoise");
            stockColors.Add(4292571283, "PaleVioletRed");
            stockColors.Add(4294963157, "PapayaWhip");
            stockColors.Add(4294957753, "PeachPuff");
            stockColors.Add(4291659071, "Peru");
            stockColors.Add(4294951115, "Pink");
            stockColors.Add(4292714717, "Plum");
            stockColors.Add(4289781990, "PowderBlue");
            stockColors.Add(4286578816, "Purple");
            stockColors.Add(4294901760, "Red");
            stockColors.Add(4290547599, "RosyBrown");
            stockColors.Add(4282477025, "RoyalBlue");
            stockColors.Add(4287317267, "SaddleBrown");
            stockColors.Add(4294606962, "Salmon");
            stockColors.Add(4294222944, "SandyBrown");
            stockColors.Add(4281240407, "SeaGreen");
            stockColors.Add(4294964718, "SeaShell");
            stockColors.Add(4288696877, "Sienna");
            stockColors.Add(4290822336, "Silver");
            stockColors.Add(4287090411, "SkyBlue");
            stockColors.Add(4285160141, "SlateBlue");
            stockColors.Add(4285563024, "SlateGray");
            stockColors.Add(4294966010, "Snow");
            stockColors.Add(4278255487, "SpringGreen");
            stockColors.Add(4282811060, "SteelBlue");
            stockColors.Add(4291998860, "Tan");
            stockColors.Add(4278222976, "Teal");
            stockColors.Add(4292394968, "Thistle");
            stockColors.Add(4294927175, "Tomato");
            stockColors.Add(16777215, "Transparent");
            stockColors.Add(4282441936, "Turquoise");
            stockColors.Add(4293821166, "Violet");
            stockColors.Add(4294303411, "Wheat");
            stockColors.Add(4294967295, "White");
            stockColors.Add(4294309365, "WhiteSmoke");
            stockColors.Add(4294967040, "Yellow");
            stockColors.Add(4288335154, "YellowGreen");
        }

        /// <summary>
        /// Unpacks a value laid out as AARRGGBB by shifting it and truncating each result to a
        /// byte: 0xFF102030 gives A=255, R=16, G=32, B=48.
        /// </summary>
        public static Color ToColor(this uint value) {
            return Color.FromArgb((byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value);
        }

        /// <summary>
        /// Packs the four channels back into AARRGGBB, the inverse of ToColor: A=255, R=16, G=32,
        /// B=48 gives 0xFF102030. Shifts bind tighter than the ors, so no parentheses are needed.
        /// </summary>
        public static uint ToUInt32(this Color color) {
            return (uint)color.A << 24 | (uint)color.R << 16 | (uint)color.G << 8 | color.B;
        }

        /// <summary>
        /// Convenience overload for callers that do not need to tell a failed parse from a real
        /// transparent color.
        /// </summary>
        public static Color GetColorFromString(string color) {
            bool valid;
            return GetColorFromString(color, out valid);
        }

        /// <summary>
        /// On any input it cannot read, returns Color.Transparent and leaves valid false, so valid
        /// is the only way to tell a failure from a genuinely transparent result. A null string is
        /// treated as empty, which fails.
        /// </summary>
        public static Color GetColorFromString(string color, out bool valid) {
            valid = false;
            if (color == null) color = String.Empty;
            if (color.StartsWith("#")) {
                // A seven-character "#RRGGBB" gets an opaque alpha prefix, so "#102030" is read as
                // FF102030. A "#AARRGGBB" string passes through unchanged.
                if (color.Length == 7) color = "#FF" + color.Substring(1);
                uint value;
                // Hex parse of the text after "#". Text that is empty, is not hex, or is too long
                // for a uint fails here.
                if (!uint.TryParse(color.Substring(1), System.Globalization.NumberStyles.HexNumber, null, out value)) {
                    return Color.Transparent;
                }
                valid = true;
                return value.ToColor();
            }
            else {
                if (color.Length > 0) {
                    // A leading digit selects the comma-separated decimal form.
                    if (char.IsDigit(color[0])) {
                        // All channels start at 255, so a three-part string yields an opaque
                        // color.
                        byte a = 255, r = 255, g = 255, b = 255;
                        var parts = color.Split(',');
                        if (parts != null) {
                            // With four parts, the first is alpha and is dropped before the common
                            // three-part check. "128, 16, 32, 48" gives A=128, R=16, G=32, B=48,
                            // while "16,32,48" gives A=255. Parts are trimmed, so spaces around
                            // the commas are allowed.
                            if (parts.Length == 4) {
                                if (!byte.TryParse(parts[0].Trim(), out a)) return Color.Transparent;
                                parts = parts.Skip(1).ToArray();
                            }
                            else a = 255;
                            // Gives Transparent if the remaining part count is not three or if any
                            // part is not a number in 0 to 255; "256,0,0" fails at the byte parse.
                            if (parts.Length != 3 || !byte.TryParse(parts[0].Trim(), out r) || !byte.TryParse(parts[1].Trim(), out g) || !byte.TryParse(parts[2].Trim(), out b)) {
                                return Color.Transparent;
                            }
                        }
                        valid = true;
                        return Color.FromArgb(a, r, g, b);
                    }
                    else if (char.IsLetter(color[0])) {
                        // Searches the table by name, ignoring case, so "aliceblue" finds
                        // "AliceBlue". When nothing matches, FirstOrDefault yields a default pair
                        // whose Value is null, and that fails the check below.
                        var result = stockColors.FirstOrDefault(p => string.Equals(p.Value, color, StringComparison.InvariantCultureIgnoreCase));
                        if (string.Equals(result.Value, color, StringComparison.InvariantCultureIgnoreCase)) {
                            valid = true;
                            return result.Key.ToColor();
                        }
                    }
                }
                // Reached by an unmatched name, by an empty string, or by text that starts with
                // anything other than "#", a digit or a letter, such as a leading space.
                return Color.Transparent; // not found
            }
        }

        public static string GetStringFromColor(Color color) {
            return GetStringFromColor(color, false);
        }

        /// <summary>
        /// Unless forceHex is set, a color that matches a table key in all four channels, alpha
        /// included, returns that key's name. A color that differs in any channel falls through to
        /// hex.
        /// </summary>
        public static string GetStringFromColor(Color color, bool forceHex) {
            if (!forceHex) {
                var value = color.ToUInt32();
                if (stockColors.ContainsKey(value)) return stockColors[value];
            }
            // Always "#" plus eight uppercase hex digits with alpha first: "#FF102030" for A=255,
            // R=16, G=32, B=48. GetColorFromString reads this back to the same color.
            return string.Format("#{0:X2}{1:X2}{2:X2}{3:X2}", color.A, color.R, color.G, color.B);
        }
    }
}
