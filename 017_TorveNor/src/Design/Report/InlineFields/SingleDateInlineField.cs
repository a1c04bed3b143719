/*
 * Abstract base for inline fields computed from one date column, with its serialisable subclasses
 * listed as known types. Setting DateFieldDisplayName resolves the chosen column through
 * SetCalcColumnAndSetupSourceColumn and records the column's underlying name and, when available,
 * its data source. Validation then requires that underlying name. DataSources and DataSourceFields
 * read the report definition and are empty when none is attached.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Design.Report;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Runtime.Serialization;
using TorveNor.Utilities;
namespace TorveNor.Design.Report.InlineFields
{
    [DataContract]
    [KnownType(typeof(HideOldDates))]
    [KnownType(typeof(GetDateAge))]
    [KnownType(typeof(GetMonth))]
    [KnownType(typeof(GetYear))]
	public abstract class SingleDateInlineField: InlineField, IValidationSource
	{
        #region Fields

        /// <summary>
        /// Underlying column name used for row lookups, separate from the display name the designer
        /// picks.
        /// </summary>
        [PropertyHidden]
        public string DateField { get { return dateField; } }

        [WritableValue]
        string dateField;

        [WritableValue]
        string dateFieldDisplayName;

        string dataSource;

        [PropertyHidden]
        public ReportFieldData FieldData { get; set; }

        [PropertyHidden]
        public string DataSource
        {
            get { return dataSource; }
            set { dataSource = value; }
        }

        #endregion

        #region Element Properties

        [DataMember]
        [SelectStringEditor(nameof(DateReportColumns), SelectStringEditorType.DropdownList, true)]
        [PropertyClassification(1, "Field", new string[] { " Data" })]
        public string DateFieldDisplayName
        {
            get { return dateFieldDisplayName; }
            set
            {
                // FieldData is replaced even for a null value, but dateField and dataSource are
                // only overwritten for a non-null value, so clearing the display name keeps the
                // previous column. The data source is taken only when the lookup returns a
                // ReportFieldDataInfo.
                FieldData = SetCalcColumnAndSetupSourceColumn(value);
                dateFieldDisplayName = value;
                if (value != null)
                {
                    dateField = FieldData?.Name;
                    if(FieldData is ReportFieldDataInfo)
                    {
                        dataSource = ((ReportFieldDataInfo)FieldData).DataSourceName;
                    }                    
                }
                OnPropertyChanged("DateField");
                OnPropertyChanged("Field");
            }
        }

        public override Type DataType
        {
            get { return typeof(string); }
        }

        #endregion

        #region Functions

        public override string[] GetUsedFields()
        {
            return new string[] { dateField };
        }

        /// <summary>
        /// Sets the raw fields without the lookup or change notifications, so dateField and
        /// FieldData keep their current values.
        /// </summary>
        internal void SetDataSourceAndFieldName(string dataSource, string fieldName)
        {
            this.dataSource = dataSource;
            this.dateFieldDisplayName = fieldName;
        }

        internal string[] DataSources
        {
            get
            {
                if (ReportDefinition == null)
                    return new string[] { };
                return ReportDefinition.GetAvailableDataSources().ToArray();
            }
        }

        internal string[] DataSourceFields
        {
            get
            {
                if (ReportDefinition == null)
                    return new string[] { };
                return ReportDefinition.GetDataSourceFields(DataSource).ToArray();
            }
        }
        #endregion

        #region Validation
        ValidationIssue[] IValidationSource.GetValidationIssues()
        {
            return Validate().ToArray();
        }

        /// <summary>
        /// Raises a fatal issue when no underlying column was resolved; subclasses can override
        /// this and add their own checks to the returned list.
        /// </summary>
        protected virtual List<ValidationIssue> Validate()
        {
            List<ValidationIssue> issues = new List<ValidationIssue>();
            if (String.IsNullOrEmpty(dateField))
            {
                issues.Add(new ValidationIssue(this, "Field in not selected.", null, BreakLevel.Fatal, "Field"));
            }
            return issues;
        }
        #endregion
    }
}
