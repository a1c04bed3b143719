/*
 * Exposes a DateTime as a fixed set of named, read-only parts for a data-mapping layer, and wraps
 * the value in objects that render it in culture-dependent formats. The factory lists the parts in
 * GetDescriptions, gives their types in GetMemberType and computes them in GetValue. All three
 * match members by the same name strings, so a name added or renamed in one must change in the
 * others. Every write through SetValue throws. Asking for the Formatting part yields a
 * DefaultDateTimeFormatProperty, whose properties lazily build one
 * DefaultDateTimeFormatSubProperty per format; each formats the wrapped value only when its
 * ToString is called, using a copy of the default culture.
 */
using TorveNor.Design.Flow.Mapping;
using System;
using System.Collections.Generic;

namespace TorveNor.Utilities.Data
{
    /// <summary>
    /// This class handles the deconstruction of Date-Time types.
    /// </summary>
    internal sealed class DataDescriptionDateTimeFactory : DataDescriptionTypeBasedFactory
    {
        /// <summary>
        /// Public and not readonly, unlike the constants below. GetDescriptions, GetValue and
        /// GetMemberType read it on each call, so reassigning it renames this part for all three at
        /// once.
        /// </summary>
        public static string FIRST_OF_MONTH_NAME = "Start Of month";
        /// <summary>
        /// Key for the part giving the first day of the value's year at midnight; it can be
        /// reassigned in the same way as the field above.
        /// </summary>
        public static string FIRST_OF_YEAR_NAME = "Start Of year";
        /// <summary>
        /// Each name below is both the label used in GetDescriptions and the key that GetValue and
        /// GetMemberType compare with ==. That comparison is ordinal and case-sensitive, so a
        /// caller passing "date" finds nothing.
        /// </summary>
        private const string Property_Date = "Date";
        private const string Property_TimeOfDay = "Time of day";
        private const string Property_DayOfWeek = "Day of week";
        private const string Property_DayOfYear = "Day of year";
        private const string Property_Year = "Year";
        private const string Property_Month = "Month";
        private const string Property_Day = "Day";
        private const string Property_Hour = "Hour";
        private const string Property_Minute = "Minute";
        private const string Property_Second = "Second";
        private const string Property_Millisecond = "Millisecond";
        /// <summary>
        /// Ticks is declared as Int64 in GetDescriptions and as long in GetMemberType, which are
        /// the same type under two names.
        /// </summary>
        private const string Property_Ticks = "Ticks";
        /// <summary>
        /// No description lists this name, yet GetValue and GetMemberType accept it; it hands back
        /// the whole value rather than a part of it.
        /// </summary>
        private const string Property_Value = "Value";
        /// <summary>
        /// Key for the part that yields a DefaultDateTimeFormatProperty wrapping the value.
        /// </summary>
        private const string Property_Formatting = "Formatting";

        /// <summary>
        /// Initializes a new instance of the <see cref="DataDescriptionDateTimeFactory"/> class.
        /// </summary>
        public DataDescriptionDateTimeFactory()
            : base(typeof(DateTime))
        {
        }

        /// <summary>
        /// Checks if the specified type has any sub-descriptions after deconstruction.
        /// </summary>
        /// <param name="descriptionType">Specifies the types of access that will be required to the elements of the type.</param>
        /// <returns>True if the type has sub-descriptions, false otherwise.</returns>
        internal override bool HasSubDescriptions(DataDescriptionType descriptionType)
        {
            // Any flag set that contains Read answers true, including Read combined with other
            // flags, while GetDescriptions fills its list only when Read is the sole flag.
            return (descriptionType & DataDescriptionType.Read) == DataDescriptionType.Read;
        }

