/*
 * Base for renderers that draw one chart series per distinct "Series" value in the data.
 * PopulateChart groups the rows by GetRowSeriesName and writes each group's label and value pairs
 * to consecutive rows of columns A and B on the data sheet. It then adds a series over that block
 * and colours it from GetChartColors in turn. Styling specific to line, scatter, pie and doughnut
 * charts follows, then optional value-axis limits and the legend position. Subclasses implement
 * Export, mostly by passing a fixed Aspose chart type to PopulateChart.
 */
using Aspose.Cells;
using Aspose.Cells.Charts;
using TorveNor.Design.Flow.CoreSteps.StandardSteps;
using TorveNor.Design.Report;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using ChartType = Aspose.Cells.Charts.ChartType;


namespace TorveNor.Design.Charts.ChartRenderer
{
    public abstract class MultiSeriesBaseRenderer: IChartRenderer
    {
        public abstract void Export(ChartOutputData data, Worksheet worksheet, Worksheet dataWorksheet);
        /// <summary>
        /// Adds the chart to the worksheet, fills the data sheet and links one series to each
        /// group's block of rows. The chart type is supplied by the caller's Export.
        /// </summary>
        public void PopulateChart(ChartOutputData data, Worksheet worksheet, Worksheet dataWorksheet, ChartType chartType)
        {
            List<Color> chartColors = GetChartColors();
            // The chart is anchored from row 0, column 0 to row 28, column 13 of the chart sheet.
            int chartIndex = worksheet.Charts.Add(chartType, 0, 0, 28, 13);

            Chart chart = worksheet.Charts[chartIndex];
            chart.Style = 3;
            chart.AutoScaling = true;
            chart.PlotArea.Area.ForegroundColor = Color.White;

            chart.Title.Text = data.Title;
            chart.Type = chartType;
            // A null data source becomes an empty array, giving a chart with a title and no
            // series. Rows with no Series cell all fall into the group keyed by an empty string.
            Dictionary<string, DynamicDataRow[]> dataMap = (data.ChartDataSource ?? new DynamicDataRow[0])
                                                                .GroupBy(r => GetRowSeriesName(r))
                                                                .ToDictionary(g => g.Key, g => g.ToArray());

            HashSet<string> distinctLabels = new HashSet<string>();
            int seriesIndex = 1;
            // Holds the zero-based sheet row where the next data row will be written. It keeps
            // growing across groups, so the groups' blocks never overlap.
            int Count = 0;
 
            foreach (KeyValuePair<string, DynamicDataRow[]> kv in dataMap)
            {
                // Converts the group's first zero-based row into the one-based row number used in
                // range formulas.
                int length = Count + 1;
                foreach (DynamicDataRow r in kv.Value)
                {
                    CellValue rowLabelValue = r.GetByName("Label");
                    CellValue rowValue = r.GetByName("Value");

                    string rowLabel = rowLabelValue.TextValue;
                    decimal rowValueBoolean = rowValue.NumberValue;

                    // With label type None, the raw label is kept. In ChartHelper the same case
                    // writes nothing.
                    string displayLabel = rowLabel;
                    if (data.ChartLabelType != ChartLabelType.None)
                    {
                        //Check for the type of value label
                        if(data.ChartLabelType == ChartLabelType.Value)
                        {
                            displayLabel = string.Format("{0}", rowValueBoolean);
                        }
                        else if(data.ChartLabelType == ChartLabelType.Name)
                        {
                            displayLabel = string.Format("{0}", rowLabel);
                        }
                        else if (data.ChartLabelType == ChartLabelType.NameAndValue)
                        {
                            displayLabel = string.Format("{0} {1}", rowLabel, rowValueBoolean);
                        }
                        
                    }

                    // Example: groups of 3 and 2 rows fill sheet rows 0–2 and then 3–4. The first
                    // group gets A1:A3 and B1:B3, the second A4:A5 and B4:B5.
                    dataWorksheet.Cells[Count, 0].Value = displayLabel;
                    dataWorksheet.Cells[Count, 1].Value = rowValueBoolean;
                    Count = Count + 1;
                }

                int nSerieIndex = chart.NSeries.Add(dataWorksheet.Name + "!A" + length + ": A" + length, true);
                // The flag is set on the whole series collection, not on the series just added.
                chart.NSeries.IsColorVaried = true;
                chart.NSeries[nSerieIndex].Area.Formatting = FormattingType.Custom;
                // Series are coloured from the 16-entry palette in order, so a 17th series wraps
                // back to the first colour.
                chart.NSeries[nSerieIndex].Area.ForegroundColor = chartColors[(seriesIndex - 1) % chartColors.Count];

                // The range ends at Count, because after the inner loop Count equals the one-based
                // number of the group's last row.
                chart.NSeries[nSerieIndex].XValues = dataWorksheet.Name + "!A" + length + ": A" + (Count);
                chart.NSeries[nSerieIndex].Values = dataWorksheet.Name + "!B" + length + ": B" + (Count);

                chart.NSeries[nSerieIndex].Name = kv.Key;

                // Lines and dots are drawn with circle markers 10 pixels wide.
                if (chartType == ChartType.LineWithDataMarkers || chartType == ChartType.Scatter) 
                {
                    chart.NSeries[nSerieIndex].Marker.MarkerStyle = ChartMarkerType.Circle;
                    if (data.OutputType == TorveNor.Design.Report.ChartType.Bubbles)
                    {
                        chart.NSeries[nSerieIndex].Marker.MarkerSizePx = 10;
                    }
                    else
                        chart.NSeries[nSerieIndex].Marker.MarkerSizePx = 10;
                }
                // Pie and doughnut labels sit outside the slices, show the category name and are
                // joined to their slices by solid black leader lines.
                if (chartType == ChartType.Pie || chartType == ChartType.Doughnut)
                {
                    DataLabels DatLabel = chart.NSeries[nSerieIndex].DataLabels;
                    DatLabel.Position = LabelPositionType.OutsideEnd;
                    DatLabel.ShowCategoryName = true;

                    chart.NSeries[nSerieIndex].HasLeaderLines = true;
                    chart.NSeries[nSerieIndex].LeaderLines.IsVisible = true;
                    chart.NSeries[nSerieIndex].LeaderLines.Style = Aspose.Cells.Drawing.LineType.Solid;
                    chart.NSeries[nSerieIndex].LeaderLines.Weight = Aspose.Cells.Drawing.WeightType.SingleLine;
                    chart.NSeries[nSerieIndex].LeaderLines.Color = System.Drawing.Color.Black;
                }
                seriesIndex++; 
            }

            // If the Minimum Value has been set (not null), set the chart accordingly.
            if(data.MinValue.HasValue)
            {
                // Axis limits are applied only when set; otherwise Aspose keeps its automatic
                // scaling.
                chart.ValueAxis.MinValue = (Double)data.MinValue.Value;
            }

            // If the Maximum Value has been set (not null), set the chart accordingly.
            if (data.MaxValue.HasValue)
            {
                chart.ValueAxis.MaxValue = (Double)data.MaxValue.Value;
            }

            // Specify legend position.
            SetChartLegendPosition(chart, data.LegendPosition);
        }

