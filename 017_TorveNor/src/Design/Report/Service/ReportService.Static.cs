using System.Collections.Generic;
using TorveNor.Design.Report.Service.Comunication;
using TorveNor.Design.Report.Service.Utils;
using TorveNor.Utilities.Data;
using TorveNor.Utilities;

namespace TorveNor.Design.Report.Service
{
	public partial class ReportService
	{
		// The designer's filter trees per report context: a lock per report, the filters by
		// registration id and by category path, and the dynamic category folders.
		private static readonly SyncDictionary<string, object> lockObjects = new SyncDictionary<string, object>();
		private static readonly SyncDictionary<string, Dictionary<string, IReportFilter>> filtersByID = new SyncDictionary<string, Dictionary<string, IReportFilter>>();
		private static readonly SyncDictionary<string, Dictionary<string, List<IReportFilter>>> filtersByPath = new SyncDictionary<string, Dictionary<string, List<IReportFilter>>>();
		private static readonly SyncDictionary<string, List<FolderInfo>> dynamicFolders = new SyncDictionary<string, List<FolderInfo>>();

		/// <summary>
		/// The report designer service of this server.
		/// </summary>
		public static IReportService Instance
		{
			get { return ServicesHolder.GetService<IReportService>(() => new ReportService()); }
		}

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
