using TorveNor.Design.ConfigurationStorage.Attributes;
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Mapping.InputImpl;
using TorveNor.Utilities.Data;
using System.Globalization;
using TorveNor.Utilities;
using NCalc;
using TorveNor.Data.Caching;
using System.Xml.Serialization;
using TorveNor.Data;
using System.Web;
using Newtonsoft.Json;
using System.Data;
using System.Data.Common;
using System.Data.OleDb;
using System.Net.Http.Headers;
using System.Net.Mime;
using TorveNor.ServiceLayer;
using System.Xml.Schema;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.Xml;
using System.Net.Http;
using System.ServiceModel.Channels;
using System.ServiceModel.Dispatcher;
using TorveNor.Design.Flow.CoreRuleSteps;
using TorveNor.Design.Properties.Attributes;

namespace TorveNor.Design.Flow.CoreSteps.StandardSteps
{
    /// <summary>
    /// Date and time steps. Methods that read the current time use DateUtilities.Now() rather than
    /// DateTime.Now.
    /// </summary>
    [EmbeddedElement]
    [ShapeImageAndColorProvider(null, "flow step images|date.svg")]
    [AutoRegisterMethodsOnClass(true, "Data", "Dates")]
    [AutoRegisterMethodsAsRuleSteps(true, "Date Rules")]
    public class DateSteps
    {

        /// <summary>
        /// Adds a timespan to a date and returns the resulting date.
        /// Example: Date is 12/31/2013 and the timespan is 2 days, this function will return 01/02/2014.
        /// </summary>
        /// <param name="baseDate">The date to add the timespan to.</param>
        /// <param name="timeSpan">The timespan to add to the date.</param>
        public DateTime AddTimeSpan(DateTime baseDate, TimeSpan timeSpan)
        {
            DateTime date = baseDate.Add(timeSpan);
            return date;
        }

        /// <summary>
        /// Returns DateTime.Now the current date with the time.
        /// Example: If you call this method on 01/02/2014 at 15:30 the return value would be 01/02/2014 15:30
        /// </summary>
        public DateTime GetCurrentDate()
        {
            return DateUtilities.Now();
        }

        /// <summary>
        /// Returns DateTime.Now the current date with the time stripped away leaving just the date.
        /// Example: If you call this method on 01/02/2014 at 15:30 the return value would be 01/02/2014 00:00 which is why it's effectivley just the Date and not the time. 
        /// </summary>
        public DateTime GetCurrentDateWithoutTime()
        {
            return DateUtilities.Now().Date;
        }

        /// <summary>
        /// Adds the number of Days you specify to DateTime.Now and returns a DateTime for that time in the given timezone.
        /// Example: At current time the date is 01/02/2014 00:00 if you pass in the number 3 for Days the return value will be 01/05/2014 00:00
        /// </summary>
        /// <param name="days">The number of days you wish to extend the date. You can also use negative numbers to subtract from the current date.</param>
        public DateTime AddDaysFromNow(int days)
        {
            return DateUtilities.Now().AddDays(days);
        }

        /// <summary>
        /// Adds the number of hours you specify to DateTime.Now returns a DateTime for that time in the given timezone.
        /// Example: At current time the date is 01/02/2014 00:00 if you pass in the number 3 for Hours the return value will be 01/02/2014 03:00
        /// </summary>
        /// <param name="hours">The number of hours you wish to extend the date.</param>
        public DateTime AddHoursFromNow(int hours)
        {
            return DateUtilities.Now().AddHours(hours);
        }

        /// <summary>
        /// Adds the number of minutes you specify to DateTime.Now returns a DateTime for that time in the given timezone.
        /// Example: At current time the date is 01/02/2014 00:00 if you pass in the number 3 for Minutes the return value will be 01/02/2014 00:03
        /// </summary>
        /// <param name="mins">The number of minutes you wish to extend the date.</param>
        public DateTime AddMinsFromNow(int mins)
        {
            return DateUtilities.Now().AddMinutes(mins);
        }

        /// <summary>
        /// Adds the number of seconds you specify to DateTime.Now returns a DateTime for that time in the given timezone.
        /// Example: At current time the date is 01/02/2014 00:00 if you pass in the number 3 for Seconds the return value will be 01/02/2014 00:00:03
        /// </summary>
        /// <param name="seconds">The number of seconds you wish to extend the date.</param>
        public DateTime AddSecondsFromNow(int seconds)
        {
            return DateUtilities.Now().AddSeconds(seconds);
        }

