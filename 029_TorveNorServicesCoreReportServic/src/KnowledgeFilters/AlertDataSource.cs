/*
 * Offers Alert entities as a writable report source through the generic ORM base class, and turns
 * on action exposure when it is built.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Report.Service.ORMFilters;
using TorveNor.ServiceLayer.Services.KnowledgeBase;

namespace TorveNor.Services.Core.ReportService.KnowledgeFilters
{
    /// <summary>
    ///  All Alerts
    /// </summary>
    [Writable]
    public class AlertDataSource: BaseORMReportSource<Alert>
    {        
        public AlertDataSource()
        {
            ExposeActions = true;
        }

    }
}
