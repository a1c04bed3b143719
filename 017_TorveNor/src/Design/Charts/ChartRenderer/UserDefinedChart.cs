/*
 * Picks the renderer for a chart export and prepares the data sheet it writes to. RenderChart
 * first names the data sheet after the chart sheet. It then sends the chart to the shared renderer
 * instance for the requested output type. Finally it turns on the data table on the first chart of
 * the sheet when asked. The small renderer classes below differ only in the Aspose chart type they
 * pass to PopulateChart.
 */
using Aspose.Cells.Charts;
using TorveNor.Design.Flow.CoreSteps.StandardSteps;
using TorveNor.Design.Report;
using TorveNor.Design.Page;
using System;
using System.Linq;
using Aspose.Cells;
using ChartType = TorveNor.Design.Report.ChartType;

namespace TorveNor.Design.Charts.ChartRenderer
{
    /// <summary>
    /// One shared instance serves all exports, and it holds no state between calls.
    /// </summary>
    public class ChartRenderer : IChartExport
    {
        private static readonly ChartRenderer instance = new ChartRenderer();
        public static ChartRenderer Instance { get { return instance; } }

        /// <summary>
        /// The RenderChart method accepts the details of the chart that is being exported 
        /// and adds the appropriate chart to the chart worksheet, with its data in the data worksheet.
        /// </summary>
        /// <param name="data"></param>
        /// <param name="chartWorksheet"></param>
        /// <param name="dataWorksheet"></param>
        public void RenderChart(ChartOutputData data, Worksheet chartWorksheet, Worksheet dataWorksheet)
        {
            // Put the Data into OTHER Worksheet
            // Sheet names are limited to 31 characters, so the base name is shortened to leave room for the suffix.
            String baseName = chartWorksheet.Name.Replace(" ", "_");
            // Sheet names may hold at most 31 characters. With the six-character suffix, the base
            // name may hold 25. A 30-character sheet name is cut to its first 25 characters, and
            // adding the suffix gives 31.
            int maxBaseLength = 31 - ChartRenderDataAppendText.Length;
            if (baseName.Length > maxBaseLength)
            {
                baseName = baseName.Substring(0, maxBaseLength);
            }
            dataWorksheet.Name = baseName + ChartRenderDataAppendText;
            
            // An output type with no case here adds no chart. The data table step then finds no
            // chart and does nothing.
            switch (data.OutputType)
            {
                case ChartType.Pies:
                    ChartRendererFactory<PieRenderer>.Instance.Export(data, chartWorksheet, dataWorksheet);
                    break;
                case ChartType.Ring:
                    ChartRendererFactory<RingRenderer>.Instance.Export(data, chartWorksheet, dataWorksheet);
                    break;
                case ChartType.Bars:
                    ChartRendererFactory<BarsRenderer>.Instance.Export(data, chartWorksheet, dataWorksheet);
                    break;
                case ChartType.StackedBars:
                    ChartRendererFactory<StackedBarsRenderer>.Instance.Export(data, chartWorksheet, dataWorksheet);
                    break;
                case ChartType.Areas:
                    ChartRendererFactory<AreasRenderer>.Instance.Export(data, chartWorksheet, dataWorksheet);
                    break;
                case ChartType.Lines:
                    ChartRendererFactory<LinesRenderer>.Instance.Export(data, chartWorksheet, dataWorksheet);
                    break;
                case ChartType.Dots:
                    ChartRendererFactory<DotsRenderer>.Instance.Export(data, chartWorksheet, dataWorksheet);
                    break;
                // Bubbles use BubblesRenderer's own Export, which reads both the Y values and the
                // bubble sizes from column B.
                case ChartType.Bubbles:
                    ChartRendererFactory<BubblesRenderer>.Instance.Export(data, chartWorksheet, dataWorksheet);
                    break;
                case ChartType.WinLossBars:
                    ChartRendererFactory<WinLossRenderer>.Instance.Export(data, chartWorksheet, dataWorksheet);
                    break;
                // SimpleBars and Bars both produce an Aspose Bar chart. MixedBars and Columns both
                // produce a Column chart.
                case ChartType.SimpleBars:
                    ChartRendererFactory<SimpleBarsRenderer>.Instance.Export(data, chartWorksheet, dataWorksheet);
                    break;
                case ChartType.MixedBars:
                    ChartRendererFactory<MixedBarsRenderer>.Instance.Export(data, chartWorksheet, dataWorksheet);
                    break;
                case ChartType.Columns:
                    ChartRendererFactory<ColumnsRenderer>.Instance.Export(data, chartWorksheet, dataWorksheet);
                    break;
                // The bullet renderer only writes a text cell, so the chart sheet ends up with no
                // chart.
                case ChartType.Bullet:
                    ChartRendererFactory<BulletRenderer>.Instance.Export(data, chartWorksheet, dataWorksheet);
                    break;
            }
            
            // Only the first chart on the sheet gets the data table. A sheet without a chart, such
            // as the bullet case, is skipped.
            if (data.ShowDataTable)
            {
                Chart chart = chartWorksheet.Charts.FirstOrDefault();
                if (chart != null)
                {
                    chart.ShowDataTable = data.ShowDataTable;
                }
            }
        }

