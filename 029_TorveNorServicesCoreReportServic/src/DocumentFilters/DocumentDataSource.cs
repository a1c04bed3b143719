/*
 * Exposes Document entities as a report data source through the generic ORM base, with
 * ExposeActions switched on at construction.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Report;
using TorveNor.Design.Report.Service.ORMFilters;
using TorveNor.ServiceLayer.Services.Document;
using TorveNor.ServiceLayer.Services.Document.Permissions;
using TorveNor.Utilities;

namespace TorveNor.Services.Core.ReportService.DocumentFilters
{
    [Writable]
    public class DocumentDataSource : BaseORMReportSource<Document>
    {
        public DocumentDataSource()
        {
            ExposeActions = true;
        }
    }
}
