using TorveNor.Data.DataTypes;
using System;
using System.Globalization;

namespace TorveNor.Utilities.Data
{
    /// <summary>
    /// Default Number Format Property
    /// </summary>
    public class DefaultNumberFormatProperty : IConvertible
    {
        private object number;
        private DefaultNumberFormatSubProperty noDecimals;
        private DefaultNumberFormatSubProperty oneDecimal;
        private DefaultNumberFormatSubProperty twoDecimals;
        private DefaultNumberFormatSubProperty threeDecimals;
        private DefaultNumberFormatSubProperty allDecimals;
        
        /// <summary>
        /// Constructor for Default Number Format Property
        /// </summary>
        /// <param name="number"></param>
        public DefaultNumberFormatProperty(object number)
        {
            this.number = number;
        }
        /// <summary>
        /// No Decimals Number Format Field
        /// </summary>
        public DefaultNumberFormatSubProperty NoDecimals
        {
            // Each sub-property is built on first access and reused afterwards.
            get { return noDecimals ?? (noDecimals = new DefaultNumberFormatSubProperty(number, 0)); }
        }
        /// <summary>
        /// One Decimal Number Format Field
        /// </summary>
        public DefaultNumberFormatSubProperty OneDecimal
        {
            get { return oneDecimal ?? (oneDecimal = new DefaultNumberFormatSubProperty(number, 1)); }
        }
        /// <summary>
        /// Two Decimal Number Format Field
        /// </summary>
        public DefaultNumberFormatSubProperty TwoDecimal
        {
            get { return twoDecimals ?? (twoDecimals = new DefaultNumberFormatSubProperty(number, 2)); }
        }
        /// <summary>
        /// Three Decimals Number Format Field
        /// </summary>
        public DefaultNumberFormatSubProperty ThreeDecimals
        {
            get { return threeDecimals ?? (threeDecimals = new DefaultNumberFormatSubProperty(number, 3)); }
        }
        /// <summary>
        /// All Decimals Number Format Field
        /// </summary>
        public DefaultNumberFormatSubProperty AllDecimals
        {
            get { return allDecimals ?? (allDecimals = new DefaultNumberFormatSubProperty(number, null)); }
        }

        /// <summary>
        /// Default Number Format ToString
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Real numbers use the culture's default decimal digits; any other type is shown with
            // none, e.g. 1234 as "1,234" under a comma-separating culture.
            if (TypeUtilities.IsRealNumeric(number.GetType()))
                return String.Format(DataDescriptionNumberFactory.GetDefaultCulture(), "{0:N}", number);
            else
            {
                // The culture is cloned because the shared default culture must not be modified.
                CultureInfo ci = (CultureInfo)DataDescriptionNumberFactory.GetDefaultCulture().Clone();
                ci.NumberFormat.NumberDecimalDigits = 0;
                return String.Format(ci, "{0:N}", number);
            }
        }
        /// <summary>
        /// Default Number Format ToString override
        /// </summary>
        /// <param name="provider"></param>
        /// <returns></returns>
        string IConvertible.ToString(IFormatProvider provider) { return ToString(); }
        /// <summary>
        /// Number ToType
        /// </summary>
        /// <param name="conversionType"></param>
        /// <param name="provider"></param>
        /// <returns></returns>
        /// <exception cref="PlatformNotSupportedException"></exception>
        object IConvertible.ToType(Type conversionType, IFormatProvider provider)
        {
            // Only conversion to itself or to String is supported; every other target type throws.
            if (conversionType == typeof(DefaultNumberFormatProperty))
                return this;
            else if (conversionType == typeof(String))
                return ToString();
            throw new PlatformNotSupportedException(String.Format("Cannot convert {0} to {1}", GetType().FullName, conversionType.FullName));
        }