        /// <summary>
        /// Takes a string representing a date and uses DateTime.Parse to convert it into a DateTime object.
        /// If the parse is succesful it will return the results of the parse, otherwise it will throw an exception.
        /// Example: The string "01/02/2014 00:00" would return a DateTime object of 01/02/2014 00:00
        /// </summary>
        /// <param name="date">The string you'd like to parse.</param>
        public DateTime ParseDate(string date)
        {
            DateTime parseDateTime = DateTime.MinValue;
            // Culture-sensitive parsing is tried first. Only if it fails is the compact form
            // tried, so "01022014" parses as January 2, 2014.
            if (!DateTime.TryParse(date, out parseDateTime))
            {
                // A null provider here means the current culture.
                if (DateTime.TryParseExact(date, "MMddyyyy", null, DateTimeStyles.None, out parseDateTime))
                {
                    return parseDateTime;
                }
                else
                {
                    throw new Exception("could not parse '" + date + "' into date time");
                }
            }
            else
                return parseDateTime;
        }

        /// <summary>
        /// Takes a string representing a date and the specified date format and uses DateTime.ParseExact to convert it into a DateTime object.
        /// If the parse is succesful it will return the results of the parse, otherwise it will throw an exception.
        /// Example: The string "01022014 00:00" and the format "MMddyyyy HH:mm" would return a DateTime object of 01/02/2014 00:00
        /// </summary>
        /// <param name="date">The string you'd like to parse.</param>
        public DateTime ParseDateWithFormat(string date, string format)
        {
            DateTime parseDateTime = DateTime.MinValue;
            // The invariant culture and an exact format make the result independent of the
            // server's culture settings.
            if (DateTime.TryParseExact(date, format, CultureInfo.InvariantCulture, DateTimeStyles.None, out parseDateTime))
            {
                return parseDateTime;
            }
            else
                throw new Exception("could not parse date [" + date + "[ with format [" + format + "]");
                
        }

        /// <summary>
        /// Parses a date written in the current user's culture (the account's, else the instance default).
        /// Example: with the culture en-GB, the string "31/1/2012" returns a DateTime object of 01/31/2012.
        /// </summary>
        /// <param name="date">The string you'd like to parse.</param>
        public DateTime ParseDateWithCurrentUserCulture(string date)
        {
            DateTime parseDateTime;
            if (DateTime.TryParse(date, CultureHelper.GetCurrentUserCulture(), DateTimeStyles.None, out parseDateTime))
                return parseDateTime;
            throw new Exception("could not parse '" + date + "' into date time");
        }

        /// <summary>
        /// Writes a date and time in the current user's date format and the portal's time format.
        /// Example: with the culture en-GB and the default time format, 11/29/2012 00:00 returns "29/11/2012 0:00:00".
        /// </summary>
        /// <param name="date">The date to write.</param>
        public string GetDateTimeStringWithCurrentUserCulture(DateTime date)
        {
            return date.ToString(CultureHelper.GetDateTimeFormat(), CultureHelper.GetCurrentUserCulture());
        }

        /// <summary>
        /// Takes two dates and returns the difference as a timespan.
        /// Example: Date A is 12/31/2013 Date B is 01/02/2014, this function will return a timespan of 2 days.
        /// </summary>
        /// <param name="firstDate">Chronologically, the first date in time.</param>
        /// <param name="secondDate">Chronologically, the second date in time.</param>
        public TimeSpan GetTimeSpanBetween(DateTime firstDate, DateTime secondDate)
        {
            // The result is negative when secondDate comes before firstDate.
            TimeSpan timeSpan = secondDate.Subtract(firstDate);
            return timeSpan;
        }

        /// <summary>
        /// Retreives the server side list of time zones.
        /// </summary>
        public string[] GetSystemTimeZones()
        {
            List<string> timeZones = new List<string>();
            
            System.Collections.ObjectModel.ReadOnlyCollection<TimeZoneInfo> sysTimezones = TimeZoneInfo.GetSystemTimeZones();
            foreach (var tz in sysTimezones)
            {
                timeZones.Add(tz.Id);
            }
            // The IDs are sorted by ordinal name, not by UTC offset.
            timeZones.Sort();
            return timeZones.ToArray();
        }

        /// <summary>
        /// Returns true if a given DateTime falls in a range of dates with time set to 12:00AM.
        /// This is useful when you want to know if a given date falls within a range and DON'T care
        /// about the time parameter.
        /// </summary>
        [ExcludeMethodOnAutoRegister]
        public bool DayBetween(DateTime firstDate, DateTime endDate, DateTime compareTo)
        {
            // Both ends are inclusive and only the date part is compared, so any time on endDate's
            // day still counts.
            return (compareTo.Date >= firstDate.Date && compareTo.Date <= endDate.Date);
        }

        [AutoRegisterMethodForMatrixRule]
        [AutoRegisterMethodAsRuleStep("Is Between")]
        [AutoRegisterMethod("Is Between", false)]
        /// <summary>
        /// Returns true if a given DateTime falls in a range of dates with time set to 12:00AM.
        /// This is useful when you want to know if a given date falls within a range and DON'T care
        /// about the time parameter.
        /// </summary>
        public bool IsDateBetween(DateTime dateToTest, DateTime startDate, DateTime endDate)
        {
            // Both ends are inclusive and times are dropped. A test date of 01/04 15:00 is inside
            // 01/01 to 01/04 12:00.
            return (dateToTest.Date >= startDate.Date && dateToTest.Date <= endDate.Date);
        }

