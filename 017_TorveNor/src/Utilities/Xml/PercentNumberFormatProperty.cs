/*
 * Wraps a value so it can be rendered as percent text in the default number-format culture.
 * NoDecimals through ThreeDecimals each format once, on first read, with the P specifier, which
 * multiplies by 100, and keep the string. ToString uses the culture's percent decimal count for
 * real numerics and zero otherwise. Through IConvertible it converts only to its own type or to
 * string; every other target throws PlatformNotSupportedException.
 */
using System;
using System.Globalization;

namespace TorveNor.Utilities.Xml
{
    public class PercentNumberFormatProperty : IConvertible
    {
        /// <summary>
        /// Must not be null for ToString, which calls GetType on it.
        /// </summary>
        private object number;

        public PercentNumberFormatProperty(object number)
        {
            this.number = number;   
        }

        private string noDecimals;
        public string NoDecimals
        {
            get
            {
                // Cached after the first read, so a later change to the default culture does not
                // alter this string.
                if (noDecimals == null)
                    noDecimals = Format(0);
                return noDecimals;
            }
        }

        private string oneDecimal;
        public string OneDecimal
        {
            get
            {
                if (oneDecimal == null)
                    oneDecimal = Format(1);
                return oneDecimal;
            }
        }

        private string twoDecimals;
        public string TwoDecimals
        {
            get
            {
                if (twoDecimals == null)
                    twoDecimals = Format(2);
                return twoDecimals;
            }
        }

        private string threeDecimals;
        public string ThreeDecimals
        {
            get
            {
                if (threeDecimals == null)
                    threeDecimals = Format(3);
                return threeDecimals;
            }
        }
        /// <summary>
        /// One clone per instance, taken on first use, so changing percent decimals never touches
        /// the shared default culture. Every Format call reuses it.
        /// </summary>
        private CultureInfo myCultureInfo;
        private CultureInfo MyCultureInfo
        {
            get
            {
                if (myCultureInfo == null)
                    myCultureInfo = (CultureInfo)NumberFormatCultureAccessor.GetDefaultCulture().Clone();
                return myCultureInfo;
            }
        }
        /// <summary>
        /// Overwrites the clone's percent decimal count before each format. Example: 0.256 becomes
        /// 25.6 percent, printed as 26 at 0 decimals and 25.600 at 3, with the sign placed by the
        /// culture's percent pattern.
        /// </summary>
        private string Format(int decimalsNumber)
        {
            MyCultureInfo.NumberFormat.PercentDecimalDigits = decimalsNumber;
            return string.Format(MyCultureInfo, "{0:P}", number);
        }

        /// <summary>
        /// Not cached, and reads the default culture on every call. Values for which
        /// TypeExtensions.IsRealNumeric is false are formatted with a separate clone set to zero
        /// percent decimals.
        /// </summary>
        public override string ToString()
        {
            if (TypeExtensions.IsRealNumeric(number.GetType()))
            {
                return string.Format(NumberFormatCultureAccessor.GetDefaultCulture(), "{0:P}", number);
            }
            CultureInfo info = (CultureInfo)NumberFormatCultureAccessor.GetDefaultCulture().Clone();
            info.NumberFormat.PercentDecimalDigits = 0;
            return string.Format(info, "{0:P}", number);
          
        }


        #region IConvertible Members

        /// <summary>
        /// Ignores the provider; the text always comes from the default culture.
        /// </summary>
        string IConvertible.ToString(IFormatProvider provider)
        {
            return ToString();
        }

        /// <summary>
        /// Only requests for this type or for string succeed. Anything else throws
        /// PlatformNotSupportedException naming both types.
        /// </summary>
        object IConvertible.ToType(Type conversionType, IFormatProvider provider)
        {
            if (conversionType == typeof(PercentNumberFormatProperty))
                return this;
            else if (conversionType == typeof(string))
                return this.ToString();

            throw new PlatformNotSupportedException(string.Format("Cannot convert {0} to {1}", this.GetType().FullName, conversionType.FullName));
        }

        /// <summary>
        /// Reports String, so conversion code that switches on the type code treats this value as
        /// text.
        /// </summary>
        TypeCode IConvertible.GetTypeCode()
        {
            return TypeCode.String;
        }
        /// <summary>
        /// Public rather than an explicit interface member, but it throws like the other
        /// conversions.
        /// </summary>
        public DateTime ToDateTime(IFormatProvider provider)
        {
            throw new PlatformNotSupportedException(string.Format("Cannot convert {0} to System.DateTime", this.GetType().FullName));
        }
        /// <summary>
        /// This and each remaining numeric or boolean conversion throws
        /// PlatformNotSupportedException with the target type in the message. The percent value
        /// cannot be read back as a number through IConvertible.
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