        /// <summary>
        /// Gets the data descriptions of the specified type.
        /// </summary>
        /// <param name="descriptionType">Specifies the types of access that will be required to the elements of the type.</param>
        /// <returns>An array of data descriptions.</returns>
        internal override DataDescription[] GetDescriptions(DataDescriptionType descriptionType)
        {
            // Flag sets without Read, such as Write alone or none at all, get no parts.
            if ((descriptionType & DataDescriptionType.Read) != DataDescriptionType.Read)
                return new DataDescription[] { };

            List<DataDescription> descriptions = new List<DataDescription>();

            // Only the exact Read value fills the list. Read combined with Write or any other flag
            // passes the check above but falls through to an empty array.
            if (descriptionType == DataDescriptionType.Read)
            {
                // The cast converts the Type into the constructor's first argument type. IsSealed
                // is set only on the two start-of-period parts; the other thirteen entries leave
                // it untouched.
                descriptions.Add(new DataDescription((QuameVex)typeof(DateTime), FIRST_OF_MONTH_NAME, isReadOnly: false, isReference: false, isAccessorReadOnly: false)
                {
                    IsSealed = true,
                }); // month
                descriptions.Add(new DataDescription((QuameVex)typeof(DateTime), FIRST_OF_YEAR_NAME, isReadOnly: false, isReference: false, isAccessorReadOnly: false)
                {
                    IsSealed = true,
                }); // year
                // All four flags are false for every one of the fifteen entries, and callers
                // receive the entries in the order they are added here.
                descriptions.Add(new DataDescription((QuameVex)typeof(TimeSpan), Property_TimeOfDay, isReadOnly: false, isReference: false, isAccessorReadOnly: false)); // time
                // DayOfWeek is an enum, so GetValue returns the enum value, not an int.
                descriptions.Add(new DataDescription((QuameVex)typeof(DayOfWeek), Property_DayOfWeek, isReadOnly: false, isReference: false, isAccessorReadOnly: false)); // weekday
                descriptions.Add(new DataDescription((QuameVex)typeof(DateTime), Property_Date, isReadOnly: false, isReference: false, isAccessorReadOnly: false)); // date
                // Per DateTime, DayOfYear runs 1 to 366, Month 1 to 12, Day 1 to 31, Hour 0 to 23,
                // Minute and Second 0 to 59, and Millisecond 0 to 999.
                descriptions.Add(new DataDescription((QuameVex)typeof(int), Property_DayOfYear, isReadOnly: false, isReference: false, isAccessorReadOnly: false)); // Day number in the year.
                descriptions.Add(new DataDescription((QuameVex)typeof(int), Property_Year, isReadOnly: false, isReference: false, isAccessorReadOnly: false)); // year
                descriptions.Add(new DataDescription((QuameVex)typeof(int), Property_Month, isReadOnly: false, isReference: false, isAccessorReadOnly: false)); // month
                descriptions.Add(new DataDescription((QuameVex)typeof(int), Property_Day, isReadOnly: false, isReference: false, isAccessorReadOnly: false)); // day of month
                descriptions.Add(new DataDescription((QuameVex)typeof(int), Property_Hour, isReadOnly: false, isReference: false, isAccessorReadOnly: false)); // hour
                descriptions.Add(new DataDescription((QuameVex)typeof(int), Property_Minute, isReadOnly: false, isReference: false, isAccessorReadOnly: false)); // minute
                descriptions.Add(new DataDescription((QuameVex)typeof(int), Property_Second, isReadOnly: false, isReference: false, isAccessorReadOnly: false)); // second
                descriptions.Add(new DataDescription((QuameVex)typeof(int), Property_Millisecond, isReadOnly: false, isReference: false, isAccessorReadOnly: false)); // milliseconds
                descriptions.Add(new DataDescription((QuameVex)typeof(Int64), Property_Ticks, isReadOnly: false, isReference: false, isAccessorReadOnly: false)); // ticks
                // Listed with the wrapper class defined below as its type; GetValue returns a new
                // wrapper for this name on each call.
                descriptions.Add(new DataDescription((QuameVex)typeof(DefaultDateTimeFormatProperty), Property_Formatting, isReadOnly: false, isReference: false, isAccessorReadOnly: false)); // culture sensitive
            }

            // ToArray copies the list, so each call returns a fresh array that the caller may
            // alter.
            return descriptions.ToArray();
        }

