/*
 * Stores an optional calendar date as a tick count so it can travel in a data contract, with -1
 * meaning no date. Value converts between that count and a nullable DateTime. The constructor and
 * the implicit conversion from DateTime drop the time of day, and CompareTo orders by ticks. The
 * IConvertible members support only DateTime and Date and throw for everything else. The attached
 * type converter turns a DateTime into a Date and a Date back into a DateTime.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Runtime.Serialization;

namespace TorveNor.Data.DataTypes
{
    [DataContract]
    [TypeConverter(typeof(DateToDateTimeConverter))]
    public sealed class Date : IComparable, IConvertible
    {
        /// <summary>
        /// -1 marks an unset date and is the starting value, so new Date() has no Value.
        /// </summary>
        private long _dateTicks = -1;

        public Date() {}

        /// <summary>
        /// Only the date part is kept: a value at 14:30 is stored as the ticks of midnight on that
        /// same day.
        /// </summary>
        public Date(DateTime? value)
        {
            if (value.HasValue)
                Value = value.Value.Date;
            else
                Value = null;
        }
        
        /// <summary>
        /// DateTicks is the only serialized member, so the -1 marker is sent over the wire
        /// unchanged.
        /// </summary>
        [DataMember]
        public long DateTicks {
            get { return _dateTicks; }
            set { _dateTicks = value; }
        }

        public DateTime? Value
        {
            get
            {
                if (_dateTicks == -1)
                {
                    return null;
                } 
                else
                {
                    return new DateTime(_dateTicks);
                }
            }
            // Unlike the constructor, this setter stores the full tick count, time of day
            // included.
            set
            {
                if (!value.HasValue)
                {
                    _dateTicks = -1;
                }
                else
                {
                    _dateTicks = value.Value.Ticks;
                }
            }
        }

        public override string ToString()
        {
            if(!Value.HasValue || !Value.HasValue)
                return string.Empty;

            // The output follows the current culture's short date pattern.
            return Value.Value.Date.ToShortDateString();
        }

        
        /// <summary>
        /// Goes through the constructor, so the time of day is dropped here as well.
        /// </summary>
        public static implicit operator Date(DateTime value)
        {
            return new Date(value);
        }

        /// <summary>
        /// An unset date (-1) sorts before any set date, because every DateTime tick count is zero
        /// or more. A null or non-Date argument throws ArgumentException.
        /// </summary>
        public int CompareTo(object obj)
        {
            var o = obj as Date;
            if (o != null)
                return this._dateTicks.CompareTo(o._dateTicks);
            throw new ArgumentException("Object is not a Date");
        }

        public DateTime ToDateTime(IFormatProvider provider)
        {
            // An unset date returns default(DateTime), that is DateTime.MinValue, rather than
            // raising an error.
            return Value.GetValueOrDefault();
        }

        string IConvertible.ToString(IFormatProvider provider)
        {
            return ToString();
        }

        object IConvertible.ToType(Type conversionType, IFormatProvider provider)
        {
            if (conversionType == typeof (Date))
                return this;
            if (conversionType == typeof (DateTime))
                return Value.GetValueOrDefault();

            // Any other target type throws PlatformNotSupportedException, as do the fixed
            // conversions below.
            throw new PlatformNotSupportedException(string.Format("Cannot convert {0} to {1}", GetType().FullName, conversionType.FullName));
        }

        TypeCode IConvertible.GetTypeCode()
        {
            // Reports DateTime even when no value is set.
            return TypeCode.DateTime;
        }

        bool IConvertible.ToBoolean(IFormatProvider provider)
        {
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
    }

    /// <summary>
    /// Lets the component model turn a DateTime into a Date. Given a Date, it returns that Date's
    /// DateTime, or DateTime.MinValue when the date is unset.
    /// </summary>
    public class DateToDateTimeConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof (DateTime) || sourceType == typeof(Date);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value == null)
                return null;
            if (value is DateTime)
            {
                return new Date((DateTime) value);
            }
            if (value is Date)
            {
                return ((Date) value).Value.GetValueOrDefault();
            }
            // Other source types go to the base converter, which throws for types it cannot
            // convert.
            return base.ConvertFrom(context, culture, value);
        }
    }
}
