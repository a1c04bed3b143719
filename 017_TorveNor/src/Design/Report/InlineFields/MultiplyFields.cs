using System.Data;
using System.Runtime.Serialization;

namespace TorveNor.Design.Report.InlineFields
{
    /// <summary>
    /// Multiplies the first column's value by the second's. A missing or unparsable value on
    /// either side, DBNull included, returns -1.
    /// </summary>
    [DataContract]
    public class MultiplyFields : TwoNumbersInlineField
    {
        public override object Calc(DataRow row)
        {
            object number1 = column1 != null ? row[column1] : null;
            object number2 = column2 != null ? row[column2] : null;

            decimal decimalNumber1, decimalNumber2;
            if (number1 != null && decimal.TryParse(number1.ToString(), out decimalNumber1) &&
                number2 != null && decimal.TryParse(number2.ToString(), out decimalNumber2))
            {
                return decimalNumber1 * decimalNumber2;
            }

            return new decimal(-1);
        }
    }
}
