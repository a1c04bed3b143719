/*
 * Exposes Comment records as a report source through the generic ORM report base class; its only
 * behavior of its own is the constructor, which switches ExposeActions on for every new instance.
 */
using System.Web;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Properties;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Report;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Design.Report.Service.ORMFilters;
using TorveNor.ServiceLayer.Services.Document;
using System.Linq.Expressions;
using TorveNor.ServiceLayer.Services.Comment;

namespace TorveNor.Services.Core.ReportService.CommentFilters
{
    [Writable()]
    public class CommentDataSource : BaseORMReportSource<Comment>
    {
		public CommentDataSource()
		{
			this.ExposeActions = true;
		}
    }
}
