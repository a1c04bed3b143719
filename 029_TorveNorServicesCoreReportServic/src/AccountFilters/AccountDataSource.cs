/*
 * Report source over Account entities that turns on action exposure in its constructor and
 * otherwise keeps the base ORM source behaviour.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Report.Service.ORMFilters;
using TorveNor.ServiceLayer.Services.Accounts;

namespace TorveNor.Services.Core.ReportService.AccountFilters;

[Writable]
public class AccountDataSource : BaseORMReportSource<Account>
{
    public AccountDataSource()
    {
        this.ExposeActions = true;
    }
}
