/*
 * Offers Article entities as a writable report source through the generic ORM base class, and
 * switches action exposure on in its constructor.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Report.Service.ORMFilters;
using TorveNor.ServiceLayer.Services.KnowledgeBase;

namespace TorveNor.Services.Core.ReportService.KnowledgeFilters
{
    /// <summary>
    ///  All Articles
    /// </summary>
    [Writable]
    public class ArticleDataSource: BaseORMReportSource<Article>
    {        
        public ArticleDataSource()
        {
            ExposeActions = true;
        }

    }
}
