using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Report.Service.ORMFilters;
using TorveNor.ServiceLayer.Services.Folder;

namespace TorveNor.Services.Core.ReportService.FolderFilters
{
    /// <summary>
    /// Offers the folder actions on the rows of any report whose statement holds the folder table.
    /// </summary>
    [Writable]
    public class FolderActionProvider : BaseORMReportFilter<Folder>
    {
        public FolderActionProvider()
        {
            this.ExposeActions = true;
        }
    }
}
