using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Report.Service.ORMFilters;
using TorveNor.ServiceLayer.Services.Assignments;

namespace TorveNor.Services.Core.ReportService.AssignmentFilters
{
    /// <summary>
    /// Offers the assignment actions on the rows of any report whose statement holds the assignment table.
    /// </summary>
    [Writable]
    public class AssignmentActionProvider : BaseORMReportFilter<Assignment>
    {
        public AssignmentActionProvider()
        {
            this.ExposeActions = true;
        }
    }
}
