namespace TorveNor.Utilities
{
    public static class Translation
    {
        /// <summary>
        /// Hook for every user-facing string; returns its input unchanged, null included.
        /// </summary>
        public static string TranslateText(string value) { return value; } // for the time being we don't do any translation
        
        public static string Translate(this string value)
        {
            return Translation.TranslateText(value);
        }
    }
}
