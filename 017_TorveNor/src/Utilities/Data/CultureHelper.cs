/*
 * Resolves the user's culture and turns date and number format choices into .NET pattern strings
 * for display. Culture comes from the root or current user context in UserContextHolder, with
 * account settings, the portal instance default, CultureInfo.CurrentCulture or InvariantCulture as
 * fallbacks that differ from method to method. Format choices arrive as DateTimeFormat or
 * NumberFormat enum values, or as their names, which the string overloads parse before delegating
 * to the enum overloads. Several results are wrapped as composite strings such as "{0:N}", a shape
 * ApplyFormat uses unchanged because it contains a brace.
 */
using static System.FormattableString;
using TorveNor.Data.DataTypes;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Services.Portal;
using System;
using System.Globalization;
using System.Linq;

namespace TorveNor.Utilities.Data
{
    public static class CultureHelper
    {
        // Look up the user's culture settings then fall back to the instance default culture, otherwise use current culture
        internal static string GetDefaultNumberGroupSeparator()
        {
            // The user culture's own separator wins when it is non-empty; the account and instance
            // settings below are only consulted when it is empty.
            var culture = UserContextHolder.GetRootUserContext().GetUserCulture();
            if (!string.IsNullOrEmpty(culture.NumberFormat.NumberGroupSeparator))
            {
                return culture.NumberFormat.NumberGroupSeparator;
            }

            var userCulture = UserContextHolder.GetRootUserContext().GetAccount().UserCulture;
            
            // The account's culture name has priority; the instance default is only used when the
            // account has none, and CurrentCulture when both are empty.
            if (string.IsNullOrEmpty(userCulture) && !string.IsNullOrEmpty(ModuleSettingsAccessor<PortalSettings>.GetSettings().InstanceDefaultCulture))
            {
                userCulture = ModuleSettingsAccessor<PortalSettings>.GetSettings().InstanceDefaultCulture;
            }

            // new CultureInfo throws CultureNotFoundException if the stored name is not a known
            // culture.
            culture = !string.IsNullOrEmpty(userCulture) ? new CultureInfo(userCulture) : CultureInfo.CurrentCulture;


            return culture.NumberFormat.NumberGroupSeparator;
        }
        

        /// <summary>
        /// Produces readable text: null gives "[null]", an empty string gives "[empty string]",
        /// DateTime and TimeSpan use the culture, and arrays are joined element by element through
        /// this same method. Any other type falls back to its culture-free ToString(). Example: new
        /// object[] { 1, null, "" } gives "1, [null], [empty string]".
        /// </summary>
        public static string ConvertToDisplayText(object obj, CultureInfo cultureInfo = null)
        {
            string rtnValue = obj != null ? obj.ToString() : null;
            // The culture is looked up before the null check, so the root user context is read on
            // every call, even for a null obj.
            cultureInfo = cultureInfo ?? UserContextHolder.GetRootUserContext().GetUserCulture();

            if (obj != null)
            {
                if (obj is DateTime)
                {
                    DateTime dt = (DateTime)obj;
                    rtnValue = dt.ToString(cultureInfo);
                }
                else if (obj is TimeSpan)
                {
                    TimeSpan ts = (TimeSpan)obj;
                    // "g" is the short general TimeSpan format, so one hour, two minutes and three
                    // seconds prints as 1:02:03 under the invariant culture, with no day part when
                    // it is zero.
                    rtnValue = ts.ToString("g", cultureInfo);
                }
                else if (obj is string str)
                {
                    rtnValue = string.IsNullOrEmpty(str) ? "[empty string]" : str;
                }
                else if(obj is Array arr)
                {
                    // The same culture is passed down, so nested arrays come out as one
                    // comma-separated list and their null elements still read "[null]".
                    rtnValue = string.Join(", ", arr.Cast<object>().Select(p => ConvertToDisplayText(p, cultureInfo)));
                }
            }
            else
            {
                rtnValue = "[null]";
            }
                
            return rtnValue;
        }

