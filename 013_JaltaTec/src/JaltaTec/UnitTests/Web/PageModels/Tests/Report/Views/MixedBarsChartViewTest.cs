/*
 * Browser tests for the mixed bars chart view of report viewer parts on a portal page. Each test
 * passes a lambda to WebTestRunner.RunTest and drives the page through the driver it receives.
 * Every test builds a HomePage, waits for the portal spinner, fetches parts by component ID and
 * sets a view mode, and in chart mode a chart type, before asserting. It then checks what the page
 * renders: axis labels, titles, buttons, bar labels, tooltips and colour, plus the drill dialogs,
 * context menus and in-place drill state that clicks produce. Page state carries from step to step
 * inside a test, so each dialog is closed and each drill is undone with GoBack before later steps
 * use the same viewer.
 */
using System;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium.Remote;
using JaltaTec.UnitTests.Web.PageModels.Report.Views;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.Report;
using JaltaTec.UnitTests.Web.PageModels.Action;


namespace JaltaTec.UnitTests.Web.PageModels.Tests.Report.Views
{
    /// <summary>
    /// The framework category attribute receives three category strings, and NUnit's TestFixture
    /// attribute lets the runner discover the [Test] methods below.
    /// </summary>
    [FrameworkUnitTestCategory("Page Controls", "Page Reports", "Charts")]
    [TestFixture]
    public class MixedBarsChartViewTest : BaseUnitTest
    {
        /// <summary>
        /// Covers display properties across four viewers on one page. The variable names give each
        /// viewer's label mode: name, none, value, or name and value. The assertions cover the axis
        /// label text and count, title visibility and text, the Show Data button and its drill
        /// dialog, grouping into 'Other', axis step, minimum and maximum, long labels, the tooltip
        /// and bar colour. The Show Data dialog is closed before the chart assertions that follow
        /// it.
        /// </summary>
        [Test]
        public void BasicPropertyTest()
        {
            // All page interaction inside the lambda goes through the driver that RunTest
            // supplies.
            WebTestRunner.RunTest((driver) =>
            {
                // DrillDownTest opens the same page ID and page name, so this page's report data
                // must satisfy the expectations of both tests.
                HomePage homePage = new HomePage(driver, "e43d17dd-7b10-11ea-ab48-0c9d9266b5e4", "BasicPropertyTestPage");
                // Waits up to 10 seconds for the portal spinner, so the parts are looked up only
                // after the page has finished its initial load.
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(10));
                // The same steps repeat for all four viewers: fetch the part by component ID, set
                // its mode to Charts, then set the chart type to MixedBars.
                var reportViewerWithLabelAsName = homePage.GetComponentByID<ReportViewerPart>("6c51ee58-8635-4ccd-8cb5-74287585553d");
                reportViewerWithLabelAsName.ReportViewer.ReportViewMode = ReportViewMode.Charts;
                reportViewerWithLabelAsName.ReportViewer.ChartView.Type = ChartTypes.MixedBars;
                var reportViewerWithLabelAsNone = homePage.GetComponentByID<ReportViewerPart>("2112a1cf-c4db-445f-a725-ae6d5efdf5b3");
                reportViewerWithLabelAsNone.ReportViewer.ReportViewMode = ReportViewMode.Charts;
                reportViewerWithLabelAsNone.ReportViewer.ChartView.Type = ChartTypes.MixedBars;
                var reportViewerWithLabelAsValue = homePage.GetComponentByID<ReportViewerPart>("50a55ad2-fa45-497e-a12f-6b0269e866d5");
                reportViewerWithLabelAsValue.ReportViewer.ReportViewMode = ReportViewMode.Charts;
                reportViewerWithLabelAsValue.ReportViewer.ChartView.Type = ChartTypes.MixedBars;
                var reportViewerWithLabelAsNameAndValue = homePage.GetComponentByID<ReportViewerPart>("4899def6-d3ec-4200-b63b-bb359a7eb49f");
                reportViewerWithLabelAsNameAndValue.ReportViewer.ReportViewMode = ReportViewMode.Charts;
                reportViewerWithLabelAsNameAndValue.ReportViewer.ChartView.Type = ChartTypes.MixedBars;

                // Only the name viewer is checked for the general chart view; the none viewer is
                // checked for the Bars type view below.
                FrameworkUnitTestAssertion.Assert(reportViewerWithLabelAsName.ReportViewer.ChartView.IsViewLoaded(),
                    "Fail: Chart view is not loaded as default view on report viewer when passed 'Charts' to its default view property.");

                FrameworkUnitTestAssertion.Assert(reportViewerWithLabelAsNone.ReportViewer.ChartView.Bars.IsTypeViewLoaded(),
                    "Fail: Mixed bars chart view is not loaded as default view on report viewer when no other charts type is present on report..");

                // In the name viewer, axis labels are category names such as 'Avery'.
                FrameworkUnitTestAssertion.Assert(reportViewerWithLabelAsName.ReportViewer.ChartView.Bars.BarChart.HasAxisLabel("Avery"),
                    "Fail: 'Avery' axis label is not displayed on chartWithLabelAsName.");

                // Unlike the boolean checks, this helper asserts on its own and receives the
                // failure message. It expects exactly 11 axis labels on the none viewer.
                reportViewerWithLabelAsNone.ReportViewer.ChartView.Bars.BarChart.AsssertAxisLabelCount(11,"Fail: Not getting expected axis label count on chartWithLabelAsNone.");

                // In the value viewer, axis labels are plain values such as '1'.
                FrameworkUnitTestAssertion.Assert(reportViewerWithLabelAsValue.ReportViewer.ChartView.Bars.BarChart.HasAxisLabel("1"),
                    "Fail: '1' axis label is not displayed on chartWithLabelAsValue.");

                // In the name-and-value viewer, a label is the name text, then a space, then the
                // value, as in '5.100000000 1'.
                FrameworkUnitTestAssertion.Assert(reportViewerWithLabelAsNameAndValue.ReportViewer.ChartView.Bars.BarChart.HasAxisLabel("5.100000000 1"),
                    "Fail: '5.100000000 1' axis label is not displayed on chartWithLabelAsNameAndValue.");

                // Title visibility is checked both ways: shown on the none viewer and hidden on
                // the name-and-value viewer.
                FrameworkUnitTestAssertion.Assert(reportViewerWithLabelAsNone.ReportViewer.ChartView.Bars.BarChart.IsTitleDisplayed,
                    "Fail: Title is not displayed on chartWithLabelAsNone report viewer when passed value as true to its 'Show Title' property.");

                FrameworkUnitTestAssertion.Assert(!reportViewerWithLabelAsNameAndValue.ReportViewer.ChartView.Bars.BarChart.IsTitleDisplayed,
                    "Fail: Title is displayed on chartWithLabelAsNone report viewer when passed value as false to its 'Show Title' property.");

                // The title is read once and compared with == against the exact string, so any
                // difference in case or spacing fails. The actual text is put in the message.
                string title = reportViewerWithLabelAsValue.ReportViewer.ChartView.Bars.BarChart.Title;
                FrameworkUnitTestAssertion.Assert(title == "Age X Count",
                    $"Fail: Given title is not displayed on chartWithLabelAsValue report viewer, expected 'Age X Count' but getting '{title}'.");

                // The positive and negative cases use two separate properties,
                // IsShowDataButtonDisplayed and IsShowDataButtonHidden, rather than negating one
                // of them.
                FrameworkUnitTestAssertion.Assert(reportViewerWithLabelAsName.ReportViewer.ChartView.Bars.BarChart.IsShowDataButtonDisplayed,
                    "Fail: 'Show Data' button is not displayed on chartWithLabelAsName report viewer when passed value as true to its 'Show data button' property.");

                FrameworkUnitTestAssertion.Assert(reportViewerWithLabelAsNameAndValue.ReportViewer.ChartView.Bars.BarChart.IsShowDataButtonHidden,
                    "Fail: 'Show Data' button is displayed on chartWithLabelAsNameAndValue report viewer when passed value as false to its 'Show data button' property.");

                // Clicking Show Data opens a drill dialog. The dialog model is built from homePage
                // after the click, and its viewer is switched to Grid before the grid is asserted.
                reportViewerWithLabelAsName.ReportViewer.ChartView.Bars.BarChart.ClickOnShowDataButton();
                var drillDownDialog = new DrillReportDialog(homePage);
                drillDownDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;

                FrameworkUnitTestAssertion.Assert(drillDownDialog.ReportViewerPart.GridView.IsViewLoaded(),
                    $"Fail: Grid view is not loaded on report drill down dialog which is opened after clicking on 'Show Data' button.");

                // Expects the four listed group headers, one per first name, each showing an
                // average height.
                drillDownDialog.ReportViewerPart.GridView.AssertGroupingRowHeader(new string[] { "Avery Average(height): 5",
                    "Blake Average(height): 6", "Casey Average(height): 6", "Devon Average(height): 6"},
                    "Fail: Not getting expected group header on report drill down dialog which is opened after clicking on 'Show Data' button.");

                // The dialog is closed before the test goes back to asserting on charts of the
                // underlying page.
                drillDownDialog.Close();

                // The messages tie these three checks to an 'Over X Value' of 2: 'Blake' keeps its
                // own label, 'Casey' does not, and an 'Other' label appears.
                FrameworkUnitTestAssertion.Assert(reportViewerWithLabelAsName.ReportViewer.ChartView.Bars.BarChart.HasAxisLabel("Blake"),
                    "Fail: 'Blake' axis label is not displayed on chartWithLabelAsName.");

                FrameworkUnitTestAssertion.Assert(!reportViewerWithLabelAsName.ReportViewer.ChartView.Bars.BarChart.HasAxisLabel("Casey"),
                    "Fail: 'Casey' axis label is  displayed on chartWithLabelAsName when 'Over X Value' is set to 2.");

                FrameworkUnitTestAssertion.Assert(reportViewerWithLabelAsName.ReportViewer.ChartView.Bars.BarChart.HasAxisLabel("Other"),
                    "Fail: 'Other' axis label is not displayed on chartWithLabelAsName when 'Over X Value' is set to 2.");


                // Three bar labels are expected, the same number as the three categories checked
                // just above (Avery, Blake and Other).
                reportViewerWithLabelAsName.ReportViewer.ChartView.Bars.AssertBarLabels(new string[] { "1", "2", "1" },
                    "Fail: Not getting correct bar tracker label when 'Over X Value' is set to 2.");

                // The messages tie these checks to a step of 0.4 and a maximum of 3. 0.4, 1.2 (3 ×
                // 0.4) and 2.8 (7 × 0.4) must appear. 0.5 is not a multiple of 0.4, and 3.2 (8 ×
                // 0.4) lies above 3, so neither may appear.
                FrameworkUnitTestAssertion.Assert(reportViewerWithLabelAsValue.ReportViewer.ChartView.Bars.BarChart.HasAxisLabel("0.4"),
                    "Fail: '0.4' axis label is not displayed on chartWithLabelAsValue, when step value is set to 0.4");

                // The negative axis label checks pass the extra argument 2, while the positive
                // checks use the one-argument form.
                FrameworkUnitTestAssertion.Assert(!reportViewerWithLabelAsValue.ReportViewer.ChartView.Bars.BarChart.HasAxisLabel("0.5",2),
                    "Fail: '0.5' axis label is displayed on chartWithLabelAsValue, when step value is set to 0.4");

                FrameworkUnitTestAssertion.Assert(reportViewerWithLabelAsValue.ReportViewer.ChartView.Bars.BarChart.HasAxisLabel("1.2"),
                    "Fail: '1.2' axis label is not displayed on chartWithLabelAsValue, when step value is set to 0.4");

                FrameworkUnitTestAssertion.Assert(reportViewerWithLabelAsValue.ReportViewer.ChartView.Bars.BarChart.HasAxisLabel("2.8"),
                    "Fail: '2.8' axis label is not displayed on chartWithLabelAsValue, when step value is set to 0.4");

                FrameworkUnitTestAssertion.Assert(!reportViewerWithLabelAsValue.ReportViewer.ChartView.Bars.BarChart.HasAxisLabel("3.2",2),
                   "Fail: '3.2' axis label is displayed on chartWithLabelAsValue, when step value is set to 0.4 and max value is 3");

                // The messages tie these checks to a minimum of 2: labels 2 and 3 must appear, and
                // 1 and 0 must not.
                FrameworkUnitTestAssertion.Assert(reportViewerWithLabelAsNone.ReportViewer.ChartView.Bars.BarChart.HasAxisLabel("2"),
                    "Fail: '2' axis label is not displayed on chartWithLabelAsNone, when Min value is set to 2");

                FrameworkUnitTestAssertion.Assert(!reportViewerWithLabelAsNone.ReportViewer.ChartView.Bars.BarChart.HasAxisLabel("1",2),
                    "Fail: '1' axis label is displayed on chartWithLabelAsNone, when Min value is set to 2");

                FrameworkUnitTestAssertion.Assert(reportViewerWithLabelAsNone.ReportViewer.ChartView.Bars.BarChart.HasAxisLabel("3"),
                    "Fail: '3' axis label is not displayed on chartWithLabelAsNone, when Min value is set to 2");

                FrameworkUnitTestAssertion.Assert(!reportViewerWithLabelAsNone.ReportViewer.ChartView.Bars.BarChart.HasAxisLabel("0",2),
                    "Fail: '0' axis label is displayed on chartWithLabelAsNone, when Min value is set to 2");

                // The messages tie these checks to a maximum of 5: labels 5 and 1 must appear, and
                // 6 must not.
                FrameworkUnitTestAssertion.Assert(reportViewerWithLabelAsNameAndValue.ReportViewer.ChartView.Bars.BarChart.HasAxisLabel("5"),
                    "Fail: '5' axis label is not displayed on chartWithLabelAsNameAndValue, when Max value is set to 5");

                FrameworkUnitTestAssertion.Assert(reportViewerWithLabelAsNameAndValue.ReportViewer.ChartView.Bars.BarChart.HasAxisLabel("1"),
                    "Fail: '1' axis label is not displayed on chartWithLabelAsNameAndValue, when Max value is set to 5");

                // For this check and the one two steps below to both pass, HasAxisLabel("6") must
                // not count the longer label '6.000000000 1' as a match.
                FrameworkUnitTestAssertion.Assert(!reportViewerWithLabelAsNameAndValue.ReportViewer.ChartView.Bars.BarChart.HasAxisLabel("6"),
                    "Fail: '6' axis label is displayed on chartWithLabelAsNameAndValue, when Max value is set to 5");

                // These full labels are checked under the label length setting named in the
                // messages.
                FrameworkUnitTestAssertion.Assert(reportViewerWithLabelAsNameAndValue.ReportViewer.ChartView.Bars.BarChart.HasAxisLabel("6.000000000 1"),
                    "Fail: '6.000000000 1' axis label is not displayed on chartWithLabelAsNameAndValue, when maximum label length is set to 12");

                FrameworkUnitTestAssertion.Assert(reportViewerWithLabelAsNameAndValue.ReportViewer.ChartView.Bars.BarChart.HasAxisLabel("5.800000000 1"),
                    "Fail: '5.800000000 1' axis label is not displayed on chartWithLabelAsNameAndValue, when maximum label length is set to 12");

                // Hovering is located through the y-axis label text. The tooltip is then checked
                // for visibility before its text is read.
                reportViewerWithLabelAsNameAndValue.ReportViewer.ChartView.Bars.HoverOnBarTrackerViaY_AxisLabel("5.100000000 1");

                FrameworkUnitTestAssertion.Assert(reportViewerWithLabelAsNameAndValue.ReportViewer.ChartView.Bars.BarChart.IsToolTipDisplayed(),
                    "Fail: Tool tip is not displayed after hover on bar tracker when maximum label length is set to 12");

                string visibleToolTipText = reportViewerWithLabelAsNameAndValue.ReportViewer.ChartView.Bars.BarChart.ToolTipText;

                // The tooltip separates name and value with a colon ('5.100000000: 1'), while the
                // axis label separates them with a space.
                FrameworkUnitTestAssertion.Assert(visibleToolTipText == "5.100000000: 1",
                    $"Fail: Not getting expected text on tool tip when hovered on bar tracker of '5.500000000' Y_label axis, expected '5.100000000: 1' but getting '{visibleToolTipText}'");

                // Finds the bar in the value viewer whose label is '2' and compares its applied
                // colour with the shared BaseChartsView.DEFAULT_COLOR_2 constant.
                reportViewerWithLabelAsValue.ReportViewer.ChartView.Bars.AssertAppliedColorViabBarLabelText("2", BaseChartsView.DEFAULT_COLOR_2,
                  "Fail: Default color is not applied to the '5.800000000 1' Y_axis bar tracker of chartWithLabelAsNameAndValue");


            });
        }

