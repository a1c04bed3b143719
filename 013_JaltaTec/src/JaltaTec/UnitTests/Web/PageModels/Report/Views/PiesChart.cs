using System;
using System.Drawing;
using System.Linq;
using JaltaTec.UnitTests.Web.Extenders;
using JaltaTec.UnitTests.Web.PageModels.Report.Common;
using TorveNor.Utilities.FrameworkUnitTests;
using OpenQA.Selenium;

namespace JaltaTec.UnitTests.Web.PageModels.Report.Views
{
    /// <summary>
    /// Pie chart page model; it hands almost everything on to CommonPiesChart, which is created on
    /// first use.
    /// </summary>
    public class PiesChart : ChartsView
    {
        /// <summary>
        /// This class marks which chart container ChartsView selects.
        /// </summary>
        protected override string ChartType => "chart-type-pies";
        private CommonPiesChart pieChart = null;
        private IWebElement piesChartContainer = null;

        public PiesChart(ReportViewer reportViewer) : base(reportViewer)
        {
            // Kept from ChartMainDiv when the object is built, so it refers to the chart element
            // present at that moment.
            piesChartContainer = ChartMainDiv;
        }
        /// <summary>
        /// Created on first access and then reused, so it stays bound to the ChartContainer it was
        /// first given.
        /// </summary>
        public CommonPiesChart PieChart => pieChart ?? (pieChart = new CommonPiesChart(ChartContainer, this));

        /// <summary>
        /// Returns Total number of pieLabels that are currently available.
        /// </summary>
        public int TotalPieLabelsCount => PieChart.TotalPieLabelsCount;

        /// <summary>
        /// Assert that expected Pie Chart Label matches with the actual Pie chart labels  
        /// </summary>
        /// <param name="expecetedPieLabelTexts">array of text to be matched</param>
        public void AssertPieLabels(string[] expecetedPieLabelTexts, string failMessage)
        {
            PieChart.AssertPieLabels(expecetedPieLabelTexts, failMessage);
        }

        /// <summary>
        /// Waits up to 10 seconds for the label.
        /// </summary>
        public bool HasPieLabel(string labelText)
        {
            return PieChart.HasPieLabel(labelText, 10);
        }

        /// <summary>
        /// Returns total number of pies that are currently available
        /// </summary>
        public int TotalCountOfPieTrackers => PieChart.TotalCountOfPieTrackers;

        /// <summary>
        /// GetPieTrackerByIndex
        /// </summary>
        /// <param name="indexValue"> Index of the Pie which starts from 0.</param>
        /// <returns>Returns a Pie element.</returns>
        public IWebElement GetPieTrackerByIndex(int indexValue)
        {
           // Index is zero based, in the order CommonPiesChart returns the trackers.
           return PieChart.GetPieTrackerByIndex(indexValue);
        }

        /// <summary>
        /// CLICK ON A PIE BY INDEX
        /// </summary>
        /// <param name="indexValue"> Index of the Pie which starts from 0.</param>
        public void ClickOnPieTrackerByIndex(int indexValue)
        {
            PieChart.ClickOnPieTrackerByIndex(indexValue);
        }

        /// <summary>
        /// Click on Pie specific point of a particular pie.
        /// </summary>
        /// <param name="indexValue">Index of the Pie on which you want to click.</param>
        /// <param name="point"> point value of pie which you want to click</param>
        public void ClickOnPieTrackerByIndex(int indexValue,Point point)
        {
            // point is handed on to CommonPiesChart, which uses it to choose where on the slice to
            // click.
            PieChart.ClickOnPieTrackerByIndex(indexValue,point);
        }

        /// <summary>
        /// Clicks on Pie element that matches with the passed text
        /// </summary>
        public void ClickOnPieTrackerByText(string text)
        {
            PieChart.ClickOnPieTrackerByText(text);
        }

        /// <summary>
        /// Hover On Pie By its Label
        /// </summary>
        public void HoverOnPieTrackerByLable(string label)
        {
            PieChart.HoverOnPieTrackerByLable(label);
        }

        /// <summary>
        ///  Hover on trackers by there indexing value.
        /// </summary>
        /// <param name="indexValue">Index value for the tracker which you want to click</param>
        public void HoverOnPieTrackerByIndex(int indexValue)
        {
            PieChart.HoverOnPieTrackerByIndex(indexValue);
        }

        /// <summary>
        /// It will check that Selected Pie CSS style matches with expected or not.
        /// </summary>
        /// <param name="pieTrackerIndex">Index of the Tracker.</param>
        /// <param name="style">Css style that you want to assert</param>
        /// <param name="value">expected assigned value to the above matched style</param>
        public void AssertPieTrackerStyle(int pieTrackerIndex, string style, string value, string failMessage)
        {
            PieChart.AssertPieTrackerStyle(pieTrackerIndex, style, value, failMessage);
        }

        /// <summary>
        /// It will check that Selected Pie color matches with expected or not.
        /// </summary>
        /// <param name="index">Index of the Pie.</param>
        /// <param name="colorValue">Expected color that you want to assert</param>
        public void AssertAppliedColorByIndex(int index, string colorValue, string failMessage)
        {
            PieChart.AssertAppliedColorByIndex(index, colorValue, failMessage);
        }

        /// <summary>
        /// Returns the Legend display container of Pie-Chart  
        /// </summary>
        public IWebElement LegendContainer => PieChart.LegendContainer;

        /// <summary>
        ///  It will Check that Legend is Displayed or not
        /// </summary>
        public bool IsLegendDisplayed()
        {
            // Waits up to 10 seconds for the legend to show.
            return PieChart.IsLegendDisplayed(10);
        }

        /// <summary>
        /// Check that Legend Position is Correct or not.
        /// </summary>
        /// <param name="position">Expected Legend position.</param>
        public bool MatchLegendPosition(LegendPosition position)
        {
            return PieChart.MatchLegendPosition(position);
        }

        /// <summary>
        /// Returns Total number of Legend text that are currently available.
        /// </summary>
        public int TotalLegendText => PieChart.TotalLegendText;

        /// <summary>
        ///  Assert that Expected Legend Text matches with the actual legend text.
        /// </summary>
        /// <param name="expecetedLegendTextsTexts">Legent texts to be matched</param>
        public void AssertLegendText(string[] expecetedLegendTextsTexts, string failMessage)
        {
            PieChart.AssertLegendText(expecetedLegendTextsTexts, failMessage);
        }
    }
}
