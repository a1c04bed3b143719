/*
 * Checks how report viewers draw the Lines chart type, by driving a browser through the web driver
 * that WebTestRunner.RunTest passes to each test's callback. Each test opens a named portal page
 * and waits for its loading spinner. It then finds ReportViewerPart components by fixed IDs, puts
 * them in Charts mode with the Lines type, and asserts on axis labels, intersection markers,
 * titles, colors and buttons. Clicking a marker or the Show Data button opens a DrillReportDialog,
 * which is switched to Grid, checked and closed before the chart is used again. The last test
 * pairs parent grid viewers with child chart viewers, where the row selected in the parent decides
 * what the child plots.
 */
using System;
using NUnit.Framework;
using OpenQA.Selenium.Remote;
using TorveNor.Utilities.FrameworkUnitTests;
using JaltaTec.UnitTests.Web.PageModels.Report;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.Report.Views;
using JaltaTec.UnitTests.Web.PageModels.Action;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Report.Views
{
    /// <summary>
    /// Tags the fixture with three category strings for the test framework and marks it as an NUnit
    /// fixture. Each of its four tests wraps all of its browser work in WebTestRunner.RunTest and
    /// builds its own page objects inside the callback, so no page or viewer object is kept between
    /// tests.
    /// </summary>
    [FrameworkUnitTestCategory("Page Controls", "Page Reports", "Charts")]
    [TestFixture]
    public class LinesChartViewTest : BaseUnitTest
    {
        /// <summary>
        /// Checks the property-driven rendering of four Lines charts on one page: load state, axis
        /// labels, titles and the Show Data button. It then covers the Over X Value grouping, the
        /// axis step, min and max values, label length and colors. Each block reads a different
        /// viewer, so a failure message points to the property configured on that viewer.
        /// </summary>
        [Test]
        public void BasicPropertyTest()
        {
            // The driver exists only inside this callback, and every page object below is built
            // from it or from the page that wraps it.
            WebTestRunner.RunTest(driver =>
            {
                // The page is opened with an ID string and a page name, and BasicPropertyTest and
                // DrillDownTest open it with the same arguments.
                HomePage page = new HomePage(driver, "fadd84a6-7afa-11ea-ab47-0c9d9266b5e4", "BasicPropertyTestPage");
                // Waits up to ten seconds for the portal spinner, so that the component lookups
                // below run against a loaded page.
                page.WaitForPortalSpinner(TimeSpan.FromSeconds(10));
                // Each viewer is set up in two steps: the Charts mode first, then the Lines type
                // on the ChartView that this mode exposes. The same pair of assignments is
                // repeated for all four viewers before any assertion runs.
                ReportViewerPart reportViewChartAsDefaultView = page.GetComponentByID<ReportViewerPart>("6c51ee58-8635-4ccd-8cb5-74287585553d");
                reportViewChartAsDefaultView.ReportViewer.ReportViewMode = ReportViewMode.Charts;
                reportViewChartAsDefaultView.ReportViewer.ChartView.Type = ChartTypes.Lines;
                // The variable names record how each viewer's labels are configured, and the later
                // failure messages use those names to point to the viewer.
                ReportViewerPart reportViewChartWithLabelAsNone = page.GetComponentByID<ReportViewerPart>("2112a1cf-c4db-445f-a725-ae6d5efdf5b3");
                reportViewChartWithLabelAsNone.ReportViewer.ReportViewMode = ReportViewMode.Charts;
                reportViewChartWithLabelAsNone.ReportViewer.ChartView.Type = ChartTypes.Lines;
                ReportViewerPart reportViewChartWithLabelAsValue = page.GetComponentByID<ReportViewerPart>("50a55ad2-fa45-497e-a12f-6b0269e866d5");
                reportViewChartWithLabelAsValue.ReportViewer.ReportViewMode = ReportViewMode.Charts;
                reportViewChartWithLabelAsValue.ReportViewer.ChartView.Type = ChartTypes.Lines;
                ReportViewerPart reportViewChartWithLabelAsNameAndValue = page.GetComponentByID<ReportViewerPart>("4899def6-d3ec-4200-b63b-bb359a7eb49f");
                reportViewChartWithLabelAsNameAndValue.ReportViewer.ReportViewMode = ReportViewMode.Charts;
                reportViewChartWithLabelAsNameAndValue.ReportViewer.ChartView.Type = ChartTypes.Lines;

                // Load checks come first, because the label, title and marker checks below read
                // elements that only exist once the chart view has rendered.
                FrameworkUnitTestAssertion.Assert(reportViewChartAsDefaultView.ReportViewer.ChartView.IsViewLoaded(), "Fail: Chart view is not loaded as default view on report viewer when passed 'Charts' to its default view property.");
                FrameworkUnitTestAssertion.Assert(reportViewChartWithLabelAsValue.ReportViewer.ChartView.IsViewLoaded(), "Fail: Chart view is not loaded as default view on report viewer when passed 'Use Designer Setting' to its default view property and on designer charts is set as default view.");
                // IsTypeViewLoaded checks the Lines sub-view in particular, whereas IsViewLoaded
                // above checks only the generic chart view.
                FrameworkUnitTestAssertion.Assert(reportViewChartWithLabelAsNone.ReportViewer.ChartView.Lines.IsTypeViewLoaded(),"Fail: Lines Chart view is not loaded as default view on report viewer when no other charts type is present on report..");
                // Every positive HasAxisLabel check in this test passes 10 as the second argument.
                // The absent-label checks in the step, min and max blocks pass 2 instead.
                FrameworkUnitTestAssertion.Assert(reportViewChartAsDefaultView.ReportViewer.ChartView.Lines.DotChart.HasAxisLabel("Alina", 10), "Fail: 'Boris' axis label is not displayed on chartWithLabelAsName.");
                // Expects exactly 11 axis labels on this viewer. If its data or axis settings
                // change, both this count and the min-value labels checked later change with them.
                reportViewChartWithLabelAsNone.ReportViewer.ChartView.Lines.DotChart.AsssertAxisLabelCount(11, "Fail: Not getting expected axis label count on chartWithLabelAsNone.");
                FrameworkUnitTestAssertion.Assert(reportViewChartWithLabelAsValue.ReportViewer.ChartView.Lines.DotChart.HasAxisLabel("1", 10), "Fail: '1' axis label is not displayed on chartWithLabelAsValue.");
                // The name-and-value label appears shortened with an ellipsis, so the expected
                // text must match that exact character sequence, ellipsis included.
                FrameworkUnitTestAssertion.Assert(reportViewChartWithLabelAsNameAndValue.ReportViewer.ChartView.Lines.DotChart.HasAxisLabel("5…00 1", 10), "Fail: '5…00 1' axis label is not displayed on chartWithLabelAsNameAndValue.");
                // Title visibility is asserted both ways: shown on one viewer and, on the next
                // line, hidden on another whose Show Title setting is false.
                FrameworkUnitTestAssertion.Assert(reportViewChartWithLabelAsNone.ReportViewer.ChartView.Lines.DotChart.IsTitleDisplayed, "Fail: Title is not displayed on chartWithLabelAsNone report viewer when passed value as true to its 'Show Title' property.");
                FrameworkUnitTestAssertion.Assert(!reportViewChartWithLabelAsNameAndValue.ReportViewer.ChartView.Lines.DotChart.IsTitleDisplayed, "Fail: Title is displayed on chartWithLabelAsNone report viewer when passed value as false to its 'Show Title' property.");
                // The title text is read once and reused in the failure message, so a failing run
                // reports the text that was actually shown.
                string actualChartTitle = reportViewChartWithLabelAsValue.ReportViewer.ChartView.Lines.DotChart.Title;
                FrameworkUnitTestAssertion.Assert(actualChartTitle == "Age X Count", "Fail: Given title is not displayed on chartWithLabelAsValue report viewer, expected 'Age X Count' but getting '" + actualChartTitle+"'.");
                // Shown and hidden are checked through two separate properties,
                // IsShowDataButtonDisplayed and IsShowDataButtonHidden, rather than by negating a
                // single one.
                FrameworkUnitTestAssertion.Assert(reportViewChartAsDefaultView.ReportViewer.ChartView.Lines.DotChart.IsShowDataButtonDisplayed, "Fail: 'Show Data' button is not displayed on chartWithLabelAsName report viewer when passed value as true to its 'Show data button' property.");
                FrameworkUnitTestAssertion.Assert(reportViewChartWithLabelAsNameAndValue.ReportViewer.ChartView.Lines.DotChart.IsShowDataButtonHidden, "Fail: 'Show Data' button is displayed on chartWithLabelAsNameAndValue report viewer when passed value as false to its 'Show data button' property.");
                //drill down test case
                reportViewChartAsDefaultView.ReportViewer.ChartView.Lines.DotChart.ClickOnShowDataButton();
                // The dialog object is created only after the click, so it wraps the dialog that
                // the Show Data button opened.
                DrillReportDialog drillReportDialog = new DrillReportDialog(page);
                // Both dialog checks below read the grid, so the dialog's viewer is switched to
                // Grid first.
                drillReportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;
                FrameworkUnitTestAssertion.Assert(drillReportDialog.ReportViewerPart.GridView.IsViewLoaded(), "Fail: Grid view is not loaded on report drill down dialog which is opened after clicking on 'Show Data' button.");
                // Show Data opens the whole report rather than a single point, so four group
                // headers are expected here. A single marker click in DrillDownTest yields just
                // one header.
                drillReportDialog.ReportViewerPart.GridView.AssertGroupingRowHeader(new string[] { "Alina", "Boris", "Clara", "Dmitri" }, "Fail: Not getting expected group header on report drill down dialog which is opened after clicking on 'Show Data' button.");
                // The dialog is closed here so that the chart assertions that follow act on the
                // page viewer again.
                drillReportDialog.Close();

                //context menu as over x value test case
                FrameworkUnitTestAssertion.Assert(reportViewChartAsDefaultView.ReportViewer.ChartView.Lines.DotChart.HasAxisLabel("Alina", 10), "Fail: 'Alina' axis label is not displayed on chartWithLabelAsName.");
                FrameworkUnitTestAssertion.Assert(!reportViewChartAsDefaultView.ReportViewer.ChartView.Lines.DotChart.HasAxisLabel("Boris", 10), "Fail: 'Alina' axis label is  displayed on chartWithLabelAsName when 'Over X Value' is set to 1.");
                FrameworkUnitTestAssertion.Assert(reportViewChartAsDefaultView.ReportViewer.ChartView.Lines.DotChart.HasAxisLabel("Other", 10), "Fail: 'Other' axis label is not displayed on chartWithLabelAsName when 'Over X Value' is set to 1.");
                // With the groups folded into Other, the chart shows only two markers, and their
                // texts are expected in the order 2, then 1.
                reportViewChartAsDefaultView.ReportViewer.ChartView.Lines.AssertIntersectionMarkerTexts(new string[] { "2", "1" },"Fail: Not getting correct intersection marker when 'Over X Value' is set to 1.");

                //test step as 0.4
                FrameworkUnitTestAssertion.Assert(reportViewChartWithLabelAsValue.ReportViewer.ChartView.Lines.DotChart.HasAxisLabel("0.4", 10), "Fail: '0.4' axis label is not displayed on chartWithLabelAsValue, when step value is set to 0.4");
                FrameworkUnitTestAssertion.Assert(!reportViewChartWithLabelAsValue.ReportViewer.ChartView.Lines.DotChart.HasAxisLabel("0.6", 2), "Fail: '0.6' axis label is displayed on chartWithLabelAsValue, when step value is set to 0.4");
                FrameworkUnitTestAssertion.Assert(reportViewChartWithLabelAsValue.ReportViewer.ChartView.Lines.DotChart.HasAxisLabel("0.8", 10), "Fail: '0.8' axis label is not displayed on chartWithLabelAsValue, when step value is set to 0.4");
                
                FrameworkUnitTestAssertion.Assert(reportViewChartWithLabelAsValue.ReportViewer.ChartView.Lines.DotChart.HasAxisLabel("2.4", 10), "Fail: '2.4' axis label is not displayed on chartWithLabelAsValue, when step value is set to 0.4");
                // The next tick after 2.8 would be 3.2, which lies beyond the max value of 3 named
                // in the message, so that label must be absent.
                FrameworkUnitTestAssertion.Assert(!reportViewChartWithLabelAsValue.ReportViewer.ChartView.Lines.DotChart.HasAxisLabel("3.2", 2), "Fail: '3.2' axis label is displayed on chartWithLabelAsValue, when step value is set to 0.4 and max value is 3");

                //test min value
                FrameworkUnitTestAssertion.Assert(reportViewChartWithLabelAsNone.ReportViewer.ChartView.Lines.DotChart.HasAxisLabel("2.5", 10), "Fail: '2.5' axis label is not displayed on chartWithLabelAsNone, when Min value is set to 2.5");
                FrameworkUnitTestAssertion.Assert(!reportViewChartWithLabelAsNone.ReportViewer.ChartView.Lines.DotChart.HasAxisLabel("2.4", 2), "Fail: '2.4' axis label is displayed on chartWithLabelAsNone, when Min value is set to 2.5");
                FrameworkUnitTestAssertion.Assert(reportViewChartWithLabelAsNone.ReportViewer.ChartView.Lines.DotChart.HasAxisLabel("2.6", 10), "Fail: '2.6' axis label is not displayed on chartWithLabelAsNone, when Min value is set to 2.5");
                FrameworkUnitTestAssertion.Assert(!reportViewChartWithLabelAsNone.ReportViewer.ChartView.Lines.DotChart.HasAxisLabel("0", 2), "Fail: '0' axis label is displayed on chartWithLabelAsNone, when Min value is set to 2.5");
                // Only one marker, with text 3, remains once the axis starts at 2.5.
                reportViewChartWithLabelAsNone.ReportViewer.ChartView.Lines.AssertIntersectionMarkerTexts(new string[] { "3" }, "Fail: Not getting correct intersection marker when Min value is set to 2.5");

                //test max value
                FrameworkUnitTestAssertion.Assert(reportViewChartWithLabelAsNameAndValue.ReportViewer.ChartView.Lines.DotChart.HasAxisLabel("4", 10), "Fail: '4' axis label is not displayed on chartWithLabelAsNameAndValue, when Max value is set to 4");
                FrameworkUnitTestAssertion.Assert(reportViewChartWithLabelAsNameAndValue.ReportViewer.ChartView.Lines.DotChart.HasAxisLabel("3", 10), "Fail: '3' axis label is not displayed on chartWithLabelAsNameAndValue, when Max value is set to 4");
                FrameworkUnitTestAssertion.Assert(!reportViewChartWithLabelAsNameAndValue.ReportViewer.ChartView.Lines.DotChart.HasAxisLabel("5", 2), "Fail: '5' axis label is displayed on chartWithLabelAsNameAndValue, when Max value is set to 4");

                //test maximum label length
                FrameworkUnitTestAssertion.Assert(reportViewChartWithLabelAsNameAndValue.ReportViewer.ChartView.Lines.DotChart.HasAxisLabel("6…00 1", 10), "Fail: '6...00 1' axis label is not displayed on chartWithLabelAsNameAndValue, when maximum label length is set to 4");
                FrameworkUnitTestAssertion.Assert(reportViewChartWithLabelAsNameAndValue.ReportViewer.ChartView.Lines.DotChart.HasAxisLabel("5…00 1", 10), "Fail: '5...00 1' axis label is not displayed on chartWithLabelAsNameAndValue, when maximum label length is set to 4");
                // Five markers, each with text 1, are expected on this chart.
                reportViewChartWithLabelAsNameAndValue.ReportViewer.ChartView.Lines.AssertIntersectionMarkerTexts(new string[] { "1", "1", "1", "1", "1" }, "Fail: Not getting correct intersection marker when maximum label length is set to 4");

                //test apply color
                reportViewChartWithLabelAsNone.ReportViewer.ChartView.Lines.AssertAppliedColor("3", "rgb(61, 61, 61)", "Fail: Given color is not applied to the intersection chart area of chartWithLabelAsNone");
                // A chart with no color configured is expected to use the shared first default
                // from BaseChartsView. If that constant changes, this check follows it.
                reportViewChartAsDefaultView.ReportViewer.ChartView.Lines.AssertAppliedColor("2", BaseChartsView.DEFAULT_COLOR_1, "Fail: Default color is not applied to the intersection chart area of chartWithLabelAsName when no color is given.");
            });
        }

        /// <summary>
        /// Checks what happens on clicks in Lines charts. A plain marker click opens a drill dialog
        /// filtered to one point, a marker click can instead show an action menu, and a Go To
        /// action navigates the chart, which Go Back then undoes.
        /// </summary>
        [Test]
        public void DrillDownTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                // Sets up its own page and viewers rather than reusing those built in
                // BasicPropertyTest, so it can run on its own.
                HomePage page = new HomePage(driver, "fadd84a6-7afa-11ea-ab47-0c9d9266b5e4", "BasicPropertyTestPage");
                page.WaitForPortalSpinner(TimeSpan.FromSeconds(10));
                ReportViewerPart reportViewChartAsDefaultView = page.GetComponentByID<ReportViewerPart>("6c51ee58-8635-4ccd-8cb5-74287585553d");
                reportViewChartAsDefaultView.ReportViewer.ReportViewMode = ReportViewMode.Charts;
                reportViewChartAsDefaultView.ReportViewer.ChartView.Type = ChartTypes.Lines;
                ReportViewerPart reportViewChartWithLabelAsNone = page.GetComponentByID<ReportViewerPart>("2112a1cf-c4db-445f-a725-ae6d5efdf5b3");
                reportViewChartWithLabelAsNone.ReportViewer.ReportViewMode = ReportViewMode.Charts;
                reportViewChartWithLabelAsNone.ReportViewer.ChartView.Type = ChartTypes.Lines;
                ReportViewerPart reportViewChartWithLabelAsValue = page.GetComponentByID<ReportViewerPart>("50a55ad2-fa45-497e-a12f-6b0269e866d5");
                reportViewChartWithLabelAsValue.ReportViewer.ReportViewMode = ReportViewMode.Charts;
                reportViewChartWithLabelAsValue.ReportViewer.ChartView.Type = ChartTypes.Lines;

                FrameworkUnitTestAssertion.Assert(reportViewChartAsDefaultView.ReportViewer.ChartView.Lines.IsTypeViewLoaded(), "Fail: Lines Chart view is not loaded as default view on report viewer when no other charts type is present on report.");
                // The marker is located by its axis label and its value together. The next lines
                // check its text and then click that same marker.
                FrameworkUnitTestAssertion.Assert(reportViewChartAsDefaultView.ReportViewer.ChartView.Lines.HasIntersectionMarkerOnAxis("Alina", "1"), "Fail: Intersection marker is not displayed at (Boris,2) on chartWithLabelAsName report viewer.");
                reportViewChartAsDefaultView.ReportViewer.ChartView.Lines.AssertTextOfIntersectionMarker("Alina", "1", "1", "Fail: Text on intersection marker at (Boris,2) is not matching on chartWithLabelAsName report viewer.");
                // Clicking a marker on this viewer opens a drill dialog directly, with no menu
                // first.
                reportViewChartAsDefaultView.ReportViewer.ChartView.Lines.ClickOnIntersectionMarker("Alina", "1");
                
                DrillReportDialog drillReportDialog = new DrillReportDialog(page);
                drillReportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;
                FrameworkUnitTestAssertion.Assert(drillReportDialog.ReportViewerPart.GridView.IsViewLoaded(), "Fail: Grid view is not loaded on report drill down dialog which is opened after clicking on intersection marker.");
                // The dialog is filtered to the clicked point, so exactly one group header is
                // expected, with 30 in the Age column.
                drillReportDialog.ReportViewerPart.GridView.AssertGroupingRowHeader(new string[] { "Alina" }, "Fail: Not getting expected group header on report drill down dialog which is opened after clicking on intersection marker.");
                drillReportDialog.ReportViewerPart.GridView.AssertColumnValues("Age", 2, new string[] { "30" }, "Fail: Not getting expected values under 'Age' column on report drill down dialog which is opened after clicking on intersection marker.");
                drillReportDialog.Close();

                // On this viewer the marker is found by its text alone, and it is clicked through
                // DotChart with both flags set to true. That click shows an action menu rather
                // than a dialog.
                FrameworkUnitTestAssertion.Assert(reportViewChartWithLabelAsNone.ReportViewer.ChartView.Lines.HasIntersectionMarkerViaText("3"), "Fail: Intersection marker having text as '3' is not displayed at on chartWithLabelAsNone report viewer.");
                reportViewChartWithLabelAsNone.ReportViewer.ChartView.Lines.DotChart.ClickOnIntersectionMarkerViaText("3", true, true);
                ContextMenu menu = new ContextMenu(driver);  
                // The menu is built after the click, and IsVisibleWithWait gives it time to appear
                // before any action is looked up.
                FrameworkUnitTestAssertion.Assert(menu.IsVisibleWithWait(), "Fail: Action menu is not displayed when clicked on intersection marker on chartWithLabelAsName whose report has multiple grouping.");
                FrameworkUnitTestAssertion.Assert(menu.HasActionPresent("Browse False"), "Fail: 'Browse False' action is not present on action menu when clicked on intersection marker on chartWithLabelAsName whose report has multiple grouping.");
                menu.ClickOnAction("Browse False");
                // The action loads asynchronously, so the test waits for the spinner before it
                // builds the dialog object.
                menu.WaitUntilSpinnerGone();

                drillReportDialog = new DrillReportDialog(page);
                drillReportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;
                FrameworkUnitTestAssertion.Assert(drillReportDialog.ReportViewerPart.GridView.IsViewLoaded(), "Fail: Grid view is not loaded on report drill down dialog which is opened after clicking on 'Browse False' action.");
                // Browse False filters the dialog on Is Married being False, and the headers show
                // that value followed by three Age groups.
                drillReportDialog.ReportViewerPart.GridView.AssertGroupingRowHeader(new string[] { "False [Is Married]", "22 [Age]", "25 [Age]", "27 [Age]" }, "Fail: Not getting expected group header on report drill down dialog which is opened after clicking on 'Browse False' action.");
                // Three Height values are expected, in grid order, each with nine decimal places
                // as the grid formats them.
                drillReportDialog.ReportViewerPart.GridView.AssertColumnValues("Height", 1, new string[] { "6.200000000", "5.500000000", "6.000000000" }, "Fail: Not getting expected values under 'Height' column on report drill down dialog which is opened after clicking on 'Browse False' action.");
                drillReportDialog.Close();

                FrameworkUnitTestAssertion.Assert(reportViewChartWithLabelAsValue.ReportViewer.ChartView.Lines.HasIntersectionMarkerViaText("2"), "Fail: Bar tracker having text as '2' is not displayed at on chartWithLabelAsValue report viewer.");
                // This click passes false as the first flag and still opens an action menu, which
                // here offers a Go To action.
                reportViewChartWithLabelAsValue.ReportViewer.ChartView.Lines.DotChart.ClickOnIntersectionMarkerViaText("2", false, true);
                menu = new ContextMenu(driver);
                FrameworkUnitTestAssertion.Assert(menu.IsVisibleWithWait(), "Fail: Action menu is not displayed when clicked on line tracker on chartWithLabelAsValue whose report has multiple grouping.");
                FrameworkUnitTestAssertion.Assert(menu.HasActionPresent("Go To 30"), "Fail: 'Go To 30' action is not present on action menu when clicked on intersection marker on chartWithLabelAsName whose report has multiple grouping.");
                menu.ClickOnAction("Go To 30");
                menu.WaitUntilSpinnerGone();

                // After Go To 30 the same viewer shows a navigated Lines chart with a Go Back
                // button, and AssertGoneToPath confirms that the path is 30.
                FrameworkUnitTestAssertion.Assert(reportViewChartWithLabelAsValue.ReportViewer.ChartView.Lines.IsTypeViewLoaded(), "Fail: Lines Chart view is not loaded after clicking on 'Go To 30' action.");
                FrameworkUnitTestAssertion.Assert(reportViewChartWithLabelAsValue.ReportViewer.ChartView.Lines.GoBackButtonDisplayed, "Fail: Go Back button is not displayed on lines chart view after clicking on 'Go To 30' action.");
                FrameworkUnitTestAssertion.Assert(reportViewChartWithLabelAsValue.ReportViewer.ChartView.Lines.DotChart.IsTitleDisplayed, "Fail: Title is not displayed on chartWithLabelAsValue report viewer when passed value as true to its 'Show Title' property after clicking on 'Go To 30' action.");
                reportViewChartWithLabelAsValue.ReportViewer.ChartView.Lines.AssertGoneToPath("30");
                reportViewChartWithLabelAsValue.ReportViewer.ChartView.Lines.AssertIntersectionMarkerTexts(new string[] { "2" }, "Fail: Not getting expected intersection marker text on lines chart view after clicking on 'Go To 30' action.");
                
                // In the navigated view, a marker clicked through Lines opens a drill dialog
                // directly, unlike the DotChart clicks above that open a menu.
                reportViewChartWithLabelAsValue.ReportViewer.ChartView.Lines.ClickOnIntersectionMarkerViaText("2");
                drillReportDialog = new DrillReportDialog(page);
                drillReportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;
                FrameworkUnitTestAssertion.Assert(drillReportDialog.ReportViewerPart.GridView.IsViewLoaded(), "Fail: Grid view is not loaded on report drill down dialog which is opened after clicking on intersection marker.");
                // The headers carry both the navigation filter (30 for Age) and the marker's own
                // group (True for Is Married), so the drill combines the two filters.
                drillReportDialog.ReportViewerPart.GridView.AssertGroupingRowHeader(new string[] { "30 [Age]", "True [Is Married]" }, "Fail: Not getting expected group header on report drill down dialog which is opened after clicking on intersection marker.");
                drillReportDialog.ReportViewerPart.GridView.AssertColumnValues("First Name", 0, new string[] { "Alina", "Boris" }, "Fail: Not getting expected values under 'First Name' column on report drill down dialog which is opened after clicking on intersection marker.");
                drillReportDialog.Close();
                // Go Back restores the chart from before navigation, and the spinner wait lets it
                // reload before the final load check.
                reportViewChartWithLabelAsValue.ReportViewer.ChartView.Lines.GoBack();
                menu.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(reportViewChartWithLabelAsValue.ReportViewer.ChartView.Lines.IsTypeViewLoaded(), "Fail: Lines Chart view is not loaded after navigating back to charts from 'Go To 30' action .");
            });
        }

        /// <summary>
        /// Checks a Lines chart with several series on one report: the marker count, the marker
        /// texts, the positions and per-series colors, and the drill dialogs reached from markers
        /// in different series.
        /// </summary>
        [Test]
        public void MultipleSeriesTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                // Uses a separate page that holds the multi-series report.
                HomePage page = new HomePage(driver, "fadd84a6-7afa-11ea-ab47-0c9d9266b5e4", "MultiSeriesTestPage");
                page.WaitForPortalSpinner(TimeSpan.FromSeconds(10));
                ReportViewerPart reportViewChartAsDefaultView = page.GetComponentByID<ReportViewerPart>("30a472fb-ec94-4e15-84fd-bab8ebb92c57");
                reportViewChartAsDefaultView.ReportViewer.ReportViewMode = ReportViewMode.Charts;
                reportViewChartAsDefaultView.ReportViewer.ChartView.Type = ChartTypes.Lines;
              

                FrameworkUnitTestAssertion.Assert(reportViewChartAsDefaultView.ReportViewer.ChartView.Lines.IsTypeViewLoaded(), "Fail: Lines Chart view is not loaded as default view on report viewer when no other charts type is present on report.");
                //Assert to chek total chart markers
                int totalChartMarkers = reportViewChartAsDefaultView.ReportViewer.ChartView.Lines.TotalIntersectionMarkers;
                // Expects twelve markers, which matches the twelve texts asserted on the next
                // line. Those texts read as three runs of four values, one run per series.
                FrameworkUnitTestAssertion.Assert(totalChartMarkers == 12, $"Fail: Not getting expected numbers of intersection markers on report viewer having Lines chart with multiple series, expected '12' but getting '{ totalChartMarkers}'.");
                reportViewChartAsDefaultView.ReportViewer.ChartView.Lines.AssertIntersectionMarkerTexts(new string[] { "22", "25", "28.5", "30", "6.2", "5.5", "11.8", "5.1", "1", "1", "2", "1" }, "Not getting expected intersection marker texts on report viewer having Lines chart with multiple series.");
                // Each check ties a marker value to an axis label. That places markers from
                // different series at their X positions, for example a count of 1 and an age of
                // 30.
                reportViewChartAsDefaultView.ReportViewer.ChartView.Lines.AreaChart.AssertIntersectionMarkerOnX_Axis("Dmitri", "1");
                reportViewChartAsDefaultView.ReportViewer.ChartView.Lines.AreaChart.AssertIntersectionMarkerOnX_Axis("Alina", "5.1");
                reportViewChartAsDefaultView.ReportViewer.ChartView.Lines.AreaChart.AssertIntersectionMarkerOnX_Axis("Alina", "30");
                // Colors are checked per series, through one marker each. A marker text that
                // occurs in two series would make this lookup ambiguous, so the texts used here
                // each appear only once.
                reportViewChartAsDefaultView.ReportViewer.ChartView.Lines.AssertAppliedColor("2", "rgb(255, 0, 0)", "Fail: Given color is not applied on intersection marker with text as '2' on report viewer having Lines chart with multiple series.");
                reportViewChartAsDefaultView.ReportViewer.ChartView.Lines.AssertAppliedColor("11.8", "rgb(0, 0, 0)", "Fail: Given color is not applied on intersection marker with text as '11.8' on report viewer having Lines chart with multiple series.");
                reportViewChartAsDefaultView.ReportViewer.ChartView.Lines.AssertAppliedColor("28.5", "rgb(112, 48, 160)", "Fail: Given color is not applied on intersection marker with text as '28.5' on report viewer having Lines chart with multiple series.");


                //HEIGT
                reportViewChartAsDefaultView.ReportViewer.ChartView.Lines.ClickOnIntersectionMarkerViaText("25");
                DrillReportDialog drillReportDialog = new DrillReportDialog(page);
                drillReportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;
                FrameworkUnitTestAssertion.Assert(drillReportDialog.ReportViewerPart.GridView.IsViewLoaded(), "Fail: Grid view is not loaded on report drill down dialog which is opened after clicking on intersection marker with text as '25'.");
                // The header combines both aggregates of the clicked group: the height sum is
                // shown as 5.50 and the age average as 25, the value on the marker that was
                // clicked.
                drillReportDialog.ReportViewerPart.GridView.AssertGroupingRowHeader(new string[] { "Clara Sum(height): 5.50,Average(age): 25" }, "Fail: Not getting expected group header on report drill down dialog which is opened after clicking on intersection marker with text as '25'.");
                drillReportDialog.ReportViewerPart.GridView.AssertColumnValues("Height", 1, new string[] { "5.500000000" }, "Fail: Not getting expected values under 'Height' column on report drill down dialog which is opened after clicking on intersection marker with text as '25'.");
                drillReportDialog.Close();
                // The close is confirmed before the next click, so that the second dialog object
                // does not wrap the first.
                FrameworkUnitTestAssertion.Assert(drillReportDialog.IsDialogClosed(), "Fail: Report drill down dialog does not get closed after click on close button");
                
                //age
                reportViewChartAsDefaultView.WaitUntilSpinnerGone();
                reportViewChartAsDefaultView.ReportViewer.ChartView.Lines.ClickOnIntersectionMarkerViaText("6.2");
                drillReportDialog = new DrillReportDialog(page);
                drillReportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;
                FrameworkUnitTestAssertion.Assert(drillReportDialog.ReportViewerPart.GridView.IsViewLoaded(), "Fail: Grid view is not loaded on report drill down dialog which is opened after clicking on intersection marker with text as '6.2'.");
                // Clicking the 6.2 height marker leads to a different group, whose average age is
                // 22. The Age column is then expected to hold that single value.
                drillReportDialog.ReportViewerPart.GridView.AssertGroupingRowHeader(new string[] { "Dmitri Sum(height): 6.20,Average(age): 22" }, "Fail: Not getting expected group header on report drill down dialog which is opened after clicking on intersection marker with text as '6.2'.");
                drillReportDialog.ReportViewerPart.GridView.AssertColumnValues("Age", 2, new string[] { "22" }, "Fail: Not getting expected values under 'Age' column on report drill down dialog which is opened after clicking on intersection marker with text as '6.2'.");
            });
        }

        /// <summary>
        /// Checks how selection passes from parent grids to child charts. With Auto Select First
        /// Row set, the child plots from the first row at load time, and with it unset, the child
        /// shows no data until a row is clicked.
        /// </summary>
        [Test]
        public void SelectionBusTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                HomePage page = new HomePage(driver, "fadd84a6-7afa-11ea-ab47-0c9d9266b5e4", "SelectionBusTestPage");
                page.WaitForPortalSpinner(TimeSpan.FromSeconds(10));
                // Two parent viewers and two child viewers. The pair named AutoSelect starts with
                // a row selected and the pair named AutoSelectFalse does not.
                ReportViewerPart reportViewWithAutoSelect = page.GetComponentByID<ReportViewerPart>("29c193f9-d1c9-47a5-947b-367e2d8b8792");
                ReportViewerPart reportChildViewWithAutoSelect = page.GetComponentByID<ReportViewerPart>("9f7a5897-5625-413f-8dee-873179a62065");
                ReportViewerPart reportViewWithAutoSelectFalse = page.GetComponentByID<ReportViewerPart>("32107ba4-4def-4291-95c6-bf2979f00f1a");
                ReportViewerPart reportChildViewWithAutoSelectFalse = page.GetComponentByID<ReportViewerPart>("96b6f976-76ce-492c-86a6-e4ac01928253");

                // The parents are read as grids so that their rows can be selected, and the
                // children are read as charts.
                reportViewWithAutoSelect.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                reportViewWithAutoSelectFalse.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                reportChildViewWithAutoSelect.ReportViewer.ReportViewMode = ReportViewMode.Charts;
                reportChildViewWithAutoSelectFalse.ReportViewer.ReportViewMode = ReportViewMode.Charts;

                FrameworkUnitTestAssertion.Assert(reportViewWithAutoSelect.ReportViewer.GridView.IsViewLoaded(), "Fail: reportViewerWithAutoSelect does not loaded on the page. ");
                FrameworkUnitTestAssertion.Assert(reportViewWithAutoSelectFalse.ReportViewer.GridView.IsViewLoaded(), "Fail: reportViewerWithAutoSelectFalse does not loaded on the page. ");
                FrameworkUnitTestAssertion.Assert(reportChildViewWithAutoSelect.ReportViewer.ChartView.IsViewLoaded(), "Fail: ChildreportViewerForAutoSelect does not loaded on the page. ");
                FrameworkUnitTestAssertion.Assert(reportChildViewWithAutoSelectFalse.ReportViewer.ChartView.IsViewLoaded(), "Fail: ChildreportViewerForAutoSelectFalse does not loaded on the page. ");

                // The row is identified by the string "0", while SelectRowByIndex takes an
                // integer. Both refer to the same zero-based position, so the third row is index
                // 2.
                FrameworkUnitTestAssertion.Assert(reportViewWithAutoSelect.ReportViewer.GridView.HasRowSelected("0"), $"Fail: First row is not selected by default even after keeping 'Auto Select First Row' as true.");
                // The Lines type is set only after the parent's first row has been auto-selected,
                // so the chart shows the data set that this row produced.
                reportChildViewWithAutoSelect.ReportViewer.ChartView.Type = ChartTypes.Lines;  //To Check data set from parent view created.
                FrameworkUnitTestAssertion.Assert(reportChildViewWithAutoSelect.ReportViewer.ChartView.Lines.AreaChart.HasAxisLabel("5.500000000 1", 10), "Fail: '5.500000000 5.5' axis label is not displayed on ChildreportViewerForAutoSelect after first row is selected on reportViewerWithAutoSelect .");
                reportViewWithAutoSelect.ReportViewer.GridView.SelectRowByIndex(2);
                // Selecting a parent row reloads the child. The wait keeps the next label check
                // from reading the chart drawn for the previous row.
                reportChildViewWithAutoSelect.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(reportChildViewWithAutoSelect.ReportViewer.ChartView.Lines.AreaChart.HasAxisLabel("5.800000000 1", 10), "Fail: '5.800000000 5.8' axis label is not displayed on ChildreportViewerForAutoSelect after third row is selected on reportViewerWithAutoSelect .");
                // For the third parent row, the child is expected to show four markers, with texts
                // 6, 5.8, 1 and 1 in that order.
                reportChildViewWithAutoSelect.ReportViewer.ChartView.Lines.AssertIntersectionMarkerTexts(new string[] { "6", "5.8", "1", "1" }, "Fail: Not getting correct intersection marker on ChildreportViewerForAutoSelect after selecting third row on reportViewerWithAutoSelect.");
                // The mode is switched through the shared helper, then waited on, then set again
                // on the viewer object, before grid content is read.
                CommonReportViewTest.SwitchViewMode(ReportViewMode.Grid, reportChildViewWithAutoSelect);

                reportChildViewWithAutoSelect.WaitUntilSpinnerGone();
                reportChildViewWithAutoSelect.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                FrameworkUnitTestAssertion.Assert(reportChildViewWithAutoSelect.ReportViewer.GridView.IsViewLoaded(), "Fail: ChildreportViewerForAutoSelect is not loaded with grid view after switching mode from charts view.");
                // In grid form the child shows two group headers, each with a height sum of 6,
                // which are the values that the chart plotted for the same selection.
                reportChildViewWithAutoSelect.ReportViewer.GridView.AssertGroupingRowHeader(new string[] { "5.800000000 Sum(height): 6", "6.000000000 Sum(height): 6" }, "Fail: Not getting expected group header on grid view of ChildreportViewerForAutoSelect.");
                // Selecting the fourth parent row while the child is a grid lets this test check
                // that the grid is refreshed too, not only the chart.
                reportViewWithAutoSelect.ReportViewer.GridView.SelectRowByIndex(3);
                
                reportChildViewWithAutoSelect.WaitUntilSpinnerGone();
                reportChildViewWithAutoSelect.ReportViewer.GridView.AssertColumnValues("Age", 2, new string[] { "30" }, "Fail: Not getting expected values under 'Age' column on grid view of ChildreportViewerForAutoSelect after selecting fourth row on reportViewerWithAutoSelect.");
                // The child is switched back to charts, and the chart type is set again after the
                // wait, because the chart has to be read in Lines form once more.
                CommonReportViewTest.SwitchViewMode(ReportViewMode.Charts, reportChildViewWithAutoSelect);
                
                reportChildViewWithAutoSelect.WaitUntilSpinnerGone();
                reportChildViewWithAutoSelect.ReportViewer.ReportViewMode = ReportViewMode.Charts;
                reportChildViewWithAutoSelect.ReportViewer.ChartView.Type = ChartTypes.Lines;
                FrameworkUnitTestAssertion.Assert(reportChildViewWithAutoSelect.ReportViewer.ChartView.Lines.IsViewLoaded(), "Fail: ChildreportViewerForAutoSelect is not loaded with Area Chart view after switching mode from grid view.");
                FrameworkUnitTestAssertion.Assert(reportChildViewWithAutoSelect.ReportViewer.ChartView.Lines.AreaChart.HasAxisLabel("5.100000000 1", 10), "Fail: '5.100000000 5.1' axis label is not displayed on ChildreportViewerForAutoSelect after selecting fourth row on reportViewerWithAutoSelect.");
                // For the fourth row only two markers remain, 5.1 and 1, which matches the single
                // axis label asserted just before.
                reportChildViewWithAutoSelect.ReportViewer.ChartView.Lines.AssertIntersectionMarkerTexts(new string[] { "5.1", "1" }, "Fail: Not getting correct intersection marker on ChildreportViewerForAutoSelect after selecting fourth row on reportViewerWithAutoSelect.");

                //test case for report viewer which has auto selection as false
                FrameworkUnitTestAssertion.Assert(!reportViewWithAutoSelectFalse.ReportViewer.GridView.HasRowSelected("0"), $"Fail: First row of report viewer is default selected even after keeping 'Auto Select First Row' as false.");
                FrameworkUnitTestAssertion.Assert(reportChildViewWithAutoSelectFalse.ReportViewer.ChartView.HasNoDataWithWait(), "Fail: 'No data to display' message is not shown on charts view when no row is selected on the parent report viewer");
                // The index-1 click is checked with HasRowSelected("1"), so both calls refer to
                // the same row.
                reportViewWithAutoSelectFalse.ReportViewer.GridView.SelectRowByIndex(1);
                FrameworkUnitTestAssertion.Assert(reportViewWithAutoSelectFalse.ReportViewer.GridView.HasRowSelected("1"), "Fail: Second row is not selected after clicking on it on reportViewerWithAutoSelectFalse.");
                reportChildViewWithAutoSelectFalse.WaitUntilSpinnerGone();
                // The chart type is set only after the row is selected and the spinner is gone,
                // because the chart showed no data before that.
                reportChildViewWithAutoSelectFalse.ReportViewer.ChartView.Type = ChartTypes.Lines;  //To Check data set from parent view created.
                FrameworkUnitTestAssertion.Assert(reportChildViewWithAutoSelectFalse.ReportViewer.ChartView.Lines.DotChart.HasAxisLabel("6.200000000 1", 10), "Fail: '6.200000000 22' axis label is not displayed on ChildreportViewerForAutoSelectFalse after selecting third row on reportViewerWithAutoSelectFalse .");
                // For this row the child is expected to show two markers, 22 and 1.
                reportChildViewWithAutoSelectFalse.ReportViewer.ChartView.Lines.AssertIntersectionMarkerTexts(new string[] { "22", "1" }, "Fail: Not getting correct intersection marker on ChildreportViewerForAutoSelectFalse after selecting third row on reportViewerWithAutoSelectFalse .");
            });
        }
    }
}
