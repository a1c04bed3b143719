/*
 * Report data source over FolderEntityAssociation rows that leaves its query and fields to
 * BaseORMReportSource; the constructor only turns ExposeActions on.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Report;
using TorveNor.Design.Report.Service.Filters;
using TorveNor.Design.Report.Service.ORMFilters;
using TorveNor.ServiceLayer.Services.Association;
using TorveNor.ServiceLayer.Services.Folder;
using static TorveNor.Data.ORMapper.CompositeSelectStatement;

namespace TorveNor.Services.Core.ReportService.FolderEntityFilters
{
    [Writable]
    public class FolderEntityAssociationDataSource : BaseORMReportSource<FolderEntityAssociation>
    {
        public FolderEntityAssociationDataSource()
        {
            this.ExposeActions = true;
        }
    }
}
