/*
 * Divides one numeric column of a report row by another, returning the decimal quotient, or
 * decimal -1 when a value is missing, cannot be parsed, or the divisor is zero.
 */
using TorveNor.Design.Properties;
using System.Runtime.Serialization;
using System.Data;
using TorveNor.Design.ConfigurationStorage.Attributes;

namespace TorveNor.Design.Report.InlineFields
{
    [DataContract]
    public class DivideFields : TwoNumbersInlineField
    {
        public override object Calc(DataRow row)
        {
            object number1 = column1 != null ? row[column1] : null;
            object number2 = column2 != null ? row[column2] : null;
            
            decimal decimalNumber1, decimalNumber2;
            // Values are parsed from their text form, so 7 and 2 give 3.5. The zero test runs only
            // after both values have parsed.
            if (number1 != null && decimal.TryParse(number1.ToString(), out decimalNumber1) &&
                number2 != null &&
                decimal.TryParse(number2.ToString(), out decimalNumber2) && decimalNumber2 != decimal.Zero)
            {
                return (decimalNumber1 / decimalNumber2);
            }

            return new decimal(-1);
        }
    }
}