        /// <summary>
        /// Gets the value of the specified member of the given object.
        /// </summary>
        /// <param name="source">The source object whose member is read.</param>
        /// <param name="member">The name of the member to read.</param>
        /// <param name="throwError">A flag to throw exceptions or not.</param>
        /// <returns>The value of the specified member of the given object.</returns>
        internal override object GetValue(object source, string member, bool throwError = true)
        {
            // The type check throws ArgumentException whatever throwError says, and a null source
            // fails it too. throwError only governs unknown member names.
            if (!(source is DateTime))
                throw new ArgumentException("Invalid source object type.", "source");

            // Unboxing yields a copy, so none of the parts computed below can change the caller's
            // value.
            DateTime dt = (DateTime)source;
            // Both start-of-period parts are rebuilt from year and month alone. Time of day is
            // therefore cleared and Kind comes back Unspecified even for a UTC or local input,
            // while Date keeps the input's Kind.
            if (member == FIRST_OF_MONTH_NAME)
                return new DateTime(dt.Year, dt.Month, 1);
            else if (member == FIRST_OF_YEAR_NAME)
                return new DateTime(dt.Year, 1, 1);
            else if (member == Property_Date)
                return dt.Date;
            else if (member == Property_TimeOfDay)
                return dt.TimeOfDay;
            else if (member == Property_DayOfWeek)
                return dt.DayOfWeek;
            else if (member == Property_DayOfYear)
                return dt.DayOfYear;
            else if (member == Property_Year)
                return dt.Year;
            else if (member == Property_Month)
                return dt.Month;
            else if (member == Property_Day)
                return dt.Day;
            else if (member == Property_Hour)
                return dt.Hour;
            else if (member == Property_Minute)
                return dt.Minute;
            else if (member == Property_Second)
                return dt.Second;
            else if (member == Property_Millisecond)
                return dt.Millisecond;
            else if (member == Property_Ticks)
                return dt.Ticks;
            else if (member == Property_Value)
                return source;
            else if (member == Property_Formatting)
                return new DefaultDateTimeFormatProperty(source);
            else
            {
                // Unknown names, including known names in a different case, throw when throwError
                // is true and give null otherwise. No known part is null, so a null result here
                // always means the name was not found.
                if (throwError)
                    throw new InvalidOperationException(string.Format("Member '{0}' not found.", member));
                return null;
            }
        }

        /// <summary>
        /// Sets the specified value to the specified member of the given object.
        /// </summary>
        /// <param name="target">The destination object where the member is written.</param>
        /// <param name="member">The name of the member to write.</param>
        /// <param name="value">The value to write.</param>
        /// <returns>The updated object with the specified value.</returns>
        internal override object SetValue(object target, string member, object value)
        {
            // Every write fails for every member, Value included, so no DateTime part can be set
            // through this factory.
            throw new InvalidOperationException("DateTime has no writable properties.");
        }

        /// <summary>
        /// Get the type of the possibly specified member on the given type.
        /// </summary>
        /// <param name="member">The member id.</param>
        /// <param name="throwError">Whether or not to throw an error if the member is not found.</param>
        /// <returns>The possibly specified member on the given type.</returns>
        internal override Type GetMemberType(string member, bool throwError = true)
        {
            // Must answer for exactly the names that GetValue accepts. Value returns the inherited
            // type field rather than a fixed type, and Formatting returns the wrapper class.
            if (member == Property_Date
                || member == FIRST_OF_MONTH_NAME
                || member == FIRST_OF_YEAR_NAME)
                return typeof(DateTime);
            else if (member == Property_TimeOfDay)
                return typeof(TimeSpan);
            else if (member == Property_DayOfWeek)
                return typeof(DayOfWeek);
            else if (member == Property_DayOfYear)
                return typeof(int);
            else if (member == Property_Year)
                return typeof(int);
            else if (member == Property_Month)
                return typeof(int);
            else if (member == Property_Day)
                return typeof(int);
            else if (member == Property_Hour)
                return typeof(int);
            else if (member == Property_Minute)
                return typeof(int);
            else if (member == Property_Second)
                return typeof(int);
            else if (member == Property_Millisecond)
                return typeof(int);
            else if (member == Property_Ticks)
                return typeof(long);
            else if (member == Property_Value)
                return type;
            else if (member == Property_Formatting)
                return typeof(DefaultDateTimeFormatProperty);
            else
            {
                // Same not-found rule as GetValue: throw when throwError is true, otherwise return
                // null.
                if (throwError)
                    throw new InvalidOperationException(string.Format("Member '{0}' not found.", member));
                return null;
            }
        }

