using System;
using System.Runtime.Serialization;

namespace TorveNor.Data.DataTypes
{
	/// <summary>
	/// Defines a value type that represent a date where the time information is unused.
	/// </summary>
	[DataContract]
	[System.ComponentModel.TypeConverter(typeof(DateToDateTimeConverter))]
	public sealed class Date : IComparable, IConvertible
	{
		/// <summary>
		/// -1 marks "no date". DateTicks of -1 set by a serializer reads back as null.
		/// </summary>
		private long _dateTicks = -1;

		/// <summary>
		/// Creates an instance of Date that represents no date.
		/// </summary>
		public Date()
		{
		}

		/// <summary>
		/// Creates an instance of Date to represent the value specified.
		/// </summary>
		/// <param name="value">DateTime value as date/time information is lost</param>
		public Date(DateTime? value)
		{
			if (value.HasValue)
			{
				// All ticks are kept, including the time part. Only ToString drops the time.
				this.Value = value;
				return;
			}
			this.Value = null;
		}

		/// <summary>
		/// Property intended for serializers and mappers only
		/// </summary>
		[DataMember]
		public long DateTicks
		{
			get
			{
				return _dateTicks;
			}
			set
			{
				_dateTicks = value;
			}
		}

		/// <summary>
		/// Provides value contained in date instance. Null if this date instance represents no date value.
		/// </summary>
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

			set
			{
				if (value.HasValue)
								_dateTicks = value.Value.Ticks;
				else
								_dateTicks = -1;
			}
		}

		/// <summary>
		/// Returns date portion in short format. Empty string if this date internally stores empty value.
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			if (Value != null && Value.HasValue)
			{
				return Value.Value.Date.ToShortDateString();
			}
			return string.Empty;
		}

		/// <summary>
		/// Convenience declaration that helps in assigning a date time value an instance of Date.
		/// </summary>
		/// <param name="value">DateTime value as date/time information is lost</param>
		/// <returns></returns>
		public static implicit operator Date(DateTime value) => new Date(value);

		#region IComparable members
		public int CompareTo(object obj)
		{
			Date objectAsDate = obj as Date;
			if (objectAsDate != null)
			{
				// Compares raw ticks, so "no date" (-1) sorts before every real date, and two
				// values that differ only in time of day are not equal. A non-Date argument,
				// including null, throws.
				return _dateTicks.CompareTo(objectAsDate._dateTicks);
			}
			else
				throw new ArgumentException("Object is not a Date");
		}
		#endregion

		#region IConvertible members

		/// <summary>
		/// Converts date portion to native system date time information.
		/// </summary>
		/// <param name="provider"></param>
		/// <returns></returns>
		public DateTime ToDateTime(IFormatProvider provider) => Value.GetValueOrDefault();

		string IConvertible.ToString(IFormatProvider provider) => ToString();

		object IConvertible.ToType(Type conversionType, IFormatProvider provider)
		{
			if (conversionType == typeof(Date))
			{
				return this;
			}
			else if (conversionType == typeof(DateTime))
			{
				return Value.GetValueOrDefault();
			}
			else
				throw new PlatformNotSupportedException(string.Format("Cannot convert {0} to {1}", this.GetType().FullName, conversionType.FullName));
		}

		/// <summary>
		/// Reports DateTime even though ToBoolean and the other numeric conversions throw.
		/// </summary>
		TypeCode IConvertible.GetTypeCode() => TypeCode.DateTime;

		bool IConvertible.ToBoolean(IFormatProvider provider)
		{
			throw new PlatformNotSupportedException(string.Format("Cannot convert {0} to {1}", this.GetType().FullName, typeof(Boolean).FullName));
		}

		byte IConvertible.ToByte(IFormatProvider provider)
		{
			throw new PlatformNotSupportedException(string.Format("Cannot convert {0} to {1}", this.GetType().FullName, typeof(Byte).FullName));
		}

		char IConvertible.ToChar(IFormatProvider provider)
		{
			throw new PlatformNotSupportedException(string.Format("Cannot convert {0} to {1}", this.GetType().FullName, typeof(Char).FullName));
		}

		decimal IConvertible.ToDecimal(IFormatProvider provider)
		{
			throw new PlatformNotSupportedException(string.Format("Cannot convert {0} to {1}", this.GetType().FullName, typeof(Decimal).FullName));
		}

		double IConvertible.ToDouble(IFormatProvider provider)
		{
			throw new PlatformNotSupportedException(string.Format("Cannot convert {0} to {1}", this.GetType().FullName, typeof(Double).FullName));
		}

		short IConvertible.ToInt16(IFormatProvider provider)
		{
			throw new PlatformNotSupportedException(string.Format("Cannot convert {0} to {1}", this.GetType().FullName, typeof(Int16).FullName));
		}

		int IConvertible.ToInt32(IFormatProvider provider)
		{
			throw new PlatformNotSupportedException(string.Format("Cannot convert {0} to {1}", this.GetType().FullName, typeof(Int32).FullName));
		}

		long IConvertible.ToInt64(IFormatProvider provider)
		{
			throw new PlatformNotSupportedException(string.Format("Cannot convert {0} to {1}", this.GetType().FullName, typeof(Int64).FullName));
		}

		sbyte IConvertible.ToSByte(IFormatProvider provider)
		{
			throw new PlatformNotSupportedException(string.Format("Cannot convert {0} to {1}", this.GetType().FullName, typeof(SByte).FullName));
		}

		float IConvertible.ToSingle(IFormatProvider provider)
		{
			throw new PlatformNotSupportedException(string.Format("Cannot convert {0} to {1}", this.GetType().FullName, typeof(Single).FullName));
		}

		ushort IConvertible.ToUInt16(IFormatProvider provider)
		{
			throw new PlatformNotSupportedException(string.Format("Cannot convert {0} to {1}", this.GetType().FullName, typeof(UInt16).FullName));
		}

		uint IConvertible.ToUInt32(IFormatProvider provider)
		{
			throw new PlatformNotSupportedException(string.Format("Cannot convert {0} to {1}", this.GetType().FullName, typeof(UInt32).FullName));
		}

		ulong IConvertible.ToUInt64(IFormatProvider provider)
		{
			throw new PlatformNotSupportedException(string.Format("Cannot convert {0} to {1}", this.GetType().FullName, typeof(UInt64).FullName));
		}

		#endregion
	}
}
