/*
 * Offers ExternalLink entities as a writable report source through the generic ORM base class, and
 * switches action exposure on in its constructor.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Report.Service.ORMFilters;
using TorveNor.ServiceLayer.Services.KnowledgeBase;

namespace TorveNor.Services.Core.ReportService.KnowledgeFilters
{
    /// <summary>
    ///  All External Links
    /// </summary>
    [Writable]
    public class ExternalLinkDataSource: BaseORMReportSource<ExternalLink>
    {        
        public ExternalLinkDataSource()
        {
            ExposeActions = true;
        }

    }
}
