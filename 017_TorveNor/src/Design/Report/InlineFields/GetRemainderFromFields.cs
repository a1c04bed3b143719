using System;
using System.Data;
using System.Runtime.Serialization;

namespace TorveNor.Design.Report.InlineFields
{    
    [DataContract]
    public class GetRemainderFromFields : TwoNumbersInlineField
    {
        public override object Calc(DataRow row)
        {
            // Retrieve the column values as objects.
            object number1 = GetValueByColumn<object>(row, column1);
            object number2 = GetValueByColumn<object>(row, column2);
            // Make sure values are valid and could be converted to decimals before doing the calculation. 
            // MOD (or %) operator would return wrong result will invalid values. 
            decimal decimalNumber1, decimalNumber2;
            if (number1 != null && decimal.TryParse(number1.ToString(), out decimalNumber1) &&
                number2 != null &&
                decimal.TryParse(number2.ToString(), out decimalNumber2) && decimalNumber2 != decimal.Zero)
            {
                // The cast truncates the fractional part, so 7.5 % 2 gives 1. The sign follows the
                // dividend, so -7 % 3 gives -1.
                return (int)(decimalNumber1 % decimalNumber2);
            }
            // In case of not being able to parse values into decimals, return the default int value. -1.
            return (-1);
        }

        /// <summary>
        /// Reports int to match the int that Calc always returns.
        /// </summary>
        public override Type DataType
        {
            get
            {
                return typeof(int);
            }
        }
    }
}
