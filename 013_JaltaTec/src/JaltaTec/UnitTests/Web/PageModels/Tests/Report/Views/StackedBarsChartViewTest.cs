/*
 * Drives a web portal page through Selenium to check how report viewers render and behave as
 * stacked-bar charts. Each test runs inside WebTestRunner.RunTest: it builds a HomePage from the
 * supplied driver, waits for the portal spinner, looks up ReportViewerPart components by ID, and
 * sets each one's view mode before asserting on it. BasicPropertyTest and DrillDownTest open the
 * same page with the same viewer IDs, while SelectionBusTest opens a second page where selecting
 * grid rows changes the data of other viewers. A new page-model object is built after each click
 * that opens a drill-down dialog or action menu, and each drill-down dialog is closed before the
 * chart is used again. Checks go either through FrameworkUnitTestAssertion.Assert with a failure
 * message or through Assert-prefixed helpers that fail on their own.
 */
using System;
using JaltaTec.UnitTests.Web.PageModels.Report.Views;
using OpenQA.Selenium.Remote;
using NUnit.Framework;
using TorveNor.ServiceLayer;
using JaltaTec.UnitTests.Web.PageModels.Report;
using TorveNor.Utilities.FrameworkUnitTests;
using TorveNor.Design.Properties;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using OpenQA.Selenium;
using JaltaTec.UnitTests.Web.PageModels.Action;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Report.Views
{
    [FrameworkUnitTestCategory("Page Controls", "Page Reports", 
        "Charts")]
    [TestFixture]
    public class StackedBarsChartViewTest : BaseUnitTest
    {
        /// <summary>
        /// Checks the property-driven rendering of four stacked-bar viewers on one page: title
        /// shown or hidden, title text, the Show Data button, axis label grouping, step, min, max,
        /// label truncation, tooltip text and bar colours.
        /// </summary>
        [Test]
        public void BasicPropertyTest()
        {
            // The lambda's driver argument is the only handle on the browser; it goes to HomePage
            // here and, in DrillDownTest, to ContextMenu as well.
            WebTestRunner.RunTest((driver) =>
            {
                // The page is identified by an ID string and a page name. DrillDownTest uses the
                // same pair, and SelectionBusTest uses the same ID with a different page name.
                HomePage homePage = new HomePage(driver, "60e0ac9d-7e1d-11ea-ab4b-0c9d9266b5e4", "BasicPropertyTestPage");

                // Waits, for at most ten seconds, for the portal's loading spinner to clear before
                // any component is looked up by ID.
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(10));
                
                // Variable numbers do not follow lookup order. The viewer with the ID starting
                // 50a55ad2 is reportViewerPart here but reportViewerPart1 in DrillDownTest, and
                // the one starting 4899def6 is reportViewerPart1 here but reportViewerPart2 there;
                // keep that in mind when matching expectations across the two tests.
                ReportViewerPart reportViewerPart3 = homePage.GetComponentByID<ReportViewerPart>(
                    "6c51ee58-8635-4ccd-8cb5-74287585553d");
                // Every viewer in this file that gets a chart type has its ReportViewMode set to
                // Charts first; the same two-step pattern repeats for each viewer below.
                reportViewerPart3.ReportViewer.ReportViewMode = ReportViewMode.Charts;
                    reportViewerPart3.ReportViewer.ChartView.Type
                        = ChartTypes.StackedBars;

                ReportViewerPart reportViewerPart2 = homePage.GetComponentByID<ReportViewerPart>(
                    "2112a1cf-c4db-445f-a725-ae6d5efdf5b3");
                reportViewerPart2.ReportViewer.ReportViewMode = ReportViewMode.Charts;
                    reportViewerPart2.ReportViewer.ChartView.Type
                        = ChartTypes.StackedBars;

                ReportViewerPart reportViewerPart = homePage.GetComponentByID<ReportViewerPart>(
                    "50a55ad2-fa45-497e-a12f-6b0269e866d5");
                reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Charts;
                    reportViewerPart.ReportViewer.ChartView.Type = ChartTypes.StackedBars;


                ReportViewerPart reportViewerPart1 = homePage.GetComponentByID<ReportViewerPart>(
                    "4899def6-d3ec-4200-b63b-bb359a7eb49f");
                reportViewerPart1.ReportViewer.ReportViewMode = ReportViewMode.Charts;
                    reportViewerPart1.ReportViewer.ChartView.Type = ChartTypes.StackedBars;

                // This checks the generic chart view on one viewer, while the next assertion
                // checks the stacked-bars type view on another; IsViewLoaded and IsTypeViewLoaded
                // are separate levels of the same viewer.
                FrameworkUnitTestAssertion.Assert(reportViewerPart3.ReportViewer.ChartView.IsViewLoaded(),
                    "Fail: Chart view is not loaded as default view on report viewer when passed 'Charts'" +
                    " to its default view property.");

                FrameworkUnitTestAssertion.Assert(reportViewerPart2.ReportViewer.ChartView.StackedBars.
                    IsTypeViewLoaded(), "Fail: Stacked bars chart view is not loaded as default view on report " +
                    "viewer when no other charts type is present on report..");

                // Positive HasAxisLabel checks in this file pass 10 as the second argument, and
                // negated checks pass 2.
                FrameworkUnitTestAssertion.Assert(reportViewerPart3.ReportViewer.ChartView.StackedBars.
                    BarChart.HasAxisLabel("Adrian", 10), "Fail: 'Adrian' axis label is not" +
                    " displayed on chartWithLabelAsName.");

                // Unlike the boolean checks around it, this helper asserts on its own; it takes
                // the expected count of 4 first and the number 10 last.
                reportViewerPart2.ReportViewer.ChartView.StackedBars.BarChart.AsssertAxisLabelCount(4,
                    ("Fail: Not getting expected axis label count on chartWithLabelAsNone."), 10);

                // Looks for a bar tracker whose label reads exactly "5.5" on this viewer, passing
                // 0 as the trailing argument.
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.ChartView.StackedBars.
                    BarChart.HasBarTrackerWithLabelText("5.5", 0), "Fail: '5.5' bar label is not" +
                    " displayed on chartWithLabelAsValue.");

                // These two title checks are a pair: one viewer must show its title and the other,
                // through the negation, must not.
                FrameworkUnitTestAssertion.Assert(reportViewerPart2.ReportViewer.ChartView.StackedBars.
                    BarChart.IsTitleDisplayed, "Fail: Title is not displayed on chartWithLabelAsNone" +
                    " report viewer when passed value as true to its 'Show Title' property.");

                FrameworkUnitTestAssertion.Assert(!reportViewerPart1.ReportViewer.ChartView.StackedBars.
                    BarChart.IsTitleDisplayed, "Fail: Title is displayed on chartWithLabelAsNone report viewer" +
                    " when passed value as false to its 'Show Title' property.");

                // The title is read into a variable first so the failure message can report the
                // actual text. The comparison is an exact, case-sensitive string equality with
                // "Age X Count".
                String actualTitle = reportViewerPart.ReportViewer.ChartView.StackedBars.BarChart.Title;
                FrameworkUnitTestAssertion.Assert(actualTitle == "Age X Count", 
                    "Fail: Given title is not displayed on chartWithLabelAsValue report viewer, " +
                    "expected 'Age X Count' but getting '"+ actualTitle + "'.");

                // The button must be visible here because the next step clicks it to open the
                // drill-down dialog.
                FrameworkUnitTestAssertion.Assert(reportViewerPart3.ReportViewer.ChartView.StackedBars.
                    BarChart.IsShowDataButtonDisplayed, "Fail: 'Show Data' button is not displayed on " +
                    "chartWithLabelAsName report viewer when passed value as true to its 'Show data button' property.");

                reportViewerPart3.ReportViewer.ChartView.StackedBars.BarChart.ClickOnShowDataButton();

                // The dialog wrapper is built only after the click, from homePage, so it wraps the
                // dialog that the Show Data click opened.
                DrillReportDialog drillReportDialog = new DrillReportDialog(homePage);

                // The dialog's viewer is put in Grid mode before its GridView is queried.
                drillReportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;

                FrameworkUnitTestAssertion.Assert(drillReportDialog.ReportViewerPart.GridView.
                    IsViewLoaded(), "Fail: Grid view is not loaded on report drill down dialog which is " +
                    "opened after clicking on 'Show Data' button.");

                // The drill-down grid lists all four names, including Marta, even though the chart
                // on this viewer is later expected to show no 'Marta' axis label but an 'Other'
                // one. The dialog reports the underlying groups rather than the chart's grouped
                // axis.
                drillReportDialog.ReportViewerPart.GridView.AssertGroupingRowHeader(new 
                    string[] { "Abel Average(height): 5", "Adrian Average(height): 6",
                    "Marta Average(height): 6", "Simon Average(height): 6" }, "Fail: Not getting expected group header" +
                    " on report drill down dialog which is opened after clicking on 'Show Data' button.");

                  // The dialog is closed before the chart checks resume, because the following
                  // assertions read the page's charts again.
                  drillReportDialog.Close();

                // Uses the dedicated hidden check instead of negating IsShowDataButtonDisplayed.
                FrameworkUnitTestAssertion.Assert(reportViewerPart1.ReportViewer.ChartView.StackedBars.
                    BarChart.IsShowDataButtonHidden, "Fail: 'Show Data' button is displayed on chartWithLabelAsNameAndValue" +
                    " report viewer when passed value as false to its 'Show data button' property.");

                // Repeats the earlier 'Adrian' axis check, this time after the drill-down dialog
                // has closed.
                FrameworkUnitTestAssertion.Assert(reportViewerPart3.ReportViewer.ChartView.StackedBars.
                    BarChart.HasAxisLabel("Adrian", 10), "Fail: 'Adrian' axis label is not" +
                    " displayed on chartWithLabelAsName.");

                // With 'Over X Value' at 2, the messages expect 'Marta' to be gone from this axis
                // and an 'Other' label to appear in the next check. The two assertions together
                // show that the low-value entries were folded into one bar.
                FrameworkUnitTestAssertion.Assert(!reportViewerPart3.ReportViewer.ChartView.StackedBars.
                    BarChart.HasAxisLabel("Marta", 10), "Fail: 'Marta' axis label is " +
                    " displayed on chartWithLabelAsName when 'Over X Value' is set to 2.");

                FrameworkUnitTestAssertion.Assert(reportViewerPart3.ReportViewer.ChartView.StackedBars.
                    BarChart.HasAxisLabel("Other", 10), "Fail: 'Other' axis label is not" +
                    " displayed on chartWithLabelAsName when 'Over X Value' is set to 2.");

                // The expected bar labels are passed as an ordered array of strings; "2" is also
                // the label text that the default-colour check at the end of this test looks up on
                // the same viewer.
                reportViewerPart3.ReportViewer.ChartView.StackedBars.AssertBarLabels(new string[] { "2", "6.2",
                    "5.9","5.1" }, "Fail: Not getting correct stacked bar tracker label when 'Over X Value' is set to 2.");

                // These step checks and the Min checks below all target the same viewer and agree
                // with ticks that start at 0.5 and step by 1.5: 0.5, 2, 3.5, 5, 6.5, 8, 9.5, 11,
                // 12.5. So "2", "3.5", "6.5" and "12.5" must appear, "1.5" and "2.5" fall between
                // ticks, and "0" lies below the minimum.
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.ChartView.StackedBars.
                    BarChart.HasAxisLabel("2", 10), "Fail: '2' axis label is not" +
                    " displayed on chartWithLabelAsValue, when step value is set to 1.5");

                // A negated check; "2.5" is not on the 0.5-plus-1.5 tick series, so it must be
                // absent.
                FrameworkUnitTestAssertion.Assert(!reportViewerPart.ReportViewer.ChartView.StackedBars.
                    BarChart.HasAxisLabel("2.5", 2), "Fail: '1' axis label is displayed on chartWithLabelAsValue," +
                    " when step value is set to 1.5");

                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.ChartView.StackedBars.
                    BarChart.HasAxisLabel("6.5", 10), "Fail: '6.5' axis label is not" +
                    " displayed on chartWithLabelAsValue, when step value is set to 1.5");

                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.ChartView.StackedBars.
                    BarChart.HasAxisLabel("12.5", 10), "Fail: '12.5' axis label is not" +
                    " displayed on chartWithLabelAsValue, when step value is set to 1.5");

                // "1.5" would be a tick if the axis started at 0, so its absence confirms the
                // series is offset by the 0.5 minimum.
                FrameworkUnitTestAssertion.Assert(!reportViewerPart.ReportViewer.ChartView.StackedBars.
                    BarChart.HasAxisLabel("1.5", 2), "Fail: '1.5' axis label is displayed on chartWithLabelAsValue," +
                    " when step value is set to 1.5");

                // The Min value of 0.5 is itself the first tick, so "0.5" must appear.
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.ChartView.StackedBars.
                    BarChart.HasAxisLabel("0.5", 10), "Fail: '0.5' axis label is not " +
                    "displayed on chartWithLabelAsNone, when Min value is set to 0.5");

                FrameworkUnitTestAssertion.Assert(!reportViewerPart.ReportViewer.ChartView.StackedBars.
                    BarChart.HasAxisLabel("2.5", 2), "Fail: '2.5' axis label is displayed on chartWithLabelAsNone," +
                    " when Min value is set to 0.5");

                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.ChartView.StackedBars.
                    BarChart.HasAxisLabel("3.5", 10), "Fail: '3.5' axis label is not " +
                    "displayed on chartWithLabelAsNone, when Min value is set to 0.5");

                // Nothing below the 0.5 minimum is drawn, so "0" must be absent.
                FrameworkUnitTestAssertion.Assert(!reportViewerPart.ReportViewer.ChartView.StackedBars.
                    BarChart.HasAxisLabel("0", 2), "Fail: '0' axis label is displayed on chartWithLabelAsNone," +
                    " when Min value is set to 0.5");

                // With Max at 8 on this viewer, "8" and "2" must appear as labels and "9", above
                // the maximum, must not.
                FrameworkUnitTestAssertion.Assert(reportViewerPart1.ReportViewer.ChartView.StackedBars.
                    BarChart.HasAxisLabel("8", 10), "Fail: '8' axis label is not " +
                    "displayed on chartWithLabelAsNameAndValue, when Max value is set to 8");

                FrameworkUnitTestAssertion.Assert(reportViewerPart1.ReportViewer.ChartView.StackedBars.
                    BarChart.HasAxisLabel("2", 10), "Fail: '1' axis label is not displayed on" +
                    " chartWithLabelAsNameAndValue, when Max value is set to 8");

                FrameworkUnitTestAssertion.Assert(!reportViewerPart1.ReportViewer.ChartView.StackedBars.
                    BarChart.HasAxisLabel("9", 2), "Fail: '9' axis label is displayed on" +
                    " chartWithLabelAsNameAndValue, when Max value is set to 8");

                // With the maximum label length set, each axis label keeps the start and the end
                // of its text and puts an ellipsis in between. The expected strings must carry
                // that exact '…' character, and the tooltip check below shows the untruncated
                // "5.100000000: 1".
                FrameworkUnitTestAssertion.Assert(reportViewerPart1.ReportViewer.ChartView.StackedBars.
                    BarChart.HasAxisLabel("6.0…00000 1", 10), "Fail: '6.0…00000 1' axis label is not " +
                    "displayed on chartWithLabelAsNameAndValue, when maximum label length is set to 4");

                FrameworkUnitTestAssertion.Assert(reportViewerPart1.ReportViewer.ChartView.StackedBars.
                    BarChart.HasAxisLabel("5.1…00000 1", 10), "Fail: '5.1…00000 1' axis label is not " +
                    "displayed on chartWithLabelAsNameAndValue, when maximum label length is set to 4");

                // The bar is found through its Y-axis label, so the argument must be the truncated
                // text as displayed, not the full value.
                reportViewerPart1.ReportViewer.ChartView.StackedBars.HoverOnBarTrackerViaY_AxisLabel("5.1…00000 1");

                FrameworkUnitTestAssertion.Assert(reportViewerPart1.ReportViewer.ChartView.StackedBars.BarChart.
                    IsToolTipDisplayed(), "Fail: Tool tip is not displayed after hover on stacked bar tracker when" +
                    " maximum label length is set to 8 ");

                // The tooltip text is captured after the hover above and compared exactly, colon
                // included, so the failure message can show what was actually read.
                string actualToolTipText = reportViewerPart1.ReportViewer.ChartView.StackedBars.BarChart.ToolTipText;

                FrameworkUnitTestAssertion.Assert(actualToolTipText == "5.100000000: 1",
                    "Fail: Not getting expected text on tool tip when hovered on stacked bar tracker of '5.100000000: 1" +
                    "' Y_label axis, expected '5.100000000: 1' but getting '"+ actualToolTipText +"'");

                // Colours are compared as "rgb(r, g, b)" strings with the spacing exactly as
                // written; the trailing 0 is passed alongside the label text "2".
                reportViewerPart.ReportViewer.ChartView.StackedBars.AssertAppliedColorViabBarLabelText
                    ("2", "rgb(255, 0, 0)", "Fail: Given color is not applied to the bar tracker of chartWithLabelAsNone", 0);

                // The expected default colour comes from BaseChartsView.DEFAULT_COLOR_1, so this
                // check follows that constant if it changes.
                reportViewerPart3.ReportViewer.ChartView.StackedBars.AssertAppliedColorViabBarLabelText
                    ("2", BaseChartsView.DEFAULT_COLOR_1, "Fail: Default color is not applied to the bar tracker of chartWithLabelAsName" +
                    " when no color is given."); 
            });
        }

        /// <summary>
        /// Exercises clicking stacked bar trackers. On one viewer a click opens a drill-down dialog
        /// directly; on the other a click opens an action menu, whose 'Go To 30' entry moves the
        /// chart into a sub-level with a Go Back button and whose 'Browse 22' entry opens a
        /// drill-down dialog.
        /// </summary>
        [Test]
        public void DrillDownTest()
        {
            WebTestRunner.RunTest((driver) =>
            {
                // Same page and viewer IDs as BasicPropertyTest, so property settings asserted
                // there, such as truncated labels and colours, also shape the expectations here.
                HomePage homePage = new HomePage(driver, "60e0ac9d-7e1d-11ea-ab4b-0c9d9266b5e4", "BasicPropertyTestPage");

                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(10));

                ReportViewerPart reportViewerPart1 = homePage.GetComponentByID<ReportViewerPart>(
                    "50a55ad2-fa45-497e-a12f-6b0269e866d5");
                reportViewerPart1.ReportViewer.ReportViewMode = ReportViewMode.Charts;
                reportViewerPart1.ReportViewer.ChartView.Type
                    = ChartTypes.StackedBars;

                ReportViewerPart reportViewerPart2 = homePage.GetComponentByID<ReportViewerPart>(
                    "4899def6-d3ec-4200-b63b-bb359a7eb49f");
                reportViewerPart2.ReportViewer.ReportViewMode = ReportViewMode.Charts;
                reportViewerPart2.ReportViewer.ChartView.Type
                    = ChartTypes.StackedBars;

                FrameworkUnitTestAssertion.Assert(reportViewerPart2.ReportViewer.ChartView.StackedBars.
                    IsTypeViewLoaded(), "Fail: Stacked bars chart view is not loaded as default view on report " +
                    "viewer when no other charts type is present on report.");

                // Counts every tracker segment in the chart, not the number of axis labels; this
                // viewer is expected to have 10.
                int barTrackerCount = reportViewerPart2.ReportViewer.ChartView.StackedBars.TotalCountOfBarTrackers;
                FrameworkUnitTestAssertion.Assert(barTrackerCount == 10, String.Format("Fail: Not getting correct number of bar tracker" +
                    " on chartWithLabelAsNameAndValue as stacked bar, expected '10' but getting '{0}'.", barTrackerCount));

                
                // Asserts on its own and fails the test, rather than returning a flag, for the
                // bars at that truncated label.
                reportViewerPart2.ReportViewer.ChartView.StackedBars.BarChart.AssertStackedBars("6.0…00000 1", 2);

                FrameworkUnitTestAssertion.Assert(reportViewerPart2.ReportViewer.ChartView.StackedBars.HasBarTrackerViaOnY_Axis
                    ("6.0…00000 1"), "Fail: Stacked bar tracker is not displayed at '6…00 6' Y_Axis label on chartWithLabelAsNameAndValue report viewer.");

                // Checked against axis values "0" and "1"; together with the later "1" to "7"
                // check for the tracker labelled "6", this matches stacking where the second
                // segment starts where the first ends: 1 + 6 = 7.
                FrameworkUnitTestAssertion.Assert(reportViewerPart2.ReportViewer.ChartView.StackedBars.
                    IsBarTrackerViaY_LabelDisplayedBetweenCorrectAxis("6.0…00000 1", "0", "1"),
                    "Fail: Stacked bar tracker of '6…00 6' Y_Axis label does not displayed between correct axis on" +
                    " chartWithLabelAsNameAndValue report viewer.");

                // Clicking by the Y-axis label hits the first tracker at that label and opens a
                // drill-down dialog directly, without an action menu.
                reportViewerPart2.ReportViewer.ChartView.StackedBars.ClickOnBarTrackerViaY_AxisLabel("6.0…00000 1");

                DrillReportDialog drillReportDialog = new DrillReportDialog(homePage);
                drillReportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;

                FrameworkUnitTestAssertion.Assert(drillReportDialog.ReportViewerPart.GridView.
                    IsViewLoaded(), "Fail: Grid view is not loaded on report drill down dialog which is " +
                    "opened after clicking on first stacked bar tracker of '6…00 6' Y_Axis label.");

                // The group header shows the full value "6.000000000", not the truncated axis text
                // used to find the bar.
                drillReportDialog.ReportViewerPart.GridView.AssertGroupingRowHeader(new
                    string[] { "6.000000000 Median(height): 6"}, "Fail: Not getting expected group header" +
                    " on report drill down dialog which is opened after clicking on first stacked bar tracker " +
                    "of '6…00 6' Y_Axis label.");

                // Every AssertColumnValues call in this file passes 5 and false as its last two
                // arguments; only the column name, the integer before the array and the expected
                // values change.
                drillReportDialog.ReportViewerPart.GridView.AssertColumnValues("Is Married", 3, new string[]
                    { "False"}, "Fail: Not getting expected values under 'Is Married' column on report drill down" +
                    " dialog which is opened after first clicking on stacked bar tracker of '6…00 6'" +
                    " Y_Axis label.", 5, false);

                drillReportDialog.Close();

                // The dialog must be reported closed before the viewer is used again.
                FrameworkUnitTestAssertion.Assert(drillReportDialog.IsDialogClosed(), 
                    "Fail: Report drill down dialog does not get closed after click on close button");

                // Waits for the viewer's spinner after the dialog closes, so the next label checks
                // read the reloaded chart.
                reportViewerPart2.WaitUntilSpinnerGone();

                FrameworkUnitTestAssertion.Assert(reportViewerPart2.ReportViewer.ChartView.StackedBars.
                    Y_AxisHasCorrectBarLabel("6.0…00000 1", "6", 1), "Fail: Stacked bar tracker" +
                    " of '6…00 6' Y_Axis label does not has correct label on chartWithLabelAsNameAndValue report viewer.");

                FrameworkUnitTestAssertion.Assert(reportViewerPart2.ReportViewer.ChartView.StackedBars.
                    IsBarTrackerViaLabelTextDisplayedBetweenCorrectAxis("6", "1","7", 1),
                    "Fail: Stacked bar tracker having text as 7 does not displayed between correct axis" +
                    " on chartWithLabelAsNameAndValue report viewer.");

                // Reaches the second tracker at the same Y label through its own label text "6"
                // with 0 as the trailing argument, instead of through the axis label. That is why
                // the dialog below has the same group header but a different row.
                reportViewerPart2.ReportViewer.ChartView.StackedBars.ClickOnBarTrackerViaLabelText("6", 0);

                // The variable is reassigned to a fresh wrapper for the dialog that this click
                // opened; the earlier instance referred to a dialog that is now closed.
                drillReportDialog = new DrillReportDialog(homePage);
                drillReportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;

                FrameworkUnitTestAssertion.Assert(drillReportDialog.ReportViewerPart.GridView.
                    IsViewLoaded(), "Fail: Grid view is not loaded on report drill down dialog which is " +
                    "opened after clicking on second stacked bar tracker of '6…00 6' Y_Axis label.");

                drillReportDialog.ReportViewerPart.GridView.AssertGroupingRowHeader(new
                    string[] { "6.000000000 Median(height): 6"}, "Fail: Not getting expected group header" +
                    " on report drill down dialog which is opened after clicking on second stacked bar tracker" +
                    " of '6…00 6' Y_Axis label.");

                drillReportDialog.ReportViewerPart.GridView.AssertColumnValues("First Name", 0, new string[]
                    { "Adrian" }, "Fail: Not getting expected values under 'First Name' column on report " +
                    "drill down dialog which is opened after second clicking on stacked bar tracker of" +
                    " '6…00 6' Y_Axis label.", 5, false);

                drillReportDialog.Close();

                // Colour checks on the other viewer, each pairing a bar label text with the
                // trailing number 0, 1 or 0 and an exact rgb string.
                reportViewerPart1.ReportViewer.ChartView.StackedBars.AssertAppliedColorViabBarLabelText
                    ("6", "rgb(146, 208, 80)", "Fail: Given color is not applied on bar" +
                    " tracker with text 7.1 on chartWithLabelAsValue.", 0);

                reportViewerPart1.ReportViewer.ChartView.StackedBars.AssertAppliedColorViabBarLabelText
                    ("6.2", "rgb(255, 255, 0)", "Fail: Given color is not applied on bar" +
                    " tracker with text 13.4 on chartWithLabelAsValue.", 1);

                reportViewerPart1.ReportViewer.ChartView.StackedBars.AssertAppliedColorViabBarLabelText
                    ("2", "rgb(255, 0, 0)", "Fail: Given color is not applied on bar" +
                    " tracker with text 1 on chartWithLabelAsValue.", 0);

                // This viewer has 12 tracker segments, compared with 10 on the other one.
                barTrackerCount = reportViewerPart1.ReportViewer.ChartView.StackedBars.TotalCountOfBarTrackers;
                FrameworkUnitTestAssertion.Assert(barTrackerCount == 12, String.Format("Fail: Not getting correct number of bar" +
                    " tracker on chartWithLabelAsValue as stacked bar, expected '12' but getting '{0}'.", barTrackerCount));

                reportViewerPart1.ReportViewer.ChartView.StackedBars.BarChart.AssertStackedBars("2", 3);

                FrameworkUnitTestAssertion.Assert(reportViewerPart1.ReportViewer.ChartView.StackedBars.
                    HasBarTrackerWithLabelText("5.8", 0), "Fail: Stacked bar tracker having " +
                    "text as '5.8' is not displayed at on chartWithLabelAsValue report viewer.");

                // On this viewer a tracker click opens an action menu instead of a drill-down
                // dialog; the messages tie this to the report having multiple grouping.
                reportViewerPart1.ReportViewer.ChartView.StackedBars.ClickOnBarTrackerViaLabelText("5.8", 2);

                // ContextMenu is built from the raw driver rather than from homePage, after the
                // click that opens it.
                ContextMenu contextMenu = new ContextMenu(driver);

                // Waits up to 5 for the menu to show before any action is looked up.
                FrameworkUnitTestAssertion.Assert(contextMenu.IsVisibleWithWait(5),
                    "Fail: Action menu is not displayed when clicked on stacked bar tracker having" +
                    " text as '12.899999999999999' on chartWithLabelAsValue whose report has multiple grouping.");

                FrameworkUnitTestAssertion.Assert(contextMenu.HasActionPresent("Go To 30", 5), "Fail: 'Go To 30' action" +
                    " is not present on action menu when clicked on stacked bar tracker having text as" +
                    " '12.899999999999999' on chartWithLabelAsValue whose report has multiple grouping.");

                // Clicking the action and then waiting on the spinner lets the chart reload into
                // the 'Go To 30' level before the view checks run.
                contextMenu.ClickOnAction("Go To 30");
                contextMenu.WaitUntilSpinnerGone();

                FrameworkUnitTestAssertion.Assert(reportViewerPart1.ReportViewer.ChartView.StackedBars.
                    IsTypeViewLoaded(), "Fail: Stacked bars chart view is not loaded after clicking on" +
                    " 'Go To 30' action.");

                // The Go Back button and the gone-to path "30" confirm that the chart is now
                // inside the sub-level rather than back at the top.
                FrameworkUnitTestAssertion.Assert(reportViewerPart1.ReportViewer.ChartView.StackedBars.
                    GoBackButtonDisplayed, "Fail: Go Back button is not displayed on bars chart view" +
                    " after clicking on 'Go To 30' action.");

                reportViewerPart1.ReportViewer.ChartView.StackedBars.AssertGoneToPath("30");

                // Inside the 'Go To 30' level the labels repeat ("5.8" and "5.1" twice each), so
                // later clicks by label text pass a trailing number alongside the repeated text.
                reportViewerPart1.ReportViewer.ChartView.StackedBars.AssertBarLabels(new string[]
                    { "5.8","5.1", "5.8","5.1"}, "Fail: Not getting correct stacked bar tracker" +
                    " label on bars chart view after clicking on 'Go To 30' action.");

                reportViewerPart1.ReportViewer.ChartView.StackedBars.BarChart.AssertStackedBars("1", 3);

                // At this sub-level a tracker click opens a drill-down dialog directly, without
                // the action menu seen at the top level.
                reportViewerPart1.ReportViewer.ChartView.StackedBars.ClickOnBarTrackerViaLabelText("5.8",1);

                drillReportDialog = new DrillReportDialog(homePage);
                drillReportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;

                FrameworkUnitTestAssertion.Assert(drillReportDialog.ReportViewerPart.GridView.
                    IsViewLoaded(), "Fail: Grid view is not loaded on report drill down dialog which is " +
                    "opened after clicking on stacked bar tracker.");

                // The header has two levels, Age 30 from the 'Go To 30' path and the clicked
                // person's First Name. With a single row, Min and Max are both 5.8.
                drillReportDialog.ReportViewerPart.GridView.AssertGroupingRowHeader(new
                    string[] { "30 [Age] Min(height): 5.8,Max(height): 5.8", "Adrian [First Name] Min(height): 5.8,Max(height): 5.8"},
                    "Fail: Not getting expected group header" +
                    " on report drill down dialog which is opened after clicking on stacked bar tracker.");

                drillReportDialog.ReportViewerPart.GridView.AssertColumnValues("Height", 1, new string[]
                    { "5.800000000" }, "Fail: Not getting expected values under 'Height' column on report" +
                    " drill down dialog which is opened after clicking on stacked bar tracker.", 5, false);

                drillReportDialog.Close();

                FrameworkUnitTestAssertion.Assert(drillReportDialog.IsDialogClosed(),
                    "Fail: Report drill down dialog does not get closed after click on close button");

                // The spinner wait here is on reportViewerPart2, while the clicks before and after
                // it target reportViewerPart1.
                reportViewerPart2.WaitUntilSpinnerGone();                

                // Same pattern with the "5.1" tracker; the dialog is expected to show Abel under
                // Age 30.
                reportViewerPart1.ReportViewer.ChartView.StackedBars.ClickOnBarTrackerViaLabelText("5.1", 1);

                drillReportDialog = new DrillReportDialog(homePage);
                drillReportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;

                FrameworkUnitTestAssertion.Assert(drillReportDialog.ReportViewerPart.GridView.
                    IsViewLoaded(), "Fail: Grid view is not loaded on report drill down dialog which is " +
                    "opened after clicking on stacked bar tracker.");

                drillReportDialog.ReportViewerPart.GridView.AssertGroupingRowHeader(new
                    string[] { "30 [Age] Min(height): 5.1,Max(height): 5.1", "Abel [First Name] Min(height): 5.1,Max(height): 5.1"},
                    "Fail: Not getting expected group header" +
                    " on report drill down dialog which is opened after clicking on stacked bar tracker.");

                drillReportDialog.ReportViewerPart.GridView.AssertColumnValues("Height", 1, new string[]
                    { "5.100000000" }, "Fail: Not getting expected values under 'Height' column on report" +
                    " drill down dialog which is opened after clicking on stacked bar tracker.", 5, false);

                drillReportDialog.Close();

                // Leaves the 'Go To 30' level; the wait reuses the earlier context menu object's
                // spinner wait before the type view is checked.
                reportViewerPart1.ReportViewer.ChartView.StackedBars.GoBack();
                contextMenu.WaitUntilSpinnerGone();

                FrameworkUnitTestAssertion.Assert(reportViewerPart1.ReportViewer.ChartView.StackedBars.
                    IsTypeViewLoaded(), "Fail: Stacked bars chart view is not loaded after navigating back to charts" +
                    " from 'Go To 30' action .");
               
                // Back at the top level, a click opens an action menu again, this time offering
                // 'Browse 22'.
                reportViewerPart1.ReportViewer.ChartView.StackedBars.ClickOnBarTrackerViaLabelText("6.2", 2);

                // A new ContextMenu is built for this click rather than reusing the one from the
                // 'Go To 30' step.
                contextMenu = new ContextMenu(driver);

                FrameworkUnitTestAssertion.Assert(contextMenu.IsVisibleWithWait(5),
                    "Fail: Action menu is not displayed when clicked on stacked bar tracker on chartWithLabelAsValue" +
                    " whose report has multiple grouping.");

                FrameworkUnitTestAssertion.Assert(contextMenu.HasActionPresent("Browse 22", 5), "Fail: 'Browse 22'" +
                    " action is not present on action menu when clicked on stacked bar tracker on chartWithLabelAsValue" +
                    " whose report has multiple grouping.");

                // Unlike 'Go To 30', which navigated inside the chart, 'Browse 22' opens a
                // drill-down dialog, so a new DrillReportDialog is built after the spinner clears.
                contextMenu.ClickOnAction("Browse 22");
                contextMenu.WaitUntilSpinnerGone();

                drillReportDialog = new DrillReportDialog(homePage);
                drillReportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;

                FrameworkUnitTestAssertion.Assert(drillReportDialog.ReportViewerPart.GridView.
                    IsViewLoaded(), "Fail: Grid view is not loaded on report drill down dialog which" +
                    " is opened after clicking on 'Browse 22' action.");

                // The header pairs Age 22 with the person Simon, matching the 6.2 height later
                // found in the Height column.
                drillReportDialog.ReportViewerPart.GridView.AssertGroupingRowHeader(new
                    string[] { "22 [Age] Min(height): 6.2,Max(height): 6.2", "Simon [First Name] Min(height): 6.2,Max(height): 6.2" },
                    "Fail: Not getting expected group header" +
                    " on report drill down dialog which is opened after clicking on 'Browse 22' action.");

                drillReportDialog.ReportViewerPart.GridView.AssertColumnValues("Height", 1, new string[]
                    { "6.200000000" }, "Fail: Not getting expected values under 'Height' column on report" +
                    " drill down dialog which is opened after clicking on 'Browse 22' action.", 5, false);

                drillReportDialog.Close();
            });
        }

        /// <summary>
        /// Checks how row selection in grid viewers drives other viewers on the same page. With no
        /// row selected, the dependent chart shows no data, and each selection reloads the
        /// dependent viewer, whose chart and grid contents are then checked.
        /// </summary>
        [Test]
        public void SelectionBusTest()
        {  
            WebTestRunner.RunTest((driver) =>
            {
                // Same page ID as the other tests, but the "SelectionBusTestPage" name, with its
                // own set of viewer IDs.
                HomePage homePage = new HomePage(driver, "60e0ac9d-7e1d-11ea-ab4b-0c9d9266b5e4", "SelectionBusTestPage");

                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(10));

                // Two selection chains are exercised. Selecting a row in
                // reportViewerWithAutoSelectFalse reloads reportViewerWithAutoSelect, and the row
                // selection in childReportViewerForAutoSelectFalse drives
                // childreportViewerForAutoSelect.
                ReportViewerPart childReportViewerForAutoSelectFalse = homePage.GetComponentByID<ReportViewerPart>(
                    "29c193f9-d1c9-47a5-947b-367e2d8b8792");

                ReportViewerPart childreportViewerForAutoSelect = homePage.GetComponentByID<ReportViewerPart>(
                    "9f7a5897-5625-413f-8dee-873179a62065");

                ReportViewerPart reportViewerWithAutoSelectFalse = homePage.GetComponentByID<ReportViewerPart>(
                    "32107ba4-4def-4291-95c6-bf2979f00f1a");

                ReportViewerPart reportViewerWithAutoSelect = homePage.GetComponentByID<ReportViewerPart>(
                    "3d8a736b-3175-4ac0-96c2-c2e2a71fba8d");

                // The two source viewers are set to Grid, because rows are selected on them, and
                // the two dependent viewers are set to Charts.
                childReportViewerForAutoSelectFalse.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                reportViewerWithAutoSelectFalse.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                childreportViewerForAutoSelect.ReportViewer.ReportViewMode = ReportViewMode.Charts;
                reportViewerWithAutoSelect.ReportViewer.ReportViewMode = ReportViewMode.Charts;

                FrameworkUnitTestAssertion.Assert(childReportViewerForAutoSelectFalse.ReportViewer.GridView.
                    IsViewLoaded(), "Fail: reportViewerWithAutoSelect does not loaded on the page. ");

                FrameworkUnitTestAssertion.Assert(reportViewerWithAutoSelectFalse.ReportViewer.GridView.
                    IsViewLoaded(), "Fail: reportViewerWithAutoSelectFalse does not loaded on the page. ");

                FrameworkUnitTestAssertion.Assert(childreportViewerForAutoSelect.ReportViewer.
                    ChartView.IsViewLoaded(), "Fail: ChildreportViewerForAutoSelect does not loaded on the page. ");

                FrameworkUnitTestAssertion.Assert(reportViewerWithAutoSelect.ReportViewer.ChartView.IsViewLoaded(),
                    "Fail: ChildreportViewerForAutoSelectFalse does not loaded on the page. ");

                // Row index 0 must not be selected at load; the trailing 2 is passed with the
                // index string.
                FrameworkUnitTestAssertion.Assert(!reportViewerWithAutoSelectFalse.ReportViewer.GridView.
                    HasRowSelected("0", 2),
                    "Fail: First row of report viewer is default selected even after keeping 'Auto Select First Row' as false.");

                // Without a selected source row, the dependent chart is expected to show its
                // no-data state, waiting up to 5.
                FrameworkUnitTestAssertion.Assert(reportViewerWithAutoSelect.ReportViewer.
                    ChartView.HasNoDataWithWait(5),
                    "Fail: 'No data to display' message is not shown on charts view when no row is selected on the parent report viewer");

                // Selecting row index 1 on the source grid is what triggers the dependent chart to
                // load data.
                reportViewerWithAutoSelectFalse.ReportViewer.GridView.SelectRowByIndex(1);

                FrameworkUnitTestAssertion.Assert(reportViewerWithAutoSelectFalse.ReportViewer.GridView.
                    HasRowSelected("1", 2),
                    "Fail: Second row is not selected after clicking on it on reportViewerWithAutoSelectFalse.");

                // The chart type is set only after the dependent viewer's spinner clears, because
                // the viewer reloads after the selection.
                reportViewerWithAutoSelect.WaitUntilSpinnerGone();

                reportViewerWithAutoSelect.ReportViewer.ChartView.Type = ChartTypes.StackedBars;

                // Here the axis label carries the full "6.200000000 1" text, with no ellipsis, and
                // the single bar is labelled "22".
                FrameworkUnitTestAssertion.Assert(reportViewerWithAutoSelect.ReportViewer.ChartView.
                    StackedBars.BarChart.HasAxisLabel("6.200000000 1", 10),
                    "Fail: '6.200000000 22' axis label is not displayed on ChildreportViewerForAutoSelectFalse " +
                    "after selecting second row on reportViewerWithAutoSelectFalse .");

                reportViewerWithAutoSelect.ReportViewer.ChartView.StackedBars.
                    AssertBarLabels(new string[] { "22" }, "Fail: Not getting correct bar tracker on " +
                    "ChildreportViewerForAutoSelectFalse after selecting second row on reportViewerWithAutoSelectFalse .");

                // This grid already has row index 0 selected without a click, so its dependent
                // chart has data before any selection is made in this test.
                FrameworkUnitTestAssertion.Assert(childReportViewerForAutoSelectFalse.ReportViewer.GridView.
                    HasRowSelected("0", 2), "Fail: First row is not selected by default even after keeping" +
                    " 'Auto Select First Row' as true.");

                childreportViewerForAutoSelect.ReportViewer.ChartView.Type = ChartTypes.StackedBars;

                FrameworkUnitTestAssertion.Assert(childreportViewerForAutoSelect.ReportViewer.ChartView.
                    StackedBars.BarChart.HasAxisLabel("5.500000000 1", 10), "Fail: '5.500000000 25' axis label is" +
                    " not displayed on ChildreportViewerForAutoSelect after first row is selected on reportViewerWithAutoSelect .");

                // Selecting row index 2 reloads the dependent chart, which should then show two
                // bars labelled "27" and "30".
                childReportViewerForAutoSelectFalse.ReportViewer.GridView.SelectRowByIndex(2);

                childreportViewerForAutoSelect.WaitUntilSpinnerGone();

                FrameworkUnitTestAssertion.Assert(childreportViewerForAutoSelect.ReportViewer.ChartView.
                    StackedBars.BarChart.HasAxisLabel("6.000000000 1", 10), "Fail: '6.000000000 27' axis label is" +
                    " not displayed on ChildreportViewerForAutoSelect after third row is selected on reportViewerWithAutoSelect .");

                childreportViewerForAutoSelect.ReportViewer.ChartView.StackedBars.AssertBarLabels(
                    new string[] { "27", "30" }, "Fail: Not getting correct bar tracker on " +
                    "ChildreportViewerForAutoSelect after selecting third row on reportViewerWithAutoSelect.");

                // The UI switch goes through the shared CommonReportViewTest helper, and the
                // viewer's ReportViewMode is set only after the spinner clears; the switch back to
                // charts below follows the same order.
                CommonReportViewTest.SwitchViewMode(ReportViewMode.Grid, childreportViewerForAutoSelect);
                childreportViewerForAutoSelect.WaitUntilSpinnerGone();
                childreportViewerForAutoSelect.ReportViewer.ReportViewMode = ReportViewMode.Grid;

                FrameworkUnitTestAssertion.Assert(childreportViewerForAutoSelect.ReportViewer.GridView.
                    IsViewLoaded(), "Fail: ChildreportViewerForAutoSelect is not loaded with grid view after switching mode" +
                    " from charts view.");

                // The grid headers repeat the chart's data for the same selection: Sum(age) values
                // of 30 and 27 match the "27" and "30" bars checked just before.
                childreportViewerForAutoSelect.ReportViewer.GridView.AssertGroupingRowHeader(
                    new string[] { "5.800000000 Sum(age): 30", "6.000000000 Sum(age): 27" }, "Fail: Not getting expected group" +
                    " header on grid view of ChildreportViewerForAutoSelect.");

                // Selecting row index 3 reloads the dependent viewer while it is in Grid mode, so
                // the result is first checked through the Age column.
                childReportViewerForAutoSelectFalse.ReportViewer.GridView.SelectRowByIndex(3);

                childreportViewerForAutoSelect.WaitUntilSpinnerGone();

                childreportViewerForAutoSelect.ReportViewer.GridView.AssertColumnValues("Age", 2, new string[]
                    { "30" }, "Fail: Not getting expected values under 'Age' column on grid view of " +
                    "ChildreportViewerForAutoSelect after selecting fourth row on reportViewerWithAutoSelect.", 5, false);

                CommonReportViewTest.SwitchViewMode(ReportViewMode.Charts, childreportViewerForAutoSelect);
                childreportViewerForAutoSelect.WaitUntilSpinnerGone();
                childreportViewerForAutoSelect.ReportViewer.ReportViewMode = ReportViewMode.Charts;
                // The chart type is set again after switching back to charts, before any
                // stacked-bars check.
                childreportViewerForAutoSelect.ReportViewer.ChartView.Type = ChartTypes.StackedBars;

                FrameworkUnitTestAssertion.Assert(childreportViewerForAutoSelect.ReportViewer.ChartView.
                    StackedBars.IsViewLoaded(), "Fail: ChildreportViewerForAutoSelect is not loaded with Area" +
                    " Chart view after switching mode from grid view.");

                // The chart and grid agree for the same selection: the single bar "30" matches the
                // Age value 30 found in the grid before the switch.
                FrameworkUnitTestAssertion.Assert(childreportViewerForAutoSelect.ReportViewer.ChartView.
                    StackedBars.BarChart.HasAxisLabel("5.100000000 1", 10), "Fail: '5.100000000 30' axis label is " +
                    "not displayed on ChildreportViewerForAutoSelect after selecting fourth row on reportViewerWithAutoSelect.");

                childreportViewerForAutoSelect.ReportViewer.ChartView.StackedBars.AssertBarLabels(new string[]
                    { "30"}, "Fail: Not getting correct bar tracker on " +
                    "ChildreportViewerForAutoSelect after selecting fourth row on reportViewerWithAutoSelect.");
            });
        }

    }
}
