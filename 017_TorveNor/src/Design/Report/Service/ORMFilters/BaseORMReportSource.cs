using System.Linq;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Design.Report.Service.FilterFactory;
using TorveNor.Utilities.Data;

namespace TorveNor.Design.Report.Service.ORMFilters
{
    /// <summary>
    /// BaseORMReportSource is the report data source over the table of an ORM entity type. It makes the entity's
    /// table the primary table of the statement, with a field for each ORM field of the type, so the report reads
    /// the entity rows through the platform database and the report's filters narrow them.
    /// </summary>
    [Writable]
    abstract public class BaseORMReportSource<T> : BaseORMReportFilter<T>, ISqlReportDataSource, IReportDataSource where T : BaseORMEntity
    {
        protected BaseORMReportSource() { }

        /// <summary>
        /// Sets the entity's table as the primary table of the statement and lists the entity's ORM fields on it;
        /// the fields are not in the result set until the report selects them.
        /// </summary>
        public override void Apply(CompositeSelectStatement statement)
        {
            base.Apply(statement);

            statement.PrimaryTable = new CompositeSelectStatement.TableDefinition(this.TableName);
            CompositeSelectStatement.FieldDefinitionCollection fields = statement.PrimaryTable.Fields;
            foreach (DataMemberAccessor accessor in DataUtilities.GetDataMemberAccessorsForClass(typeof(T), true, false, false))
            {
                ORMFieldAttribute fieldAttribute = ORMFieldAttribute.Of(accessor);
                if (fieldAttribute != null)
                {
                    fields.Add(new CompositeSelectStatement.FieldDefinition(fieldAttribute.GetFieldName(accessor), false));
                }
            }
        }

        /// <summary>
        /// A data source starts the statement, so it applies only while the statement has no primary table yet.
        /// </summary>
        public override bool FilterApplies(CompositeSelectStatement jSelect)
        {
            return jSelect.PrimaryTable == null;
        }

        /// <summary>
        /// The fields of the entity type, one for each ORM field, on the entity's table.
        /// </summary>
        [PropertyHidden]
        public virtual ReportFieldData[] ReportFields
        {
            get { return ReportFieldsHelper.GetReportFieldDataForTypeAndTable(typeof(T), this.TableName); }
        }

        /// <summary>
        /// The entity's key field orders the rows uniquely.
        /// </summary>
        [PropertyHidden]
        public virtual ReportFieldData[] OrderByUniqueFields
        {
            get
            {
                string[] keyFields = this.GetKeyFields();
                return (ReportFields ?? new ReportFieldData[0]).Where(f => keyFields.Contains(f.Name)).ToArray();
            }
        }

        /// <summary>
        /// Entity tables live in the platform's own database.
        /// </summary>
        [PropertyHidden]
        public virtual IReportDataDriver Driver
        {
            get { return new DefaultDataDriver(); }
        }
    }
}
