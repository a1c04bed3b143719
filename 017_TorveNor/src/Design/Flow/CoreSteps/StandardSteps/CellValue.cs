using TorveNor.Design.ConfigurationStorage.Attributes;
using System;
using System.Globalization;
using System.Runtime.Serialization;

namespace TorveNor.Design.Flow.CoreSteps.StandardSteps
{
    /// <summary>
    /// One cell of a dynamic data row. The raw value is kept as it was read (text from a CSV file,
    /// a typed value from a query or report), and read back as text, number, boolean or date.
    /// </summary>
    [DataContract]
    [Writable]
    public class CellValue
    {
        [WritableValue]
        private object rawValue;

        public CellValue()
        {
        }

        public CellValue(object rawValue)
        {
            this.rawValue = rawValue is DBNull ? null : rawValue;
        }

        [DataMember]
        public object RawValue
        {
            get { return rawValue; }
            set { rawValue = value; }
        }

        /// <summary>
        /// A missing value or empty text counts as no value.
        /// </summary>
        public bool HasValue
        {
            get { return rawValue != null && !(rawValue is string text && text.Length == 0); }
        }

        public string TextValue
        {
            get { return rawValue == null ? null : Convert.ToString(rawValue, CultureInfo.InvariantCulture); }
        }

        public bool IsBoolean
        {
            get { bool b; return rawValue is bool || (rawValue is string text && bool.TryParse(text, out b)); }
        }

        public bool IsNumber
        {
            get
            {
                decimal d;
                if (rawValue is string text)
                    return decimal.TryParse(text, NumberStyles.Any, CultureInfo.InvariantCulture, out d);
                return rawValue is decimal || rawValue is double || rawValue is float
                    || rawValue is int || rawValue is long || rawValue is short || rawValue is byte
                    || rawValue is uint || rawValue is ulong || rawValue is ushort || rawValue is sbyte;
            }
        }

        public bool IsDate
        {
            get { DateTime d; return rawValue is DateTime || (rawValue is string text && DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.None, out d)); }
        }

        /// <summary>
        /// The value as a boolean; false when it is not one.
        /// </summary>
        public bool BooleanValue
        {
            get
            {
                bool b;
                if (rawValue is bool value)
                    return value;
                return rawValue is string text && bool.TryParse(text, out b) && b;
            }
        }

        /// <summary>
        /// The value as a number; 0 when it is not one.
        /// </summary>
        public decimal NumberValue
        {
            get
            {
                decimal d;
                if (rawValue is string text)
                    return decimal.TryParse(text, NumberStyles.Any, CultureInfo.InvariantCulture, out d) ? d : 0m;
                return IsNumber ? Convert.ToDecimal(rawValue, CultureInfo.InvariantCulture) : 0m;
            }
        }

        /// <summary>
        /// The value as a date; DateTime.MinValue when it is not one.
        /// </summary>
        public DateTime DateValue
        {
            get
            {
                DateTime d;
                if (rawValue is DateTime value)
                    return value;
                return rawValue is string text && DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.None, out d) ? d : DateTime.MinValue;
            }
        }

        public override string ToString()
        {
            return TextValue ?? string.Empty;
        }
    }
}
