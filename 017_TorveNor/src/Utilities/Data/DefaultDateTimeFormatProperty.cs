/*
 * Exposes one date-time value as a set of lazily built formatted views, plus a Date wrapper. Each
 * view is a DefaultDateTimeFormatSubProperty that holds the value and one DateTimeFormat. A view's
 * ToString clones a default culture, asks CultureHelper for that format's pattern and applies it
 * to the value. Values whose type is not a date-time fall back to their own ToString. Through
 * IConvertible, the outer object reports itself as a string and converts only to string or to its
 * own type; every other conversion throws.
 */
using TorveNor.Data.DataTypes;
using TorveNor.Design.Properties;
using System;
using System.Globalization;

namespace TorveNor.Utilities.Data
{
    public class DefaultDateTimeFormatProperty : IConvertible
    {
        /// <summary>
        /// The raw value shared by every view; it is set only in the constructor, so cached views
        /// always format the same value.
        /// </summary>
        private object dateTime;

        /// <summary>
        /// View caches, each null until its property is first read.
        /// </summary>
        DefaultDateTimeFormatSubProperty shortDateTime;
        DefaultDateTimeFormatSubProperty shortDate;
        DefaultDateTimeFormatSubProperty longDate;
        DefaultDateTimeFormatSubProperty shortTime;
        DefaultDateTimeFormatSubProperty longTime;
        DefaultDateTimeFormatSubProperty longDateTime;
        DefaultDateTimeFormatSubProperty yearMonth;
        DefaultDateTimeFormatSubProperty monthDay;
        DefaultDateTimeFormatSubProperty year;
        DefaultDateTimeFormatSubProperty month;
        DefaultDateTimeFormatSubProperty day;
        Date date;

        /// <summary>
        /// The value is kept as given. ToString calls its ToString first, so it must not be null
        /// there.
        /// </summary>
        public DefaultDateTimeFormatProperty(object dateTime)
        {
            this.dateTime = dateTime;
        }

        /// <summary>
        /// The attribute pairs each view with a label and a position, numbered 1 to 12 in
        /// declaration order.
        /// </summary>
        [PropertyClassification("Short Date and Time", 1)]
        public DefaultDateTimeFormatSubProperty ShortDateTime
        {
            get
            {
                // Builds the view on first read and stores it through the assignment inside ??, so
                // later reads return the same instance; the other eleven properties follow the
                // same pattern.
                return shortDateTime ?? (shortDateTime = new DefaultDateTimeFormatSubProperty(dateTime, DateTimeFormat.ShortDateTime));
            }
        }

        [PropertyClassification("Short Date", 2)]
        public DefaultDateTimeFormatSubProperty ShortDate
        {
            get
            {
                return shortDate ?? (shortDate = new DefaultDateTimeFormatSubProperty(dateTime, DateTimeFormat.ShortDate));
            }
        }

        [PropertyClassification("Full Date", 3)]
        public DefaultDateTimeFormatSubProperty LongDate
        {
            get
            {
                return longDate ?? (longDate = new DefaultDateTimeFormatSubProperty(dateTime, DateTimeFormat.LongDate));
            }
        }

        [PropertyClassification("Short Time", 4)]
        public DefaultDateTimeFormatSubProperty ShortTime
        {
            get
            {
                return shortTime ?? (shortTime = new DefaultDateTimeFormatSubProperty(dateTime, DateTimeFormat.ShortTime));
            }
        }

        [PropertyClassification("Full Time", 5)]
        public DefaultDateTimeFormatSubProperty LongTime
        {
            get
            {
                return longTime ?? (longTime = new DefaultDateTimeFormatSubProperty(dateTime, DateTimeFormat.LongTime));
            }
        }

        [PropertyClassification("Long Date and Time", 6)]
        public DefaultDateTimeFormatSubProperty LongDateTime
        {
            get
            {
                return longDateTime ?? (longDateTime = new DefaultDateTimeFormatSubProperty(dateTime, DateTimeFormat.LongDateTime));
            }
        }

