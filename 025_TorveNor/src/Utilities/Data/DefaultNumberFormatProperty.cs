/*
 * Wraps one number and renders it as text in the culture returned by
 * DataDescriptionNumberFactory.GetDefaultCulture. Five properties give sub-objects for 0, 1, 2 and
 * 3 fixed decimals and for all present decimals. Each sub-object is created on first read and
 * kept, and each one builds and keeps its own strings with and without a group separator. The
 * IConvertible members let generic conversion code treat the wrapper as a string: only conversion
 * to string or to the wrapper type itself succeeds, and every other target throws
 * PlatformNotSupportedException.
 */
using System;
using System.Globalization;

namespace TorveNor.Utilities.Data
{
    public class DefaultNumberFormatProperty : IConvertible
    {
        private DefaultNumberFormatProperty.DefaultNumberFormatSubProperty noDecimals;
        private DefaultNumberFormatProperty.DefaultNumberFormatSubProperty oneDecimal;
        private DefaultNumberFormatProperty.DefaultNumberFormatSubProperty twoDecimals;
        private DefaultNumberFormatProperty.DefaultNumberFormatSubProperty threeDecimals;
        private DefaultNumberFormatProperty.DefaultNumberFormatSubProperty allDecimals;
        /// <summary>
        /// The wrapped value is passed as-is to every sub-object. It is not checked for null, and
        /// ToString calls GetType on it.
        /// </summary>
        private object number;

        public DefaultNumberFormatProperty(object number)
        {
            this.number = number;
        }

        public DefaultNumberFormatProperty.DefaultNumberFormatSubProperty NoDecimals
        {
            get
            {
                // Created on first read and reused, so repeated reads return the same instance.
                // The other four properties follow the same pattern, each with its own field.
                if (this.noDecimals == null)
                {
                    int? decimalsNumber = new int?(0);
                    this.noDecimals = new DefaultNumberFormatProperty.DefaultNumberFormatSubProperty(this.number, decimalsNumber);
                }
                return this.noDecimals;
            }
        }

        public DefaultNumberFormatProperty.DefaultNumberFormatSubProperty OneDecimal
        {
            get
            {
                if (this.oneDecimal == null)
                {
                    int? decimalsNumber = new int?(1);
                    this.oneDecimal = new DefaultNumberFormatProperty.DefaultNumberFormatSubProperty(this.number, decimalsNumber);
                }
                return this.oneDecimal;
            }
        }

        public DefaultNumberFormatProperty.DefaultNumberFormatSubProperty TwoDecimal
        {
            get
            {
                if (this.twoDecimals == null)
                {
                    int? decimalsNumber = new int?(2);
                    this.twoDecimals = new DefaultNumberFormatProperty.DefaultNumberFormatSubProperty(this.number, decimalsNumber);
                }
                return this.twoDecimals;
            }
        }

        public DefaultNumberFormatProperty.DefaultNumberFormatSubProperty ThreeDecimals
        {
            get
            {
                if (this.threeDecimals == null)
                {
                    int? decimalsNumber = new int?(3);
                    this.threeDecimals = new DefaultNumberFormatProperty.DefaultNumberFormatSubProperty(this.number, decimalsNumber);
                }
                return this.threeDecimals;
            }
        }

        public DefaultNumberFormatProperty.DefaultNumberFormatSubProperty AllDecimals
        {
            get
            {
                if (this.allDecimals == null)
                {
                    // An empty int? means no fixed decimal count, which makes Format use a custom
                    // pattern instead of N.
                    int? decimalsNumber = new int?();
                    this.allDecimals = new DefaultNumberFormatProperty.DefaultNumberFormatSubProperty(this.number, decimalsNumber);
                }
                return this.allDecimals;
            }
        }

        /// <summary>
        /// Uses the N format. When TypeUtilities.IsRealNumeric accepts the runtime type, the
        /// culture's own NumberDecimalDigits applies. Otherwise a copy with 0 digits is used, so an
        /// integer gets no trailing zeros. With ',' grouping and 2 digits, 1234.5 gives "1,234.50"
        /// and int 1234 gives "1,234".
        /// </summary>
        public override string ToString()
        {
            if (TypeUtilities.IsRealNumeric(this.number.GetType()))
                return string.Format(DataDescriptionNumberFactory.GetDefaultCulture(), "{0:N}", this.number);
            // The culture is cloned before editing because a read-only CultureInfo throws when its
            // NumberFormat is changed, and the edit must not reach other users of the shared
            // culture.
            CultureInfo cultureInfo = (CultureInfo)DataDescriptionNumberFactory.GetDefaultCulture().Clone();
            cultureInfo.NumberFormat.NumberDecimalDigits = 0;
            return string.Format(cultureInfo, "{0:N}", this.number);
        }