        /// <summary>
        /// Number GetTypeCode
        /// </summary>
        /// <returns></returns>
        TypeCode IConvertible.GetTypeCode()
        {
            // Object tells Convert this is not a primitive, so it uses ToType or ToString.
            return TypeCode.Object;
        }
        /// <summary>
        /// Number ToDateTime
        /// </summary>
        /// <param name="provider"></param>
        /// <returns></returns>
        /// <exception cref="PlatformNotSupportedException"></exception>
        public DateTime ToDateTime(IFormatProvider provider)
        {
            throw new PlatformNotSupportedException(String.Format("Cannot convert {0} to System.DateTime", GetType().FullName));
        }
        /// <summary>
        /// Number ToBoolean
        /// </summary>
        /// <param name="provider"></param>
        /// <returns></returns>
        /// <exception cref="PlatformNotSupportedException"></exception>
        bool IConvertible.ToBoolean(IFormatProvider provider)
        {
            throw new PlatformNotSupportedException(String.Format("Cannot convert {0} to System.Boolean", GetType().FullName));
        }
        /// <summary>
        /// Number ToByte
        /// </summary>
        /// <param name="provider"></param>
        /// <returns></returns>
        /// <exception cref="PlatformNotSupportedException"></exception>
        byte IConvertible.ToByte(IFormatProvider provider)
        {
            throw new PlatformNotSupportedException(String.Format("Cannot convert {0} to System.Byte", GetType().FullName));
        }
        /// <summary>
        /// Number ToChar
        /// </summary>
        /// <param name="provider"></param>
        /// <returns></returns>
        /// <exception cref="PlatformNotSupportedException"></exception>
        char IConvertible.ToChar(IFormatProvider provider)
        {
            throw new PlatformNotSupportedException(String.Format("Cannot convert {0} to System.Char", GetType().FullName));
        }
        /// <summary>
        /// Number ToDecimal
        /// </summary>
        /// <param name="provider"></param>
        /// <returns></returns>
        /// <exception cref="PlatformNotSupportedException"></exception>
        decimal IConvertible.ToDecimal(IFormatProvider provider)
        {
            throw new PlatformNotSupportedException(String.Format("Cannot convert {0} to System.Decimal", GetType().FullName));
        }
        /// <summary>
        /// Number ToDouble
        /// </summary>
        /// <param name="provider"></param>
        /// <returns></returns>
        /// <exception cref="PlatformNotSupportedException"></exception>
        double IConvertible.ToDouble(IFormatProvider provider)
        {
            throw new PlatformNotSupportedException(String.Format("Cannot convert {0} to System.Double", GetType().FullName));
        }
        /// <summary>
        /// Number ToInt16
        /// </summary>
        /// <param name="provider"></param>
        /// <returns></returns>
        /// <exception cref="PlatformNotSupportedException"></exception>
        short IConvertible.ToInt16(IFormatProvider provider)
        {
            throw new PlatformNotSupportedException(String.Format("Cannot convert {0} to System.Int16", GetType().FullName));
        }
        /// <summary>
        /// Number ToInt32
        /// </summary>
        /// <param name="provider"></param>
        /// <returns></returns>
        /// <exception cref="PlatformNotSupportedException"></exception>
        int IConvertible.ToInt32(IFormatProvider provider)
        {
            throw new PlatformNotSupportedException(String.Format("Cannot convert {0} to System.Int32", GetType().FullName));
        }
        /// <summary>
        /// Number ToInt64
        /// </summary>
        /// <param name="provider"></param>
        /// <returns></returns>
        /// <exception cref="PlatformNotSupportedException"></exception>
        long IConvertible.ToInt64(IFormatProvider provider)
        {
            throw new PlatformNotSupportedException(String.Format("Cannot convert {0} to System.Int64", GetType().FullName));
        }
        /// <summary>
        /// Number ToSByte
        /// </summary>
        /// <param name="provider"></param>
        /// <returns></returns>
        /// <exception cref="PlatformNotSupportedException"></exception>
        sbyte IConvertible.ToSByte(IFormatProvider provider)
        {
            throw new PlatformNotSupportedException(String.Format("Cannot convert {0} to System.SByte", GetType().FullName));
        }
        /// <summary>
        /// Number ToSingle
        /// </summary>
        /// <param name="provider"></param>
        /// <returns></returns>
        /// <exception cref="PlatformNotSupportedException"></exception>
        float IConvertible.ToSingle(IFormatProvider provider)
        {
            throw new PlatformNotSupportedException(String.Format("Cannot convert {0} to System.Single", GetType().FullName));
        }
        /// <summary>
        /// Number ToUInt16
        /// </summary>
        /// <param name="provider"></param>
        /// <returns></returns>
        /// <exception cref="PlatformNotSupportedException"></exception>
        ushort IConvertible.ToUInt16(IFormatProvider provider)
        {
            throw new PlatformNotSupportedException(String.Format("Cannot convert {0} to System.UInt16", GetType().FullName));
        }

        /// <summary>
        /// Number ToUInt32
        /// </summary>
        /// <param name="provider"></param>
        /// <returns></returns>
        /// <exception cref="PlatformNotSupportedException"></exception>
        uint IConvertible.ToUInt32(IFormatProvider provider)
        {
            throw new PlatformNotSupportedException(String.Format("Cannot convert {0} to System.UInt32", GetType().FullName));
        }
        /// <summary>
        /// Number ToUInt64
        /// </summary>
        /// <param name="provider"></param>
        /// <returns></returns>
        /// <exception cref="PlatformNotSupportedException"></exception>
        ulong IConvertible.ToUInt64(IFormatProvider provider)
        {
            throw new PlatformNotSupportedException(String.Format("Cannot convert {0} to System.UInt64", GetType().FullName));
        }

