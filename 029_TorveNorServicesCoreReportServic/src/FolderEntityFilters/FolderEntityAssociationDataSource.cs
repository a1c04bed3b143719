/*
 * Offers FolderEntityAssociation records as a report data source through the generic ORM base,
 * with ExposeActions switched on when each instance is constructed.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Report.Service.ORMFilters;
using TorveNor.ServiceLayer.Services.Association;

namespace TorveNor.Services.Core.ReportService.FolderEntityFilters
{
    [Writable()]
    public class FolderEntityAssociationDataSource : BaseORMReportSource<FolderEntityAssociation>
    {
        public FolderEntityAssociationDataSource()
        {
            this.ExposeActions = true;
        }
    }
}
