using Aspose.Cells.Charts;
using TorveNor.Design.Flow.CoreSteps.StandardSteps;
using TorveNor.Design.Report;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Aspose.Cells;
using ChartType = Aspose.Cells.Charts.ChartType;

namespace TorveNor.Design.Charts.ChartRenderer
{
    /// <summary>
    /// Gives every group of rows its own bubble series.
    /// </summary>
    public class BubblesRenderer: MultiSeriesBaseRenderer
    {
        public override void Export(ChartOutputData data, Worksheet worksheet, Worksheet dataWorksheet)
        {
            List<Color> chartColors = GetChartColors();
            ChartType chartType = ChartType.Bubble;
            int chartIndex = worksheet.Charts.Add(chartType, 0, 0, 28, 13);

            Chart chart = worksheet.Charts[chartIndex];
            chart.Style = 3;
            chart.AutoScaling = true;
            chart.PlotArea.Area.ForegroundColor = Color.White;

            chart.Title.Text = data.Title;
            chart.Type = chartType;

            // A null data source is treated as empty, so the loop below adds no series at all.
            Dictionary<string, DynamicDataRow[]> dataMap = (data.ChartDataSource??new DynamicDataRow[0])
            .GroupBy(r => GetRowSeriesName(r))
            .ToDictionary(g => g.Key, g => g.ToArray());

            HashSet<string> distinctLabels = new HashSet<string>();
            int seriesIndex = 1;
            // One-based sheet row of the last row of the groups handled so far.
            int realnumberRows = 0;

            foreach (KeyValuePair<string, DynamicDataRow[]> kv in dataMap)
            {
                // Populate the Worksheet under the Data Tab with the labels and data, group after group
                ChartHelper.AddDataInWorksheet(dataMap.Values.SelectMany(rows => rows).ToArray(), data.ChartLabelType, dataWorksheet);

                // This group's rows run from firstRow to realnumberRows, both one-based.
                int firstRow = realnumberRows + 1;
                realnumberRows += kv.Value.Length;
                // The same column B range supplies both the Y values and the bubble sizes below.
                // A first group of 5 rows reads B1:B5 and a second group of 3 rows B6:B8.
                int nSerieIndex = chart.NSeries.Add(dataWorksheet.Name + "!B" + firstRow + ": B" + realnumberRows, true);
                chart.NSeries[nSerieIndex].IsColorVaried = true;
                chart.NSeries[nSerieIndex].XValues = dataWorksheet.Name + "!A" + firstRow + ": A" + realnumberRows;

                chart.NSeries[nSerieIndex].Name = kv.Key;

                chart.NSeries[nSerieIndex].Area.Formatting = FormattingType.Custom;
                // The palette has 16 entries, so colours repeat from the 17th series on.
                chart.NSeries[nSerieIndex].Area.ForegroundColor = chartColors[(seriesIndex - 1) % chartColors.Count];

                chart.NSeries[nSerieIndex].BubbleSizes = dataWorksheet.Name + "!B" + firstRow + ": B" + realnumberRows;
                chart.NSeries[nSerieIndex].DataLabels.LinkedSource = dataWorksheet.Name + "!B" + firstRow + ": B" + realnumberRows;

                chart.NSeries[nSerieIndex].BubbleScale = 30;
                seriesIndex++;
            }

            // Specify legend position.
            ChartHelper.SetChartLegendPosition(chart, data.LegendPosition);
        }
    }
}
