/*
 * Lists only folders of the organization type as an ORM-backed report source with actions exposed.
 * Apply lets the base class build the folder query first and then adds a condition that
 * folder_type_name equals "Organization".
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Report.Service.ORMFilters;
using TorveNor.ServiceLayer.Services.Folder;

namespace TorveNor.Services.Core.ReportService.OrganizationFilters
{
    [Writable]
    public class OrganizationDataSource : BaseORMReportSource<Folder>
    {
        public OrganizationDataSource()
        {
            ExposeActions = true;
        }

        public override void Apply(CompositeSelectStatement statement)
        {
            // The base call comes first, so the extra condition is appended to whatever where
            // conditions the base class has set.
            base.Apply(statement);
            statement.WhereConditions.WhereConditions.Add(new FieldWhereCondition("folder_type_name", QueryMatchType.Equals, "Organization"));
        }
    }
}