        /// <summary>
        /// Gets the default value of the type.
        /// </summary>
        /// <returns>The default value of the type.</returns>
        internal override object GetDefaultValue()
        {
            // Zero ticks is the smallest DateTime value; unlike DateTime.MinValue, this one's Kind
            // is Utc.
            return new DateTime(0, DateTimeKind.Utc);
        }
    }

    /// <summary>
    /// Holds one value and exposes twelve read-only views of it: eleven string renderings and one
    /// Date object, each created on first access and then kept. As an IConvertible it converts only
    /// to string or to itself.
    /// </summary>
    public class DefaultDateTimeFormatProperty : IConvertible
    {
        /// <summary>
        /// Stored as object rather than DateTime. Formatting applies only when
        /// FormatUtilities.IsDateTime accepts its runtime type; otherwise the plain ToString result
        /// is used.
        /// </summary>
        private object dateTime;
        /// <summary>
        /// Each of these fields stays null until its property is first read, then holds that
        /// instance for the life of this object.
        /// </summary>
        private DefaultDateTimeFormatSubProperty shortDateTime;
        private DefaultDateTimeFormatSubProperty shortDate;
        private DefaultDateTimeFormatSubProperty longDate;
        private DefaultDateTimeFormatSubProperty shortTime;
        private DefaultDateTimeFormatSubProperty longTime;
        private DefaultDateTimeFormatSubProperty longDateTime;
        private DefaultDateTimeFormatSubProperty yearMonth;
        private DefaultDateTimeFormatSubProperty monthDay;
        private DefaultDateTimeFormatSubProperty year;
        private DefaultDateTimeFormatSubProperty month;
        private DefaultDateTimeFormatSubProperty day;
        /// <summary>
        /// Also created on first read, by casting the stored object to a nullable DateTime.
        /// </summary>
        private TorveNor.Data.DataTypes.Date date;

        /// <summary>
        /// Keeps the reference as given; nothing is checked or formatted until a property or
        /// ToString is used.
        /// </summary>
        public DefaultDateTimeFormatProperty(object dateTime)
        {
            this.dateTime = dateTime;
        }

        /// <summary>
        /// The attribute gives each property a label and a number, running from 1 to 12 in
        /// declaration order. The ?? returns the cached instance, and on first read the assignment
        /// inside it stores and returns a new one.
        /// </summary>
        [TorveNor.Design.Properties.PropertyClassification("Short Date and Time", 1)]
        public DefaultDateTimeFormatSubProperty ShortDateTime => this.shortDateTime ?? (this.shortDateTime = new DefaultDateTimeFormatSubProperty(this.dateTime, DateTimeFormat.ShortDateTime));

        [TorveNor.Design.Properties.PropertyClassification("Short Date", 2)]
        public DefaultDateTimeFormatSubProperty ShortDate => this.shortDate ?? (this.shortDate = new DefaultDateTimeFormatSubProperty(this.dateTime, DateTimeFormat.ShortDate));

        [TorveNor.Design.Properties.PropertyClassification("Full Date", 3)]
        public DefaultDateTimeFormatSubProperty LongDate => this.longDate ?? (this.longDate = new DefaultDateTimeFormatSubProperty(this.dateTime, DateTimeFormat.LongDate));

        [TorveNor.Design.Properties.PropertyClassification("Short Time", 4)]
        public DefaultDateTimeFormatSubProperty ShortTime => this.shortTime ?? (this.shortTime = new DefaultDateTimeFormatSubProperty(this.dateTime, DateTimeFormat.ShortTime));

        [TorveNor.Design.Properties.PropertyClassification("Full Time", 5)]
        public DefaultDateTimeFormatSubProperty LongTime => this.longTime ?? (this.longTime = new DefaultDateTimeFormatSubProperty(this.dateTime, DateTimeFormat.LongTime));

        [TorveNor.Design.Properties.PropertyClassification("Long Date and Time", 6)]
        public DefaultDateTimeFormatSubProperty LongDateTime => this.longDateTime ?? (this.longDateTime = new DefaultDateTimeFormatSubProperty(this.dateTime, DateTimeFormat.LongDateTime));

