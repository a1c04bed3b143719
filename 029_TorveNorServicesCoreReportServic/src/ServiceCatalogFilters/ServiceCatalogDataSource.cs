/*
 * Offers ServiceCatalogItem entities as a writable report source through the generic ORM base
 * class, and turns on action exposure.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Report.Service.ORMFilters;
using TorveNor.ServiceLayer.Services.ServiceCatalog;

namespace TorveNor.Services.Core.ReportService.ServiceCatalogFilters
{
    [Writable]
    public class ServiceCatalogDataSource: BaseORMReportSource<ServiceCatalogItem>
    {
        public ServiceCatalogDataSource()
        {
            ExposeActions = true;
        }
    }
}
