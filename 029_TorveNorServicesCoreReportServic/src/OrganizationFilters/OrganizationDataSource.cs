/*
 * Reports Folder entities limited to organizations. The base source prepares the statement first,
 * and then a condition keeps only rows whose folder_type_name equals "Organization".
 */
namespace TorveNor.Services.Core.ReportService.OrganizationFilters
{
    using TorveNor.Data.ORMapper;
    using TorveNor.Design.ConfigurationStorage.Attributes;
    using TorveNor.Design.Report.Service.ORMFilters;
    using TorveNor.ServiceLayer.Services.Folder;

    [Writable]
    public class OrganizationDataSource : BaseORMReportSource<Folder>
    {
        public OrganizationDataSource()
        {
            ExposeActions = true;
        }

        public override void Apply(CompositeSelectStatement statement)
        {
            // The base call comes first, so the added condition lands on the statement the base
            // has already prepared.
            base.Apply(statement);
            statement.WhereConditions.WhereConditions.Add(
                new FieldWhereCondition("folder_type_name", QueryMatchType.Equals, "Organization"));
        }
    }
}
