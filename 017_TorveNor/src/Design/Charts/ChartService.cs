using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Design.Flow.Service.Execution;
using TorveNor.Design.Flow.CoreSteps.StandardSteps;
using TorveNor.Design.Report;
using TorveNor.Design.Report.Service.Comunication;
using TorveNor.Design.Report.Service.Utils;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Utilities;
using Welnotec.Components.Page.Charts;

namespace TorveNor.Design.Charts
{
    /// <summary>
    /// Builds the models of the charts on pages: the chart's configuration with its current data,
    /// taken from the chart's report or from its chart data flow.
    /// </summary>
    public class ChartService
    {
        private static readonly ChartService instance = new ChartService();

        public static ChartService Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// Builds the model from a chart part object directly, not from a chart id.
        /// </summary>
        public ChartModel GetFullModelInternal(AbstractUserContext userContext, string pageId, ChartPart part, string folderId = "", DataPair[] personalization = null, string designerSessionId = "")
        {
            ChartConfiguration configuration = ChartConfiguration.GetConfigFromPart(part, pageId, folderId);

            ChartRenderData[] data = string.IsNullOrEmpty(configuration.FlowId)
                ? GetReportData(userContext, part.ChartInfo, configuration)
                : GetFlowData(userContext, configuration, personalization);

            return new ChartModel
            {
                Configuration = configuration,
                CurrentData = data,
                Personalization = personalization
            };
        }

        /// <summary>
        /// Runs the chart's report in the chart's folder and turns its chart output into one
        /// series per output series. A chart without a report has no data.
        /// </summary>
        private static ChartRenderData[] GetReportData(AbstractUserContext userContext, ChartInfo chartInfo, ChartConfiguration configuration)
        {
            if (string.IsNullOrEmpty(configuration.ReportId))
                return new ChartRenderData[0];

            ReportDefinition report = ReportHelper.LoadReport(userContext, configuration.ReportId);
            if (report == null)
                return new ChartRenderData[0];

            ReportViewContext context = new ReportViewContext(report, configuration.FolderId, userContext);
            ChartOutputData output = ReportHelper.BuildChartOutputData(context, chartInfo);
            if (output == null || output.ChartDataSource == null)
                return new ChartRenderData[0];

            Dictionary<string, string> colors = configuration.ColorsForLabels ?? new Dictionary<string, string>();
            return output.ChartDataSource
                .GroupBy(row => row.GetByName("Series")?.TextValue ?? string.Empty)
                .Select(series => new ChartRenderData
                {
                    Key = series.Key,
                    Color = colors.ContainsKey(series.Key) ? colors[series.Key] : null,
                    Value = series.Select(row =>
                    {
                        string label = row.GetByName("Label")?.TextValue ?? string.Empty;
                        return new ChartDatum(label, Convert.ToDecimal(row.GetByName("Value")?.RawValue ?? 0m), !configuration.DisableDrillDown)
                        {
                            ColorString = colors.ContainsKey(label) ? colors[label] : null
                        };
                    }).ToArray()
                })
                .ToArray();
        }

        /// <summary>
        /// Runs the chart data flow with the personalization as its inputs; the flow gives the
        /// chart data on its outcome.
        /// </summary>
        private static ChartRenderData[] GetFlowData(AbstractUserContext userContext, ChartConfiguration configuration, DataPair[] personalization)
        {
            FlowExecutionStateInstruction result = FlowExecutionService.StartFlowWithData(userContext, configuration.FlowId, personalization ?? new DataPair[0], Guid.NewGuid().ToString());
            if (result is ExceptionResultInstruction exception)
                throw new LoggedException("Exception executing chart data flow", exception.ExceptionValue);

            DataPair chartData = (result as FlowCompletedInstruction)?.ResultData?.FirstOrDefault(pair => pair.Name == "Chart Data");
            return (chartData?.OutputValue as IEnumerable<ChartRenderData>)?.ToArray() ?? new ChartRenderData[0];
        }
    }
}
