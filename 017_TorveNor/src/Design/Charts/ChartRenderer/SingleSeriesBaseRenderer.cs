using System;
using System.Collections.Generic;
using System.Linq;
using Aspose.Cells;
using Aspose.Cells.Charts;
using TorveNor.Design.Report;
using TorveNor.Design.Flow.CoreSteps.StandardSteps;
using System.Drawing;
using ChartType = Aspose.Cells.Charts.ChartType;

namespace TorveNor.Design.Charts.ChartRenderer
{
    /// <summary>
    /// Renderer for a single series whose points each get their own colour.
    /// </summary>
    public abstract class SingleSeriesBaseRenderer : IChartRenderer
    {
        public abstract void Export( ChartOutputData data, Aspose.Cells.Worksheet worksheet, Worksheet dataWorksheet);

        public void PopulateChart(ChartOutputData data, Aspose.Cells.Worksheet worksheet, Worksheet dataWorksheet, ChartType chartType)
        {
            // Select colors from a set of colors
            List<Color> lstColors = GetChartColors();

            int chartIndex;
            // Populate the Chart on given worksheet
            chartIndex = worksheet.Charts.Add(chartType, 0, 0, 28, 13);

            Chart chart = worksheet.Charts[chartIndex];
            chart.Style = 3;
            chart.AutoScaling = true;
            chart.PlotArea.Area.ForegroundColor = System.Drawing.Color.White;

            chart.Title.Text = data.Title;
            chart.Type = chartType;

            //Populate the Worksheet under the Data Tab with the labels and data 
            AddDataInWorksheet(data.ChartDataSource, data.ChartLabelType, dataWorksheet);

            // ChartDataSource is not null-checked here or in AddDataInWorksheet, so a null source
            // throws.
            int realnumberRows = data.ChartDataSource.Count<DynamicDataRow>();

            // The data rows are one-based in the ranges, so n rows give B1:Bn and A1:An. With zero
            // rows the range ends at row 0.
            int nSerieIndex = chart.NSeries.Add(dataWorksheet.Name + "!B1" + ": B" + realnumberRows, true);

            chart.NSeries[nSerieIndex].XValues = dataWorksheet.Name + "!A1" + ": A" + realnumberRows;

            // Each point is coloured from the 16-entry palette, so more than 16 points reuse its
            // colours in order.
            for (int n = 0; n < chart.NSeries[nSerieIndex].Points.Count; ++n)
            {
                // Specify the required color to the point area
                chart.NSeries[nSerieIndex].Points[n].Area.ForegroundColor = lstColors[n % lstColors.Count];
            }

            // Specify legend position of the chart.
            SetChartLegendPosition(chart, data.LegendPosition);

            // Calculate runs before AutoFitColumn, after all series, colours and the legend are
            // set.
            chart.Calculate();

            worksheet.AutoFitColumn(0);
            
        }

        /// <summary>
        /// Gets the full list of colors for use in the charting.
        /// </summary>
        /// <returns></returns>
        public List<Color> GetChartColors()
        {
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
        /// Populates the worksheet with the labels provided and their respective Numeric values.
        /// </summary>
        /// <param name="data">Array containing the Labels with their Numeric Values</param>
        /// <param name="chartLabelType">Label type can be Name or Value or Both Name and Value </param>
        /// <param name="worksheet">worksheet to populate with the data (Under the Data Tab)</param>
        public void AddDataInWorksheet(DynamicDataRow[] data, ChartLabelType chartLabelType, Worksheet worksheet)
        {
            ChartHelper.AddDataInWorksheet(data, chartLabelType, worksheet);
        }

        
        /// <summary>
        /// Updates chart Legend Position with the given Legend Position
        /// </summary>
        /// <param name="chart">Chart to update</param>
        /// <param name="legendPosition">Legend position to set for the Chart</param>
        public void SetChartLegendPosition(Chart chart, ChartLegendPosition legendPosition)
        {
            ChartHelper.SetChartLegendPosition(chart, legendPosition);
        }
    }
}
