/*
 * Drives a chart legend part on two web pages through a browser driver and checks what it shows.
 * Each test hands a lambda to WebTestRunner.RunTest, which supplies the driver. Inside the lambda,
 * a HomePage is built for a named page, the portal spinner wait is called, legend components are
 * looked up by identifier strings, and then they are checked. BasicTest compares legend entry
 * texts and colors with fixed strings. BasicPropertyTest checks part type, help message,
 * visibility, enabled state and title bar settings.
 */
using JaltaTec.UnitTests.Web.PageModels;
using TorveNor.Utilities.FrameworkUnitTests;
using OpenQA.Selenium.Remote;
using System;
using JaltaTec.UnitTests.Web.PageModels.PageControls;
using JaltaTec.UnitTests.Web.PageModels.PageControls.Reports;
using NUnit.Framework;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Page_Controls.Reports
{
    /// <summary>
    /// The category attribute groups this fixture under "Page Controls", and TestFixture marks the
    /// class for NUnit discovery.
    /// </summary>
    [FrameworkUnitTestCategory("Page Controls")]
    [TestFixture]
    public class ChartLegendPartTest : BaseUnitTest
    {
          
        /// <summary>
        /// Checks legend entry texts for four chart kinds and entry colors for two of them.
        /// </summary>
        [Test]
        public void BasicTest()
        {
            WebTestRunner.RunTest((driver) =>
            {
                // Both tests pass the same first identifier and differ only in the page name, so
                // each test opens its own page.
                var homePage = new HomePage(driver, "91f71181-7fe7-11ea-ab4c-0c9d9266b5e4", "BasicTestPage");
                // The spinner wait is called before any component lookup and is given a ten-second
                // timeout.
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(10));
                // Each fixed identifier must match a legend part on BasicTestPage, and the
                // variable name records which chart that part is paired with.
                var chartLegendPartAreaChart = homePage.GetComponentByID<ChartLegendPart>("2caaa6a2-51b8-49b9-a41d-2d77ab33f1d3");
                var chartLegendPartPieChart = homePage.GetComponentByID<ChartLegendPart>("0a486897-395e-4702-851b-fd5af0e10335");
                var chartLegendPartBarChart = homePage.GetComponentByID<ChartLegendPart>("58add91a-8743-4d87-8292-225d687da6f2");
                var chartLegendPartColumnChart = homePage.GetComponentByID<ChartLegendPart>("5c6e3ab4-e19c-4fb5-b7f4-ebef97f982e1");

                // Check for values
                chartLegendPartPieChart.AssertValues(new string[] { "Alice", "Bruno", "Carmen", "Dmitri" }, "Fail: Not getting expected text on chart legend part with pies chart");
                // The pie legend expects four names, while the area, bar and column legends each
                // expect a single aggregate label such as "Sum(age)", so changing the page's data
                // changes these arrays.
                chartLegendPartAreaChart.AssertValues(new string[] { "Count(first_name)" }, "Fail: Not getting expected text on chart legend part with areas chart");
                chartLegendPartBarChart.AssertValues(new string[] { "Sum(age)" }, "Fail: Not getting expected text on chart legend part with bars chart");
                chartLegendPartColumnChart.AssertValues(new string[] { "Count(first_name)" }, "Fail: Not getting expected text on chart legend part with columns chart");

                // Check for values color
                chartLegendPartBarChart.AssertValuesColor("Sum(age)", "rgba(79, 98, 196, 1)", "Fail: 'Sum(age)' does not has correct color on chart legend part with bars chart");
                // The bar and area legends are expected to show the same rgba color for their
                // single entry, written with spaces and an alpha of 1.
                chartLegendPartAreaChart.AssertValuesColor("Count(first_name)", "rgba(79, 98, 196, 1)", "Fail: 'Count(first_name)' does not has correct color on chart legend part with areas chart");

            });
        }

        /// <summary>
        /// Checks how six legend parts on BasicPropertyTestPage follow their configured properties,
        /// with one part for each setting under test.
        /// </summary>
        [Test]
        public void BasicPropertyTest()
        {
            WebTestRunner.RunTest((driver) =>
            {
                // Uses the same page identifier as BasicTest but a different page name.
                var homePage = new HomePage(driver, "91f71181-7fe7-11ea-ab4c-0c9d9266b5e4", "BasicPropertyTestPage");
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(10));
                var chartLegendPartAsBaseContent = homePage.GetComponentByID<ChartLegendPart>("5301d000-b03c-4d58-8597-c96514f9e6f9");
                var chartLegendPartAsContainer = homePage.GetComponentByID<ChartLegendPart>("1ee04f62-0539-4fa8-9508-8fa03c1b0be5");
                var chartLegendPartInitiallyHidden = homePage.GetComponentByID<ChartLegendPart>("62e4cd19-4035-426a-82fd-40517b4d471e");
                var chartLegendPartInitiallyDisable = homePage.GetComponentByID<ChartLegendPart>("9c72c5e4-ced6-461f-9a75-0d8da658d08f");
                var chartLegendPartWithChromolessType = homePage.GetComponentByID<ChartLegendPart>("2c060bed-4181-4846-baa5-a0bdd99c7ee1");
                var chartLegendPartWithHiddenTitleBar = homePage.GetComponentByID<ChartLegendPart>("47ee8959-de0e-4afb-b94b-6874b3285af5");

                // Type
                FrameworkUnitTestAssertion.Assert(chartLegendPartAsBaseContent.IsPartTypeMatching("BaseContent"), "Fail: Part type is not matched with Expected Part type for chartLegendPartAsBaseContent");
                FrameworkUnitTestAssertion.Assert(chartLegendPartAsContainer.IsPartTypeMatching("Container"), "Fail: Part type is not matched with Expected Part type for chartLegendPartAsContainer");
                // The part named for initial disabling is expected to be of type "Child", and it
                // is reused below for the enabled, title and title bar checks.
                FrameworkUnitTestAssertion.Assert(chartLegendPartInitiallyDisable.IsPartTypeMatching("Child"), "Fail: Part type is not matched with Expected Part type for chartLegendPartInitiallyDisable");
                FrameworkUnitTestAssertion.Assert(chartLegendPartWithChromolessType.IsPartTypeMatching("Chromeless"), "Fail: Part type is not matched with Expected Part type for chartLegendPartWithChromolessType");

                // Help Message
                FrameworkUnitTestAssertion.Assert(chartLegendPartAsBaseContent.HelpMessage == WebTestConstants.HelpMessage, "Fail: Help message does not matched on chartLegendPartAsBaseContent. Expected '" + WebTestConstants.HelpMessage + "' and actual is '" + chartLegendPartAsBaseContent.HelpMessage + "'");

                // Visibility
                FrameworkUnitTestAssertion.Assert(chartLegendPartAsBaseContent.IsVisible, "Fail: chartLegendPartAsBaseContent is not visible, even after making its 'Initially Visible' property as true.");
                // Visibility is checked in both directions, with one part expected visible and the
                // other hidden, so a check that always gave one answer would fail.
                FrameworkUnitTestAssertion.Assert(!chartLegendPartInitiallyHidden.IsVisible, "Fail: chartLegendPartInitiallyHidden is visible, even after making its 'Initially Visible' property as false.");

                // Enable
                FrameworkUnitTestAssertion.Assert(chartLegendPartAsContainer.IsEnable, "Fail: chartLegendPartAsContainer is not enable, even after making its 'Initially Enable' property as true.");
                // The enabled state is checked both ways, as visibility is above.
                FrameworkUnitTestAssertion.Assert(!chartLegendPartInitiallyDisable.IsEnable, "Fail: chartLegendPartInitiallyDisable is enable, even after making its 'Initially Enable' property as false.");

                // Title Bar
                FrameworkUnitTestAssertion.Assert(chartLegendPartInitiallyDisable.Header.Title == "ChartLegendPart As Child Type and initially Disabled", "Fail: Title of chartLegendPartInitiallyDisable is not matching to expected title, expected 'ChartLegendPart As Child Type and initially Disabled' and actual is '" + chartLegendPartInitiallyDisable.Header.Title + "'. ");
                // The small title bar is checked twice, through the IsTitleBarSmall flag and
                // through AssertTitleBarStyle with Small, and the container part is checked the
                // opposite way with Large.
                FrameworkUnitTestAssertion.Assert(chartLegendPartAsBaseContent.Header.IsTitleBarSmall, "Fail: chartLegendPartAsBaseContent does not obey 'Use Small TitleBar' property as true");
                chartLegendPartAsBaseContent.Header.AssertTitleBarStyle(TitleBarStyle.Small);
                FrameworkUnitTestAssertion.Assert(!chartLegendPartAsContainer.Header.IsTitleBarSmall, "Fail: chartLegendPartAsContainer does not obey 'Use Small TitleBar' property as false");
                chartLegendPartAsContainer.Header.AssertTitleBarStyle(TitleBarStyle.Large);
                // The hidden title bar setting is tested both ways: the disabled child part is
                // expected to show its title bar, and the dedicated part is expected to hide it.
                FrameworkUnitTestAssertion.Assert(!chartLegendPartInitiallyDisable.Header.IsTitleBarHidden, "Fail: TitleBar on chartLegendPartInitiallyDisable is not visible, even after passing No to its 'Hide TitleBar' property.");
                FrameworkUnitTestAssertion.Assert(chartLegendPartWithHiddenTitleBar.Header.IsTitleBarHidden, "Fail: TitleBar on chartLegendPartWithHiddenTitleBar is visible, even after passing Yes to its 'Hide TitleBar' property.");
            });
        }
    }
}