        [AutoRegisterMethod("Is Date and Time Between", false)]
        [AutoRegisterMethodForMatrixRule]
        [AutoRegisterMethodAsRuleStep("Is Date and Time Between")]
        /// <summary>
        /// Returns true if a given DateTime falls in a range of dates INCLUDING time.
        /// This is useful when you want to know if a given date falls within a range and DO include the time in the comparison.
        /// EXAMPLE- CURRENT DATE IS 01/04/2014 15:00:00 
        /// START TIME 01/01/2014 00:00:00 
        /// END TIME 01/04/2014 12:00:00 
        /// If you use IsDateBetween you will get a TRUE value, if you use IsDateTimeBetween you will get a FALSE value because time is being compared as well.
        /// </summary>
        public bool IsDateTimeBetween(DateTime dateToTest, DateTime startDate, DateTime endDate)
        {
            // Both ends are inclusive and the full timestamps are compared.
            return (dateToTest >= startDate && dateToTest <= endDate);
        }

        [AutoRegisterMethod("Is Now Between", false)]
        [AutoRegisterMethodForMatrixRule]
        [AutoRegisterMethodAsRuleStep("Is Now Between")]
        /// <summary>
        /// Returns true if a DateTime.Now falls in a range of dates.
        /// This is useful when you want to know if the current time falls within a range.
        /// EXAMPLE- CURRENT DATE IS 01/03/2014 15:33:33 
        /// START TIME 01/02/2014 12:00:00 
        /// END TIME 01/10/2014 23:59:59 
        /// If you use IsNowBetween you will get a TRUE value, because timestamps are ACTUALLY being compared.
        /// </summary>
        public bool IsNowBetween(DateTime firstDate, DateTime endDate)
        {
            DateTime now = DateUtilities.Now();
            return (now >= firstDate && now <= endDate);
        }

        [AutoRegisterMethod("Greater Than (Date)", false)]
        [AutoRegisterMethodForMatrixRule]
        [AutoRegisterMethodAsRuleStep("Greater Than")]
        public bool IsGreaterThan(DateTime firstDate, DateTime endDate)
        {
            return firstDate > endDate;
        }

        [AutoRegisterMethod("Less Than (Date)", false)]
        [AutoRegisterMethodForMatrixRule]
        [AutoRegisterMethodAsRuleStep("Less Than")]
        public bool IsLessThan(DateTime firstDate, DateTime endDate)
        {
            return firstDate < endDate;
        }

        [AutoRegisterMethod("Greater Than Or Equal To (Date)", false)]
        [AutoRegisterMethodForMatrixRule]
        [AutoRegisterMethodAsRuleStep("Greater Than Or Equal To")]
        public bool IsGreaterThanOrEqualTo(DateTime firstDate, DateTime endDate)
        {
            return firstDate >= endDate;
        }

        [AutoRegisterMethod("Less Than Or Equal To (Date)", false)]
        [AutoRegisterMethodForMatrixRule]
        [AutoRegisterMethodAsRuleStep("Less Than Or Equal To")]
        public bool IsLessThanOrEqualTo(DateTime firstDate, DateTime endDate)
        {
            return firstDate <= endDate;
        }

        [AutoRegisterMethod("Is Same Day", false)]
        [AutoRegisterMethodForMatrixRule]
        [AutoRegisterMethodAsRuleStep("Is Same Day")]
        public bool IsSameDay(DateTime firstDate, DateTime endDate)
        {
            // Only the calendar day is compared. Kind and time zone are ignored.
            return firstDate.Date == endDate.Date;
        }

        [AutoRegisterMethod("In Timespan", false)]
        [AutoRegisterMethodForMatrixRule]
        [AutoRegisterMethodAsRuleStep("In Timespan")]
        public bool IsSameWithinTimeSpan(DateTime firstDate, DateTime endDate, TimeSpan tolerance)
        {

            long diff = Math.Abs(endDate.Subtract(firstDate).Ticks);
            return (diff <= tolerance.Ticks);
        }

        /// <summary>
        /// Returns a string representing the shorter date format of the date you pass in. 
        /// Example: If you pass in the DateTime 01/02/2014 18:23:22, the return value would be "01/02/2014" without the time appearing.
        /// </summary>
        public string GetShortDateString(DateTime date)
        {
            return date.ToShortDateString();
        }

        /// <summary>
        /// Returns an enum identifying the day of the week for a given DateTime. 
        /// Example: If you pass in the DateTime 01/02/2014 18:23:22, the return value would be "Thursday"
        /// </summary>
        public DayOfWeek GetDayOfWeek(DateTime date)
        {
            return date.DayOfWeek;
        }

