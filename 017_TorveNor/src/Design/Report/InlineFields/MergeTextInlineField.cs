/*
 * Calculated text column whose template names fields of the row. GetUsedFields reports the fields
 * the template names, and Calc fills them in from the row through MergeDataUtility. The
 * constructor gives new columns the name "Merge Text".
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Utilities.Data;

namespace TorveNor.Design.Report.InlineFields
{
    /// <summary>
    /// A calculated column holding a text with the row's fields merged into it.
    /// </summary>
    [DataContract]
    public class MergeTextInlineField : InlineField
    {
        [WritableValue]
        private string mergeText;

        public MergeTextInlineField()
        {
            Name = "Merge Text";
        }

        [DataMember]
        [ReportMergeEditor("ReportContextId")]
        [PropertyClassification(0, "Text", new string[] { " Data" })]
        public string MergeText
        {
            get { return mergeText; }
            set
            {
                mergeText = value;
                OnPropertyChanged("MergeText");
            }
        }

        public override Type DataType
        {
            get { return typeof(string); }
        }

        public override bool IsMergeText()
        {
            return true;
        }

        /// <summary>
        /// The fields the text names.
        /// </summary>
        public override string[] GetUsedFields()
        {
            return string.IsNullOrEmpty(mergeText) ? new string[0] : MergeDataUtility.GetDataFields(mergeText);
        }

        public override object Calc(DataRow row)
        {
            // A missing row or empty template gives an empty string, never null.
            if (row == null || string.IsNullOrEmpty(mergeText))
                return string.Empty;

            // Every column of the row's table is offered to the merge, keyed by column name, not
            // only the fields the template names; DBNull cells go in as they are.
            Dictionary<string, object> values = new Dictionary<string, object>();
            foreach (DataColumn dataColumn in row.Table.Columns)
                values[dataColumn.ColumnName] = row[dataColumn];
            return MergeDataUtility.GetRawMergedString(mergeText, values);
        }
    }
}
