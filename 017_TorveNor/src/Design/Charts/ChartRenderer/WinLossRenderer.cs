/*
 * Builds a clustered column chart from the chart rows: rows are grouped by series name, each
 * group's label and value are written to consecutive rows of the data sheet, and one coloured
 * series per group points at that block. When a threshold setting has a value, it is copied into
 * column C beside every row and drawn as a line series for each group. Axis limits and the legend
 * position are applied after all series exist.
 */
using Aspose.Cells;
using Aspose.Cells.Charts;
using TorveNor.Design.Report;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using ChartType = Aspose.Cells.Charts.ChartType;

namespace TorveNor.Design.Charts.ChartRenderer
{
    public class WinLossRenderer : MultiSeriesBaseRenderer
    {
        public override void Export(ChartOutputData data, Worksheet worksheet, Worksheet dataWorksheet)
        {
            List<Color> chartColors = GetChartColors();
            ChartType type = ChartType.Column;
            int chartIndex = worksheet.Charts.Add(type, 0, 0, 28, 13);
            Aspose.Cells.Charts.Chart chart = worksheet.Charts[chartIndex];
            chart.Style = 3;
            chart.AutoScaling = true;
            chart.PlotArea.Area.ForegroundColor = Color.White;
            chart.Title.Text = data.Title;
            chart.Type = type;

            // A null data source becomes an empty array, so the loop adds no series and the chart
            // keeps only its title and axis settings.
            Dictionary<string, Design.Flow.CoreSteps.StandardSteps.DynamicDataRow[]> gd = (data.ChartDataSource ?? new Design.Flow.CoreSteps.StandardSteps.DynamicDataRow[0])
                .GroupBy(r => GetRowSeriesName(r))
                .ToDictionary(g => g.Key, g => g.ToArray());

            // One-based group counter used to pick the series colour; colours repeat once the
            // groups outnumber the palette.
            int i = 1;
            // Zero-based data-sheet row cursor shared by every group, so each group's block starts
            // where the previous one ended.
            int j = 0;

            var thresholdVal = data.ExtraSettings == null ? null : data.ExtraSettings.GetByName("ThresholdValue");

            foreach (var kvp in gd)
            {
                // Formulas use one-based rows, hence the +1; with 3 rows in the first group it
                // covers rows 1 to 3 and the next group starts at 4.
                int firstRow = j + 1;

                foreach (var row in kvp.Value)
                {
                    var cellLabel = row.GetByName("Label");
                    var cellValue = row.GetByName("Value");

                    var label = cellLabel.TextValue;
                    decimal val = cellValue.NumberValue;

                    string resultLabel = label;
                    // None keeps the raw label, as does any other label type not listed here.
                    if (data.ChartLabelType != ChartLabelType.None)
                    {
                        if (data.ChartLabelType == ChartLabelType.Value)
                        {
                            resultLabel = $"{val}";
                        } else if (data.ChartLabelType == ChartLabelType.Name)
                        {
                            resultLabel = $"{label}";
                        } else if (data.ChartLabelType == ChartLabelType.NameAndValue)
                        {
                            resultLabel = $"{label} {val}";
                        }
                    }

                    dataWorksheet.Cells[j, 0].Value = resultLabel;
                    dataWorksheet.Cells[j, 1].Value = val;

                    if (thresholdVal != null && thresholdVal.HasValue)
                    {
                        dataWorksheet.Cells[j, 2].Value = thresholdVal.NumberValue;
                    }

                    j++;
                }

                // After the inner loop j equals the group's last one-based row, so "A" + firstRow
                // + ": A" + j spans exactly the rows just written.
                int index = chart.NSeries.Add(dataWorksheet.Name + "!A" + firstRow + ": A" + firstRow, true);
                chart.NSeries.IsColorVaried = true;
                chart.NSeries[index].Area.Formatting = FormattingType.Custom;
                chart.NSeries[index].Area.ForegroundColor = chartColors[(i - 1) % chartColors.Count];
                chart.NSeries[index].XValues = dataWorksheet.Name + "!A" + firstRow + ": A" + j;
                chart.NSeries[index].Values = dataWorksheet.Name + "!B" + firstRow + ": B" + j;
                chart.NSeries[index].Name = kvp.Key;

                if (thresholdVal != null && thresholdVal.HasValue)
                {
                    // One threshold line is added per group over that group's column C rows, each
                    // named "Threshold" in the third palette colour.
                    int thresholdIdx = chart.NSeries.Add(dataWorksheet.Name + "!C" + firstRow + ": C" + j, true);
                    chart.NSeries[thresholdIdx].Type = ChartType.Line;
                    chart.NSeries[thresholdIdx].Area.Formatting = FormattingType.Custom;
                    chart.NSeries[thresholdIdx].Area.ForegroundColor = chartColors[2];
                    chart.NSeries[thresholdIdx].Name = "Threshold";
                }

                i++;
            }

            // Limits are set only when given; otherwise the axis keeps its automatic range.
            if (data.MinValue.HasValue)
            {
                chart.ValueAxis.MinValue = (double)data.MinValue.Value;
            }
            if (data.MaxValue.HasValue)
            {
                chart.ValueAxis.MaxValue = (double)data.MaxValue.Value;
            }

            SetChartLegendPosition(chart, data.LegendPosition);

        }
    }

}