        /// <summary>
        /// Returns an integer value between 1 and 365 (or 366 during leap years) 
        /// identifying the day of the year for a given DateTime. 
        /// Example: If you pass in the DateTime 01/02/2014 18:23:22, the return value would be "2" because January 2nd is the second day of the year.
        /// </summary>
        public int GetDayOfYear(DateTime date)
        {
            return date.DayOfYear;
        }

        /// <summary>
        /// Returns a TimeSpan with only the time portion of the passed in DateTime. 
        /// Example: If you pass in the DateTime 01/02/2014 18:23:22, the return value would be 18:23:22 because that's the time on that day.
        /// </summary>
        public TimeSpan GetTimeOfDay(DateTime date)
        {
            return date.TimeOfDay;
        }

        /// <summary>
        /// Returns the difference in years for the two dates. If you pass in the parameter ignoreOrder=true, it will return an Absolute value regardless of order.
        /// Example: If you pass in the DateTime 01/02/2014 for the first date, and 01/02/2015 for the second date, the return value would be 1 for the year difference between the two dates.
        /// </summary>
        public int GetDifferenceInYears(DateTime? OlderDate, DateTime? NewerDate, bool ignoreOrder = true)
        {
            if (!OlderDate.HasValue || !NewerDate.HasValue)
            {
                return 0;
            }
            else
            {
                // Only the year numbers are subtracted. 12/31/2014 and 01/01/2015 give 1 even
                // though they are one day apart.
                int diff = NewerDate.Value.Year - OlderDate.Value.Year;
                if(ignoreOrder)
                    diff = Math.Abs(diff);
                return diff;
            }
        }

        /// <summary>
        /// Returns the difference in months for the two dates. If you pass in the parameter ignoreOrder=true, it will return an Absolute value regardless of order.
        /// Example: If you pass in the DateTime 01/02/2014 for the first date, and 05/02/2014 for the second date, the return value would be 4 for the month difference between the two dates.
        /// </summary>
        public int GetDifferenceInMonths(DateTime? OlderDate, DateTime? NewerDate, bool ignoreOrder = true)
        {
            if (!OlderDate.HasValue || !NewerDate.HasValue)
            {
                return 0;
            }
            else
            {
                // Calendar months only, with days ignored. 01/31/2014 to 02/01/2014 gives 1, and
                // 01/02/2014 to 05/02/2014 gives 4×1... that is, 0×12 + 5 − 1 = 4.
                int diff = (NewerDate.Value.Year - OlderDate.Value.Year) * 12 + NewerDate.Value.Month - OlderDate.Value.Month;
                if(ignoreOrder)
                    diff = Math.Abs(diff);
                return diff;
            }
        }

        /// <summary>
        /// Returns the difference in days for the two dates. If you pass in the parameter ignoreOrder=true, it will return an Absolute value regardless of order.
        /// Example: If you pass in the DateTime 01/02/2014 for the first date, and 01/10/2014 for the second date, the return value would be 8 for the day difference between the two dates.
        /// </summary>
        public double GetDifferenceInDays(DateTime? OlderDate, DateTime? NewerDate, bool ignoreOrder = true)
        {
            if (!OlderDate.HasValue || !NewerDate.HasValue)
            {
                return 0;
            }
            else
            {
                // The result is fractional and includes the time. 01/02 00:00 to 01/03 12:00 gives
                // 1.5.
                double diff = (NewerDate.Value - OlderDate.Value).TotalDays;
                if(ignoreOrder)
                    diff = Math.Abs(diff);
                return diff;
            }
        }

        [AutoRegisterMethod("Timespan Is Greater Than", false)]
        [AutoRegisterMethodForMatrixRule]
        [AutoRegisterMethodAsRuleStep("Is Greater Than")]
        public bool TimespanIsGreaterThan(TimeSpan timeSpan, TimeSpan compareTo)
        {
            return timeSpan > compareTo;
        }

        /// <summary>
        /// Converts a UTC datetime to a different timezone.
        /// Useful for displaying a DateTime converted to a specific user's timezone, or used before saving a UTC datetime.
        /// </summary>
        /// <param name="input">The value to convert</param>
        /// <param name="timezoneName">The timezone to convert it to</param>
        /// <returns>The converted datetime</returns>
        /// <exception cref="Exception">Throws an exception if the timezone isn't defined on the server. You can pick from the Get Timezones.</exception>
        public DateTime ConvertFromUTCToTimezone(DateTime input, string timezoneName)
        {
            TimeZoneInfo fromTimeZone = TimeZoneInfo.Utc;
            // FindSystemTimeZoneById throws for an unknown ID rather than returning null, so the
            // check below is a fallback.
            TimeZoneInfo toTimeZone = TimeZoneInfo.FindSystemTimeZoneById(timezoneName);

            if (toTimeZone == null)
            {
                throw new Exception("Could not resolve timezone " + timezoneName);
            }

            // Unspecified input is taken to be UTC. Local-kind input is passed on unchanged to
            // ConvertTime, which requires the Kind to agree with the source zone.
            if (input.Kind == DateTimeKind.Unspecified)
            {
                input = DateTime.SpecifyKind(input, DateTimeKind.Utc);
            }

            return TimeZoneInfo.ConvertTime(input, fromTimeZone, toTimeZone);
        }