        [PropertyClassification("Year and Month", 7)]
        public DefaultDateTimeFormatSubProperty YearMonth
        {
            get
            {
                return yearMonth ?? (yearMonth = new DefaultDateTimeFormatSubProperty(dateTime, DateTimeFormat.YearMonth));
            }
        }

        [PropertyClassification("Month and Day", 8)]
        public DefaultDateTimeFormatSubProperty MonthDay
        {
            get
            {
                return monthDay ?? (monthDay = new DefaultDateTimeFormatSubProperty(dateTime, DateTimeFormat.MonthDay));
            }
        }

        [PropertyClassification("Year", 9)]
        public DefaultDateTimeFormatSubProperty Year
        {
            get
            {
                return year ?? (year = new DefaultDateTimeFormatSubProperty(dateTime, DateTimeFormat.Year));
            }
        }

        [PropertyClassification("Month", 10)]
        public DefaultDateTimeFormatSubProperty Month
        {
            get
            {
                return month ?? (month = new DefaultDateTimeFormatSubProperty(dateTime, DateTimeFormat.Month));
            }
        }

        [PropertyClassification("Day", 11)]
        public DefaultDateTimeFormatSubProperty Day
        {
            get
            {
                return day ?? (day = new DefaultDateTimeFormatSubProperty(dateTime, DateTimeFormat.Day));
            }
        }

        [PropertyClassification("Date", 12)]
        public Date Date
        {
            get
            {
                // The unboxing cast needs a boxed DateTime or null; a value of any other type
                // makes the cast throw InvalidCastException on first read.
                return date ?? (date = new Date((DateTime?)dateTime));
            }
        }

        #region Boilerplate

        /// <summary>
        /// Returns the value's own text unless FormatUtilities counts its type as a date-time. In
        /// that case the text is rebuilt in the default culture's FullDateTime pattern.
        /// </summary>
        public override string ToString()
        {
            string result = dateTime.ToString();

            if (FormatUtilities.IsDateTime(dateTime.GetType()))
            {
                // Cloning gives a separate, writable copy, so nothing done with it here alters the
                // shared default culture.
                CultureInfo cultureInfo = (CultureInfo)NumberFormatCultureAccessor.GetDefaultCulture().Clone();

                // CultureHelper maps the FullDateTime value to this culture's pattern string, and
                // ApplyFormat then applies it to the raw value.
                string shortTimeFormat = CultureHelper.GetDateTimeFormatString(DateTimeFormat.FullDateTime, cultureInfo);
                result = CultureHelper.ApplyFormat(dateTime, cultureInfo, shortTimeFormat).ToString();
            }

            return result;
        }

        /// <summary>
        /// Reports the object as a string, the only primitive form it converts to.
        /// </summary>
        TypeCode IConvertible.GetTypeCode()
        {
            return TypeCode.String;
        }

        bool IConvertible.ToBoolean(IFormatProvider provider)
        {
            // Every Boolean, Char, DateTime and numeric conversion in this region throws
            // PlatformNotSupportedException, naming this type and the requested target.
            throw new PlatformNotSupportedException(string.Format("Cannot convert {0} to System.Boolean", GetType().FullName));
        }

        byte IConvertible.ToByte(IFormatProvider provider)
        {
            throw new PlatformNotSupportedException(string.Format("Cannot convert {0} to System.Byte", GetType().FullName));
        }

        char IConvertible.ToChar(IFormatProvider provider)
        {
            throw new PlatformNotSupportedException(string.Format("Cannot convert {0} to System.Char", GetType().FullName));
        }

        DateTime IConvertible.ToDateTime(IFormatProvider provider)
        {
            throw new PlatformNotSupportedException(string.Format("Cannot convert {0} to System.DateTime", GetType().FullName));
        }

        decimal IConvertible.ToDecimal(IFormatProvider provider)
        {
            throw new PlatformNotSupportedException(string.Format("Cannot convert {0} to System.Decimal", GetType().FullName));
        }

        double IConvertible.ToDouble(IFormatProvider provider)
        {
            throw new PlatformNotSupportedException(string.Format("Cannot convert {0} to System.Double", GetType().FullName));
        }

