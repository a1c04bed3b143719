using System.Collections.Generic;
using System.Linq;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.CoreSteps.StandardSteps;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties;
using TorveNor.Design.Report;
using TorveNor.Design.Report.Service.Comunication;
using TorveNor.Design.Report.Service.Utils;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.Design.Flow.CoreSteps
{
	/// <summary>
	/// Runs a report registration. Its inputs are the values of the report's runtime-editable,
	/// URL-aware filters (named "Filter.Value"); "Done" carries every row of the filtered report as
	/// a dynamic data row under "Rows".
	/// </summary>
	[Writable]
	public class RunReportStep : BaseFlowAwareStep, ISyncStep, IDataConsumer
	{
		[WritableValue]
		private string reportId;

		public RunReportStep()
		{
		}

		public RunReportStep(string reportId)
		{
			this.reportId = reportId;
		}

		[PropertyHidden]
		public string ReportId
		{
			get { return this.reportId; }
		}

		[PropertyHidden]
		public DataDescription[] InputData
		{
			get
			{
				if (string.IsNullOrEmpty(reportId)) return new DataDescription[0];
				return ReportHelper.GetUrlAwareFilterDataDescriptions(UserContextHolder.GetCurrent(), reportId);
			}
		}

		[PropertyHidden]
		public override OutcomeScenarioData[] OutcomeScenarios
		{
			get
			{
				return new OutcomeScenarioData[]
				{
					new OutcomeScenarioData("Done", new DataDescription[] { new DataDescription(typeof(DynamicDataRow), "Rows", true) })
				};
			}
		}

		public ResultData Run(StepStartData data)
		{
			ReportDefinition report = ReportRunHelper.LoadReport(reportId);
			if (report == null) throw new LoggedException("report definition not found for id:" + reportId);

			// The inputs are applied to the filters by their "Filter.Member" names, as the report
			// viewer does with query values.
			List<DataPair> values = new List<DataPair>();
			foreach (DataDescription input in InputData)
			{
				values.Add(new DataPair(input.Name, data[input.Name]));
			}
			ReportHelper.ApplyFilterValues(report.Filters ?? new IReportFilter[0], values.ToArray(), null);

			PagedResultData result = report.GetPagedReportData(null, 0, false, report.RowsPerPage, null, null);

			DynamicDataRow[] rows = (result.Rows ?? new ReportRow[0]).Select(r => new DynamicDataRow(r.Data ?? new DataPair[0])).ToArray();
			return new ResultData("Done", new KeyValuePair<string, object>[] { new KeyValuePair<string, object>("Rows", rows) });
		}

		public override string ToString()
		{
			return "Run Report";
		}
	}
}
