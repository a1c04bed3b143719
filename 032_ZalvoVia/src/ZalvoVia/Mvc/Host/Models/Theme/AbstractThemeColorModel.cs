/*
 * Resolves theme colors to CSS text. A color is either a literal or a "{StaticResource Name}"
 * reference looked up in the theme's color list. GetRgbaFromColor gives "rgba(r, g, b, a)" text,
 * and GetArgbFromColor gives "#AARRGGBB" hex. On Internet Explorer, the hex form drops the alpha
 * to "#RRGGBB". ToString picks hex for Internet Explorer requests and rgba otherwise. Subclasses
 * supply the raw color as a function, so it is read again on every call.
 */
using System;
using System.Linq;
using System.Web;
using TorveNor.ServiceLayer.Services.Theme;

namespace ZalvoVia.Mvc.Host.Models.Theme
{
    public abstract class AbstractThemeColorModel
    {
        /// <summary>
        /// Read on every access to Color, so a change in what it returns shows up without building
        /// a new model.
        /// </summary>
        protected Func<string> _colorFunc;
        protected ThemeData _themeData;

        public static string GetRgbaFromColor(string color, ThemeData themeData)
        {
            if (color.StartsWith("{StaticResource "))
            {
                // Cuts the 16-character "{StaticResource " prefix and the closing brace:
                // "{StaticResource Accent}" (23 characters) gives Substring(16, 6), which is
                // "Accent".
                var colorName = color.Substring(16, color.Length - 1 - 16);
                var colorFromName = themeData.Colors.FirstOrDefault(c => string.Equals(c.Name, colorName));
                if (colorFromName != null)
                    return HtmlColorToRgba(colorFromName.Color);
            }
            else
            {
                return HtmlColorToRgba(color);
            }

            // An unknown resource name returns opaque black, with a CSS comment naming the input
            // color.
            return "rgba(0, 0, 0, 1) /*fallback color because color is " + color + " */";
        }

        public static string GetArgbFromColor(string color, ThemeData themeData)
        {
            var result = string.Empty;
            // Literal hex is passed through as it is; a resource name becomes the theme color's
            // stored text.
            if (color.StartsWith("#"))
            {
                result = color;
            }
            else if (color.StartsWith("{StaticResource "))
            {
                var colorName = color.Substring(16, color.Length - 1 - 16);
                var colorFromName = themeData.Colors.FirstOrDefault(c => string.Equals(c.Name, colorName));
                if (colorFromName != null)
                    result = colorFromName.Color;
            }
            // Anything still unresolved is treated as a known color name such as "Red", which
            // becomes "#FF" plus the RGB hex, for example "#FFFF0000".
            if (string.IsNullOrEmpty(result))
            {
                try
                {
                    var systemColor = System.Drawing.Color.FromName(color);
                    result = "#FF" + systemColor.R.ToString("X2") + systemColor.G.ToString("X2") + systemColor.B.ToString("X2");
                }
                catch (Exception)
                {

                }
            }

            var isWrongBrowser = TorveNor.ServiceLayer.Utilities.DecisionsApplicationContext.Current != null && RalroRel.Helpers.HttpContextExtension.IsIEBrowser(TorveNor.ServiceLayer.Utilities.DecisionsApplicationContext.Current.Request);
            // For Internet Explorer, text longer than 7 characters loses its "#AA" alpha prefix:
            // "#FF112233" becomes "#112233". An empty result becomes "#FF000000".
            var conv = isWrongBrowser && result.Length > 7
                        ? string.Format("#{0}", result.Substring(3))
                        : string.IsNullOrEmpty(result) ? "#FF000000" : result;
            return conv;
        }

        internal static string HtmlColorToRgba(string color)
        {
            var sysColor = System.Drawing.ColorTranslator.FromHtml(color);
            // Invariant culture keeps a dot as the decimal separator in the alpha, which is A/255,
            // so A = 255 gives 1.
            return string.Format(System.Globalization.CultureInfo.InvariantCulture, "rgba({0}, {1}, {2}, {3})"
                            , sysColor.R, sysColor.G, sysColor.B, (decimal)sysColor.A / 255.0m);
        }

        public string Color
        {
            get { return _colorFunc(); }
        }

        protected AbstractThemeColorModel(Func<string> colorFunc, ThemeData themeData)
        {
            if (colorFunc == null) throw new ArgumentNullException("colorFunc");
            if (themeData == null) throw new ArgumentNullException("themeData");

            _colorFunc = colorFunc;
            _themeData = themeData;
        }

        public override string ToString()
        {
            var isWrongBrowser = TorveNor.ServiceLayer.Utilities.DecisionsApplicationContext.Current != null && RalroRel.Helpers.HttpContextExtension.IsIEBrowser(TorveNor.ServiceLayer.Utilities.DecisionsApplicationContext.Current.Request);
            return isWrongBrowser
                        ? GetArgbFromColor(Color, _themeData)
                        : GetRgbaFromColor(Color, _themeData);
            
        }

        /// <summary>
        /// Passing true forces the hex form whatever the browser; passing false behaves like
        /// ToString().
        /// </summary>
        public string ToString(bool hex)
        {
            if (hex)
                return GetArgbFromColor(Color, _themeData);
            return ToString();
        }
    }
}
