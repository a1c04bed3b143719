/*
 * Inline field that returns the first numeric column minus the second.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using System.Data;
using System.Runtime.Serialization;

namespace TorveNor.Design.Report.InlineFields
{
    [DataContract]
	public class SubtractFields: TwoNumbersInlineField
	{
        #region Functions

        /// <summary>
        /// Both values are parsed from their string form, so numeric text also works. If either
        /// value is missing or unparsable the result is -1; for example, 7 and 2.5 give 4.5, but 7
        /// and a DBNull cell give -1.
        /// </summary>
        public override object Calc(DataRow row)
        {
            object column1Value = column1 != null ? row[column1] : null;
            object column2Value = column2 != null ? row[column2] : null;
 
            decimal decimal1;
            decimal decimal2;
            if (column1Value != null && decimal.TryParse(column1Value.ToString(), out decimal1)
                && column2Value != null && decimal.TryParse(column2Value.ToString(), out decimal2))
            {
                return decimal1 - decimal2;
            }

            return new decimal(-1);
        }
		#endregion
	}
}