        /// <summary>
        /// Combines the date pattern from GetDateFormat with the time pattern chosen by the
        /// portal's TimeFormat setting; the two strings are concatenated as they are, with no
        /// separator added here.
        /// </summary>
        public static string GetDateTimeFormat()
        {
            string dateTimeFormat = GetDateFormat();
            TimeFormats format = PortalSettingsService.GetInternalPortalSettings().TimeFormat;
            dateTimeFormat += DateUtilities.GetFormatsString(format);
            return dateTimeFormat;
        }

        /// <summary>
        /// Uses the current (not the root) user context; only when it yields no culture does the
        /// portal's DateFormat setting decide the pattern.
        /// </summary>
        public static string GetDateFormat()
        {
            var culture = UserContextHolder.GetCurrent().GetUserCulture();

            if (culture != null)
                return culture.DateTimeFormat.ShortDatePattern;
            else
                return DateUtilities.GetFormatsString(PortalSettingsService.GetInternalPortalSettings().DateFormat);
        }

        /// <summary>
        /// Reformats anything whose text parses as a date: the value's ToString() is re-parsed with
        /// DateTime.TryParse under the current thread culture, then rendered with the date-only
        /// pattern for the Date type or the date-and-time pattern otherwise. Text that does not
        /// parse is returned as is, and null gives an empty string.
        /// </summary>
        public static string GetDateTimeFormattedValue(object value)
        {
            string result = string.Empty;            
            if (value != null)
            {
                result = value.ToString();
                if (DateTime.TryParse(result, out var dateValue))
                {
                    if (value.GetType() ==  typeof(Date))
                    {
                        result = dateValue.ToString(GetDateFormat());
                    }
                    else
                    {
                        result = dateValue.ToString(GetDateTimeFormat());
                    }
                }
            }
            return result;
        }

        public static CultureInfo GetCurrentUserCulture()
        {
            // Unlike GetDateFormat, this tolerates a null current context and returns null.
            return UserContextHolder.GetCurrent()?.GetUserCulture();
        }

        /// <summary>
        /// Returns the value unchanged when format is null or empty, and a formatted string
        /// otherwise. A format containing "{" is used as a full composite format; anything else is
        /// treated as a single specifier and wrapped, so "N2" with 1234.5 under the invariant
        /// culture becomes "{0:N2}" and yields "1,234.50". A null culture means InvariantCulture.
        /// </summary>
        public static object ApplyFormat(object value, CultureInfo culture, string format)
        {
            if (!string.IsNullOrEmpty(format))
            {
                var selectedFormatCulture = culture ?? CultureInfo.InvariantCulture;
                if (format.Contains("{"))
                    value = string.Format(selectedFormatCulture, format, value);
                else
                {
                    value = string.Format(selectedFormatCulture, "{0:" + format + "}", value);
                }
            }
        
            return value;
        }
        /// <summary>
        /// Enum.TryParse here is case-sensitive and also accepts numeric text, so "ShortDate" and
        /// that member's number both work while "shortdate" gives null.
        /// </summary>
        public static string GetDateTimeFormatString(string dateTimeFormat, CultureInfo cultureInfo)
        {
            DateTimeFormat format;
            if (Enum.TryParse<DateTimeFormat>(dateTimeFormat, out format))
                return GetDateTimeFormatString(format, cultureInfo);
            else
                return null;
        }

        /// <summary>
        /// The text must match a NumberFormat member name; anything else returns null.
        /// </summary>
        public static string GetNumberFormatString(string numberFormat)
        {
            NumberFormat format;
            if (Enum.TryParse<NumberFormat>(numberFormat, out format))
                return GetNumberFormatString(format);
            else
                return null;
        }