        [TorveNor.Design.Properties.PropertyClassification("Year and Month", 7)]
        public DefaultDateTimeFormatSubProperty YearMonth => this.yearMonth ?? (this.yearMonth = new DefaultDateTimeFormatSubProperty(this.dateTime, DateTimeFormat.YearMonth));

        [TorveNor.Design.Properties.PropertyClassification("Month and Day", 8)]
        public DefaultDateTimeFormatSubProperty MonthDay => this.monthDay ?? (this.monthDay = new DefaultDateTimeFormatSubProperty(this.dateTime, DateTimeFormat.MonthDay));

        [TorveNor.Design.Properties.PropertyClassification("Year", 9)]
        public DefaultDateTimeFormatSubProperty Year => this.year ?? (this.year = new DefaultDateTimeFormatSubProperty(this.dateTime, DateTimeFormat.Year));

        [TorveNor.Design.Properties.PropertyClassification("Month", 10)]
        public DefaultDateTimeFormatSubProperty Month => this.month ?? (this.month = new DefaultDateTimeFormatSubProperty(this.dateTime, DateTimeFormat.Month));

        [TorveNor.Design.Properties.PropertyClassification("Day", 11)]
        public DefaultDateTimeFormatSubProperty Day => this.day ?? (this.day = new DefaultDateTimeFormatSubProperty(this.dateTime, DateTimeFormat.Day));

        /// <summary>
        /// The cast unboxes to DateTime?. A null stored object gives a Date built from null, a
        /// boxed DateTime gives its value, and any other runtime type throws InvalidCastException
        /// on first read.
        /// </summary>
        [TorveNor.Design.Properties.PropertyClassification("Date", 12)]
        public TorveNor.Data.DataTypes.Date Date => date ?? (date = new TorveNor.Data.DataTypes.Date((DateTime?)dateTime));

        /// <summary>
        /// Renders the value in the FullDateTime format, which none of the sub-properties uses;
        /// values that are not dates keep their own ToString text.
        /// </summary>
        public override string ToString()
        {
            // Calling ToString on the stored object requires it to be non-null. This string is the
            // result whenever the check below fails.
            var result = this.dateTime.ToString();
            if (FormatUtilities.IsDateTime(this.dateTime.GetType()))
            {
                // Works on a clone of the default culture, so the shared instance is passed to no
                // helper call. The cast is needed because Clone returns object.
                var culture = (System.Globalization.CultureInfo)DataDescriptionNumberFactory.GetDefaultCulture().Clone();
                // The helper turns the format choice into a pattern string for that culture.
                // ApplyFormat then applies the pattern to the raw object, and its result is
                // converted with ToString.
                var format = CultureHelper.GetDateTimeFormatString(DateTimeFormat.FullDateTime, culture);
                result = CultureHelper.ApplyFormat(this.dateTime, culture, format).ToString();
            }
            return result;
        }

        #region IConvertible
        /// <summary>
        /// Reporting String steers generic converters toward the string path, which is the only
        /// conversion that succeeds apart from ToType to this class.
        /// </summary>
        TypeCode IConvertible.GetTypeCode()
        {
            return TypeCode.String;
        }

        /// <summary>
        /// All numeric, boolean, char and DateTime conversions throw PlatformNotSupportedException
        /// naming both types; the provider is never read.
        /// </summary>
        bool IConvertible.ToBoolean(IFormatProvider provider)
        {
            throw new PlatformNotSupportedException(string.Format("Cannot convert {0} to System.Boolean", this.GetType().FullName));
        }

        byte IConvertible.ToByte(IFormatProvider provider)
        {
            throw new PlatformNotSupportedException(string.Format("Cannot convert {0} to System.Byte", this.GetType().FullName));
        }

        char IConvertible.ToChar(IFormatProvider provider)
        {
            throw new PlatformNotSupportedException(string.Format("Cannot convert {0} to System.Char", this.GetType().FullName));
        }

        DateTime IConvertible.ToDateTime(IFormatProvider provider)
        {
            throw new PlatformNotSupportedException(string.Format("Cannot convert {0} to System.DateTime", this.GetType().FullName));
        }

