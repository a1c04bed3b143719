/*
 * Checks GUID strings: IsEmpty treats null, empty or Guid.Empty's text in any letter case as
 * empty, and IsValidGuid matches the hyphenated 8-4-4-4-12 hex form, ignoring case.
 */
using System;
using System.Text.RegularExpressions;

namespace TorveNor.Utilities
{
    public class GuidUtility
    {
        public static bool IsEmpty(string guid)
        {
            bool result;
            if (!string.IsNullOrEmpty(guid))
                result = string.Equals(guid, Guid.Empty.ToString(), StringComparison.OrdinalIgnoreCase);
            else
                result = true;         
            return result;
        }

        public static bool IsValidGuid(string data)
        {
            Regex guidRegEx = new Regex(@"^[\da-f]{8}-([\da-f]{4}-){3}[\da-f]{12}?$",RegexOptions.IgnoreCase);
            // A null argument makes IsMatch throw ArgumentNullException.
            return guidRegEx.IsMatch(data);
        }
    }
}
