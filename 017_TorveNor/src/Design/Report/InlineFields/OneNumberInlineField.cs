/*
 * Base for calculated decimal columns that pair one numeric field of the row with a decimal
 * constant. The picked name and the resolved field name are kept apart, as columnName and column,
 * and only column is reported by GetUsedFields.
 */
using System;
using System.Runtime.Serialization;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;

namespace TorveNor.Design.Report.InlineFields
{
    /// <summary>
    /// A calculated column that combines one numeric field of the row with a constant.
    /// </summary>
    [DataContract]
    public abstract class OneNumberInlineField : InlineField
    {
        [WritableValue]
        protected string column;

        [WritableValue]
        protected string columnName;

        [WritableValue]
        protected decimal constant;

        [DataMember]
        [SelectStringEditor(nameof(NumericReportColumns), SelectStringEditorType.DropdownList, true)]
        [PropertyClassification(0, "Field", new string[] { " Data" })]
        public string ColumnName
        {
            get { return columnName; }
            // The source column changes only when the name resolves to a field.
            set
            {
                columnName = value;
                ReportFieldData fieldData = SetCalcColumnAndSetupSourceColumn(value);
                // When the name does not resolve, column keeps the earlier field, so the shown
                // name and the field used can differ; AbstractTimeBetween instead clears its field
                // in that case.
                if (fieldData != null)
                {
                    column = fieldData.Name;
                }
                OnPropertyChanged("ColumnName");
            }
        }

        [DataMember]
        [PropertyClassification(1, "Value", new string[] { " Data" })]
        public decimal Constant
        {
            get { return constant; }
            set
            {
                constant = value;
                OnPropertyChanged("Constant");
            }
        }

        public override Type DataType
        {
            get { return typeof(decimal); }
        }

        public override string[] GetUsedFields()
        {
            // The entry is null until a name has resolved.
            return new string[] { column };
        }
    }
}
