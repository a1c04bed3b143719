/*
 * Wraps a value so it can be rendered as number text in the default number-format culture, with a
 * choice of decimal count and grouping. On first read, NoDecimals through ThreeDecimals and
 * AllDecimals each create a nested sub-property bound to the value and a decimal count; null
 * stands for as many decimals as the value carries. The sub-property offers the text with or
 * without group separators, each formatted once and kept. ToString uses the N specifier directly.
 * Through IConvertible it converts only to its own type or to string.
 */
using System;
using System.Globalization;

namespace TorveNor.Utilities.Xml
{
    public class DefaultNumberFormatProperty : IConvertible
    {
        /// <summary>
        /// Must not be null for ToString, which calls GetType on it.
        /// </summary>
        private object number;

        public DefaultNumberFormatProperty(object number)
        {
            this.number = number;   
        }

        /// <summary>
        /// Each sub-property is created once and kept, so repeated reads return the same instance
        /// and its cached strings.
        /// </summary>
        private DefaultNumberFormatSubProperty noDecimals;
        public DefaultNumberFormatSubProperty NoDecimals
        {
            get
            {
                if (noDecimals == null)
                    noDecimals = new DefaultNumberFormatSubProperty(number, 0);
                return noDecimals;
            }
        }

        private DefaultNumberFormatSubProperty oneDecimal;
        public DefaultNumberFormatSubProperty OneDecimal
        {
            get
            {
                if (oneDecimal == null)
                    oneDecimal = new DefaultNumberFormatSubProperty(number, 1);
                return oneDecimal;
            }
        }

        private DefaultNumberFormatSubProperty twoDecimals;
        public DefaultNumberFormatSubProperty TwoDecimal
        {
            get
            {
                if (twoDecimals == null)
                    twoDecimals = new DefaultNumberFormatSubProperty(number, 2);
                return twoDecimals;
            }
        }

        private DefaultNumberFormatSubProperty threeDecimals;
        public DefaultNumberFormatSubProperty ThreeDecimals
        {
            get
            {
                if (threeDecimals == null)
                    threeDecimals = new DefaultNumberFormatSubProperty(number, 3);
                return threeDecimals;
            }
        }

        private DefaultNumberFormatSubProperty allDecimals;
        public DefaultNumberFormatSubProperty AllDecimals
        {
            get
            {
                // A null decimal count selects the open-ended custom format in the sub-property.
                if (allDecimals == null)
                    allDecimals = new DefaultNumberFormatSubProperty(number, null);
                return allDecimals;
            }
        }

        /// <summary>
        /// Uses the N specifier, so grouping follows the culture. Values that IsRealNumeric accepts
        /// get the culture's decimal count. Other values get a clone with zero decimals, so under
        /// comma grouping 1500 would print as 1,500 rather than 1,500.00.
        /// </summary>
        public override string ToString()
        {
            if(TypeExtensions.IsRealNumeric(number.GetType()))
            {
                return string.Format(NumberFormatCultureAccessor.GetDefaultCulture(), "{0:N}", number);
            }
            CultureInfo info = (CultureInfo)NumberFormatCultureAccessor.GetDefaultCulture().Clone();
            info.NumberFormat.NumberDecimalDigits = 0;
            return string.Format(info, "{0:N}", number);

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
            if (conversionType == typeof(DefaultNumberFormatProperty))
                return this;
            else if (conversionType == typeof(string))
                return this.ToString();

            throw new PlatformNotSupportedException(string.Format("Cannot convert {0} to {1}", this.GetType().FullName, conversionType.FullName));
        }

        /// <summary>
        /// Reports String, so type-code based conversion treats this value as text.
        /// </summary>
        TypeCode IConvertible.GetTypeCode()
        {
            return TypeCode.String;
        }
        public DateTime ToDateTime(IFormatProvider provider)
        {
            throw new PlatformNotSupportedException(string.Format("Cannot convert {0} to System.DateTime", this.GetType().FullName));
        }
        /// <summary>
        /// This and each remaining numeric, boolean or date conversion throws
        /// PlatformNotSupportedException with the target type in the message.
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
        

        #region Inner classes

        /// <summary>
        /// Formats one value at one decimal count, or at all of its decimals when the count is
        /// null. The grouped and ungrouped strings are cached separately.
        /// </summary>
        public class DefaultNumberFormatSubProperty
        {
            private object value;
            private Nullable<int> decimalsNumber;

            public DefaultNumberFormatSubProperty(object value, int? decimalsNumber)
            {
                this.value = value;
                this.decimalsNumber = decimalsNumber;
            }

            /// <summary>
            /// Each string is built on first read and reused afterwards, so later changes to the
            /// default culture are not reflected.
            /// </summary>
            private string withSeparator, noSeparator;
            public string WithSeparator
            {
                get
                {
                    if (withSeparator == null)
                        withSeparator = this.Format(true);
                    return withSeparator;
                }
            }
            public string NoSeparator
            {
                get
                {
                    if (noSeparator == null)
                        noSeparator = this.Format(false);
                    return noSeparator;
                }
            }

            /// <summary>
            /// Works on a fresh clone of the default culture on each call, so the shared culture is
            /// never modified.
            /// </summary>
            private string Format(bool showSeparator)
            {
                CultureInfo info = (CultureInfo)NumberFormatCultureAccessor.GetDefaultCulture().Clone();

                if (showSeparator)
                {
                    // When grouping is wanted but the culture has no separator, the fallback from
                    // GetDefaultNumberGroupSeparator is filled in.
                    if (string.IsNullOrEmpty(info.NumberFormat.NumberGroupSeparator))
                        info.NumberFormat.NumberGroupSeparator = NumberFormatCultureAccessor.GetDefaultNumberGroupSeparator();
                }
                else
                {
                    // An empty separator makes both N and the custom format print digits without
                    // grouping.
                    info.NumberFormat.NumberGroupSeparator = string.Empty;
                }
                string formatString = "{0:N}";
                if (decimalsNumber.HasValue)
                {
                    // A fixed count uses N. Example: under comma grouping, 1234.5 at 3 decimals
                    // gives 1,234.500 with separator and 1234.500 without.
                    info.NumberFormat.NumberDecimalDigits = decimalsNumber.Value;
                }
                else
                {
                    // A null count builds a custom format with 29 optional digits after the point,
                    // grouped or plain. Trailing zeros and an unused point are dropped, so 1234.50
                    // prints as 1,234.5 and 1234 as 1,234.
                    formatString = "{0:" + (showSeparator ? "#,##0." : "0.") + new string('#', 29) + "}";
                }
                

                return string.Format(info, formatString, value);
            }

            /// <summary>
            /// Not cached, and reads the culture on every call. Grouping is shown only when the
            /// default culture has a non-empty separator, so the fallback separator is never used
            /// from here.
            /// </summary>
            public override string ToString()
            {
                bool showSeparator = !string.IsNullOrEmpty(NumberFormatCultureAccessor.GetDefaultCulture().NumberFormat.NumberGroupSeparator);
                return this.Format(showSeparator);
            }
        }

        #endregion
    }
}