        /// <summary>
        /// Get a formatted date string
        /// </summary>
        /// <param name="dateTimeFormat"></param>
        /// <returns></returns>
        public static string GetDateTimeFormatString(DateTimeFormat dateTimeFormat, CultureInfo cultureInfo)
        {
            // Defaults to InvariantCulture here, while the GetDateTimeFormat overloads below
            // default to CurrentCulture.
            cultureInfo ??= CultureInfo.InvariantCulture;

            var dateInfo = cultureInfo.DateTimeFormat;
            var formatString = GetDateTimeFormat(dateTimeFormat, dateInfo);
            // A null pattern stays null; any other pattern is wrapped, so ShortDate under
            // InvariantCulture gives "{0:MM/dd/yyyy}".
            return formatString == null ? formatString : $"{{0:{formatString}}}";
        }

        public static string GetDateTimeFormat(DateTimeFormat dateTimeFormat, CultureInfo cultureInfo)
        {
            cultureInfo ??= CultureInfo.CurrentCulture;
            var dateInfo = cultureInfo.DateTimeFormat;
            return GetDateTimeFormat(dateTimeFormat, dateInfo);
        }

        public static string GetDateTimeFormat(DateTimeFormat dateTimeFormat)
        {
            var dateInfo = CultureInfo.CurrentCulture.DateTimeFormat;
            return GetDateTimeFormat(dateTimeFormat, dateInfo);
        }

        public static string GetDateTimeFormat(DateTimeFormat dateTimeFormat, DateTimeFormatInfo info)
        {
            // The CultureInfo overloads above never reach this throw, because they substitute a
            // culture before reading its DateTimeFormat.
            if (info == null)
                throw new LoggedException("Invalid DateTimeFormatInfo");
            string formatString = null;
            // ShortDate and Date share one pattern; the combined cases join the date and time
            // patterns with a single space; Year, Month and Day use fixed patterns that ignore the
            // culture; any other value yields null.
            switch (dateTimeFormat)
            {
                case DateTimeFormat.ShortTime:
                    formatString = info.ShortTimePattern;
                    break;
                case DateTimeFormat.LongTime:
                    formatString = info.LongTimePattern;
                    break;
                case DateTimeFormat.ShortDate:
                case DateTimeFormat.Date:
                    formatString = info.ShortDatePattern;
                    break;
                case DateTimeFormat.LongDate:
                    formatString = info.LongDatePattern;
                    break;
                case DateTimeFormat.ShortDateTime:
                    formatString = $"{info.ShortDatePattern} {info.ShortTimePattern}";
                    break;
                case DateTimeFormat.LongDateTime:
                    formatString = $"{info.LongDatePattern} {info.LongTimePattern}";
                    break;
                case DateTimeFormat.FullDateTime:
                    formatString = info.FullDateTimePattern;
                    break;
                case DateTimeFormat.YearMonth:
                    formatString = info.YearMonthPattern;
                    break;
                case DateTimeFormat.MonthDay:
                    formatString = info.MonthDayPattern;
                    break;
                case DateTimeFormat.Year:
                    formatString = "yyyy";
                    break;
                case DateTimeFormat.Month:
                    formatString = "MM";
                    break;
                case DateTimeFormat.Day:
                    formatString = "dd";
                    break;
                default:
                    formatString = null;
                    break;
            }
            return formatString;
        }

        /// <summary>
        /// Get a formatted number string
        /// </summary>
        /// <param name="numberFormat"></param>
        /// <returns></returns>
        public static string GetNumberFormatString(NumberFormat numberFormat)
        {
            // Maps the enum to a standard numeric specifier and wraps it, so Currency gives
            // "{0:C}"; values other than the five listed give null.
            string formatString = null;
            if (numberFormat == NumberFormat.General)
                formatString = "G";
            else if (numberFormat == NumberFormat.Currency)
                formatString = "C";
            else if (numberFormat == NumberFormat.FixedPoint)
                formatString = "F";
            else if (numberFormat == NumberFormat.Number)
                formatString = "N";
            else if (numberFormat == NumberFormat.Percent)
                formatString = "P";
            return formatString == null ? formatString : $"{{0:{formatString}}}";
        }

