/*
 * Checks key presence before indexing, so an absent option yields false instead of throwing.
 */
using System.Collections.Generic;

namespace CreateModule
{
    static class Extenders
    {
        internal static bool HasValue(this Dictionary<string, Option> options, string option)
        {
            return options.ContainsKey(option) && options[option].HasValue;
        }
    }
}
