/*
 * Turns a string that parses as a GUID into its 32 hex digit form without dashes; any other string
 * is returned unchanged.
 */
using System;

namespace RalroRel.Areas.HtmlPage.Models
{
    public static class GUIDStringExtension
    {
        public static string RemoveDash(this string guidString)
        {
            Guid guid;
            if (Guid.TryParse(guidString, out guid))
            {
                return guid.ToString("N");
            }

            return guidString;
        }
    }
}
