/*
 * Wraps a real number with a decimals count and turns it into text on demand through
 * StringUtils.FormatRealNumber, using the current culture at call time. WithSeparator and
 * NoSeparator force the group separator on or off, while ToString leaves that choice as null for
 * the formatter to decide. The IConvertible side presents the wrapper as a string: it reports the
 * String type code, converts only to itself or to string, and throws PlatformNotSupportedException
 * for every other target.
 */
using TorveNor.Utilities;
using System;
using System.Globalization;

namespace TorveNor.Utilities.Data
{
    public class RealNumberDecimalsProperty : IConvertible
    {
        /// <summary>
        /// Held as object and not checked here; the factory only hands over sources whose type
        /// matches its real-number type.
        /// </summary>
        private object realNumber;
        /// <summary>
        /// Null is the AllDecimals case from the factory and is passed on to the formatter
        /// unchanged.
        /// </summary>
        private int? decimalsNumber;

        /// <summary>
        /// Formatting is redone on each call, so a change to CurrentCulture between calls changes
        /// the text; the null default means no separator preference.
        /// </summary>
        private string GetFormattedNumber(bool? useGroupSeparator = default(bool?)) =>
            StringUtils.FormatRealNumber(realNumber, CultureInfo.CurrentCulture, decimalsNumber, useGroupSeparator);

        public RealNumberDecimalsProperty(object realNumber, int? decimalsNumber)
        {
            this.realNumber = realNumber;
            this.decimalsNumber = decimalsNumber;
        }
        public string WithSeparator
        {
            get
            {
                return GetFormattedNumber(true);
            }
        }
        public string NoSeparator
        {
            get
            {
                return GetFormattedNumber(false);
            }
        }

        public override string ToString() =>
            GetFormattedNumber();

        /// <summary>
        /// The supplied provider is ignored; the result follows the current culture, like
        /// ToString().
        /// </summary>
        string IConvertible.ToString(IFormatProvider provider) =>
            ToString();

        /// <summary>
        /// Only two targets succeed: the same type returns this instance, and string returns the
        /// formatted text. A request for double, for example, throws rather than parsing the text.
        /// </summary>
        object IConvertible.ToType(Type conversionType, IFormatProvider provider)
        {
            if (conversionType == typeof(RealNumberDecimalsProperty))
                return this;
            else if (conversionType == typeof(String))
                return ToString();
            else
                throw new PlatformNotSupportedException(
                    String.Format("Cannot convert {0} to {1}", this.GetType().FullName, conversionType.FullName));
        }

        /// <summary>
        /// Reporting String matches ToType and ToString, the only conversions that produce a value.
        /// </summary>
        TypeCode IConvertible.GetTypeCode()
        {
            return TypeCode.String;
        }

        /// <summary>
        /// Unlike the other conversion methods, this one is public rather than an explicit
        /// interface member, so it can be called on the class directly, and it still always throws.
        /// </summary>
        public DateTime ToDateTime(IFormatProvider provider)
        {
            throw new PlatformNotSupportedException(
                String.Format("Cannot convert {0} to System.DateTime", this.GetType().FullName));
        }
        bool IConvertible.ToBoolean(IFormatProvider provider)
        {
            throw new PlatformNotSupportedException(
                String.Format("Cannot convert {0} to System.Boolean", this.GetType().FullName));
        }

        byte IConvertible.ToByte(IFormatProvider provider)
        {
            throw new PlatformNotSupportedException(
                String.Format("Cannot convert {0} to System.Byte", this.GetType().FullName));
        }

        char IConvertible.ToChar(IFormatProvider provider)
        {
            throw new PlatformNotSupportedException(
                String.Format("Cannot convert {0} to System.Char", this.GetType().FullName));
        }

        decimal IConvertible.ToDecimal(IFormatProvider provider)
        {
            throw new PlatformNotSupportedException(
                String.Format("Cannot convert {0} to System.Decimal", this.GetType().FullName));
        }

        double IConvertible.ToDouble(IFormatProvider provider)
        {
            throw new PlatformNotSupportedException(
                String.Format("Cannot convert {0} to System.Double", this.GetType().FullName));
        }

        short IConvertible.ToInt16(IFormatProvider provider)
        {
            throw new PlatformNotSupportedException(
                String.Format("Cannot convert {0} to System.Int16", this.GetType().FullName));
        }

        int IConvertible.ToInt32(IFormatProvider provider)
        {
            throw new PlatformNotSupportedException(
                String.Format("Cannot convert {0} to System.Int32", this.GetType().FullName));
        }

        long IConvertible.ToInt64(IFormatProvider provider)
        {
            throw new PlatformNotSupportedException(
                String.Format("Cannot convert {0} to System.Int64", this.GetType().FullName));
        }

        sbyte IConvertible.ToSByte(IFormatProvider provider)
        {
            throw new PlatformNotSupportedException(
                String.Format("Cannot convert {0} to System.SByte", this.GetType().FullName));
        }

        float IConvertible.ToSingle(IFormatProvider provider)
        {
            throw new PlatformNotSupportedException(
                String.Format("Cannot convert {0} to System.Single", this.GetType().FullName));
        }

        ushort IConvertible.ToUInt16(IFormatProvider provider)
        {
            throw new PlatformNotSupportedException(
                String.Format("Cannot convert {0} to System.UInt16", this.GetType().FullName));
        }

        uint IConvertible.ToUInt32(IFormatProvider provider)
        {
            throw new PlatformNotSupportedException(
                String.Format("Cannot convert {0} to System.UInt32", this.GetType().FullName));
        }

        ulong IConvertible.ToUInt64(IFormatProvider provider)
        {
            throw new PlatformNotSupportedException(
                String.Format("Cannot convert {0} to System.UInt64", this.GetType().FullName));
        }
    }
}
