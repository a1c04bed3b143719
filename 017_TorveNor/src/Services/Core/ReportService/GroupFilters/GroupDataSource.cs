/*
 * Exposes Group records as an ORM-backed report source with actions turned on, leaving all query
 * behaviour to the base class.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Report.Service.ORMFilters;
using TorveNor.ServiceLayer.Services.Accounts;

namespace TorveNor.Services.Core.ReportService.GroupFilters
{
    [Writable]
    public class GroupDataSource : BaseORMReportSource<Group>
    {
        public GroupDataSource()
        {
            ExposeActions = true;
        }
    }
}
