/*
 * Brings CSS values read from different browsers into one form so tests can compare them.
 * Converters form a chain: each one handles the property or value it knows, passes anything else
 * to next, and the last one returns the value unchanged. A handled value is returned at once and
 * goes no further down the chain. CssConvertorFactory builds one chain per browser name, and each
 * of its chains ends with ColorConvertor, which rewrites color properties into rgba(r, g, b, a)
 * form.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace JaltaTec.UnitTests.Web.Utils
{
    public abstract class BaseCssConvertor
    {
        /// <summary>
        /// Null at the end of a chain; each Convert checks for null and then returns the value as
        /// given.
        /// </summary>
        protected BaseCssConvertor next;

        protected BaseCssConvertor()
        {
        }

        protected BaseCssConvertor(BaseCssConvertor next)
        {
            this.next = next;
        }

        public abstract string Convert(string cssProperty, string value);
    }

    public abstract class BaseValueConvertor : BaseCssConvertor
    {
        protected BaseValueConvertor(BaseCssConvertor next)
            : base(next)
        {
        }

        protected BaseValueConvertor()
        {
        }

        /// <summary>
        /// Looked up by the whole value string, whatever the property is.
        /// </summary>
        public abstract Dictionary<string, string> ValueMap { get; }

        public override string Convert(string cssProperty, string value)
        {
            // With Chrome, font-weight "bold" becomes "700" and stops here, while "normal" misses
            // the map and goes to next.
            if (ValueMap.ContainsKey(value))
            {
                return ValueMap[value];
            }

            if (next != null)
            {
                return next.Convert(cssProperty, value);
            }

            return value;
        }
    }

    public class ChromeValueConvertor : BaseValueConvertor
    {
        public ChromeValueConvertor()
        {
        }

        public ChromeValueConvertor(BaseCssConvertor next)
            : base(next)
        {
        }

        public override Dictionary<string, string> ValueMap => new Dictionary<string, string>
        {
            {"bold", "700"},
            {"rgba(0, 0, 0, 0)", "rgba(255, 255, 255, 0)"}
        };
    }

    public class FirefoxValueConvertor : BaseValueConvertor
    {
        public FirefoxValueConvertor()
        {
        }

        public FirefoxValueConvertor(BaseCssConvertor next)
            : base(next)
        {
        }

        /// <summary>
        /// Empty, so Firefox values always pass straight to the next converter.
        /// </summary>
        public override Dictionary<string, string> ValueMap => new Dictionary<string, string>();
    }

    public class InternetExplorerValueConvertor : BaseValueConvertor
    {
        public InternetExplorerValueConvertor()
        {
        }

        public InternetExplorerValueConvertor(BaseCssConvertor next)
            : base(next)
        {
        }

        /// <summary>
        /// "medium" becomes "2px" for any property, not only border widths.
        /// </summary>
        public override Dictionary<string, string> ValueMap => new Dictionary<string, string> { { "medium", "2px" } };
    }

    public class ColorConvertor : BaseCssConvertor
    {
        public ColorConvertor()
        {
        }

        /// <summary>
        /// Protected, so the factory can only build ColorConvertor without a successor, which keeps
        /// it at the end of each chain.
        /// </summary>
        protected ColorConvertor(BaseCssConvertor next)
            : base(next)
        {
        }

        public override string Convert(string cssProperty, string value)
        {
            // Substring match, so "color", "background-color" and "border-top-color" are all
            // handled here and never passed on.
            if (cssProperty.Contains("color"))
            {
                // Already in the target form.
                if (value.StartsWith("rgba"))
                {
                    return value;
                }

                Color c;

                if (value.StartsWith("#"))
                {
                    // "#ff0000" gives alpha 255, so the result is "rgba(255, 0, 0, 255)".
                    c = ColorTranslator.FromHtml(value);
                }
                else if (value.StartsWith("rgb"))
                {
                    // For "rgb(12, 34, 56)", Substring(4, Length - 5) removes "rgb(" and ")",
                    // leaving "12, 34, 56"; int.Parse accepts the leading spaces, giving rgba(12,
                    // 34, 56, 255).
                    var numbers = value.Substring(4, value.Length - 5).Split(',').Select(t => int.Parse(t.Trim('"'))).ToArray();
                    c = Color.FromArgb(numbers[0], numbers[1], numbers[2]);
                }
                else
                {
                    // For a name that is not a known color, FromName gives all-zero components, so
                    // the result is "rgba(0, 0, 0, 0)".
                    c = Color.FromName(value);
                }

                // Alpha is printed on the 0-255 byte scale, not CSS's 0-1 scale, so opaque colors
                // end in 255.
                return $"rgba({c.R}, {c.G}, {c.B}, {c.A})";
            }

            if (next != null)
            {
                return next.Convert(cssProperty, value);
            }

            return value;
        }
    }

    public abstract class TextDecorationConverter : BaseCssConvertor
    {
        protected TextDecorationConverter()
        {
        }

        protected TextDecorationConverter(BaseCssConvertor next)
            : base(next)
        {
        }

        public abstract string ConvertValue(string value);

        public override string Convert(string cssProperty, string value)
        {
            // Exact match only, so a property such as "text-decoration-line" passes to next.
            if (cssProperty == "text-decoration")
            {
                return ConvertValue(value);
            }

            if (next != null)
            {
                return next.Convert(cssProperty, value);
            }

            return value;
        }
    }

    public class ChromeTextDecorationConverter : TextDecorationConverter
    {
        public ChromeTextDecorationConverter()
        {
        }

        public ChromeTextDecorationConverter(BaseCssConvertor next)
            : base(next)
        {
        }

        public override string ConvertValue(string value)
        {
            if (!string.IsNullOrEmpty(value))
            {
                // Keeps only the first space-separated word; "underline solid rgb(0, 0, 0)"
                // becomes "underline".
                return value.Split(' ').First();
            }

            return value;
        }
    }

    public class CssConvertorFactory
    {
        public static BaseCssConvertor GetConvertor(string capablity)
        {
            switch (capablity)
            {
                case "chrome":
                    // Order matters: a value-map hit returns before the text-decoration and color
                    // steps run.
                    return new ChromeValueConvertor(new ChromeTextDecorationConverter(new ColorConvertor()));
                case "firefox":
                    return new FirefoxValueConvertor(new ColorConvertor());
                case "internet explorer":
                    return new InternetExplorerValueConvertor(new ColorConvertor());
                default:
                    // Any browser name other than the three cases throws, so CssHelper fails for
                    // such a browser whenever the value is not empty.
                    throw new Exception("Convertor not defined for capablity:" + capablity);
            }
        }
    }
}
