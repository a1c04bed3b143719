/*
 * Converts WPF colors to and from text, and turns theme colors and gradients into designer colors
 * and gradient stops. A static table pairs packed 32-bit ARGB values with color names. ToColor and
 * ToUInt32 pack and unpack those values. GetColorFromString reads names, hex strings and comma
 * lists, and GetStringFromColor writes a name when the exact value is in the table or hex
 * otherwise. ToGradientStop sends a designer gradient's color string back through the same parser,
 * so theme data written with these names or hex forms comes back as real colors.
 */
using TorveNor.ServiceLayer.Services.Theme;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;

namespace NorbeTix.UI.Utilities
{
    public static class ColorUtilities
    {
        /// <summary>
        /// Keys use the same packing as ToUInt32 (alpha in the top byte, then red, green, blue), so
        /// lookups by ToUInt32 and conversions by ToColor agree with the table. It is searched by
        /// name when parsing and by value when formatting.
        /// </summary>
        private static readonly Dictionary<uint, string> stockColors;

        /// <summary>
        /// Runs once, before the first use of any member, so the table is always filled when a
        /// parse or format needs it. Dictionary.Add throws on a repeated key, which would make the
        /// class unusable, so each value must appear only once.
        /// </summary>
        static ColorUtilities()
        {
            stockColors = new Dictionary<uint, string>();
            stockColors.Add(4293982463u, "AliceBlue");
            stockColors.Add(4294634455u, "AntiqueWhite");
            stockColors.Add(4278321151u, "Aqua");
            stockColors.Add(4286578644u, "Aquamarine");
            stockColors.Add(4293984255u, "Azure");
            stockColors.Add(4294309340u, "Beige");
            stockColors.Add(4294960324u, "Bisque");
            stockColors.Add(4278190080u, "Black");
            stockColors.Add(4294962125u, "BlanchedAlmond");
            stockColors.Add(4278190335u, "Blue");
            stockColors.Add(4287245282u, "BlueViolet");
            stockColors.Add(4289014314u, "Brown");
            stockColors.Add(4292786311u, "BurlyWood");
            stockColors.Add(4284456608u, "CadetBlue");
            stockColors.Add(4286578432u, "Chartreuse");
            stockColors.Add(4291979550u, "Chocolate");
            stockColors.Add(4294934352u, "Coral");
            stockColors.Add(4284782061u, "CornflowerBlue");
            stockColors.Add(4294965468u, "Cornsilk");
            stockColors.Add(4292613180u, "Crimson");
            stockColors.Add(4278255615u, "Cyan");
            stockColors.Add(4278190219u, "DarkBlue");
            stockColors.Add(4278225803u, "DarkCyan");
            stockColors.Add(4290283019u, "DarkGoldenrod");
            stockColors.Add(4289309097u, "DarkGray");
            stockColors.Add(4278215680u, "DarkGreen");
            stockColors.Add(4290623339u, "DarkKhaki");
            stockColors.Add(4287299723u, "DarkMagenta");
            stockColors.Add(4283788079u, "DarkOliveGreen");
            stockColors.Add(4294937600u, "DarkOrange");
            stockColors.Add(4288230092u, "DarkOrchid");
            stockColors.Add(4287299584u, "DarkRed");
            stockColors.Add(4293498490u, "DarkSalmon");
            stockColors.Add(4287609999u, "DarkSeaGreen");
            stockColors.Add(4282924427u, "DarkSlateBlue");
            stockColors.Add(4281290575u, "DarkSlateGray");
            stockColors.Add(4278243025u, "DarkTurquoise");
            stockColors.Add(4287889619u, "DarkViolet");
            stockColors.Add(4294907027u, "DeepPink");
            stockColors.Add(4278239231u, "DeepSkyBlue");
            stockColors.Add(4285098345u, "DimGray");
            stockColors.Add(4280193279u, "DodgerBlue");
            stockColors.Add(4289864226u, "Firebrick");
            stockColors.Add(4294966000u, "FloralWhite");
            stockColors.Add(4280453922u, "ForestGreen");
            stockColors.Add(4294902271u, "Fuchsia");
            stockColors.Add(4292664540u, "Gainsboro");
            stockColors.Add(4294506751u, "GhostWhite");
            stockColors.Add(4294956800u, "Gold");
            stockColors.Add(4292519200u, "Goldenrod");
            stockColors.Add(4286611584u, "Gray");
            stockColors.Add(4278222848u, "Green");
            stockColors.Add(4289593135u, "GreenYellow");
            stockColors.Add(4293984240u, "Honeydew");
            stockColors.Add(4294928820u, "HotPink");
            stockColors.Add(4291648604u, "IndianRed");
            stockColors.Add(4283105410u, "Indigo");
            stockColors.Add(4294967280u, "Ivory");
            stockColors.Add(4293977740u, "Khaki");
            stockColors.Add(4293322490u, "Lavender");
            stockColors.Add(4294963445u, "LavenderBlush");
            stockColors.Add(4286381056u, "LawnGreen");
            stockColors.Add(4294965965u, "LemonChiffon");
            stockColors.Add(4289583334u, "LightBlue");
            stockColors.Add(4293951616u, "LightCoral");
            stockColors.Add(4292935679u, "LightCyan");
            stockColors.Add(4294638290u, "LightGoldenrodYellow");
            stockColors.Add(4292072403u, "LightGray");
            stockColors.Add(4287688336u, "LightGreen");
            stockColors.Add(4294948545u, "LightPink");
            stockColors.Add(4294942842u, "LightSalmon");
            stockColors.Add(4280332970u, "LightSeaGreen");
            stockColors.Add(4287090426u, "LightSkyBlue");
            stockColors.Add(4286023833u, "LightSlateGray");
            stockColors.Add(4289774814u, "LightSteelBlue");
            stockColors.Add(4294967264u, "LightYellow");
            stockColors.Add(4278255360u, "Lime");
            stockColors.Add(4281519410u, "LimeGreen");
            stockColors.Add(4294635750u, "Linen");
            stockColors.Add(4294902015u, "Magenta");
            stockColors.Add(4286578688u, "Maroon");
            stockColors.Add(4284927402u, "MediumAquamarine");
            stockColors.Add(4278190285u, "MediumBlue");
            stockColors.Add(4290401747u, "MediumOrchid");
            stockColors.Add(4287852763u, "MediumPurple");
            stockColors.Add(4282168177u, "MediumSeaGreen");
            stockColors.Add(4286277870u, "MediumSlateBlue");
            stockColors.Add(4278254234u, "MediumSpringGreen");
            stockColors.Add(4282962380u, "MediumTurquoise");
            stockColors.Add(4291237253u, "MediumVioletRed");
            stockColors.Add(4279834992u, "MidnightBlue");
            stockColors.Add(4294311930u, "MintCream");
            stockColors.Add(4294960353u, "MistyRose");
            stockColors.Add(4294960309u, "Moccasin");
            stockColors.Add(4294958765u, "NavajoWhite");
            stockColors.Add(4278190208u, "Navy");
            stockColors.Add(4294833638u, "OldLace");
            stockColors.Add(4286611456u, "Olive");
            stockColors.Add(4285238819u, "OliveDrab");
            stockColors.Add(4294944000u, "Orange");
            stockColors.Add(4294919424u, "OrangeRed");
            stockColors.Add(4292505814u, "Orchid");
            stockColors.Add(4293847210u, "PaleGoldenrod");
            stockColors.Add(4288215960u, "PaleGreen");
            stockColors.Add(4289720046u, "PaleTurquoise");
            stockColors.Add(4292571283u, "PaleVioletRed");
            stockColors.Add(4294963157u, "PapayaWhip");
            stockColors.Add(4294957753u, "PeachPuff");
            stockColors.Add(4291659071u, "Peru");
            stockColors.Add(4294951115u, "Pink");
            stockColors.Add(4292714717u, "Plum");
            stockColors.Add(4289781990u, "PowderBlue");
            stockColors.Add(4286578816u, "Purple");
            stockColors.Add(4294901760u, "Red");
            stockColors.Add(4290547599u, "RosyBrown");
            stockColors.Add(4282477025u, "RoyalBlue");
            stockColors.Add(4287317267u, "SaddleBrown");
            stockColors.Add(4294606962u, "Salmon");
            stockColors.Add(4294222944u, "SandyBrown");
            stockColors.Add(4281240407u, "SeaGreen");
            stockColors.Add(4294964718u, "SeaShell");
            stockColors.Add(4288696877u, "Sienna");
            stockColors.Add(4290822336u, "Silver");
            stockColors.Add(4287090411u, "SkyBlue");
            stockColors.Add(4285160141u, "SlateBlue");
            stockColors.Add(4285563024u, "SlateGray");
            stockColors.Add(4294966010u, "Snow");
            stockColors.Add(4278255487u, "SpringGreen");
            stockColors.Add(4282811060u, "SteelBlue");
            stockColors.Add(4291998860u, "Tan");
            stockColors.Add(4278222976u, "Teal");
            stockColors.Add(4292394968u, "Thistle");
            stockColors.Add(4294927175u, "Tomato");
            stockColors.Add(16777215u, "Transparent");
            stockColors.Add(4282441936u, "Turquoise");
            stockColors.Add(4293821166u, "Violet");
            stockColors.Add(4294303411u, "Wheat");
            stockColors.Add(uint.MaxValue, "White");
            stockColors.Add(4294309365u, "WhiteSmoke");
            stockColors.Add(4294967040u, "Yellow");
            stockColors.Add(4288335154u, "YellowGreen");
        }