        /// <summary>
        /// Covers clicking chart bars. On the name viewer a click opens a drill dialog directly. On
        /// the value viewer, whose report the messages describe as having multiple grouping, a
        /// click opens a context menu instead. Its 'Go To 30' action drills the chart in place,
        /// which is undone with GoBack, and its 'Browse 30' action opens a drill dialog.
        /// </summary>
        [Test]
        public void DrillDownTest()
        {
            WebTestRunner.RunTest((driver) =>
            {
                // Opens the same page as BasicPropertyTest but uses only the name and value
                // viewers.
                HomePage homePage = new HomePage(driver, "e43d17dd-7b10-11ea-ab48-0c9d9266b5e4", "BasicPropertyTestPage");
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(10));
                var reportViewerWithLabelAsName = homePage.GetComponentByID<ReportViewerPart>("6c51ee58-8635-4ccd-8cb5-74287585553d");
                reportViewerWithLabelAsName.ReportViewer.ReportViewMode = ReportViewMode.Charts;
                reportViewerWithLabelAsName.ReportViewer.ChartView.Type = ChartTypes.MixedBars;

                var reportViewerWithLabelAsValue = homePage.GetComponentByID<ReportViewerPart>("50a55ad2-fa45-497e-a12f-6b0269e866d5");
                reportViewerWithLabelAsValue.ReportViewer.ReportViewMode = ReportViewMode.Charts;
                reportViewerWithLabelAsValue.ReportViewer.ChartView.Type = ChartTypes.MixedBars;

                FrameworkUnitTestAssertion.Assert(reportViewerWithLabelAsName.ReportViewer.ChartView.Bars.IsTypeViewLoaded(),
                     "Fail: Mixed bars chart view is not loaded as default view on report viewer when no other charts type is present on report.");

                // Locating the bar, checking it and clicking it all go through the ChartView's
                // Columns accessor and its ColumnChart on the mixed bars viewer.
                FrameworkUnitTestAssertion.Assert(reportViewerWithLabelAsName.ReportViewer.ChartView.Columns.HasColumnsTrackerViaY_AxisLabel("1"),
                    "Fail: Bar tracker is not displayed at 'Blake' Y_Axis label on chartWithLabelAsName report viewer.");

                // Expects a single bar labelled '2' under the 'Blake' category.
                reportViewerWithLabelAsName.ReportViewer.ChartView.Columns.ColumnChart.AssertBarsUnderX_AxisLabel("Blake",new string[] { "2" });

                reportViewerWithLabelAsName.ReportViewer.ChartView.Columns.ColumnChart.ClickOnBarTrackerViaX_AxisLabel("Blake");

                // A fresh dialog model is built after the click, then switched to Grid before it
                // is asserted.
                var drillDownDialog = new DrillReportDialog(homePage);
                drillDownDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;

                FrameworkUnitTestAssertion.Assert(drillDownDialog.ReportViewerPart.GridView.IsViewLoaded(),
                    $"Fail: Grid view is not loaded on report drill down dialog which is opened after clicking on bar tracker of 'Blake' Y_Axis label.");

                // Drilling from one category limits the dialog to that category's single group
                // header.
                drillDownDialog.ReportViewerPart.GridView.AssertGroupingRowHeader(new string[] { "Blake Average(height): 6" },
                    "Fail: Not getting expected group header on report drill down dialog which is opened after clicking on bar tracker of 'Blake' Y_Axis label.");

                // Expects 'True' and 'False' among the 'Is Married' values. The column index and
                // the trailing arguments are passed as this helper requires.
                drillDownDialog.ReportViewerPart.GridView.AssertColumnValues("Is Married",3,new string[] { "True","False"},
                    "Fail: Not getting expected values under 'Is Married' column on report drill down " +
                    "dialog which is opened after clicking on bar tracker of 'Blake' Y_Axis label.",5,false);
                // The dialog must be closed before the second viewer is clicked.
                drillDownDialog.Close();

                FrameworkUnitTestAssertion.Assert(reportViewerWithLabelAsValue.ReportViewer.ChartView.Bars.HasBarTrackerWithLabelText("2"),
                    "Fail: Bar tracker having text as '2' is not displayed at on chartWithLabelAsValue report viewer.");

                // On this viewer the click opens a context menu, which is checked for visibility
                // with a wait before its actions are read.
                reportViewerWithLabelAsValue.ReportViewer.ChartView.Bars.ClickOnBarTrackerViaLabelText("2");

                // ContextMenu is built from the driver, while DrillReportDialog is built from
                // homePage.
                var actionMenu = new ContextMenu(driver);

                FrameworkUnitTestAssertion.Assert(actionMenu.IsVisibleWithWait(),
                    "Fail: Action menu is not displayed when clicked on bar tracker on chartWithLabelAsValue whose report has multiple grouping.");

                FrameworkUnitTestAssertion.Assert(actionMenu.HasActionPresent("Go To 30"),
                    "Fail: 'Go To 30' action is not present on action menu when clicked on bar tracker on chartWithLabelAsValue whose report has multiple grouping.");

                // After choosing the action, the test waits for the spinner so the drilled chart
                // has reloaded before it is asserted.
                actionMenu.ClickOnAction("Go To 30");
                actionMenu.WaitUntilSpinnerGone();

                FrameworkUnitTestAssertion.Assert(reportViewerWithLabelAsValue.ReportViewer.ChartView.Bars.IsTypeViewLoaded(),
                    "Fail: Mixed bars chart view is not loaded after clicking on 'Go To 30' action.");

                // A visible Go Back button and a path of '30' show that the chart is now drilled
                // in place rather than in a dialog.
                FrameworkUnitTestAssertion.Assert(reportViewerWithLabelAsValue.ReportViewer.ChartView.Bars.GoBackButtonDisplayed,
                    "Fail: Go Back button is not displayed on Mixed bars chart view after clicking on 'Go To 30' action.");

                reportViewerWithLabelAsValue.ReportViewer.ChartView.Bars.AssertGoneToPath("30");

                // After the drill, two bars remain and both are labelled '1'.
                reportViewerWithLabelAsValue.ReportViewer.ChartView.Bars.AssertBarLabels(new string[] { "1", "1" },
                    "Fail: Not getting correct bar tracker label on Mixed bars chart view after clicking on 'Go To 30' action.");

                // Two bars share the label '1', so this call passes the extra argument 0. The
                // one-argument form was used earlier where the label was unique.
                reportViewerWithLabelAsValue.ReportViewer.ChartView.Bars.ClickOnBarTrackerViaLabelText("1", 0);
                // The variable is reassigned to a new dialog model, because the earlier dialog was
                // closed.
                drillDownDialog = new DrillReportDialog(homePage);
                drillDownDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;

                FrameworkUnitTestAssertion.Assert(drillDownDialog.ReportViewerPart.GridView.IsViewLoaded(),
                    $"Fail: Grid view is not loaded on report drill down dialog which is opened after clicking on bar tracker.");

                // Headers in this dialog use the '<value> [<column>]' form, unlike the
                // 'Average(height)' headers of the first drill.
                drillDownDialog.ReportViewerPart.GridView.AssertGroupingRowHeader(new string[] { "30 [Age]",
                    "Avery [First Name]" },
                    "Fail: Not getting expected group header on report drill down dialog which is opened after clicking on bar tracker.");

                drillDownDialog.ReportViewerPart.GridView.AssertColumnValues("Height", 1, new string[] { "5.100000000" },
                    "Fail: Not getting expected values under 'Height' column on report drill down " +
                    "dialog which is opened after clicking on bar tracker.",5,false);

                // Both the dialog and the in-place drill are undone before the Browse path is
                // tested.
                drillDownDialog.Close();

                // After GoBack, the existing menu model is reused only to wait for the spinner.
                reportViewerWithLabelAsValue.ReportViewer.ChartView.Bars.GoBack();

                actionMenu.WaitUntilSpinnerGone();

                FrameworkUnitTestAssertion.Assert(reportViewerWithLabelAsValue.ReportViewer.ChartView.Bars.IsTypeViewLoaded(),
                    "Fail: Mixed bars chart view is not loaded after navigating back to charts from 'Go To 30' action .");

                // Back at the top level, the '2' bar is clicked again, and a new ContextMenu model
                // is built for the menu it opens.
                reportViewerWithLabelAsValue.ReportViewer.ChartView.Bars.ClickOnBarTrackerViaLabelText("2",0);

                actionMenu = new ContextMenu(driver);

                FrameworkUnitTestAssertion.Assert(actionMenu.IsVisibleWithWait(),
                   "Fail: Action menu is not displayed when clicked on bar tracker on chartWithLabelAsValue whose report has multiple grouping.");

                FrameworkUnitTestAssertion.Assert(actionMenu.HasActionPresent("Browse 30"),
                    "Fail: 'Browse 30' action is not present on action menu when clicked on bar tracker on chartWithLabelAsValue whose report has multiple grouping.");

                // 'Browse 30' opens a drill dialog rather than drilling the chart in place, so a
                // dialog model is built after the spinner clears.
                actionMenu.ClickOnAction("Browse 30");
                actionMenu.WaitUntilSpinnerGone();

                drillDownDialog = new DrillReportDialog(homePage);
                drillDownDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;

                FrameworkUnitTestAssertion.Assert(drillDownDialog.ReportViewerPart.GridView.IsViewLoaded(),
                    "Fail: Grid view is not loaded on report drill down dialog which is opened after clicking on 'Browse 30' action.");

                // Browse shows every group under 30 (Avery and Blake), while the single-bar drill
                // above showed only Avery.
                drillDownDialog.ReportViewerPart.GridView.AssertGroupingRowHeader(new string[] { "30 [Age]",
                    "Avery [First Name]","Blake [First Name]" },
                    "Fail: Not getting expected group header on report drill down dialog which is opened after clicking on 'Browse 30' action.");

                // Expects one height per group in the same order as the headers: 5.1 for Avery and
                // 5.8 for Blake.
                drillDownDialog.ReportViewerPart.GridView.AssertColumnValues("Height", 1, new string[] { "5.100000000","5.800000000" },
                    "Fail: Not getting expected values under 'Height' column on report drill down dialog which is opened after clicking on 'Browse 30' action.",5,false);

                drillDownDialog.Close();

            });
        }

        /// <summary>
        /// Covers how row selection in a parent grid drives the data in a child chart. The page
        /// holds two parent grids, one that auto-selects its first row and one that does not, each
        /// with a child viewer in chart mode. The child is checked for a no-data message, then for
        /// labels and bars after rows are selected, and once more after switching the child to grid
        /// and back.
        /// </summary>
        [Test]
        public void SelectionBusTest()
        {
            WebTestRunner.RunTest((driver) =>
            {
                HomePage homePage = new HomePage(driver, "e43d17dd-7b10-11ea-ab48-0c9d9266b5e4", "SelectionBusTestPage");
                // This call passes no timeout, unlike the 10-second wait in the other tests.
                homePage.WaitForPortalSpinner();

                var reportViewerWithAutoSelect = homePage.GetComponentByID<ReportViewerPart>("29c193f9-d1c9-47a5-947b-367e2d8b8792");
                var CchildreportViewerForAutoSelect = homePage.GetComponentByID<ReportViewerPart>("9f7a5897-5625-413f-8dee-873179a62065");
                var reportViewerWithAutoSelectFalse = homePage.GetComponentByID<ReportViewerPart>("32107ba4-4def-4291-95c6-bf2979f00f1a");
                var childreportViewerForAutoSelectFalse = homePage.GetComponentByID<ReportViewerPart>("3d8a736b-3175-4ac0-96c2-c2e2a71fba8d");

                // Parents are set to Grid and children to Charts before the four load checks.
                reportViewerWithAutoSelect.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                reportViewerWithAutoSelectFalse.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                CchildreportViewerForAutoSelect.ReportViewer.ReportViewMode = ReportViewMode.Charts;
                childreportViewerForAutoSelectFalse.ReportViewer.ReportViewMode = ReportViewMode.Charts;

                FrameworkUnitTestAssertion.Assert(reportViewerWithAutoSelect.ReportViewer.GridView.IsViewLoaded(),
                    "Fail: reportViewerWithAutoSelect does not loaded on the page. ");
                FrameworkUnitTestAssertion.Assert(reportViewerWithAutoSelectFalse.ReportViewer.GridView.IsViewLoaded(),
                       "Fail: reportViewerWithAutoSelectFalse does not loaded on the page. ");
                FrameworkUnitTestAssertion.Assert(CchildreportViewerForAutoSelect.ReportViewer.ChartView.IsViewLoaded(),
                       "Fail: ChildreportViewerForAutoSelect does not loaded on the page. ");
                FrameworkUnitTestAssertion.Assert(childreportViewerForAutoSelectFalse.ReportViewer.ChartView.IsViewLoaded(),
                       "Fail: ChildreportViewerForAutoSelectFalse does not loaded on the page. ");


                //Actions on grid view 
                //Select row on the grid view
                FrameworkUnitTestAssertion.Assert(!reportViewerWithAutoSelectFalse.ReportViewer.GridView.HasRowSelected("0"),
                       "Fail: First row of report viewer is default selected even after keeping 'Auto Select First Row' as false.");

                // With no row selected in its parent, the child chart must show its no-data
                // message.
                FrameworkUnitTestAssertion.Assert(childreportViewerForAutoSelectFalse.ReportViewer.ChartView.HasNoDataWithWait(),
                    "Fail: 'No data to display' message is not shown on charts view when no row is selected on the parent report viewer");

                // The row is selected by an integer index but checked by a string index.
                reportViewerWithAutoSelectFalse.ReportViewer.GridView.SelectRowByIndex(1);
                FrameworkUnitTestAssertion.Assert(reportViewerWithAutoSelectFalse.ReportViewer.GridView.HasRowSelected("1"),
                    "Fail: Second row is not selected after clicking on it on reportViewerWithAutoSelectFalse.");

                //Chart view should be loaded with data of second row of reportViewerWithAutoSelectFalse
                childreportViewerForAutoSelectFalse.WaitUntilSpinnerGone();
                // The child's chart type is set to Bars, not MixedBars, after its spinner clears.
                childreportViewerForAutoSelectFalse.ReportViewer.ChartView.Type = ChartTypes.Bars;

                // The child chart reflects the second parent row: one axis label and one bar
                // labelled '22'.
                FrameworkUnitTestAssertion.Assert(childreportViewerForAutoSelectFalse.ReportViewer.ChartView.Bars.BarChart.HasAxisLabel("6.200000000 1"),
                    "Fail: '6.200000000 1' axis label is not displayed on ChildreportViewerForAutoSelectFalse after selecting second row on reportViewerWithAutoSelectFalse .");

                childreportViewerForAutoSelectFalse.ReportViewer.ChartView.Bars.AssertBarLabels(new string[] {"22" },
                    "Fail: Not getting correct bar tracker on ChildreportViewerForAutoSelectFalse after selecting second row on reportViewerWithAutoSelectFalse .");

                //Select row on the second grid view
                FrameworkUnitTestAssertion.Assert(reportViewerWithAutoSelect.ReportViewer.GridView.HasRowSelected("0"),
                       "Fail: First row is not selected by default even after keeping 'Auto Select First Row' as true.");

                // Before any click, the child reflects the auto-selected first row.
                CchildreportViewerForAutoSelect.ReportViewer.ChartView.Type = ChartTypes.Bars;
                FrameworkUnitTestAssertion.Assert(CchildreportViewerForAutoSelect.ReportViewer.ChartView.Bars.BarChart.HasAxisLabel("5.500000000 1"),
                    "Fail: '5.500000000 1' axis label is not displayed on ChildreportViewerForAutoSelect after first row is selected on reportViewerWithAutoSelect .");

                // Selecting the third row (index 2) changes the child's axis labels.
                reportViewerWithAutoSelect.ReportViewer.GridView.SelectRowByIndex(2);
                FrameworkUnitTestAssertion.Assert(CchildreportViewerForAutoSelect.ReportViewer.ChartView.Bars.BarChart.HasAxisLabel("6.000000000 1"),
                    "Fail: '6.000000000 1' axis label is not displayed on ChildreportViewerForAutoSelect after third row is selected on reportViewerWithAutoSelect .");

                //Chart view should be loaded with data of third row of reportViewerWithAutoSelect
               

                CchildreportViewerForAutoSelect.WaitUntilSpinnerGone();
                // The bar labels 30 and 27 are the same numbers as the 'Sum(age)' group headers
                // asserted after the switch to grid below.
                CchildreportViewerForAutoSelect.ReportViewer.ChartView.Bars.AssertBarLabels(new string[] {"30","27"},
                    "Fail: Not getting correct bar tracker on ChildreportViewerForAutoSelect after selecting third row on reportViewerWithAutoSelect.");

                // The view is switched through CommonReportViewTest.SwitchViewMode, the test waits
                // for the spinner, and then the page model's ReportViewMode is set to Grid before
                // the grid is read.
                CommonReportViewTest.SwitchViewMode(ReportViewMode.Grid, CchildreportViewerForAutoSelect);
                CchildreportViewerForAutoSelect.WaitUntilSpinnerGone();
                CchildreportViewerForAutoSelect.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                FrameworkUnitTestAssertion.Assert(CchildreportViewerForAutoSelect.ReportViewer.GridView.IsViewLoaded(),
                    "Fail: ChildreportViewerForAutoSelect is not loaded with grid view after switching mode from charts view.");

                CchildreportViewerForAutoSelect.ReportViewer.GridView.AssertGroupingRowHeader(new string[] { "5.800000000 Sum(age): 30",
                    "6.000000000 Sum(age): 27"}, "Fail: Not getting expected group header on grid view of ChildreportViewerForAutoSelect.");

                // Selecting the fourth row (index 3) while the child is in grid mode reloads the
                // child, so the test waits before reading the Age column.
                reportViewerWithAutoSelect.ReportViewer.GridView.SelectRowByIndex(3);
                CchildreportViewerForAutoSelect.WaitUntilSpinnerGone();

                // Expects a single Age value of 30 for the fourth parent row.
                CchildreportViewerForAutoSelect.ReportViewer.GridView.AssertColumnValues("Age", 2,new string[] { "30" },
                    "Fail: Not getting expected values under 'Age' column on grid view of ChildreportViewerForAutoSelect " +
                    "after selecting fourth row on reportViewerWithAutoSelect.",5,false);

                // The child is switched back to Charts the same way, and the page model's mode and
                // chart type are set again because they were changed for the grid.
                CommonReportViewTest.SwitchViewMode(ReportViewMode.Charts, CchildreportViewerForAutoSelect);
                CchildreportViewerForAutoSelect.WaitUntilSpinnerGone();

                CchildreportViewerForAutoSelect.ReportViewer.ReportViewMode = ReportViewMode.Charts;
                CchildreportViewerForAutoSelect.ReportViewer.ChartView.Type = ChartTypes.Bars;

                FrameworkUnitTestAssertion.Assert(CchildreportViewerForAutoSelect.ReportViewer.ChartView.Bars.IsViewLoaded(),
                    "Fail: ChildreportViewerForAutoSelect is not loaded with Area Chart view after switching mode from grid view.");

                // In chart mode the fourth row gives one label '5.100000000 1' and one bar '30',
                // the same 30 that the Age column showed in grid mode.
                FrameworkUnitTestAssertion.Assert(CchildreportViewerForAutoSelect.ReportViewer.ChartView.Bars.BarChart.HasAxisLabel("5.100000000 1"),
                   "Fail: '5.100000000 1' axis label is not displayed on ChildreportViewerForAutoSelect after selecting fourth row on reportViewerWithAutoSelect.");

                CchildreportViewerForAutoSelect.ReportViewer.ChartView.Bars.AssertBarLabels(new string[] {"30" },
                    "Fail: Not getting correct bar tracker on ChildreportViewerForAutoSelect after selecting fourth row on reportViewerWithAutoSelect.");

            });
        }


    }
}
