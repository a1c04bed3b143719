/*
 * Inline field that subtracts the configured Constant from one numeric column.
 */
using System.Runtime.Serialization;
using System.Data;
using System;
namespace TorveNor.Design.Report.InlineFields
{
    [DataContract]
    public class SubtractFieldByValue : OneNumberInlineField
    {
        #region Functions

        /// <summary>
        /// A null row, a missing column or DBNull becomes null, which Convert.ToDecimal turns into
        /// 0, so the result is then minus Constant.
        /// </summary>
        public override object Calc(DataRow row)
        {
            object value = null;
            if (row != null && column != null && row.Table.Columns.Contains(column))
            {
                value = row.IsNull(column) ? null : row[column];
            }
            return Convert.ToDecimal(value) - Constant;
        }
        #endregion
    }
}
