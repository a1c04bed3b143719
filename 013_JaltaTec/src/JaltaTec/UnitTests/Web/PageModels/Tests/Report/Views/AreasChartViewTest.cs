/*
 * NUnit tests that drive a browser through Selenium to check area charts shown by report viewer
 * parts on portal pages. Each test runs inside WebTestRunner.RunTest, opens a HomePage by folder
 * id and page name, and waits up to ten seconds for the portal spinner. It then looks up
 * ReportViewerPart components by fixed ids and sets each part's view mode and chart type before
 * reading that view. From there it asserts axis labels, intersection markers, titles, colors and
 * the drill-down dialogs or context menus that clicks open. Each dialog is closed before the test
 * goes back to the chart.
 */
using System;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium;
using OpenQA.Selenium.Remote;
using JaltaTec.UnitTests.Web.PageModels.Report;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.Action;
using JaltaTec.UnitTests.Web.PageModels.Report.Views;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Report.Views
{
    /// <summary>
    /// Tags the fixture with three category names for the framework's test filtering. Everything is
    /// inherited from BaseUnitTest, and the fixture keeps no fields, so each test builds its own
    /// page and parts from nothing.
    /// </summary>
    [FrameworkUnitTestCategory("Page Controls", "Page Reports", "Charts")]
    [TestFixture]
    public class AreasChartViewTest : BaseUnitTest
    {
        /// <summary>
        /// Loads one page with four area-chart parts, each set up with different label, title,
        /// range and button settings. It checks how each setting shows in the rendered chart, then
        /// opens the 'Show Data' drill dialog once. Later label checks on the first part assume
        /// that dialog has been closed again.
        /// </summary>
        [Test]
        public void BasicPropertyTest()
        {
            // The lambda gets the browser driver from the runner, and every page object below is
            // built from it. Any assertion that fails inside it ends the whole test.
            WebTestRunner.RunTest((driver) =>
            {
                // BasicPropertyTest and DrillDownTest both open this folder and page name, so
                // changing the chart setup on that page affects the expected values in both tests.
                HomePage testPage = new HomePage(driver,
                    folderId: "201a7c17-7580-11ea-ab43-0c9d9266b5e4",
                    pageName: "BasicPropertyTestPage");

                // The component lookups only happen after the ten-second spinner wait. If a part
                // is looked up while the portal is still loading, it may not be found yet.
                testPage.WaitForPortalSpinner(TimeSpan.FromSeconds(10));
                // The id must match a report viewer part placed on the page. This part is the one
                // used for the name-labelled axis, the 'Show Data' button and the range checks
                // with an 'Other' bucket.
                ReportViewerPart areaChartReportViewer =
                    testPage.
                    GetComponentByID<ReportViewerPart>("6c51ee58-8635-4ccd-8cb5-74287585553d");

                // The view mode is set first and the chart type second, before ChartView.Areas is
                // read. Every part in this file follows that order before its chart is inspected.
                areaChartReportViewer.ReportViewer.ReportViewMode = ReportViewMode.Charts;
                areaChartReportViewer.ReportViewer.ChartView.Type = ChartTypes.Areas;

                // Second part. Later checks expect eleven axis labels, a visible title, a minimum
                // of 2.5 and a custom area color.
                ReportViewerPart areaChartWithLabelAsNameReportViewer =
                    testPage.
                    GetComponentByID<ReportViewerPart>("2112a1cf-c4db-445f-a725-ae6d5efdf5b3");

                // The same mode-then-type setup is repeated for each part, because each
                // ReportViewerPart object holds its own ReportViewer state.
                areaChartWithLabelAsNameReportViewer.ReportViewer.ReportViewMode = ReportViewMode.Charts;
                areaChartWithLabelAsNameReportViewer.ReportViewer.ChartView.Type = ChartTypes.Areas;

                // Third part. Its checks cover numeric axis labels, the fixed title 'Age X Count'
                // and a 0.4 step range capped by a maximum.
                ReportViewerPart areaChartWithLabelAsValue =
                    testPage.
                    GetComponentByID<ReportViewerPart>("50a55ad2-fa45-497e-a12f-6b0269e866d5");

                // Sets this part to chart view with the Areas type. The assertions further down
                // read its chart only after this.
                areaChartWithLabelAsValue.ReportViewer.ReportViewMode = ReportViewMode.Charts;
                areaChartWithLabelAsValue.ReportViewer.ChartView.Type = ChartTypes.Areas;

                // Fourth part. It is expected to combine name and value in its labels, hide its
                // title and 'Show Data' button, use a maximum of 4 and shorten long labels.
                ReportViewerPart areaChartWithLabelAsNameAndValue =
                    testPage.
                    GetComponentByID<ReportViewerPart>("4899def6-d3ec-4200-b63b-bb359a7eb49f");

                // Switches this part to area chart view. Its later assertions expect the title and
                // 'Show Data' button to be hidden.
                areaChartWithLabelAsNameAndValue.ReportViewer.ReportViewMode = ReportViewMode.Charts;
                areaChartWithLabelAsNameAndValue.ReportViewer.ChartView.Type = ChartTypes.Areas;

                //Assert that chart view is loaded by default when Default view(Using designer setting) is set to chart view on report viewer.
                FrameworkUnitTestAssertion.Assert(areaChartReportViewer.ReportViewer.ChartView.IsViewLoaded(),
                    "Fail: Chart view is not loaded as default view on report viewer when passed 'Charts' to its default view property.");

                //Assert that chart view is loaded by default when 'Use Designer Setting' to its default view property is set to charts view on Designer and Report viewer.
                FrameworkUnitTestAssertion.Assert(areaChartWithLabelAsValue.ReportViewer.ChartView.IsViewLoaded(),
                    "Fail: Chart view is not loaded as default view on report viewer when passed 'Use Designer Setting' to its default view property and on designer charts is set as default view.");

                //Assert that chart view(or type view) is loaded by default if no other chart type(like area chart or bar chart)...
                //...is present on the same report.
                FrameworkUnitTestAssertion.Assert(areaChartWithLabelAsNameReportViewer.ReportViewer.ChartView.Areas.IsTypeViewLoaded(),
                    "Fail: Areas Chart view is not loaded as default view on report viewer when no other charts type is present on report..");

                //Assert label name as axis label.
                FrameworkUnitTestAssertion.Assert(areaChartReportViewer.ReportViewer.ChartView.Areas.AreaChart.HasAxisLabel("Avery"),
                    $"Fail: 'Blake' axis label is not displayed on chartWithLabelAsName.");

                //Assert with user given count of axis label.
                areaChartWithLabelAsNameReportViewer.ReportViewer.ChartView.Areas.AreaChart.AsssertAxisLabelCount(11,
                    $"Fail: Not getting expected axis label count on chartWithLabelAsNone.");

                //Assert value as axis label.
                FrameworkUnitTestAssertion.Assert(areaChartWithLabelAsValue.ReportViewer.ChartView.Areas.AreaChart.HasAxisLabel("1"), 
                    "Fail: '1' axis label is not displayed on chartWithLabelAsValue.");

                //Assert name and value as axis label.
                FrameworkUnitTestAssertion.Assert(areaChartWithLabelAsNameAndValue.ReportViewer.ChartView.Areas.AreaChart.HasAxisLabel(Convert.ToString("5…00 1")),
                    "Fail: '5…00 1' axis label is not displayed on chartWithLabelAsNameAndValue.");

                //Assert title by 'showTitle' property.
                FrameworkUnitTestAssertion.Assert(areaChartWithLabelAsNameReportViewer.ReportViewer.ChartView.Areas.AreaChart.IsTitleDisplayed,
                    $"Fail: Title is not displayed on chartWithLabelAsNone report viewer when passed value as true to its 'Show Title' property.");

                //Assert title by 'showTitle' property.
                FrameworkUnitTestAssertion.Assert(areaChartWithLabelAsNameAndValue.ReportViewer.ChartView.Areas.AreaChart.IsTitleDisplayed == false,
                    $"Fail: Title is displayed on chartWithLabelAsNone report viewer when passed value as false to its 'Show Title' property.");

                //Assert given title on report viewer
                string actualResult = areaChartWithLabelAsValue.ReportViewer.ChartView.Areas.AreaChart.Title;
                // The title text is read once into actualResult, so the failure message can show
                // exactly what was compared against 'Age X Count'.
                FrameworkUnitTestAssertion.Assert(actualResult == "Age X Count",
                    "Fail: Given title is not displayed on chartWithLabelAsValue report viewer, " +
                    $"expected 'Age X Count' but getting '{actualResult}'.");

                //Assert "Show data" present on area chart by 'viewDataButtonVisible' property.
                FrameworkUnitTestAssertion.Assert(areaChartReportViewer.ReportViewer.ChartView.Areas.AreaChart.IsShowDataButtonDisplayed,
                    $"Fail: 'Show Data' button is not displayed on chartWithLabelAsName report viewer when passed value as true to its 'Show data button' property.");

                //Assert "Show data" present on area chart by 'viewDataButtonVisible' property.
                FrameworkUnitTestAssertion.Assert(areaChartWithLabelAsNameAndValue.ReportViewer.ChartView.Areas.AreaChart.IsShowDataButtonHidden,
                    $"Fail: 'Show Data' button is displayed on chartWithLabelAsNameAndValue report viewer when passed value as false to its 'Show data button' property.");

                // Assert by changing axis of data of this reportViewer by clicking on 'Show Data' button such that label taken from name value, It doesn't matter that what will be the value to the label.
                areaChartReportViewer.ReportViewer.ChartView.Areas.AreaChart.ClickOnShowDataButton();
                // A new dialog object is built against the page after the click, so it binds to
                // the dialog that the 'Show Data' button just opened.
                DrillReportDialog drillReportDialog = new DrillReportDialog(testPage);
                // The dialog holds its own report viewer. Its mode is set to Grid before GridView
                // is read, the same mode-first order used for the page's parts.
                drillReportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;

                // Assert grid view is present on the report drill down dialog.
                FrameworkUnitTestAssertion.Assert(drillReportDialog.ReportViewerPart.GridView.IsViewLoaded(),
                    $"Fail: Grid view is not loaded on report drill down dialog which is opened after clicking on 'Show Data' button.");
                // Expects four group headers in this order, one for each distinct name the chart
                // plots. Changing the report's data or grouping changes this list.
                drillReportDialog.ReportViewerPart.GridView.AssertGroupingRowHeader(
                    new String[] {
                        "Avery",
                        "Blake",
                        "Casey",
                        "Drew" },
                    $"Fail: Not getting expected group header on report drill down dialog which is opened after " +
                    $"clicking on 'Show Data' button.");

                //Close report drill down dialog.
                drillReportDialog.Close();

                //Assert axis label after applying maxLabels and otherValue by 'axisLabelRangeMax' property.
                FrameworkUnitTestAssertion.Assert(areaChartReportViewer.ReportViewer.ChartView.Areas.AreaChart.HasAxisLabel("Avery"),
                    "Fail: 'Avery' axis label is not displayed on chartWithLabelAsName.");

                // After the dialog closes, the chart is expected to show only the first name label
                // and fold the rest into 'Other'. The message cites an 'Over X Value' of 1, so the
                // second name must be absent.
                FrameworkUnitTestAssertion.Assert(areaChartReportViewer.ReportViewer.ChartView.Areas.AreaChart.HasAxisLabel("Blake") == false,
                    $"Fail: 'Avery' axis label is  displayed on chartWithLabelAsName when 'Over X Value' is set to {1}.");

                // This is the bucket the folded names land in. Together with the previous two
                // checks, it pins the axis at one named label plus 'Other'.
                FrameworkUnitTestAssertion.Assert(areaChartReportViewer.ReportViewer.ChartView.Areas.AreaChart.HasAxisLabel("Other"),
                    $"Fail: 'Other' axis label is not displayed on chartWithLabelAsName when 'Over X Value' is set to {1}.");

                // Assert by using 'overXValue' property such that in intersection markers, It should plot all x values summary.
                areaChartReportViewer.ReportViewer.ChartView.Areas.AssertIntersectionMarkerTexts(
                    new string[] {
                        "2",
                        "1" },
                    $"Fail: Not getting correct intersection marker when 'Over X Value' is set to {1}.");

                //Assert axis label after applying maximum value, minimum value and step by 'rangeIntervalDivisions' property. 
                FrameworkUnitTestAssertion.Assert(areaChartWithLabelAsValue.ReportViewer.ChartView.Areas.AreaChart.HasAxisLabel("0.4"),
                    "Fail: '0.4' axis label is not displayed on chartWithLabelAsValue, when step value is set to 0.4");

                // With a 0.4 step the labels are expected at multiples of 0.4, so 0.6 lies between
                // two ticks. From here on the negative label checks pass an extra argument of 2,
                // which is forwarded as given.
                FrameworkUnitTestAssertion.Assert(areaChartWithLabelAsValue.ReportViewer.ChartView.Areas.AreaChart.HasAxisLabel("0.6", 2) == false,
                    "Fail: '0.6' axis label is displayed on chartWithLabelAsValue, when step value is set to 0.4");

                // 0.4 × 2 = 0.8, so this tick is expected.
                FrameworkUnitTestAssertion.Assert(areaChartWithLabelAsValue.ReportViewer.ChartView.Areas.AreaChart.HasAxisLabel("0.8"),
                    "Fail: '0.8' axis label is not displayed on chartWithLabelAsValue, when step value is set to 0.4");

                // 0.4 × 6 = 2.4. This is the highest tick expected below the maximum of 3 named in
                // the message.
                FrameworkUnitTestAssertion.Assert(areaChartWithLabelAsValue.ReportViewer.ChartView.Areas.AreaChart.HasAxisLabel("2.4"),
                    "Fail: '2.4' axis label is not displayed on chartWithLabelAsValue, when step value is set to 0.4");

                // The next step after 2.4 is 2.8 and the one after that is 3.2. The message says
                // the maximum is 3, so 3.2 must not appear.
                FrameworkUnitTestAssertion.Assert(areaChartWithLabelAsValue.ReportViewer.ChartView.Areas.AreaChart.HasAxisLabel("3.2", 2) == false,
                    "Fail: '3.2' axis label is displayed on chartWithLabelAsValue, when step value is set to 0.4 and max value is 3");

                // The second part's axis is expected to start at the minimum of 2.5 named in the
                // message.
                FrameworkUnitTestAssertion.Assert(areaChartWithLabelAsNameReportViewer.ReportViewer.ChartView.Areas.AreaChart.HasAxisLabel("2.5"),
                    "Fail: '2.5' axis label is not displayed on chartWithLabelAsNone, when Min value is set to 2.5");

                // 2.4 is just below the minimum of 2.5, so it must not be drawn.
                FrameworkUnitTestAssertion.Assert(areaChartWithLabelAsNameReportViewer.ReportViewer.ChartView.Areas.AreaChart.HasAxisLabel("2.4", 2) == false,
                    "Fail: '2.4' axis label is displayed on chartWithLabelAsNone, when Min value is set to 2.5");

                // 2.6 is just above the minimum of 2.5 and is expected on the axis.
                FrameworkUnitTestAssertion.Assert(areaChartWithLabelAsNameReportViewer.ReportViewer.ChartView.Areas.AreaChart.HasAxisLabel("2.6"),
                    "Fail: '2.6' axis label is not displayed on chartWithLabelAsNone, when Min value is set to 2.5");

                // With the minimum at 2.5, a zero label would mean the range setting was ignored.
                FrameworkUnitTestAssertion.Assert(areaChartWithLabelAsNameReportViewer.ReportViewer.ChartView.Areas.AreaChart.HasAxisLabel("0", 2) == false,
                    "Fail: '0' axis label is displayed on chartWithLabelAsNone, when Min value is set to 2.5");

                // With the raised minimum, exactly one marker is expected, reading '3'.
                areaChartWithLabelAsNameReportViewer.ReportViewer.ChartView.Areas.AssertIntersectionMarkerTexts(new String[] { "3" }, "Fail: Not getting correct intersection marker when Min value is set to 2.5");

                // The fourth part's maximum of 4 should itself appear as a label.
                FrameworkUnitTestAssertion.Assert(areaChartWithLabelAsNameAndValue.ReportViewer.ChartView.Areas.AreaChart.HasAxisLabel("4"),
                    "Fail: '4' axis label is not displayed on chartWithLabelAsNameAndValue, when Max value is set to 4");

                // 3 lies inside the range up to 4 and is expected as a label.
                FrameworkUnitTestAssertion.Assert(areaChartWithLabelAsNameAndValue.ReportViewer.ChartView.Areas.AreaChart.HasAxisLabel("3"),
                    "Fail: '3' axis label is not displayed on chartWithLabelAsNameAndValue, when Max value is set to 4");

                // 5 lies above the maximum of 4 and must not be shown.
                FrameworkUnitTestAssertion.Assert(areaChartWithLabelAsNameAndValue.ReportViewer.ChartView.Areas.AreaChart.HasAxisLabel("5", 2) == false,
                    "Fail: '5' axis label is displayed on chartWithLabelAsNameAndValue, when Max value is set to 4");

                // The expected text has an ellipsis in the middle, which matches the shortened
                // form the message ties to a maximum label length of 4. The string must match the
                // rendered label exactly, character by character.
                FrameworkUnitTestAssertion.Assert(areaChartWithLabelAsNameAndValue.ReportViewer.ChartView.Areas.AreaChart.HasAxisLabel(Convert.ToString("6…00 1")),
                    $"Fail: '6…00 1' axis label is not displayed on chartWithLabelAsNameAndValue, when maximum label length is set to 4");

                // A second shortened label from the same part. Both must be present for the length
                // setting to count as applied.
                FrameworkUnitTestAssertion.Assert(areaChartWithLabelAsNameAndValue.ReportViewer.ChartView.Areas.AreaChart.HasAxisLabel(Convert.ToString("5…00 1")),
                    $"Fail: '5…00 1' axis label is not displayed on chartWithLabelAsNameAndValue, when maximum label length is set to 4");

                // Five markers, each reading '1', are expected on this part in this order. Their
                // number must equal the count of plotted points.
                areaChartWithLabelAsNameAndValue.ReportViewer.ChartView.Areas.AssertIntersectionMarkerTexts(new String[] { "1", "1", "1", "1", "1" }, $"Fail: Not getting correct intersection marker when maximum label length is set to 4");

                #region Color Test

                //Assert that color is applied to areas chart or not.
                areaChartWithLabelAsNameReportViewer.ReportViewer.ChartView.Areas.AssertAppliedColorOnAreaChartByIndex("rgb(0, 176, 80)", 
                    $"Fail: Given color is not applied to the intersection chart area of chartWithLabelAsNone", 0);

                //Assert that color is applied to areas chart or not by giving default color.
                areaChartReportViewer.ReportViewer.ChartView.Areas.AssertAppliedColorOnAreaChartByIndex(BaseChartsView.DEFAULT_COLOR_1,
                    $"Fail: Default color is not applied to the intersection chart area of chartWithLabelAsName when no color is given.", 0);

                #endregion
            });
        }

        /// <summary>
        /// Covers what clicks on area chart markers do. A marker click can open a drill dialog, or
        /// on a multi-grouped report open a context menu. 'Go To' reloads the chart in place with a
        /// go-back button, while 'Browse' opens a drill dialog instead.
        /// </summary>
        [Test]
        public void DrillDownTest()
        {
            // Runs against the same page as BasicPropertyTest, but uses only its first two parts.
            WebTestRunner.RunTest((driver) =>
            {
                // The same folder id and page name as BasicPropertyTest, so both tests depend on
                // one page setup.
                HomePage testPage = new HomePage(driver,
                    folderId: "201a7c17-7580-11ea-ab43-0c9d9266b5e4",
                    pageName: "BasicPropertyTestPage");

                // Waits up to ten seconds for the portal spinner before any component lookup.
                testPage.WaitForPortalSpinner(TimeSpan.FromSeconds(10));
                // First part, with names along the axis. Its marker at the first name and value 1
                // is clicked below.
                ReportViewerPart areaChartReportViewer =
                    testPage.
                    GetComponentByID<ReportViewerPart>("6c51ee58-8635-4ccd-8cb5-74287585553d");
                // Chart mode has to be set before the chart type and the Areas view can be used.
                areaChartReportViewer.ReportViewer.ReportViewMode = ReportViewMode.Charts;
                // Selects the Areas chart type on the first part.
                areaChartReportViewer.ReportViewer.ChartView.Type = ChartTypes.Areas;

                // Second part. Its report has more than one grouping level, so a click on its
                // marker opens a context menu rather than a dialog.
                ReportViewerPart areaChartWithLabelAsNameReportViewer =
                    testPage.
                    GetComponentByID<ReportViewerPart>("2112a1cf-c4db-445f-a725-ae6d5efdf5b3");
                // Switches the second part to chart view.
                areaChartWithLabelAsNameReportViewer.ReportViewer.ReportViewMode = ReportViewMode.Charts;
                // Sets the second part's chart type to Areas before its markers are checked.
                areaChartWithLabelAsNameReportViewer.ReportViewer.ChartView.Type = ChartTypes.Areas;


                // Only confirms that the Areas type view has loaded. The marker checks that follow
                // depend on it.
                FrameworkUnitTestAssertion.Assert(areaChartReportViewer.ReportViewer.ChartView.Areas.IsTypeViewLoaded(),
                    "Fail: Areas Chart view is not loaded as default view on report viewer when no other charts type is present on report.");

                //Assert charts intersection marker.
                FrameworkUnitTestAssertion.Assert(areaChartReportViewer.ReportViewer.ChartView.Areas.HasIntersectionMarkerOnAxis("Avery", "1"),
                    $"Fail: Intersection marker is not displayed at (Blake,2) on chartWithLabelAsName report viewer.");

                //Assert charts intersection marker text.
                areaChartReportViewer.ReportViewer.ChartView.Areas.AssertTextOfIntersectionMarker("Avery", "1", "1",
                    $"Fail: Text on intersection marker at (Blake,2) is not matching on chartWithLabelAsName report viewer.");

                // Clicks the marker found by its axis label and value. The assertions above
                // confirm it exists and reads '1'.
                areaChartReportViewer.ReportViewer.ChartView.Areas.ClickOnIntersectionMarker("Avery", "1");
                // A dialog object is built only after the click, so it refers to the dialog this
                // marker opened.
                DrillReportDialog drillReportDialog = new DrillReportDialog(testPage);
                // Puts the dialog's viewer into grid mode so its group headers and columns can be
                // read.
                drillReportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;

                // Assert grid view is present on the report drill down dialog.
                FrameworkUnitTestAssertion.Assert(drillReportDialog.ReportViewerPart.GridView.IsViewLoaded(),
                    "Fail: Grid view is not loaded on report drill down dialog which is opened after clicking on intersection marker.");
                // A single group header is expected, because the clicked marker covers only one
                // name.
                drillReportDialog.ReportViewerPart.GridView.AssertGroupingRowHeader(
                        new String[] { "Avery" },
                        "Fail: Not getting expected group header on report drill down dialog which is opened after clicking on intersection marker.");
                // Expects one 'Age' value of '30' in the rows behind that marker. The number after
                // the column name is passed through as given.
                drillReportDialog.ReportViewerPart.GridView.AssertColumnValues("Age", 2, new String[] { "30" },
                    "Fail: Not getting expected values under 'Age' column on report drill down dialog which is opened after clicking on intersection marker.");

                //Close report drill down dialog.
                drillReportDialog.Close();

                // Checks that a marker reading '3' exists before it is clicked.
                FrameworkUnitTestAssertion.Assert(areaChartWithLabelAsNameReportViewer.ReportViewer.ChartView.Areas.HasIntersectionMarkerViaText("3"),
                    "Fail: Intersection marker having text as '3' is not displayed at on chartWithLabelAsNone report viewer.");

                //Assert using 'showGoBack' property for root report viewer, root report viewer having data.
                areaChartWithLabelAsNameReportViewer.ReportViewer.ChartView.Areas.AreaChart.ClickOnIntersectionMarkerViaText("3", true, true);
                // A ContextMenu is built from the driver rather than the page. The test waits up
                // to five seconds for it to be visible before reading its actions.
                ContextMenu contextMenu = new ContextMenu(driver);

                //Assert that context menu get display.
                FrameworkUnitTestAssertion.Assert(contextMenu.IsVisibleWithWait(5), $"Fail: Action menu is not displayed when clicked on intersection marker on chartWithLabelAsName whose report has multiple grouping.");
                
                //Assert that 'Go To False' action present.
                FrameworkUnitTestAssertion.Assert(contextMenu.HasActionPresent("Go To False", 5),
                    $"Fail: 'Go To False' action is not present on action menu when clicked on intersection marker on chartWithLabelAsName whose report has multiple grouping.");
                
                // 'Go To False' drills the chart itself into the 'False' group, unlike 'Browse
                // False' below, which opens a dialog.
                contextMenu.ClickOnAction("Go To False");
                // Waits for the reload to finish, since the chart is replaced in place.
                contextMenu.WaitUntilSpinnerGone();
                
                //Assert that area 'Charts' view is now loaded.
                FrameworkUnitTestAssertion.Assert(areaChartWithLabelAsNameReportViewer.ReportViewer.ChartView.Areas.IsTypeViewLoaded(),
                    $"Fail: Areas Chart view is not loaded after clicking on 'Go To False' action.");

                //Assert that show back button is there after clicking on 'Go To False' action.
                FrameworkUnitTestAssertion.Assert(
                    areaChartWithLabelAsNameReportViewer.ReportViewer.ChartView.Areas.GoBackButtonDisplayed,
                    $"Fail: Go Back button is not displayed on area chart view after clicking on 'Go To False' action.");


                //Assert title by 'showTitle' property.
                FrameworkUnitTestAssertion.Assert(areaChartWithLabelAsNameReportViewer.ReportViewer.ChartView.Areas.AreaChart.IsTitleDisplayed,
                    $"Fail: Title is not displayed on chartWithLabelAsNone report viewer when passed value as true to its 'Show Title' property after clicking on 'Go To False' action.");

                //Assert the path shown after clicking on 'Go To False' action.
                areaChartWithLabelAsNameReportViewer.ReportViewer.ChartView.Areas.AssertGoneToPath("False");

                // Inside the 'False' group three markers are expected, each reading '1'.
                areaChartWithLabelAsNameReportViewer.ReportViewer.ChartView.Areas.AssertIntersectionMarkerTexts(
                                            new String[] { "1", "1", "1" },
                                            $"Fail: Not getting expected intersection marker text on area chart view after clicking on 'Go To False' action.");

                // Clicks the third marker by position. The markers were confirmed just above, so
                // index 2 refers to the third one.
                areaChartWithLabelAsNameReportViewer.ReportViewer.ChartView.Areas.AreaChart.ClickOnIntersectionMarker(2);
                // The variable is given a new dialog object, because the earlier one was closed
                // and belongs to the previous click.
                drillReportDialog = new DrillReportDialog(testPage);
                // Sets the new dialog's viewer to grid mode before reading it.
                drillReportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;

                // Assert grid view is present on the report drill down dialog.
                FrameworkUnitTestAssertion.Assert(drillReportDialog.ReportViewerPart.GridView.IsViewLoaded(),
                    "Fail: Grid view is not loaded on report drill down dialog which is opened after clicking on intersection marker.");
                // The headers carry both grouping levels: the drilled 'False' group and the age
                // bucket of the clicked marker.
                drillReportDialog.ReportViewerPart.GridView.AssertGroupingRowHeader(
                        new String[] { "False [Is Married]", "22 [Age]" },
                        $"Fail: Not getting expected group header on report drill down dialog which is opened after " +
                        $"clicking on intersection marker.");
                // One first-name value is expected, for the single row in that age bucket.
                drillReportDialog.ReportViewerPart.GridView.AssertColumnValues("First Name", 0, new String[] { "Drew" },
                    "Fail: Not getting expected values under 'First Name' column on report drill down dialog which is opened after clicking on intersection marker.");

                //Close report drill down dialog.
                drillReportDialog.Close();

                //Assert using 'ShowGoBack' property.
                areaChartWithLabelAsNameReportViewer.ReportViewer.ChartView.Areas.GoBack();
                // Waits on the context menu object's spinner check after GoBack, so the restored
                // chart has finished loading before it is checked.
                contextMenu.WaitUntilSpinnerGone();

                //Assert that area 'Charts' view is now loaded after clicking on 'Go back' button.
                FrameworkUnitTestAssertion.Assert(areaChartWithLabelAsNameReportViewer.ReportViewer.ChartView.Areas.IsTypeViewLoaded(),
                    $"Fail: Areas Chart view is not loaded after navigating back to charts from 'Go To False' action .");

                // Clicks the same marker again, now from the restored top-level chart, with the
                // same two flags as before.
                areaChartWithLabelAsNameReportViewer.ReportViewer.ChartView.Areas.AreaChart.ClickOnIntersectionMarkerViaText("3", true, true);
                // A fresh ContextMenu object is created for the newly opened menu.
                contextMenu = new ContextMenu(driver);

                //Assert context menu opened when clicked on intersection marker that has multiple grouping.
                FrameworkUnitTestAssertion.Assert(contextMenu.IsVisibleWithWait(5), $"Fail: Action menu is not displayed when clicked on intersection marker on chartWithLabelAsName whose report has multiple grouping.");

                //Assert context menu has 'browse' action or not.
                FrameworkUnitTestAssertion.Assert(contextMenu.HasActionPresent("Browse False", 5),
                    $"Fail: 'Browse False' action is not present on action menu when clicked on intersection marker on chartWithLabelAsName whose report has multiple grouping.");
                // 'Browse False' opens the 'False' group's rows in a drill dialog, not in the
                // chart.
                contextMenu.ClickOnAction("Browse False");
                // Waits for the action's loading to end before looking for the dialog.
                contextMenu.WaitUntilSpinnerGone();

                // Binds to the dialog that 'Browse False' opened.
                drillReportDialog = new DrillReportDialog(testPage);
                // Grid mode is needed to read the dialog's headers and columns.
                drillReportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;

                // Assert grid view is present on the report drill down dialog.
                FrameworkUnitTestAssertion.Assert(drillReportDialog.ReportViewerPart.GridView.IsViewLoaded(),
                    "Fail: Grid view is not loaded on report drill down dialog which is opened after clicking on 'Browse False' action.");
                // Browsing gives the 'False' group header plus three age buckets. That is one more
                // level of detail than the single bucket seen after the marker click.
                drillReportDialog.ReportViewerPart.GridView.AssertGroupingRowHeader(
                        new String[] { "False [Is Married]", "22 [Age]", "25 [Age]", "27 [Age]" },
                        $"Fail: Not getting expected group header on report drill down dialog which is opened after clicking on 'Browse False' action.");
                // Three 'Height' values are expected, one for each of the three age buckets above,
                // shown with nine decimal places as the grid prints them.
                drillReportDialog.ReportViewerPart.GridView.AssertColumnValues("Height", 1,
                        new String[] { "6.200000000", "5.500000000", "6.000000000" },
                        $"Fail: Not getting expected values under 'Height' column on report drill down dialog which is opened after clicking on 'Browse False' action.");

                //Close report drill down dialog.
                drillReportDialog.Close();
            });
        }

        /// <summary>
        /// Checks one area chart that carries four series on a page of its own. It covers marker
        /// count, marker texts, per-series colors, markers at one axis label, and the drill dialogs
        /// opened from two markers.
        /// </summary>
        [Test]
        public void MultipleSeriesTest()
        {
            // Same runner pattern as the other tests: the driver is passed in and a failed
            // assertion ends the run.
            WebTestRunner.RunTest((driver) =>
            {
                // Uses a different page from the first two tests, so changes to its chart setup
                // only affect this test.
                HomePage testPage = new HomePage(driver,
                    folderId: "201a7c17-7580-11ea-ab43-0c9d9266b5e4",
                    pageName: "MultiSeriesTestPage");

                // Ten-second spinner wait before finding the part.
                testPage.WaitForPortalSpinner(TimeSpan.FromSeconds(10));
                // The only part used here. It holds all four series in one area chart.
                ReportViewerPart multiTypeChartandGridChartReportViewer =
                    testPage.
                    GetComponentByID<ReportViewerPart>("30a472fb-ec94-4e15-84fd-bab8ebb92c57");

                // Assert report viewer is loaded.
                multiTypeChartandGridChartReportViewer.ReportViewer.ReportViewMode = ReportViewMode.Charts;
                // With chart mode and the Areas type set, all four series are drawn as areas on
                // one chart.
                multiTypeChartandGridChartReportViewer.ReportViewer.ChartView.Type = ChartTypes.Areas;

                // Checks that the Areas view loaded before any marker is counted.
                FrameworkUnitTestAssertion.Assert(multiTypeChartandGridChartReportViewer.ReportViewer.ChartView.Areas.IsTypeViewLoaded(),
                    $"Fail: Areas Chart view is not loaded as default view on report viewer when no other charts type is present on report.");

                //Assert that there is total sixteen intersection markers is present on the chart view.
                int actualResult = multiTypeChartandGridChartReportViewer.ReportViewer.ChartView.Areas.TotalIntersectionMarkers;
                // 16 = four series × four axis points. A missing point in any series changes this
                // count.
                FrameworkUnitTestAssertion.Assert(actualResult == 16,
                    $"Fail: Not getting expected numbers of intersection markers on report viewer having areas chart" +
                    $" with multiple series, expected '16' but getting '{actualResult}'.");

                //Assert all intersection marker text of all four series.
                multiTypeChartandGridChartReportViewer.ReportViewer.ChartView.Areas.AssertIntersectionMarkerTexts(
                    new String[] {
                        "22",
                        "25",
                        "30",
                        "30",
                        "22",
                        "25",
                        "27",
                        "30",
                        "6.2",
                        "5.5",
                        "5.9",
                        "5.1",
                        "1",
                        "1",
                        "2",
                        "1"
                    },
                    $"Not getting expected intersection marker texts on report viewer having areas chart with multiple series.");

                //Assert that color is applied to areas chart or not.
                multiTypeChartandGridChartReportViewer.ReportViewer.ChartView.Areas.AssertAppliedColorOnAreaChartByIndex("rgb(255, 255, 0)",
                    $"Fail: Given color is not applied on first area chart on report viewer having areas chart with multiple series.", 0);

                //Assert that color is applied to areas chart or not.
                multiTypeChartandGridChartReportViewer.ReportViewer.ChartView.Areas.AssertAppliedColorOnAreaChartByIndex("rgb(0, 176, 80)",
                    $"Fail: Given color is not applied on second area chart on report viewer having areas chart with multiple series.", 1);

                //Assert that color is applied to areas chart or not.
                multiTypeChartandGridChartReportViewer.ReportViewer.ChartView.Areas.AssertAppliedColorOnAreaChartByIndex("rgb(112, 48, 160)",
                    $"Fail: Given color is not applied on third area chart on report viewer having areas chart with multiple series.", 2);

                //Assert that color is applied to areas chart or not.
                multiTypeChartandGridChartReportViewer.ReportViewer.ChartView.Areas.AssertAppliedColorOnAreaChartByIndex("rgb(255, 0, 0)",
                    $"Fail: Given color is not applied on fourth area chart on report viewer having areas chart with multiple series.", 3);

                //Assert charts markers on X and Y axis.
                multiTypeChartandGridChartReportViewer.ReportViewer.ChartView.Areas.AreaChart.AssertIntersectionMarkerOnX_Axis("Blake 2",
                    "2");
                // Checks at one axis label that a marker exists for each series. This call and the
                // ones around it use the values 2, 5.9 and 27, and a fourth check asserts 30.
                multiTypeChartandGridChartReportViewer.ReportViewer.ChartView.Areas.AreaChart.AssertIntersectionMarkerOnX_Axis("Blake 2",
                    "5.9");
                // Third marker check at the same label, for the series that reads 27.
                multiTypeChartandGridChartReportViewer.ReportViewer.ChartView.Areas.AreaChart.AssertIntersectionMarkerOnX_Axis("Blake 2",
                    "27");
                // The fourth series' marker at that label is checked with
                // HasIntersectionMarkerOnAxis and an explicit failure message instead.
                FrameworkUnitTestAssertion.Assert(multiTypeChartandGridChartReportViewer.ReportViewer.ChartView.Areas.HasIntersectionMarkerOnAxis("Blake 2", "30"),
                    "Fail: '30' intersection marker is not displayed on 'Blake 30' X_Axis " +
                    "on report viewer having areas chart with multiple series.");

                //Assert using go to, browse functionality by clicking on charts marker.
                multiTypeChartandGridChartReportViewer.ReportViewer.ChartView.Areas.ClickOnIntersectionMarkerViaText("5.5");
                // A dialog object is created after the click on the marker reading '5.5'.
                DrillReportDialog drillReportDialog = new DrillReportDialog(testPage);
                // Switches the dialog's viewer to grid mode before reading its rows.
                drillReportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;

                // Assert grid view is present on the report drill down dialog.
                FrameworkUnitTestAssertion.Assert(drillReportDialog.ReportViewerPart.GridView.IsViewLoaded(),
                    "Fail: Grid view is not loaded on report drill down dialog which is opened after clicking on intersection marker with text as '5.5'.");
                // The header holds the label followed by the summary values of the series: average
                // height, minimum age and maximum age for that point. '5.5' in the header matches
                // the clicked marker's text.
                drillReportDialog.ReportViewerPart.GridView.AssertGroupingRowHeader(
                    new String[] { "Casey Average(Height): 5.5,Minimum(Age): 25.0,Max(Age): 25" },
                    $"Fail: Not getting expected group header on report drill down dialog which is opened after " +
                    $"clicking on intersection marker with text as '5.5'.");
                // Expects one 'Age' row of '25', consistent with the minimum and maximum age of 25
                // in the header.
                drillReportDialog.ReportViewerPart.GridView.AssertColumnValues("Age", 2, new String[] { "25" },
                    $"Fail: Not getting expected values under 'Age' column on report drill down dialog which is opened after clicking on intersection " +
                    $"marker with text as '5.5'.");

                //Close report drill down dialog.
                drillReportDialog.Close();

                //Wait until the report drill down dialog gets close.
                FrameworkUnitTestAssertion.Assert(
                    drillReportDialog.IsDialogClosed(),
                    "Fail: Report drill down dialog does not get closed after click on close button");

                // Waits for the chart part to settle after the dialog closes, before the next
                // marker is clicked. The assertion just above already confirmed the dialog had
                // closed.
                multiTypeChartandGridChartReportViewer.WaitUntilSpinnerGone();
                // The second drill starts from the marker reading '5.9'.
                multiTypeChartandGridChartReportViewer.ReportViewer.ChartView.Areas.
                    ClickOnIntersectionMarkerViaText("5.9");
                // A new dialog object for the second drill.
                drillReportDialog = new DrillReportDialog(testPage);
                // Sets the new dialog's viewer to grid mode.
                drillReportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;

                // Checks that the grid loaded in the second dialog.
                FrameworkUnitTestAssertion.Assert(drillReportDialog.ReportViewerPart.GridView.IsViewLoaded(),
                    "Fail: Grid view is not loaded on report drill down dialog which is opened after clicking on intersection marker with text as '5.9'.");
                // Header for the point reading '5.9'. A minimum age of 27 and a maximum of 30 mean
                // more than one row lies behind it.
                drillReportDialog.ReportViewerPart.GridView.AssertGroupingRowHeader(
                    new String[] { "Blake Average(Height): 5.9,Minimum(Age): 27.0,Max(Age): 30" },
                    $"Fail: Not getting expected group header on report drill down dialog which is opened after" +
                    $" clicking on intersection marker with text as '5.9'.");
                // Two 'Is Married' values, 'True' and 'False', are expected for the two rows
                // behind this point.
                drillReportDialog.ReportViewerPart.GridView.AssertColumnValues("Is Married", 3,
                    new String[] { "True", "False" },
                    $"Fail: Not getting expected values under 'Is Married' column on report drill down dialog which" +
                    $" is opened after clicking on intersection marker with text as '5.9'.");
            });
        }


        /// <summary>
        /// Checks how selecting a row in a parent grid feeds a child area chart. One pair of parts
        /// selects the first row automatically, and the other waits for the user to select a row.
        /// The child is also switched between chart and grid view to check that the selection
        /// carries over.
        /// </summary>
        [Test]
        public void SelectionBusTest()
        {
            // Every part below comes from this driver's page. No state is shared with the other
            // tests.
            WebTestRunner.RunTest((driver) =>
            {
                // Uses a third page, which holds two parent grids and their child charts.
                HomePage testPage = new HomePage(driver,
                    folderId: "201a7c17-7580-11ea-ab43-0c9d9266b5e4",
                    pageName: "SelectionBusTestPage");

                // Ten-second spinner wait before the four lookups.
                testPage.WaitForPortalSpinner(TimeSpan.FromSeconds(10));

                // Parent grid that selects its first row automatically.
                ReportViewerPart reportViewerWithAutoSelect =
                    testPage.
                    GetComponentByID<ReportViewerPart>("29c193f9-d1c9-47a5-947b-367e2d8b8792");

                // Child of the auto-select parent. Its content depends on the parent's selected
                // row.
                ReportViewerPart childreportViewerForAutoSelect =
                    testPage.
                    GetComponentByID<ReportViewerPart>("9f7a5897-5625-413f-8dee-873179a62065");

                // Parent grid that does not select a row on its own.
                ReportViewerPart reportViewerWithAutoSelectFalse =
                    testPage.
                    GetComponentByID<ReportViewerPart>("32107ba4-4def-4291-95c6-bf2979f00f1a");

                // Child of the non-auto-select parent. It should show no data until a row is
                // chosen.
                ReportViewerPart childreportViewerForAutoSelectFalse =
                    testPage.
                    GetComponentByID<ReportViewerPart>("96b6f976-76ce-492c-86a6-e4ac01928253");

                // Parents are read as grids, so they are put in grid mode.
                reportViewerWithAutoSelect.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                // The second parent is also set to grid mode.
                reportViewerWithAutoSelectFalse.ReportViewer.ReportViewMode = ReportViewMode.Grid;

                // Children are put in chart mode. The chart type is set later, just before each
                // Areas chart is read.
                childreportViewerForAutoSelect.ReportViewer.ReportViewMode = ReportViewMode.Charts;
                // The second child is also set to chart mode.
                childreportViewerForAutoSelectFalse.ReportViewer.ReportViewMode = ReportViewMode.Charts;

                // Assert report viewers are loaded.
                FrameworkUnitTestAssertion.Assert(reportViewerWithAutoSelect.ReportViewer.GridView.IsViewLoaded(),
                    "Fail: reportViewerWithAutoSelect does not loaded on the page. ");

                // Checks that the second parent's grid loaded.
                FrameworkUnitTestAssertion.Assert(reportViewerWithAutoSelectFalse.ReportViewer.GridView.IsViewLoaded(),
                    "Fail: reportViewerWithAutoSelectFalse does not loaded on the page. ");

                // Checks that the first child's chart view loaded.
                FrameworkUnitTestAssertion.Assert(childreportViewerForAutoSelect.ReportViewer.ChartView.IsViewLoaded(),
                    "Fail: ChildreportViewerForAutoSelect does not loaded on the page. ");

                // Checks that the second child's chart view loaded.
                FrameworkUnitTestAssertion.Assert(childreportViewerForAutoSelectFalse.ReportViewer.ChartView.IsViewLoaded(),
                    "Fail: ChildreportViewerForAutoSelectFalse does not loaded on the page. ");

                //Assert 'AutoSelect' functionality i.e when report viewer is loaded, first row is auto selected.
                FrameworkUnitTestAssertion.Assert(reportViewerWithAutoSelect.ReportViewer.GridView.HasRowSelected("0"),
                    "Fail: First row is not selected by default even after keeping 'Auto Select First Row' as true.");

                //Change charts type to 'Areas'.
                childreportViewerForAutoSelect.ReportViewer.ChartView.Type = ChartTypes.Areas;

                //Assert selection bus by 'autoSelectFirstRow' property such that when reportViewerWithAutoSelect is loaded, its first row get selected.
                FrameworkUnitTestAssertion.Assert(childreportViewerForAutoSelect.ReportViewer.ChartView.Areas.AreaChart.HasAxisLabel("5.500000000 1"),
                    "Fail: '5.500000000 1' axis label is not displayed on ChildreportViewerForAutoSelect after first row is selected on reportViewerWithAutoSelect .");

                //Assert selection bus by selecting row of 'reportViewerWithAutoSelect'.
                reportViewerWithAutoSelect.ReportViewer.GridView.SelectRowByIndex(4);
                // Waits for the child to reload after the parent's selection changes. The messages
                // treat index 4 as the fifth row, so row indexes here count from zero.
                childreportViewerForAutoSelect.WaitUntilSpinnerGone();

                // The child's label changes with the selected parent row. Here the label text is
                // the value with nine decimals followed by a count.
                FrameworkUnitTestAssertion.Assert(childreportViewerForAutoSelect.ReportViewer.ChartView.Areas.AreaChart.HasAxisLabel("5.800000000 1"),
                    "Fail: '5.800000000 1' axis label is not displayed on ChildreportViewerForAutoSelect after fifth row is selected on reportViewerWithAutoSelect .");
                // Two markers, each reading '1', are expected for the fifth row.
                childreportViewerForAutoSelect.ReportViewer.ChartView.Areas.AssertIntersectionMarkerTexts(
                    new String[] {
                        "1",
                        "1" },
                    "Fail: Not getting correct intersection marker on ChildreportViewerForAutoSelect after selecting fifth row on reportViewerWithAutoSelect.");

                // Switches the child to grid view through the shared helper. The page model's mode
                // is then set again below before GridView is used.
                CommonReportViewTest.SwitchViewMode(ReportViewMode.Grid, childreportViewerForAutoSelect);

                //Assert selection bus by switching mode of 'ChildreportViewerForAutoSelect' from 'Charts' to 'Grid'.
                childreportViewerForAutoSelect.WaitUntilSpinnerGone();
                // Sets the page model to grid mode so that GridView is read from the child.
                childreportViewerForAutoSelect.ReportViewer.ReportViewMode = ReportViewMode.Grid;

                // Checks that the child is now shown as a grid.
                FrameworkUnitTestAssertion.Assert(childreportViewerForAutoSelect.ReportViewer.GridView.IsViewLoaded(),
                    "Fail: ChildreportViewerForAutoSelect is not loaded with grid view after switching mode from charts view.");

                // In grid view the child shows the same selection as two group headers.
                childreportViewerForAutoSelect.ReportViewer.GridView.AssertGroupingRowHeader(new String[] { "5.800000000", "6.000000000" },
                    "Fail: Not getting expected group header on grid view of ChildreportViewerForAutoSelect.");

                //Assert selection bus by selecting row of 'reportViewerWithAutoSelect',it should update report viewer chart view from switched mode.
                reportViewerWithAutoSelect.ReportViewer.GridView.SelectRowByIndex(1);

                // The child is expected to follow the new parent selection even while it is in
                // grid view.
                childreportViewerForAutoSelect.WaitUntilSpinnerGone();
                // With the second row selected, a single 'Age' value of '22' is expected.
                childreportViewerForAutoSelect.ReportViewer.GridView.AssertColumnValues(
                    "Age", 2, new String[] { "22" },
                    "Fail: Not getting expected values under 'Age' column on grid view of ChildreportViewerForAutoSelect after selecting second row on reportViewerWithAutoSelect.");

                //Assert by switching mode from grid to charts view.
                CommonReportViewTest.SwitchViewMode(ReportViewMode.Charts, childreportViewerForAutoSelect);
                // Waits for the switch back to charts to finish.
                childreportViewerForAutoSelect.WaitUntilSpinnerGone();
                // Sets the page model back to chart mode before the chart type is set.
                childreportViewerForAutoSelect.ReportViewer.ReportViewMode = ReportViewMode.Charts;
                // The chart type is set again after the switch, before the Areas view is read.
                childreportViewerForAutoSelect.ReportViewer.ChartView.Type = ChartTypes.Areas;

                // Checks that the Areas view loaded again after the switch.
                FrameworkUnitTestAssertion.Assert(childreportViewerForAutoSelect.ReportViewer.ChartView.Areas.IsViewLoaded(),
                    "Fail: ChildreportViewerForAutoSelect is not loaded with Area Chart view after switching mode from grid view.");

                // The chart now reflects the second-row selection made while the child was in grid
                // view.
                FrameworkUnitTestAssertion.Assert(childreportViewerForAutoSelect.ReportViewer.ChartView.Areas.AreaChart.HasAxisLabel("6.200000000 1"),
                    "Fail: '6.200000000 1' axis label is not displayed on ChildreportViewerForAutoSelect after selecting second row on reportViewerWithAutoSelect.");
                // One marker, reading '1', is expected for the second row.
                childreportViewerForAutoSelect.ReportViewer.ChartView.Areas.AssertIntersectionMarkerTexts(
                    new String[] { "1" },
                    "Fail: Not getting correct intersection marker on ChildreportViewerForAutoSelect after selecting second row on reportViewerWithAutoSelect.");

                //Assert that by sending value as false to 'autoSelectFirstRow' propertey such that chart should not render until and unless row is not selected by user.
                FrameworkUnitTestAssertion.Assert(reportViewerWithAutoSelectFalse.ReportViewer.GridView.HasRowSelected("0") == false,
                    "Fail: First row of report viewer is default selected even after keeping 'Auto Select First Row' as false.");
                // With no parent row selected, the child is expected to show its no-data message
                // within five seconds.
                FrameworkUnitTestAssertion.Assert(childreportViewerForAutoSelectFalse.ReportViewer.ChartView.HasNoDataWithWait(5), "Fail: 'No data to display' message is not shown on charts view when no row is selected on the parent report viewer");
                // Selects the third row, index 2, so the child has data to draw.
                reportViewerWithAutoSelectFalse.ReportViewer.GridView.SelectRowByIndex(2);
                // Checks that the third row is now selected.
                FrameworkUnitTestAssertion.Assert(reportViewerWithAutoSelectFalse.ReportViewer.GridView.HasRowSelected("2"),
                    "Fail: Third row is not selected after clicking on it on reportViewerWithAutoSelectFalse.");
                // The chart type is set only after the child has reloaded from the new selection.
                childreportViewerForAutoSelectFalse.WaitUntilSpinnerGone();
                // Sets the second child's chart type to Areas.
                childreportViewerForAutoSelectFalse.ReportViewer.ChartView.Type = ChartTypes.Areas;
                // The expected label pairs a height with an age of 30 for the third row.
                FrameworkUnitTestAssertion.Assert(childreportViewerForAutoSelectFalse.ReportViewer.ChartView.Areas.AreaChart.HasAxisLabel("5.100000000 30"),
                    "Fail: '5.100000000 30' axis label is not displayed on ChildreportViewerForAutoSelectFalse after selecting third row on reportViewerWithAutoSelectFalse .");
                // Two markers, each reading '30', are expected for the third row.
                childreportViewerForAutoSelectFalse.ReportViewer.ChartView.Areas.AssertIntersectionMarkerTexts(
                    new String[] {
                        "30",
                        "30" },
                    "Fail: Not getting correct intersection marker on ChildreportViewerForAutoSelectFalse after selecting third row on reportViewerWithAutoSelectFalse .");
            });
        }
    }
}
