using System;

namespace Welnotec.Components
{
    /// <summary>
    /// Normalises GUID text so equal GUIDs compare equal as strings.
    /// </summary>
    public static class GUIDStringExtension
    {
        /// <summary>
        /// Ensures that GUID strings are always returned in one format of GUID, regardless of the format input
        /// </summary>
        public static string RemoveDash(this string guidString)
        {
            // Parsable text becomes 32 lowercase hex digits with no dashes, e.g.
            // "C7F64DBE-1D53-451B-AB6F-C55A57808EB8" becomes "c7f64dbe1d53451bab6fc55a57808eb8".
            // Unparsable text, including null, is returned unchanged.
            Guid guidValue;
            if(Guid.TryParse(guidString, out guidValue))
            {
                return guidValue.ToString("N"); // 32 digits without dashes
            }
            return guidString;
        }

        /*
         * Reference Link
         * https://learn.microsoft.com/en-us/dotnet/api/system.guid.tolowerinvariant?view=net-8.0#system-guid-tolowerinvariant
         * https://learn.microsoft.com/en-us/dotnet/standard/base-types/how-to-parse-a-string-into-a-guid
         * https://learn.microsoft.com/en-us/dotnet/standard/base-types/guid-structure#other-guid-formats
         * These formats are permitted:
         *  32 Digits: e.g. C7F64DBE1D53451BAB6FC55A57808EB8
         *  Standard GUID Format: e.g. C7F64DBE-1D53-451B-AB6F-C55A57808EB8
         */
    }
}
