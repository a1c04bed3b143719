/*
 * Builds a copy of a report field that also records its data source name. The copy constructor
 * passes four values to the base constructor, assigns the remaining settings one by one, and
 * leaves DataSourceName for the caller to set.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;

namespace TorveNor.Design.Report
{
    /// <summary>
    /// A report field together with the name of the data source that offers it.
    /// </summary>
    [Writable]
    public class ReportFieldDataInfo : ReportFieldData
    {
        public ReportFieldDataInfo() { }

        /// <summary>
        /// Copies every setting of the given field.
        /// </summary>
        public ReportFieldDataInfo(ReportFieldData fieldData)
            : base(fieldData.TableName, fieldData.Name, fieldData.DefaultDisplayName, fieldData.DataType)
        {
            // A null fieldData fails while the base arguments are evaluated, before any assignment
            // runs. A setting later added to ReportFieldData has to be copied here too, or it
            // stays at its default.
            this.FieldCategory = fieldData.FieldCategory;
            this.FieldName = fieldData.FieldName;
            this.ActualFieldName = fieldData.ActualFieldName;
            this.CustomReportColumnRenderer = fieldData.CustomReportColumnRenderer;
            this.TypeOfFieldConverter = fieldData.TypeOfFieldConverter;
            this.FieldConverter = fieldData.FieldConverter;
            this.CanSort = fieldData.CanSort;
            this.CanGroup = fieldData.CanGroup;
            this.NeverSortAndGroup = fieldData.NeverSortAndGroup;
            this.IsExpression = fieldData.IsExpression;
            this.ExpressionValue = fieldData.ExpressionValue;
            this.IsQuoted = fieldData.IsQuoted;
            this.IsTableQuoted = fieldData.IsTableQuoted;
        }

        /// <summary>
        /// This is the only setting not taken from fieldData, so it stays null until it is
        /// assigned.
        /// </summary>
        [WritableValue]
        public string DataSourceName { get; set; }
    }
}
