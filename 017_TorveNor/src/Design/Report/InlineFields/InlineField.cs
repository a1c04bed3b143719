using System;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Runtime.Serialization;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Utilities;

namespace TorveNor.Design.Report.InlineFields
{
    /// <summary>
    /// A calculated column of a report: it computes its cell from the other cells of the row. The
    /// fields it reads are picked by their display names from the report's available fields.
    /// </summary>
    [DataContract]
    [Writable]
    public abstract class InlineField : INotifyPropertyChanged
    {
        [WritableValue]
        private string name;

        [WritableValue]
        private bool isLink;

        public event PropertyChangedEventHandler PropertyChanged;

        [DataMember]
        [PropertyHidden]
        public string Name
        {
            get { return this.name; }
            set
            {
                this.name = value;
                OnPropertyChanged("Name");
            }
        }

        /// <summary>
        /// The cell is shown as a link (a report action) rather than as plain text.
        /// </summary>
        [PropertyHidden]
        public bool IsLink
        {
            get { return this.isLink; }
            set { this.isLink = value; }
        }

        /// <summary>
        /// The report the column belongs to; its available fields are what the field can read.
        /// </summary>
        [PropertyHidden]
        public ReportDefinition ReportDefinition { get; set; }

        /// <summary>
        /// The context of the report being designed, used by the merge editors of the field.
        /// </summary>
        [PropertyHidden]
        public string ReportContextId { get; set; }

        [PropertyHidden]
        public abstract Type DataType { get; }

        [PropertyHidden]
        public string DataTypeName
        {
            get { return this.DataType?.FullName; }
        }

        public abstract object Calc(DataRow row);

        /// <summary>
        /// The names of the row fields the calculation reads.
        /// </summary>
        public virtual string[] GetUsedFields()
        {
            return new string[0];
        }

        /// <summary>
        /// False for fields that compute their cell without reading other cells.
        /// </summary>
        [PropertyHidden]
        public virtual bool IsDependOnFields
        {
            get { return true; }
        }

        /// <summary>
        /// True for fields whose value is text merged from the row's fields.
        /// </summary>
        public virtual bool IsMergeText()
        {
            return false;
        }

        /// <summary>
        /// Whether the field has settings for the user to edit once it is added.
        /// </summary>
        public virtual bool ShowEditor()
        {
            return GetType().GetProperties().Any(p => PropertyClassificationAttribute.Of(p) != null);
        }

        /// <summary>
        /// Whether the field can be offered for the report: a field that reads other cells needs
        /// the report to have fields to read.
        /// </summary>
        public virtual bool Applies(ReportDefinition report)
        {
            if (!this.IsDependOnFields)
                return true;
            return report != null && report.GetAvailableFields(true).Length > 0;
        }

        public virtual string GetDefaultColumnTitle()
        {
            return string.IsNullOrEmpty(this.Name) ? StringUtils.SplitCamelCaseString(GetType().Name, false) : this.Name;
        }

        public virtual bool GetCanFilter()
        {
            return true;
        }

        public virtual bool GetCanGroup()
        {
            return true;
        }

        public virtual bool GetCanSort()
        {
            return true;
        }

        #region Source fields

        internal string[] NumericReportColumns
        {
            get { return GetReportColumnNames(type => type.IsNumeric()); }
        }

        internal string[] DateReportColumns
        {
            get { return GetReportColumnNames(type => type == typeof(DateTime)); }
        }

        internal string[] TimespanReportColumns
        {
            get { return GetReportColumnNames(type => type == typeof(TimeSpan) || type == typeof(long)); }
        }

        internal string[] BoolReportColumns
        {
            get { return GetReportColumnNames(type => type == typeof(bool) || type.IsNumeric()); }
        }

        internal string[] TextReportColumns
        {
            get { return GetReportColumnNames(type => type == typeof(string)); }
        }

        // Display names of the available fields whose type (nullable or not) passes the test.
        private string[] GetReportColumnNames(Func<Type, bool> typeTest)
        {
            if (this.ReportDefinition == null)
                return new string[0];

            return this.ReportDefinition.GetAvailableFieldInfos(true)
                .Where(field => field.DataType != null && typeTest(Nullable.GetUnderlyingType(field.DataType) ?? field.DataType))
                .Select(field => field.DefaultDisplayName)
                .ToArray();
        }

        /// <summary>
        /// Finds the available field picked by its display name (or by its name), for the field to
        /// read from; null when the report has no such field.
        /// </summary>
        protected ReportFieldData SetCalcColumnAndSetupSourceColumn(string displayName)
        {
            if (string.IsNullOrEmpty(displayName) || this.ReportDefinition == null)
                return null;

            ReportFieldDataInfo[] fields = this.ReportDefinition.GetAvailableFieldInfos(true);
            return fields.FirstOrDefault(field => field.DefaultDisplayName == displayName)
                ?? fields.FirstOrDefault(field => field.Name == displayName);
        }

        /// <summary>
        /// The cell of the named column converted to T; default(T) when the row has no such column
        /// or the cell is empty.
        /// </summary>
        protected T GetValueByColumn<T>(DataRow row, string columnName)
        {
            if (row == null || string.IsNullOrEmpty(columnName) || !row.Table.Columns.Contains(columnName))
                return default(T);

            object value = row[columnName];
            if (value == null || Convert.IsDBNull(value))
                return default(T);
            if (value is T typed)
                return typed;
            return (T)TypeUtilities.ChangeType(value, typeof(T));
        }

        #endregion

        protected void OnPropertyChanged(string propertyName)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
