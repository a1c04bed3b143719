using System;
using NUnit.Framework;
using OpenQA.Selenium.Remote;
using TorveNor.Utilities.FrameworkUnitTests;
using JaltaTec.UnitTests.Web.PageModels.Action;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.Report;
using JaltaTec.UnitTests.Web.PageModels.Report.Views;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Report.Views
{
    /// <summary>
    /// The category groups these tests with the other page report chart tests when a run is
    /// filtered.
    /// </summary>
    [FrameworkUnitTestCategory("Page Controls", "Page Reports", "Charts")]
    [TestFixture]
    public class BarsChartViewTest: BaseUnitTest
    {
        [Test]
        public void BasicPropertyTest()
        {
            // Each test gets its own browser session through the runner, so no state is carried
            // over between tests.
            WebTestRunner.RunTest((driver) =>
            {
                // All tests open pages under the same portal folder id and pick the page by name.
                // Part ids are looked up on that page.
                HomePage homePage = new HomePage(driver, "3ec1109d-7805-11ea-ab43-0c9d9266b5e4", "BasicPropertyTestPage");
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(10));

                // Part with 'LabelText' as 'name'
                ReportViewerPart reportViewerWithLabelAsName = homePage.GetComponentByID<ReportViewerPart>("6c51ee58-8635-4ccd-8cb5-74287585553d");
                // The view mode is set before the chart type, because the chart type only applies
                // once the charts view is showing.
                reportViewerWithLabelAsName.ReportViewer.ReportViewMode = ReportViewMode.Charts;
                reportViewerWithLabelAsName.ReportViewer.ChartView.Type = ChartTypes.Bars;

                // Part with 'LabelText' as 'none'
                ReportViewerPart reportViewerWithLabelAsNone = homePage.GetComponentByID<ReportViewerPart>("2112a1cf-c4db-445f-a725-ae6d5efdf5b3");
                reportViewerWithLabelAsNone.ReportViewer.ReportViewMode = ReportViewMode.Charts;
                reportViewerWithLabelAsNone.ReportViewer.ChartView.Type = ChartTypes.Bars;

                // Part with 'LabelText' as 'value'
                ReportViewerPart reportViewerWithLabelAsValue = homePage.GetComponentByID<ReportViewerPart>("50a55ad2-fa45-497e-a12f-6b0269e866d5");
                reportViewerWithLabelAsValue.ReportViewer.ReportViewMode = ReportViewMode.Charts;
                reportViewerWithLabelAsValue.ReportViewer.ChartView.Type = ChartTypes.Bars;

                // Part with 'LabelText' as 'NameAndValue'
                ReportViewerPart reportViewerWithLabelAsNameAndValue = homePage.GetComponentByID<ReportViewerPart>("4899def6-d3ec-4200-b63b-bb359a7eb49f");
                reportViewerWithLabelAsNameAndValue.ReportViewer.ReportViewMode = ReportViewMode.Charts;
                reportViewerWithLabelAsNameAndValue.ReportViewer.ChartView.Type = ChartTypes.Bars;

                // All chart parts should have Bars chart view and not the pie or column chart view because they do not have their reports.
                FrameworkUnitTestAssertion.Assert(reportViewerWithLabelAsName.ReportViewer.ChartView.IsViewLoaded(), $"Fail: Chart view is not loaded as default view on report viewer when passed 'Charts' to its default view property.");
                // Only one part is checked for the Bars type here. The assertions on the other
                // parts below fail too if their charts did not load.
                FrameworkUnitTestAssertion.Assert(reportViewerWithLabelAsNone.ReportViewer.ChartView.Bars.IsTypeViewLoaded(), "Fail: Bars Chart view is not loaded as default view on report viewer when no other charts type is present on report..");

                #region ---Chart Labels Test---

                // Chart had 'LabelText' as 'name'
                FrameworkUnitTestAssertion.Assert(reportViewerWithLabelAsName.ReportViewer.ChartView.Bars.BarChart.HasAxisLabel("Avery", 10), "Fail: 'Avery' axis label is not displayed on chartWithLabelAsName.");

                // Chart had 'LabelText' as 'none'
                reportViewerWithLabelAsNone.ReportViewer.ChartView.Bars.BarChart.AsssertAxisLabelCount(6, "Fail: Not getting expected axis label count on chartWithLabelAsNone.");

                // Chart had 'LabelText' as 'value'
                FrameworkUnitTestAssertion.Assert(reportViewerWithLabelAsValue.ReportViewer.ChartView.Bars.BarChart.HasAxisLabel("1"), "Fail: '1' axis label is not displayed on chartWithLabelAsValue.");

                // Chart had 'LabelText' as 'NameAndValue'
                FrameworkUnitTestAssertion.Assert(reportViewerWithLabelAsNameAndValue.ReportViewer.ChartView.Bars.BarChart.HasAxisLabel("6…00 1"), "Fail: '6…00 1' axis label is not displayed on chartWithLabelAsNameAndValue.");

                #endregion

                #region ---Show Data Button Test---

                // Chart had 'LabelText' as 'Name and showDataButton' is set to true
                FrameworkUnitTestAssertion.Assert(reportViewerWithLabelAsName.ReportViewer.ChartView.Bars.BarChart.IsShowDataButtonDisplayed, $"Fail: 'Show Data' button is not displayed on chartWithLabelAsName report viewer when passed value as true to its 'Show data button' property.");

                // Chart had 'LabelText' as 'NameValue' and 'showDataButton' is set to false
                FrameworkUnitTestAssertion.Assert(reportViewerWithLabelAsNameAndValue.ReportViewer.ChartView.Bars.BarChart.IsShowDataButtonHidden, "Fail: 'Show Data' button is displayed on chartWithLabelAsNameAndValue report viewer when passed value as false to its 'Show data button' property.");

                // clicking on 'Show data' button should open report having its even group as same as that of the bar on which it is clicked on chartWithLabelAsName
                reportViewerWithLabelAsName.ReportViewer.ChartView.Bars.BarChart.ClickOnShowDataButton();
                // The dialog object is created only after the click, because it attaches to the
                // drill-down dialog the click has just opened.
                DrillReportDialog drillReport = new DrillReportDialog(homePage);
                // The drill-down dialog is switched to grid mode because the group header and
                // column checks below only work in the grid view.
                drillReport.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;
                FrameworkUnitTestAssertion.Assert(drillReport.ReportViewerPart.GridView.IsViewLoaded(), $"Fail: Grid view is not loaded on report drill down dialog which is opened after clicking on 'Show Data' button.");
                // 'Show Data' opens the whole report behind the chart, so every first-name group
                // appears, not only the ones drawn as separate bars.
                drillReport.ReportViewerPart.GridView.AssertGroupingRowHeader(new[] { "Avery", "Blake", "Casey", "Drew" }, "Fail: Not getting expected group header on report drill down dialog which is opened after clicking on 'Show Data' button.");
                // The dialog must be closed before the page's charts are used again, or it stays
                // over them.
                drillReport.Close();

                #endregion

                #region ---Chart Title and Axis Related Test---

                // Chart had 'LabelText' as 'none'
                FrameworkUnitTestAssertion.Assert(reportViewerWithLabelAsNone.ReportViewer.ChartView.Bars.BarChart.IsTitleDisplayed, "Fail: Title is not displayed on chartWithLabelAsNone report viewer when passed value as true to its 'Show Title' property.");
                // Chart had 'LabelText' as 'NameAndValue'
                FrameworkUnitTestAssertion.Assert(!reportViewerWithLabelAsNameAndValue.ReportViewer.ChartView.Bars.BarChart.IsTitleDisplayed, "Fail: Title is displayed on chartWithLabelAsNone report viewer when passed value as false to its 'Show Title' property.");

                // Chart had 'LabelText' as 'value'
                string actualTitle = reportViewerWithLabelAsValue.ReportViewer.ChartView.Bars.BarChart.Title;
                // The title is compared exactly, so spacing and case must match the configured
                // value.
                FrameworkUnitTestAssertion.Assert(actualTitle == "Age X Count", $"Fail: Given title is not displayed on chartWithLabelAsValue report viewer, expected 'Age X Count' but getting '{actualTitle}'.");

                // Chart had 'LabelText' as 'name'
                FrameworkUnitTestAssertion.Assert(reportViewerWithLabelAsName.ReportViewer.ChartView.Bars.BarChart.HasAxisLabel("Blake", 10), "Fail: 'Blake' axis label is not displayed on chartWithLabelAsName.");
                // 'Over X Value' is 2, so only the first names stay as their own axis labels and
                // the rest fold into one 'Other' label. 'Blake' must be present and 'Casey' must
                // not.
                FrameworkUnitTestAssertion.Assert(!reportViewerWithLabelAsName.ReportViewer.ChartView.Bars.BarChart.HasAxisLabel("Casey", 10), "Fail: 'Casey' axis label is  displayed on chartWithLabelAsName when 'Over X Value' is set to 2.");
                FrameworkUnitTestAssertion.Assert(reportViewerWithLabelAsName.ReportViewer.ChartView.Bars.BarChart.HasAxisLabel("Other", 10), "Fail: 'Other' axis label is not displayed on chartWithLabelAsName when 'Over X Value' is set to 2.");
                // Three bar labels are expected: one per named label that is kept, plus the
                // 'Other' bar. A different 'Over X Value' changes both the count and the values.
                reportViewerWithLabelAsName.ReportViewer.ChartView.Bars.AssertBarLabels(new[] { "1", "2", "1" }, "Fail: Not getting correct bar tracker label when 'Over X Value' is set to 2.");

                // Chart had 'LabelText' as 'value'
                FrameworkUnitTestAssertion.Assert(reportViewerWithLabelAsValue.ReportViewer.ChartView.Bars.BarChart.HasAxisLabel("0.4", 10), "Fail: '0.4' axis label is not displayed on chartWithLabelAsValue, when step value is set to 0.4");
                // With a step of 0.4, labels fall on 0.4, 0.8, 1.2 and so on. A value such as 0.5
                // is never a multiple of the step, so it must not appear.
                FrameworkUnitTestAssertion.Assert(!reportViewerWithLabelAsValue.ReportViewer.ChartView.Bars.BarChart.HasAxisLabel("0.5", 2), "Fail: '0.5' axis label is displayed on chartWithLabelAsValue, when step value is set to 0.4");
                FrameworkUnitTestAssertion.Assert(reportViewerWithLabelAsValue.ReportViewer.ChartView.Bars.BarChart.HasAxisLabel("1.2", 10), "Fail: '1.2' axis label is not displayed on chartWithLabelAsValue, when step value is set to 0.4");
                // 2.8 is seven steps of 0.4 and the last label within the max of 3. The next step,
                // 3.2, is past the max and is checked as absent below.
                FrameworkUnitTestAssertion.Assert(reportViewerWithLabelAsValue.ReportViewer.ChartView.Bars.BarChart.HasAxisLabel("2.8", 10), "Fail: '2.8' axis label is not displayed on chartWithLabelAsValue, when step value is set to 0.4");
                // this test will make sure that value 3.2 will not be displayed on axis because it is out of range.
                // step value and max value is set by the user.
                FrameworkUnitTestAssertion.Assert(!reportViewerWithLabelAsValue.ReportViewer.ChartView.Bars.BarChart.HasAxisLabel("3.2", 2), "Fail: '3.2' axis label is displayed on chartWithLabelAsValue, when step value is set to 0.4 and max value is 3");

                // Chart had 'LabelText' as 'none'
                FrameworkUnitTestAssertion.Assert(reportViewerWithLabelAsNone.ReportViewer.ChartView.Bars.BarChart.HasAxisLabel("2.5", 10), "Fail: '2.5' axis label is not displayed on chartWithLabelAsNone, when Min value is set to 2.5");
                // The min value of 2.5 moves the axis start off zero, so labels below it, such as
                // '2' and '0', must not be drawn.
                FrameworkUnitTestAssertion.Assert(!reportViewerWithLabelAsNone.ReportViewer.ChartView.Bars.BarChart.HasAxisLabel("2", 2), "Fail: '2' axis label is displayed on chartWithLabelAsNone, when Min value is set to 2.5");
                FrameworkUnitTestAssertion.Assert(reportViewerWithLabelAsNone.ReportViewer.ChartView.Bars.BarChart.HasAxisLabel("2.8", 2), "Fail: '2.8' axis label is not displayed on chartWithLabelAsNone, when Min value is set to 2.5");
                FrameworkUnitTestAssertion.Assert(!reportViewerWithLabelAsNone.ReportViewer.ChartView.Bars.BarChart.HasAxisLabel("0", 2), "Fail: '0' axis label is displayed on chartWithLabelAsNone, when Min value is set to 2.5");

                // Chart had 'LabelText' as 'NameAndValue'
                FrameworkUnitTestAssertion.Assert(reportViewerWithLabelAsNameAndValue.ReportViewer.ChartView.Bars.BarChart.HasAxisLabel("5"), "Fail: '5' axis label is not displayed on chartWithLabelAsNameAndValue, when Max value is set to 5");
                FrameworkUnitTestAssertion.Assert(reportViewerWithLabelAsNameAndValue.ReportViewer.ChartView.Bars.BarChart.HasAxisLabel("1"), "Fail: '1' axis label is not displayed on chartWithLabelAsNameAndValue, when Max value is set to 5");
                FrameworkUnitTestAssertion.Assert(!reportViewerWithLabelAsNameAndValue.ReportViewer.ChartView.Bars.BarChart.HasAxisLabel("6", 2), "Fail: '6' axis label is displayed on chartWithLabelAsNameAndValue, when Max value is set to 5");
                // A maximum label length of 4 cuts long labels and puts an ellipsis in the middle.
                // These checks use the shortened text exactly as it is rendered, ellipsis
                // included.
                FrameworkUnitTestAssertion.Assert(reportViewerWithLabelAsNameAndValue.ReportViewer.ChartView.Bars.BarChart.HasAxisLabel("6…00 1"), "Fail: '6…00 1' axis label is not displayed on chartWithLabelAsNameAndValue, when maximum label length is set to 4");
                FrameworkUnitTestAssertion.Assert(reportViewerWithLabelAsNameAndValue.ReportViewer.ChartView.Bars.BarChart.HasAxisLabel("5…00 1"), "Fail: '5…00 1' axis label is not displayed on chartWithLabelAsNameAndValue, when maximum label length is set to 4");
                // this test will mouse hover on tracker of '5…00 1' axis .
                reportViewerWithLabelAsNameAndValue.ReportViewer.ChartView.Bars.HoverOnBarTrackerViaY_AxisLabel("5…00 1");
                FrameworkUnitTestAssertion.Assert(reportViewerWithLabelAsNameAndValue.ReportViewer.ChartView.Bars.BarChart.IsToolTipDisplayed(), "Fail: Tool tip is not displayed after hover on bar tracker when maximum label length is set to 4 ");
                string actualtool = reportViewerWithLabelAsNameAndValue.ReportViewer.ChartView.Bars.BarChart.ToolTipText;
                // The tooltip carries the full name and value, '5.800000000: 1', not the shortened
                // '5…00 1'. This shows that shortening affects only the axis label.
                FrameworkUnitTestAssertion.Assert(actualtool == "5.800000000: 1", $"Fail: Not getting expected text on tool tip when hovered on bar tracker of '5…00 1' Y_label axis, expected '5.800000000: 1' but getting '{actualtool}'");

                #endregion

                #region---Chart Color Test---

                // No colour is configured for this chart, so the bar must take the first default
                // chart colour.
                reportViewerWithLabelAsValue.ReportViewer.ChartView.Bars.AssertAppliedColorViabBarLabelText("2", BaseChartsView.DEFAULT_COLOR_1, "Fail: Default color is not applied to the bar tracker of chartWithLabelAsName when no color is given.");

                #endregion
            });
        }

        [Test]
        public void DrillDownTest()
        {
            // The same page is opened again, so this test does not depend on anything done in
            // BasicPropertyTest.
            WebTestRunner.RunTest((driver) =>
            {
                HomePage homePage = new HomePage(driver, "3ec1109d-7805-11ea-ab43-0c9d9266b5e4", "BasicPropertyTestPage");
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(10));

                // Part with 'LabelText' as 'name'
                ReportViewerPart reportViewerWithLabelAsName = homePage.GetComponentByID<ReportViewerPart>("6c51ee58-8635-4ccd-8cb5-74287585553d");
                reportViewerWithLabelAsName.ReportViewer.ReportViewMode = ReportViewMode.Charts;
                reportViewerWithLabelAsName.ReportViewer.ChartView.Type = ChartTypes.Bars;

                // Part with 'LabelText' as 'value'
                ReportViewerPart reportViewerWithLabelAsValue = homePage.GetComponentByID<ReportViewerPart>("50a55ad2-fa45-497e-a12f-6b0269e866d5");
                reportViewerWithLabelAsValue.ReportViewer.ReportViewMode = ReportViewMode.Charts;
                reportViewerWithLabelAsValue.ReportViewer.ChartView.Type = ChartTypes.Bars;

                // All chart parts should have Bars chart view and not the pie or column chart view because they do not have their reports.
                FrameworkUnitTestAssertion.Assert(reportViewerWithLabelAsName.ReportViewer.ChartView.Bars.IsTypeViewLoaded(), "Fail: Bars Chart view is not loaded as default view on report viewer when no other charts type is present on report.");

                #region ---Drill Down Test---

                // bar tracker with the first name as Y_Axis label must be present on chart at report grouping level 30
                FrameworkUnitTestAssertion.Assert(reportViewerWithLabelAsName.ReportViewer.ChartView.Bars.HasBarTrackerViaOnY_Axis("Blake"), "Fail: Bar tracker is not displayed at 'Blake' Y_Axis label on chartWithLabelAsName report viewer.");
                // 'Blake' shows a bar labelled '2', which matches the two rows expected in the
                // drill-down below.
                FrameworkUnitTestAssertion.Assert(reportViewerWithLabelAsName.ReportViewer.ChartView.Bars.Y_AxisHasCorrectBarLabel("Blake", "2", 0), "Fail: Bar tracker of 'Blake' Y_Axis label does not has correct label on chartWithLabelAsName report viewer.");
                // This report has a single grouping, so clicking a bar opens the drill-down dialog
                // directly instead of an action menu.
                reportViewerWithLabelAsName.ReportViewer.ChartView.Bars.ClickOnBarTrackerViaY_AxisLabel("Blake");
                DrillReportDialog drillReport = new DrillReportDialog(homePage);
                drillReport.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;
                FrameworkUnitTestAssertion.Assert(drillReport.ReportViewerPart.GridView.IsViewLoaded(), "Fail: Grid view is not loaded on report drill down dialog which is opened after clicking on bar tracker of 'Blake' Y_Axis label.");
                // Only the 'Blake' group comes back, so the drill-down is filtered to the clicked
                // bar.
                drillReport.ReportViewerPart.GridView.AssertGroupingRowHeader(new[] { "Blake" }, $"Fail: Not getting expected group header on report drill down dialog which is opened after clicking on bar tracker of 'Blake' Y_Axis label.");
                // this will make sure we are getting 'Is married' column in third position, which is default 
                drillReport.ReportViewerPart.GridView.AssertColumnValues("Is Married", 3, new[] { "True", "False" }, "Fail: Not getting expected values under 'Is Married' column on report drill down dialog which is opened after clicking on bar tracker of 'Blake' Y_Axis label.");
                drillReport.Close();
                // The next bar click needs the dialog fully gone, so closing is checked rather
                // than assumed.
                FrameworkUnitTestAssertion.Assert(drillReport.IsDrillReportDialogClosed(), "Fail: Report drill down dialog does not gets closed after clicking on its cross icon.");

                // bar tracker with text '2' must be present on chart at report grouping level 30
                FrameworkUnitTestAssertion.Assert(reportViewerWithLabelAsValue.ReportViewer.ChartView.Bars.HasBarTrackerWithLabelText("2", 0), "Fail: Bar tracker having text as '2' is not displayed at on chartWithLabelAsValue report viewer.");
                // This report groups on more than one column, so the click opens an action menu
                // instead of a dialog.
                reportViewerWithLabelAsValue.ReportViewer.ChartView.Bars.ClickOnBarTrackerViaLabelText("2", 0);
                // this will make sure its report has multiple grouping because it will report a options menu instead of opening report drill down dialog.
                ContextMenu contextMenu = new ContextMenu(driver);
                FrameworkUnitTestAssertion.Assert(contextMenu.IsVisibleWithWait(), $"Fail: Action menu is not displayed when clicked on bar tracker on chartWithLabelAsValue whose report has multiple grouping.");
                FrameworkUnitTestAssertion.Assert(contextMenu.HasActionPresent("Go To 30"), "Fail: 'Go To 30' action is not present on action menu when clicked on bar tracker on chartWithLabelAsValue whose report has multiple grouping.");
                // 'Go To 30' redraws the chart one grouping level deeper, inside the clicked
                // group, on the same part.
                contextMenu.ClickOnAction("Go To 30");
                // The chart reloads after the action, and the bar checks below would run against
                // the old chart if they did not wait here.
                contextMenu.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(reportViewerWithLabelAsValue.ReportViewer.ChartView.Bars.IsTypeViewLoaded(), $"Fail: Bars Chart view is not loaded after clicking on 'Go To 30' action.");
                FrameworkUnitTestAssertion.Assert(reportViewerWithLabelAsValue.ReportViewer.ChartView.Bars.GoBackButtonDisplayed, $"Fail: Go Back button is not displayed on bars chart view after clicking on 'Go To 30' action.");
                // The chart's navigation path now shows the group it went into, '30'.
                reportViewerWithLabelAsValue.ReportViewer.ChartView.Bars.AssertGoneToPath("30");
                // Inside group 30, each first name has its own bar with a count of 1.
                reportViewerWithLabelAsValue.ReportViewer.ChartView.Bars.AssertBarLabels(new[] { "1", "1" }, "Fail: Not getting correct bar tracker label on bars chart view after clicking on 'Go To 30' action.");
                // At the deepest level a bar click opens the drill-down dialog, not another menu.
                reportViewerWithLabelAsValue.ReportViewer.ChartView.Bars.ClickOnBarTrackerViaLabelText("1");
                drillReport = new DrillReportDialog(homePage);
                drillReport.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;
                FrameworkUnitTestAssertion.Assert(drillReport.ReportViewerPart.GridView.IsViewLoaded(), "Fail: Grid view is not loaded on report drill down dialog which is opened after clicking on bar tracker.");
                // The headers list both levels of grouping, age and then first name, so the
                // drill-down keeps the whole path.
                drillReport.ReportViewerPart.GridView.AssertGroupingRowHeader(new[] { "30 [Age]", "Blake [First Name]" }, $"Fail: Not getting expected group header on report drill down dialog which is opened after clicking on bar tracker.");
                drillReport.ReportViewerPart.GridView.AssertColumnValues("Height", 1, new[] { "5.800000000" }, "Fail: Not getting expected values under 'Height' column on report drill down dialog which is opened after clicking on bar tracker.");
                drillReport.Close();
                // Going back returns to the top grouping level, so the '2' bar can be clicked
                // again.
                reportViewerWithLabelAsValue.ReportViewer.ChartView.Bars.GoBack();
                // The existing menu object is used only to wait for the chart reload after going
                // back.
                contextMenu.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(reportViewerWithLabelAsValue.ReportViewer.ChartView.Bars.IsTypeViewLoaded(), $"Fail: Bars Chart view is not loaded after navigating back to charts from 'Go To 30' action .");

                // bar tracker with text as '2' are present on report grouping level 30.
                reportViewerWithLabelAsValue.ReportViewer.ChartView.Bars.ClickOnBarTrackerViaLabelText("2", 0);
                // A new menu object is created for the menu that opens from this new click.
                contextMenu = new ContextMenu(driver);
                FrameworkUnitTestAssertion.Assert(contextMenu.IsVisibleWithWait(), $"Fail: Action menu is not displayed when clicked on bar tracker on chartWithLabelAsValue whose report has multiple grouping.");
                FrameworkUnitTestAssertion.Assert(contextMenu.HasActionPresent("Browse 30"), "Fail: 'Browse 30' action is not present on action menu when clicked on bar tracker on chartWithLabelAsValue whose report has multiple grouping.");
                // 'Browse 30' opens the clicked group in a dialog instead of redrawing the chart.
                contextMenu.ClickOnAction("Browse 30");
                contextMenu.WaitUntilSpinnerGone();
                drillReport = new DrillReportDialog(homePage);
                drillReport.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;
                FrameworkUnitTestAssertion.Assert(drillReport.ReportViewerPart.GridView.IsViewLoaded(), "Fail: Grid view is not loaded on report drill down dialog which is opened after clicking on 'Browse 30' action.");
                // Browsing shows every first name under age 30, Avery and Blake. 'Go To' followed
                // by a bar click above showed Blake alone.
                drillReport.ReportViewerPart.GridView.AssertGroupingRowHeader(new[] { "30 [Age]", "Avery [First Name]", "Blake [First Name]" }, $"Fail: Not getting expected group header on report drill down dialog which is opened after clicking on 'Browse 30' action.");
                // There is one height per first name under 30, in the same order as the group
                // headers.
                drillReport.ReportViewerPart.GridView.AssertColumnValues("Height", 1, new[] { "5.100000000", "5.800000000" }, "Fail: Not getting expected values under 'Height' column on report drill down dialog which is opened after clicking on 'Browse 30' action.");
                drillReport.Close();

                #endregion
            });
        }

        [Test]
        public void MultipleSeriesTest()
        {
            // This test uses its own page, which has the report with two series.
            WebTestRunner.RunTest((driver) =>
            {
                HomePage homePage = new HomePage(driver, "3ec1109d-7805-11ea-ab43-0c9d9266b5e4", "MultipleSeriesTestPage");
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(10));

                // Part with two different series
                ReportViewerPart reportViewerWithMultipleSeries = homePage.GetComponentByID<ReportViewerPart>("30a472fb-ec94-4e15-84fd-bab8ebb92c57");
                reportViewerWithMultipleSeries.ReportViewer.ReportViewMode = ReportViewMode.Charts;
                reportViewerWithMultipleSeries.ReportViewer.ChartView.Type = ChartTypes.Bars;

                // All chart parts should have Bars chart view and not the pie or column chart view because they do not have their reports.
                FrameworkUnitTestAssertion.Assert(reportViewerWithMultipleSeries.ReportViewer.ChartView.Bars.IsTypeViewLoaded(), "Fail: Bars Chart view is not loaded as default view on report viewer when no other charts type is present on report.");

                #region--- Verifying Chart Plotting and Color---

                // we're verifying the total number of bars present on chart. Since having multiple series
                int actualBarTrackerCount = reportViewerWithMultipleSeries.ReportViewer.ChartView.Bars.TotalCountOfBarTrackers;
                // it will be 12 because it has two different series.
                FrameworkUnitTestAssertion.Assert(actualBarTrackerCount == 12, $"Fail: Not getting expected numbers of bar tracker on report viewer having bar chart with multiple series, expected '12' but getting '{actualBarTrackerCount}'.");

                // we're verifying the label of the bars(as 'value' is provided in label text property) after plotting multiple series.
                reportViewerWithMultipleSeries.ReportViewer.ChartView.Bars.AssertBarLabels(new[] { "2", "22", "25", "28.5", "30", "6.2", "5.5", "11.8", "5.1" }, "Not getting expected bar tracker label text on report viewer having bar chart with multiple series.");
                // this will make sure each Y_Axis has multiple labels being plotted correctly by providing all bar labels on same Y_axis.
                reportViewerWithMultipleSeries.ReportViewer.ChartView.Bars.BarChart.AssertBarsUnderY_AxisLabel("Blake 2", new[] { "11.8", "28.5", "2" });

                // we're verifying the color of the bars after plotting multiple series.
                // color must be as 'rgb(0, 176, 240)' of 'Series 1'. i.e. it must be deep blue
                reportViewerWithMultipleSeries.ReportViewer.ChartView.Bars.AssertAppliedColorViabBarLabelText("25", "rgb(0, 176, 240)", "Fail: Given color is not applied on bar tracker with text 25 on report viewer having bars chart with multiple series.");
                // color must be as 'rgb(255, 0, 0)' of 'Series 2'. i.e. it must be deep red
                reportViewerWithMultipleSeries.ReportViewer.ChartView.Bars.AssertAppliedColorViabBarLabelText("2", "rgb(255, 0, 0)", "Fail: Given color is not applied on bar tracker with text 1 on report viewer having bars chart with multiple series.");
                // color must be as 'rgb(146, 208, 80)' of 'Series 2'. i.e. it must be deep green
                reportViewerWithMultipleSeries.ReportViewer.ChartView.Bars.AssertAppliedColorViabBarLabelText("6.2", "rgb(146, 208, 80)", "Fail: Given color is not applied on bar tracker with text 6.2 on report viewer having bars chart with multiple series.");

                // bar tracker with LabelText Value '22' and '2' both appears between axis '0' an '22'. Since '22' is the maximum range.
                // we are asserting their placement as well for each series.
                FrameworkUnitTestAssertion.Assert(reportViewerWithMultipleSeries.ReportViewer.ChartView.Bars.IsBarTrackerViaLabelTextDisplayedBetweenCorrectAxis("22", "0", "22", 0), $"Fail: Bar tracker having text as 30 does not displayed between correct axis on report viewer having bar chart with multiple series.");
                // The last two arguments are the axis labels the bar must fall between. The '2'
                // bar must stay inside the range of its own series.
                FrameworkUnitTestAssertion.Assert(reportViewerWithMultipleSeries.ReportViewer.ChartView.Bars.IsBarTrackerViaLabelTextDisplayedBetweenCorrectAxis("2", "0", "2", 0), $"Fail: Bar tracker having text as 2 does not displayed between correct axis on report viewer having bar chart with multiple series.");

                #endregion

                #region --- Drill Down Test ---

                // bar tracker having text as '25' is from 'Series 1'
                reportViewerWithMultipleSeries.ReportViewer.ChartView.Bars.ClickOnBarTrackerViaLabelText("25", 0);
                DrillReportDialog drillReport = new DrillReportDialog(homePage);
                drillReport.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;
                FrameworkUnitTestAssertion.Assert(drillReport.ReportViewerPart.GridView.IsViewLoaded(), $"Fail: Grid view is not loaded on report drill down dialog which is opened after clicking on bar tracker with text as '25'.");
                // the group header is obtained by calculating 'Average(age)' and 'Sum(height)' on grouping 'First Name'
                drillReport.ReportViewerPart.GridView.AssertGroupingRowHeader(new[] { "Casey Average(age): 25.0,Sum(height): 5.5" }, $"Fail: Not getting expected group header on report drill down dialog which is opened after clicking on bar tracker with text as '25'.");
                // this will make sure we are getting only one 'First Name' after drill down from text '25' report.
                // it is the first 'First Name' with age '25'.
                drillReport.ReportViewerPart.GridView.AssertColumnValues("Height", 1, new[] { "5.500000000" }, "Fail: Not getting expected values under 'Height' column on report drill down dialog which is opened after clicking on bar tracker with text as '25'.");
                drillReport.Close();

                // this will make sure report drill down dialog gets closed.
                FrameworkUnitTestAssertion.Assert(drillReport.IsDialogClosed(), "Fail: Report drill down dialog does not get closed after click on close button");

                // wait for the chart view to get loaded on report viewer.
                reportViewerWithMultipleSeries.WaitUntilSpinnerGone();

                // bar tracker having text as '6.2' is from 'Series 2'
                reportViewerWithMultipleSeries.ReportViewer.ChartView.Bars.ClickOnBarTrackerViaLabelText("6.2", 0);
                drillReport = new DrillReportDialog(homePage);
                drillReport.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;
                FrameworkUnitTestAssertion.Assert(drillReport.ReportViewerPart.GridView.IsViewLoaded(), $"Fail: Grid view is not loaded on report drill down dialog which is opened after clicking on bar tracker with text as '6.2'.");
                // the group header is obtained by calculating 'Average(age)' and 'Sum(height)' on grouping 'First Name'
                drillReport.ReportViewerPart.GridView.AssertGroupingRowHeader(new[] { "Drew Average(age): 22.0,Sum(height): 6.2" }, $"Fail: Not getting expected group header on report drill down dialog which is opened after clicking on bar tracker with text as '6.2'.");
                // this will make sure we are getting only one 'First Name' after drill down from text '6.2' report.
                // it is the second 'First Name' with age '22'.
                drillReport.ReportViewerPart.GridView.AssertColumnValues("Is Married", 3, new[] { "False" }, "Fail: Not getting expected values under 'Is Married' column on report drill down dialog which is opened after clicking on bar tracker with text as '6.2'.");

                #endregion
            });
        }

        [Test]
        public void SelectionBusTest()
        {
            WebTestRunner.RunTest((driver) =>
            {
                HomePage homePage = new HomePage(driver, "3ec1109d-7805-11ea-ab43-0c9d9266b5e4", "SelectionBusTestPage");
                // No timeout is passed here, unlike the other tests, so the helper's default wait
                // applies.
                homePage.WaitForPortalSpinner();
                //  parent report viewer with 'Auto Select First Row' keeps as true.
                ReportViewerPart parentReportViewerWithAutoSelect = homePage.GetComponentByID<ReportViewerPart>("29c193f9-d1c9-47a5-947b-367e2d8b8792");
                // this is bars chart view part. This view is subscribed to parent report viewer. i.e.'Auto Select First Row' is keeps as true.
                ReportViewerPart childReportViewerWithAutoSelect = homePage.GetComponentByID<ReportViewerPart>("9f7a5897-5625-413f-8dee-873179a62065");
                //  parent report viewer with 'Auto Select First Row' keeps as false.
                ReportViewerPart parentReportViewerWithoutAutoSelect = homePage.GetComponentByID<ReportViewerPart>("32107ba4-4def-4291-95c6-bf2979f00f1a");
                // this is bars chart view part. This view is not subscribed to parent report viewer. i.e.'Auto Select First Row' is keeps as false.
                ReportViewerPart childReportViewerWithoutAutoSelect = homePage.GetComponentByID<ReportViewerPart>("3d8a736b-3175-4ac0-96c2-c2e2a71fba8d");
                // change the report viewer mode to grid.
                parentReportViewerWithAutoSelect.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                // The parents are put in grid mode so that rows can be selected by index. The
                // children are put in chart mode because that is the view under test.
                parentReportViewerWithoutAutoSelect.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                childReportViewerWithAutoSelect.ReportViewer.ReportViewMode = ReportViewMode.Charts;
                childReportViewerWithoutAutoSelect.ReportViewer.ReportViewMode = ReportViewMode.Charts;

                // verify that all view are loaded.
                FrameworkUnitTestAssertion.Assert(parentReportViewerWithAutoSelect.ReportViewer.GridView.IsViewLoaded(), $"Fail: reportViewerWithAutoSelect does not loaded on the page. ");
                FrameworkUnitTestAssertion.Assert(parentReportViewerWithoutAutoSelect.ReportViewer.GridView.IsViewLoaded(), $"Fail: reportViewerWithAutoSelectFalse does not loaded on the page. ");
                FrameworkUnitTestAssertion.Assert(childReportViewerWithAutoSelect.ReportViewer.ChartView.IsViewLoaded(), $"Fail: ChildreportViewerForAutoSelect does not loaded on the page. ");
                FrameworkUnitTestAssertion.Assert(childReportViewerWithoutAutoSelect.ReportViewer.ChartView.IsViewLoaded(), $"Fail: ChildreportViewerForAutoSelectFalse does not loaded on the page. ");

                // now for above grid view and bars chart view, 'Auto Select First Row' is keeps as false.
                // this will make sure that first row is not selected by default in grid view.
                FrameworkUnitTestAssertion.Assert(!parentReportViewerWithoutAutoSelect.ReportViewer.GridView.HasRowSelected("0"), $"Fail: First row of report viewer is default selected even after keeping 'Auto Select First Row' as false.");
                // this will make sure that bars chart view which is depend upon parent report viewer is showing 'No data to display' message.
                FrameworkUnitTestAssertion.Assert(childReportViewerWithoutAutoSelect.ReportViewer.ChartView.HasNoDataWithWait(5), $"Fail: 'No data to display' message is not shown on charts view when no row is selected on the parent report viewer");

                // this will select third row on the parent view.
                parentReportViewerWithoutAutoSelect.ReportViewer.GridView.SelectRowByIndex(2);
                FrameworkUnitTestAssertion.Assert(parentReportViewerWithoutAutoSelect.ReportViewer.GridView.HasRowSelected("2"), $"Fail: Third row is not selected after clicking on it on reportViewerWithAutoSelectFalse.");
                // this will make sure that bars chart view which is depend upon parent report viewer is showing expected label.
                childReportViewerWithoutAutoSelect.WaitUntilSpinnerGone();
                childReportViewerWithoutAutoSelect.ReportViewer.ChartView.Type = ChartTypes.Bars;
                // The axis label reflects the selected parent row, showing a height and a count.
                FrameworkUnitTestAssertion.Assert(childReportViewerWithoutAutoSelect.ReportViewer.ChartView.Bars.BarChart.HasAxisLabel("5.800000000 30"), $"Fail: '5.800000000 30' axis label is not displayed on ChildreportViewerForAutoSelectFalse after selecting third row on reportViewerWithAutoSelectFalse .");


                // now for above grid view and bars chart view, 'Auto Select First Row' is keeps as true.
                // this will make sure that first row is selected by default in grid view.
                FrameworkUnitTestAssertion.Assert(parentReportViewerWithAutoSelect.ReportViewer.GridView.HasRowSelected("0"), $"Fail: First row is not selected by default even after keeping 'Auto Select First Row' as true.");

                // this will make sure that bars chart view which are depend upon parent report viewer is showing expected result.
                childReportViewerWithAutoSelect.ReportViewer.ChartView.Type = ChartTypes.Bars;
                FrameworkUnitTestAssertion.Assert(childReportViewerWithAutoSelect.ReportViewer.ChartView.Bars.BarChart.HasAxisLabel("5.500000000 1", 10), $"Fail: '5.500000000 1' axis label is not displayed on ChildreportViewerForAutoSelect after first row is selected on reportViewerWithAutoSelect .");

                // our subscribed bars chart view should be reloaded after selecting another row  on parent report.
                // this will select fifth row on the parent report.
                parentReportViewerWithAutoSelect.ReportViewer.GridView.SelectRowByIndex(4);
                childReportViewerWithAutoSelect.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(childReportViewerWithAutoSelect.ReportViewer.ChartView.Bars.BarChart.HasAxisLabel("6.000000000 1", 10), $"Fail: '6.000000000 1' axis label is not displayed on ChildreportViewerForAutoSelect after fifth row is selected on reportViewerWithAutoSelect .");

                // Switching the child report view back to grid view should not affect report viewer provided selection.
                CommonReportViewTest.SwitchViewMode(ReportViewMode.Grid, childReportViewerWithAutoSelect);
                childReportViewerWithAutoSelect.WaitUntilSpinnerGone();
                childReportViewerWithAutoSelect.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                FrameworkUnitTestAssertion.Assert(childReportViewerWithAutoSelect.ReportViewer.GridView.IsViewLoaded(), $"Fail: ChildreportViewerForAutoSelect is not loaded with grid view after switching mode from charts view.");
                // After the switch to grid mode, the child still shows the data for the parent's
                // current selection, not the first row.
                childReportViewerWithAutoSelect.ReportViewer.GridView.AssertGroupingRowHeader(new[] { "5.800000000", "6.000000000" }, $"Fail: Not getting expected group header on grid view of ChildreportViewerForAutoSelect.");
                // let selecting second row on parent grid view to make sure grid view report carries the selection
                parentReportViewerWithAutoSelect.ReportViewer.GridView.SelectRowByIndex(1);
                // this will make sure second age '22' is only present on grid view of ChildreportViewerForAutoSelect
                childReportViewerWithAutoSelect.WaitUntilSpinnerGone();
                // A new selection in the parent while the child is in grid mode must also filter
                // the grid, here to age 22.
                childReportViewerWithAutoSelect.ReportViewer.GridView.AssertColumnValues("Age", 2, new[] { "22" }, "Fail: Not getting expected values under 'Age' column on grid view of ChildreportViewerForAutoSelect after selecting second row on reportViewerWithAutoSelect.");

                // Again switching the child report viewer back to ChartView
                CommonReportViewTest.SwitchViewMode(ReportViewMode.Charts, childReportViewerWithAutoSelect);
                childReportViewerWithAutoSelect.WaitUntilSpinnerGone();
                childReportViewerWithAutoSelect.ReportViewer.ReportViewMode = ReportViewMode.Charts;
                // The chart type is set again because the chart view was rebuilt by the mode
                // switch.
                childReportViewerWithAutoSelect.ReportViewer.ChartView.Type = ChartTypes.Bars;
                FrameworkUnitTestAssertion.Assert(childReportViewerWithAutoSelect.ReportViewer.ChartView.Bars.IsViewLoaded(), $"Fail: ChildreportViewerForAutoSelect is not loaded with Area Chart view after switching mode from grid view.");
                FrameworkUnitTestAssertion.Assert(childReportViewerWithAutoSelect.ReportViewer.ChartView.Bars.BarChart.HasAxisLabel("6.200000000 1"), $"Fail: '6.200000000 1' axis label is not displayed on ChildreportViewerForAutoSelect after selecting second row on reportViewerWithAutoSelect.");

            });
        }
    }
}
