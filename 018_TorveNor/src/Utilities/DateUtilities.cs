/*
 * Converts between DateTime values and a 64-bit form that packs the tick count together with the
 * DateTimeKind. It also formats TimeSpans as short readable text and turns free-form user text
 * into a DateTime. ParseTextDate is the entry point for text. It first tries culture-aware
 * DateTime.TryParse, then an eight-digit date run, then a fixed order of keyword and offset regex
 * checks over the input with spaces removed, returning from the first branch that produces a
 * value. Several branches pass a base date to CheckAndAddHoursMins, which overlays any clock time
 * named in the same text. The regexes are static fields shared by all calls, and any exception
 * during parsing is logged and becomes an invalid-input result.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using TorveNor;

namespace TorveNor.Utilities
{
    /// <summary>
    /// Holds no state apart from the lookup tables and the regexes below, each built once. Every
    /// member is static, and ToBinary is an extension method on DateTime.
    /// </summary>
    public static class DateUtilities
    {
        /// <summary>
        /// Checks if Date and Time functionality is reported as UTC
        /// </summary>
        public static bool IsUTC()
        {
            // Returns a constant: nothing here reports UTC, which is consistent with Now returning
            // local time through DateTime.Now.
            return false;
        }

        /// <summary>
        /// Only source of the current moment for the now, hours-ago/later and days-ago/later rules;
        /// the branches that start from midnight read DateTime.Today directly instead.
        /// </summary>
        public static DateTime Now()
        {
            return DateTime.Now;
        }
        
        #region ToBinary stuff from mscorlib

        /// <summary>
        /// Cumulative days before each month in a common year. Entry m-1 is the count before month
        /// m and entry 12 is the year length, so entry m minus entry m-1 is the length of month m
        /// (59 - 31 = 28 for February).
        /// </summary>
        public static int[] DaysToMonth365 = new int[]
        {
            0,
            31,
            59,
            90,
            120,
            151,
            181,
            212,
            243,
            273,
            304,
            334,
            365
        };
        /// <summary>
        /// Leap-year counterpart of DaysToMonth365: every entry from March on is one higher, so
        /// February spans 60 - 31 = 29 days.
        /// </summary>
        public static int[] DaysToMonth366 = new int[]
        {
            0,
            31,
            60,
            91,
            121,
            152,
            182,
            213,
            244,
            274,
            305,
            335,
            366
        };
        /// <summary>
        /// Clears the two top bits that ToBinary fills with the DateTimeKind, so FromBinary is left
        /// with only the tick count.
        /// </summary>
        private const long MASK_TICKS = 4611686018427387903L;
        /// <summary>
        /// Checks that the year is 1-9999, the month is 1-12 and the day fits that month. It then
        /// counts whole days since 0001-01-01 using the Gregorian leap rule (every fourth year,
        /// minus centuries, plus every 400th) and scales by 864,000,000,000 ticks per day. Example,
        /// 2000-03-01: yearsBefore is 1999, so 729635 + 499 - 19 + 4 = 730119 days to the start of
        /// the year, plus 60 from DaysToMonth366, plus 0 for day 1, giving 730179 days. Even year
        /// 9999 stays well inside int before the multiply by a long.
        /// </summary>
        public static long DateToTicks(int year, int month, int day)
        {
            if (year >= 1 && year <= 9999 && (month >= 1 && month <= 12))
            {
                // The day check and the month offset both depend on picking the table where
                // February has 29 days in leap years.
                int[] daysToMonth = DateTime.IsLeapYear(year) ? DaysToMonth366 : DaysToMonth365;
                if (day >= 1 && day <= daysToMonth[month] - daysToMonth[month - 1])
                {
                    int yearsBefore = year - 1;
                    int totalDays = (((yearsBefore * 365) + (yearsBefore / 4)) - (yearsBefore / 100)) + (yearsBefore / 400) + daysToMonth[month - 1] + day - 1;
                    return (totalDays * 864000000000L);
                }
            }
            // Every invalid year, month or day ends here, for example February 30, or February 29
            // in a non-leap year.
            throw new ArgumentOutOfRangeException();
        }
        /// <summary>
        /// Converts a clock time to ticks at 10,000,000 per second. Only the total is bounded, not
        /// each part. Example: 1:30:15 gives 5415 seconds, which is 54,150,000,000 ticks.
        /// </summary>
        public static long TimeToTicks(int hour, int minute, int second)
        {
            long totalSeconds = ((hour * 3600L) + (minute * 60L)) + second;
            // The limit is long.MaxValue divided by 10,000,000, so multiplying the total by that
            // factor cannot overflow a long.
            if (totalSeconds > 922337203685L || totalSeconds < -922337203685L)
            {
                throw new ArgumentOutOfRangeException();
            }
            return (totalSeconds * 10000000L);
        }
        /// <summary>
        /// Rebuilds the tick count from the calendar fields instead of reading self.Ticks, so only
        /// whole milliseconds survive and any sub-millisecond ticks are dropped. The kind then goes
        /// into the top two bits, which is the layout FromBinary expects.
        /// </summary>
        public static long ToBinary(this DateTime self)
        {
            long ticks = DateToTicks(self.Year, self.Month, self.Day) + TimeToTicks(self.Hour, self.Minute, self.Second);
            if (self.Millisecond < 0 || self.Millisecond >= 1000)
            {
                throw new ArgumentOutOfRangeException();
            }
            ticks += self.Millisecond * 10000L;
            // The upper bound is DateTime.MaxValue.Ticks. Checking before the kind bits are ORed
            // in keeps the tick part inside the low 62 bits.
            if (ticks < 0L || ticks > 3155378975999999999L)
            {
                throw new ArgumentException();
            }
            // 0x3e is 62. Unspecified adds nothing, Utc sets bit 62, and Local (value 2) sets bit
            // 63, which makes the result negative as a long.
            ticks |= ((long)(int)self.Kind << 0x3e);
            return ticks;
        }
        /// <summary>
        /// True only when the time of day is exactly zero, so a value even one tick past midnight
        /// counts as having a time.
        /// </summary>
        public static bool IsPlainDate(DateTime dateTime)
        {
            return dateTime.TimeOfDay.TotalSeconds == 0;
        }

        /// <summary>
        /// Reverses ToBinary: the top two bits give the kind and the rest give the ticks. The value
        /// is shifted as a ulong so that a Local value, whose sign bit is set, yields 2 rather than
        /// a sign-extended number. The DateTime constructor throws if the masked ticks exceed
        /// DateTime.MaxValue.Ticks.
        /// </summary>
        public static DateTime FromBinary(long dateData)
        {
            var dateTimeKindData = (ulong)dateData >> 62;
            var kind = (DateTimeKind)(int)dateTimeKindData;
            var maskedData = dateData & MASK_TICKS;
            var time = new DateTime(maskedData, kind);
            return time;
        }

        #endregion

        /// <summary>
        /// Treats two times as equal when they differ by strictly less than one second in either
        /// direction. For example, 10:00:00.400 and 10:00:01.300 are 0.9 s apart and match, but
        /// times exactly one second apart do not. Kind plays no part, since Subtract compares ticks
        /// only.
        /// </summary>
        public static bool IsFileTimeEqualToDBTime(DateTime dateTime1, DateTime dateTime2)
        {
            if (Math.Abs(dateTime1.Subtract(dateTime2).TotalSeconds) < 1)
                return true;
            return false;
        }

        /// <summary>
        /// Prints the largest non-zero unit among days, hours and minutes, and adds the next
        /// smaller unit only while the larger one is under 5; otherwise it falls through to
        /// seconds. Examples: 2 days 3 hours gives "2 days 3 hrs", 6 days 3 hours gives "6 days", 1
        /// hour 1 minute gives "1 hr 1 min", and TimeSpan.Zero gives "0 secs". Sub-second parts are
        /// ignored.
        /// </summary>
        public static string GetTimeSpanString(TimeSpan span)
        {
            StringBuilder builder = new StringBuilder();

            // A branch is picked only by a positive component, so a negative span skips the first
            // three branches and ends in the seconds branch.
            if (span.Days > 0)
            {
                if (span.Days == 1) builder.AppendFormat("{0} day", span.Days);
                else builder.AppendFormat("{0} days", span.Days);

                if (span.Days < 5)
                {
                    // The secondary unit prints even when it is zero, in the plural form, as in "1
                    // day 0 hrs"; only a count of exactly 1 is singular.
                    if (span.Hours == 1) builder.AppendFormat(" {0} hr", span.Hours);
                    else builder.AppendFormat(" {0} hrs", span.Hours);
                }

            }
            else if (span.Hours > 0)
            {
                if (span.Hours == 1) builder.AppendFormat("{0} hr", span.Hours);
                else builder.AppendFormat("{0} hrs", span.Hours);

                if (span.Hours < 5)
                {
                    if (span.Minutes == 1) builder.AppendFormat(" {0} min", span.Minutes);
                    else builder.AppendFormat(" {0} mins", span.Minutes);
                }
            }
            else if (span.Minutes > 0)
            {
                if (span.Minutes == 1) builder.AppendFormat("{0} min", span.Minutes);
                else builder.AppendFormat("{0} mins", span.Minutes);

                if (span.Minutes < 5)
                {
                    if (span.Seconds == 1) builder.AppendFormat(" {0} sec", span.Seconds);
                    else builder.AppendFormat(" {0} secs", span.Seconds);
                }
            }
            else
            {
                if (span.Seconds == 1) builder.AppendFormat("{0} sec", span.Seconds);
                else builder.AppendFormat("{0} secs", span.Seconds);
            }

            return builder.ToString();
        }

        #region Natural Language Date Parsing

        /// <summary>
        /// Matches any run of eight digits, read as a date with no delimiters such as 03052024.
        /// ParseTextDate parses it with a format built from the M, d and y letters of
        /// dateTimeFormat.
        /// </summary>
        static Regex dateWithoutSlashesRegex = new Regex("[0-9]{8}");
        /// <summary>
        /// The keyword patterns match anywhere in the space-stripped text and ignore case, so
        /// surrounding words do not block a match. Which pattern wins depends on the order of the
        /// checks in ParseTextDate, not on the order of these declarations.
        /// </summary>
        static Regex nowRegex = new Regex("now", RegexOptions.IgnoreCase);
        static Regex midnightRegex = new Regex("midnight", RegexOptions.IgnoreCase);
        static Regex noonRegex= new Regex("noon", RegexOptions.IgnoreCase);
        /// <summary>
        /// Matches an hour from 1 to 12 fused to am and the day word, e.g. 9amyesterday or
        /// 09amyesterday. These are tested before the plain yesterday and tomorrow patterns, which
        /// would also match the same text.
        /// </summary>
        static Regex xamYesterdayRegex = new Regex(@"1[0-2]amyesterday|0?[1-9]amyesterday", RegexOptions.IgnoreCase);
        static Regex xpmYesterdayRegex = new Regex(@"1[0-2]pmyesterday|0?[1-9]pmyesterday", RegexOptions.IgnoreCase);
        static Regex xamTomorrowRegex = new Regex("1[0-2]amtomorrow|0?[1-9]amtomorrow", RegexOptions.IgnoreCase);
        static Regex xpmTomorrowRegex = new Regex("1[0-2]pmtomorrow|0?[1-9]pmtomorrow", RegexOptions.IgnoreCase);
        /// <summary>
        /// Loosely matches one or two digits before am or pm. The exact hour is read again with
        /// numberRegex, so 0am yields no number and its branch is skipped.
        /// </summary>
        static Regex xamRegex = new Regex("[0-9]am|[0-9][0-9]am", RegexOptions.IgnoreCase);
        static Regex xpmRegex = new Regex("[0-9]pm|[0-9][0-9]pm", RegexOptions.IgnoreCase);
        static Regex yesterdayRegex = new Regex("yesterday", RegexOptions.IgnoreCase);
        static Regex todayRegex = new Regex("today", RegexOptions.IgnoreCase);
        static Regex tomorrowRegex = new Regex("tomorrow", RegexOptions.IgnoreCase);
        static Regex lastWeekRegex = new Regex("lastweek", RegexOptions.IgnoreCase);
        static Regex nextWeekRegex = new Regex("nextweek", RegexOptions.IgnoreCase);
        static Regex firstNextMonthRegex = new Regex("firstofnextmonth", RegexOptions.IgnoreCase);
        static Regex nextMonthRegex = new Regex("nextmonth", RegexOptions.IgnoreCase);
        /// <summary>
        /// Matches an unsigned count of hours or days followed by ago or later; the digits are
        /// extracted again with [0-9]+ through GetNumberFromInput.
        /// </summary>
        static Regex xHrsAgoRegex = new Regex("[0-9]+hoursago", RegexOptions.IgnoreCase);
        static Regex xHrsLaterRegex = new Regex("[0-9]+hourslater", RegexOptions.IgnoreCase);
        static Regex xDaysAgoRegex = new Regex("[0-9]+daysago", RegexOptions.IgnoreCase);
        static Regex xDaysLaterRegex = new Regex("[0-9]+dayslater", RegexOptions.IgnoreCase);
        /// <summary>
        /// Matches h:mm or h:mm:ss clock times with a suffix. The three-part alternative is listed
        /// first so that seconds are captured when present. CheckAndAddHoursMins tries the AM form
        /// before the PM form.
        /// </summary>
        static Regex timeStampPM = new Regex("[0-9]{1,2}:[0-9]{1,2}:[0-9]{1,2}PM|[0-9]{1,2}:[0-9]{1,2}PM", RegexOptions.IgnoreCase);
        static Regex timeStampAM = new Regex("[0-9]{1,2}:[0-9]{1,2}:[0-9]{1,2}am|[0-9]{1,2}:[0-9]{1,2}am", RegexOptions.IgnoreCase);
        /// <summary>
        /// A pattern string rather than a Regex: hours 1-24 with an optional leading zero. The
        /// two-digit alternatives come first so that 10 is read as 10, not as 1.
        /// </summary>
        static string numberRegex = @"2[0-4]|1[0-9]|0?[1-9]";
        /// <summary>
        /// Matches signed offsets such as +3hours, +1hr, -2days or +1month. The sign picks the
        /// direction, and currentSelection is the base when present.
        /// </summary>
        static Regex plusxHrsRegex = new Regex("[+][0-9]+hours?|[+][0-9]+hrs?", RegexOptions.IgnoreCase);
        static Regex minusxHrsRegex = new Regex("[-][0-9]+hours?|[-][0-9]+hrs?", RegexOptions.IgnoreCase);
        static Regex plusxDaysRegex = new Regex("[+][0-9]+days?", RegexOptions.IgnoreCase);
        static Regex minusxDaysRegex = new Regex("[-][0-9]+days?", RegexOptions.IgnoreCase);
        static Regex plusxWeeksRegex = new Regex("[+][0-9]+weeks?", RegexOptions.IgnoreCase);
        static Regex minusxWeeksRegex = new Regex("[-][0-9]+weeks?", RegexOptions.IgnoreCase);
        static Regex plusxMonthsRegex = new Regex("[+][0-9]+months?", RegexOptions.IgnoreCase);
        static Regex minusxMonthsRegex = new Regex("[-][0-9]+months?", RegexOptions.IgnoreCase);
        #region Internal Parse Functions

        /// <summary>
        /// Returns the first match of pattern in input as an int, or -1 when nothing matches. If a
        /// match exists but does not fit in an int, TryParse leaves 0, so an over-long digit string
        /// yields 0, not -1. A new Regex is built on every call.
        /// </summary>
        private static int GetNumberFromInput(string pattern, string input)
        {
            int number = -1;
            Regex regex = new Regex(pattern);
            Match match = regex.Match(input);
            if (match.Success)
                int.TryParse(match.Value, out number);
            return number;
        }
        /// <summary>
        /// Overlays a clock time found in the text onto the date of dateTime. It tries, in order:
        /// h:mm[:ss]am, h:mm[:ss]pm, hour-only pm, hour-only am, at-prefixed 24-hour times, and
        /// finally a lowercase letter followed by digits. The first form that matches decides, and
        /// minutes and seconds not named become 0. If nothing matches, dateTime is returned
        /// unchanged, keeping any time the caller set. Out-of-range values such as at25:00 make the
        /// DateTime constructor throw, and ParseTextDate catches that.
        /// </summary>
        private static DateTime CheckAndAddHoursMins(string textWithoutWhitespaces, DateTime dateTime)
        {
            int min = 0, sec = 0, hour = 0;
            // Case-sensitive: a lowercase letter followed by one or two digits gives the hour, and
            // later :NN matches give minutes and then seconds. For example, today9:05 yields y9
            // and then :05, which is 09:05:00.
            Regex exactTimeStampRegex = new Regex("[a-z][0-9][0-9]|[a-z][0-9]|:[0-9][0-9]");
            // Requires the literal at directly before the hour and is case-sensitive. Alternatives
            // with seconds come before shorter ones, so the longest form at a position is taken;
            // for example, tomorrowat14:30 matches at14:30.
            Regex atTimeStampRegex = new Regex("at[0,1,2][0-9]:[0-5][0-9]:[0-5][0-9]|at[0-9]:[0-5][0-9]:[0-5][0-9]|" +
                                               "at[0,1,2][0-9]:[0-9]:[0-5][0-9]|at[0,1,2][0-9]:[0-5][0-9]:[0-9]|" +
                                               "at[0-9]:[0-9]:[0-5][0-9]|at[0-9]:[0-5][0-9]:[0-9]|at[0,1,2][0-9]:[0-5][0-9]|" +
                                               "at[0,1,2][0-9]:[0-9]:[0-9]|at[0,1,2][0-9]:[0-9]|at[0-9]:[0-5][0-9]|" +
                                               "at[0-9]:[0-9]:[0-9]|at[0-9]:[0-9]|at2[0-3]|at1[0-9]|at[0-9]");

            // All six candidates are matched up front; the if-chain below decides which one takes
            // precedence.
            Match pmMatch = xpmRegex.Match(textWithoutWhitespaces);
            Match amMatch = xamRegex.Match(textWithoutWhitespaces);
            Match exactTimeMatch = exactTimeStampRegex.Match(textWithoutWhitespaces);
            Match atTimeMatch = atTimeStampRegex.Match(textWithoutWhitespaces);

            Match timeStampMatchAM = timeStampAM.Match(textWithoutWhitespaces);
            Match timeStampMatchPM = timeStampPM.Match(textWithoutWhitespaces);

            if (timeStampMatchAM.Success)
            {
                // Splitting 9:30am on colons gives 9 and 30am. The suffix is stripped before the
                // minutes are parsed, and likewise from the seconds in the three-part form.
                var arrTime = timeStampMatchAM.Value.Split(new string[] { ":" }, StringSplitOptions.None);
                hour = Int32.Parse(arrTime[0]);

                if (arrTime.Length > 1 && !String.IsNullOrEmpty(arrTime[1]))
                {
                    var minSec = arrTime[1];
                    if (minSec.IndexOf("am", StringComparison.CurrentCultureIgnoreCase) >= 0)
                        minSec = minSec.ToLower().Replace("am", "");

                    min = Int32.Parse(minSec);
                }

                if (arrTime.Length > 2 && !String.IsNullOrEmpty(arrTime[2]))
                {
                    var secSec = arrTime[2];
                    if (secSec.IndexOf("am", StringComparison.CurrentCultureIgnoreCase) >= 0)
                        secSec = secSec.ToLower().Replace("am", "");
                    sec = Int32.Parse(secSec);
                }

                // 12 AM maps to hour 0; other AM hours are kept as written.
                dateTime = new DateTime(dateTime.Year, dateTime.Month, dateTime.Day, hour == 12 ? 0 : hour, min, sec);

            }
            else if (timeStampMatchPM.Success)
            {
                var arrTime = timeStampMatchPM.Value.Split(new string[] { ":" }, StringSplitOptions.None);
                hour = Int32.Parse(arrTime[0]);
                if (arrTime.Length > 1 && !String.IsNullOrEmpty(arrTime[1]))
                {
                    var minSec = arrTime[1];
                    if (minSec.IndexOf("pm", StringComparison.CurrentCultureIgnoreCase) >= 0)
                        minSec = minSec.ToLower().Replace("pm", "");

                    min = Int32.Parse(minSec);
                }

                if (arrTime.Length > 2 && !String.IsNullOrEmpty(arrTime[2]))
                {
                    var secSec = arrTime[2];
                    if (secSec.IndexOf("pm", StringComparison.CurrentCultureIgnoreCase) >= 0)
                        secSec = secSec.ToLower().Replace("pm", "");
                    sec = Int32.Parse(secSec);
                }

                // PM adds 12 to hours below 12, so 2:05:10pm becomes 14:05:10 and 12:30pm stays
                // 12:30.
                dateTime = new DateTime(dateTime.Year, dateTime.Month, dateTime.Day, hour < 12 ? hour + 12 : hour, min, sec);
            }
            else if (pmMatch.Success)
            {
                // Hour-only form: minutes and seconds stay 0. If numberRegex finds no hour, as
                // with 0pm, the date is returned untouched.
                int getHr = GetNumberFromInput(numberRegex, pmMatch.Value);
                if (getHr != -1)
                {
                    dateTime = new DateTime(dateTime.Year, dateTime.Month, dateTime.Day, getHr < 12 ? getHr + 12 : getHr, min, sec);
                }
            }
            else if (amMatch.Success)
            {
                int getHr = GetNumberFromInput(numberRegex, amMatch.Value);
                if (getHr != -1)
                {
                    dateTime = new DateTime(dateTime.Year, dateTime.Month, dateTime.Day, getHr == 12 ? 0 : getHr, min, sec);
                }
            }
            else if (atTimeMatch.Success)
            {
                var arrTime = atTimeMatch.Value.Split(new string[] { ":" }, StringSplitOptions.None);
                // Substring(2) drops the at prefix. The remaining pieces are plain 24-hour values,
                // so at14:30 gives 14:30:00.
                hour = Int32.Parse(arrTime[0].Substring(2));
                if (arrTime.Length > 1 && !String.IsNullOrEmpty(arrTime[1]))
                {
                    var times = arrTime[1];
                    min = Int32.Parse(times);
                }

                if (arrTime.Length > 2 && !String.IsNullOrEmpty(arrTime[2]))
                {
                    var times = arrTime[2];
                    sec = Int32.Parse(times);
                }

                dateTime = new DateTime(dateTime.Year, dateTime.Month, dateTime.Day, hour, min, sec);
            }
            else if (exactTimeMatch.Success)
            {
                // Substring(1) skips the leading letter or colon of each match, and NextMatch
                // walks forward through the text to find minutes and then seconds.
                hour = Int32.Parse(exactTimeMatch.Value.Substring(1));

                var newMatch = exactTimeMatch.NextMatch();
                if (newMatch.Success)
                    min = Int32.Parse(newMatch.Value.Substring(1));

                newMatch = newMatch.NextMatch();
                if (newMatch.Success)
                    sec = Int32.Parse(newMatch.Value.Substring(1));

                dateTime = new DateTime(dateTime.Year, dateTime.Month, dateTime.Day, hour, min, sec);
            }
            return dateTime;
        }

        #endregion

        /// <summary>
        /// Convenience overload that discards wasFullParse.
        /// </summary>
        public static DateTime? ParseTextDate(DateTime? currentSelection, string text, out bool isValidInput, CultureInfo useCultureInfo, string dateTimeFormat = "MM/dd/yyyy, h:mm tt")
        {
            bool wasFullParse;
            return ParseTextDate(currentSelection, text, out isValidInput, out wasFullParse, useCultureInfo, dateTimeFormat);
        }

        /// <summary>
        /// Returns the parsed date with isValidInput true. It returns currentSelection with
        /// isValidInput false when no rule applies or parsing throws. wasFullParse can become true
        /// only on the culture-parse path: the text must contain year, month and day and, if the
        /// format has time parts, a matching time. Every keyword and offset path leaves it false.
        /// </summary>
        public static DateTime? ParseTextDate(DateTime? currentSelection, string text, out bool isValidInput, out bool wasFullParse, CultureInfo useCultureInfo, string dateTimeFormat = "MM/dd/yyyy, h:mm tt")
        {
            isValidInput = true;
            wasFullParse = false;

            try
            {
                DateTime date;

                // Culture-aware parsing gets the first chance, so any text the culture reads as a
                // date never reaches the keyword checks.
                if (DateTime.TryParse(text, useCultureInfo, DateTimeStyles.None, out date))
                {
                    // Round-tripping through dateTimeFormat is the quick test: text identical to
                    // the formatted date counts as a full parse.
                    var fullParse = date.ToString(dateTimeFormat);
                    if (fullParse == text)
                    {
                        wasFullParse = true;
                    }
                    else
                    {
                        var hasYear = false;
                        var hasMonth = false;
                        var hasDay = false;
                        var hadTimeAndTimeParsed = false;

                        // Looks for lowercase h, m, s or t. Uppercase M is the month, so a format
                        // such as MM/dd/yyyy counts as date-only.
                        var hasTime = dateTimeFormat.Contains('h')
                                      || dateTimeFormat.Contains('m')
                                      || dateTimeFormat.Contains('s')
                                      || dateTimeFormat.Contains('t');
                       

                        // Each presence check is a substring test on the lowered text, so any
                        // occurrence counts; month 3 is found in 3/5/2024 through date.Month, for
                        // example.
                        var test = text.ToLower();

                        hasYear = test.Contains(date.ToString("yyyy")) || test.Contains(date.ToString("yy"));

                        hasMonth = test.Contains(date.ToString("MMMM").ToLower())
                            || test.Contains(date.ToString("MMM").ToLower())
                            || test.Contains(date.ToString("MM"))
                            || test.Contains(date.Month.ToString());

                        hasDay = test.Contains(date.ToString("dd"))
                                 || test.Contains(date.Day.ToString());

                        if (hasTime)
                        {
                            // Captures an hour with optional :minute, :second and AM/PM. It runs
                            // against the original text rather than the lowered copy, so only
                            // uppercase AM or PM fills the ampm group.
                            var regexString = "(?<hour>[0-9]{1,2})(:(?<minute>[0-9]{1,2})){0,1}(:(?<second>[0-9]{1,2})){0,1}( *(?<ampm>AM|PM){0,1})";
                            var regex = new Regex(regexString);
                            
                            // Get the last match (As the Time should be the last thing parsed)
                            var match = regex.Matches(text).OfType<Match>().LastOrDefault();
                            // Example: 3/5/2024 with the default format gives the matches 3, 5, 20
                            // and 24. The last one gives hour 24, which differs from the parsed
                            // hour 0, so the time is not confirmed and wasFullParse ends false.
                            if (match == null)
                            {
                                hadTimeAndTimeParsed = false;
                            }
                            else
                            {
                                int? hour = match.Groups["hour"].Success ? Int32.Parse(match.Groups["hour"].Value) : (int?)null;
                                int? minute = match.Groups["minute"].Success ? Int32.Parse(match.Groups["minute"].Value) : (int?)null;
                                int? second = match.Groups["second"].Success ? Int32.Parse(match.Groups["second"].Value) : (int?)null;
                                var ampm = match.Groups["ampm"].Success ? match.Groups["ampm"].Value.ToLower() : null;

                                // A PM hour is compared against the parsed hour minus 12, so 3 PM
                                // confirms date.Hour 15.
                                var hourParsed = hour.HasValue &&
                                    (
                                        (ampm == null && hour.Value == date.Hour)
                                        || (ampm == "am" && hour.Value == date.Hour)
                                        || (ampm == "pm" && hour.Value == date.Hour - 12)
                                    );
                                // A zero minute or second in the parsed date counts as confirmed
                                // even when the text leaves it out.
                                var minParsed = date.Minute == 0 || (minute.HasValue && minute.Value == date.Minute);
                                var secParsed = date.Second == 0 || (second.HasValue && second.Value == date.Second);

                                hadTimeAndTimeParsed = hourParsed && minParsed && secParsed;
                            }
                        }

                        // The time check only counts when the format has time parts.
                        wasFullParse = hasYear && hasMonth && hasDay && (!hasTime || hadTimeAndTimeParsed);
                       
                    }

                    return date;
                }

                // Only spaces are removed, so 12 am yesterday reaches the fused patterns as
                // 12amyesterday while other whitespace stays.
                var textWithoutWhitespaces = text.Replace(" ", string.Empty);

                var dateWithoutSlashes = dateWithoutSlashesRegex.Match(textWithoutWhitespaces);
                if (dateWithoutSlashes.Success)
                {
                    // Keep only the month, day and year parts of the format
                    var format = new string(dateTimeFormat.Where(c => c == 'M' || c == 'd' || c == 'y').ToArray());

                    // Parse the date without delimiters.
                    var value = dateWithoutSlashes.Value;
                    // With the default format the filtered string is MMddyyyy, so 03052024 reads
                    // as 5 March 2024. A failed exact parse falls through to the keyword checks.
                    if (DateTime.TryParseExact(value, format, useCultureInfo, DateTimeStyles.None, out date))
                    {
                        return date;
                    }
                }

                // From here each check returns on its first success, so the order sets precedence:
                // fused hour-plus-day forms before yesterday and tomorrow, firstofnextmonth before
                // nextmonth, and the bare am/pm forms last.
                var now = nowRegex.Match(textWithoutWhitespaces);
                if (now.Success)
                {
                    // now wins wherever it appears in the text and returns the current local time,
                    // including seconds.
                    return Now();
                }

                var midnightMatch = midnightRegex.Match(textWithoutWhitespaces);
                if (midnightMatch.Success)
                {
                    // Midnight and noon keep the selected date but replace its time; without a
                    // selection they use today's date.
                    if (currentSelection.HasValue)
                    {
                        DateTime dateMidnight = currentSelection.Value;
                        return new DateTime(dateMidnight.Year, dateMidnight.Month, dateMidnight.Day, 0, 0, 0);
                    }
                    else
                    {
                        return DateTime.Today;
                    }
                }

                var noonMatch = noonRegex.Match(textWithoutWhitespaces);
                if (noonMatch.Success)
                {
                    if (currentSelection.HasValue)
                    {
                        var currDateTime = currentSelection.Value;
                        return new DateTime(currDateTime.Year, currDateTime.Month, currDateTime.Day, 12, 0, 0);
                    }
                    else
                    {
                        return DateTime.Today.AddHours(12);
                    }
                }

                var xamYesterdayMatch = xamYesterdayRegex.Match(textWithoutWhitespaces);
                if (xamYesterdayMatch.Success)
                {
                    int hrsAm = GetNumberFromInput(numberRegex, xamYesterdayMatch.Value);
                    if (hrsAm != -1)
                    {
                        // 12am maps to hour 0, so 12amyesterday gives 00:00.
                        var parsedDate = new DateTime(Now().Year, Now().Month, Now().Day, hrsAm == 12 ? 0 : hrsAm, 0, 0);
                        // Subtracting a day after building today's hour crosses month and year
                        // boundaries correctly; 9amyesterday on 1 March becomes 09:00 on the last
                        // day of February.
                        return parsedDate.Subtract(new TimeSpan(1, 0, 0, 0));
                    }
                }

                var xpmYesterdayMatch = xpmYesterdayRegex.Match(textWithoutWhitespaces);
                if (xpmYesterdayMatch.Success)
                {
                    int hrsPm = GetNumberFromInput(numberRegex, xpmYesterdayMatch.Value);
                    if (hrsPm != -1)
                    {
                        // PM hours below 12 gain 12, so 7pmyesterday is 19:00 on yesterday's date
                        // and 12pm stays noon.
                        return DateTime.Today.AddDays(-1).AddHours(hrsPm >= 12 ? hrsPm : hrsPm + 12);
                    }
                }

                var xamTomorrowMatch = xamTomorrowRegex.Match(textWithoutWhitespaces);
                if (xamTomorrowMatch.Success)
                {
                    int hrsAm = GetNumberFromInput(numberRegex, xamTomorrowMatch.Value);
                    if (hrsAm != -1)
                    {
                        // Uses the same 12am-to-0 mapping as the yesterday form, then moves one
                        // day ahead.
                        var parsedDate = new DateTime(DateTime.Today.Year, DateTime.Today.Month, DateTime.Today.Day, hrsAm == 12 ? 0 : hrsAm, 0, 0);
                        return parsedDate.AddDays(1);
                    }
                }

                var xpmTomorrowMatch = xpmTomorrowRegex.Match(textWithoutWhitespaces);
                if (xpmTomorrowMatch.Success)
                {
                    int hrsPm = GetNumberFromInput(numberRegex, xpmTomorrowMatch.Value);
                    if (hrsPm != -1)
                    {
                        return DateTime.Today.AddDays(1).AddHours(hrsPm >= 12 ? hrsPm : hrsPm + 12);
                    }
                }

                // Keeps the selection's time of day on yesterday's date, then lets
                // CheckAndAddHoursMins replace it if the text names a time; yesterdayat9:15 gives
                // 09:15:00.
                var yesterdayMatch = yesterdayRegex.Match(textWithoutWhitespaces);
                if (yesterdayMatch.Success)
                {
                    DateTime parsedDate = default(DateTime);
                    if (currentSelection.HasValue)
                    {
                        DateTime givenTime = (DateTime)currentSelection;
                        DateTime todayWithGivenTime = DateTime.Today.Add(new TimeSpan(0, givenTime.Hour, givenTime.Minute, givenTime.Second));
                        parsedDate = todayWithGivenTime.Subtract(new TimeSpan(1, 0, 0, 0));
                    }
                    else
                    {
                        parsedDate = DateTime.Today.Subtract(new TimeSpan(1, 0, 0, 0));
                    }

                    return CheckAndAddHoursMins(textWithoutWhitespaces, parsedDate);
                }

                var todayMatch = todayRegex.Match(textWithoutWhitespaces);
                if (todayMatch.Success)
                {
                    // today starts from midnight and ignores the selection's time, unlike
                    // yesterday and tomorrow.
                    return CheckAndAddHoursMins(textWithoutWhitespaces, DateTime.Today.Date);
                }

                var tomorrowMatch = tomorrowRegex.Match(textWithoutWhitespaces);
                if (tomorrowMatch.Success)
                {
                    DateTime parsedDate;
                    if (currentSelection.HasValue)
                    {
                        DateTime givenTime = (DateTime)currentSelection;
                        // A TimeSpan of one day plus the selection's clock time lands on tomorrow
                        // at that time.
                        DateTime todayWithGivenTime = DateTime.Today.Add(new TimeSpan(1, givenTime.Hour, givenTime.Minute, givenTime.Second));
                        parsedDate = todayWithGivenTime;
                    }
                    else
                    {
                        parsedDate = DateTime.Today.AddDays(1);
                    }
                    return CheckAndAddHoursMins(textWithoutWhitespaces, parsedDate);
                }

                var lastWeekMatch = lastWeekRegex.Match(textWithoutWhitespaces);
                if (lastWeekMatch.Success)
                {
                    DateTime parsedDate;
                    if (currentSelection.HasValue)
                    {
                        DateTime currTime = (DateTime)currentSelection;
                        // Goes exactly seven days back from today at the selection's time; no week
                        // boundary is applied.
                        parsedDate = DateTime.Today.Add(new TimeSpan(0, currTime.Hour, currTime.Minute, currTime.Second)).Subtract(new TimeSpan(7, 0, 0, 0));
                    }
                    else
                    {
                        parsedDate = DateTime.Today.AddDays(-7);
                    }

                    return CheckAndAddHoursMins(textWithoutWhitespaces, parsedDate);
                }

                var nextWeekMatch = nextWeekRegex.Match(textWithoutWhitespaces);
                if (nextWeekMatch.Success)
                {
                    DateTime parsedDate;
                    if (currentSelection.HasValue)
                    {
                        DateTime currTime = (DateTime)currentSelection;
                        parsedDate = DateTime.Today.Add(new TimeSpan(7, currTime.Hour, currTime.Minute, currTime.Second));
                    }
                    else
                    {
                        parsedDate = DateTime.Today.AddDays(7);
                    }
                    return CheckAndAddHoursMins(textWithoutWhitespaces, parsedDate);
                }

                var firstNextMonthMatch = firstNextMonthRegex.Match(textWithoutWhitespaces);
                if (firstNextMonthMatch.Success)
                {
                    // firstofnextmonth is tested before nextmonth because nextmonth is a substring
                    // of it. Day 1 is used, with the selection's time or midnight.
                    var nextMonth = DateTime.Today.AddMonths(1);
                    if (currentSelection.HasValue)
                    {
                        DateTime currTime = (DateTime)currentSelection;
                        return CheckAndAddHoursMins(textWithoutWhitespaces, new DateTime(nextMonth.Year, nextMonth.Month, 1, currTime.Hour, currTime.Minute, currTime.Second));
                    }
                    else
                    {
                        return CheckAndAddHoursMins(textWithoutWhitespaces, new DateTime(nextMonth.Year, nextMonth.Month, 1, 0, 0, 0));
                    }
                }

                var nextMonthMatch = nextMonthRegex.Match(textWithoutWhitespaces);
                if (nextMonthMatch.Success)
                {
                    // AddMonths clamps to the last valid day, so 31 January gives the last day of
                    // February.
                    var nextMonth = DateTime.Today.AddMonths(1);
                    if (currentSelection.HasValue)
                    {
                        DateTime selectDate = (DateTime)currentSelection;
                        return CheckAndAddHoursMins(textWithoutWhitespaces, new DateTime(nextMonth.Year, nextMonth.Month, nextMonth.Day, selectDate.Hour, selectDate.Minute, selectDate.Second));
                    }
                    else
                    {
                        return CheckAndAddHoursMins(textWithoutWhitespaces, nextMonth);
                    }
                }

                // The ago and later offsets count from the current moment and ignore
                // currentSelection; 3hoursago is Now minus three hours.
                var xHrsAgoMatch = xHrsAgoRegex.Match(textWithoutWhitespaces);
                if (xHrsAgoMatch.Success)
                {
                    int numHrs = GetNumberFromInput("[0-9]+", xHrsAgoMatch.Value);
                    if (numHrs != -1)
                    {
                        return Now().Subtract(new TimeSpan(0, numHrs, 0, 0));
                    }
                }

                var xHrsLaterMatch = xHrsLaterRegex.Match(textWithoutWhitespaces);
                if (xHrsLaterMatch.Success)
                {
                    int numHrs = GetNumberFromInput("[0-9]+", xHrsLaterMatch.Value);
                    if (numHrs != -1)
                    {
                        return Now().AddHours(numHrs);
                    }
                }

                var xDaysAgoMatch = xDaysAgoRegex.Match(textWithoutWhitespaces);
                if (xDaysAgoMatch.Success)
                {
                    int numDays = GetNumberFromInput("[0-9]+", xDaysAgoMatch.Value);
                    if (numDays != -1)
                    {
                        return Now().Subtract(new TimeSpan(numDays, 0, 0, 0));
                    }
                }

                var xDaysLaterMatch = xDaysLaterRegex.Match(textWithoutWhitespaces);
                if (xDaysLaterMatch.Success)
                {
                    int numDays = GetNumberFromInput("[0-9]+", xDaysLaterMatch.Value);
                    if (numDays != -1)
                    {
                        return Now().AddDays(numDays);
                    }
                }

                // Signed offsets start from the selection and keep its time. Without a selection,
                // hours start from Now, while days, weeks and months start from midnight today.
                var plusxHrsMatch = plusxHrsRegex.Match(textWithoutWhitespaces);
                if (plusxHrsMatch.Success)
                {
                    // [0-9]+ reads the count without its sign; the direction comes from which
                    // regex matched.
                    int numHrs = GetNumberFromInput("[0-9]+", plusxHrsMatch.Value);
                    if (numHrs != -1)
                    {
                        if (currentSelection.HasValue)
                        {
                            DateTime givenTime = (DateTime)currentSelection;
                            return givenTime.AddHours(numHrs);
                        }

                        return Now().AddHours(numHrs);
                    }
                }

                var minusxHrsMatch = minusxHrsRegex.Match(textWithoutWhitespaces);
                if (minusxHrsMatch.Success)
                {
                    int numHrs = GetNumberFromInput("[0-9]+", minusxHrsMatch.Value);
                    if (numHrs != -1)
                    {
                        if (currentSelection.HasValue)
                        {
                            DateTime givenTime = (DateTime)currentSelection;
                            return givenTime.AddHours(-numHrs);
                        }

                        return Now().AddHours(-numHrs);
                    }
                }

                var plusxDaysMatch = plusxDaysRegex.Match(textWithoutWhitespaces);
                if (plusxDaysMatch.Success)
                {
                    int numDays = GetNumberFromInput("[0-9]+", plusxDaysMatch.Value);
                    if (numDays != -1)
                    {
                        if (currentSelection.HasValue)
                        {
                            DateTime givenTime = (DateTime)currentSelection;
                            return givenTime.AddDays(numDays);
                        }

                        return DateTime.Today.AddDays(numDays);
                    }
                }

                var minusxDaysMatch = minusxDaysRegex.Match(textWithoutWhitespaces);
                if (minusxDaysMatch.Success)
                {
                    int numDays = GetNumberFromInput("[0-9]+", minusxDaysMatch.Value);
                    if (numDays != -1)
                    {
                        if (currentSelection.HasValue)
                        {
                            DateTime givenTime = (DateTime)currentSelection;
                            return givenTime.AddDays(-numDays);
                        }

                        return DateTime.Today.AddDays(-numDays);
                    }
                }

                var plusxWeeksMatch = plusxWeeksRegex.Match(textWithoutWhitespaces);
                if (plusxWeeksMatch.Success)
                {
                    int numWeeks = GetNumberFromInput("[0-9]+", plusxWeeksMatch.Value);
                    if (numWeeks != -1)
                    {
                        if (currentSelection.HasValue)
                        {
                            DateTime givenTime = (DateTime)currentSelection;
                            // Counts large enough to leave the DateTime range make AddDays throw,
                            // and the catch below turns that into invalid input.
                            return givenTime.AddDays(numWeeks * 7);
                        }

                        return DateTime.Today.AddDays(numWeeks * 7);
                    }
                }

                var minusxWeeksMatch = minusxWeeksRegex.Match(textWithoutWhitespaces);
                if (minusxWeeksMatch.Success)
                {
                    int numWeeks = GetNumberFromInput("[0-9]+", minusxWeeksMatch.Value);
                    if (numWeeks != -1)
                    {
                        if (currentSelection.HasValue)
                        {
                            DateTime givenTime = (DateTime)currentSelection;
                            return givenTime.AddDays(-numWeeks * 7);
                        }

                        return DateTime.Today.AddDays(-numWeeks * 7);
                    }
                }

                var plusxMonthsMatch = plusxMonthsRegex.Match(textWithoutWhitespaces);
                if (plusxMonthsMatch.Success)
                {
                    int numMonths = GetNumberFromInput("[0-9]+", plusxMonthsMatch.Value);
                    if (numMonths != -1)
                    {
                        if (currentSelection.HasValue)
                        {
                            DateTime givenTime = (DateTime)currentSelection;
                            return givenTime.AddMonths(numMonths);
                        }

                        return DateTime.Today.AddMonths(numMonths);
                    }
                }

                var minusxMonthsMatch = minusxMonthsRegex.Match(textWithoutWhitespaces);
                if (minusxMonthsMatch.Success)
                {
                    int numMonths = GetNumberFromInput("[0-9]+", minusxMonthsMatch.Value);
                    if (numMonths != -1)
                    {
                        if (currentSelection.HasValue)
                        {
                            DateTime givenTime = (DateTime)currentSelection;
                            return givenTime.AddMonths(-numMonths);
                        }

                        return DateTime.Today.AddMonths(-numMonths);
                    }
                }

                // Bare hour forms zero the minutes and seconds on the selected date or on today.
                // 12am becomes hour 0, and the pm branch adds 12 to hours below 12.
                var xamMatch = xamRegex.Match(textWithoutWhitespaces);
                if (xamMatch.Success)
                {
                    int hrs = GetNumberFromInput(numberRegex, xamMatch.Value);
                    if (hrs != -1)
                    {
                        if (currentSelection.HasValue)
                        {
                            DateTime givenTime = (DateTime)currentSelection;
                            return new DateTime(givenTime.Year, givenTime.Month, givenTime.Day, hrs != 12 ? hrs : 0, 0, 0);
                        }
                        return new DateTime(DateTime.Today.Year, DateTime.Today.Month, DateTime.Today.Day, hrs != 12 ? hrs : 0, 0, 0);
                    }
                }

                var xpmMatch = xpmRegex.Match(textWithoutWhitespaces);
                if (xpmMatch.Success)
                {
                    int hrs = GetNumberFromInput(numberRegex, xpmMatch.Value);
                    if (hrs != -1)
                    {
                        if (currentSelection.HasValue)
                        {
                            DateTime givenTime = (DateTime)currentSelection;
                            return new DateTime(givenTime.Year, givenTime.Month, givenTime.Day, hrs >= 12 ? hrs : hrs + 12, 0, 0);
                        }
                        return new DateTime(DateTime.Today.Year, DateTime.Today.Month, DateTime.Today.Day, hrs >= 12 ? hrs : hrs + 12, 0, 0);
                    }
                }
            }
            catch (Exception exc)
            {
                // Every exception raised while parsing is logged under the DateUtilities name and
                // then treated as invalid input. This includes Int32.Parse failures and DateTime
                // constructor errors from out-of-range text.
                Log log = new Log("DateUtilities");
                log.LogError(exc.Message, exc);
            }
            // Reached after an exception or when no rule returned, so the caller keeps its current
            // selection.
            isValidInput = false;
            return currentSelection;
        }
        #endregion
    }
}