        string IConvertible.ToString(IFormatProvider provider)
        {
            return this.ToString();
        }

        /// <summary>
        /// Only two targets succeed: the wrapper type returns this instance, and string returns the
        /// same text as ToString. The provider argument is ignored in both cases.
        /// </summary>
        object IConvertible.ToType(Type conversionType, IFormatProvider provider)
        {
            if (conversionType == typeof(DefaultNumberFormatProperty))
                return this;
            if (conversionType == typeof(string))
                return this.ToString();
            throw new PlatformNotSupportedException(string.Format("Cannot convert {0} to {1}", this.GetType().FullName, conversionType.FullName));
        }

        /// <summary>
        /// Reports String so code that switches on the type code handles the wrapper as text,
        /// matching ToType's acceptance of string.
        /// </summary>
        TypeCode IConvertible.GetTypeCode()
        {
            return TypeCode.String;
        }

        /// <summary>
        /// Unlike the other conversion members, this one is public rather than an explicit
        /// interface implementation, so it can be called directly on the class. It throws the same
        /// way as the others.
        /// </summary>
        public DateTime ToDateTime(IFormatProvider provider)
        {
            throw new PlatformNotSupportedException(string.Format("Cannot convert {0} to System.DateTime", this.GetType().FullName));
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

        Decimal IConvertible.ToDecimal(IFormatProvider provider)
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

        /// <summary>
        /// Formats one number with a fixed or open decimal count and caches each of its two
        /// renderings after first use. The cached strings do not follow later changes to the
        /// default culture.
        /// </summary>
        public class DefaultNumberFormatSubProperty
        {
            private object value;
            private int? decimalsNumber;
            private string withSeparator;
            private string noSeparator;

            public DefaultNumberFormatSubProperty(object value, int? decimalsNumber)
            {
                this.value = value;
                this.decimalsNumber = decimalsNumber;
            }

            public string WithSeparator
            {
                get
                {
                    if (this.withSeparator == null)
                        this.withSeparator = this.Format(true);
                    return this.withSeparator;
                }
            }

            public string NoSeparator
            {
                get
                {
                    if (this.noSeparator == null)
                        this.noSeparator = this.Format(false);
                    return this.noSeparator;
                }
            }

            /// <summary>
            /// Works on a clone of the default culture. With showSeparator, an empty group
            /// separator is replaced by
            /// DataDescriptionNumberFactory.GetDefaultNumberGroupSeparator. Without it, the
            /// separator is cleared so no grouping appears.
            /// </summary>
            private string Format(bool showSeparator)
            {
                CultureInfo cultureInfo = (CultureInfo)DataDescriptionNumberFactory.GetDefaultCulture().Clone();
                if (showSeparator)
                {
                    if (string.IsNullOrEmpty(cultureInfo.NumberFormat.NumberGroupSeparator))
                        cultureInfo.NumberFormat.NumberGroupSeparator = DataDescriptionNumberFactory.GetDefaultNumberGroupSeparator();
                }
                else
                    cultureInfo.NumberFormat.NumberGroupSeparator = string.Empty;
                // With a decimal count, N rounds to that many digits: with ',' grouping and 2
                // digits, 1234.567 gives "1,234.57". With no count, the pattern "#,##0." or "0."
                // plus 29 optional '#' digits shows only the fraction digits present and drops the
                // point when there are none, so 1234.5 gives "1,234.5" and 1234 gives "1,234".
                string format = "{0:N}";
                if (this.decimalsNumber.HasValue)
                    cultureInfo.NumberFormat.NumberDecimalDigits = this.decimalsNumber.Value;
                else
                    format = "{0:" + (showSeparator ? "#,##0." : "0.") + new string('#', 29) + "}";
                return string.Format(cultureInfo, format, this.value);
            }

            /// <summary>
            /// Picks the separator option from the default culture itself. When the culture's group
            /// separator is empty, no grouping is used, whereas WithSeparator would fill in the
            /// default separator. The result is computed on each call rather than cached.
            /// </summary>
            public override string ToString()
            {
                bool showSeparator = !string.IsNullOrEmpty(DataDescriptionNumberFactory.GetDefaultCulture().NumberFormat.NumberGroupSeparator);
                return this.Format(showSeparator);
            }
        }
    }
}
