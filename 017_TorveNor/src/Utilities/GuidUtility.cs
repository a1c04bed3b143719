/*
 * Checks GUID strings: IsEmpty counts null, empty and Guid.Empty's text, in any case, as empty.
 */
using System;
using System.Text.RegularExpressions;

namespace TorveNor.Utilities
{
	public class GuidUtility
	{
		public static bool IsEmpty(string guid)
		{
			if (!string.IsNullOrEmpty(guid))
			{
                return string.Equals(guid, Guid.Empty.ToString(), StringComparison.OrdinalIgnoreCase);
            }

			return true;
		}
        public static bool IsValidGuid(string data)
        { 
            // Only the hyphenated 8-4-4-4-12 hex form matches; braced forms fail.
            return Regex.IsMatch(data, @"^[\da-f]{8}-([\da-f]{4}-){3}[\da-f]{12}$", RegexOptions.IgnoreCase);
        }
    }
}
