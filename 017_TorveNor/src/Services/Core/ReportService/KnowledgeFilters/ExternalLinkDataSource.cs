using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Report.Service.ORMFilters;
using TorveNor.ServiceLayer.Services.KnowledgeBase;

namespace TorveNor.Services.Core.ReportService.KnowledgeFilters
{
    /// <summary>
    /// Report source over ExternalLink rows, using the base select unchanged.
    /// </summary>
    [Writable]
    public class ExternalLinkDataSource : BaseORMReportSource<ExternalLink>
    {
        public ExternalLinkDataSource()
        {
            ExposeActions = true;
        }
    }
}
