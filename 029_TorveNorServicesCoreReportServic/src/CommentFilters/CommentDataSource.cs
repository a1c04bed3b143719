/*
 * Exposes Comment entities as a report source through the generic ORM base, with ExposeActions
 * switched on when the object is constructed.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Report.ReportFilters;
using TorveNor.Design.Report.Service.ORMFilters;
using TorveNor.ServiceLayer.Services.Comment;


namespace TorveNor.Services.Core.ReportService.CommentFilters
{
    [Writable]
    public class CommentDataSource : BaseORMReportSource<Comment>
    {
        public CommentDataSource()
        {
            this.ExposeActions = true;
        }

    }
}
