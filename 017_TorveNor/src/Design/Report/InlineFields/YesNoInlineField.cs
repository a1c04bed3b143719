/*
 * Inline field that shows a boolean-like column as Yes or No text.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Report;
using System;
using System.Runtime.Serialization;
using TorveNor.Utilities;
using System.Data;
using TorveNor.Design.Report.Service.Comunication;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.Design.Properties;

namespace TorveNor.Design.Report.InlineFields
{
    [DataContract]
    public class YesNoInlineField : InlineField
    {
        [WritableValue]
        protected string column;


        [WritableValue]
        protected string columnName;

        [DataMember]
        [SelectStringEditor(nameof(BoolReportColumns), SelectStringEditorType.DropdownList, true)]
        [PropertyClassification(0, "Field", new string[] { " Data" })]
        public string ColumnName
        {
            get { return columnName; }
            // A null value clears only the display name; otherwise the lookup's field name becomes
            // the column that Calc reads.
            set
            {
                columnName = value;

                if (columnName != null)
                {
                    var @field = SetCalcColumnAndSetupSourceColumn(value);

                    column = @field.Name;                    
                    OnPropertyChanged("Column");
                }
            }
        }

        /// <summary>
        /// Only a boxed decimal 0 or 1, or a bool, is recognised: decimal 1 gives Yes and bool
        /// false gives No. Any other value gives an empty string, including DBNull and a 0 or 1
        /// stored as an integer type. An unset column also gives an empty string.
        /// </summary>
        public override object Calc(DataRow row)
        {
            if (!string.IsNullOrEmpty(column))
            {
                object data = row[column];
                if (data != null)
                {
                    if (data.Equals(new decimal(0)))
                        return "No";
                    else if (data.Equals(new decimal(1)))
                        return "Yes";
                    else if (typeof(bool).IsAssignableFrom(data.GetType()))
                    {
                        if (((bool)data) == false)
                            return "No";
                        else
                            return "Yes";
                    }
                }
            }
            return string.Empty;
        }

        public override Type DataType
        {
            get { return typeof(string); }
        }

        /// <summary>
        /// Returns the underlying column, which is null when none is set.
        /// </summary>
        public override string[] GetUsedFields()
        {
            return new string[] { column };
        }
    }
}
