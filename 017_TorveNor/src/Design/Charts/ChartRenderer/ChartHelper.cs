/*
 * Helpers shared by the chart renderers: one writes label and value pairs into the first two
 * columns of a data sheet, the other applies a legend position to a chart.
 * SingleSeriesBaseRenderer and BubblesRenderer call them after the chart exists, so the series
 * ranges they build refer to the cells written here.
 */
using Aspose.Cells;
using Aspose.Cells.Charts;
using TorveNor.Design.Flow.CoreSteps.StandardSteps;
using TorveNor.Design.Report;

namespace TorveNor.Design.Charts.ChartRenderer
{
    public static class ChartHelper
    {
        /// <summary>
        /// Writes one sheet row per data row, starting at sheet row 0, with the label in column A
        /// and the number in column B. The number of data rows therefore gives the last one-based
        /// row of any range built over this block.
        /// </summary>
        public static void AddDataInWorksheet(DynamicDataRow[] data, ChartLabelType chartLabelType, Worksheet worksheet)
        {
            int rowIndex = 0;
            foreach (DynamicDataRow r in data)
            {
                CellValue rowLabelValue = r.GetByName("Label");
                CellValue rowValue = r.GetByName("Value");

                string rowLabel = rowLabelValue.TextValue;
                decimal rowValueBoolean = rowValue.NumberValue;

                // When the label type is None, nothing is written for the row, but rowIndex still
                // advances. The row's sheet position therefore stays tied to its position in the
                // array.
                if (chartLabelType != ChartLabelType.None)
                {
                    string label = string.Empty;
                    //Check for value or name or Both the options for label type
                    if (chartLabelType == ChartLabelType.Value)
                    {
                        label = string.Format("{0}", rowValueBoolean);
                    }
                    else if (chartLabelType == ChartLabelType.Name)
                    {
                        label = string.Format("{0}", rowLabel);

                    }
                    else if (chartLabelType == ChartLabelType.NameAndValue)
                    {
                        label = string.Format("{0} {1}", rowLabel, rowValueBoolean);

                    }
                    // A label type other than the three handled leaves the label as an empty
                    // string. The value cell is still filled.
                    worksheet.Cells[rowIndex, 0].Value = label;
                    worksheet.Cells[rowIndex, 1].Value = rowValueBoolean;
                }
                rowIndex++;
            }
        }

        /// <summary>
        /// Off hides the legend and returns before any position is set. Every other value shows the
        /// legend.
        /// </summary>
        public static void SetChartLegendPosition(Chart chart, ChartLegendPosition legendPosition)
        {
            if(legendPosition == ChartLegendPosition.Off)
            {
                chart.ShowLegend = false;
                return;
            }

            switch (legendPosition)
            {
                
                case ChartLegendPosition.East:
                    chart.Legend.Position=LegendPositionType.Right ;
                    break;
                case ChartLegendPosition.North:
                    chart.Legend.Position=LegendPositionType.Top;
                    break;
                case ChartLegendPosition.West:
                    chart.Legend.Position=LegendPositionType.Left;
                    break;
                // South and any other unlisted position fall back to the right side, the same as
                // East.
                default:
                    chart.Legend.Position=LegendPositionType.Right ;
                    break;
            }

            chart.ShowLegend = true;
        }
    }
}
