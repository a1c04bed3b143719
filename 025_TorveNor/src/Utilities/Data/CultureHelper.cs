/*
 * Turns date-time and number format choices, given as enum values or their names, into .NET format
 * patterns, and applies such patterns to values. The string overloads parse the enum name and pass
 * it to the enum overloads, and GetDateTimeFormatString builds on GetDateTimeFormat, which reads
 * patterns from the culture's DateTimeFormatInfo. Methods ending in "String" return a composite
 * string such as "{0:N}" that ApplyFormat can use as it is, while the other getters return the
 * bare pattern. With no culture given, GetDateTimeFormatString falls back to the invariant
 * culture, while GetDateTimeFormat and DateTimeFormatting fall back to the current culture.
 */
using TorveNor.Design.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Portal;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;
using System.Globalization;
using System.Linq;
using ICSharpCode.SharpZipLib.Zip;
using System.Security.Cryptography;
using TorveNor.Design.Flow;
using TorveNor.Data.DataTypes;
using TorveNor.Design.Flow.Mapping;

namespace TorveNor.Utilities.Data
{
    public static class CultureHelper
    {
        public static string GetDateTimeFormatString(string dateTimeFormat, CultureInfo cultureInfo)
        {
            DateTimeFormat format;
            // Enum.TryParse matches the member name case-sensitively and also accepts numeric
            // strings; a name it cannot parse yields null rather than an exception.
            if (Enum.TryParse<DateTimeFormat>(dateTimeFormat, out format))
                return GetDateTimeFormatString(format, cultureInfo);
            return null;
        }

        public static string GetNumberFormatString(string numberFormat)
        {
            NumberFormat format;
            // Same rule as the date overload: an unknown name gives null, otherwise the "{0:X}"
            // string from the enum overload.
            if (Enum.TryParse<NumberFormat>(numberFormat, out format))
                return GetNumberFormatString(format);
            return null;
        }

        public static object ApplyFormat(object value, CultureInfo culture, string format)
        {
            // A null or empty format returns the value untouched, so the result is a string only
            // when a format was applied.
            if (!string.IsNullOrEmpty(format))
            {
                CultureInfo cu = culture ?? CultureInfo.InvariantCulture;
                // A format containing a brace is treated as a full composite string, such as the
                // "{0:N}" from GetNumberFormatString; otherwise it is a bare specifier and gets
                // wrapped. Example: format "N2", value 1234.5 and the invariant culture give
                // "{0:N2}" and then "1,234.50".
                if (format.Contains("{"))
                    value = string.Format(cu, format, value);
                else
                    value =  string.Format(cu, "{0:" + format + "}", value);
            }
            return value;
        }

        public static string GetDateTimeFormatString(DateTimeFormat dateTimeFormat, CultureInfo cultureInfo)
        {
            if (cultureInfo == null)
                cultureInfo = CultureInfo.InvariantCulture;

            DateTimeFormatInfo formatInfo = cultureInfo.DateTimeFormat;
            string indFormat = GetDateTimeFormat(dateTimeFormat, formatInfo);
            if(indFormat != null)
            {
                // The doubled braces escape to literal ones, so the pattern is wrapped as
                // "{0:pattern}". Example: ShortDateTime with the invariant culture gives
                // "MM/dd/yyyy HH:mm" and then "{0:MM/dd/yyyy HH:mm}".
                return string.Format("{{0:{0}}}", indFormat);
            }

            // Reached only when no pattern matched, so this returns null.
            return indFormat;
        }

        public static string GetDateTimeFormat(DateTimeFormat dateTimeFormat, CultureInfo cultureInfo)
        {
            // Unlike GetDateTimeFormatString, a null culture here means the current culture.
            if (cultureInfo == null)
                cultureInfo = CultureInfo.CurrentCulture;

            DateTimeFormatInfo formatInfo = cultureInfo.DateTimeFormat;
            string indFormat = GetDateTimeFormat(dateTimeFormat, formatInfo);
            return indFormat;
        }