        /// <summary>
        /// Reads a format such as "{0:C2}" or "N3" back into a NumberFormat by its first letter
        /// once the "{0:" prefix is removed. Null, empty and unrecognised text, including lowercase
        /// letters, give General. Example: "{0:P1}" becomes "P1" and returns Percent.
        /// </summary>
        public static NumberFormat GetNumberFormat(string numberFormat, CultureInfo cultureInfo)
        {
            NumberFormat result = NumberFormat.General;

            // set a default culture if necassary
            if (cultureInfo == null)
                cultureInfo = (CultureInfo)CultureInfo.InvariantCulture.Clone();
            else
                cultureInfo = (CultureInfo)cultureInfo.Clone();

            if (!string.IsNullOrEmpty(numberFormat))
            {
                // Replace removes every "}" in the text, not only the closing one.
                if (numberFormat.StartsWith("{0:"))
                    numberFormat = numberFormat.Replace("{0:", string.Empty).Replace("}", string.Empty);

                if (numberFormat.StartsWith("C"))
                {
                    if (numberFormat.Length > 1)
                    {
                        int digit = 0;
                        if(int.TryParse(numberFormat.Substring(1), out digit))
                            cultureInfo.NumberFormat.CurrencyDecimalDigits = digit;
                    }
                    result = NumberFormat.Currency;
                }
                else if (numberFormat.StartsWith("F"))
                {
                    if (numberFormat.Length > 1)
                    {
                        int digit = 0;
                        if (int.TryParse(numberFormat.Substring(1), out digit))
                            cultureInfo.NumberFormat.NumberDecimalDigits = digit;
                    }
                    result = NumberFormat.FixedPoint;
                }
                else if (numberFormat.StartsWith("N"))
                {
                    if (numberFormat.Length > 1)
                    {
                        int digit = 0;
                        if (int.TryParse(numberFormat.Substring(1), out digit))
                            cultureInfo.NumberFormat.NumberDecimalDigits = digit;
                    }
                    result = NumberFormat.Number;
                }
                else if (numberFormat.StartsWith("P"))
                {
                    if (numberFormat.Length > 1)
                    {
                        int digit = 0;
                        if (int.TryParse(numberFormat.Substring(1), out digit))
                            cultureInfo.NumberFormat.PercentDecimalDigits = digit;
                    }
                    result = NumberFormat.Percent;
                }
            }

            return result;

        }

        /// <summary>
        /// This method will format a DateTime value into a string with the user specific culture set
        /// </summary>
        /// <param name="dateTime"></param>
        /// <param name="format"></param>
        /// <param name="cultureInfo"></param>
        /// <returns></returns>
        public static string DateTimeFormatting(DateTime dateTime, DateTimeFormat format, CultureInfo cultureInfo = null)
        {
            // set a default culture if necassary
            if (cultureInfo == null)
                cultureInfo = CultureInfo.CurrentCulture;

            // Format is applied with cultureInfo, so the patterns, names and separators all come
            // from the given culture.
            return dateTime.ToString(GetDateTimeFormat(format, cultureInfo), cultureInfo);
        }

        /// <summary>
        /// The user culture's short date pattern takes priority over dateFormat; only with a null
        /// culture does dateFormat choose between the current culture's long pattern and two fixed
        /// day-month-year patterns with full or abbreviated month names. Any other DateFormats
        /// value keeps "M/d/yyyy".
        /// </summary>
        public static string GetDateFormat(CultureInfo userCulture, DateFormats dateFormat)
        {

            string retVal = "M/d/yyyy";
            if (userCulture != null)
            {
                retVal = userCulture.DateTimeFormat.ShortDatePattern;
            }
            else
            {
                switch (dateFormat)
                {


                    case DateFormats.Long:
                        retVal = CultureInfo.CurrentCulture.DateTimeFormat.LongDatePattern;
                        break;
                    case DateFormats.ShortDateWithFullMonthname:
                        retVal = "dd-MMMM-yyyy";
                        break;
                    case DateFormats.ShortDateWithShortMonthname:
                        retVal = "dd-MMM-yyyy";
                        break;
                        default:
                            break;

                }
            }

            return retVal;
        }
    }
}
