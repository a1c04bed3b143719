/*
 * Selenium UI tests that put report viewer components into the simple bars chart type and check
 * what they render. Each test runs inside WebTestRunner.RunTest, which hands it a driver. The test
 * opens a HomePage by page ID and page name, waits for the portal spinner, and then fetches
 * ReportViewerPart components by their IDs. Each chart viewer is set to Charts mode and then to
 * the SimpleBars type before any Bars or BarChart member is read. Clicking a bar or the Show Data
 * button opens a DrillReportDialog or a ContextMenu, and each dialog is closed before the next
 * chart is used.
 */
using JaltaTec.UnitTests.Web.PageModels.Action;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.Report;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium.Remote;
using System;
using static JaltaTec.UnitTests.Web.PageModels.Report.Views.BaseChartsView;
using static JaltaTec.UnitTests.Web.PageModels.Report.Views.ChartTypes;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Report.Views
{
    /// <summary>
    /// Tags the fixture with three category names; the fixture derives from BaseUnitTest.
    /// </summary>
    [FrameworkUnitTestCategory("Page Controls", "Page Reports", "Charts")]
    [TestFixture]
    public class SimpleBarsChartViewTest : BaseUnitTest
    {
        /// <summary>
        /// Checks the display properties of four simple bars charts on one page: axis labels,
        /// title, Show Data button, the 'Other' grouping, step, min and max range values, label
        /// truncation, tooltip and default colour. The viewers differ in what their labels show
        /// (name, none, value, name and value). Each region below reads from whichever viewer
        /// carries the property it tests.
        /// </summary>
        [Test]
        public void BasicPropertyTest()
        {
            // All browser work happens inside this lambda. The runner supplies the driver, and
            // every page object below is built from it or from the home page.
            WebTestRunner.RunTest(
                (driver) =>
                {
                    // Opens the page by its ID and the name 'BasicPropertyTestPage'. DrillDownTest
                    // opens the same ID and name, so both tests depend on the same page layout.
                    HomePage homepage = new HomePage(driver, "49d621a4-7e22-11ea-ab4b-0c9d9266b5e4", "BasicPropertyTestPage");
                    // Waits on the portal spinner with a ten-second span so the component lookups
                    // below don't run against a page that is still loading.
                    homepage.WaitForPortalSpinner(TimeSpan.FromSeconds(10));
                    // Each viewer is found by its component ID. The variable name records the
                    // label setting that the assertions below expect from that viewer.
                    ReportViewerPart chartWithLabelAsNameReportViewer = homepage.GetComponentByID<ReportViewerPart>("6c51ee58-8635-4ccd-8cb5-74287585553d");
                    // The mode is set to Charts before the chart type, because Type is reached
                    // through ChartView. The same two steps repeat for each of the four viewers.
                    chartWithLabelAsNameReportViewer.ReportViewer.ReportViewMode = ReportViewMode.Charts;
                    chartWithLabelAsNameReportViewer.ReportViewer.ChartView.Type = SimpleBars;

                    // The none-label viewer is the one checked for the axis label count, the shown
                    // title, the min range value and the default colour.
                    ReportViewerPart chartWithLabelAsNoneReportViewer = homepage.GetComponentByID<ReportViewerPart>("2112a1cf-c4db-445f-a725-ae6d5efdf5b3");
                    chartWithLabelAsNoneReportViewer.ReportViewer.ReportViewMode = ReportViewMode.Charts;
                    chartWithLabelAsNoneReportViewer.ReportViewer.ChartView.Type = SimpleBars;

                    // The value-label viewer carries the 'Age X Count' title and the 0.4 step that
                    // the step region checks.
                    ReportViewerPart chartWithLabelAsValueReportViewer = homepage.GetComponentByID<ReportViewerPart>("50a55ad2-fa45-497e-a12f-6b0269e866d5");
                    chartWithLabelAsValueReportViewer.ReportViewer.ReportViewMode = ReportViewMode.Charts;
                    chartWithLabelAsValueReportViewer.ReportViewer.ChartView.Type = SimpleBars;

                    // According to the assertion messages below, the name-and-value viewer has its
                    // title and Show Data button turned off, a max value of 5 and a maximum label
                    // length of 4.
                    ReportViewerPart chartWithLabelAsNameAndValueReportViewer = homepage.GetComponentByID<ReportViewerPart>("4899def6-d3ec-4200-b63b-bb359a7eb49f");
                    chartWithLabelAsNameAndValueReportViewer.ReportViewer.ReportViewMode = ReportViewMode.Charts;
                    chartWithLabelAsNameAndValueReportViewer.ReportViewer.ChartView.Type = SimpleBars;

                    // Checks that the chart view itself loaded on the name-label viewer. The next
                    // assertion checks that the simple bars type view, and not only the chart
                    // view, loaded on the none-label viewer.
                    FrameworkUnitTestAssertion.Assert(chartWithLabelAsNameReportViewer.ReportViewer.ChartView.IsViewLoaded(),
                       "Fail: Chart view is not loaded as default view on report viewer when passed 'Charts' to its default view property.");
                    FrameworkUnitTestAssertion.Assert(chartWithLabelAsNoneReportViewer.ReportViewer.ChartView.Bars.IsTypeViewLoaded(),
                         "Fail: Simple bars chart view is not loaded as default view on report viewer when no other charts type is present on report..");
                    /* Range Axis Label Tests */
                    #region RangeAxisLabelTests
                    FrameworkUnitTestAssertion.Assert(chartWithLabelAsNameReportViewer.ReportViewer.ChartView.Bars.BarChart.HasAxisLabel("Alex", 10),
                        "Fail: 'Alex' axis label is not displayed on chartWithLabelAsName.");
                    // With no label set, the axis must carry exactly six labels.
                    // AsssertAxisLabelCount asserts by itself instead of returning a bool, so it
                    // takes the failure message directly.
                    chartWithLabelAsNoneReportViewer.ReportViewer.ChartView.Bars.BarChart.AsssertAxisLabelCount(6, "Fail: Not getting expected axis label count on chartWithLabelAsNone.");
                    // On the value-label viewer the axis shows counts such as '1' rather than
                    // names.
                    FrameworkUnitTestAssertion.Assert(chartWithLabelAsValueReportViewer.ReportViewer.ChartView.Bars.BarChart.HasAxisLabel("1", 10),
                        "Fail: '1' axis label is not displayed on chartWithLabelAsValue.");
                    // The name-and-value label is truncated. Its value part '6…00' is four
                    // characters long, matching the maximum label length of 4 that the label
                    // length region checks again.
                    FrameworkUnitTestAssertion.Assert(chartWithLabelAsNameAndValueReportViewer.ReportViewer.ChartView.Bars.BarChart.HasAxisLabel("6…00 1", 10),
                        "Fail: '6…00 1' axis label is not displayed on chartWithLabelAsNameAndValue.");
                    #endregion
                    /* Header Test */
                    #region HeaderTest
                    FrameworkUnitTestAssertion.Assert(chartWithLabelAsNoneReportViewer.ReportViewer.ChartView.Bars.BarChart.IsTitleDisplayed,
                        "Fail: Title is not displayed on chartWithLabelAsNone report viewer when passed value as true to its 'Show Title' property.");
                    // A negated check: the name-and-value viewer has its title turned off, so
                    // IsTitleDisplayed must be false.
                    FrameworkUnitTestAssertion.Assert(!chartWithLabelAsNameAndValueReportViewer.ReportViewer.ChartView.Bars.BarChart.IsTitleDisplayed,
                        "Fail: Title is displayed on chartWithLabelAsNone report viewer when passed value as false to its 'Show Title' property.");
                    // Title is read once into a local, so the value that is compared is the same
                    // value shown in the failure message.
                    string title = chartWithLabelAsValueReportViewer.ReportViewer.ChartView.Bars.BarChart.Title;
                    FrameworkUnitTestAssertion.Assert(title == "Age X Count", "Fail: Given title is not displayed on chartWithLabelAsValue report viewer, " +
                       $"expected 'Age X Count' but getting '{title}'.");
                    #endregion
                    /* Show Data Button Test */
                    #region ShowDataButtonTest
                    FrameworkUnitTestAssertion.Assert(chartWithLabelAsNameReportViewer.ReportViewer.ChartView.Bars.BarChart.IsShowDataButtonDisplayed,
                        "Fail: 'Show Data' button is not displayed on chartWithLabelAsName report viewer when passed value as true to its 'Show data button' property.");
                    // Clicking on show data button
                    chartWithLabelAsNameReportViewer.ReportViewer.ChartView.Bars.BarChart.ClickOnShowDataButton();
                    // Creating drill report dialog instance
                    DrillReportDialog drillReportDialog = new(homepage);
                    // Changing report viewr to grid view
                    drillReportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;
                    // Assertions for view of dialog
                    FrameworkUnitTestAssertion.Assert(drillReportDialog.ReportViewerPart.GridView.IsViewLoaded(),
                        "Fail: Grid view is not loaded on report drill down dialog which is opened after clicking on 'Show Data' button.");
                    // Assertion that group header is as expected
                    drillReportDialog.ReportViewerPart.GridView.AssertGroupingRowHeader(new[] { "Alex Count(age): 1", "Blake Count(age): 2", "Casey Count(age): 1", "Drew Count(age): 1" },
                        $"Fail: Not getting expected group header on report drill down dialog which is opened after clicking on 'Show Data' button.");
                    // Closing dialog
                    drillReportDialog.Close();
                    // Assertion that Show data button is not displayed when show data button property is set as false
                    FrameworkUnitTestAssertion.Assert(chartWithLabelAsNameAndValueReportViewer.ReportViewer.ChartView.Bars.BarChart.IsShowDataButtonHidden,
                        "Fail: 'Show Data' button is displayed on chartWithLabelAsNameAndValue report viewer when passed value as false to its 'Show data button' property.");
                    #endregion
                    /* Other Axis Label Test */
                    #region OtherAxisLabelTest
                    FrameworkUnitTestAssertion.Assert(chartWithLabelAsNameReportViewer.ReportViewer.ChartView.Bars.BarChart.HasAxisLabel("Blake", 10),
                        "Fail: 'Blake' axis label is not displayed on chartWithLabelAsName.");
                    // 'Casey' must be absent while 'Blake' is present. In this file, every negated
                    // HasAxisLabel call passes 2 as the second argument, and every positive one
                    // passes 10.
                    FrameworkUnitTestAssertion.Assert(!chartWithLabelAsNameReportViewer.ReportViewer.ChartView.Bars.BarChart.HasAxisLabel("Casey", 10),
                        "Fail: 'Casey' axis label is  displayed on chartWithLabelAsName when 'Over X Value' is set to 2.");
                    // The bars that don't keep their own names are expected under a single 'Other'
                    // axis label.
                    FrameworkUnitTestAssertion.Assert(chartWithLabelAsNameReportViewer.ReportViewer.ChartView.Bars.BarChart.HasAxisLabel("Other", 10),
                        "Fail: 'Other' axis label is not displayed on chartWithLabelAsName when 'Over X Value' is set to 2.");
                    // Six bar labels are compared in order. AssertBarLabels asserts by itself and
                    // takes the message instead of returning a result.
                    chartWithLabelAsNameReportViewer.ReportViewer.ChartView.Bars.AssertBarLabels(new[] { "1", "2", "1", "1", "2", "1" }, "Fail: Not getting correct simple bar tracker label when 'Over X Value' is set to 2.");
                    #endregion
                    /* Step  Test */
                    #region StepTest
                    FrameworkUnitTestAssertion.Assert(chartWithLabelAsValueReportViewer.ReportViewer.ChartView.Bars.BarChart.HasAxisLabel("0.4", 10),
                        "Fail: '0.4' axis label is not displayed on chartWithLabelAsValue, when step value is set to 0.4");
                    // A step of 0.4 puts labels at multiples of 0.4: 0.4, 0.8, 1.2 and so on.
                    // Since 0.5 is not a multiple of 0.4, it must not appear.
                    FrameworkUnitTestAssertion.Assert(!chartWithLabelAsValueReportViewer.ReportViewer.ChartView.Bars.BarChart.HasAxisLabel("0.5", 2),
                        "Fail: '0.5' axis label is displayed on chartWithLabelAsValue, when step value is set to 0.4");
                    // 1.2 is 3 × 0.4, one of the labels the step produces.
                    FrameworkUnitTestAssertion.Assert(chartWithLabelAsValueReportViewer.ReportViewer.ChartView.Bars.BarChart.HasAxisLabel("1.2", 10),
                        "Fail: '1.2' axis label is not displayed on chartWithLabelAsValue, when step value is set to 0.4");
                    // 2.8 is 7 × 0.4, the last multiple that stays within the max of 3 named in
                    // the next message.
                    FrameworkUnitTestAssertion.Assert(chartWithLabelAsValueReportViewer.ReportViewer.ChartView.Bars.BarChart.HasAxisLabel("2.8", 10),
                        "Fail: '2.8' axis label is not displayed on chartWithLabelAsValue, when step value is set to 0.4");
                    // The next multiple, 3.2 (8 × 0.4), lies above the max of 3, so it must be
                    // absent. This bounds the axis from above.
                    FrameworkUnitTestAssertion.Assert(!chartWithLabelAsValueReportViewer.ReportViewer.ChartView.Bars.BarChart.HasAxisLabel("3.2", 2),
                        "Fail: '3.2' axis label is displayed on chartWithLabelAsValue, when step value is set to 0.4 and max value is 3");
                    #endregion
                    /* Min Test */
                    #region MinValueTest
                    FrameworkUnitTestAssertion.Assert(chartWithLabelAsNoneReportViewer.ReportViewer.ChartView.Bars.BarChart.HasAxisLabel("2.5", 10),
                        "Fail: '2.5' axis label is not displayed on chartWithLabelAsNone, when Min value is set to 2.5");
                    // With the min at 2.5, values below it such as 2 and 0 must be absent, while
                    // 2.5 and 2.8 must be present.
                    FrameworkUnitTestAssertion.Assert(!chartWithLabelAsNoneReportViewer.ReportViewer.ChartView.Bars.BarChart.HasAxisLabel("2", 2),
                       "Fail: '2' axis label is displayed on chartWithLabelAsNone, when Min value is set to 2.5");
                    // 2.8 lies above the min of 2.5, so this label must be present.
                    FrameworkUnitTestAssertion.Assert(chartWithLabelAsNoneReportViewer.ReportViewer.ChartView.Bars.BarChart.HasAxisLabel("2.8", 10),
                        "Fail: '2.8' axis label is not displayed on chartWithLabelAsNone, when Min value is set to 2.5");
                    // 0 is the lowest value a count axis could start from, and it must be gone
                    // once the min is 2.5.
                    FrameworkUnitTestAssertion.Assert(!chartWithLabelAsNoneReportViewer.ReportViewer.ChartView.Bars.BarChart.HasAxisLabel("0", 2),
                        "Fail: '0' axis label is displayed on chartWithLabelAsNone, when Min value is set to 2.5");
                    #endregion
                    /* Max Value Test */
                    #region MaxValueTest
                    FrameworkUnitTestAssertion.Assert(chartWithLabelAsNameAndValueReportViewer.ReportViewer.ChartView.Bars.BarChart.HasAxisLabel("5", 10),
                        "Fail: '5' axis label is not displayed on chartWithLabelAsNameAndValue, when Max value is set to 5");
                    // '1' lies below the max of 5 and must be present. '6' lies above it and must
                    // be absent.
                    FrameworkUnitTestAssertion.Assert(chartWithLabelAsNameAndValueReportViewer.ReportViewer.ChartView.Bars.BarChart.HasAxisLabel("1", 10),
                        "Fail: '1' axis label is not displayed on chartWithLabelAsNameAndValue, when Max value is set to 5");
                    FrameworkUnitTestAssertion.Assert(!chartWithLabelAsNameAndValueReportViewer.ReportViewer.ChartView.Bars.BarChart.HasAxisLabel("6", 2),
                        "Fail: '6' axis label is displayed on chartWithLabelAsNameAndValue, when Max value is set to 5");
                    #endregion
                    /* Max label length test */
                    #region MaxLabelLengthTest
                    FrameworkUnitTestAssertion.Assert(chartWithLabelAsNameAndValueReportViewer.ReportViewer.ChartView.Bars.BarChart.HasAxisLabel("6…00 1", 10),
                        "Fail: '6…00 1' axis label is not displayed on chartWithLabelAsNameAndValue, when maximum label length is set to 4");
                    // A second truncated label, '5…00 1', is the one hovered in the tooltip
                    // region, so its presence is checked before the hover.
                    FrameworkUnitTestAssertion.Assert(chartWithLabelAsNameAndValueReportViewer.ReportViewer.ChartView.Bars.BarChart.HasAxisLabel("5…00 1", 10),
                       "Fail: '5…00 1' axis label is not displayed on chartWithLabelAsNameAndValue, when maximum label length is set to 4");
                    #endregion
                    #region TooltipTest
                    // The hover is made through the truncated axis label text, because that is the
                    // text the chart shows for this bar.
                    chartWithLabelAsNameAndValueReportViewer.ReportViewer.ChartView.Bars.HoverOnBarTrackerViaY_AxisLabel("5…00 1");
                    // The tooltip must appear after the hover. Its text is read next to see the
                    // value without truncation.
                    FrameworkUnitTestAssertion.Assert(chartWithLabelAsNameAndValueReportViewer.ReportViewer.ChartView.Bars.BarChart.IsToolTipDisplayed(),
                        "Fail: Tool tip is not displayed after hover on simple bar tracker when maximum label length is set to 4 ");
                    // The expected text '5.800000000: 1' holds the full value behind the truncated
                    // '5…00' label, followed by a colon and the count.
                    string toolTipText = chartWithLabelAsNameAndValueReportViewer.ReportViewer.ChartView.Bars.BarChart.ToolTipText;
                    // The comparison is exact, so any change in the decimal places or the
                    // separator of the tooltip fails it.
                    FrameworkUnitTestAssertion.Assert(toolTipText == "5.800000000: 1", $"Fail: Not getting expected text on tool tip when hovered on simple bar tracker of '5…00 1' Y_label axis, expected '5.800000000' but getting '{toolTipText}'");
                    #endregion
                    /* Default Color Test  */
                    #region DefaultColorTest
                    chartWithLabelAsNoneReportViewer.ReportViewer.ChartView.Bars.AssertAppliedColorViabBarLabelText("3", DEFAULT_COLOR_4,
                       "Fail: Default color is not applied to the bar tracker of chartWithLabelAsName when no color is given.");
                    #endregion
                });
        }
        /// <summary>
        /// Checks what clicking a bar does. On the report with one grouping, a click opens a drill
        /// dialog at once. On the report with several groupings, it opens an action menu, and the
        /// test follows its 'Go To' and 'Browse' actions. The test uses the same page as
        /// BasicPropertyTest but only two of its viewers.
        /// </summary>
        [Test]
        public void DrillDownTest()
        {
            // The three regions run in sequence, and each leaves the chart as it found it. Dialogs
            // are closed, and the Go To navigation is undone with GoBack before the Browse region
            // clicks again.
            WebTestRunner.RunTest(
                (driver) => {
                    // Same page and spinner wait as BasicPropertyTest. Only the name-label and
                    // value-label viewers are prepared here.
                    HomePage homepage = new HomePage(driver, "49d621a4-7e22-11ea-ab4b-0c9d9266b5e4", "BasicPropertyTestPage");
                    homepage.WaitForPortalSpinner(TimeSpan.FromSeconds(10));
                    // The name-label viewer holds the single-grouping report. Its bars are found
                    // through their Y axis names, such as 'Blake'.
                    ReportViewerPart chartWithLabelAsNameReportViewer = homepage.GetComponentByID<ReportViewerPart>("6c51ee58-8635-4ccd-8cb5-74287585553d");
                    chartWithLabelAsNameReportViewer.ReportViewer.ReportViewMode = ReportViewMode.Charts;
                    // As in every test, the SimpleBars type is set only after the mode is Charts.
                    chartWithLabelAsNameReportViewer.ReportViewer.ChartView.Type = SimpleBars;

                    // The value-label viewer holds the multiple-grouping report. Its bars are
                    // found by their label text instead of by axis name.
                    ReportViewerPart chartWithLabelAsValueReportViewer = homepage.GetComponentByID<ReportViewerPart>("50a55ad2-fa45-497e-a12f-6b0269e866d5");
                    chartWithLabelAsValueReportViewer.ReportViewer.ReportViewMode = ReportViewMode.Charts;
                    chartWithLabelAsValueReportViewer.ReportViewer.ChartView.Type = SimpleBars;

                    // Assertion that simple bars chart is displayed on view after selecting chart type as simple bar
                    FrameworkUnitTestAssertion.Assert(chartWithLabelAsNameReportViewer.ReportViewer.ChartView.Bars.IsTypeViewLoaded(),
                       "Fail: Simple bars chart view is not loaded as default view on report viewer when no other charts type is present on report.");
                    #region DrillDownOnReportWithSingleGrouping
                    // Assertion that simple bar tracker is displayed at the given Y_Axis label on chartWithLabelAsName report viewer
                    FrameworkUnitTestAssertion.Assert(chartWithLabelAsNameReportViewer.ReportViewer.ChartView.Bars.HasBarTrackerViaOnY_Axis("Blake"),
                        "Fail: Simple bar tracker is not displayed at 'Blake' Y_Axis label on chartWithLabelAsName report viewer.");
                    // Assertion that simple bar tracker has correct label 
                    FrameworkUnitTestAssertion.Assert(chartWithLabelAsNameReportViewer.ReportViewer.ChartView.Bars.Y_AxisHasCorrectBarLabel("Blake", "2", 0),
                        "Fail: Simple bar tracker of 'Blake' Y_Axis label does not has correct label on chartWithLabelAsName report viewer.");
                    // Clicking on simple bar tracker via its Y_Axis label
                    chartWithLabelAsNameReportViewer.ReportViewer.ChartView.Bars.ClickOnBarTrackerViaY_AxisLabel("Blake");
                    // Creating drill report dialog instance
                    DrillReportDialog drillReportDialog = new(homepage);
                    // Changing report viewr to grid view
                    drillReportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;
                    // Assertions for view of dialog
                    FrameworkUnitTestAssertion.Assert(drillReportDialog.ReportViewerPart.GridView.IsViewLoaded(),
                       "Fail: Grid view is not loaded on report drill down dialog which is opened after clicking on simple bar tracker of 'Blake' Y_Axis label.");
                    // Assertion that group header is as expected
                    drillReportDialog.ReportViewerPart.GridView.AssertGroupingRowHeader(new[] { "Blake Count(age): 2" },
                        $"Fail: Not getting expected group header on report drill down dialog which is opened after clicking on simple bar tracker of 'Blake' Y_Axis label.");
                    // Assertion that rows are as expected
                    drillReportDialog.ReportViewerPart.GridView.AssertColumnValues("Is Married", 3, new[] { "True", "False" },
                        $"Fail: Not getting expected values under 'Is Married' column on report drill down dialog which is opened after clicking on simple bar tracker of 'Blake' Y_Axis label.");
                    // Closing dialog
                    drillReportDialog.Close();
                    #endregion
                    #region DrillDownOnReportWithMultipleGrouping
                    // Assertion that simple bar tracker is displayed at cordinate having label as '2' on chartWithLabelAsValue report viewer
                    FrameworkUnitTestAssertion.Assert(chartWithLabelAsValueReportViewer.ReportViewer.ChartView.Bars.HasBarTrackerWithLabelText("2"),
                        "Fail: Simple bar tracker having text as '2' is not displayed at on chartWithLabelAsValue report viewer.");
                    // Clicking on simple bar tracker having label as '2'
                    chartWithLabelAsValueReportViewer.ReportViewer.ChartView.Bars.ClickOnBarTrackerViaLabelText("2");
                    // Creating Action menu instance
                    ContextMenu actionmenu = new(driver);
                    // Assertion that action menu is displayed after clicking on simple bar tracker
                    FrameworkUnitTestAssertion.Assert(actionmenu.IsVisibleWithWait(5),
                        "Fail: Action menu is not displayed when clicked on simple bar tracker on chartWithLabelAsValue whose report has multiple grouping.");
                    // Assertion that 'Go To ' action is present on action menu
                    FrameworkUnitTestAssertion.Assert(actionmenu.HasActionPresent("Go To 30"),
                        "Fail: 'Go To 30' action is not present on action menu when clicked on simple bar tracker on chartWithLabelAsValue whose report has multiple grouping.");
                    // Go To changes the chart in place instead of opening a dialog. After it, a Go
                    // Back button and the path '30' appear, and the bars are those under age 30.
                    actionmenu.ClickOnAction("Go To 30");
                    // The spinner wait lets the chart reload before its view is checked again.
                    actionmenu.WaitUntilSpinnerGone();
                    // After Go To, the same viewer must still show the simple bars type, not
                    // another view.
                    FrameworkUnitTestAssertion.Assert(chartWithLabelAsValueReportViewer.ReportViewer.ChartView.Bars.IsTypeViewLoaded(),
                        "Fail: Simple bars chart view is not loaded after clicking on 'Go To 30' action.");
                    // Assertion that GO Back button is displayed on bars chart view after clicking on Go to action on simple bar tracker
                    FrameworkUnitTestAssertion.Assert(chartWithLabelAsValueReportViewer.ReportViewer.ChartView.Bars.GoBackButtonDisplayed,
                        "Fail: Go Back button is not displayed on bars chart view after clicking on 'Go To 30' action.");
                    // Assertion that the gone-to path matches the 'Go To' action
                    chartWithLabelAsValueReportViewer.ReportViewer.ChartView.Bars.AssertGoneToPath("30");
                    // Assertion that report view is refreshed with respect to age = 30
                    chartWithLabelAsValueReportViewer.ReportViewer.ChartView.Bars.AssertBarLabels(new[] { "1", "1" },
                        "Fail: Not getting correct simple bar tracker label on bars chart view after clicking on 'Go To 30' action.");
                    // The bar labelled '2' before Go To becomes two bars of '1' each under age 30.
                    // Clicking one of them opens a drill dialog for one person, with headers '30
                    // [Age]' and 'Blake [First Name]'.
                    chartWithLabelAsValueReportViewer.ReportViewer.ChartView.Bars.ClickOnBarTrackerViaLabelText("1");
                    // Creating drill report dialog instance
                    drillReportDialog = new(homepage);
                    // Changing report viewr to grid view
                    drillReportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;
                    // Assertions for view of dialog
                    FrameworkUnitTestAssertion.Assert(drillReportDialog.ReportViewerPart.GridView.IsViewLoaded(),
                       "Fail: Grid view is not loaded on report drill down dialog which is opened after clicking on simple bar tracker.");
                    // Assertion that group header is as expected
                    drillReportDialog.ReportViewerPart.GridView.AssertGroupingRowHeader(new[] { "30 [Age]", "Blake [First Name]" },
                        $"Fail: Not getting expected group header on report drill down dialog which is opened after clicking on simple bar tracker.");
                    // The single expected value '5.800000000' shows that the dialog holds only
                    // Blake's row. This is the same height that appears in the tooltip in
                    // BasicPropertyTest.
                    drillReportDialog.ReportViewerPart.GridView.AssertColumnValues("Height", 1, new[] { "5.800000000" },
                       $"Fail: Not getting expected values under 'Height' column on report drill down dialog which is opened after clicking on simple bar tracker.");
                    // Closing dialog
                    drillReportDialog.Close();
                    // GoBack undoes the Go To navigation. The Browse region below needs the top
                    // level of the chart, where the bar labelled '2' exists.
                    chartWithLabelAsValueReportViewer.ReportViewer.ChartView.Bars.GoBack();
                    // The spinner is waited on through the existing action menu object before the
                    // view check.
                    actionmenu.WaitUntilSpinnerGone();
                    // Assertion that simple bars chart view is loaded after navigating back to bars vieww form 'Go To 30' action
                    FrameworkUnitTestAssertion.Assert(chartWithLabelAsValueReportViewer.ReportViewer.ChartView.Bars.IsTypeViewLoaded(),
                       "Fail: Simple bars chart view is not loaded after navigating back to charts from 'Go To 30' action .");
                    #endregion
                    #region BrowseAction
                    // Clicking the same '2' bar again opens a new action menu, this time to follow
                    // Browse instead of Go To.
                    chartWithLabelAsValueReportViewer.ReportViewer.ChartView.Bars.ClickOnBarTrackerViaLabelText("2");
                    // The earlier menu object is replaced, so the visibility and action checks
                    // read the menu opened by this click.
                    actionmenu = new(driver);
                    // Assertion that action menu is displayed after clicking on simple bar tracker
                    FrameworkUnitTestAssertion.Assert(actionmenu.IsVisibleWithWait(5),
                        "Fail: Action menu is not displayed when clicked on simple bar tracker on chartWithLabelAsValue whose report has multiple grouping.");
                    // Assertion that 'Browse' action is present on action menu
                    FrameworkUnitTestAssertion.Assert(actionmenu.HasActionPresent("Browse 30"),
                        "Fail: 'Browse 30' action is not present on action menu when clicked on simple bar tracker on chartWithLabelAsValue whose report has multiple grouping.");
                    // Unlike Go To, Browse opens a drill dialog. The dialog lists both people
                    // under age 30, Alex and Blake, which matches the bar count of 2, with heights
                    // 5.1 and 5.8.
                    actionmenu.ClickOnAction("Browse 30");
                    // The dialog is built only after the spinner is gone, so its viewer part is
                    // looked up once Browse has finished loading.
                    actionmenu.WaitUntilSpinnerGone();
                    // Creating drill report dialog instance
                    drillReportDialog = new(homepage);
                    // Changing report viewr to grid view
                    drillReportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;
                    // Assertions for view of dialog
                    FrameworkUnitTestAssertion.Assert(drillReportDialog.ReportViewerPart.GridView.IsViewLoaded(),
                       "Fail: Grid view is not loaded on report drill down dialog which is opened after clicking on 'Browse 30' action.");
                    // Assertion that group header is as expected
                    drillReportDialog.ReportViewerPart.GridView.AssertGroupingRowHeader(new[] { "30 [Age]", "Alex [First Name]", "Blake [First Name]" },
                        $"Fail: Not getting expected group header on report drill down dialog which is opened after clicking on 'Browse 30' action.");
                    // Assertion that browsing is perfom and new row is added to grid view
                    drillReportDialog.ReportViewerPart.GridView.AssertColumnValues("Height", 1, new[] { "5.100000000", "5.800000000" },
                       $"Fail: Not getting expected values under 'Height' column on report drill down dialog which is opened after clicking on 'Browse 30' action.");
                    // Closing dialog
                    drillReportDialog.Close();
                    #endregion
                });
        }
        /// <summary>
        /// Checks that row selection in a parent grid drives the data of a child chart, both with
        /// and without 'Auto Select First Row' on the parent. The page holds two parent and child
        /// pairs, and each parent's selected row decides what its child viewer shows.
        /// </summary>
        [Test]
        public void SelectionBusTest()
        {
            WebTestRunner.RunTest(
                (driver) => {
                    // Opens the same page ID as the other tests, but under the name
                    // 'SelectionBusTestPage'.
                    HomePage homepage = new HomePage(driver, "49d621a4-7e22-11ea-ab4b-0c9d9266b5e4", "SelectionBusTestPage");
                    homepage.WaitForPortalSpinner(TimeSpan.FromSeconds(10));
                    // There are two parent viewers, one with auto-select on and one with it off.
                    // Each is paired with a child viewer whose data follows its parent's selected
                    // row, as the assertions below show.
                    ReportViewerPart reportViewerWithAutoSelect = homepage.GetComponentByID<ReportViewerPart>("29c193f9-d1c9-47a5-947b-367e2d8b8792");
                    ReportViewerPart ChildreportViewerForAutoSelect = homepage.GetComponentByID<ReportViewerPart>("9f7a5897-5625-413f-8dee-873179a62065");
                    ReportViewerPart reportViewerWithAutoSelectFalse = homepage.GetComponentByID<ReportViewerPart>("32107ba4-4def-4291-95c6-bf2979f00f1a");
                    ReportViewerPart ChildreportViewerForAutoSelectFalse = homepage.GetComponentByID<ReportViewerPart>("3d8a736b-3175-4ac0-96c2-c2e2a71fba8d");
                    // Parents are put in Grid mode because rows are selected through GridView.
                    // Children are put in Charts mode, and each child's chart type is set later,
                    // after its data has arrived.
                    reportViewerWithAutoSelect.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    reportViewerWithAutoSelectFalse.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    ChildreportViewerForAutoSelect.ReportViewer.ReportViewMode = ReportViewMode.Charts;
                    ChildreportViewerForAutoSelectFalse.ReportViewer.ReportViewMode = ReportViewMode.Charts;
                    // All four views must load before any selection is checked.
                    FrameworkUnitTestAssertion.Assert(reportViewerWithAutoSelect.ReportViewer.GridView.IsViewLoaded(), "Fail: reportViewerWithAutoSelect does not loaded on the page. ");
                    FrameworkUnitTestAssertion.Assert(reportViewerWithAutoSelectFalse.ReportViewer.GridView.IsViewLoaded(), "Fail: reportViewerWithAutoSelectFalse does not loaded on the page. ");
                    FrameworkUnitTestAssertion.Assert(ChildreportViewerForAutoSelect.ReportViewer.ChartView.IsViewLoaded(), "Fail: ChildreportViewerForAutoSelect does not loaded on the page. ");
                    FrameworkUnitTestAssertion.Assert(ChildreportViewerForAutoSelectFalse.ReportViewer.ChartView.IsViewLoaded(),"Fail: ChildreportViewerForAutoSelectFalse does not loaded on the page. ");
                    // Assertion that first row is not selected by default
                    FrameworkUnitTestAssertion.Assert(
                      !reportViewerWithAutoSelectFalse.ReportViewer.GridView.HasRowSelected("0"),
                      "Fail: First row of report viewer is default selected even after keeping 'Auto Select First Row' as false.");
                    // With auto-select off and no row selected, the child chart has no data and
                    // must show its empty message.
                    FrameworkUnitTestAssertion.Assert(ChildreportViewerForAutoSelectFalse.ReportViewer.ChartView.HasNoDataWithWait(5),
                       "Fail: 'No data to display' message is not shown on charts view when no row is selected on the parent report viewer");
                    // Selecting second row of reportViewerWithAutoSelectFalse
                    reportViewerWithAutoSelectFalse.ReportViewer.GridView.SelectRowByIndex(1);
                    // Assertion that second row is selected
                    FrameworkUnitTestAssertion.Assert(
                      reportViewerWithAutoSelectFalse.ReportViewer.GridView.HasRowSelected("1"),
                      "Fail: Second row is not selected after clicking on it on reportViewerWithAutoSelectFalse.");
                    // Selecting a parent row reloads the child, so its spinner is awaited before
                    // the chart type is set and labels are read.
                    ChildreportViewerForAutoSelectFalse.WaitUntilSpinnerGone();
                    // Setting chart type for report viewer of ChildreportViewerForAutoSelectFalse as simple bars
                    ChildreportViewerForAutoSelectFalse.ReportViewer.ChartView.Type = SimpleBars;
                    // Selecting row index 1 on the parent gives the child one bar, on axis label
                    // '6.200000000 1'. The next assertion expects that bar to be labelled '22'.
                    FrameworkUnitTestAssertion.Assert(ChildreportViewerForAutoSelectFalse.ReportViewer.ChartView.Bars.BarChart.HasAxisLabel("6.200000000 1",10), 
                       "Fail: '6.200000000 1' axis label is not displayed on ChildreportViewerForAutoSelectFalse after selecting second row on reportViewerWithAutoSelectFalse .");
                    ChildreportViewerForAutoSelectFalse.ReportViewer.ChartView.Bars.AssertBarLabels(new[] { "22" },
                                        $"Fail: Not getting correct bar tracker on ChildreportViewerForAutoSelectFalse after selecting second row on reportViewerWithAutoSelectFalse ."); 
                    // Assert that first row of reportViewerWithAutoSelect is selected
                    FrameworkUnitTestAssertion.Assert(reportViewerWithAutoSelect.ReportViewer.GridView.HasRowSelected("0"),
                      "Fail: First row is not selected by default even after keeping 'Auto Select First Row' as true.");
                    // Setting chart type for ChildreportViewerForAutoSelect report viewer as simple bars
                    ChildreportViewerForAutoSelect.ReportViewer.ChartView.Type = SimpleBars;
                    // Assertion that 5.500000000 1' bar is created on ChildreportViewerForAutoSelect after first row is selected on reportViewerWithAutoSelect report viewer
                    FrameworkUnitTestAssertion.Assert(ChildreportViewerForAutoSelect.ReportViewer.ChartView.Bars.BarChart.HasAxisLabel("5.500000000 1", 10),
                       "Fail: '5.500000000 1' axis label is not displayed on ChildreportViewerForAutoSelect after first row is selected on reportViewerWithAutoSelect .");
                    // Selecting third row of report viewer with id as 29c193f9-d1c9-47a5-947b-367e2d8b8792
                    reportViewerWithAutoSelect.ReportViewer.GridView.SelectRowByIndex(2);
                    // Assertion that axis label '6.000000000 1' is added on chart view of report viewer with id as 9f7a5897-5625-413f-8dee-873179a62065
                    FrameworkUnitTestAssertion.Assert(ChildreportViewerForAutoSelect.ReportViewer.ChartView.Bars.BarChart.HasAxisLabel("6.000000000 1", 10),
                      "Fail: '6.000000000 1' axis label is not displayed on ChildreportViewerForAutoSelect after third row is selected on reportViewerWithAutoSelect .");
                    // Assertion that bar trackers of ChildreportViewerForAutoSelect are as expected
                    ChildreportViewerForAutoSelect.WaitUntilSpinnerGone();
                    // After the third row (index 2) is selected, the child's bars are labelled 27
                    // and 30. The child's grid view below shows the same numbers as Sum(age) group
                    // values, so these bar labels are age sums.
                    ChildreportViewerForAutoSelect.ReportViewer.ChartView.Bars.AssertBarLabels(new[] { "27", "30" },
                       $"Fail: Not getting correct bar tracker on ChildreportViewerForAutoSelect after selecting third row on reportViewerWithAutoSelect.");
                    // switching view mode of ChildreportViewerForAutoSelect from charts view to grid view
                    CommonReportViewTest.SwitchViewMode(ReportViewMode.Grid, ChildreportViewerForAutoSelect);
                    // Switching the mode reloads the child, so the spinner is awaited first. Then
                    // the page model's mode is set to Grid before its GridView is used.
                    ChildreportViewerForAutoSelect.WaitUntilSpinnerGone();
                    ChildreportViewerForAutoSelect.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    // Assertion that ChildreportViewerForAutoSelect is loaded with grid view
                    FrameworkUnitTestAssertion.Assert(ChildreportViewerForAutoSelect.ReportViewer.GridView.IsViewLoaded(),
                       "Fail: ChildreportViewerForAutoSelect is not loaded with grid view after switching mode from charts view.");
                    // The child grid groups by height and sums age per group: 5.8 gives 30 and 6.0
                    // gives 27. These are the bar labels charted just before, in a different
                    // order.
                    ChildreportViewerForAutoSelect.ReportViewer.GridView.AssertGroupingRowHeader(new[] { "5.800000000 Sum(age): 30", "6.000000000 Sum(age): 27" },
                        $"Fail: Not getting expected group header on grid view of ChildreportViewerForAutoSelect.");
                    // Selecting fourth row of reportViewerWithAutoSelect report viewer
                    reportViewerWithAutoSelect.ReportViewer.GridView.SelectRowByIndex(3);
                    // Selecting the fourth row (index 3) reloads the child grid, which must settle
                    // before its Age column is read.
                    ChildreportViewerForAutoSelect.WaitUntilSpinnerGone();
                    // Asserting that correct row is loaded on ChildreportViewerForAutoSelect grid view as 30
                    ChildreportViewerForAutoSelect.ReportViewer.GridView.AssertColumnValues("Age", 2, new[] { "30" },
                        $"Fail: Not getting expected values under 'Age' column on grid view of ChildreportViewerForAutoSelect after selecting fourth row on reportViewerWithAutoSelect.");
                    // switching view mode of ChildreportViewerForAutoSelect from grid view to charts view
                    CommonReportViewTest.SwitchViewMode(ReportViewMode.Charts, ChildreportViewerForAutoSelect);
                    // After switching back to Charts, the same order is kept as elsewhere: wait
                    // for the spinner, set the mode, then set SimpleBars before Bars is used.
                    ChildreportViewerForAutoSelect.WaitUntilSpinnerGone(); 
                    ChildreportViewerForAutoSelect.ReportViewer.ReportViewMode = ReportViewMode.Charts;
                    ChildreportViewerForAutoSelect.ReportViewer.ChartView.Type = SimpleBars;
                    // Assertion that ChildreportViewerForAutoSelect is loaded with simple bars chart view
                    FrameworkUnitTestAssertion.Assert(ChildreportViewerForAutoSelect.ReportViewer.ChartView.Bars.IsViewLoaded(),
                      "Fail: ChildreportViewerForAutoSelect is not loaded with Area Chart view after switching mode from grid view.");
                    // For the fourth parent row, the child charts one bar on '5.100000000 1'
                    // labelled 30. This matches the single Age value of 30 read in grid mode.
                    FrameworkUnitTestAssertion.Assert(ChildreportViewerForAutoSelect.ReportViewer.ChartView.Bars.BarChart.HasAxisLabel("5.100000000 1", 10),
                       "Fail: '5.100000000 1' axis label is not displayed on ChildreportViewerForAutoSelect after selecting fourth row on reportViewerWithAutoSelect.");
                    // Assertion that bar trackers are displayedd as expected
                    ChildreportViewerForAutoSelect.ReportViewer.ChartView.Bars.AssertBarLabels(new[] { "30" },
                                        $"Fail: Not getting correct bar tracker on ChildreportViewerForAutoSelect after selecting fourth row on reportViewerWithAutoSelect.");
                });
        }
    }
}