        public static string GetDateTimeFormat(DateTimeFormat dateTimeFormat, DateTimeFormatInfo info)
        {
            // Both culture-based overloads pass a non-null DateTimeFormatInfo, so this throw is
            // reached only by callers that pass one in directly.
            if (info == null)
                throw new Exception("Invalid DateTimeFormatInfo");

            string format = null;

            switch (dateTimeFormat)
            {

                case DateTimeFormat.ShortTime: format = info.ShortTimePattern; break;
                case DateTimeFormat.LongTime: format = info.LongTimePattern; break;

                // Date and ShortDate share the culture's short date pattern.
                case DateTimeFormat.ShortDate:
                case DateTimeFormat.Date: format = info.ShortDatePattern; break;
                case DateTimeFormat.LongDate: format = info.LongDatePattern; break;

                // The combined formats join the date pattern and the time pattern with a single
                // space.
                case DateTimeFormat.ShortDateTime: format = string.Format("{0} {1}", info.ShortDatePattern, info.ShortTimePattern); break;
                case DateTimeFormat.LongDateTime: format = string.Format("{0} {1}", info.LongDatePattern, info.LongTimePattern); break;

                case DateTimeFormat.FullDateTime: format = info.FullDateTimePattern; break;
                case DateTimeFormat.YearMonth: format = info.YearMonthPattern; break;
                case DateTimeFormat.MonthDay: format = info.MonthDayPattern; break;
                // Year, Month and Day use fixed, zero-padded patterns that do not change with the
                // culture.
                case DateTimeFormat.Year: format = "yyyy"; break;
                case DateTimeFormat.Month: format = "MM"; break;
                case DateTimeFormat.Day: format = "dd"; break;

                // Enum values not listed give null, which the string-building callers pass on as
                // "no format".
                default: format = null; break;
            }

            return format;
        }

        public static string GetNumberFormatString(NumberFormat numberFormat)
        {
            string format = null;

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

            // Each recognised value becomes a composite string such as "{0:C}"; any other value
            // returns null.
            return format != null ? string.Format("{{0:{0}}}", format) : format; 
        }

        public static NumberFormat GetNumberFormat(string numberFormat, CultureInfo cultureInfo)
        {
            NumberFormat num = NumberFormat.General;
            if(cultureInfo == null)
            {
                cultureInfo = (CultureInfo)CultureInfo.InvariantCulture.Clone(); //clone so we don't mess up the original
            }
            else
            {
                cultureInfo = (CultureInfo)cultureInfo.Clone(); //clone so we don't mess up the original
            }
            if (!string.IsNullOrEmpty(numberFormat))
            {
                // Both "{0:N2}" and "N2" are accepted; the replacements strip the wrapper so that
                // only the specifier remains.
                if(numberFormat.StartsWith("{0:")) //take off identifier if present
                {
                    numberFormat = numberFormat.Replace("{0:", string.Empty).Replace("}", string.Empty);
                }
                // Only the first letter decides which value comes back, and the check is
                // case-sensitive, so "n2", "G" or an empty string all give General.
                if(numberFormat.StartsWith("C"))
                {
                    if(numberFormat.Length > 1) //has number after C - number is decimal places to display
                    {
                        int decimalPlaces = 0;
                        if (int.TryParse(numberFormat.Substring(1), out decimalPlaces))
                        {
                            cultureInfo.NumberFormat.CurrencyDecimalDigits = decimalPlaces;
                        }
                    }
                    num = NumberFormat.Currency;
                }
                else if(numberFormat.StartsWith("F"))
                {
                    if (numberFormat.Length > 1) //has number after F - number is decimal places to display
                    {
                        int decimalPlaces = 0;
                        if (int.TryParse(numberFormat.Substring(1), out decimalPlaces))
                        {
                            cultureInfo.NumberFormat.NumberDecimalDigits = decimalPlaces;
                        }
                    }
                    num = NumberFormat.FixedPoint;
                }
                else if(numberFormat.StartsWith("N"))
                {
                    if (numberFormat.Length > 1) //has number after N - number is decimal places to display
                    {
                        int decimalPlaces = 0;
                        if (int.TryParse(numberFormat.Substring(1), out decimalPlaces))
                        {
                            cultureInfo.NumberFormat.NumberDecimalDigits = decimalPlaces;
                        }
                    }
                    num = NumberFormat.Number;
                }
                else if(numberFormat.StartsWith("P"))
                {
                    if (numberFormat.Length > 1) //has number after P - number is decimal places to display
                    {
                        int decimalPlaces = 0;
                        if (int.TryParse(numberFormat.Substring(1), out decimalPlaces))
                        {
                            cultureInfo.NumberFormat.PercentDecimalDigits = decimalPlaces;
                        }
                    }
                    num = NumberFormat.Percent;
                }
            }
            return num;
        }

        public static string GetDateFormat(CultureInfo userCulture, DateFormats dateFormat)
        {
            
            // This pattern is used only when no culture is given and dateFormat is not one of the
            // cases below.
            string retVal = "M/d/yyyy";
            if (userCulture != null)
            {
                // A supplied culture always wins: its short date pattern is returned whatever
                // dateFormat asks for.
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
                        // These patterns do not depend on the culture's pattern; MMMM gives the
                        // full month name and MMM the abbreviated one.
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

        public static string DateTimeFormatting(DateTime dateTime, DateTimeFormat format, CultureInfo cultureInfo = null)
        {
            if (cultureInfo == null)
                cultureInfo = CultureInfo.CurrentCulture;          

            // Format is applied with cultureInfo, so names and separators come from the culture
            // passed in; if GetDateTimeFormat returns null, its general "G" format is used.
            return dateTime.ToString(GetDateTimeFormat(format, cultureInfo), cultureInfo);
        }
    }
}