        /// <summary>
        /// Number Format Sub Property for Decimals, separators, etc
        /// </summary>
        public class DefaultNumberFormatSubProperty
        {
            private object value;
            private int? decimalsNumber;
            /// <summary>
            /// The formatted strings are cached on first use; the value and culture are assumed not
            /// to change afterwards.
            /// </summary>
            private string withSeparator;
            private string noSeparator;
            /// <summary>
            /// Constructor for the number format sub property
            /// </summary>
            /// <param name="value"></param>
            /// <param name="decimalsNumber"></param>
            public DefaultNumberFormatSubProperty(object value, int? decimalsNumber)
            {
                this.value = value;
                this.decimalsNumber = decimalsNumber;
            }

            /// <summary>
            /// WithSeparator function for Number Format
            /// </summary>
            public string WithSeparator
            {
                get
                {
                    if (withSeparator == null)
                    {
                        withSeparator = Format(true);
                    }
                    return withSeparator;
                }
            }

            /// <summary>
            /// NoSeparator function for Number Format
            /// </summary>
            public string NoSeparator
            {
                get
                {
                    if (noSeparator == null)
                    {
                        noSeparator = Format(false);
                    }
                    return noSeparator;
                }
            }

            private string Format(bool showSeparator)
            {
                // Cloned so per-call changes to separator and decimals never reach the shared
                // culture.
                var ci = (CultureInfo)DataDescriptionNumberFactory.GetDefaultCulture().Clone();

                if (showSeparator)
                {
                    // Where the culture has no group separator, the factory's default separator is
                    // used instead.
                    if (String.IsNullOrEmpty(ci.NumberFormat.NumberGroupSeparator))
                        ci.NumberFormat.NumberGroupSeparator = DataDescriptionNumberFactory.GetDefaultNumberGroupSeparator();
                }
                else
                    ci.NumberFormat.NumberGroupSeparator = String.Empty;

                string format = "{0:N}";
                if (decimalsNumber.HasValue)
                    ci.NumberFormat.NumberDecimalDigits = decimalsNumber.Value;
                else
                {
                    // This takes care of all decimals
                    format = "{0:" + (showSeparator ? "#,##0." : "0.") + new String('#', 29) + "}";
                }

                // Non-numeric values are not formatted by the numeric pattern and come out as
                // their plain string.
                return String.Format(ci, format, value);
            }

