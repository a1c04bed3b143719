/*
 * Exposes Document records as a report source through the generic ORM report base class, with the
 * constructor switching ExposeActions on for each new instance.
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

namespace TorveNor.Services.Core.ReportService.DocumentFilters
{
    [Writable()]
    public class DocumentDataSource : BaseORMReportSource<Document>
    {
		public DocumentDataSource()
		{
			this.ExposeActions = true;
		}
    }
}
