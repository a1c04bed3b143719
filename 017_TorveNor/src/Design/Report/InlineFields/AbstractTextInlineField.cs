using System;
using System.Runtime.Serialization;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;

namespace TorveNor.Design.Report.InlineFields
{
    /// <summary>
    /// A calculated column that reworks the text of one field of the row.
    /// </summary>
    [DataContract]
    public abstract class AbstractTextInlineField : InlineField
    {
        [WritableValue]
        protected string column;

        [WritableValue]
        protected string columnName;

        [DataMember]
        [SelectStringEditor(nameof(TextReportColumns), SelectStringEditorType.DropdownList, true)]
        [PropertyClassification(0, "Field", new string[] { " Data" })]
        public string ColumnName
        {
            get { return columnName; }
            // The source column changes only when the name resolves to a field.
            set
            {
                columnName = value;
                ReportFieldData fieldData = SetCalcColumnAndSetupSourceColumn(value);
                if (fieldData != null)
                {
                    column = fieldData.Name;
                }
                OnPropertyChanged("ColumnName");
            }
        }

        public override Type DataType
        {
            get { return typeof(string); }
        }

        public override string[] GetUsedFields()
        {
            return new string[] { column };
        }
    }
}
