/*
 * Tests the Gauge chart of the chart report. Each test opens the chart through
 * ChartHelper.RunReportAndClickOnChartButton and looks up the radial gauge's rendered parts with a
 * 60-second wait. The tests check that the gauge exists, that a non-blank value label sits
 * horizontally centred on the gauge's cap circle, and that a chart title is present.
 */
using JaltaTec.UnitTests.Web.Extenders;
using NUnit.Framework;
using OpenQA.Selenium.Remote;
using System;
using OpenQA.Selenium.Support.UI;
using OpenQA.Selenium;
using TorveNor.Utilities.FrameworkUnitTests;

namespace JaltaTec.UnitTests.Web.RVSP.Charts.ChartsOnReport
{
    [FrameworkUnitTestCategory("Report Dialog", "Charts")]
    [TestFixture]
    class GaugeChartFeaturesTest : BaseUnitTest
    {
        /// <summary>
        /// {"CheckReportLoadWithGaugeChart"} Check 'Gauge chart present'
        /// </summary>
        [Test]
        public void CheckReportLoadWithGaugeChart()
        {
            WebTestRunner.RunTest(driver =>
            {
                ChartHelper.RunReportAndClickOnChartButton(driver, "Gauge", "ReportContainingCharts");
                // The gauge counts as loaded when its radial gauge root element is present.
                WebElementHelper.AssertIfElementIsPresent(driver,
                     ".wijmo-wijradialgauge", "Gauge chart not loaded");
            });
        }

        /// <summary>
        /// {"CheckValueLabelPresentOnGaugechart"} Check 'Value label present on gauge chart'
        /// </summary>
        [Test]
        public void CheckValueLabelPresentOnGaugechart()
        {
            WebTestRunner.RunTest(driver =>
            {
                WebDriverWait waitableDriver = new WebDriverWait(driver, TimeSpan.FromSeconds(60));
                ChartHelper.RunReportAndClickOnChartButton(driver, "Gauge", "ReportContainingCharts");
                IWebElement gaugePointer = waitableDriver.GetElementByCssSelector(".wijmo-wijradialgauge-pointer");
                FrameworkUnitTestAssertion.AssertNotNull(gaugePointer, $"Fail : 'Pointer is not found on gauge chart'");
                IWebElement gaugeValue = waitableDriver.GetElementByCssSelector(".gaugeValue:visible");
                FrameworkUnitTestAssertion.AssertNotNull(gaugeValue, $"Fail : 'Gauge value is not found on gauge chart.'");
                string gaugeValueText = gaugeValue.Text;
                // Blank or whitespace-only text fails, even when the label element itself exists.
                FrameworkUnitTestAssertion.Assert(!string.IsNullOrWhiteSpace(gaugeValueText), $"Fail : Gauge value text is not found.");
                string valueXPosition = gaugeValue.GetAttribute("x");
                IWebElement cicrleOnGauge = waitableDriver.GetElementByCssSelector(".wijmo-wijradialgauge-cap");
                FrameworkUnitTestAssertion.AssertNotNull(cicrleOnGauge, "Fail: Cicrle is not found on gauge chart.");
                string xPosition = cicrleOnGauge.GetAttribute("cx");
                FrameworkUnitTestAssertion.Assert(Convert.ToDouble(valueXPosition) == Convert.ToDouble(xPosition), $"Fail: gauge value and gauge circle's x position does not matched. GaugeValue's XPostion : {valueXPosition} and CircleOnGauge's XPosition : {xPosition}");
            });
        }

        /// <summary>
        /// {"CheckPresenceOfTitleOnGaugeChart"} Check presence of title on gauge chart.
        /// </summary>
        [Test]
        public void CheckPresenceOfTitleOnGaugeChart()
        {
            WebTestRunner.RunTest(driver =>
            {
                WebDriverWait waitableDriver = new WebDriverWait(driver, TimeSpan.FromSeconds(60));
                ChartHelper.RunReportAndClickOnChartButton(driver, "Gauge", "ReportContainingCharts");
                // The title lookup is not scoped to the gauge, so any visible .chartHeader on the
                // page satisfies it.
                IWebElement gaugeChart = waitableDriver.GetElementByCssSelector(".wijmo-wijradialgauge");
                FrameworkUnitTestAssertion.AssertNotNull(gaugeChart, $"Fail : 'Unable to find gauge chart on ReportContainingCharts report'.");
                IWebElement chartTitle = waitableDriver.GetElementByCssSelector(".chartHeader");
                FrameworkUnitTestAssertion.AssertNotNull(chartTitle, $"Fail : title not found on gauge chart.");
            });
        }
    }
}
