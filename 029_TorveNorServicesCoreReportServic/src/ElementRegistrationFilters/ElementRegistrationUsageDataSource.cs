/*
 * Exposes ElementRegistrationUsage entities as a common report data source through the generic ORM
 * base, with ExposeActions enabled on construction.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Report;
using TorveNor.Design.Report.Service.ORMFilters;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;

namespace TorveNor.Services.Core.ReportService.ElementRegistrationFilters
{
    [Writable]
    [AutoRegisterReportElement("Element Registration Usage", "Common")]
    public class ElementRegistrationUsageDataSource : BaseORMReportSource<ElementRegistrationUsage>
    {
        public ElementRegistrationUsageDataSource()
        {
            ExposeActions = true;
        }
    }
}