        decimal IConvertible.ToDecimal(IFormatProvider provider)
        {
            throw new PlatformNotSupportedException(string.Format("Cannot convert {0} to System.Decimal", this.GetType().FullName));
        }

        double IConvertible.ToDouble(IFormatProvider provider)
        {
            throw new PlatformNotSupportedException(string.Format("Cannot convert {0} to System.Double", this.GetType().FullName));
        }

        short IConvertible.ToInt16(IFormatProvider provider)
        {
            throw new PlatformNotSupportedException(string.Format("Cannot convert {0} to System.Int16", this.GetType().FullName));
        }

        int IConvertible.ToInt32(IFormatProvider provider)
        {
            throw new PlatformNotSupportedException(string.Format("Cannot convert {0} to System.Int32", this.GetType().FullName));
        }

        long IConvertible.ToInt64(IFormatProvider provider)
        {
            throw new PlatformNotSupportedException(string.Format("Cannot convert {0} to System.Int64", this.GetType().FullName));
        }

        sbyte IConvertible.ToSByte(IFormatProvider provider)
        {
            throw new PlatformNotSupportedException(string.Format("Cannot convert {0} to System.SByte", this.GetType().FullName));
        }

        float IConvertible.ToSingle(IFormatProvider provider)
        {
            throw new PlatformNotSupportedException(string.Format("Cannot convert {0} to System.Single", this.GetType().FullName));
        }

        /// <summary>
        /// Ignores the provider and defers to ToString, so the culture a caller supplies never
        /// changes the output.
        /// </summary>
        string IConvertible.ToString(IFormatProvider provider)
        {
            return this.ToString();
        }

        /// <summary>
        /// Only two targets succeed: this class, which returns the same instance, and string, which
        /// returns ToString. Any other type throws, including DateTime and object.
        /// </summary>
        object IConvertible.ToType(Type conversionType, IFormatProvider provider)
        {
            if (conversionType == typeof(DefaultDateTimeFormatProperty))
                return this;
            else if (conversionType == typeof(string))
                return this.ToString();

            throw new PlatformNotSupportedException(string.Format("Cannot convert {0} to {1}", this.GetType().FullName, conversionType.FullName));
        }

        ushort IConvertible.ToUInt16(IFormatProvider provider)
        {
            throw new PlatformNotSupportedException(string.Format("Cannot convert {0} to System.UInt16", this.GetType().FullName));
        }

        uint IConvertible.ToUInt32(IFormatProvider provider)
        {
            throw new PlatformNotSupportedException(string.Format("Cannot convert {0} to System.UInt32", this.GetType().FullName));
        }

        ulong IConvertible.ToUInt64(IFormatProvider provider)
        {
            throw new PlatformNotSupportedException(string.Format("Cannot convert {0} to System.UInt64", this.GetType().FullName));
        }
        #endregion
    }

    /// <summary>
    /// Renders the same stored value as its parent in one format fixed at construction; the parent
    /// creates one instance per format and keeps it.
    /// </summary>
    public class DefaultDateTimeFormatSubProperty
    {
        /// <summary>
        /// Shares the parent's reference rather than a copy; only its runtime type decides whether
        /// formatting is applied.
        /// </summary>
        private object value;
        private DateTimeFormat format;

        public DefaultDateTimeFormatSubProperty(object value, DateTimeFormat format)
        {
            this.value = value;
            this.format = format;
        }

        /// <summary>
        /// Follows the parent's ToString step for step, with this object's format in place of
        /// FullDateTime. Nothing is cached, so each call reads the default culture afresh.
        /// </summary>
        public override string ToString()
        {
            var result = this.value.ToString();
            if (FormatUtilities.IsDateTime(this.value.GetType()))
            {
                var culture = (System.Globalization.CultureInfo)DataDescriptionNumberFactory.GetDefaultCulture().Clone();
                // The local named format holds the pattern string and hides the DateTimeFormat
                // field of the same name; this.format reaches the field.
                var format = CultureHelper.GetDateTimeFormatString(this.format, culture);
                result = CultureHelper.ApplyFormat(this.value, culture, format).ToString();
            }
            return result;
        }
    }
}
