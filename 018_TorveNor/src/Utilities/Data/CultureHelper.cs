/*
 * Turns DateTimeFormat and NumberFormat choices into .NET composite format strings of the form
 * "{0:pattern}", applies such strings to values, and maps a numeric format string back to a
 * NumberFormat. The string overloads parse an enum name and pass it to the enum overloads,
 * returning null when parsing fails. Date patterns come from the given culture's
 * DateTimeFormatInfo, with the invariant culture used when none is passed. The strings built by
 * the Get...FormatString methods contain a brace, so ApplyFormat uses them unchanged as composite
 * formats.
 */
using TorveNor;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;
using System;
using System.Globalization;
using System.Linq;

namespace TorveNor.Utilities.Data
{
    public static class CultureHelper
    {
        /// <summary>
        /// Enum.TryParse is case-sensitive here, so "shortdate" gives null. A numeric string such
        /// as "42" parses even when no member has that value, and it then reaches the enum
        /// overload's default branch, which returns null.
        /// </summary>
        public static String GetDateTimeFormatString(String dateTimeFormat, CultureInfo cultureInfo)
        {
            DateTimeFormat format;
            if (Enum.TryParse<DateTimeFormat>(dateTimeFormat, out format))
                return GetDateTimeFormatString(format, cultureInfo);
            else
                return null;
        }
        /// <summary>
        /// Same parsing rule as the date overload: an unknown name gives null, and a parsed value
        /// outside the five handled members also ends as null.
        /// </summary>
        public static String GetNumberFormatString(String numberFormat)
        {
            NumberFormat format;
            if (Enum.TryParse<NumberFormat>(numberFormat, out format))
                return GetNumberFormatString(format);
            else
                return null;
        }
        /// <summary>
        /// When format is null or empty, value is returned as it is, not converted to a string;
        /// otherwise the result is a formatted string.
        /// </summary>
        public static Object ApplyFormat(Object value, CultureInfo culture, string format)
        {
            if (!string.IsNullOrEmpty(format))
            {
                var cult = culture ?? CultureInfo.InvariantCulture;
                // A format containing "{" is taken as a full composite string, such as the "{0:C}"
                // built below. Anything else is a bare specifier and gets wrapped, so "N2" becomes
                // "{0:N2}" and 1234.5 renders as "1,234.50" under the invariant culture.
                if (format.Contains("{"))
                    value = String.Format(cult, format, new object[] { value });
                else
                    value = String.Format(cult, "{0:" + format + "}", new object[] { value });
            }
            return value;
        }

        /// <summary>
        /// Builds "{0:pattern}" from the culture's patterns. For example, ShortDateTime with the
        /// invariant culture joins "MM/dd/yyyy" and "HH:mm" into "{0:MM/dd/yyyy HH:mm}".
        /// </summary>
        public static String GetDateTimeFormatString(DateTimeFormat dateTimeFormat, CultureInfo cultureInfo)
        {
            if (cultureInfo == null)
                cultureInfo = CultureInfo.InvariantCulture;

            DateTimeFormatInfo formatInfo = cultureInfo.DateTimeFormat;
            String format = null;
            switch (dateTimeFormat)
            {
                case DateTimeFormat.ShortTime:
                    format = formatInfo.ShortTimePattern;
                    break;
                case DateTimeFormat.LongTime:
                    format = formatInfo.LongTimePattern;
                    break;
                case DateTimeFormat.ShortDate:
                    format = formatInfo.ShortDatePattern;
                    break;
                case DateTimeFormat.LongDate:
                    format = formatInfo.LongDatePattern;
                    break;
                case DateTimeFormat.ShortDateTime:
                    format = String.Format("{0} {1}", formatInfo.ShortDatePattern, formatInfo.ShortTimePattern);
                    break;
                case DateTimeFormat.LongDateTime:
                    format = String.Format("{0} {1}", formatInfo.LongDatePattern, formatInfo.LongTimePattern);
                    break;
                case DateTimeFormat.FullDateTime:
                    format = formatInfo.FullDateTimePattern;
                    break;
                case DateTimeFormat.YearMonth:
                    format = formatInfo.YearMonthPattern;
                    break;
                case DateTimeFormat.MonthDay:
                    format = formatInfo.MonthDayPattern;
                    break;
                // Year, Month and Day use fixed custom patterns that do not change with the
                // culture.
                case DateTimeFormat.Year:
                    format = "yyyy";
                    break;
                case DateTimeFormat.Month:
                    format = "MM";
                    break;
                case DateTimeFormat.Day:
                    format = "dd";
                    break;
                default:
                    format = null;
                    break;
            }
            // The doubled braces escape to literal braces, so the pattern "yyyy" becomes
            // "{0:yyyy}". An unhandled value leaves format null, and null is returned.
            return format != null ? String.Format("{{0:{0}}}", format) : format;
        }

