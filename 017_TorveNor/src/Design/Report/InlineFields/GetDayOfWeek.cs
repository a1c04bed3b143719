/*
 * Turns a row's date column into the name of its day, such as "Monday"; an unset column gives an
 * empty string, while a null or non-date value gives "Unknown".
 */
using System;
using System.Runtime.Serialization;
using System.Data;

namespace TorveNor.Design.Report.InlineFields
{
    [DataContract]
    public class GetDayOfWeek : SingleDateInlineField
    {
        public override object Calc(DataRow row)
        {
            if (string.IsNullOrEmpty(this.DateField))
            {
                return string.Empty;
            }

            object dataField = row[this.DateField];
            if (dataField != null && typeof(DateTime?).IsAssignableFrom(dataField.GetType()))
            {
                return ((DateTime?)dataField).Value.DayOfWeek.ToString();
            }

            return "Unknown";
        }
    }
}