        short IConvertible.ToInt16(IFormatProvider provider)
        {
            throw new PlatformNotSupportedException(string.Format("Cannot convert {0} to System.Int16", GetType().FullName));
        }

        int IConvertible.ToInt32(IFormatProvider provider)
        {
            throw new PlatformNotSupportedException(string.Format("Cannot convert {0} to System.Int32", GetType().FullName));
        }

        long IConvertible.ToInt64(IFormatProvider provider)
        {
            throw new PlatformNotSupportedException(string.Format("Cannot convert {0} to System.Int64", GetType().FullName));
        }

        sbyte IConvertible.ToSByte(IFormatProvider provider)
        {
            throw new PlatformNotSupportedException(string.Format("Cannot convert {0} to System.SByte", GetType().FullName));
        }

        float IConvertible.ToSingle(IFormatProvider provider)
        {
            throw new PlatformNotSupportedException(string.Format("Cannot convert {0} to System.Single", GetType().FullName));
        }

        /// <summary>
        /// The provider is ignored; the text always comes from the default culture, as in ToString.
        /// </summary>
        string IConvertible.ToString(IFormatProvider provider)
        {
            return ToString();
        }

        /// <summary>
        /// Asking for this type returns the same instance and asking for string returns ToString's
        /// text; any other target type throws.
        /// </summary>
        object IConvertible.ToType(Type conversionType, IFormatProvider provider)
        {
            if (conversionType == typeof(DefaultDateTimeFormatProperty))
            {
                return this;
            }
            else if (conversionType == typeof(string))
            {
                return ToString();
            }

            throw new PlatformNotSupportedException(string.Format("Cannot convert {0} to {1}", GetType().FullName, conversionType.FullName));
        }

        ushort IConvertible.ToUInt16(IFormatProvider provider)
        {
            throw new PlatformNotSupportedException(string.Format("Cannot convert {0} to System.UInt16", GetType().FullName));
        }

        uint IConvertible.ToUInt32(IFormatProvider provider)
        {
            throw new PlatformNotSupportedException(string.Format("Cannot convert {0} to System.UInt32", GetType().FullName));
        }

        ulong IConvertible.ToUInt64(IFormatProvider provider)
        {
            throw new PlatformNotSupportedException(string.Format("Cannot convert {0} to System.UInt64", GetType().FullName));
        }

        #endregion

        /// <summary>
        /// One formatted view of the value. It keeps no cached text, so each ToString call formats
        /// the value again.
        /// </summary>
        public class DefaultDateTimeFormatSubProperty
        {
            /// <summary>
            /// The value is shared with the outer property and never replaced, so the view always
            /// formats that value.
            /// </summary>
            public DefaultDateTimeFormatSubProperty(object value, DateTimeFormat format)
            {
                this.value = value;
                this.format = format;
            }

            /// <summary>
            /// Holds a value by which a format is to be applied.
            /// </summary>
            private Object value;

            /// <summary>
            /// Holds format for a value.
            /// </summary>
            private DateTimeFormat format;

            /// <summary>
            /// Converts the current instance to a String of the held format.
            /// </summary>
            /// <returns>Culture sensitive text in the held format.</returns>
            public override string ToString()
            {
                // This plain text is the result when the type is not a date-time; the else branch
                // returns the same text directly.
                String _value = value.ToString();
                if (FormatUtilities.IsDateTime(value.GetType()))
                {
                    // Same cloning as the outer ToString, but the default culture is taken from
                    // DataDescriptionNumberFactory.
                    CultureInfo culture = (CultureInfo)DataDescriptionNumberFactory.GetDefaultCulture().Clone();
                    String format = CultureHelper.GetDateTimeFormatString(this.format, culture);
                    // The result of ApplyFormat is turned into text, replacing the plain text
                    // computed above.
                    _value = CultureHelper.ApplyFormat(value, culture, format).ToString();
                }
                else
                    return value.ToString();

                return _value;

            }
        }
    }
}
