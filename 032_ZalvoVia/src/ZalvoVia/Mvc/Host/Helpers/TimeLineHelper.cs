using System;
using System.Linq;

namespace ZalvoVia.Mvc.Host.Helpers
{
	public static class TimeLineHelper
	{
        /// <summary>
        /// Reads the number after "Percent Complete Changed to ". It tries three characters, then
        /// two, so "45%" gives 45. Returns 0 if the marker is missing or the parse fails.
        /// </summary>
        public static int GetPercentageValueFormString(string description)
        {
            var percentValue = 0;
            if (description.Contains("Percent Complete Changed to "))
            {
                var percentIndex = description.IndexOf("Percent Complete Changed to ", StringComparison.Ordinal);
                // Substring throws when fewer than three characters follow the marker.
                var substring = description.Substring(percentIndex + "Percent Complete Changed to ".Length, 3);
                if (!int.TryParse(substring, out percentValue))
                {
                    int.TryParse(substring.Substring(0, 2), out percentValue);
                }
            }

            return percentValue;
        }
	}
}