        /// <summary>
        /// Converts a UTC datetime to the local server time
        /// </summary>
        public DateTime ConvertFromUTCToServerTime(DateTime input)
        {
            TimeZoneInfo fromTimeZone = TimeZoneInfo.Utc;
            TimeZoneInfo toTimeZone = TimeZoneInfo.Local;

            // Same rule as ConvertFromUTCToTimezone: an Unspecified Kind is treated as UTC.
            if (input.Kind == DateTimeKind.Unspecified)
            {
                input = DateTime.SpecifyKind(input, DateTimeKind.Utc);
            }

            return TimeZoneInfo.ConvertTime(input, fromTimeZone, toTimeZone);
        }

        /// <summary>
        /// Converts a datetime from the server timezone into UTC
        /// </summary>
        public DateTime ConvertFromServerTimeToUTC(DateTime input)
        {
            TimeZoneInfo localTimezone = TimeZoneInfo.Local;
            TimeZoneInfo toTimeZone = TimeZoneInfo.Utc;

            // ConvertTime throws if the input Kind does not match the local source zone, for
            // example when the input is UTC-kind.
            return TimeZoneInfo.ConvertTime(input, localTimezone, toTimeZone);
        }

        /// <summary>
        /// Converts a datetime in the local server timezone into a datetime in another timezone
        /// </summary>
        /// <param name="input">The value to convert</param>
        /// <param name="timezoneName">The timezone to convert it to</param>
        /// <returns>The converted datetime</returns>
        /// <exception cref="Exception">Throws an exception if the timezone isn't defined on the server. You can pick from the Get Timezones.</exception>
        public DateTime ConvertFromServerTimeToTimeZone(DateTime input, string timezoneName)
        {
            TimeZoneInfo localTimezone = TimeZoneInfo.Local;
            TimeZoneInfo toTimeZone = TimeZoneInfo.FindSystemTimeZoneById(timezoneName);

            if (toTimeZone == null)
            {
                throw new Exception("Could not resolve timezone " + timezoneName);
            }

            return TimeZoneInfo.ConvertTime(input, localTimezone, toTimeZone);
        }

        /// <summary>
        /// Converts a datetime from one timezone to another
        /// </summary>
        /// <param name="input">The value to convert</param>
        /// <param name="fromTimezoneName">The name of the timezone to convert from ("Central Standard Time")</param>
        /// <param name="toTimezoneName">The name of the timezone to convert to ("Eastern Standard Time")</param>
        /// <returns>The converted datetime</returns>
        /// <exception cref="Exception">Throws an exception if either timezone isn't defined on the server. You can pick from the Get Timezones.</exception>
        public DateTime ConvertDateFromTimezone(DateTime input, string fromTimezoneName, string toTimezoneName)
        {
            TimeZoneInfo fromTimeZone = TimeZoneInfo.FindSystemTimeZoneById(fromTimezoneName);
            TimeZoneInfo toTimeZone = TimeZoneInfo.FindSystemTimeZoneById(toTimezoneName);

            if (fromTimeZone == null)
            {
                throw new Exception("Could not resolve timezone " + fromTimezoneName);
            }
            if (toTimeZone == null)
            {
                throw new Exception("Could not resolve timezone " + toTimezoneName);
            }

            // The input's Kind must agree with the source zone. A Local or Utc value whose zone
            // differs from fromTimeZone makes ConvertTime throw.
            return TimeZoneInfo.ConvertTime(input, fromTimeZone, toTimeZone);
        }

        [AutoRegisterMethod("Timespan Is Less Than", false)]
        [AutoRegisterMethodForMatrixRule]
        [AutoRegisterMethodAsRuleStep("Is Less Than")]
        public bool TimespanIsLessThan(TimeSpan timeSpan, TimeSpan compareTo)
        {
            return timeSpan < compareTo;
        }

        [AutoRegisterMethod("Timespan Is Between", new String[] { "Data", "Dates" }, false)]
        [AutoRegisterMethodForMatrixRule]
        [AutoRegisterMethodAsRuleStep("Is Between")]
        public bool TimespanIsBetwee(TimeSpan timeSpan, TimeSpan beginTime, TimeSpan endTime)
        {
            // Both ends are exclusive, so a value equal to beginTime or endTime gives false.
            return TimespanIsGreaterThan(timeSpan, beginTime) && TimespanIsLessThan(timeSpan, endTime);
        }

