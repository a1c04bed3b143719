/*
 * Groups a table template, data pairs, an intersection type, actions and row colors as public
 * fields for one matrix intersection.
 */
using TorveNor;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Design;
using TorveNor.Design.Report.Service.Comunication;
using TorveNor.Design.Report;

namespace ZalvoVia.Mvc.Host.Areas.HtmlPage.Models
{
	public class IntersectionTemplate
	{
		public TorveNor.Design.Report.Matrix.IntersectionTemplate.TableTemplate TableTemplate;
		public DataPair[] Values;
		public IntersectionType IntersectionType;
		public EntityReportAction[] Actions;
		public ReportColors RowColors;
	}
}
