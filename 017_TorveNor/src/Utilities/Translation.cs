/*
 * Translation hooks that currently pass text through unchanged, so every caller, including the
 * validation rules, gets its input back as it was, and null comes back as null.
 */
using System.Web;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.Utilities
{
    public static class Translation
    {
        /// <summary>
        /// This is just the string as passed in until we implement the new translation system
        /// </summary>
        public static string TranslateText(string value)
        {
            return value;
        }

        /// <summary>
        /// This is just the string as passed in until we implement the new translation system
        /// </summary>
        public static string Translate(this string value)
        {
            // The extension form, so "text".Translate() and Translation.TranslateText("text") give
            // the same result.
            return TranslateText(value);
        }

    }

}