        /// <summary>
        /// Maps the five handled members to standard numeric specifiers wrapped as "{0:G}", "{0:C}"
        /// and so on; any other value returns null.
        /// </summary>
        public static String GetNumberFormatString(NumberFormat numberFormat)
        {
            String format = null;

            if (numberFormat == NumberFormat.General)
            {
                format = "G";
            }
            else if (numberFormat == NumberFormat.Currency)
            {
                format = "C";
            }
            else if (numberFormat == NumberFormat.FixedPoint)
            {
                format = "F";
            }
            else if (numberFormat == NumberFormat.Number)
            {
                format = "N";
            }
            else if (numberFormat == NumberFormat.Percent)
            {
                format = "P";
            }

            return format != null ? String.Format("{{0:{0}}}", format) : format;
        }


        /// <summary>
        /// Reads the leading specifier letter of a format such as "C2" or "{0:P1}" and returns the
        /// matching NumberFormat. Null, empty, lowercase or unrecognized input returns General.
        /// </summary>
        public static NumberFormat GetNumberFormat(String numberFormat, CultureInfo cultureInfo)
        {
            NumberFormat format = NumberFormat.General;
            // The culture is cloned before any digit count is set, because the invariant culture
            // and other read-only cultures throw when their NumberFormatInfo is changed.
            if (cultureInfo == null)
            {
                cultureInfo = (CultureInfo)CultureInfo.InvariantCulture.Clone();
            }
            else
            {
                cultureInfo = (CultureInfo)cultureInfo.Clone();
            }

            if (!String.IsNullOrEmpty(numberFormat))
            {
                //remove format placeholder if needed
                if (numberFormat.StartsWith("{0:"))
                {
                    // Removes every "{0:" and every "}", so "{0:N2}" becomes "N2". Extra text
                    // survives: "{0:N2} kg" becomes "N2 kg", its digits then fail to parse, and
                    // the leading letter alone decides the result.
                    numberFormat = numberFormat.Replace("{0:", String.Empty).Replace("}", String.Empty);
                }

                if (numberFormat.StartsWith("C"))
                {
                    // Trailing digits, such as the 3 in "C3", set the decimal-digit count on the
                    // cloned culture. Text after the letter that is not an integer is ignored.
                    if (numberFormat.Length > 1)
                    {
                        int i = 0;
                        if (int.TryParse(numberFormat.Substring(1), out i))
                        {
                            cultureInfo.NumberFormat.CurrencyDecimalDigits = i;
                        }
                    }
                    format = NumberFormat.Currency;
                }
                else if (numberFormat.StartsWith("F"))
                {
                    if (numberFormat.Length > 1)
                    {
                        int i = 0;
                        if (int.TryParse(numberFormat.Substring(1), out i))
                        {
                            cultureInfo.NumberFormat.NumberDecimalDigits = i;
                        }
                    }
                    format = NumberFormat.FixedPoint;
                }
                else if (numberFormat.StartsWith("N"))
                {
                    if (numberFormat.Length > 1)
                    {
                        int i = 0;
                        if (int.TryParse(numberFormat.Substring(1), out i))
                        {
                            cultureInfo.NumberFormat.NumberDecimalDigits = i;
                        }
                    }
                    format = NumberFormat.Number;
                }
                else if (numberFormat.StartsWith("P"))
                {
                    if (numberFormat.Length > 1)
                    {
                        int i = 0;
                        if (int.TryParse(numberFormat.Substring(1), out i))
                        {
                            cultureInfo.NumberFormat.PercentDecimalDigits = i;
                        }
                    }
                    format = NumberFormat.Percent;
                }
            }

            return format;
        }
    }
}
