/*
 * Exposes stored ClientStatisticSummary rows as a writable report data source registered under
 * "Infrastructure", with its actions turned off through ExposeActions.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Report;
using TorveNor.Design.Report.Service.ORMFilters;

namespace TorveNor.ServiceLayer.Services.Statistics
{
    [Writable]
    [AutoRegisterReportElement("Statistics Summary Data Source", "Infrastructure")]
    public class ClientStatisticSummaryDataSource : BaseORMReportSource<ClientStatisticSummary>
    {
        public ClientStatisticSummaryDataSource()
        {
            //Remove actions
            this.ExposeActions = false;
        }
    }
}
