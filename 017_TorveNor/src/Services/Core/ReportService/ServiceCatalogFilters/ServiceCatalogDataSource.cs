/*
 * Declares a report data source over ServiceCatalogItem entities on the generic ORM report source
 * base, marked Writable, with ExposeActions set to true when constructed.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Report.Service.ORMFilters;
using TorveNor.ServiceLayer.Services.ServiceCatalog;

namespace TorveNor.Services.Core.ReportService.ServiceCatalogFilters
{
    #region Data Source

    [Writable]
    public class ServiceCatalogDataSource : BaseORMReportSource<ServiceCatalogItem>
    {
        public ServiceCatalogDataSource()
        {
            this.ExposeActions = true;
        }
    }
    #endregion
}