        /// <summary>
        /// Each shift moves one byte to the bottom, and the byte cast drops everything above it.
        /// For example, 0x80FF0000 gives A=128, R=255, G=0, B=0.
        /// </summary>
        public static Color ToColor(this uint value)
        {
            return Color.FromArgb((byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value);
        }

        /// <summary>
        /// This is the inverse of ToColor: each channel is widened to uint before shifting so the
        /// alpha byte can reach the top bits without going through a signed int.
        /// </summary>
        public static uint ToUInt32(this Color color)
        {
            return (uint)color.A << 24 | (uint)color.R << 16 | (uint)color.G << 8 | color.B;
        }

        public static Color GetContrastColor(this Color color)
        {
            // Perceived brightness is the weighted sum (299R + 587G + 114B) / 1000, so all three
            // channels count. A brightness above 127 gives Black, otherwise White.
            uint totalComponent = (uint)(color.R * 299 + color.G * 587 + color.B * 114) / 1000;
            // For example, R=G=B=128 gives 128000 / 1000 = 128, which is above 127, so the result
            // is Black. The largest possible sum, 255000, fits in an int before the cast.
            return totalComponent > 127 ? Colors.Black : Colors.White;
        }

        /// <summary>
        /// This overload is for callers that do not need to tell a failed parse from a real
        /// Transparent, because both return Colors.Transparent here.
        /// </summary>
        public static Color GetColorFromString(string color)
        {
            bool valid;
            return GetColorFromString(color, out valid);
        }

        /// <summary>
        /// Every failure returns Colors.Transparent with valid false. Because the table also holds
        /// "Transparent", only the flag tells a failed parse from a parse of that name.
        /// </summary>
        public static Color GetColorFromString(string color, out bool valid)
        {
            valid = false;
            // Treating null as empty sends it past every branch to the Transparent result instead
            // of throwing on StartsWith.
            if (color == null) color = string.Empty;

            if (color.StartsWith("#"))
            {
                // A six-digit hex string gets an opaque alpha: "#1E90FF" becomes "#FF1E90FF".
                // Other lengths are parsed as given, so eight digits carry their own alpha and
                // shorter strings leave the upper bytes zero.
                if (color.Length == 7)
                    color = "#FF" + color.Substring(1);
                uint number;
                // More than eight hex digits overflow uint, so TryParse fails and the result is
                // Transparent.
                if (!uint.TryParse(color.Substring(1), System.Globalization.NumberStyles.HexNumber, null, out number))
                    return Colors.Transparent;
                valid = true;
                return number.ToColor();
            }

            if (color.Length > 0)
            {
                // A leading digit selects the comma form, "R,G,B" or "A,R,G,B". For example,
                // "128,255,0,0" gives a half-transparent red, and "255,0,0" gives an opaque red.
                if (char.IsDigit(color[0]))
                {
                    byte a = 255, r = 255, g = 255, b = 255;
                    var parts = color.Split(',');
                    if (parts != null)
                    {
                        // With four parts, the first is alpha and is removed so the remaining
                        // three line up with the three-part case.
                        if (parts.Length == 4)
                        {
                            if (!(byte.TryParse(parts[0].Trim(), out a)))
                                return Colors.Transparent;
                            parts = parts.Skip(1).ToArray();
                        }
                        else
                            a = 255;
                        // Any wrong part count, or any part outside 0–255 or not a number, fails
                        // byte.TryParse and ends the parse as Transparent. Spaces around the parts
                        // are trimmed first.
                        if (parts.Length != 3 || !(byte.TryParse(parts[0].Trim(), out r) && byte.TryParse(parts[1].Trim(), out g) && byte.TryParse(parts[2].Trim(), out b)))
                        {
                            return Colors.Transparent;
                        }
                    }

                    valid = true;
                    return Color.FromArgb(a, r, g, b);
                }
                if (char.IsLetter(color[0]))
                {
                    // This is a linear, case-insensitive search by name, so "navy" matches "Navy".
                    // When nothing matches, FirstOrDefault returns a default pair whose Value is
                    // null.
                    var test = stockColors.FirstOrDefault(p => string.Equals(p.Value, color, StringComparison.InvariantCultureIgnoreCase));
                    // This second comparison tells a real match from the default pair, since a
                    // null Value never equals a non-empty name.
                    if (string.Equals(test.Value, color, StringComparison.InvariantCultureIgnoreCase))
                    {
                        valid = true;
                        return test.Key.ToColor();
                    }
                }
            }
            return Colors.Transparent;
        }

        public static string GetStringFromColor(Color color)
        {
            return GetStringFromColor(color, false);
        }

        /// <summary>
        /// A name is written only for an exact ARGB match, so a named color with a different alpha
        /// falls through to hex. With forceHex set, the table is skipped entirely.
        /// </summary>
        public static string GetStringFromColor(Color color, bool forceHex)
        {
            if (!forceHex)
            {
                var t = color.ToUInt32();
                if (stockColors.ContainsKey(t))
                    return stockColors[t];
            }
            // The output is always "#AARRGGBB" with eight digits, which GetColorFromString reads
            // back without the six-digit alpha padding.
            return string.Format("#{0:X2}{1:X2}{2:X2}{3:X2}", color.A, color.R, color.G, color.B);
        }

        /// <summary>
        /// Builds the brush by handing the whole designer color to
        /// DesignerColorUtilities.ConvertToBrush.
        /// </summary>
        public static Brush GetBrush(this DesignerColor color)
        {
            return DesignerColorUtilities.ConvertToBrush(color);
        }

        /// <summary>
        /// A theme color always becomes a fully opaque solid designer color that carries the
        /// theme's color string unchanged.
        /// </summary>
        public static DesignerColor ToDesignerColor(this ThemeColor themeColor)
        {
            DesignerColor desColor = new DesignerColor
            {
                Type = ThemeGradientType.SolidColor,
                Opacity = 1.0,
                ColorName = themeColor.Color,
            };
            return desColor;
        }

        /// <summary>
        /// The gradient type is copied as is. Solid types get a color name, linear types get a
        /// direction and stops, and any other type leaves both unset, with only the type and
        /// opacity filled in.
        /// </summary>
        public static DesignerColor ToDesignerColor(this ThemeGradient themeGradient)
        {
            DesignerColor desColor = new DesignerColor();
            desColor.Type = themeGradient.GradientType;
            desColor.Opacity = 1.0;

            if (desColor.Type == ThemeGradientType.SolidColor)
            {
                desColor.ColorName = themeGradient.Color;
            }

            if (desColor.Type == ThemeGradientType.LinearGradient)
            {
                // The direction comes from the theme's start and end points.
                desColor.GradientDirection = DesignerColorUtilities.FromPoints(themeGradient.StartPoint, themeGradient.EndPoint);
                List<DesignerGradient> desGradients = new List<DesignerGradient>();
                // The breaks are copied in their original order, each keeping its color string and
                // offset.
                foreach(ThemeGradientBreak thGradients in themeGradient.Gradients)
                {
                    desGradients.Add(new DesignerGradient() { Color = thGradients.Color, Offset = thGradients.Offset });
                }

                desColor.GradientDefinition = desGradients.ToArray();    
            }

            return desColor;
        }


        /// <summary>
        /// The color string goes through GetColorFromString and the validity flag is discarded, so
        /// unreadable text silently becomes a transparent stop at the given offset.
        /// </summary>
        public static GradientStop ToGradientStop(this DesignerGradient gradient)
        {
            GradientStop gs = new GradientStop() { Color = ColorUtilities.GetColorFromString(gradient.Color), Offset = gradient.Offset };
            return gs;
        }

    }
}
