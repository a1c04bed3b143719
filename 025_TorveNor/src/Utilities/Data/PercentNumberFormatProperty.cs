/*
 * Holds one number and renders it as percent text under a copy of the default culture from
 * DataDescriptionNumberFactory. The NoDecimals through ThreeDecimals properties each build their
 * text once through Format, then cache it in a field. Format sets the percent digit count on one
 * cloned culture that all four properties share. ToString picks a digit count from the runtime
 * type of the number. Through IConvertible, only this type and string are valid targets, and every
 * other conversion throws PlatformNotSupportedException.
 */
using System;
using System.Globalization;

namespace TorveNor.Utilities.Data
{
	/// <summary>
	/// Wraps a number so that it can be formatted as a percent number.
	/// </summary>
    public class PercentNumberFormatProperty : IConvertible
    {
        /// <summary>
        /// Kept untyped and never reassigned after construction, which is what lets the four cached
        /// strings stay valid.
        /// </summary>
        private object number;

        public PercentNumberFormatProperty(object number)
        {
            this.number = number;
        }

        /// <summary>
        /// Each starts null and is filled on the first read of its property. After that, changes to
        /// the default culture no longer affect the stored text.
        /// </summary>
        private string noDecimals;
        private string oneDecimal;
        private string twoDecimals;
        private string threeDecimals;
		/// <summary>
		/// Gets the percent representation without any decimals.
		/// </summary>
        public string NoDecimals
        {
            // The P format multiplies by 100. For 0.1234, this property gives 12 with the
            // culture's percent symbol. OneDecimal gives 12.3, TwoDecimals 12.34 and ThreeDecimals
            // 12.340.
            get { return noDecimals ?? (noDecimals = Format(0)); }
        }

		/// <summary>
		/// Gets the percent representation with 1 decimal point.
		/// </summary>
        public string OneDecimal
        {
            get { return oneDecimal ?? (oneDecimal = Format(1)); }
        }

		/// <summary>
		/// Gets the percent representation with 2 decimal point.
		/// </summary>
        public string TwoDecimals
        {
            get { return twoDecimals ?? (twoDecimals = Format(2)); }
        }

		/// <summary>
		/// Gets the percent representation with 3 decimal point.
		/// </summary>
        public string ThreeDecimals
        {
            get { return threeDecimals ?? (threeDecimals = Format(3)); }
        }


        private CultureInfo myCultureInfo;

        private CultureInfo MyCultureInfo
        {
            // Cloned once per instance so that setting PercentDecimalDigits never alters the
            // culture returned by GetDefaultCulture. A clone is writable even when the source
            // culture is read-only.
            get { return myCultureInfo ?? (myCultureInfo =  (CultureInfo) DataDescriptionNumberFactory.GetDefaultCulture().Clone()); }
        }
        private string Format(int decimalsNumber)
        {
            // The shared clone keeps the digit count from the previous call, so the count has to
            // be assigned before every formatting call.
            MyCultureInfo.NumberFormat.PercentDecimalDigits = decimalsNumber;
            return string.Format(MyCultureInfo, "{0:P}", number);
        }

        /// <summary>
        /// Returns a string representation of this object, using the default format string.
        /// </summary>
        public override string ToString()
        {
            // Throws if the number is null, because its type is read first. Types accepted by
            // TypeUtilities.IsRealNumeric use the culture's own percent digit count. Any other
            // type is formatted with zero digits on a separate clone, so 1 prints as 100 with the
            // percent symbol and no decimals.
            if (TypeUtilities.IsRealNumeric(number.GetType()))
                return String.Format(DataDescriptionNumberFactory.GetDefaultCulture(), "{0:P}", number);
            else
            {
                // A new clone is made here rather than reusing MyCultureInfo, so ToString does not
                // disturb the digit setting that Format relies on.
                CultureInfo format = (CultureInfo) DataDescriptionNumberFactory.GetDefaultCulture().Clone();
                format.NumberFormat.PercentDecimalDigits = 0;
                return string.Format(format, "{0:P}", number);
            }
        }

