/*
 * Type checks and parsing helpers for numeric and date values. IsNumber matches the eleven numeric
 * types in NumberTypes after unwrapping Nullable, and TryParseNumericType parses a string into one
 * of those same types using the current user's culture. The other members map a DateFormat to a
 * custom format string and count the decimal digits in a number's text. The string constants are
 * display labels and are not used by the methods here.
 */
using System;
using System.Linq;
using System.Globalization;
using TorveNor.Data.DataTypes;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.Utilities.Data
{
    public static class FormatUtilities
    {
        /// <summary>
        /// Lists only non-nullable types; IsNumber unwraps nullable forms before checking this
        /// list.
        /// </summary>
        public static readonly Type[] NumberTypes = new[]
        {
            typeof (Byte),
            typeof (SByte),
            typeof (Int16),
            typeof (int),
            typeof (Int64),
            typeof (UInt16),
            typeof (UInt32),
            typeof (UInt64),
            typeof (Decimal),
            typeof (float),
            typeof (Double)
        };

        public const string ShortDateTimeDescription = "Short Date and Time";

        public const string ShortDateDescription = "Short Date";

        public const string LongDateDescription = "Full Date";

        public const string ShortTimeDescription = "Short Time";

        public const string LongTimeDescription = "Full Time";

        public const string LongDateTimeDescription = "Long Date and Time";

        public const string FullDateTimeDescription = "Full Date and Time";

        public const string YearMonthDescription = "Year and Month";

        public const string MonthDayDescription = "Month and Day";

        public const string YearDescription = "Year";

        public const string MonthDescription = "Month";

        public const string DayDescription = "Day";

        public const string OtherDescription = "Other";

        public const string DecisionsDate = "Date";

        public static bool IsNumber(Type type)
        {
            if (type == null)
            {
                return false;
            }
            if (TypeExtensions.IsNullable(type))
            {
                // For int? the check runs on int, so nullable numerics count as numbers.
                type = Nullable.GetUnderlyingType(type);
            }
            return NumberTypes.Contains(type);
        }

        /// <summary>
        /// numericType must be the non-nullable type, because typeof(int?) matches no branch and
        /// throws. Nullability is passed separately through isNullableType.
        /// </summary>
        internal static bool TryParseNumericType(Type numericType, string s, out object val, bool isNullableType = false)
        {
            // With the user's culture, "1.234,5" parses as 1234.5 for a culture that uses comma
            // decimals. NumberStyles.Any also allows signs, parentheses, thousands separators,
            // currency symbols and exponents.
            var culture = UserContextHolder.GetCurrent().GetUserCulture();
            NumberStyles style = NumberStyles.Any;

            if (string.IsNullOrEmpty(s))
            {
                // A blank string counts as success: the result is null for a nullable target,
                // otherwise the type's zero, such as 0 for int.
                val = isNullableType ? null : Activator.CreateInstance(numericType);
                // failed w/o blank string anyways so return true here
                return true;
            }

            bool result;
            if (numericType == typeof(sbyte))
            {
                sbyte sbyteVal;
                result = sbyte.TryParse(s, style, culture, out sbyteVal);
                // When parsing fails, for example "300" as sbyte, TryParse leaves zero in the out
                // value, so only the false result signals the failure.
                val = sbyteVal;
            }
            else if (numericType == typeof(byte))
            {
                byte byteVal;
                result = byte.TryParse(s, style, culture, out byteVal);
                val = byteVal;
            }
            else if (numericType == typeof(short))
            {
                short shortVal;
                result = short.TryParse(s, style, culture, out shortVal);
                val = shortVal;
            }
            else if (numericType == typeof(int))
            {
                int intVal;
                result = int.TryParse(s, style, culture, out intVal);
                val = intVal;
            }
            else if (numericType == typeof(long))
            {
                long longVal;
                result = long.TryParse(s, style, culture, out longVal);
                val = longVal;
            }
            else if (numericType == typeof(ushort))
            {
                ushort ushortVal;
                result = ushort.TryParse(s, style, culture, out ushortVal);
                val = ushortVal;
            }
            else if (numericType == typeof(uint))
            {
                uint uintVal;
                result = uint.TryParse(s, style, culture, out uintVal);
                val = uintVal;
            }
            else if (numericType == typeof(ulong))
            {
                ulong ulongVal;
                result = ulong.TryParse(s, style, culture, out ulongVal);
                val = ulongVal;
            }
            else if (numericType == typeof(float))
            {
                float floatVal;
                result = float.TryParse(s, style, culture, out floatVal);
                val = floatVal;
            }
            else if (numericType == typeof(double))
            {
                double doubleVal;
                result = double.TryParse(s, style, culture, out doubleVal);
                val = doubleVal;
            }
            else if (numericType == typeof(decimal))
            {
                decimal decimalVal;
                result = decimal.TryParse(s, style, culture, out decimalVal);
                val = decimalVal;
            }
            else 
            {
                // Only the types listed in NumberTypes have branches.
                throw new Exception("Unknown numeric type encountered: " + numericType);
            }

            return result;
        }

        public static bool IsDateTime(Type type)
        {
            if (type == null)
            {
                return false;
            }
            // DateTime? is listed explicitly because, unlike IsNumber, this method does not unwrap
            // Nullable.
            return type == typeof(DateTime) || type == typeof(Date) || type == typeof(DateTime?);
        }

        /// <summary>
        /// Any DateFormat other than the three listed falls back to month-first. In .NET custom
        /// formats "/" is replaced by the culture's date separator, so formatted output may use "."
        /// or "-".
        /// </summary>
        public static string GetDateFormatString(DateFormat dateFormat)
        {
            switch (dateFormat)
            {
                case DateFormat.MM_DD_YYYY:
                    return "MM/dd/yyyy";
                case DateFormat.DD_MM_YYYY:
                    return "dd/MM/yyyy";
                case DateFormat.YYYY_MM_DD:
                    return "yyyy/MM/dd";
                default:
                    return "MM/dd/yyyy";
            }
        }

        /// <summary>
        /// Counts the characters after the '.' in the value's ToString text; for example 3.25 gives
        /// "3.25" and so 2. Text without a '.' gives 0, such as an integer, a whole-valued double
        /// or a value printed with a comma decimal separator under the current culture.
        /// </summary>
        public static int GetDecimalPlacesFromValue(object val)
        {
            int decimals = 0;
            var type = val?.GetType();
            if (val != null && IsNumber(type))
            {
                string[] split = val.ToString().Split('.') ?? new string[] { };
                if (split.Length == 2)
                {
                    decimals = split[1].Length;
                }
            }
            return decimals;
        }
    }
}
