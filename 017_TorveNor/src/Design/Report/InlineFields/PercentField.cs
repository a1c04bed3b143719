using System;
using System.Data;
using System.Runtime.Serialization;

namespace TorveNor.Design.Report.InlineFields
{
    /// <summary>
    /// The first column's value as a percentage of the second's, rounded to two decimals. A
    /// missing column, an unparsable value or a zero second value all yield -1.
    /// </summary>
    [DataContract]
    public class PercentField : TwoNumbersInlineField
    {
        public override object Calc(DataRow row)
        {
            object number1 = column1 != null ? row[column1] : null;
            object number2 = column2 != null ? row[column2] : null;

            decimal decimalNumber1, decimalNumber2;
            if (number1 != null && decimal.TryParse(number1.ToString(), out decimalNumber1) &&
                number2 != null &&
                decimal.TryParse(number2.ToString(), out decimalNumber2) && decimalNumber2 != decimal.Zero)
            {
                return Math.Round(decimalNumber1 * 100 / decimalNumber2, 2);
            }

            return new decimal(-1);
        }
    }
}
