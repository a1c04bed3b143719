/*
 * Area chart view of a report viewer. On first use it builds a single CommonAreaChart over the
 * chart container and then passes every marker and colour call straight to it. AreasChart
 * therefore adds no checks of its own: querying, clicking and asserting markers, and checking
 * colours, all behave exactly as in the shared area chart object.
 */
using OpenQA.Selenium;
using JaltaTec.UnitTests.Web.Extenders;
using JaltaTec.UnitTests.Web.PageModels.Report.Common;

namespace JaltaTec.UnitTests.Web.PageModels.Report.Views
{
    public class AreasChart : ChartsView
    {
        /// <summary>
        /// Stays null until AreaChart is first read, and from then on holds the one instance used
        /// by every call.
        /// </summary>
        Common.CommonAreaChart areaChart = null;

        public AreasChart(ReportViewer reportViewer) : base(reportViewer)
        {

        }

        /// <summary>
        /// Built from ChartContainer with this view as owner. Later reads return the same object.
        /// </summary>
        public CommonAreaChart AreaChart
        {
            get
            {
                if (areaChart == null)
                    areaChart = new Common.CommonAreaChart(ChartContainer, this);
                return areaChart;
            }
        }

        /// <summary>
        /// Read through the shared chart object each time the property is accessed.
        /// </summary>
        public int TotalIntersectionMarkers => AreaChart.TotalIntersectionMarkers;

        public void AssertIntersectionMarkerTexts(string[] expecetedMarkerTexts, string failMessage)
        {
            AreaChart.AssertIntersectionMarkerTexts(expecetedMarkerTexts, failMessage);
        }

        public bool HasIntersectionMarkerOnAxis(string X_AxisLabel, string Y_AxisLabel)
        {
            return AreaChart.HasIntersectionMarkerOnAxis(X_AxisLabel, Y_AxisLabel);
        }


        public void AssertTextOfIntersectionMarker(string X_AxisLabel, string Y_AxisLabel, string markerText, string failMessage)
        {
            AreaChart.AssertTextOfIntersectionMarker(X_AxisLabel, Y_AxisLabel, markerText, failMessage);
        }

        public void ClickOnIntersectionMarker(string X_AxisLabel, string Y_AxisLabel)
        {
            AreaChart.ClickOnIntersectionMarker(X_AxisLabel, Y_AxisLabel);
        }

        public bool HasIntersectionMarkerViaText(string markerText)
        {
            return AreaChart.HasIntersectionMarkerViaText(markerText);
        }

        public void ClickOnIntersectionMarkerViaText(string markerText)
        {
            AreaChart.ClickOnIntersectionMarkerViaText(markerText);
        }

        public void AssertAppliedColorOnAreaChartByIndex(string colorRGBAValue, string failMessage, int areaChartIndex = 0)
        {
            AreaChart.AssertAppliedColorOnAreaChartByIndex(colorRGBAValue, failMessage, areaChartIndex);
        }
    }
}