        /// <summary>
        /// Gets the full list of colors for use in the charting.
        /// </summary>
        /// <returns></returns>
        public List<Color> GetChartColors()
        {
            // A new list of 16 colours is built on each call. Callers index it modulo its count,
            // so the colours repeat from the 17th series on.
            return new List<Color>(new Color[] 
            {
                //Light blue
                ColorTranslator.FromHtml("#659CD2"),
                //Orange
                ColorTranslator.FromHtml("#C45F41"),
                //Yellow
                ColorTranslator.FromHtml("#FFCF2D"),
                //Light Green
                ColorTranslator.FromHtml("#8AC153"),
                //Gray
                ColorTranslator.FromHtml("#A9A3BD"),
                //Dull Purple
                ColorTranslator.FromHtml("#B1A1B1"),
                //Dull Green
                ColorTranslator.FromHtml("#9DC2B3"),
                //Dull Gray
                ColorTranslator.FromHtml("#B5B5B5"),
                //Dull Blue
                ColorTranslator.FromHtml("#98C1DC"),
                //Vanilla
                ColorTranslator.FromHtml("#C1C0AE"),
                //Dull Gray Blue
                ColorTranslator.FromHtml("#ADBDC0"),
                //Blue
                ColorTranslator.FromHtml("#2F8CE2"),
                //Gray
                ColorTranslator.FromHtml("#DCDCDC"),
                //Light Gray
                ColorTranslator.FromHtml("#F4F4F4"),
                //Light Gray
                ColorTranslator.FromHtml("#F4F4F4"),
                //Gray
                ColorTranslator.FromHtml("#A3A3A3")
            });
        }

        /// <summary>
        /// Returns an empty string, never null, for a null row, a missing Series cell or a null
        /// text value. This matters because it serves as a dictionary key.
        /// </summary>
        public String GetRowSeriesName(DynamicDataRow row)
        {
            CellValue seriesCV = row == null ? null : row.GetByName("Series");
            String name = seriesCV == null ? null : seriesCV.TextValue;

            return name ?? String.Empty;
        }

        /// <summary>
        /// Same mapping as ChartHelper.SetChartLegendPosition: Off hides the legend, and unlisted
        /// positions go to the right.
        /// </summary>
        public void SetChartLegendPosition(Chart chart, ChartLegendPosition legendPosition)
        {
            if (legendPosition == ChartLegendPosition.Off)
            {
                chart.ShowLegend = false;
                return;
            }

            switch (legendPosition)
            {

                case ChartLegendPosition.East:
                    chart.Legend.Position = LegendPositionType.Right;
                    break;
                case ChartLegendPosition.North:
                    chart.Legend.Position = LegendPositionType.Top;
                    break;
                case ChartLegendPosition.West:
                    chart.Legend.Position = LegendPositionType.Left;
                    break;
                default:
                    chart.Legend.Position = LegendPositionType.Right;
                    break;
            }

            chart.ShowLegend = true;
        }
    }
}
