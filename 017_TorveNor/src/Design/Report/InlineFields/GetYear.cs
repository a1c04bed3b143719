/*
 * Extracts the year of a row's date column as an int, with -1 both for an unset column and for a
 * null or non-date value.
 */
using System;
using System.Runtime.Serialization;
using System.Data;

namespace TorveNor.Design.Report.InlineFields
{    
    [DataContract]
    public class GetYear : SingleDateInlineField
    {
        public override object Calc(DataRow row)
        {
            if (string.IsNullOrEmpty(this.DateField))
            {
                return -1;
            }

            object dataField = row[this.DateField];
            if (dataField != null && typeof(DateTime?).IsAssignableFrom(dataField.GetType()))
            {
                return ((DateTime?)dataField).Value.Year;
            }

            return -1;
        }

        /// <summary>
        /// Declared as int to match the boxed int that Calc returns on every path.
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
