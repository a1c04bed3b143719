using TorveNor.Design.Report.Service.Comunication;
using TorveNor.Design.Report.Service.Utils;

namespace TorveNor.Design.Report.Service
{
	public partial class ReportService
	{
		/// <summary>
		/// Adds a chart of the type with the type's defaults and returns its edit context, so the
		/// designer can open it for editing; null for an unknown report.
		/// </summary>
		private static string AddChartByType(string reportContextId, ChartType chartType)
		{
			ReportDefinition report = ReportHelper.GetReport(reportContextId);
			if (report == null)
				return null;

			report.ClearTree();
			ChartInfo newChart = ChartInfo.BuildChartInfo(chartType);
			report.AddChart(newChart);

			SendReportEvent(reportContextId, new ChartAdded() { ReportContextId = reportContextId, ChartInfo = newChart });
			return ReportHelper.GetEditContextForChart(reportContextId, newChart.Id);
		}
	}
}