            /// <summary>
            /// Formats the value, showing the group separator when the default culture defines one.
            /// </summary>
            /// <returns></returns>
            public override string ToString()
            {
                // Unlike WithSeparator, this shows a separator only when the default culture
                // itself defines one, and the result is not cached.
                bool showSeparator = !String.IsNullOrEmpty(DataDescriptionNumberFactory.GetDefaultCulture().NumberFormat.NumberGroupSeparator);
                return Format(showSeparator);
            }
        }
    }
    /// <summary>
    /// Percent Number format class
    /// </summary>
    public class PercentNumberFormatProperty : IConvertible
    {
        private object number;
        private string noDecimals;
        private string oneDecimal;
        private string twoDecimals;
        private string threeDecimals;

        /// <summary>
        /// One cloned culture is reused for every decimal setting; Format sets the digit count
        /// before each use, so the order of access does not matter.
        /// </summary>
        private CultureInfo myCultureInfo;

        /// <summary>
        /// Constructor for the Percent Number Format Property
        /// </summary>
        /// <param name="number"></param>
        public PercentNumberFormatProperty(object number)
        {
            this.number = number;
        }
        /// <summary>
        /// No Decimals Percent Number Format Property
        /// </summary>
        public string NoDecimals
        {
            get { return noDecimals ?? (noDecimals = Format(0)); }
        }

        /// <summary>
        /// One Decimal Percent Number Format Property
        /// </summary>
        public string OneDecimal
        {
            get { return oneDecimal ?? (oneDecimal = Format(1)); }
        }

        /// <summary>
        /// Two Decimal Percent Number Format Property
        /// </summary>
        public string TwoDecimals
        {
            get { return twoDecimals ?? (twoDecimals = Format(2)); }
        }

        /// <summary>
        /// Three Decimals Percent Number Format Property
        /// </summary>
        public string ThreeDecimals
        {
            get { return threeDecimals ?? (threeDecimals = Format(3)); }
        }

        private CultureInfo MyCultureInfo
        {
            get { return myCultureInfo ?? (myCultureInfo = (CultureInfo)DataDescriptionNumberFactory.GetDefaultCulture().Clone()); }
        }

        private string Format(int decimalsNumber)
        {
            // "P" multiplies by 100; e.g. 0.1234 with 1 decimal becomes "12.3 %" or similar,
            // depending on the culture's percent pattern.
            MyCultureInfo.NumberFormat.PercentDecimalDigits = decimalsNumber;
            return String.Format(MyCultureInfo, "{0:P}", number);
        }

        /// <summary>
        /// Percent Number Format ToString
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Real numbers keep the culture's default percent digits; other types are shown with
            // none.
            if (TypeUtilities.IsRealNumeric(number.GetType()))
                return String.Format(DataDescriptionNumberFactory.GetDefaultCulture(), "{0:P}", number);
            else
            {
                CultureInfo ci = (CultureInfo)DataDescriptionNumberFactory.GetDefaultCulture().Clone();
                ci.NumberFormat.PercentDecimalDigits = 0;
                return String.Format(ci, "{0:P}", number);
            }
        }

        string IConvertible.ToString(IFormatProvider provider) { return ToString(); }

        /// <summary>
        /// Converts this number into a different type
        /// </summary>
        /// <param name="conversionType"></param>
        /// <param name="provider"></param>
        /// <returns></returns>
        object IConvertible.ToType(Type conversionType, IFormatProvider provider)
        {
            // Only conversion to itself or to String is supported; every other target type throws.
            if (conversionType == typeof(PercentNumberFormatProperty))
                return this;
            else if (conversionType == typeof(String))
                return ToString();
            throw new PlatformNotSupportedException(String.Format("Cannot convert {0} to {1}", GetType().FullName, conversionType.FullName));
        }

        /// <summary>
        /// Object tells Convert this is not a primitive, so it uses ToType or ToString.
        /// </summary>
        TypeCode IConvertible.GetTypeCode()
        {
            return TypeCode.Object;
        }
        /// <summary>
        /// Converts the number field into a date time field. Not supported.
        /// </summary>
        /// <param name="provider"></param>
        /// <returns></returns>
        /// <exception cref="PlatformNotSupportedException"></exception>
        public DateTime ToDateTime(IFormatProvider provider)
        {
            throw new PlatformNotSupportedException(String.Format("Cannot convert {0} to System.DateTime", GetType().FullName));
        }

        bool IConvertible.ToBoolean(IFormatProvider provider)
        {
            throw new PlatformNotSupportedException(String.Format("Cannot convert {0} to System.Boolean", GetType().FullName));
        }

        byte IConvertible.ToByte(IFormatProvider provider)
        {
            throw new PlatformNotSupportedException(String.Format("Cannot convert {0} to System.Byte", GetType().FullName));
        }

        char IConvertible.ToChar(IFormatProvider provider)
        {
            throw new PlatformNotSupportedException(String.Format("Cannot convert {0} to System.Char", GetType().FullName));
        }

        decimal IConvertible.ToDecimal(IFormatProvider provider)
        {
            throw new PlatformNotSupportedException(String.Format("Cannot convert {0} to System.Decimal", GetType().FullName));
        }

        double IConvertible.ToDouble(IFormatProvider provider)
        {
            throw new PlatformNotSupportedException(String.Format("Cannot convert {0} to System.Double", GetType().FullName));
        }

        short IConvertible.ToInt16(IFormatProvider provider)
        {
            throw new PlatformNotSupportedException(String.Format("Cannot convert {0} to System.Int16", GetType().FullName));
        }

        int IConvertible.ToInt32(IFormatProvider provider)
        {
            throw new PlatformNotSupportedException(String.Format("Cannot convert {0} to System.Int32", GetType().FullName));
        }

        long IConvertible.ToInt64(IFormatProvider provider)
        {
            throw new PlatformNotSupportedException(String.Format("Cannot convert {0} to System.Int64", GetType().FullName));
        }

        sbyte IConvertible.ToSByte(IFormatProvider provider)
        {
            throw new PlatformNotSupportedException(String.Format("Cannot convert {0} to System.SByte", GetType().FullName));
        }

        float IConvertible.ToSingle(IFormatProvider provider)
        {
            throw new PlatformNotSupportedException(String.Format("Cannot convert {0} to System.Single", GetType().FullName));
        }

        ushort IConvertible.ToUInt16(IFormatProvider provider)
        {
            throw new PlatformNotSupportedException(String.Format("Cannot convert {0} to System.UInt16", GetType().FullName));
        }

        uint IConvertible.ToUInt32(IFormatProvider provider)
        {
            throw new PlatformNotSupportedException(String.Format("Cannot convert {0} to System.UInt32", GetType().FullName));
        }

        ulong IConvertible.ToUInt64(IFormatProvider provider)
        {
            throw new PlatformNotSupportedException(String.Format("Cannot convert {0} to System.UInt64", GetType().FullName));
        }
    }
}
