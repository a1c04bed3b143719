/*
 * Rebuilds intersection data for matrix cells and chart data points on demand, so a drill-down can
 * find the data behind one cell or point. Both paths recompute the full output for a report
 * context and flatten it into IntersectionDataHolder entries keyed by a cell id; the Get methods
 * then take the first entry whose id matches. The matrix path runs the matrix computation and lays
 * it out with MatrixView. The chart path resolves or builds a report view context from the chart
 * model, uses aggregation data or matrix output as the chart source, and groups it into series of
 * aggregated items. Nothing is cached, so each lookup repeats the whole computation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Design.Report.Chart;
using TorveNor.Design.Report.Matrix;
using TorveNor.Design.Report.Service.Comunication;
using Decisions.Models;
using TorveNor.Design.Report;
using TorveNor.Design.Report.DrillDown;

namespace TorveNor.Design.Report.Service.Utils
{
    public class ReportDrillDownHelper
    {
        private static Log log = new Log("ReportDrillDownHelper");

        /// <summary>
        /// Any exception while computing or laying out the matrix is logged and yields null rather
        /// than a partial list.
        /// </summary>
        public static List<IntersectionDataHolder> RecomputeIntersectionDataForMatrix(string reportContextId)
        { 
            var newList = new List<IntersectionDataHolder>();

            try
            {
            var output = ReportViewService.Instance.ComputeReportViewInfoMatrix(TorveNor.ServiceLayer.Utilities.UserContextHolder.GetCurrent(), reportContextId)
                ;
            MatrixView matrixView = new MatrixView();
            matrixView.PrepareData(output);


                foreach (CellInfo cellInfo in matrixView.MatrixInfo.Cells)
                {
                    // The id joins owning row id, owning column id, column index and row index
                    // with underscores, e.g. row R1, column C2, column index 3, row index 0 gives
                    // R1_C2_3_0. GetIntersectionDataForMatrix matches only ids in this form.
                    string cellId = $"{cellInfo.OwningRow.Id}_{cellInfo.OwningColumn.Id}_{cellInfo.ColumnIndex}_{cellInfo.RowIndex}";

                    newList.Add(new IntersectionDataHolder { CellId = cellId, IntersectionData = cellInfo.IntersectionData, IntersectionDataParentType = Matrix.IntersectionDataParentType.Matrix });
                }
        }
            catch(Exception e)
            {
                log.Error(e, $"Unable to recompute IntersectionData for Matrix");
                return null;
            }
            return newList;
    }

        /// <summary>
        /// Returns null when recomputation failed or no cell has the id; if ids repeat, the first
        /// cell in MatrixInfo.Cells wins.
        /// </summary>
        public static IntersectionData GetIntersectionDataForMatrix(string reportContextId, string cellId)
        {
            var interSectionDataHolderList = ReportDrillDownHelper.RecomputeIntersectionDataForMatrix(reportContextId);
            return interSectionDataHolderList?.FirstOrDefault(t => t.CellId == cellId)?.IntersectionData;
        }

        /// <summary>
        /// Entries are keyed by ChartAggregatedItem.GenerateKey, and the lookup compares those keys
        /// with chartId. With no series the list is empty and the result is null.
        /// </summary>
        public static IntersectionData GetIntersectionDataForChart(string reportContextId, string chartId, ChartArrayModel chartArrayModel)
        {
            var interSectionDataHolderList = ReportDrillDownHelper.RecomputeIntersectionForChart(new ChartIntersectionDataHolderGetter(reportContextId, chartId, chartArrayModel));
            return interSectionDataHolderList.FirstOrDefault(t => t.CellId == chartId)?.IntersectionData;
        }



        /// <summary>
        /// Returns an empty list instead of null when no series could be built, so callers can
        /// query the result directly.
        /// </summary>
        public static List<IntersectionDataHolder> RecomputeIntersectionForChart(ChartIntersectionDataHolderGetter chartIntersectionDataHolderGetter)
        {
            var series = GetChartSeries(chartIntersectionDataHolderGetter.ChartArrayModel);
            var interSectionDataHolderList = new List<IntersectionDataHolder>();
            if (series != null)
            {
            foreach (KeyValuePair<string, List<AggregatedDataItem>> seriesItem in series)
            {


                foreach (AggregatedDataItem aggregatedDataItem in seriesItem.Value)
                {
                    // One entry per aggregated item across all series, in dictionary order and
                    // then list order.
                    string chartAggregatedDataItemId = ChartAggregatedItem.GenerateKey(aggregatedDataItem);
                        interSectionDataHolderList.Add(new IntersectionDataHolder { CellId = chartAggregatedDataItemId, IntersectionData = aggregatedDataItem.Intersection, IntersectionDataParentType = Matrix.IntersectionDataParentType.Chart });
                    }
                }
            }
            return interSectionDataHolderList;
        }


        private static Dictionary<string, List<AggregatedDataItem>> GetChartSeries(ChartArrayModel chartArrayModel)
        {
            // prepare report view configuration and chart info from the model
            ReportViewConfiguration reportViewConfig = new ReportViewConfiguration();
            // Sorts and Groups start cleared so that only the model's grouping fields shape this
            // configuration. The single user chart comes from the model's field definitions and
            // chart type.
            reportViewConfig.Sorts = null;
            reportViewConfig.Groups = null;

            var currentChartInfo = new ChartInfo() { FieldsDefinition = chartArrayModel.FieldsDefinition, ChartType = chartArrayModel.ChartType };
            reportViewConfig.UserCharts = new ChartInfo[] { currentChartInfo };

            // Groups stays null when the model has no grouping fields.
            if (chartArrayModel.GroupingField != null && chartArrayModel.GroupingField.Count > 0)
            {
                reportViewConfig.Groups = chartArrayModel.GroupingField.ToArray();
            }
            // get report view context
            ReportViewContext viewContext;
            // With a context id outside design mode, the stored view context is reused or, if
            // missing, rebuilt with this configuration. In design mode a fresh design preview is
            // converted. With no context id, a new view is built from the report and folder ids.
            if (!string.IsNullOrWhiteSpace(chartArrayModel.ReportContextId))
            {
                if (!chartArrayModel.IsInDesignMode)
                {
                    viewContext = ReportViewService.Instance.GetReportViewContextById(TorveNor.ServiceLayer.Utilities.UserContextHolder.GetCurrent(), chartArrayModel.ReportContextId);
                    if (viewContext == null)
                    {
                        viewContext = ReportViewService.Instance.UpdateReportViewInfo(TorveNor.ServiceLayer.Utilities.UserContextHolder.GetCurrent(), chartArrayModel.ReportContextId, reportViewConfig, 0, ReportTextOutputType.Text);
                    }
                }
                else
                {
                    viewContext = BuildReportViewContext(ReportService.Instance.RefreshDesignPreview(TorveNor.ServiceLayer.Utilities.UserContextHolder.GetCurrent(), chartArrayModel.FolderId, chartArrayModel.ReportContextId, chartArrayModel.LimitInRows));
                }
            }
            else
            {
                viewContext = ReportViewService.Instance.BuildReportViewInfo(TorveNor.ServiceLayer.Utilities.UserContextHolder.GetCurrent(), chartArrayModel.ReportId, chartArrayModel.FolderId, chartArrayModel.OldContextId, string.Empty, reportViewConfig, 0, ReportTextOutputType.Text);
            }

            // return null if there is no view context
            if (viewContext == null)
            {
                return null;
            }

            // The design preview context carries no context id, so keep the model's one then.
            var contextId = viewContext.ContextId ?? chartArrayModel.ReportContextId;

            // Get output (intersection data)
            var output = chartArrayModel.UseMatrixAssource ?
                            ReportViewService.Instance.ComputeReportViewInfoMatrix(TorveNor.ServiceLayer.Utilities.UserContextHolder.GetCurrent(), contextId) :
                            viewContext.ReportAggregationData;

            // Writes the resolved id back into the chart model, so later use of the same model
            // targets this context.
            chartArrayModel.ReportContextId = contextId;

            ChartSource source = null;

            // Aggregation data feeds the chart directly. Matrix output needs the first field's
            // output name and a dimension id, taken from the first row or the first column
            // depending on IsFromRowDimension; it is left null when that side is empty.
            if (!chartArrayModel.UseMatrixAssource)
            {
                source = new ChartSource(output);
            }
            else if (chartArrayModel.FieldsDefinition != null && chartArrayModel.FieldsDefinition.Length > 0)
            {
                string dimensionId = null;

                string fieldName = chartArrayModel.FieldsDefinition[0].OutputName;
                bool isFromRowDimension = chartArrayModel.FieldsDefinition[0].IsFromRowDimension;

                if (isFromRowDimension)
                {
                    if (output.Rows.Count > 0)
                    {
                        dimensionId = output.Rows[0].DimensionId;
                    }
                }
                else if (output.Columns.Count > 0)
                {
                    dimensionId = output.Columns[0].DimensionId;
                }

                source = new ChartSource(output.IntersectionData?.ToArray(), fieldName, isFromRowDimension, dimensionId);
            }

            var fields = chartArrayModel.GetSeries();
            string[] splitedSeriesName = null;
            if (!string.IsNullOrWhiteSpace(chartArrayModel.SeriesName))
            {
                // A series name joins several parts with |~|, e.g. A|~|B becomes [A, B]; empty
                // parts are dropped.
                splitedSeriesName = chartArrayModel.SeriesName.Split(new string[] { "|~|" }, StringSplitOptions.RemoveEmptyEntries);
            }

            // Missing series names or fields become empty arrays, so GetItems always receives
            // non-null arguments.
            var series = source.GetItems(splitedSeriesName ?? new string[0], fields ?? new string[0]);
            return series;
        }

        /// <summary>
        /// Maps design preview results onto a view context: columns and client grouping go into the
        /// configuration, and rows go into the view result. ContextId is left unset.
        /// </summary>
        private static ReportViewContext BuildReportViewContext(DesignReportResultData data)
        {
            var viewContext = new ReportViewContext
            {
                SubTotals = data.SubTotals,
                UseAggregationsInTextViews = data.UseAggregationsInTextViews,
                UseMainGroupingInTextViews = data.UseMainGroupingInTextViews,
                GroupLevelInfo = data.GroupLevelInfo,
                Charts = data.Charts,
                ReportAggregationData = data.ReportAggregationData,
                Configuration = new ReportViewConfiguration
                {
                    Columns = data.Columns,
                    Groups = data.ClientGroupBy
                },
                ReportViewResult = new ReportViewResult
                {
                    Rows = data.Rows
                }
            };

            return viewContext;
        }
    }
}
