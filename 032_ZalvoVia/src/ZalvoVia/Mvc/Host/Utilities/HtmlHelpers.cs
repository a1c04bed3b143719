using System.Collections.Generic;
using System.Globalization;
using System.Web.Mvc;
using System.Dynamic;

namespace ZalvoVia.Mvc.Host.Utilities
{
    public static class HtmlHelpers
    {
        /// <summary>
        /// Converts an 8-digit ARGB hex value (uppercase) to a 6-digit RGB hex value (uppercase).
        /// </summary>
        /// <param name="argbHexString">A hex string in the format "#AARRGGBB"</param>
        /// <returns>An MvcHtmlString with the value "RRGGBB"</returns>
        public static MvcHtmlString ArgbHexToRgbHex(string argbHexString)
        {
            // Parses "#80FF0000" as 0x80FF0000. Values with alpha 0x80 or above are too large for
            // int.Parse into a signed int and throw OverflowException.
            var colorInt = int.Parse(argbHexString.Replace("#", ""), System.Globalization.NumberStyles.HexNumber);
            // Masking with 0xffffff drops the alpha byte, leaving "FF0000" with no "#".
            return MvcHtmlString.Create((colorInt & 0xffffff).ToString("X6"));
        }

        /// <summary>
        /// The attribute conversion replaces underscores in property names with hyphens, so new {
        /// data_id = 1 } gives the member "data-id".
        /// </summary>
        public static ExpandoObject ToExpando(object anonymousObject)
        {
            IDictionary<string, object> anonymousDictionary = HtmlHelper.AnonymousObjectToHtmlAttributes(anonymousObject);
            IDictionary<string, object> expando = new ExpandoObject();
            foreach (var item in anonymousDictionary)
                expando.Add(item);
            return (ExpandoObject)expando;
        }
    }
}