        /// <summary>
        /// Returns a DateTime in a string format given what format you specify.
        /// Example: If you pass in the DateTime 01/02/2014 18:23:22 for the date, and "HH:mm:ss MM-dd-yyyy" as the format, the return value would be "18:23:22 01-02-2014".
        /// </summary>
        public string GetFormattedDate(DateTime date, [DateFormatWarning]string format = "MM/dd/yyyy")
        {
            // The current culture supplies month names and separators. The "/" in the default
            // format becomes the culture's date separator.
            return date.ToString(format);
        }

        /// <summary>
        /// Returns a TimeSpan in a string format given what format you specify.
        /// Example: If you pass in the TimeSpan 18:23:22 for the time, and "hh\:mm\:ss" as the format, the return value would be "18:23:22".
        /// </summary>
        public string GetFormattedTimeSpan(TimeSpan time, string format = "hh\\:mm\\:ss")
        {
            return time.ToString(format);
        }

        /// <summary>
        /// Returns the short date string of a given DateTime, which effectivley removes the time.
        /// Example: If you pass in the DateTime 01/02/2014 18:23:22, the return string would be "01/02/2014"
        /// </summary>
        public string GetDateWithoutTime(DateTime date)
        {
            return date.ToShortDateString();
        }

        /// <summary>
        /// Returns the short time string of a given DateTime, which effectivley removes the date.
        /// Example: If you pass in the DateTime 01/02/2014 18:23:22, the return string would be "18:23"
        /// </summary>
        public string GetTimeWithoutDate(DateTime date)
        {
            return date.ToShortTimeString();
        }

        /// <summary>
        /// Returns the current time as a long string. Formatting is the same as ToLongTimeString()
        /// </summary>
        public string GetLongTimeString(DateTime date)
        {
            return date.ToLongTimeString();
        }

        /// <summary>
        /// Returns the current date as a long string. Formatting is the same as ToLongDateString()
        /// </summary>
        public string GetLongDateString(DateTime date)
        {
            return date.ToLongDateString();
        }

        /// <summary>
        /// Takes a Unix timestamp and returns a DateTime object in UTC.
        /// Example: Passing in 1393266944 will return "2/24/14 16:35:44"
        /// </summary>
        /// <param name="unixTime">The value representing the unix timestamp in seconds.</param>
        /// <returns>A a DateTime value in UTC.</returns>
        public static DateTime FromUnixTime(long unixTime)
        {
            // The epoch has an Unspecified kind, so the result is not marked as UTC even though it
            // is UTC by value.
            var epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Unspecified);
            return epoch.AddSeconds(unixTime);
        }