        /// <summary>
        /// The provider argument is not used; the result is always the default-culture text from
        /// ToString.
        /// </summary>
        string IConvertible.ToString(IFormatProvider provider)
        {
            return ToString();
        }

        object IConvertible.ToType(Type conversionType, IFormatProvider provider)
        {
            // Asking for this type returns this same instance; asking for string gives the
            // ToString text.
            if (conversionType == typeof(PercentNumberFormatProperty))
                return this;
            else if (conversionType == typeof(string))
                return this.ToString();
            else
                throw new System.PlatformNotSupportedException(String.Format("Cannot convert {0} to {1}", this.GetType().FullName, conversionType.FullName));
        }

        TypeCode IConvertible.GetTypeCode()
        {
            // String is reported because text is the only form this value converts to.
            return TypeCode.String;
        }

        public DateTime ToDateTime(IFormatProvider provider)
        {
            // This conversion, and each numeric or Boolean one after it, always throws with the
            // source and target type names in the message.
            throw new System.PlatformNotSupportedException(String.Format("Cannot convert {0} to System.DateTime", this.GetType().FullName));
        }

        bool IConvertible.ToBoolean(IFormatProvider provider)
        {
            throw new System.PlatformNotSupportedException(String.Format("Cannot convert {0} to System.Boolean", this.GetType().FullName));
        }

        byte IConvertible.ToByte(IFormatProvider provider)
        {
            throw new System.PlatformNotSupportedException(String.Format("Cannot convert {0} to System.Byte", this.GetType().FullName));
        }

        char IConvertible.ToChar(IFormatProvider provider)
        {
            throw new System.PlatformNotSupportedException(String.Format("Cannot convert {0} to System.Char", this.GetType().FullName));
        }

        decimal IConvertible.ToDecimal(IFormatProvider provider)
        {
            throw new System.PlatformNotSupportedException(String.Format("Cannot convert {0} to System.Decimal", this.GetType().FullName));
        }

        double IConvertible.ToDouble(IFormatProvider provider)
        {
            throw new System.PlatformNotSupportedException(String.Format("Cannot convert {0} to System.Double", this.GetType().FullName));
        }

        short IConvertible.ToInt16(IFormatProvider provider)
        {
            throw new System.PlatformNotSupportedException(String.Format("Cannot convert {0} to System.Int16", this.GetType().FullName));
        }

        int IConvertible.ToInt32(IFormatProvider provider)
        {
            throw new System.PlatformNotSupportedException(String.Format("Cannot convert {0} to System.Int32", this.GetType().FullName));
        }

        long IConvertible.ToInt64(IFormatProvider provider)
        {
            throw new System.PlatformNotSupportedException(String.Format("Cannot convert {0} to System.Int64", this.GetType().FullName));
        }

        sbyte IConvertible.ToSByte(IFormatProvider provider)
        {
            throw new System.PlatformNotSupportedException(String.Format("Cannot convert {0} to System.SByte", this.GetType().FullName));
        }

        float IConvertible.ToSingle(IFormatProvider provider)
        {
            throw new System.PlatformNotSupportedException(String.Format("Cannot convert {0} to System.Single", this.GetType().FullName));
        }

        ushort IConvertible.ToUInt16(IFormatProvider provider)
        {
            throw new System.PlatformNotSupportedException(String.Format("Cannot convert {0} to System.UInt16", this.GetType().FullName));
        }

        uint IConvertible.ToUInt32(IFormatProvider provider)
        {
            throw new System.PlatformNotSupportedException(String.Format("Cannot convert {0} to System.UInt32", this.GetType().FullName));
        }

        ulong IConvertible.ToUInt64(IFormatProvider provider)
        {
            throw new System.PlatformNotSupportedException(String.Format("Cannot convert {0} to System.UInt64", this.GetType().FullName));
        }
    }
}
