/*
 * Offers FAQ entities as a writable report source through the generic ORM base class, and turns on
 * action exposure when constructed.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Report.Service.ORMFilters;
using TorveNor.ServiceLayer.Services.KnowledgeBase;

namespace TorveNor.Services.Core.ReportService.KnowledgeFilters
{
    /// <summary>
    ///  All FAQ
    /// </summary>
    [Writable]
    public class FAQDataSource: BaseORMReportSource<FAQ>
    {        
        public FAQDataSource()
        {
            ExposeActions = true;
        }

    }
}
