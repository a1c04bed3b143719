/*
 * Wraps a number and turns it into currency text using a clone of the culture from
 * DataDescriptionNumberFactory.GetDefaultCulture(). It offers lazily cached strings with zero, one
 * or two decimal digits. All three variants share one cloned culture, and Format overwrites its
 * CurrencyDecimalDigits just before each call, so each cached string reflects the count set for
 * it. ToString builds its own culture and does not use that shared state. The IConvertible members
 * report the value as a string, convert only to string or to this type, and throw
 * PlatformNotSupportedException for every other target.
 */
using System;
using System.Globalization;

namespace TorveNor.Utilities.Data
{
    /// <summary>
    /// Returned as the property value of a number type that is formatted as currency.  Contains a few different formatting options.
    /// 
    /// NOTE: C# supports implicit type conversions.  Since this class implements IConvertible, it will run the default ToString()
    /// method as a default implicit conversion to string.  To retrieve the other formatting options from Javascript where this class
    /// is used, the format options should be explicitly retrieved through the properties and NOT implicitly through a ToString()
    /// implicit conversion.
    /// </summary>
    public class CurrencyNumberFormatProperty : IConvertible
    {
        /// <summary>
        /// Passed to string.Format as the "{0:C}" argument, so only values that implement
        /// IFormattable honour the currency specifier; any other object is rendered by its own
        /// ToString.
        /// </summary>
        private readonly object number;

        public CurrencyNumberFormatProperty(object number)
        {
            this.number = number;
        }

        private string noDecimals;
        public String NoDecimals
        {
            // Computed on first read and then kept. With an en-US style culture, 1234.56 gives
            // "$1,235" here, "$1,234.6" from OneDecimal and "$1,234.56" from TwoDecimals.
            get { return noDecimals ?? (noDecimals = Format(0)); }
        }

        private string oneDecimal;
        public String OneDecimal
        {
            get { return oneDecimal ?? (oneDecimal = Format(1)); }
        }

        private string twoDecimals;
        public String TwoDecimals
        {
            get { return twoDecimals ?? (twoDecimals = Format(2)); }
        }

        private CultureInfo myCultureInfo = null;
        private  CultureInfo MyCultureInfo
        {
            // Cloned because Format changes CurrencyDecimalDigits. Setting it on the shared
            // default culture would leak into other callers, and on a read-only culture the setter
            // throws; Clone returns a writable copy.
            get { return myCultureInfo ?? (myCultureInfo = (CultureInfo)DataDescriptionNumberFactory.GetDefaultCulture().Clone()); }
        }

        private string Format(int decimalsNumber)
        {
            // The digit count stays set after the call, so every Format call must set it again
            // before formatting rather than rely on its earlier value.
            MyCultureInfo.NumberFormat.CurrencyDecimalDigits = decimalsNumber;
            return string.Format(MyCultureInfo, "{0:C}", number);
        }

        public override string ToString()
        {
            // For types that TypeUtilities.IsRealNumeric accepts, the default culture's own
            // currency digit count is used unchanged.
            if (TypeUtilities.IsRealNumeric(number.GetType()))
                return string.Format(DataDescriptionNumberFactory.GetDefaultCulture(), "{0:C}", number);
            
            // Any other type goes through a fresh clone with zero decimals, so 1500 formats as
            // "$1,500" rather than "$1,500.00" under an en-US style culture.
            var cultureInfo = (CultureInfo)DataDescriptionNumberFactory.GetDefaultCulture().Clone();
            cultureInfo.NumberFormat.CurrencyDecimalDigits = 0;
            return string.Format(cultureInfo, "{0:C}", number);
        }

        #region IConvertible Implmementation

        /// <summary>
        /// The provider is ignored, so the output always follows the default culture, the same as
        /// the public ToString.
        /// </summary>
        string IConvertible.ToString(IFormatProvider provider)
        {
            return ToString();
        }

        /// <summary>
        /// Only the type itself and string are accepted; asking for this type returns the same
        /// instance, not a copy.
        /// </summary>
        object IConvertible.ToType(Type conversionType, IFormatProvider provider)
        {
            if (conversionType == typeof(CurrencyNumberFormatProperty))
                return this;
            if (conversionType == typeof(string))
                return ToString();
            throw new PlatformNotSupportedException(string.Format("Cannot convert {0} to {1}", GetType().FullName, conversionType.FullName));
        }

        TypeCode IConvertible.GetTypeCode()
        {
            // Callers that switch on the type code treat the value as text, which matches string
            // being the only supported conversion besides the type itself.
            return TypeCode.String;
        }

        /// <summary>
        /// Public, unlike the other conversions, so it can also be called directly on the class; it
        /// throws all the same.
        /// </summary>
        public DateTime ToDateTime(IFormatProvider provider)
        {
            throw new PlatformNotSupportedException(string.Format("Cannot convert {0} to System.DateTime", GetType().FullName));
        }

        /// <summary>
        /// This and each remaining numeric and boolean conversion throws
        /// PlatformNotSupportedException that names the target type.
        /// </summary>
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
        #endregion
    }
}