        /// <summary>
        /// Takes a DateTime and returns the Unix timestamp.
        /// Example: Passing in "2/24/14 16:35:44" will return 1393266944 (assuming the date is in UTC).
        /// </summary>
        /// <param name="date">A DateTime value to convert into a Unix timestamp.</param>
        /// <returns>Returns the Unix timestamp of the passed in value.</returns>
        public static long ToUnixTime(DateTime date)
        {
            var epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Unspecified);
            // The input's Kind is ignored, so a local time is treated as if it were UTC.
            // Fractional seconds are rounded by Convert.ToInt64.
            return Convert.ToInt64((date - epoch).TotalSeconds);
        }

        /// <summary>
        /// Takes a DateTime and returns a DateTime with the number of Days passed through added onto it.
        /// Example: Passing in "2/24/14 16:35:44" and 2 days will return "2/26/14 16:35:44".
        /// </summary>
        /// <param name="sourceDate">A DateTime value to add days to.</param>
        /// <param name="days">An integer value to add to the date.</param>
        /// <returns>Returns the updated DateTime.</returns>
        public static DateTime AddDays(DateTime sourceDate, int days)
        {
            return sourceDate.AddDays(days);
        }

        /// <summary>
        /// Takes a DateTime and returns a DateTime with the number of Months passed through added onto it.
        /// Example: Passing in "2/24/14 16:35:44" and 2 months will return "4/24/14 16:35:44"
        /// </summary>
        /// <param name="sourceDate">A DateTime value to add months to.</param>
        /// <param name="Months">An integer value to add to the date.</param>
        /// <returns>Returns the updated DateTime.</returns>
        public static DateTime AddMonths(DateTime sourceDate, int months)
        {
            return sourceDate.AddMonths(months);
        }

        /// <summary>
        /// Takes a DateTime and returns a DateTime with the number  of minutes passed through added onto it.
        /// Example: Passing in "2/24/14 16:35:44" and 2 minutes will return "2/24/14 16:37:44"
        /// </summary>
        /// <param name="sourceDate">A DateTime value to add minutes to.</param>
        /// <param name="Minutes">An integer value to add to the date.</param>
        /// <returns>Returns the updated DateTime.</returns>
        public static DateTime AddMinutes(DateTime sourceDate, int minutes)
        {
            return sourceDate.AddMinutes(minutes);
        }

        /// <summary>
        /// Takes a DateTime and returns a DateTime with the number of Years passed through added onto it.
        /// Example: Passing in "2/24/14 16:35:44" and 2 years will return "2/24/16 16:35:44"
        /// </summary>
        /// <param name="sourceDate">A DateTime value to add years to.</param>
        /// <param name="Years">An integer value to add to the date.</param>
        /// <returns>Returns the updated DateTime.</returns>
        public static DateTime AddYears(DateTime sourceDate, int years)
        {
            return sourceDate.AddYears(years);
        }


        /// <summary>
        /// Takes a DateTime sets the Time on that DateTime to the input Time.
        /// Example: The DateTime "03/14/2013 13:00:00" and given "23:34:55" as time, will return "03/14/2013 23:34:55"
        /// </summary>
        /// <param name="sourceDate">A DateTime value where to set the time on.</param>
        /// <param name="Hours"> The hours to set on the date time (can be null). </param>
        /// <param name="Minutes"> The minutes to set on the date time (can be null). </param>
        /// <param name="Seconds"> The seconds to set on the date time (can be null). </param>
        /// <returns>Returns the updated DateTime.</returns>
        public static DateTime SetTimeOnDate(DateTime sourceDate, int? Hours, int? Minutes, int? Seconds)
        {
            int hours, minutes, seconds;

            hours = Hours == null ? sourceDate.Hour : (int)Hours;
            minutes = Minutes == null ? sourceDate.Minute : (int)Minutes;
            seconds = Seconds == null ? sourceDate.Second : (int)Seconds;

            // Valid ranges are 0–23 for hours and 0–59 for minutes and seconds. The messages state
            // the upper limits as exclusive bounds.
            if (hours < 0 || hours > 23) { throw new BusinessRuleException("Hours must be between 0 and 24"); };
            if (minutes < 0 || minutes > 59) { throw new BusinessRuleException("Minutes must be between 0 and 60"); };
            if (seconds < 0 || seconds > 59) { throw new BusinessRuleException("Seconds must be between 0 and 60"); };

            // Milliseconds and Kind from sourceDate are dropped. The result always has Kind
            // Unspecified.
            return new DateTime(sourceDate.Year, sourceDate.Month, sourceDate.Day, hours, minutes, seconds);
        }


        /// <summary>
        /// Takes a DateTime sets the the Date on that DateTime to given inputs.
        /// Example: The DateTime "03/14/2013 13:00:00" with Month = "04" and Day = "25" will return "04/25/2013 13:00:00". 
        /// </summary>
        /// <param name="sourceDate">A DateTime value to set the date on.</param>
        /// <param name="Month">The month on the date (can be null).</param> 
        /// <param name="Day">The day to set on the date (can be null).</param> 
        /// <param name="Year">The year on the date (can be null).</param> 
        /// <returns>Returns the updated DateTime.</returns>
        public static DateTime SetDateOnDateTime(DateTime sourceDate, int? Month, int? Day, int? Year)
        {
            int month, day, year;

            month = Month == null ? sourceDate.Month : (int)Month;
            day = Day == null ? sourceDate.Day : (int)Day;
            year = Year == null ? sourceDate.Year : (int)Year;

            // Invalid combinations, such as day 31 in a 30-day month, throw
            // ArgumentOutOfRangeException. Milliseconds and Kind are dropped.
            return new DateTime(year, month, day, sourceDate.Hour, sourceDate.Minute, sourceDate.Second);
        }



        /// <summary>
        /// Takes a DateTime and subtracts the TimeSpan passed through added onto it.
        /// Example: Passing in "2/24/14 16:35:44" and a TimeSpan of 30 minutes will return "2/24/14 16:05:44"
        /// </summary>
        /// <param name="sourceDate">A DateTime value to subtract the timespan from.</param>
        /// <param name="timespan">The TimeSpan to subtract from the date</param>
        /// <returns>Returns the updated DateTime.</returns>
        public static DateTime SubtractTimespan(DateTime sourceDate, TimeSpan timespan)
        {
            return sourceDate.Subtract(timespan);
        }

        public int GetWeekOfYear(DateTime DateToCheck, CalendarWeekRule CalendarWeekRule, DayOfWeek FirstDayOfWeek)
        {
            return this.GetWeekOfYearByCalendarType(DateToCheck, CalendarWeekRule, FirstDayOfWeek, null);
        }

        public int GetWeekOfYearByCalendarType(DateTime DateToCheck, CalendarWeekRule CalendarWeekRule, DayOfWeek FirstDayOfWeek, string FullCalendarTypeName)
        {
            Type calendarType = null;
            if (String.IsNullOrEmpty(FullCalendarTypeName))
            {
                calendarType = typeof(GregorianCalendar);
            }
            else
            {
                // The named type must derive from Calendar and have a public parameterless
                // constructor, or the cast or the activation below fails.
                calendarType = TypeUtilities.FindTypeByFullName(FullCalendarTypeName, true);
            }

            Calendar calendar = (Calendar)Activator.CreateInstance(calendarType);

            return calendar.GetWeekOfYear(DateToCheck, CalendarWeekRule, FirstDayOfWeek);
        }
    }

    /// <summary>
    /// Same inputs as AfterDaysRule. Only the direction of the comparison is reversed.
    /// </summary>
    [EmbeddedElement]
    [Writable]
    [AutoRegisterRuleStep("Before Days", typeof(DateTime), "Date Rules")]
    public class BeforeDaysRule : AfterDaysRule
    {
        public BeforeDaysRule()
            : base()
        {
            VerbInfo = "is Before";
            AnchorData = new DataDescription(typeof(DateTime), ANCHOR_DATA_NAME);
        }

        protected override bool DoComparison(DateTime relativeDateTime, DateTime anchor)
        {
            // True when the anchor is on or before the point N days from now.
            return relativeDateTime >= anchor;
        }
    }

    [EmbeddedElement]
    [Writable]
    [AutoRegisterRuleStep("After Days", typeof(DateTime), "Date Rules")]
    public class AfterDaysRule : AbstractRuleStep, IDefaultInputMappingStep
    {
        public const String ANCHOR_DATA_NAME = "Anchor";

        public AfterDaysRule() : base()
        {
            VerbInfo = "is After";
            AnchorData = new DataDescription(typeof(DateTime), ANCHOR_DATA_NAME);
        }

        public override DataDescription[] InputData
        {
            get
            {
                return new DataDescription[]{
                    new DataDescription(typeof(int), "Days"),
                    new DataDescription(typeof(RelativeDateEnum), "Before Or After Today")
                };
            }
        }

        public override string GetValueInfo(IInputMapping[] mappings)
        {
            String days = "";
            IInputMapping dayInputMapping = (mappings ?? new IInputMapping[0]).FirstOrDefault(m => m != null && m.InputDataName == "Days");
            if (dayInputMapping != null)
            {
                if (dayInputMapping is ConstantInputMapping)
                {
                    Object dayConstant = (dayInputMapping as ConstantInputMapping).Value;
                    if (dayConstant != null)
                        days = dayConstant.ToString();
                }
            }

            String beforeOrAfter = "";
            IInputMapping beforeAfterInputMapping = (mappings ?? new IInputMapping[0]).FirstOrDefault(m => m != null && m.InputDataName == "Before Or After Today");
            if (beforeAfterInputMapping != null)
            {
                if (beforeAfterInputMapping is ConstantInputMapping)
                {
                    Object mappedValue = (beforeAfterInputMapping as ConstantInputMapping).Value;
                    if (mappedValue != null)
                        beforeOrAfter = mappedValue.ToString();
                }
            }

            // A readable summary is given only when both inputs are constants. Otherwise the
            // summary of each mapping is combined, and when neither route applies the text is
            // "[Computed]".
            if (!String.IsNullOrEmpty(days) && !String.IsNullOrEmpty(beforeOrAfter))
            {
                return days + " Days (" + beforeAfterInputMapping + ")";
            }
            else if (dayInputMapping != null && beforeAfterInputMapping != null)
            {
                return GetValueInfo(dayInputMapping) + " (" + GetValueInfo(beforeAfterInputMapping) + ")";
            }
            return "[Computed]";
        }

        public override bool Run(RuleStepExecutionData data)
        {
            int days = data.GetData<int>("Days");
            RelativeDateEnum RelativeDateEnum = data.GetData<RelativeDateEnum>("Before Or After Today");
            DateTime anchorDate = data.GetData<DateTime>(this.AnchorData.Name);
            DateTime relDate;
            // Any value other than Before counts as after today.
            if (RelativeDateEnum == RelativeDateEnum.InPast)
            {
                // Now minus days is the same as AddDays(-days), so a negative number of days
                // reverses the direction.
                relDate = DateUtilities.Now().Subtract(TimeSpan.FromDays(days));
            }
            else
            {
                relDate = DateUtilities.Now().AddDays(days);
            }

            return DoComparison(relDate, anchorDate);
        }

        protected virtual bool DoComparison(DateTime relativeDateTime, DateTime anchor)
        {
            // True when the anchor is on or after the relative moment.
            return relativeDateTime <= anchor;
        }

        public IInputMapping[] DefaultInputs
        {
            get
            {
                return new IInputMapping[] {
                    new ConstantInputMapping("Days", typeof(int).FullName, false, null, true),
                    new ConstantInputMapping("Before Or After Today", typeof(RelativeDateEnum).FullName, false, null, true)
                };
            }
        }

        protected override void OnAnchorDataChanged(DataDescription oldData, DataDescription newData)
        {
            base.OnAnchorDataChanged(oldData, newData);

            // Input data is raised as changed too, so the designer refreshes its inputs when the
            // anchor changes.
            this.OnPropertyChanged("InputData");
        }


    }
}
