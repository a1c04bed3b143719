/*
 * Pass-through translation: both the method and the string extension return their input unchanged,
 * null included.
 */
using Newtonsoft.Json;

namespace TorveNor.Utilities
{
    public static class Translation
    {
        public static string TranslateText(string value)
        {
            return value;
        }
        public static string Translate(this string value)
        {
            return TranslateText(value);
        }

    }
}
