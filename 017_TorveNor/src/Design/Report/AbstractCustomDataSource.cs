using System;
using System.Data;
using System.Linq;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;

namespace TorveNor.Design.Report
{
    /// <summary>
    /// A report data source that builds its rows in code instead of through SQL. The report runs
    /// the custom sources one after the other, each getting the table the one before built, and
    /// then applies the custom filters to the rows.
    /// </summary>
    [Writable]
    public abstract class AbstractCustomDataSource : ReportFilterBase, ICustomReportDataSource, IWritable
    {
        protected AbstractCustomDataSource()
        {
        }

        [PropertyHidden]
        public virtual ReportFieldData[] ReportFields
        {
            get { return new ReportFieldData[0]; }
        }

        /// <summary>
        /// The fields that keep the order of rows stable when the user sorts by nothing: the first
        /// two text fields.
        /// </summary>
        [PropertyHidden]
        public virtual ReportFieldData[] OrderByUniqueFields
        {
            get { return (ReportFields ?? new ReportFieldData[0]).Where(r => r.DataType == typeof(string)).Take(2).ToArray(); }
        }

        /// <summary>
        /// Whether the source can be offered for the definition, given the sources and filters it
        /// has already.
        /// </summary>
        public abstract bool Applies(ReportDefinition definition);

        public abstract DataTable GetData(DataTable currentTable, IReportFilter[] filters, int? limitCount, int pageIndex);

        public DataTable GetData(DataTable currentTable, IReportFilter[] filters, int? limitCount)
        {
            return this.GetData(currentTable, filters, limitCount, 0);
        }

        /// <summary>
        /// A data source keeps every row it returns; narrowing is left to the filters.
        /// </summary>
        public virtual bool IncludeRow(DataRow row)
        {
            return true;
        }

        /// <summary>
        /// A custom source adds nothing to a SQL statement.
        /// </summary>
        public override void Apply(CompositeSelectStatement statement)
        {
        }

        public override bool FilterApplies(CompositeSelectStatement jSelect)
        {
            return false;
        }

        public override void Read(ReadStream stream)
        {
            base.Read(stream);
            WritableHelper.ReadObject(this, stream);
        }

        public override void Save(WriteStream stream)
        {
            base.Save(stream);
            WritableHelper.WriteObject(this, stream);
        }

        /// <summary>
        /// One table column for each field, named after the field. A DataColumn cannot be typed as
        /// Nullable&lt;T&gt;, so a nullable field gets a column of the underlying type.
        /// </summary>
        protected static DataColumn[] GetColumnsFromReportFields(ReportFieldData[] fields)
        {
            return (fields ?? new ReportFieldData[0])
                .Where(field => field != null)
                .Select(field => new DataColumn(field.Name, GetTypeFromTypeOrNullableType(field.DataType ?? typeof(string))) { AllowDBNull = true })
                .ToArray();
        }

        public static Type GetTypeFromTypeOrNullableType(Type type)
        {
            if (type == null)
                return null;
            return Nullable.GetUnderlyingType(type) ?? type;
        }
    }
}
