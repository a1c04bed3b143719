/*
 * Publishes Group entities as a writable report data source, and its constructor turns on action
 * exposure.
 */
using TorveNor.Data.ORMapper;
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
