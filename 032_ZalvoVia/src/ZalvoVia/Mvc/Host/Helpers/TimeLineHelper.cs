using System;
using System.Linq;

namespace ZalvoVia.Mvc.Host.Helpers
{
	public static class TimeLineHelper
	{
        /// <summary>
        /// Reads the number after "Percent Complete Changed to ". It tries three characters, then
        /// two, then one, so "45%" gives 45. Returns 0 if the marker is missing or the parse fails.
        /// </summary>
        public static int GetPercentageValueFormString(string description)
        {
            var percentValue = 0;
            if (description.Contains("Percent Complete Changed to "))
            {
                var percentIndex = description.IndexOf("Percent Complete Changed to ", StringComparison.Ordinal);
                // Takes at most three characters after the marker.
                var start = percentIndex + "Percent Complete Changed to ".Length;
                var substring = description.Substring(start, Math.Min(3, description.Length - start));
                if (!int.TryParse(substring, out percentValue) && !int.TryParse(substring.Substring(0, Math.Min(2, substring.Length)), out percentValue))
                {
                    int.TryParse(substring.Substring(0, Math.Min(1, substring.Length)), out percentValue);
                }
            }

            return percentValue;
        }
	}
}
