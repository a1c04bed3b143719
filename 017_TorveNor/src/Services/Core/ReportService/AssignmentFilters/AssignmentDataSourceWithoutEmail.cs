/*
 * Exposes assignments as a report source using only the base class's default select, without the
 * account joins and email column that AssignmentDataSource adds; the constructor only turns
 * ExposeActions on.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Report.Service.ORMFilters;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Services.Assignments;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Design.Report;
using TorveNor.Utilities.Data;

namespace TorveNor.Services.Core.ReportService.AssignmentFilters
{
    [Writable]
    public class AssignmentDataSourceWithoutEmail : BaseORMReportSource<Assignment>
    {      
        public AssignmentDataSourceWithoutEmail()
            : base()
        {
            ExposeActions = true;
        }
    }
}
