/*
 * A plain assignment report source that relies on the base assignment source alone, adding no
 * cross-reference or entity_account joins, so no email or account columns are offered.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Design.Report;
using TorveNor.Design.Report.Service.ORMFilters;
using TorveNor.Design.System;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.Assignments;
using TorveNor.Utilities.Data;

namespace TorveNor.Services.Core.ReportService.AssignmentFilters
{
    [Writable]
    public class AssignmentDataSourceWithoutEmail : BaseORMReportSource<Assignment>
    {
        /// <summary>
        /// Like AssignmentDataSource, it turns ExposeActions on.
        /// </summary>
        public AssignmentDataSourceWithoutEmail() : base()
        {
            this.ExposeActions = true;
        }
    }
}
