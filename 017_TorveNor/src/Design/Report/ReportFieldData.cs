/*
 * Describes one field that a report can show, with its table, name, display name, data type, sort
 * and group flags, an optional converter and expression settings, and tags each value with
 * WritableValue. The main constructor derives the display name and the sort and group flags from
 * its arguments. FieldName and ActualFieldName fall back to Name when unset, and assigning a
 * sortable converter updates NeverSortAndGroup. Equality and hashing use only Name and TableName,
 * ignoring case.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using System;
using TorveNor.Utilities.Data.ObjectComparison;
using TorveNor.Data.ORMapper;

namespace TorveNor.Design.Report
{
    [Writable]
    public class ReportFieldData
    {
        private string fieldName;
        private string actualFieldName;
        private Type typeOfFieldConverter;
        private IORMFieldConverter fieldConverter;

        public ReportFieldData() { }
        /// <summary>
        /// A null or empty display name falls back to Name. An array type such as typeof(int[])
        /// turns CanSort and CanGroup off, while a null DataType leaves both true.
        /// </summary>
        public ReportFieldData(string tableName, string name, string defaultDisplayName, Type dataType)
        {
            this.TableName = tableName;
            this.Name = name;
            if (!string.IsNullOrEmpty(defaultDisplayName))
                this.DefaultDisplayName = defaultDisplayName;
            else
                this.DefaultDisplayName = this.Name;
            this.DataType = dataType;
            if (this.DataType != null && this.DataType.IsArray)
            {
                this.CanSort = this.CanGroup = false;
            }
            else
            {
                this.CanSort = this.CanGroup = true;
            }
        }

        /// <summary>
        /// Passes a null display name, so DefaultDisplayName ends up equal to name.
        /// </summary>
        public ReportFieldData(string tableName, string name, Type dataType)
            : this(tableName, name, null, dataType)
        {
        }

        [WritableValue]
        public string Name { get; set; }

        [WritableValue]
        public string FieldCategory { get; set; }

        [WritableValue]
        public string FieldName
        {
            // An empty string counts as unset here, so assigning "" makes the getter return Name
            // again.
            get
            {
                if (!string.IsNullOrEmpty(fieldName))
                    return this.fieldName;
                else
                    return this.Name;
            }
            set { this.fieldName = value; }
        }

        [WritableValue]
        public string ActualFieldName
        {
            // Same fallback as FieldName: a null or empty stored value yields Name.
            get
            {
                if (!string.IsNullOrEmpty(actualFieldName))
                    return this.actualFieldName;
                else
                    return this.Name;
            }
            set { this.actualFieldName = value; }
        }


        [WritableValue]
        public string DefaultDisplayName { get; set; }

        [SkipInComparison]
        [WritableValue]
        public Type DataType { get; set; }
        [WritableValue]
        public string TableName { get; set; }


        [WritableValue]
        public string CustomReportColumnRenderer { get; set; }

        [WritableValue]
        public bool CanSort { get; set; }


        [WritableValue]
        public bool CanGroup { get; set; }

        [WritableValue]
        public bool NeverSortAndGroup { get; set; }

        [WritableValue]
        public Type TypeOfFieldConverter
        {
            get { return this.typeOfFieldConverter; }
            set { this.typeOfFieldConverter = value; }
        }

        [WritableValue]
        public IORMFieldConverter FieldConverter
        {
            get { return this.fieldConverter; }
            // Only a converter implementing ISortableTypeConverter changes NeverSortAndGroup. A
            // null or non-sortable converter leaves the previous value, and CanSort and CanGroup
            // are never touched here.
            set
            {
                this.fieldConverter = value;
                var sortableConverter = this.fieldConverter as ISortableTypeConverter;
                if (sortableConverter != null)
                    this.NeverSortAndGroup = !sortableConverter.CanSort();
            }
        }

        [WritableValue]
        public bool IsExpression { get; set; }

        [WritableValue]
        public string ExpressionValue { get; set; }

        [WritableValue]
        public bool IsQuoted { get; set; }

        [WritableValue]
        public bool IsTableQuoted { get; set; }


        /// <summary>
        /// Two fields are equal when Name and TableName match ignoring case, so "Amount"/"Sales"
        /// equals "AMOUNT"/"sales" whatever their other properties. Null or any other type gives
        /// false.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is ReportFieldData dataField)
            {
                return string.Equals(dataField.Name, Name, StringComparison.OrdinalIgnoreCase) &&
                    string.Equals(dataField.TableName, TableName, StringComparison.OrdinalIgnoreCase);
            }
            return false;
        }

        public override int GetHashCode()
        {
            // Hashes Name and TableName ignoring case, so instances that are Equals hash alike.
            unchecked
            {
                int hash = Name == null ? 0 : StringComparer.OrdinalIgnoreCase.GetHashCode(Name);
                // Null parts hash as 0, and unchecked lets the multiply by 31 wrap on overflow
                // instead of throwing.
                return hash * 31 + (TableName == null ? 0 : StringComparer.OrdinalIgnoreCase.GetHashCode(TableName));
            }
        }
    }
}
