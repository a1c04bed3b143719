/*
 * Holds an optional calendar date as a tick count, where -1 stands for no value, so it can travel
 * as a single long data member. The Value property maps between that count and a nullable
 * DateTime, and comparison, string output and IConvertible all read through either the count or
 * Value. Only conversions to DateTime, string and Date itself succeed; every other IConvertible
 * member throws PlatformNotSupportedException.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.ComponentModel;

namespace TorveNor.Data.DataTypes
{
    [DataContract]
    [TypeConverter(typeof(DateToDateTimeConverter))]
    public sealed class Date : IConvertible, IComparable
    {
        /// <summary>
        /// The value -1 marks an unset date, so a Date made with the parameterless constructor has
        /// no value.
        /// </summary>
        private long _dateTicks = -1;

        public Date()
        {
        }

        public Date(DateTime? value)
        {
            // Dropping the time part here means a value at 14:30 is stored as midnight of the same
            // day.
            if (value.HasValue)
                this.Value = value.Value.Date;
            else
                this.Value = null;
        }

        /// <summary>
        /// This raw count is the serialized member. Assigning it directly bypasses the Value
        /// setter, so any tick count is accepted, including one that carries a time of day.
        /// </summary>
        [DataMember]
        public long DateTicks
        {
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
                    return new DateTime( _dateTicks );
                }
            }
            set
            {
                if (!value.HasValue)
                {
                    this._dateTicks = -1;
                }
                else
                {
                    // Unlike the constructor, this setter keeps the time of day, so a value
                    // assigned here can carry hours and minutes.
                    this._dateTicks = value.Value.Ticks;
                }
            }
        }

        public override string ToString()
        {
            var thisDate = Value;
            // An unset date prints as an empty string. Otherwise only the date part is shown, in
            // the current culture's short date format.
            if (!thisDate.HasValue || Value == null) return String.Empty;
            var parsedDate = thisDate.Value.Date;
            return parsedDate.ToShortDateString();
        }

        /// <summary>
        /// Goes through the constructor, so an assigned DateTime loses its time of day.
        /// </summary>
        public static implicit operator Date(DateTime value)
        {
            return new Date(value);
        }

        #region IComparable Members

        public int CompareTo(object obj)
        {
            Date d = obj as Date;
            if (d != null)
                return _dateTicks.CompareTo(d._dateTicks);
            throw new ArgumentException("Object is not a Date");
        }

        #endregion

        #region IConvertible Members

        public DateTime ToDateTime(IFormatProvider provider)
        {
            // An unset date becomes DateTime.MinValue.
            return this.Value.GetValueOrDefault();
        }

        #endregion


        #region IConvertible Members

        string IConvertible.ToString(IFormatProvider provider)
        {
            return ToString();
        }

        object IConvertible.ToType(Type conversionType, IFormatProvider provider)
        {
            // Returns this same instance, not a copy.
            if (conversionType == typeof(Date))
                return this;

            // Matches ToDateTime: an unset date yields DateTime.MinValue.
            if (conversionType == typeof(DateTime))
                return Value.GetValueOrDefault();

            throw new PlatformNotSupportedException(string.Format("Cannot convert {0} to {1}", this.GetType().FullName, conversionType.FullName));
        }

        TypeCode IConvertible.GetTypeCode()
        {
            // The type code is DateTime even for an unset date; for such a date, ToDateTime gives
            // DateTime.MinValue.
            return TypeCode.DateTime;
        }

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
}
