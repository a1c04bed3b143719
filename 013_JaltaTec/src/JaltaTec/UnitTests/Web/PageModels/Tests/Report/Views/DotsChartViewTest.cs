/*
 * Browser tests for the Dots chart type of report viewer components on pages of one test app,
 * driven through page-model objects and a remote web driver. Each test runs inside
 * WebTestRunner.RunTest and opens a HomePage for an app ID and a page name. It then waits for the
 * portal spinner and fetches ReportViewerPart components by ID. It switches them to charts mode
 * and the Dots type and checks axis labels, intersection markers, colours, titles and buttons.
 * Clicking a marker or the Show Data button opens a DrillReportDialog, which the test wraps after
 * the click, switches to grid mode, checks and closes before it touches the chart again. The tests
 * share only the ID constants and build their own page-model objects from the driver each run
 * hands them.
 */
using System;
using TorveNor.Utilities.FrameworkUnitTests;
using JaltaTec.UnitTests.Web.PageModels.Action;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.Report;
using JaltaTec.UnitTests.Web.PageModels.Report.Views;
using NUnit.Framework;
using OpenQA.Selenium.Remote;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Report.Views
{
    /// <summary>
    /// Category names the framework attribute attaches to every test in this fixture; the three
    /// strings are the only grouping data given here.
    /// </summary>
    [ FrameworkUnitTestCategory(new string[] { "Page Controls", "Page Reports", "Charts" }) ]
    [TestFixtureAttribute]
    public class DotsChartViewTest : BaseUnitTest
    {
        // Page opened by the label, drill-down and basic-property tests; the multi-series and
        // selection tests pass their page names inline instead.
        private const string PAGE_NAME_1 = "BasicPropertyTestPage";
        // Application ID passed as the second HomePage argument in all four tests, so every page
        // opened here belongs to the same app.
        private const string TEST_QUARANTINED_APP = "b4b3c705-7a66-11ea-ab47-0c9d9266b5e4";
        // Component IDs of four report viewers on the basic property page, one per label setting
        // the constant names give. BasicPropertyTest uses all four and DrillDownTest uses the
        // first three. Each is passed to GetComponentByID<ReportViewerPart> and must match the
        // component IDs on that page.
        private const string CHART_WITH_LABEL_AS_NAME = "6c51ee58-8635-4ccd-8cb5-74287585553d";
        private const string CHART_WITH_LABEL_AS_NONE = "2112a1cf-c4db-445f-a725-ae6d5efdf5b3";
        private const string CHART_WITH_LABEL_AS_VALUE = "50a55ad2-fa45-497e-a12f-6b0269e866d5";
        private const string CHART_WITH_LABEL_AS_NAME_AND_VALUE = "4899def6-d3ec-4200-b63b-bb359a7eb49f";
        // Component on the page opened by MultipleSeriesTest; its dots chart is expected to show
        // 12 markers.
        private const string CHART_WITH_MULTI_SERIES = "30a472fb-ec94-4e15-84fd-bab8ebb92c57";
        // IDs of two viewer pairs on the selection page. The component from each CHART_ constant
        // is put in grid mode and used as the row source. The one from the matching GRID_ constant
        // is put in charts mode and checked for what it shows after a row is chosen.
        private const string CHART_WITH_AUTO_SELECT = "29c193f9-d1c9-47a5-947b-367e2d8b8792";
        private const string GRID_WITH_AUTO_SELECT = "9f7a5897-5625-413f-8dee-873179a62065";
        private const string CHART_WITH_AUTO_SELECT_FALSE = "32107ba4-4def-4291-95c6-bf2979f00f1a";
        private const string GRID_WITH_AUTO_SELECT_FALSE = "96b6f976-76ce-492c-86a6-e4ac01928253";

        // Checks labels, titles, Show Data button state, axis step, min, max and label-length
        // settings, and marker colours on four dots charts. All four are set up before any
        // assertion runs, so one page load covers every check.
        [TestAttribute]
        public void BasicPropertyTest()
        {
            // The delegate is the whole test body; RunTest supplies the RemoteWebDriver that the
            // page models use to find and click elements.
            WebTestRunner.RunTest(delegate (RemoteWebDriver driver)
            {
                HomePage homePage = new HomePage(driver, TEST_QUARANTINED_APP, PAGE_NAME_1);
                // Waits up to 10 seconds for the portal spinner so component lookups below do not
                // run against a page that is still loading.
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(10));
                ReportViewerPart chartWithLabelAsName = homePage.GetComponentByID<ReportViewerPart>(CHART_WITH_LABEL_AS_NAME);
                // Mode is set before Type for each viewer because Type is reached through
                // ChartView, which the next assertions read only in charts mode.
                chartWithLabelAsName.ReportViewer.ReportViewMode = ReportViewMode.Charts;
                chartWithLabelAsName.ReportViewer.ChartView.Type = ChartTypes.Dots;

                ReportViewerPart chartWithLabelAsNone = homePage.GetComponentByID<ReportViewerPart>(CHART_WITH_LABEL_AS_NONE);
                chartWithLabelAsNone.ReportViewer.ReportViewMode = ReportViewMode.Charts;
                chartWithLabelAsNone.ReportViewer.ChartView.Type = ChartTypes.Dots;

                ReportViewerPart chartWithLabelAsValue = homePage.GetComponentByID<ReportViewerPart>(CHART_WITH_LABEL_AS_VALUE);
                chartWithLabelAsValue.ReportViewer.ReportViewMode = ReportViewMode.Charts;
                chartWithLabelAsValue.ReportViewer.ChartView.Type = ChartTypes.Dots;

                ReportViewerPart chartWithLabelAsNameAndValue = homePage.GetComponentByID<ReportViewerPart>(CHART_WITH_LABEL_AS_NAME_AND_VALUE);
                chartWithLabelAsNameAndValue.ReportViewer.ReportViewMode = ReportViewMode.Charts;
                chartWithLabelAsNameAndValue.ReportViewer.ChartView.Type = ChartTypes.Dots;

                // View-loaded checks come first, so a viewer that never rendered fails here with a
                // clear message rather than on a label lookup.
                FrameworkUnitTestAssertion.Assert(chartWithLabelAsName.ReportViewer.ChartView.IsViewLoaded(), "Fail: Chart view is not loaded as default view on report viewer when passed 'Charts' to its default view property.");
                FrameworkUnitTestAssertion.Assert(chartWithLabelAsValue.ReportViewer.ChartView.IsViewLoaded(), "Fail: Chart view is not loaded as default view on report viewer when passed 'Use Designer Setting' to its default view property and on designer charts is set as default view.");
                FrameworkUnitTestAssertion.Assert(chartWithLabelAsNone.ReportViewer.ChartView.Dots.IsTypeViewLoaded(), "Fail: Dots Chart view is not loaded as default view on report viewer when no other charts type is present on report..");
                FrameworkUnitTestAssertion.Assert(chartWithLabelAsName.ReportViewer.ChartView.Dots.DotChart.HasAxisLabel("Alden"), "Fail: 'Brenna' axis label is not displayed on chartWithLabelAsName.");
                // Label count is asserted through the chart object's own helper, which takes the
                // expected count (6) and the failure message instead of returning a bool.
                chartWithLabelAsNone.ReportViewer.ChartView.Dots.DotChart.AsssertAxisLabelCount(6, "Fail: Not getting expected axis label count on chartWithLabelAsNone.");
                FrameworkUnitTestAssertion.Assert(chartWithLabelAsValue.ReportViewer.ChartView.Dots.DotChart.HasAxisLabel("1"), "Fail: '1' axis label is not displayed on chartWithLabelAsValue.");
                FrameworkUnitTestAssertion.Assert(chartWithLabelAsNameAndValue.ReportViewer.ChartView.Dots.DotChart.HasAxisLabel("5…00 1"), "Fail: '5…00 1' axis label is not displayed on chartWithLabelAsNameAndValue.");
                FrameworkUnitTestAssertion.Assert(chartWithLabelAsNone.ReportViewer.ChartView.Dots.DotChart.IsTitleDisplayed, "Fail: Title is not displayed on chartWithLabelAsNone report viewer when passed value as true to its 'Show Title' property.");
                // Negated check: this viewer is expected to render without a title, the opposite
                // of the viewer checked on the line above.
                FrameworkUnitTestAssertion.Assert(!chartWithLabelAsNameAndValue.ReportViewer.ChartView.Dots.DotChart.IsTitleDisplayed, "Fail: Title is displayed on chartWithLabelAsNone report viewer when passed value as false to its 'Show Title' property.");
                string actualTitle = chartWithLabelAsValue.ReportViewer.ChartView.Dots.DotChart.Title;
                // Title text is read once and compared exactly, so any spacing or case change in
                // the rendered title fails the test; the message includes the actual text for
                // diagnosis.
                FrameworkUnitTestAssertion.Assert(actualTitle == "Age X Count", "Fail: Given title is not displayed on chartWithLabelAsValue report viewer, expected 'Age X Count' but getting '" + actualTitle + "'.");
                FrameworkUnitTestAssertion.Assert(chartWithLabelAsName.ReportViewer.ChartView.Dots.DotChart.IsShowDataButtonDisplayed, "Fail: 'Show Data' button is not displayed on chartWithLabelAsName report viewer when passed value as true to its 'Show data button' property.");
                FrameworkUnitTestAssertion.Assert(chartWithLabelAsNameAndValue.ReportViewer.ChartView.Dots.DotChart.IsShowDataButtonHidden, "Fail: 'Show Data' button is displayed on chartWithLabelAsNameAndValue report viewer when passed value as false to its 'Show data button' property.");
                // Clicking Show Data opens a drill dialog. The DrillReportDialog is created only
                // after the click and bound to homePage, then switched to grid mode before its
                // group headers are compared.
                chartWithLabelAsName.ReportViewer.ChartView.Dots.DotChart.ClickOnShowDataButton();
                DrillReportDialog drillDialog = new DrillReportDialog(homePage);
                drillDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;
                FrameworkUnitTestAssertion.Assert(drillDialog.ReportViewerPart.GridView.IsViewLoaded(), "Fail: Grid view is not loaded on report drill down dialog which is opened after clicking on 'Show Data' button.");
                drillDialog.ReportViewerPart.GridView.AssertGroupingRowHeader(new string[] { "Alden", "Brenna", "Corwin", "Delphine" }, "Fail: Not getting expected group header on report drill down dialog which is opened after clicking on 'Show Data' button.");
                // Closing the dialog before the next assertions keeps it from covering the chart
                // that the following label checks read.
                drillDialog.Close();

                // Threshold checks for the name-labelled chart. The first group label stays, the
                // second is absent, and an "Other" label appears. This leaves two markers reading
                // "2" and "1", as the messages tie to an Over X Value of 1.
                FrameworkUnitTestAssertion.Assert(chartWithLabelAsName.ReportViewer.ChartView.Dots.DotChart.HasAxisLabel("Alden"), "Fail: '' axis label is not displayed on chartWithLabelAsName.");
                FrameworkUnitTestAssertion.Assert(!chartWithLabelAsName.ReportViewer.ChartView.Dots.DotChart.HasAxisLabel("Brenna"), "Fail: 'Alden' axis label is  displayed on chartWithLabelAsName when 'Over X Value' is set to 1.");
                FrameworkUnitTestAssertion.Assert(chartWithLabelAsName.ReportViewer.ChartView.Dots.DotChart.HasAxisLabel("Other"), "Fail: 'Other' axis label is not displayed on chartWithLabelAsName when 'Over X Value' is set to 1.");
                chartWithLabelAsName.ReportViewer.ChartView.Dots.AssertIntersectionMarkerTexts(new string[] { "2", "1" }, "Fail: Not getting correct intersection marker when 'Over X Value' is set to 1.");

                // Step of 0.4 traced: labels fall on 0.4, 0.8, 1.2, 1.6, 2.0, 2.4, 2.8. So 0.4,
                // 0.8 and 2.4 must be present and 0.6 must not. 3.2 would be the next step but
                // lies past the maximum of 3 the message cites, so it must also be absent.
                FrameworkUnitTestAssertion.Assert(chartWithLabelAsValue.ReportViewer.ChartView.Dots.DotChart.HasAxisLabel("0.4"), "Fail: '0.4' axis label is not displayed on chartWithLabelAsValue, when step value is set to 0.4");
                // Absence checks in this block pass a second argument of 2 to HasAxisLabel, while
                // presence checks use the one-argument form.
                FrameworkUnitTestAssertion.Assert(!chartWithLabelAsValue.ReportViewer.ChartView.Dots.DotChart.HasAxisLabel("0.6", 2), "Fail: '0.6' axis label is displayed on chartWithLabelAsValue, when step value is set to 0.4");
                FrameworkUnitTestAssertion.Assert(chartWithLabelAsValue.ReportViewer.ChartView.Dots.DotChart.HasAxisLabel("0.8"), "Fail: '0.8' axis label is not displayed on chartWithLabelAsValue, when step value is set to 0.4");
                FrameworkUnitTestAssertion.Assert(chartWithLabelAsValue.ReportViewer.ChartView.Dots.DotChart.HasAxisLabel("2.4"), "Fail: '2.4' axis label is not displayed on chartWithLabelAsValue, when step value is set to 0.4");
                FrameworkUnitTestAssertion.Assert(!chartWithLabelAsValue.ReportViewer.ChartView.Dots.DotChart.HasAxisLabel("3.2", 2), "Fail: '3.2' axis label is displayed on chartWithLabelAsValue, when step value is set to 0.4 and max value is 3");

                // Minimum of 2.5: the axis must start at 2.5 and show 2.6, while 2.4 and 0, both
                // below the minimum, must not appear. A single marker reading "3" is expected.
                FrameworkUnitTestAssertion.Assert(chartWithLabelAsNone.ReportViewer.ChartView.Dots.DotChart.HasAxisLabel("2.5"), "Fail: '2.5' axis label is not displayed on chartWithLabelAsNone, when Min value is set to 2.5");
                FrameworkUnitTestAssertion.Assert(!chartWithLabelAsNone.ReportViewer.ChartView.Dots.DotChart.HasAxisLabel("2.4", 2), "Fail: '2.4' axis label is displayed on chartWithLabelAsNone, when Min value is set to 2.5");
                FrameworkUnitTestAssertion.Assert(chartWithLabelAsNone.ReportViewer.ChartView.Dots.DotChart.HasAxisLabel("2.6"), "Fail: '2.6' axis label is not displayed on chartWithLabelAsNone, when Min value is set to 2.5");
                FrameworkUnitTestAssertion.Assert(!chartWithLabelAsNone.ReportViewer.ChartView.Dots.DotChart.HasAxisLabel("0", 2), "Fail: '0' axis label is displayed on chartWithLabelAsNone, when Min value is set to 2.5");
                chartWithLabelAsNone.ReportViewer.ChartView.Dots.AssertIntersectionMarkerTexts(new string[] { "3" }, "Fail: Not getting correct intersection marker when Min value is set to 2.5");

                // Maximum of 4: labels 3 and 4 must be shown and 5 must not.
                FrameworkUnitTestAssertion.Assert(chartWithLabelAsNameAndValue.ReportViewer.ChartView.Dots.DotChart.HasAxisLabel("4"), "Fail: '4' axis label is not displayed on chartWithLabelAsNameAndValue, when Max value is set to 4");
                FrameworkUnitTestAssertion.Assert(chartWithLabelAsNameAndValue.ReportViewer.ChartView.Dots.DotChart.HasAxisLabel("3"), "Fail: '3' axis label is not displayed on chartWithLabelAsNameAndValue, when Max value is set to 4");
                FrameworkUnitTestAssertion.Assert(!chartWithLabelAsNameAndValue.ReportViewer.ChartView.Dots.DotChart.HasAxisLabel("5", 2), "Fail: '5' axis label is displayed on chartWithLabelAsNameAndValue, when Max value is set to 4");

                // Expected texts contain an ellipsis, matching the shortened labels the messages
                // tie to a maximum label length of 4. Five markers each reading "1" are expected
                // on this chart.
                FrameworkUnitTestAssertion.Assert(chartWithLabelAsNameAndValue.ReportViewer.ChartView.Dots.DotChart.HasAxisLabel("6…00 1"), "Fail: '6…00 1' axis label is not displayed on chartWithLabelAsNameAndValue, when maximum label length is set to 4");
                FrameworkUnitTestAssertion.Assert(chartWithLabelAsNameAndValue.ReportViewer.ChartView.Dots.DotChart.HasAxisLabel("5…00 1"), "Fail: '5…00 1' axis label is not displayed on chartWithLabelAsNameAndValue, when maximum label length is set to 4");
                chartWithLabelAsNameAndValue.ReportViewer.ChartView.Dots.AssertIntersectionMarkerTexts(new string[] { "1", "1", "1", "1", "1" }, "Fail: Not getting correct intersection marker when maximum label length is set to 4");

                // Colour is checked on the marker found by its text, "3". The expected value is
                // written as a CSS rgb() string, so the comparison is against the computed style
                // format.
                chartWithLabelAsNone.ReportViewer.ChartView.Dots.AssertAppliedColor("3", "rgb(255, 192, 0)", "Fail: Given color is not applied to the intersection chart dots of chartWithLabelAsNone");
                // With no colour configured, the marker reading "2" must carry
                // BaseChartsView.DEFAULT_COLOR_1.
                chartWithLabelAsName.ReportViewer.ChartView.Dots.AssertAppliedColor("2", BaseChartsView.DEFAULT_COLOR_1, "Fail: Default color is not applied to the intersection chart dots of chartWithLabelAsName when no color is given.");
            });
        }

        // Covers three ways a marker click leads on. A direct drill dialog opens, an action menu
        // offers a browse action that opens a dialog, or an action menu offers a go-to action that
        // re-renders the chart under a path with a Go Back button.
        [TestAttribute]
        public void DrillDownTest()
        {
            WebTestRunner.RunTest(delegate (RemoteWebDriver driver)
            {
                HomePage homePage = new HomePage(driver, TEST_QUARANTINED_APP, PAGE_NAME_1);
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(10));
                ReportViewerPart chartWithLabelAsName = homePage.GetComponentByID<ReportViewerPart>(CHART_WITH_LABEL_AS_NAME);
                chartWithLabelAsName.ReportViewer.ReportViewMode = ReportViewMode.Charts;
                chartWithLabelAsName.ReportViewer.ChartView.Type = ChartTypes.Dots;

                ReportViewerPart chartWithLabelAsNone = homePage.GetComponentByID<ReportViewerPart>(CHART_WITH_LABEL_AS_NONE);
                chartWithLabelAsNone.ReportViewer.ReportViewMode = ReportViewMode.Charts;
                chartWithLabelAsNone.ReportViewer.ChartView.Type = ChartTypes.Dots;

                ReportViewerPart chartWithLabelAsValue = homePage.GetComponentByID<ReportViewerPart>(CHART_WITH_LABEL_AS_VALUE);
                chartWithLabelAsValue.ReportViewer.ReportViewMode = ReportViewMode.Charts;
                chartWithLabelAsValue.ReportViewer.ChartView.Type = ChartTypes.Dots;

                // Before clicking, the test confirms the marker exists at the expected axis
                // position and carries text "1". A click by text then lands on a marker whose
                // location was just verified.
                FrameworkUnitTestAssertion.Assert(chartWithLabelAsName.ReportViewer.ChartView.Dots.IsTypeViewLoaded(), "Fail: Dots Chart view is not loaded as default view on report viewer when no other charts type is present on report.");
                FrameworkUnitTestAssertion.Assert(chartWithLabelAsName.ReportViewer.ChartView.Dots.HasIntersectionMarkerOnAxis("Alden", "1"), "Fail: Intersection marker is not displayed at (Brenna,2) on chartWithLabelAsName report viewer.");
                chartWithLabelAsName.ReportViewer.ChartView.Dots.AssertTextOfIntersectionMarker("Alden", "1", "1", "Fail: Text on intersection marker at (Brenna,2) is not matching on chartWithLabelAsName report viewer.");
                // With these two flags the click opens the drill dialog directly, since the next
                // step wraps a DrillReportDialog without going through a menu.
                chartWithLabelAsName.ReportViewer.ChartView.Dots.DotChart.ClickOnIntersectionMarkerViaText("1", true, false);
                DrillReportDialog drillDialog = new DrillReportDialog(homePage);
                drillDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;
                FrameworkUnitTestAssertion.Assert(drillDialog.ReportViewerPart.GridView.IsViewLoaded(), "Fail: Grid view is not loaded on report drill down dialog which is opened after clicking on intersection marker.");
                drillDialog.ReportViewerPart.GridView.AssertGroupingRowHeader(new string[] { "Alden" }, "Fail: Not getting expected group header on report drill down dialog which is opened after clicking on intersection marker.");
                // Column values are checked by header and a column index (here "Age" at 2), and
                // the drilled grid must hold exactly one row with 30.
                drillDialog.ReportViewerPart.GridView.AssertColumnValues("Age", 2, new string[] { "30" }, "Fail: Not getting expected values under 'Age' column on report drill down dialog which is opened after clicking on intersection marker.");
                drillDialog.Close();

                FrameworkUnitTestAssertion.Assert(chartWithLabelAsNone.ReportViewer.ChartView.Dots.HasIntersectionMarkerViaText("3"), "Fail: Intersection marker having text as '3' is not displayed at on chartWithLabelAsNone report viewer.");
                // With both flags true, clicking the "3" marker is expected to raise a ContextMenu
                // instead of a dialog. The menu is wrapped with the driver, not the page, and
                // waited on for up to 5 seconds.
                chartWithLabelAsNone.ReportViewer.ChartView.Dots.DotChart.ClickOnIntersectionMarkerViaText("3", true, true);
                ContextMenu actionMenu = new ContextMenu(driver);
                FrameworkUnitTestAssertion.Assert(actionMenu.IsVisibleWithWait(5), "Fail: Action menu is not displayed when clicked on intersection marker on chartWithLabelAsName whose report has multiple grouping.");
                FrameworkUnitTestAssertion.Assert(actionMenu.HasActionPresent("Browse False", 5), "Fail: 'Browse False' action is not present on action menu when clicked on intersection marker on chartWithLabelAsName whose report has multiple grouping.");
                // After choosing the action, the test waits for the menu's spinner to clear before
                // creating the next DrillReportDialog, so the wrapper finds the dialog the action
                // opened.
                actionMenu.ClickOnAction("Browse False");
                actionMenu.WaitUntilSpinnerGone();
                drillDialog = new DrillReportDialog(homePage);
                drillDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;
                FrameworkUnitTestAssertion.Assert(drillDialog.ReportViewerPart.GridView.IsViewLoaded(), "Fail: Grid view is not loaded on report drill down dialog which is opened after clicking on 'Browse False' action.");
                // The browsed grid groups first by the marital flag and then by age. The headers
                // carry the field name in brackets, and heights are compared as the grid formats
                // them, with nine decimals.
                drillDialog.ReportViewerPart.GridView.AssertGroupingRowHeader(new string[] { "False [Is Married]", "22 [Age]", "25 [Age]", "27 [Age]" }, "Fail: Not getting expected group header on report drill down dialog which is opened after clicking on 'Browse False' action.");
                drillDialog.ReportViewerPart.GridView.AssertColumnValues("Height", 1, new string[] { "6.200000000", "5.500000000", "6.000000000" }, "Fail: Not getting expected values under 'Height' column on report drill down dialog which is opened after clicking on 'Browse False' action.");
                drillDialog.Close();

                FrameworkUnitTestAssertion.Assert(chartWithLabelAsValue.ReportViewer.ChartView.Dots.HasIntersectionMarkerViaText("2"), "Fail: Bar tracker having text as '2' is not displayed at on chartWithLabelAsValue report viewer.");
                // With the flags false and true, clicking "2" again yields an action menu, this
                // time offering a go-to action rather than a browse action.
                chartWithLabelAsValue.ReportViewer.ChartView.Dots.DotChart.ClickOnIntersectionMarkerViaText("2", false, true);
                actionMenu = new ContextMenu(driver);
                FrameworkUnitTestAssertion.Assert(actionMenu.IsVisibleWithWait(5), "Fail: Action menu is not displayed when clicked on dot tracker on chartWithLabelAsValue whose report has multiple grouping.");
                FrameworkUnitTestAssertion.Assert(actionMenu.HasActionPresent("Go To 30", 5), "Fail: 'Go To 30' action is not present on action menu when clicked on intersection marker on chartWithLabelAsName whose report has multiple grouping.");
                // "Go To 30" navigates the same viewer instead of opening a dialog. The checks
                // after it expect the dots view still loaded, a Go Back button, the title kept,
                // and the path reading "30".
                actionMenu.ClickOnAction("Go To 30");
                actionMenu.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(chartWithLabelAsValue.ReportViewer.ChartView.Dots.IsTypeViewLoaded(), "Fail: Dots Chart view is not loaded after clicking on 'Go To 30' action.");
                FrameworkUnitTestAssertion.Assert(chartWithLabelAsValue.ReportViewer.ChartView.Dots.GoBackButtonDisplayed, "Fail: Go Back button is not displayed on dots chart view after clicking on 'Go To 30' action.");
                FrameworkUnitTestAssertion.Assert(chartWithLabelAsValue.ReportViewer.ChartView.Dots.DotChart.IsTitleDisplayed, "Fail: Title is not displayed on chartWithLabelAsValue report viewer when passed value as true to its 'Show Title' property after clicking on 'Go To 30' action.");
                chartWithLabelAsValue.ReportViewer.ChartView.Dots.AssertGoneToPath("30");
                chartWithLabelAsValue.ReportViewer.ChartView.Dots.AssertIntersectionMarkerTexts(new string[] { "2" }, "Fail: Not getting expected intersection marker text on dots chart view after clicking on 'Go To 30' action.");
                // This click goes through the Dots view's one-argument overload, not DotChart's,
                // and opens a drill dialog for the navigated chart.
                chartWithLabelAsValue.ReportViewer.ChartView.Dots.ClickOnIntersectionMarkerViaText("2");
                drillDialog = new DrillReportDialog(homePage);
                drillDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;
                FrameworkUnitTestAssertion.Assert(drillDialog.ReportViewerPart.GridView.IsViewLoaded(), "Fail: Grid view is not loaded on report drill down dialog which is opened after clicking on intersection marker.");
                drillDialog.ReportViewerPart.GridView.AssertGroupingRowHeader(new string[] { "30 [Age]", "True [Is Married]" }, "Fail: Not getting expected group header on report drill down dialog which is opened after clicking on intersection marker.");
                drillDialog.ReportViewerPart.GridView.AssertColumnValues("First Name", 0, new string[] { "Alden", "Brenna" }, "Fail: Not getting expected values under 'First Name' column on report drill down dialog which is opened after clicking on intersection marker.");
                drillDialog.Close();

                // GoBack leaves the navigated path. The spinner wait reuses the action menu's page
                // model and is followed by a check that the dots view is loaded again.
                chartWithLabelAsValue.ReportViewer.ChartView.Dots.GoBack();
                actionMenu.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(chartWithLabelAsValue.ReportViewer.ChartView.Dots.IsTypeViewLoaded(), "Fail: Dots Chart view is not loaded after navigating back to charts from 'Go To 30' action .");
            });
        }

        // Multi-series dots chart on its own page: it checks the marker count, marker texts,
        // per-series default colours, marker placement on the x axis, and the drill dialog two
        // markers open.
        [TestAttribute]
        public void MultipleSeriesTest()
        {
            WebTestRunner.RunTest(delegate (RemoteWebDriver driver)
            {
                HomePage homePage = new HomePage(driver, TEST_QUARANTINED_APP, "MultiSeriesTestPage");
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(10));
                ReportViewerPart chartWithMutliSeriesDots = homePage.GetComponentByID<ReportViewerPart>(CHART_WITH_MULTI_SERIES);
                chartWithMutliSeriesDots.ReportViewer.ReportViewMode = ReportViewMode.Charts;
                chartWithMutliSeriesDots.ReportViewer.ChartView.Type = ChartTypes.Dots;
                FrameworkUnitTestAssertion.Assert(chartWithMutliSeriesDots.ReportViewer.ChartView.Dots.IsTypeViewLoaded(), "Fail: Dots Chart view is not loaded as default view on report viewer when no other charts type is present on report.");
                int totalIntersectionMarkers = chartWithMutliSeriesDots.ReportViewer.ChartView.Dots.TotalIntersectionMarkers;
                // 12 markers traced from the texts below: four x-axis groups times three series.
                // The series are ages 22, 25, 27, 30, heights 6.2, 5.5, 5.9, 5.1, and counts 1, 1,
                // 2, 1.
                FrameworkUnitTestAssertion.Assert(totalIntersectionMarkers == 12, $"Fail: Not getting expected numbers of intersection markers on report viewer having dots chart with multiple series, expected '12' but getting '{totalIntersectionMarkers}'.");
                chartWithMutliSeriesDots.ReportViewer.ChartView.Dots.AssertIntersectionMarkerTexts(new string[] { "22", "25", "27", "30", "6.2", "5.5", "5.9", "5.1", "1", "1", "2", "1" }, "Not getting expected intersection marker texts on report viewer having dots chart with multiple series.");
                // Default colours follow the series. Both age markers checked (30 and 22) expect
                // DEFAULT_COLOR_3, the height marker 5.1 expects DEFAULT_COLOR_4, and count marker
                // 1 expects DEFAULT_COLOR_1.
                chartWithMutliSeriesDots.ReportViewer.ChartView.Dots.AssertAppliedColor("1", BaseChartsView.DEFAULT_COLOR_1, "Fail: Default color is not applied on intersection marker with text as '1' on report viewer having Dots chart with multiple series.");
                chartWithMutliSeriesDots.ReportViewer.ChartView.Dots.AssertAppliedColor("5.1", BaseChartsView.DEFAULT_COLOR_4, "Fail: Default color is not applied on intersection marker with text as '5.1' on report viewer having Dots chart with multiple series.");
                chartWithMutliSeriesDots.ReportViewer.ChartView.Dots.AssertAppliedColor("30", BaseChartsView.DEFAULT_COLOR_3, "Fail: Default color is not applied on intersection marker with text as '30' on report viewer having Dots chart with multiple series.");
                chartWithMutliSeriesDots.ReportViewer.ChartView.Dots.AssertAppliedColor("22", BaseChartsView.DEFAULT_COLOR_3, "Fail: Default color is not applied on intersection marker with text as '22' on report viewer having Dots chart with multiple series.");
                // Placement checks pair an x-axis label with a marker text. The same group label
                // appears with both a height (5.5) and an age (25), showing that series share one
                // x position.
                chartWithMutliSeriesDots.ReportViewer.ChartView.Dots.DotChart.AssertIntersectionMarkerOnX_Axis("Delphine", "1");
                chartWithMutliSeriesDots.ReportViewer.ChartView.Dots.DotChart.AssertIntersectionMarkerOnX_Axis("Corwin", "5.5");
                chartWithMutliSeriesDots.ReportViewer.ChartView.Dots.DotChart.AssertIntersectionMarkerOnX_Axis("Corwin", "25");
                chartWithMutliSeriesDots.ReportViewer.ChartView.Dots.DotChart.ClickOnIntersectionMarkerViaText("5.5");
                DrillReportDialog drillDialog = new DrillReportDialog(homePage);
                drillDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;
                FrameworkUnitTestAssertion.Assert(drillDialog.ReportViewerPart.GridView.IsViewLoaded(), "Fail: Grid view is not loaded on report drill down dialog which is opened after clicking on intersection marker with text as '5.5'.");
                // The drilled header joins the group label with each series aggregate and its
                // value, comma-separated, so it depends on the series' aggregate names and
                // formatting.
                drillDialog.ReportViewerPart.GridView.AssertGroupingRowHeader(new string[] { "Corwin Average(Height): 5.5,Minimum(Age): 25" }, "Fail: Not getting expected group header on report drill down dialog which is opened after clicking on intersection marker with text as '5.5'.");
                drillDialog.ReportViewerPart.GridView.AssertColumnValues("Age", 2, new string[] { "25" }, "Fail: Not getting expected values under 'Age' column on report drill down dialog which is opened after clicking on intersection marker with text as '5.5'.");
                drillDialog.Close();
                // Confirms the dialog really closed before the chart is clicked again; the next
                // click would otherwise hit the dialog overlay.
                FrameworkUnitTestAssertion.Assert(drillDialog.IsDialogClosed(), "Fail: Report drill down dialog does not get closed after click on close button");

                // Waits for the chart part's spinner after the dialog closes so the next marker
                // click reaches a settled chart.
                chartWithMutliSeriesDots.WaitUntilSpinnerGone();
                chartWithMutliSeriesDots.ReportViewer.ChartView.Dots.DotChart.ClickOnIntersectionMarkerViaText("2");
                drillDialog = new DrillReportDialog(homePage);
                drillDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;
                FrameworkUnitTestAssertion.Assert(drillDialog.ReportViewerPart.GridView.IsViewLoaded(), "Fail: Grid view is not loaded on report drill down dialog which is opened after clicking on intersection marker with text as '2'.");
                drillDialog.ReportViewerPart.GridView.AssertGroupingRowHeader(new string[] { "Brenna Average(Height): 5.9,Minimum(Age): 27" }, "Fail: Not getting expected group header on report drill down dialog which is opened after clicking on intersection marker with text as '2'.");
                // The count marker "2" drills into a group of two rows, so the marital-flag column
                // must list both values, True then False.
                drillDialog.ReportViewerPart.GridView.AssertColumnValues("Is Married", 3, new string[] { "True", "False" }, "Fail: Not getting expected values under 'Is Married' column on report drill down dialog which is opened after clicking on intersection marker with text as '2'.");
            });
        }

        // Selection between viewers. Choosing a row in a grid-mode source viewer changes what its
        // paired chart viewer shows. One pair auto-selects the first row; the other starts with no
        // selection and shows a no-data message until a row is clicked.
        [TestAttribute]
        public void SelectionBusTest()
        {
            WebTestRunner.RunTest(delegate (RemoteWebDriver driver)
            {
                HomePage homePage = new HomePage(driver, TEST_QUARANTINED_APP, "SelectionBusTestPage");
                // Uses the spinner wait's default timeout, unlike the 10-second waits in the other
                // tests.
                homePage.WaitForPortalSpinner();
                ReportViewerPart reportViewerWithAutoSelect = homePage.GetComponentByID<ReportViewerPart>(CHART_WITH_AUTO_SELECT);
                ReportViewerPart chartREportViewerWithAutoSelect = homePage.GetComponentByID<ReportViewerPart>(GRID_WITH_AUTO_SELECT);
                ReportViewerPart reportViewerWithAutoSelectFalse = homePage.GetComponentByID<ReportViewerPart>(CHART_WITH_AUTO_SELECT_FALSE);
                ReportViewerPart chartREportViewerWithAutoSelectFalse = homePage.GetComponentByID<ReportViewerPart>(GRID_WITH_AUTO_SELECT_FALSE);
                // Sources go to grid mode so rows can be selected; targets go to charts mode. The
                // Dots type is set later, once each target has data.
                reportViewerWithAutoSelect.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                reportViewerWithAutoSelectFalse.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                chartREportViewerWithAutoSelect.ReportViewer.ReportViewMode = ReportViewMode.Charts;
                chartREportViewerWithAutoSelectFalse.ReportViewer.ReportViewMode = ReportViewMode.Charts;

                FrameworkUnitTestAssertion.Assert(reportViewerWithAutoSelect.ReportViewer.GridView.IsViewLoaded(), "Fail: reportViewerWithAutoSelect does not loaded on the page. ");
                FrameworkUnitTestAssertion.Assert(reportViewerWithAutoSelectFalse.ReportViewer.GridView.IsViewLoaded(), "Fail: reportViewerWithAutoSelectFalse does not loaded on the page. ");
                FrameworkUnitTestAssertion.Assert(chartREportViewerWithAutoSelect.ReportViewer.ChartView.IsViewLoaded(), "Fail: ChildreportViewerForAutoSelect does not loaded on the page. ");
                FrameworkUnitTestAssertion.Assert(chartREportViewerWithAutoSelectFalse.ReportViewer.ChartView.IsViewLoaded(), "Fail: ChildreportViewerForAutoSelectFalse does not loaded on the page. ");

                // Row indices are zero-based: HasRowSelected("0") is the first row and
                // SelectRowByIndex(3) the fourth, as the messages state.
                FrameworkUnitTestAssertion.Assert(reportViewerWithAutoSelect.ReportViewer.GridView.HasRowSelected("0"), "Fail: First row is not selected by default even after keeping 'Auto Select First Row' as true.");
                chartREportViewerWithAutoSelect.ReportViewer.ChartView.Type = ChartTypes.Dots;
                // The target's axis label pairs the selected row's height, with nine decimals,
                // with a count. After selecting the fourth row the label changes from the first
                // row's height to 5.100000000.
                FrameworkUnitTestAssertion.Assert(chartREportViewerWithAutoSelect.ReportViewer.ChartView.Dots.DotChart.HasAxisLabel("5.500000000 1"), "Fail: '5.500000000 1' axis label is not displayed on ChildreportViewerForAutoSelect after first row is selected on reportViewerWithAutoSelect .");
                reportViewerWithAutoSelect.ReportViewer.GridView.SelectRowByIndex(3);
                // Waits for the target's spinner after each selection, since the target reloads
                // its data in response and reading earlier would see the old chart.
                chartREportViewerWithAutoSelect.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(chartREportViewerWithAutoSelect.ReportViewer.ChartView.Dots.DotChart.HasAxisLabel("5.100000000 1"), "Fail: '5.100000000 1' axis label is not displayed on ChildreportViewerForAutoSelect after fourth row is selected on reportViewerWithAutoSelect .");
                chartREportViewerWithAutoSelect.ReportViewer.ChartView.Dots.AssertIntersectionMarkerTexts(new string[] { "1" }, "Fail: Not getting correct intersection marker on ChildreportViewerForAutoSelect after selecting fourth row on reportViewerWithAutoSelect.");
                chartREportViewerWithAutoSelect.ReportViewer.ChartView.Dots.AssertAppliedColor("1", "rgb(0, 176, 80)", "Fail: Given color is not applied to the intersection marker of ChildreportViewerForAutoSelect");

                // SwitchViewMode acts on the part itself, and the next assignment sets the page
                // model's mode. The test waits for the spinner between them so the grid accessors
                // read the rebuilt view.
                CommonReportViewTest.SwitchViewMode(ReportViewMode.Grid, chartREportViewerWithAutoSelect);
                chartREportViewerWithAutoSelect.WaitUntilSpinnerGone();
                chartREportViewerWithAutoSelect.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                FrameworkUnitTestAssertion.Assert(chartREportViewerWithAutoSelect.ReportViewer.GridView.IsViewLoaded(), "Fail: ChildreportViewerForAutoSelect is not loaded with grid view after switching mode from charts view.");
                chartREportViewerWithAutoSelect.ReportViewer.GridView.AssertGroupingRowHeader(new string[] { "5.100000000" }, "Fail: Not getting expected group header on grid view of ChildreportViewerForAutoSelect.");
                // While the target is in grid mode, selecting the third source row makes the
                // target list ages 30 and 27. Switching back to charts then shows two markers
                // reading "1" under a 5.800000000 label.
                reportViewerWithAutoSelect.ReportViewer.GridView.SelectRowByIndex(2);
                chartREportViewerWithAutoSelect.WaitUntilSpinnerGone();
                chartREportViewerWithAutoSelect.ReportViewer.GridView.AssertColumnValues("Age", 2, new string[] { "30", "27" }, "Fail: Not getting expected values under 'Age' column on grid view of ChildreportViewerForAutoSelect after selecting third row on reportViewerWithAutoSelect.");
                CommonReportViewTest.SwitchViewMode(ReportViewMode.Charts, chartREportViewerWithAutoSelect);
                chartREportViewerWithAutoSelect.WaitUntilSpinnerGone();
                chartREportViewerWithAutoSelect.ReportViewer.ReportViewMode = ReportViewMode.Charts;
                // Type is set again after switching back to charts, before the Dots accessors are
                // used.
                chartREportViewerWithAutoSelect.ReportViewer.ChartView.Type = ChartTypes.Dots;
                FrameworkUnitTestAssertion.Assert(chartREportViewerWithAutoSelect.ReportViewer.ChartView.Dots.IsViewLoaded(), "Fail: ChildreportViewerForAutoSelect is not loaded with Area Chart view after switching mode from grid view.");
                FrameworkUnitTestAssertion.Assert(chartREportViewerWithAutoSelect.ReportViewer.ChartView.Dots.DotChart.HasAxisLabel("5.800000000 1"), "Fail: '5.800000000 1' axis label is not displayed on ChildreportViewerForAutoSelect after selecting third row on reportViewerWithAutoSelect.");
                chartREportViewerWithAutoSelect.ReportViewer.ChartView.Dots.AssertIntersectionMarkerTexts(new string[] { "1", "1" }, "Fail: Not getting correct intersection marker on ChildreportViewerForAutoSelect after selecting third row on reportViewerWithAutoSelect.");
                chartREportViewerWithAutoSelect.ReportViewer.ChartView.Dots.AssertAppliedColor("1", "rgb(0, 176, 80)", "Fail: Given color is not applied to the intersection marker of ChildreportViewerForAutoSelect after switching mode from grid view.");

                // Without auto-select no row starts selected, and the target must show its no-data
                // message, waited on for up to 5 seconds.
                FrameworkUnitTestAssertion.Assert(!reportViewerWithAutoSelectFalse.ReportViewer.GridView.HasRowSelected("0"), "Fail: First row of report viewer is default selected even after keeping 'Auto Select First Row' as false.");
                FrameworkUnitTestAssertion.Assert(chartREportViewerWithAutoSelectFalse.ReportViewer.ChartView.HasNoDataWithWait(5), "Fail: 'No data to display' message is not shown on charts view when no row is selected on the parent report viewer");
                reportViewerWithAutoSelectFalse.ReportViewer.GridView.SelectRowByIndex(3);
                FrameworkUnitTestAssertion.Assert(reportViewerWithAutoSelectFalse.ReportViewer.GridView.HasRowSelected("3"), "Fail: Fourth row is not selected after clicking on it on reportViewerWithAutoSelectFalse.");
                chartREportViewerWithAutoSelectFalse.WaitUntilSpinnerGone();
                // The Dots type is set only after the fourth row is selected and the spinner
                // clears, because before that the target had no data to chart.
                chartREportViewerWithAutoSelectFalse.ReportViewer.ChartView.Type = ChartTypes.Dots;
                FrameworkUnitTestAssertion.Assert(chartREportViewerWithAutoSelectFalse.ReportViewer.ChartView.Dots.DotChart.HasAxisLabel("5.800000000 30"), "Fail: '5.800000000 30' axis label is not displayed on ChildreportViewerForAutoSelectFalse after selecting fourth row on reportViewerWithAutoSelectFalse .");
                // For this pair the label and marker texts carry an age, 30, rather than a count.
                // The marker colour is checked against a different configured rgb() value than the
                // auto-select pair's.
                chartREportViewerWithAutoSelectFalse.ReportViewer.ChartView.Dots.AssertIntersectionMarkerTexts(new string[] { "30", "30" }, "Fail: Not getting correct intersection marker on ChildreportViewerForAutoSelectFalse after selecting fourth row on reportViewerWithAutoSelectFalse .");
                chartREportViewerWithAutoSelectFalse.ReportViewer.ChartView.Dots.AssertAppliedColor("30", "rgb(0, 112, 192)", "Fail: Given color is not applied to the intersection marker of ChildreportViewerForAutoSelectFalse");
            });
        }
    }
}