        /// <summary>
        /// Suffix that makes the data sheet's name different from the chart sheet's name.
        /// </summary>
        public String ChartRenderDataAppendText { get { return "__DATA"; } }
    }

    public class AreasRenderer : MultiSeriesBaseRenderer
    {
        public override void Export(ChartOutputData data, Worksheet worksheet, Worksheet dataWorksheet)
        {
            PopulateChart(data, worksheet, dataWorksheet, Aspose.Cells.Charts.ChartType.Area);
        }
    }

    public class LinesRenderer : MultiSeriesBaseRenderer
    {
        public override void Export(ChartOutputData data, Worksheet worksheet, Worksheet dataWorksheet)
        {
            PopulateChart(data, worksheet, dataWorksheet, Aspose.Cells.Charts.ChartType.LineWithDataMarkers);
        }
    }

    public class DotsRenderer : MultiSeriesBaseRenderer
    {
        public override void Export(ChartOutputData data, Worksheet worksheet, Worksheet dataWorksheet)
        {
            PopulateChart(data, worksheet, dataWorksheet, Aspose.Cells.Charts.ChartType.Scatter);
        }
    }

    public class BarsRenderer : MultiSeriesBaseRenderer
    {
        /// <summary>
        /// StackedBarsRenderer overrides this to switch the chart type to BarStacked, while keeping
        /// the rest of the export.
        /// </summary>
        public virtual Boolean Stacked { get { return false; } }

        public override void Export(ChartOutputData data, Worksheet worksheet, Worksheet dataWorksheet)
        {
            Aspose.Cells.Charts.ChartType chartType = Stacked ? Aspose.Cells.Charts.ChartType.BarStacked : Aspose.Cells.Charts.ChartType.Bar;
                
            PopulateChart(data, worksheet, dataWorksheet, chartType);
        }
    }

    public class StackedBarsRenderer : BarsRenderer
    {
        public override bool Stacked { get { return true; } }
    }

    public class SimpleBarsRenderer : MultiSeriesBaseRenderer
    {
        public override void Export(ChartOutputData data, Worksheet worksheet, Worksheet dataWorksheet)
        {
            PopulateChart(data, worksheet, dataWorksheet, Aspose.Cells.Charts.ChartType.Bar);
        }
    }

    /// <summary>
    /// MixedBars currently builds a plain Column chart, the same as ColumnsRenderer.
    /// </summary>
    public class MixedBarsRenderer : MultiSeriesBaseRenderer
    {
        public override void Export(ChartOutputData data, Worksheet worksheet, Worksheet dataWorksheet)
        {
            PopulateChart(data, worksheet, dataWorksheet, Aspose.Cells.Charts.ChartType.Column);
        }
    }

    public class ColumnsRenderer : MultiSeriesBaseRenderer
    {
        public override void Export(ChartOutputData data, Worksheet worksheet, Worksheet dataWorksheet)
        {
            PopulateChart(data, worksheet, dataWorksheet, Aspose.Cells.Charts.ChartType.Column);
        }
    }
}
