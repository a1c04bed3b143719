/*
 * Report data source over Account entities that takes all of its querying from
 * BaseORMReportSource<Account>.
 */
using TorveNor;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Design.ConfigurationStorage.Attributes;

using TorveNor.Design.Flow.Mapping;

using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.Report.Service.ORMFilters;
using System.CodeDom;


namespace TorveNor.Services.Core.ReportService.AccountFilters
{
    [Writable]
    public class AccountDataSource : BaseORMReportSource<Account>
    {
        public AccountDataSource()
        {
            // This is the only behavior added to the base source: it turns on ExposeActions.
            this.ExposeActions = true;
        }
    }
}
