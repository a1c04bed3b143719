/*
 * Static helpers for dates and times. They turn time spans into short text, turn a date into a
 * packed 64-bit value (ticks plus DateTimeKind in the top two bits) and back, and map format enums
 * to pattern strings. Most of the code turns free text typed by a user into a DateTime.
 * ParseTextDate first tries a culture-aware parse, then digit-only forms, then a fixed sequence of
 * keyword and relative patterns held in the static Regex fields below, and the first pattern that
 * matches decides the result. Some keyword results go through CheckAndAddHoursMins, which can
 * overwrite their time of day. The static regexes, the day-before-month tables and the cached UTC
 * flag are shared by every call.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using TorveNor.ServiceLayer.Services.Portal;

namespace TorveNor.Utilities
{
    /// <summary>
    /// StringFormats and Date/Time utilities
    /// </summary>
    public static class DateUtilities
    {
        /// <summary>
        /// Exactly eight digits. It is matched against the input with spaces removed, and the
        /// digits are then read with a format made from the M, d and y letters of the caller's
        /// dateTimeFormat.
        /// </summary>
        private static Regex dateWithoutSlashesRegex = new Regex("^[0-9]{8}$");
        /// <summary>
        /// Exactly six digits: the same as the eight-digit form, but with a two-digit year.
        /// </summary>
        private static Regex dateWithTwoDigitYearAndWithoutSlashesRegex = new Regex("^[0-9]{6}$");
        /// <summary>
        /// Exactly four digits, read as month and day only.
        /// </summary>
        private static Regex dateWithDayAndMonthRegex = new Regex("^[0-9]{4}$");
        private static Regex nowRegex = new Regex("^now$", RegexOptions.IgnoreCase);
        private static Regex midnightRegex = new Regex("^midnight$", RegexOptions.IgnoreCase);
        private static Regex noonRegex = new Regex("^noon$", RegexOptions.IgnoreCase);
        /// <summary>
        /// An hour of one or two digits, with no spaces, directly followed by "amyesterday".
        /// Because spaces are removed before matching, "9 am yesterday" also matches. The number
        /// itself is pulled out later with numberRegex.
        /// </summary>
        private static Regex xamYesterdayRegex = new Regex("^(0?[0-9]amyesterday|[0-1][0-2]amyesterday)$", RegexOptions.IgnoreCase);
        private static Regex xpmYesterdayRegex = new Regex("^(0?[0-9]pmyesterday|[0-1][0-2]pmyesterday)$", RegexOptions.IgnoreCase);
        private static Regex xamTomorrowRegex = new Regex("^(0?[0-9]amtomorrow|[0-1][0-2]amtomorrow)$", RegexOptions.IgnoreCase);
        private static Regex xpmTomorrowRegex = new Regex("^(0?[0-9]pmtomorrow|[0-1][0-2]pmtomorrow)$", RegexOptions.IgnoreCase);
        /// <summary>
        /// The same hour shape with a bare "am". It is anchored at both ends, so it only matches
        /// when the whole space-stripped text is an hour plus the suffix. CheckAndAddHoursMins also
        /// uses it.
        /// </summary>
        private static Regex xamRegex = new Regex("^(0?[0-9]am|[0-1][0-2]am)$", RegexOptions.IgnoreCase);
        private static Regex xpmRegex = new Regex("^(0?[0-9]pm|[0-1][0-2]pm)$", RegexOptions.IgnoreCase);
        private static Regex yesterdayRegex = new Regex("^yesterday$", RegexOptions.IgnoreCase);
        private static Regex todayRegex = new Regex("^today$", RegexOptions.IgnoreCase);
        private static Regex tomorrowRegex = new Regex("^tomorrow$", RegexOptions.IgnoreCase);
        private static Regex lastWeekRegex = new Regex("^lastweek$", RegexOptions.IgnoreCase);
        private static Regex nextWeekRegex = new Regex("^nextweek$", RegexOptions.IgnoreCase);
        private static Regex firstNextMonthRegex = new Regex("^firstofnextmonth$", RegexOptions.IgnoreCase);
        private static Regex nextMonthRegex = new Regex("^nextmonth$", RegexOptions.IgnoreCase);
        /// <summary>
        /// One or more digits followed by "hoursago". The count is read with the pattern "[0-9]+",
        /// so it has no upper bound in the regex itself.
        /// </summary>
        private static Regex xHrsAgoRegex = new Regex("^[0-9]+hoursago$", RegexOptions.IgnoreCase);
        private static Regex xHrsLaterRegex = new Regex("^[0-9]+hourslater$", RegexOptions.IgnoreCase);
        private static Regex xDaysAgoRegex = new Regex("^[0-9]+daysago$", RegexOptions.IgnoreCase);
        private static Regex xDaysLaterRegex = new Regex("^[0-9]+dayslater$", RegexOptions.IgnoreCase);
        /// <summary>
        /// The anchors bind to each alternative on its own. The first alternative (h:m:sPM) must
        /// start the text and the second (h:mPM) must end it. CheckAndAddHoursMins splits the
        /// matched value on colons.
        /// </summary>
        private static Regex timeStampPM = new Regex("^[0-9]{1,2}:[0-9]{1,2}:[0-9]{1,2}PM|[0-9]{1,2}:[0-9]{1,2}PM$", RegexOptions.IgnoreCase);
        private static Regex timeStampAM = new Regex("^[0-9]{1,2}:[0-9]{1,2}:[0-9]{1,2}am|[0-9]{1,2}:[0-9]{1,2}am$", RegexOptions.IgnoreCase);
        /// <summary>
        /// A pattern string, not a Regex, handed to GetNumberFromInput. At each position it tries
        /// 20–24, then 10–19, then 1–9 with an optional leading zero. For "11pm", 2[0-4] fails and
        /// 1[0-9] takes "11". For "09am" it takes "09" and gives 9. For "0am" nothing matches, so
        /// the caller sees -1.
        /// </summary>
        private static string numberRegex = @"2[0-4]|1[0-9]|0?[1-9]";
        /// <summary>
        /// These sign-and-unit patterns have no anchors, so "+N" with an hour unit can appear
        /// anywhere in the space-stripped text. Both the singular and plural spellings ("hour",
        /// "hours", "hr", "hrs") are accepted. The interpolated strings contain no placeholders.
        /// </summary>
        private static Regex plusxHrsRegex = new Regex($@"[+][0-9]+hours?|[+][0-9]+hrs?", RegexOptions.IgnoreCase);
        private static Regex minusxHrsRegex = new Regex($@"[-][0-9]+hours?|[-][0-9]+hrs?", RegexOptions.IgnoreCase);
        private static Regex plusxDaysRegex = new Regex($@"[+][0-9]+days?", RegexOptions.IgnoreCase);
        private static Regex minusxDaysRegex = new Regex($@"[-][0-9]+days?", RegexOptions.IgnoreCase);
        private static Regex plusxWeeksRegex = new Regex($@"[+][0-9]+weeks?", RegexOptions.IgnoreCase);
        private static Regex minusxWeeksRegex = new Regex($@"[-][0-9]+weeks?", RegexOptions.IgnoreCase);
        private static Regex plusxMonthsRegex = new Regex($@"[+][0-9]+months?", RegexOptions.IgnoreCase);
        private static Regex minusxMonthsRegex = new Regex($@"[-][0-9]+months?", RegexOptions.IgnoreCase);

        /// <summary>
        /// Fallback pattern returned by GetFormatsString(DateFormats) for any enum value that has
        /// no case of its own.
        /// </summary>
        public const string DEFAULT_DATE_FORMAT = @"M/d/yyyy";
        /// <summary>
        /// DateTime.Now
        /// </summary>
        /// <returns></returns>
        public static DateTime Now()
        {
            return DateTime.Now;
        }

        /// <summary>
        /// forwards to DateTime.Now
        /// </summary>
        /// <returns></returns>
        public static DateTime FastNow()
        {
            return DateTime.Now;
        }


        /// <summary>
        /// Gives a compact label: hours and minutes, minutes, or seconds when under a day, and
        /// whole days (sometimes with hours) otherwise. Only whole units are shown, and fractions
        /// are cut off by the int casts.
        /// </summary>
        public static string TimespanToDescription(this TimeSpan ts)
        {
            // Zero, sub-second and negative spans all have TotalSeconds below 1, so all of them
            // give null.
            if (ts.TotalSeconds < 1)
                return null;

            if (ts.TotalDays < 1)
            {
                // The comparisons are inclusive, so exactly 1 hour gives "1h 0m" and exactly 1
                // minute gives "1m".
                if (ts.TotalHours >= 1)
                    return (((int)ts.TotalHours) + "h " + ts.Minutes + "m");
                else if (ts.Minutes >= 1)
                    return ts.Minutes + "m";
                else
                    return ts.Seconds + "s";
            }
            else
            {
                // Hours are added only when the span is under two days and the Hours component is
                // above 1. For example, 1 day 3 hours gives "1d 3h", 1 day 1 hour gives "1d", and
                // 2 days 5 hours gives "2d".
                if (ts.TotalDays < 2 && ts.Hours > 1)
                    return (((int)ts.TotalDays) + "d " + ts.Hours + "h");
                else
                    return (((int)ts.TotalDays) + "d");
            }
        }


        /// <summary>
        /// Returns the tick count at midnight of the given calendar date. Any year outside 1–9999,
        /// month outside 1–12, or day past the end of the month throws ArgumentOutOfRangeException
        /// with no message.
        /// </summary>
        public static long DateToTicks(int year, int month, int day)
        {
            if (year >= 1 && year <= 9999 && month >= 1 && month <= 12)
            {
                // Picks the cumulative table for the year's leap status. The leap table adds one
                // day from March onward.
                int[] daysToMonth = (DateTime.IsLeapYear(year) ? DateUtilities.DaysToMonth366 : DateUtilities.DaysToMonth365);
                // The length of the month is the difference of two cumulative entries. For
                // February in a leap year this is 60 − 31 = 29, so day 29 passes and day 30
                // throws.
                if (day >= 1 && day <= daysToMonth[month] - daysToMonth[month - 1])
                {
                    int yearsBefore = year - 1;
                    // This counts the days before the year using the Gregorian leap rule, then
                    // adds the days before the month and the day offset. For example, 2001-03-01:
                    // yearsBefore=2000, 730000+500-20+5=730485, plus 59, plus 0, gives 730544.
                    int totalDays = yearsBefore * 365 + yearsBefore / 4 - yearsBefore / 100 + yearsBefore / 400 + daysToMonth[month - 1] + day - 1;
                    // 864,000,000,000 is the number of ticks in a day (86,400 seconds ×
                    // 10,000,000). totalDays is widened to long before the multiply, because the
                    // product is far beyond the int range.
                    return (long)totalDays * 864000000000L;
                }
            }
            throw new ArgumentOutOfRangeException();
        }

        /// <summary>
        /// This converts hours, minutes and seconds to ticks at 10,000,000 per second. The range
        /// check keeps totalSeconds * 10000000 inside a long.
        /// </summary>
        public static long TimeToTicks(int hour, int minute, int second)
        {
            long totalSeconds = (long)hour * 3600L + (long)minute * 60L + (long)second;
            if (totalSeconds > 922337203685L || totalSeconds < -922337203685L)
            {
                throw new ArgumentOutOfRangeException();
            }
            return totalSeconds * 10000000L;
        }

        /// <summary>
        /// Rebuilds the tick count from the calendar and clock parts, then stores the Kind in bits
        /// 62–63. Ticks below one millisecond are not among those parts, so they are dropped.
        /// FromBinary reverses the packing.
        /// </summary>
        public static long ToBinary(this DateTime self)
        {
            long ticks = DateUtilities.DateToTicks(self.Year, self.Month, self.Day) + DateUtilities.TimeToTicks(self.Hour, self.Minute, self.Second);
            if (self.Millisecond < 0 || self.Millisecond >= 1000)
            {
                throw new ArgumentOutOfRangeException();
            }
            ticks += (long)self.Millisecond * 10000L;
            // 3155378975999999999 is DateTime.MaxValue.Ticks, so the result always fits in the low
            // 62 bits before the Kind is added.
            if (ticks < 0L || ticks > 3155378975999999999L)
            {
                throw new ArgumentException();
            }
            // The cast binds before the shift. Unspecified (0) leaves the top bits clear, Utc (1)
            // sets bit 62, and Local (2) sets bit 63, which makes the long negative.
            ticks |= (long) ((int) self.Kind) << 62;
            return ticks;
        }

        /// <summary>
        /// TotalSeconds is a double built from all the ticks, so even a single tick past midnight
        /// makes this return false.
        /// </summary>
        public static bool IsPlainDate(DateTime dateTime)
        {
            return dateTime.TimeOfDay.TotalSeconds == 0;
        }

        /// <summary>
        /// This is 2^62 - 1, so the lower 62 bits are kept as ticks. Bit 62 (the Kind flag)
        /// and the sign bit are removed. Valid tick values stay below 2^62.
        /// </summary>
        private const long MASK_TICKS = 4611686018427387903L;
        /// <summary>
        /// Unpacks a value produced by ToBinary. The top two bits give the Kind and the low 62 bits
        /// give the ticks.
        /// </summary>
        public static DateTime FromBinary(long dateData)
        {
            // The cast to ulong comes before the shift so that a set sign bit (Local) reads as 2
            // rather than being sign-extended into a negative number.
            ulong lData = (ulong)dateData >> 62;
            DateTimeKind kind = (DateTimeKind)lData;
            long ticks = dateData & MASK_TICKS;
            return new DateTime(ticks, kind);
        }

        /// <summary>
        /// True when the two values differ by less than one second in either direction. For
        /// example, 0.4 s apart gives true and exactly 1.0 s apart gives false. Subtract works on
        /// raw ticks, so the Kind of each value is not taken into account.
        /// </summary>
        public static bool IsFileTimeEqualToDBTime(DateTime dateTime1, DateTime dateTime2)
        {
            if (Math.Abs(dateTime1.Subtract(dateTime2).TotalSeconds) < 1)
                return true;

            return false;
        }

        /// <summary>
        /// Gets the textual timestamp representation of a timespan
        /// </summary>
        /// <param name="span"></param>
        /// <returns></returns>
        public static string GetTimeSpanString(TimeSpan span)
        {
            // Shows the largest nonzero unit among days, hours, minutes and seconds. The next
            // smaller unit is added only when the largest count is below 5, and a count of exactly
            // 1 uses the singular word. For example, 3 days 1 hour gives "3 days 1 hr", 6 days 4
            // hours gives "6 days", and 2 hours 0 minutes gives "2 hrs 0 mins". Milliseconds are
            // never shown.
            StringBuilder representation = new StringBuilder();

            if (span.Days > 0)
            {
                if (span.Days == 1)
                    representation.AppendFormat("{0} day", span.Days);
                else
                    representation.AppendFormat("{0} days", span.Days);

                if (span.Days < 5) // Over 5 days it just doesn't seem useful to show the hours...
                {
                    if (span.Hours == 1)
                        representation.AppendFormat(" {0} hr", span.Hours);
                    else
                        representation.AppendFormat(" {0} hrs", span.Hours);
                }
            }
            else
            {
                // This branch also handles zero and negative spans. Their components are not
                // positive, so they reach the final seconds branch: a zero span gives "0 secs" and
                // −90 s gives "-30 secs".
                if (span.Hours > 0)
                {
                    if (span.Hours == 1)
                        representation.AppendFormat("{0} hr", span.Hours);
                    else
                        representation.AppendFormat("{0} hrs", span.Hours);

                    if (span.Hours < 5)
                    {
                        if (span.Minutes == 1)
                            representation.AppendFormat(" {0} min", span.Minutes);
                        else
                            representation.AppendFormat(" {0} mins", span.Minutes);
                    }
                }
                else
                {
                    if (span.Minutes > 0)
                    {
                        if (span.Minutes == 1)
                            representation.AppendFormat("{0} min", span.Minutes);
                        else
                            representation.AppendFormat("{0} mins", span.Minutes);

                        if (span.Minutes < 5)
                        {
                            if (span.Seconds == 1)
                                representation.AppendFormat(" {0} sec", span.Seconds);
                            else
                                representation.AppendFormat(" {0} secs", span.Seconds);
                        }
                    }
                    else
                    {
                        if (span.Seconds == 1)
                            representation.AppendFormat("{0} sec", span.Seconds);
                        else
                            representation.AppendFormat("{0} secs", span.Seconds);
                    }
                }
            }

            return representation.ToString();
        }

        /// <summary>
        /// Cumulative days before each month, with 13 entries indexed 0–12. Entry [m−1] is the day
        /// of the year at which month m starts, and [m]−[m−1] is its length. DateToTicks reads
        /// these arrays.
        /// </summary>
        public static int[] DaysToMonth365 = new int[] { 0, 31, 59, 90, 120, 151, 181, 212, 243, 273, 304, 334, 365 };
        public static int[] DaysToMonth366 = new int[] { 0, 31, 60, 91, 121, 152, 182, 213, 244, 274, 305, 335, 366 };

        /// <summary>
        /// Parsing different versions of date formatting
        /// </summary>
        /// <param name="text"></param>
        /// <param name="isValidInput"></param>
        /// <returns></returns>
        public static DateTime? ParseTextDate(DateTime? currentSelection, string text, out bool isValidInput, CultureInfo useCultureInfo, string dateTimeFormat= "MM/dd/yyyy, h:mm tt")
        {
            bool wasFullParse;
            return ParseTextDate( currentSelection, text, out isValidInput, out wasFullParse, useCultureInfo, dateTimeFormat);
        }

        /// <summary>
        /// Turns user text into a date, tried in a fixed order: a culture parse of the raw text,
        /// then the digit-only forms, then the keywords and relative offsets, then a bare
        /// "Nam"/"Npm" hour. The first branch that succeeds returns. Many branches build on
        /// currentSelection's date or time of day when it is present. When nothing matches or an
        /// exception occurs, it returns currentSelection with isValidInput false.
        /// </summary>
        public static DateTime? ParseTextDate(DateTime? currentSelection, string text, out bool isValidInput, out bool wasFullParse, CultureInfo useCultureInfo, string dateTimeFormat = "MM/dd/yyyy, h:mm tt")
        {
            // isValidInput stays true on every return inside the try. It becomes false only at the
            // end, when no branch returned.
            isValidInput = true;
            wasFullParse = false;

            try
            {
                DateTime parsedDateTime;
                // A successful culture parse always returns parsedDateTime. The checks that follow
                // only decide wasFullParse, which tells the caller whether the text agrees with
                // dateTimeFormat.
                if (DateTime.TryParse(text, useCultureInfo, DateTimeStyles.None, out parsedDateTime))
                {
                    // Round-trip test: if formatting the result with dateTimeFormat gives back
                    // exactly the text the user typed, the parse is treated as full.
                    // ToString(string) formats with the current culture, not useCultureInfo.
                    string reFormatted = parsedDateTime.ToString(dateTimeFormat);

                    if (reFormatted == text )
                    {
                        // this is a full parse -- include a combined bool
                        wasFullParse = true;
                    }
                    else
                    {

                        // check for what makes the format invalid.

                        bool isDateMatch = false;
                        bool isMonthMatch = false;
                        bool isDayMatch = false;
                        bool isTimeMatch = false;

                        // check for validity of remaining time part
                        bool isTimePartValid = dateTimeFormat.Contains('h') || dateTimeFormat.Contains('m') || dateTimeFormat.Contains('s') || dateTimeFormat.Contains('t') ;
                        // When the format has any of h, m, s or t, the time part must also be
                        // checked. Only lowercase 'm' is tested, so the month letter 'M' does not
                        // count.
                        string loweredText = text.ToLower();

                        // These are substring checks against the lowered text. A four-digit year
                        // or its last two digits count as present wherever they appear in the
                        // text.
                        isDateMatch = (loweredText.Contains(parsedDateTime.ToString("yyyy")) || loweredText.Contains(parsedDateTime.ToString("yy")));
                        // The month is accepted as a full name, an abbreviated name, a two-digit
                        // number or a plain number. The names come from the current culture and
                        // are lowered to match the lowered text.
                        isMonthMatch = (loweredText.Contains(parsedDateTime.ToString("MMMM").ToLower()) || loweredText.Contains(parsedDateTime.ToString("MMM").ToLower()) || loweredText.Contains(parsedDateTime.ToString("MM"))) || loweredText.Contains(parsedDateTime.Month.ToString());
                        isDayMatch = (loweredText.Contains(parsedDateTime.ToString("dd"))) || loweredText.Contains(parsedDateTime.Day.ToString());

                        if (isTimePartValid)
                        {
                            // find a time


                            // see how much we can match.

                            // 1:04:21 PM

                            Regex timeMatcher = new Regex(@"(?<hour>[0-9]{1,2})(:(?<minute>[0-9]{1,2})){0,1}(:(?<second>[0-9]{1,2})){0,1}( *(?<ampm>AM|PM){0,1})");

                            // Date digits earlier in the text also match the hour group, so the
                            // last match is used. For "03/05/2024, 9:30 PM" the last match is
                            // "9:30 PM".
                            var foundTime =  timeMatcher.Matches(text).OfType<Match>().LastOrDefault();
                            if (foundTime == null)
                                isTimeMatch = false;
                            else
                            {
                                // The groups hold one or two digits only, so int.Parse cannot fail
                                // here. A missing group becomes null.
                                int ? hour = foundTime.Groups["hour"].Success? int.Parse(foundTime.Groups["hour"].Value) : default(int?);
                                int ? minute = foundTime.Groups["minute"].Success ? int.Parse(foundTime.Groups["minute"].Value) : default(int?);
                                int ? second = foundTime.Groups["second"].Success ? int.Parse(foundTime.Groups["second"].Value) : default(int?);
                                string ampm = foundTime.Groups["ampm"].Success ? foundTime.Groups["ampm"].Value.ToLower() : null;

                                // With no marker, the typed hour must equal the 24-hour value.
                                // With "am" it must also equal it. With "pm" it must equal the
                                // 24-hour value minus 12, so "9:30 PM" parsed as 21:30 passes
                                // because 9 == 21 − 12.
                                bool hr12okay = (hour.HasValue && ((ampm == null && hour.Value == parsedDateTime.Hour) || (ampm == "am" && hour.Value == parsedDateTime.Hour) || (ampm == "pm" && hour.Value == (parsedDateTime.Hour - 12))));
                                // A parsed minute (or second) of zero passes even when the text
                                // omits it. Otherwise the typed value must match.
                                bool mmokay = (parsedDateTime.Minute == 0) || (minute.HasValue && minute.Value == parsedDateTime.Minute);
                                bool ssokay = (parsedDateTime.Second == 0) || (second.HasValue && second.Value == parsedDateTime.Second);


                                isTimeMatch = hr12okay && mmokay && ssokay;
                            }
                                
                        }

                        wasFullParse = isMonthMatch && isDateMatch && isDayMatch && ((!isTimePartValid) ||  isTimeMatch);
                    }
                        
                    return parsedDateTime;

                }

                // Only space characters are removed. Every later pattern runs on this stripped
                // text, so "next week" becomes "nextweek".
                string textWithoutWhitespaces = text.Replace(" ", string.Empty);
                Match m = dateWithoutSlashesRegex.Match(textWithoutWhitespaces);
                if (m.Success)
                {
                    // Keeps the M, d and y letters of the format in their original order. The
                    // default format gives "MMddyyyy", so the first two digits are read as the
                    // month, the next two as the day and the last four as the year. If the exact
                    // parse fails, the later patterns are still tried.
                    string validChars = new string(dateTimeFormat.Where(c => c == 'M' || c == 'd' || c == 'y').ToArray());
                    string valueToMatch = m.Value;  
                    DateTime parsedValue;
                    bool isValid =  DateTime.TryParseExact(valueToMatch, validChars, useCultureInfo, DateTimeStyles.None , out parsedValue);
                    if (isValid)
                    {
                        return parsedValue;
                    }
                }
                m = dateWithTwoDigitYearAndWithoutSlashesRegex.Match(textWithoutWhitespaces);
                if (m.Success)
                {
                    string validChars = new string(dateTimeFormat.Where(c => c == 'M' || c == 'd' || c == 'y').ToArray());
                    if (!string.IsNullOrEmpty(validChars))
                    {
                        // For a four-digit year pattern, two of the y's are removed starting at
                        // the first y, so "MMddyyyy" becomes "MMddyy". The culture's calendar then
                        // decides the century of the two-digit year.
                        if (validChars.IndexOf("yyyy") > -1)
                        {
                            int index = validChars.IndexOf('y');
                            validChars = validChars.Remove(index, 2);
                        }
                    }

                    string valueToMatch = m.Value;
                    DateTime parsedValue;
                    bool isValid = DateTime.TryParseExact(valueToMatch, validChars, useCultureInfo, DateTimeStyles.None, out parsedValue);
                    if (isValid)
                    {
                        return parsedValue;
                    }
                }
                m = dateWithDayAndMonthRegex.Match(textWithoutWhitespaces);
                if (m.Success)
                {
                    // Only the month and day letters are kept, so "MMdd" reads four digits as
                    // month then day. The year comes from the parser's defaults.
                    string validChars = new string(dateTimeFormat.Where(c => c == 'M' || c == 'd').ToArray());
                    string valueToMatch = m.Value;
                    DateTime parsedValue;
                    bool isValid = DateTime.TryParseExact(valueToMatch, validChars,useCultureInfo , DateTimeStyles.None, out parsedValue);
                    if (isValid)
                    {
                        return parsedValue;
                    }
                }

                // Keyword branches start here. The keyword patterns are anchored, so each needs
                // the whole stripped text to match. Any reordering changes which branch wins when
                // more than one could match.
                m = nowRegex.Match(textWithoutWhitespaces);
                if (m.Success)
                {
                    return Now();
                }
                m = midnightRegex.Match(textWithoutWhitespaces);
                if (m.Success)
                {
                    // Midnight and noon keep the date of the current selection when there is one,
                    // and otherwise use today.
                    if (currentSelection != null)
                    {
                        DateTime selection = (DateTime)currentSelection;
                        return new DateTime(selection.Year, selection.Month, selection.Day, 0, 0, 0);
                    }
                    return DateTime.Today;
                }
                m = noonRegex.Match(textWithoutWhitespaces);
                if (m.Success)
                {
                    if (currentSelection != null)
                    {
                        DateTime selection = (DateTime)currentSelection;
                        return new DateTime(selection.Year, selection.Month, selection.Day, 12, 0, 0);
                    }
                    return DateTime.Today.AddHours(12);
                }
                m = xamYesterdayRegex.Match(textWithoutWhitespaces);
                if (m.Success)
                {
                    // Pulls out the hour with numberRegex. A result of -1 (for example from
                    // "0amyesterday") skips this branch, and later patterns are tried.
                    int hrsAm = GetNumberFromInput(numberRegex, m.Value);
                    if (hrsAm != -1)
                    {
                        // 12am maps to hour 0. The time is built on today's date and then moved
                        // back one day, so "12amyesterday" is the midnight that starts yesterday.
                        return new DateTime(Now().Year, Now().Month, Now().Day, hrsAm == 12 ? 0 : hrsAm, 0, 0).Subtract(new TimeSpan(1, 0, 0, 0));
                    }
                }
                m = xpmYesterdayRegex.Match(textWithoutWhitespaces);
                if (m.Success)
                {
                    int hrsPm = GetNumberFromInput(numberRegex, m.Value);
                    if (hrsPm != -1)
                    {
                        // Hours 1–11 get 12 added and 12 stays 12. For example, "3pmyesterday"
                        // gives 15:00 yesterday and "12pmyesterday" gives noon yesterday.
                        return DateTime.Today.AddDays(-1).AddHours(hrsPm < 12 ? hrsPm + 12 : hrsPm);
                    }
                }
                m = xamTomorrowRegex.Match(textWithoutWhitespaces);
                if (m.Success)
                {
                    int hrsAm = GetNumberFromInput(numberRegex, m.Value);
                    if (hrsAm != -1)
                    {
                        // Same hour mapping as the "am yesterday" branch, built on today and moved
                        // forward one day.
                        return new DateTime(DateTime.Today.Year, DateTime.Today.Month, DateTime.Today.Day,  hrsAm == 12 ? 0 :hrsAm, 0, 0).AddDays(1);
                    }
                }
                m = xpmTomorrowRegex.Match(textWithoutWhitespaces);
                if (m.Success)
                {
                    int hrsPm = GetNumberFromInput(numberRegex, m.Value);
                    if (hrsPm != -1)
                    {
                        return DateTime.Today.AddDays(1).AddHours(hrsPm < 12 ? hrsPm + 12 : hrsPm);
                    }
                }
                m = yesterdayRegex.Match(textWithoutWhitespaces);
                if (m.Success)
                {
                    DateTime yesterday;
                    if (currentSelection != null)
                    {
                        DateTime selection = (DateTime)currentSelection;
                        // The selection supplies only the time of day. The date is always today
                        // minus one, whatever date the selection holds.
                        yesterday = DateTime.Today.Add(new TimeSpan(0, selection.Hour, selection.Minute, selection.Second)).Subtract(new TimeSpan(1, 0, 0, 0));
                    }
                    else
                    {
                        yesterday = DateTime.Today.Subtract(new TimeSpan(1, 0, 0, 0));
                    }

                    // The keyword result goes through CheckAndAddHoursMins. That method rebuilds
                    // the time of day only when one of its time patterns matches the text, and
                    // otherwise returns the date unchanged.
                    return CheckAndAddHoursMins(textWithoutWhitespaces, yesterday);
                }
                m = todayRegex.Match(textWithoutWhitespaces);
                if (m.Success)
                {
                    DateTime today;
                    if (currentSelection != null)
                    {
                        DateTime selection = (DateTime)currentSelection;
                        // Today's date with the selection's hour, minute and second, keeping the
                        // Kind of DateTime.Today.
                        today = new DateTime(DateTime.Today.Year, DateTime.Today.Month, DateTime.Today.Day, selection.Hour, selection.Minute, selection.Second, 0, DateTime.Today.Kind);
                    }
                    else
                    {
                        today = DateTime.Today.Date;
                    }

                    return CheckAndAddHoursMins(textWithoutWhitespaces, today);
                }
                m = tomorrowRegex.Match(textWithoutWhitespaces);
                if (m.Success)
                {
                    DateTime tomorrow;
                    if (currentSelection != null)
                    {
                        DateTime selection = (DateTime)currentSelection;
                        // TimeSpan(1, h, m, s) adds one day plus the selection's time of day to
                        // today's midnight.
                        tomorrow = DateTime.Today.Add(new TimeSpan(1, selection.Hour, selection.Minute, selection.Second));
                    }
                    else
                    {
                        tomorrow = DateTime.Today.AddDays(1);
                    }

                    return CheckAndAddHoursMins(textWithoutWhitespaces, tomorrow);
                }
                m = lastWeekRegex.Match(textWithoutWhitespaces);
                if (m.Success)
                {
                    DateTime lastWeek;
                    if (currentSelection != null)
                    {
                        DateTime selection = (DateTime)currentSelection;
                        // The selection's time of day is placed on the date one week back.
                        lastWeek = DateTime.Today.Subtract(new TimeSpan(7, 0, 0, 0)).Add(new TimeSpan(0, selection.Hour, selection.Minute, selection.Second));
                    }
                    else
                    {
                        lastWeek = DateTime.Today.AddDays(-7);
                    }

                    return CheckAndAddHoursMins(textWithoutWhitespaces, lastWeek);
                }
                m = nextWeekRegex.Match(textWithoutWhitespaces);
                if (m.Success)
                {
                    DateTime nextWeek;
                    if (currentSelection != null)
                    {
                        DateTime selection = (DateTime)currentSelection;
                        // Seven days plus the selection's time of day, added to today's midnight.
                        nextWeek = DateTime.Today.Add(new TimeSpan(7, selection.Hour, selection.Minute, selection.Second));
                    }
                    else
                    {
                        nextWeek = DateTime.Today.AddDays(7);
                    }

                    return CheckAndAddHoursMins(textWithoutWhitespaces, nextWeek);
                }
                m = firstNextMonthRegex.Match(textWithoutWhitespaces);
                if (m.Success)
                {
                    // Only the year and month of today-plus-one-month are used. The day is forced
                    // to 1, so any clamping AddMonths does to the day has no effect here.
                    DateTime nextMonth = DateTime.Today.AddMonths(1);
                    DateTime firstOfNextMonth;
                    if (currentSelection != null)
                    {
                        DateTime selection = (DateTime)currentSelection;
                        firstOfNextMonth = new DateTime(nextMonth.Year, nextMonth.Month, 1, selection.Hour, selection.Minute, selection.Second);
                    }
                    else
                        firstOfNextMonth = new DateTime(nextMonth.Year, nextMonth.Month, 1, 0, 0, 0);

                    return CheckAndAddHoursMins(textWithoutWhitespaces, firstOfNextMonth);
                }
                m = nextMonthRegex.Match(textWithoutWhitespaces);
                if (m.Success)
                {
                    DateTime nextMonth = DateTime.Today.AddMonths(1);
                    DateTime nextMonthSame;
                    if (currentSelection != null)
                    {
                        DateTime selection = (DateTime)currentSelection;
                        // AddMonths clamps the day to the length of the target month, so from the
                        // 31st this can land on the 30th or on the last day of February.
                        nextMonthSame = new DateTime(nextMonth.Year, nextMonth.Month, nextMonth.Day, selection.Hour, selection.Minute, selection.Second);
                    }
                    else
                        nextMonthSame = nextMonth;

                    return CheckAndAddHoursMins(textWithoutWhitespaces, nextMonthSame);
                }
                m = xHrsAgoRegex.Match(textWithoutWhitespaces);
                if (m.Success)
                {
                    // The count is the first run of digits. The TimeSpan constructor accepts hour
                    // counts above 23 and carries them into days, so "30hoursago" goes back 30
                    // hours.
                    int timeSpan = GetNumberFromInput("[0-9]+", m.Value);
                    if (timeSpan != -1)
                    {
                        return Now().Subtract(new TimeSpan(0, timeSpan, 0, 0));
                    }
                }
                m = xHrsLaterRegex.Match(textWithoutWhitespaces);
                if (m.Success)
                {
                    int timeSpan = GetNumberFromInput("[0-9]+", m.Value);
                    if (timeSpan != -1)
                    {
                        return Now().AddHours(timeSpan);
                    }
                }
                m = xDaysAgoRegex.Match(textWithoutWhitespaces);
                if (m.Success)
                {
                    int timeSpan = GetNumberFromInput("[0-9]+", m.Value);
                    if (timeSpan != -1)
                    {
                        return Now().Subtract(new TimeSpan(timeSpan, 0, 0, 0));
                    }
                }
                m = xDaysLaterRegex.Match(textWithoutWhitespaces);
                if (m.Success)
                {
                    int timeSpan = GetNumberFromInput("[0-9]+", m.Value);
                    if (timeSpan != -1)
                    {
                        return Now().AddDays(timeSpan);
                    }
                }
                // The "+/−N hours" branches move from the selection, or from the current clock
                // time when there is no selection. The day, week and month branches below fall
                // back to today's midnight instead.
                m = plusxHrsRegex.Match(textWithoutWhitespaces);
                if (m.Success)
                {
                    int numHrs = GetNumberFromInput("[0-9]+", m.Value);
                    if (numHrs != -1)
                    {
                        if (currentSelection != null)
                            return ((DateTime)currentSelection).AddHours(numHrs);
                        return Now().AddHours(numHrs);
                    }
                }
                m = minusxHrsRegex.Match(textWithoutWhitespaces);
                if (m.Success)
                {
                    int numHrs = GetNumberFromInput("[0-9]+", m.Value);
                    if (numHrs != -1)
                    {
                        if (currentSelection != null)
                            return ((DateTime)currentSelection).AddHours(-numHrs);
                        return Now().AddHours(-numHrs);
                    }
                }
                m = plusxDaysRegex.Match(textWithoutWhitespaces);
                if (m.Success)
                {
                    int numDays = GetNumberFromInput("[0-9]+", m.Value);
                    if (numDays != -1)
                    {
                        if (currentSelection != null)
                            return ((DateTime)currentSelection).AddDays(numDays);
                        // Without a selection, the result is midnight N days from today, not the
                        // current time moved by N days.
                        return DateTime.Today.AddDays(numDays);
                    }
                }
                m = minusxDaysRegex.Match(textWithoutWhitespaces);
                if (m.Success)
                {
                    int numDays = GetNumberFromInput("[0-9]+", m.Value);
                    if (numDays != -1)
                    {
                        if (currentSelection != null)
                            return ((DateTime)currentSelection).AddDays(-numDays);
                        return DateTime.Today.AddDays(-numDays);
                    }
                }
                m = plusxWeeksRegex.Match(textWithoutWhitespaces);
                if (m.Success)
                {
                    int numWeeks = GetNumberFromInput("[0-9]+", m.Value);
                    if (numWeeks != -1)
                    {
                        if (currentSelection != null)
                            return ((DateTime)currentSelection).AddDays(numWeeks * 7);
                        // numWeeks * 7 is plain int math, so a very large N can overflow. A value that
                        // is out of range or too large throws, and the catch returns
                        // currentSelection as invalid input.
                        return DateTime.Today.AddDays(numWeeks * 7);
                    }
                }
                m = minusxWeeksRegex.Match(textWithoutWhitespaces);
                if (m.Success)
                {
                    int numWeeks = GetNumberFromInput("[0-9]+", m.Value);
                    if (numWeeks != -1)
                    {
                        if (currentSelection != null)
                            return ((DateTime)currentSelection).AddDays(-numWeeks * 7);
                        // The negation happens before the multiply, so "-2weeks" subtracts 14 days
                        // from the selection or from today.
                        return DateTime.Today.AddDays(-numWeeks * 7);
                    }
                }
                m = plusxMonthsRegex.Match(textWithoutWhitespaces);
                if (m.Success)
                {
                    int numMonths = GetNumberFromInput("[0-9]+", m.Value);
                    if (numMonths != -1)
                    {
                        // AddMonths clamps the day to the end of a shorter target month.
                        if (currentSelection != null)
                            return ((DateTime)currentSelection).AddMonths(numMonths);
                        return DateTime.Today.AddMonths(numMonths);
                    }
                }
                m = minusxMonthsRegex.Match(textWithoutWhitespaces);
                if (m.Success)
                {
                    int numMonths = GetNumberFromInput("[0-9]+", m.Value);
                    if (numMonths != -1)
                    {
                        if (currentSelection != null)
                            return ((DateTime)currentSelection).AddMonths(-numMonths);
                        return DateTime.Today.AddMonths(-numMonths);
                    }
                }
                // A bare "Nam" or "Npm" is tried only after every keyword and offset pattern. It
                // keeps the selection's date (or today) and sets minutes and seconds to zero. 12am
                // gives 0:00, and 12pm stays 12:00.
                m = xamRegex.Match(textWithoutWhitespaces);
                if (m.Success)
                {
                    int hrs = GetNumberFromInput(numberRegex, m.Value);
                    if (hrs != -1)
                    {
                        if (currentSelection != null)
                        {
                            DateTime selection = (DateTime)currentSelection;
                            return new DateTime(selection.Year, selection.Month, selection.Day, (hrs == 12 ? 0 : hrs), 0, 0);
                        }

                        return new DateTime(DateTime.Today.Year, DateTime.Today.Month, DateTime.Today.Day, (hrs == 12 ? 0 : hrs), 0, 0);
                    }
                }
                m = xpmRegex.Match(textWithoutWhitespaces);
                if (m.Success)
                {
                    int hrs = GetNumberFromInput(numberRegex, m.Value);
                    if (hrs != -1)
                    {
                        if (currentSelection != null)
                        {
                            DateTime selection = (DateTime)currentSelection;
                            return new DateTime(selection.Year, selection.Month, selection.Day, (hrs < 12 ? hrs + 12 : hrs), 0, 0);
                        }
                        return new DateTime(DateTime.Today.Year, DateTime.Today.Month, DateTime.Today.Day, (hrs < 12 ? hrs + 12 : hrs), 0, 0);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception in the chain, for example an out-of-range value reaching a
                // DateTime constructor or AddDays, is logged through Log. Control then falls
                // through to the invalid-input return.
                new Log(nameof(DateUtilities))
                    .LogError(ex.Message, ex);
            }

            // Reached when no pattern produced a date or when an exception was caught. The caller
            // gets its own selection back unchanged, which can be null.
            isValidInput = false;
            return currentSelection;
        }
        /// <summary>
        /// Returns a time pattern with a leading space, so it can be appended to a date pattern.
        /// Default and the 24-hour option give the same pattern. Any enum value without a case
        /// gives an empty string.
        /// </summary>
        public static string GetFormatsString(this TimeFormats timeFormats)
        {
            string time = "";
            switch (timeFormats)
            {
                case TimeFormats.Default:
                    time += $" H:mm:ss";
                    break;
                case TimeFormats.Use24HourFormat:
                    time += $" H:mm:ss"; ;
                    break;
                case TimeFormats.Use12HourFormat:
                    time += $" h:mm:ss tt"; ;
                    break;
            }
            return time;
        }
        /// <summary>
        /// Long takes the current culture's long date pattern. The two month-name options use fixed
        /// day-month-year patterns. Every other value keeps DEFAULT_DATE_FORMAT.
        /// </summary>
        public static string GetFormatsString(this DateFormats dateFormats)
        {
            string date = DEFAULT_DATE_FORMAT;
            switch (dateFormats)
            {
                case DateFormats.Long:
                    date = CultureInfo.CurrentCulture.DateTimeFormat.LongDatePattern;
                    break;
                case DateFormats.ShortDateWithFullMonthname:
                    date = $"dd-MMMM-yyyy";
                    break;
                case DateFormats.ShortDateWithShortMonthname:
                    date = $"dd-MMM-yyyy";
                    break;
            }
            return date;
        }

        /// <summary>
        /// Compiles the pattern on every call and parses only its first match. It returns -1 when
        /// nothing matches. If the matched digits overflow an int, int.TryParse fails and sets
        /// result to 0, so the caller gets 0 rather than -1.
        /// </summary>
        private static int GetNumberFromInput(string pattern, string input)
        {
            int result = -1;

            Regex numRegex = new Regex(pattern);
            Match mm = numRegex.Match(input);
            if (mm.Success)
                int.TryParse(mm.Value, out result);

            return result;
        }

        /// <summary>
        /// Looks for a time of day in the text and, if one is found, rebuilds dateTime on the same
        /// date with that time. The checks run in a fixed priority: am timestamp, pm timestamp,
        /// bare pm hour, bare am hour, "at" time, then letter-digit pairs. Only the first hit is
        /// used. Parts that are not found become zero, and a rebuilt value has Unspecified Kind. If
        /// nothing matches, dateTime is returned unchanged.
        /// </summary>
        private static DateTime CheckAndAddHoursMins(string textWithoutWhitespaces, DateTime dateTime)
        {
            int min = 0;
            int sec = 0;
            int hour = 0;
            // A lowercase letter followed by one or two digits, or a colon followed by two digits.
            // Successive matches are read as hour, minute and second.
            Regex onlyHourAndMinuteTextRegex = new Regex("[a-z][0-9][0-9]|[a-z][0-9]|:[0-9][0-9]");
            // "at" followed by hour[:minute[:second]]. The longer forms are listed first, so at
            // any position the longest written form is the one taken.
            Regex atHourAndOrMinuteRegex = new Regex("at[0,1,2][0-9]:[0-5][0-9]:[0-5][0-9]|at[0-9]:[0-5][0-9]:[0-5][0-9]|at[0,1,2][0-9]:[0-9]:[0-5][0-9]|at[0,1,2][0-9]:[0-5][0-9]:[0-9]|at[0-9]:[0-9]:[0-5][0-9]|at[0-9]:[0-5][0-9]:[0-9]|at[0,1,2][0-9]:[0-5][0-9]|at[0,1,2][0-9]:[0-9]:[0-9]|at[0,1,2][0-9]:[0-9]|at[0-9]:[0-5][0-9]|at[0-9]:[0-9]:[0-9]|at[0-9]:[0-9]|at2[0-3]|at1[0-9]|at[0-9]");

            Match pmMatch = xpmRegex.Match(textWithoutWhitespaces);
            Match amMatch = xamRegex.Match(textWithoutWhitespaces);
            Match onlyHoursMinutes = onlyHourAndMinuteTextRegex.Match(textWithoutWhitespaces);
            Match hoursMinutesMatches = atHourAndOrMinuteRegex.Match(textWithoutWhitespaces);
            Match amTimeStampMatches = timeStampAM.Match(textWithoutWhitespaces);
            Match pmTimeStampMatches = timeStampPM.Match(textWithoutWhitespaces);

            if (amTimeStampMatches.Success)
            {
                // Splits the match on colons, and the first piece is the hour. The am suffix is
                // stripped from whichever piece carries it. For example, "1:04:21am" gives 1, 4
                // and 21, and "9:30am" gives 9 and 30.
                string[] timespans = amTimeStampMatches.Value.Split(new string[] { ":" }, StringSplitOptions.None);
                hour = int.Parse(timespans[0]);
                if (timespans.Length > 1 && !string.IsNullOrEmpty(timespans[1]))
                {
                    string minString = timespans[1];
                    if (minString.IndexOf("am", StringComparison.OrdinalIgnoreCase) >= 0)
                        minString = minString.ToLower().Replace("am", "");
                    min = int.Parse(minString);
                }
                if (timespans.Length > 2 && !string.IsNullOrEmpty(timespans[2]))
                {
                    string secString = timespans[2];
                    if (secString.IndexOf("am", StringComparison.OrdinalIgnoreCase) >= 0)
                        secString = secString.ToLower().Replace("am", "");
                    sec = int.Parse(secString);
                }

                // 12am becomes hour 0, and every other hour is used as written.
                dateTime = new DateTime(dateTime.Year, dateTime.Month, dateTime.Day, (hour == 12 ? 0 : hour), min, sec);
            }
            else if (pmTimeStampMatches.Success)
            {
                string[] timespans = pmTimeStampMatches.Value.Split(new string[] { ":" }, StringSplitOptions.None);
                hour = int.Parse(timespans[0]);
                if (timespans.Length > 1 && !string.IsNullOrEmpty(timespans[1]))
                {
                    string minString = timespans[1];
                    if (minString.IndexOf("pm", StringComparison.OrdinalIgnoreCase) >= 0)
                        minString = minString.ToLower().Replace("pm", "");
                    min = int.Parse(minString);
                }
                if (timespans.Length > 2 && !string.IsNullOrEmpty(timespans[2]))
                {
                    string secString = timespans[2];
                    if (secString.IndexOf("pm", StringComparison.OrdinalIgnoreCase) >= 0)
                        secString = secString.ToLower().Replace("pm", "");
                    sec = int.Parse(secString);
                }
                
                // Hours below 12 get 12 added and 12 stays 12, so "9:30pm" becomes 21:30.
                dateTime = new DateTime(dateTime.Year, dateTime.Month, dateTime.Day, (hour < 12 ? hour + 12 : hour), min, sec);
            }
            else if (pmMatch.Success)
            {
                // Bare "Npm" or "Nam" hours set only the hour. Minutes and seconds are still zero
                // at this point.
                int getHr = GetNumberFromInput(numberRegex, pmMatch.Value);
                if (getHr != -1)
                {
                    dateTime = new DateTime(dateTime.Year, dateTime.Month, dateTime.Day, (getHr < 12 ? getHr + 12 : getHr), min, sec);
                }
            }
            else if (amMatch.Success)
            {
                int getHr = GetNumberFromInput(numberRegex, amMatch.Value);
                if (getHr != -1)
                {
                    dateTime = new DateTime(dateTime.Year, dateTime.Month, dateTime.Day, (getHr == 12 ? 0 : getHr), min, sec);
                }
            }
            else if (hoursMinutesMatches.Success)
            {
                string[] timespans = hoursMinutesMatches.Value.Split(new string[] { ":" }, StringSplitOptions.None);
                // Substring(2) drops the "at" prefix, so "at14:30" gives hour 14 and minute 30,
                // with seconds 0.
                hour = int.Parse(timespans[0].Substring(2));
                if (timespans.Length > 1 && !string.IsNullOrEmpty(timespans[1]))
                {
                    string minString = timespans[1];
                    min = int.Parse(minString);
                }
                if (timespans.Length > 2 && !string.IsNullOrEmpty(timespans[2]))
                {
                    string secString = timespans[2];
                    sec = int.Parse(secString);
                }
                dateTime = new DateTime(dateTime.Year, dateTime.Month, dateTime.Day, hour, min, sec);
            }
            else if (onlyHoursMinutes.Success)
            {
                // Each match begins with one letter or one colon, which Substring(1) removes. For
                // example, "x9:15" yields "x9" and then ":15", giving 9:15:00.
                hour = int.Parse(onlyHoursMinutes.Value.Substring(1));
                Match nextHoursMinutes = onlyHoursMinutes.NextMatch();
                if (nextHoursMinutes.Success)
                    min = int.Parse(nextHoursMinutes.Value.Substring(1));
                Match nextNextHoursMinutes = nextHoursMinutes.NextMatch();
                if (nextNextHoursMinutes.Success)
                    sec = int.Parse(nextNextHoursMinutes.Value.Substring(1));
                dateTime = new DateTime(dateTime.Year, dateTime.Month, dateTime.Day, hour, min, sec);
            }
            return dateTime;
        }

        /// <summary>
        /// Cached answer for IsUTC. It is filled on the first call and never refreshed, so later
        /// changes to the local time zone are not seen.
        /// </summary>
        private static bool? isUTC = null;
        public static bool IsUTC()
        {
            if (isUTC == null)
                isUTC = TimeZoneInfo.Utc.HasSameRules(TimeZoneInfo.Local);
            return isUTC.Value;
        }
    }
}
