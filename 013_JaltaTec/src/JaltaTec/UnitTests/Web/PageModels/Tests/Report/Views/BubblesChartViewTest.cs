/*
 * Browser-driven checks of how report viewers render and behave as bubble charts on configured
 * portal pages, each test handed to WebTestRunner.RunTest as a lambda that receives a
 * RemoteWebDriver. Every test builds a HomePage for a named page, waits for the portal spinner,
 * finds ReportViewerPart components by ID, sets their view mode (and for charts the bubbles type),
 * and then asserts through nested page models: ReportViewer, ChartView.Bubbles and BubbleChart.
 * Clicks on bubbles open either a ContextMenu or a DrillReportDialog, whose page models are built
 * right after the click and closed before the chart is used again. Steps within a test depend on
 * one another, because later assertions expect the drill level, open dialogs and selections that
 * earlier steps left behind.
 */
using JaltaTec.UnitTests.Web.PageModels.Report;
using JaltaTec.UnitTests.Web.PageModels.Report.Views;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium.Remote;
using System;
namespace JaltaTec.UnitTests.Web.PageModels.Tests.Report.Views
{
    /// <summary>
    /// Four tests, all running in the browser against configured pages, grouped under three
    /// framework categories for selective runs; the fixture gets its shared setup from
    /// BaseUnitTest.
    /// </summary>
    [FrameworkUnitTestCategory(new string[] { "Page Controls", "Page Reports", "Charts" })]
    [TestFixture]
    public class BubblesChartViewTest : BaseUnitTest
    {
        // Checks the display properties of four bubble charts on one page: default view, axis
        // label styles, title, the 'Show Data' button, axis range and step settings, label
        // truncation, tooltip text and bubble colors.
        [Test]
        public void BasicPropertyTest()
        {
            WebTestRunner.RunTest((RemoteWebDriver driver) =>
            {
                // All four tests pass the same first string to HomePage and vary only the page
                // name; the charts asserted here are configured on that page.
                HomePage homePage = new HomePage(driver, "63d08f48-795f-11ea-ab45-0c9d9266b5e4", "BasicPropertyTestPage");
                // The spinner is allowed up to ten seconds to clear before any component is looked
                // up, so that lookups do not run against a half-loaded page.
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(10));
                // This component ID reappears as chartWithLabelAsName in DrillDownTest, so both
                // tests assert against the same configured viewer.
                var reportViewerPart = homePage.GetComponentByID<ReportViewerPart>("6c51ee58-8635-4ccd-8cb5-74287585553d");
                // In every test the view mode is set before the chart type, and the type is then
                // chosen through ChartView, so Bubbles queries address the bubble chart.
                reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Charts;
                reportViewerPart.ReportViewer.ChartView.Type = ChartTypes.Bubbles;

                var chartWithLabelAsNone = homePage.GetComponentByID<ReportViewerPart>("2112a1cf-c4db-445f-a725-ae6d5efdf5b3");
                chartWithLabelAsNone.ReportViewer.ReportViewMode = ReportViewMode.Charts;
                chartWithLabelAsNone.ReportViewer.ChartView.Type = ChartTypes.Bubbles;

                var chartWithLabelAsValue = homePage.GetComponentByID<ReportViewerPart>("50a55ad2-fa45-497e-a12f-6b0269e866d5");
                chartWithLabelAsValue.ReportViewer.ReportViewMode = ReportViewMode.Charts;
                chartWithLabelAsValue.ReportViewer.ChartView.Type = ChartTypes.Bubbles;

                var chartWithLabelAsNameAndValue = homePage.GetComponentByID<ReportViewerPart>("4899def6-d3ec-4200-b63b-bb359a7eb49f");
                chartWithLabelAsNameAndValue.ReportViewer.ReportViewMode = ReportViewMode.Charts;
                chartWithLabelAsNameAndValue.ReportViewer.ChartView.Type = ChartTypes.Bubbles;

                // The first two checks only confirm that the chart view loaded; the messages tie
                // each to the viewer's default-view setting, a direct 'Charts' value in one case
                // and the designer setting in the other.
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.ChartView.IsViewLoaded(), "Fail: Chart view is not loaded as default view on report viewer when passed 'Charts' to its default view property.");
                FrameworkUnitTestAssertion.Assert(chartWithLabelAsValue.ReportViewer.ChartView.IsViewLoaded(), "Fail: Chart view is not loaded as default view on report viewer when passed 'Use Designer Setting' to its default view property and on designer charts is set as default view.");
                // IsTypeViewLoaded goes one level deeper than IsViewLoaded and confirms that the
                // bubble type itself rendered.
                FrameworkUnitTestAssertion.Assert(chartWithLabelAsNone.ReportViewer.ChartView.Bubbles.IsTypeViewLoaded(), "Fail: Bubbles Chart view is not loaded as default view on report viewer when no other charts type is present on report..");
                // Each viewer uses a different label style, and each check looks for a label of
                // that style: a name ("Adam"), a count of six labels when labels are none, a bare
                // value ("1"), and a truncated name-and-value ("6.2…00000 1").
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.ChartView.Bubbles.BubbleChart.HasAxisLabel("Adam"), "Fail: 'Adam' axis label is not displayed on chartWithLabelAsName.");
                chartWithLabelAsNone.ReportViewer.ChartView.Bubbles.BubbleChart.AsssertAxisLabelCount(6, "Fail: Not getting expected axis label count on chartWithLabelAsNone.");
                FrameworkUnitTestAssertion.Assert(chartWithLabelAsValue.ReportViewer.ChartView.Bubbles.BubbleChart.HasAxisLabel("1"), "Fail: '1' axis label is not displayed on chartWithLabelAsValue.");
                FrameworkUnitTestAssertion.Assert(chartWithLabelAsNameAndValue.ReportViewer.ChartView.Bubbles.BubbleChart.HasAxisLabel("6.2…00000 1"), "Fail: '6.2…00000 1' axis label is not displayed on chartWithLabelAsNameAndValue.");
                // The title is expected on one chart and absent on another, and each message names
                // the 'Show Title' value it relies on.
                FrameworkUnitTestAssertion.Assert(chartWithLabelAsNone.ReportViewer.ChartView.Bubbles.BubbleChart.IsTitleDisplayed, "Fail: Title is not displayed on chartWithLabelAsNone report viewer when passed value as true to its 'Show Title' property.");
                FrameworkUnitTestAssertion.Assert(!(chartWithLabelAsNameAndValue.ReportViewer.ChartView.Bubbles.BubbleChart.IsTitleDisplayed), "Fail: Title is displayed on chartWithLabelAsNone report viewer when passed value as false to its 'Show Title' property.");
                // The title is read into a local first so that a failure message can report the
                // text that was actually found.
                String title = chartWithLabelAsValue.ReportViewer.ChartView.Bubbles.BubbleChart.Title;
                FrameworkUnitTestAssertion.Assert(title == "Age X Count", "Fail: Given title is not displayed on chartWithLabelAsValue report viewer, expected 'Age X Count' but getting '" + title + "'.");
                // Two separate properties are used, IsShowDataButtonDisplayed for the positive
                // case and IsShowDataButtonHidden for the negative, rather than negating one of
                // them.
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.ChartView.Bubbles.BubbleChart.IsShowDataButtonDisplayed, "Fail: 'Show Data' button is not displayed on chartWithLabelAsName report viewer when passed value as true to its 'Show data button' property.");
                FrameworkUnitTestAssertion.Assert(chartWithLabelAsNameAndValue.ReportViewer.ChartView.Bubbles.BubbleChart.IsShowDataButtonHidden, "Fail: 'Show Data' button is displayed on chartWithLabelAsNameAndValue report viewer when passed value as false to its 'Show data button' property.");

                // Clicking 'Show Data' opens a drill dialog, and the dialog's page model is built
                // only after the click; its viewer is then put in grid mode so GridView queries
                // apply.
                reportViewerPart.ReportViewer.ChartView.Bubbles.BubbleChart.ClickOnShowDataButton();
                var reportDilogueDrillDown = new JaltaTec.UnitTests.Web.PageModels.Dialogs.DrillReportDialog(homePage);
                reportDilogueDrillDown.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;
                FrameworkUnitTestAssertion.Assert(reportDilogueDrillDown.ReportViewerPart.GridView.IsViewLoaded(), "Fail: Grid view is not loaded on report drill down dialog which is opened after clicking on 'Show Data' button.");
                // Group headers come in page order, each name row followed by its married rows:
                // Abel has one (True), Adam has two (False, True), and Mara and Silas have one
                // each (False), nine entries in all.
                var expectedTexts = new string[] { "Abel [First Name]", "True [Is Married]", "Adam [First Name]", "False [Is Married]", "True [Is Married]", "Mara [First Name]", "False [Is Married]", "Silas [First Name]", "False [Is Married]" };
                reportDilogueDrillDown.ReportViewerPart.GridView.AssertGroupingRowHeader(expectedTexts, "Fail: Not getting expected group header on report drill down dialog which is opened after clicking on 'Show Data' button.");
                // The dialog is closed before the chart assertions resume, since the remaining
                // checks run against the page's charts.
                reportDilogueDrillDown.Close();

                // The messages tie these checks to an 'Over X Value' of 2. Abel still has his own
                // label, Silas does not, and an 'Other' label appears in its place. Every negated
                // HasAxisLabel in this fixture passes 2 as its second argument.
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.ChartView.Bubbles.BubbleChart.HasAxisLabel("Abel"), "Fail: 'Abel' axis label is not displayed on chartWithLabelAsName.");
                FrameworkUnitTestAssertion.Assert(!(reportViewerPart.ReportViewer.ChartView.Bubbles.BubbleChart.HasAxisLabel("Silas", 2)), "Fail: 'Silas' axis label is  displayed on chartWithLabelAsName when 'Over X Value' is set to 2.");
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.ChartView.Bubbles.BubbleChart.HasAxisLabel("Other"), "Fail: 'Other' axis label is not displayed on chartWithLabelAsName when 'Over X Value' is set to 2.");
                // With that setting the chart's trackers read 1, 2 and 1 in that order.
                expectedTexts = new string[] { "1", "2", "1" };
                reportViewerPart.ReportViewer.ChartView.Bubbles.AssertBubbleTrackerText(expectedTexts, "Fail: Not getting correct bubbles trackers when 'Over X Value' is set to 2.");

                // The messages give a step of 0.4, a minimum of 0.8 and a maximum of 2.3. Ticks at
                // 0.8, 1.2 and 1.6 are expected, while 0.4 (below the minimum) and 2.4 (above the
                // maximum) must be missing.
                FrameworkUnitTestAssertion.Assert(chartWithLabelAsValue.ReportViewer.ChartView.Bubbles.BubbleChart.HasAxisLabel("0.8"), "Fail: '0.8' axis label is not displayed on chartWithLabelAsValue, when step value is set to 0.4");
                FrameworkUnitTestAssertion.Assert(!(chartWithLabelAsValue.ReportViewer.ChartView.Bubbles.BubbleChart.HasAxisLabel("0.4", 2)), "Fail: '0.4' axis label is displayed on chartWithLabelAsValue, when step value is set to 0.4 and Min Value is 0.8");
                FrameworkUnitTestAssertion.Assert(chartWithLabelAsValue.ReportViewer.ChartView.Bubbles.BubbleChart.HasAxisLabel("1.2"), "Fail: '1.2' axis label is not displayed on chartWithLabelAsValue, when step value is set to 0.4");
                FrameworkUnitTestAssertion.Assert(chartWithLabelAsValue.ReportViewer.ChartView.Bubbles.BubbleChart.HasAxisLabel("1.6"), "Fail: '1.6' axis label is not displayed on chartWithLabelAsValue, when step value is set to 0.4");
                FrameworkUnitTestAssertion.Assert(!(chartWithLabelAsValue.ReportViewer.ChartView.Bubbles.BubbleChart.HasAxisLabel("2.4", 2)), "Fail: '2.4' axis label is displayed on chartWithLabelAsValue, when step value is set to 0.4 and max value is 2.3");
                // Four trackers are expected on the stepped chart; the count is kept in a local so
                // the message can show the actual value.
                var trackerCount = chartWithLabelAsValue.ReportViewer.ChartView.Bubbles.TotalCountOfBubbleTrackers;
                FrameworkUnitTestAssertion.Assert(trackerCount == 4, $"Fail: Not getting expected bubble trackers on chartWithLabelAsValue when step value is set to 0.4, expected count as '4' but getting '{trackerCount}'.");

                // The messages give a maximum of 1.1, so labels 1.1 and 1 are expected and 1.2
                // must be missing.
                FrameworkUnitTestAssertion.Assert(chartWithLabelAsNameAndValue.ReportViewer.ChartView.Bubbles.BubbleChart.HasAxisLabel("1.1"), "Fail: '1.1' axis label is not displayed on chartWithLabelAsNameAndValue, when Max value is set to 1.1");
                FrameworkUnitTestAssertion.Assert(chartWithLabelAsNameAndValue.ReportViewer.ChartView.Bubbles.BubbleChart.HasAxisLabel("1"), "Fail: '0.9' axis label is not displayed on chartWithLabelAsNameAndValue, when Max value is set to 1.1");
                FrameworkUnitTestAssertion.Assert(!(chartWithLabelAsNameAndValue.ReportViewer.ChartView.Bubbles.BubbleChart.HasAxisLabel("1.2", 2)), "Fail: '1.2' axis label is displayed on chartWithLabelAsNameAndValue, when Max value is set to 1.1");
                // The messages give a maximum label length of 9. The full value 6.000000000, which
                // the tooltip below shows in full, is cut to "6.0…00000": three leading
                // characters, the ellipsis and five trailing characters make nine. The count value
                // "1" follows it.
                FrameworkUnitTestAssertion.Assert(chartWithLabelAsNameAndValue.ReportViewer.ChartView.Bubbles.BubbleChart.HasAxisLabel("6.0…00000 1"), "Fail: '6.0…00000 1' axis label is not displayed on chartWithLabelAsNameAndValue, when maximum label length is set to 9");
                FrameworkUnitTestAssertion.Assert(chartWithLabelAsNameAndValue.ReportViewer.ChartView.Bubbles.BubbleChart.HasAxisLabel("5.5…00000 1"), "Fail: '5.5…00000 1' axis label is not displayed on chartWithLabelAsNameAndValue, when maximum label length is set to 9");
                // Five trackers are expected on the chart with the label-length limit.
                var bubbleTrackerCount = chartWithLabelAsNameAndValue.ReportViewer.ChartView.Bubbles.TotalCountOfBubbleTrackers;
                FrameworkUnitTestAssertion.Assert(bubbleTrackerCount == 5, $"Fail: Not getting expected bubble trackers on chartWithLabelAsNameAndValue when maximum label length is set to 9, expected count as '5' but getting '{bubbleTrackerCount}'.");

                // A bubble is addressed by its truncated x label and its y value, exactly as the
                // label is rendered on the axis.
                chartWithLabelAsNameAndValue.ReportViewer.ChartView.Bubbles.HoverOnBubbleTracker("6.0…00000 1", "1");
                FrameworkUnitTestAssertion.Assert(chartWithLabelAsNameAndValue.ReportViewer.ChartView.Bubbles.BubbleChart.IsToolTipDisplayed(), "Fail: Tool tip is not displayed after hover on bubble tracker when maximum label length is set to 9 ");
                var toolTipText = chartWithLabelAsNameAndValue.ReportViewer.ChartView.Bubbles.BubbleChart.ToolTipText;
                // The tooltip carries the untruncated value "6.000000000" even though the axis
                // label is shortened.
                FrameworkUnitTestAssertion.Assert(toolTipText == "Count(height): 6.000000000: 1", "Fail: Not getting expected text on tool tip when hovered on bubble tracker of (6.0…00000 1,1) axis, expected 'Count(height): 6.000000000: 1' but getting '" + toolTipText + "'");

                // A configured color is checked as a CSS rgb() string on the tracker whose text is
                // "3". The other chart has no color set, so its tracker "1" must match
                // BaseChartsView.DEFAULT_COLOR_1.
                chartWithLabelAsNone.ReportViewer.ChartView.Bubbles.AssertAppliedColor("3", "rgb(56, 24, 80)", "Fail: Given color is not applied to the bubble tracker of chartWithLabelAsNone");
                reportViewerPart.ReportViewer.ChartView.Bubbles.AssertAppliedColor("1", BaseChartsView.DEFAULT_COLOR_1, "Fail: Default color is not applied to the bubble tracker of chartWithLabelAsName when no color is given.");
            });
        }
        // Walks drill paths from bubble clicks: an action menu that navigates into a sub-chart and
        // back, an action menu that opens a drill dialog, and a bubble that opens the dialog
        // directly.
        [Test]
        public void DrillDownTest()
        {
            WebTestRunner.RunTest((RemoteWebDriver driver) =>
            {
                HomePage homePage = new HomePage(driver, "63d08f48-795f-11ea-ab45-0c9d9266b5e4", "BasicPropertyTestPage");
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(10));

                // These two IDs match chartWithLabelAsNameAndValue and reportViewerPart in
                // BasicPropertyTest.
                var chartWithLabelAsNameAndValue = homePage.GetComponentByID<ReportViewerPart>("4899def6-d3ec-4200-b63b-bb359a7eb49f");
                chartWithLabelAsNameAndValue.ReportViewer.ReportViewMode = ReportViewMode.Charts;
                chartWithLabelAsNameAndValue.ReportViewer.ChartView.Type = ChartTypes.Bubbles;

                var chartWithLabelAsName = homePage.GetComponentByID<ReportViewerPart>("6c51ee58-8635-4ccd-8cb5-74287585553d");
                chartWithLabelAsName.ReportViewer.ReportViewMode = ReportViewMode.Charts;
                chartWithLabelAsName.ReportViewer.ChartView.Type = ChartTypes.Bubbles;
                FrameworkUnitTestAssertion.Assert(chartWithLabelAsNameAndValue.ReportViewer.ChartView.Bubbles.IsTypeViewLoaded(), "Fail: Bubbles Chart view is not loaded as default view on report viewer when no other charts type is present on report.");
                // (Adam, 2) is the x label and y value of the bubble that is clicked next;
                // checking it first keeps a missing bubble from surfacing as a click failure.
                FrameworkUnitTestAssertion.Assert(chartWithLabelAsName.ReportViewer.ChartView.Bubbles.HasBubbleTrackerOnAxis("Adam", "2"), "Fail: Bubble tracker is not displayed at (Adam,2) on chartWithLabelAsName report viewer.");

                // On this chart a bubble click opens an action menu. The failure messages put this
                // down to the report having multiple grouping.
                chartWithLabelAsName.ReportViewer.ChartView.Bubbles.ClickOnBubbleTracker("Adam", "2");
                // ContextMenu is built from the driver rather than from homePage, and the menu is
                // waited on for up to five seconds.
                var actionMenu = new JaltaTec.UnitTests.Web.PageModels.Action.ContextMenu(driver);
                FrameworkUnitTestAssertion.Assert(actionMenu.IsVisibleWithWait(5), "Fail: Action menu is not displayed when clicked on bubble tracker on chartWithLabelAsName whose report has multiple grouping.");
                FrameworkUnitTestAssertion.Assert(actionMenu.HasActionPresent("Go To Adam", 5), "Fail: 'Go To Adam' action is not present on action menu when clicked on bubble tracker on chartWithLabelAsName whose report has multiple grouping.");
                // Choosing 'Go To Adam' drills into Adam's data within the same viewer. The menu's
                // spinner wait makes sure the new chart is requested before it is checked.
                actionMenu.ClickOnAction("Go To Adam");
                actionMenu.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(chartWithLabelAsName.ReportViewer.ChartView.Bubbles.IsTypeViewLoaded(), "Fail: Bubbles Chart view is not loaded after clicking on 'Go To Adam' action.");
                // A visible Go Back button and the path check below both confirm that the chart is
                // one level down, under "Adam".
                FrameworkUnitTestAssertion.Assert(chartWithLabelAsName.ReportViewer.ChartView.Bubbles.GoBackButtonDisplayed, "Fail: Go BAck button is not displayed on bubbles chart view after clicking on 'Go To Adam' action.");

                chartWithLabelAsName.ReportViewer.ChartView.Bubbles.AssertGoneToPath("Adam");
                var expectedTexts = new string[] { "1", "1" };
                // Two trackers, each reading "1", remain at Adam's level.
                chartWithLabelAsName.ReportViewer.ChartView.Bubbles.AssertBubbleTrackerText(expectedTexts, "Fail: Not getting correct bubble tracker label on bubbles chart view after clicking on 'Go To Adam' action.");

                // At this level the x labels are married values. The click lands at a (5, 0) point
                // offset and opens a drill dialog directly, with no menu.
                chartWithLabelAsName.ReportViewer.ChartView.Bubbles.ClickOnBubbleTracker("False", "1", new System.Drawing.Point(5, 0));
                var reportDrillDown = new JaltaTec.UnitTests.Web.PageModels.Dialogs.DrillReportDialog(homePage);
                reportDrillDown.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;
                FrameworkUnitTestAssertion.Assert(reportDrillDown.ReportViewerPart.GridView.IsViewLoaded(), "Fail: Grid view is not loaded on report drill down dialog which is opened after clicking on bubble tracker.");

                expectedTexts = new string[] { "Adam [First Name]", "False [Is Married]" };
                // The grid shows only Adam's False group, one header per grouping level.
                reportDrillDown.ReportViewerPart.GridView.AssertGroupingRowHeader(expectedTexts, "Fail: Not getting expected group header on report drill down dialog which is opened after clicking on bubble tracker.");

                // The numeric argument passed alongside the column name is 0 for First Name, 1 for
                // Height and 2 for Age in every AssertColumnValues call in this fixture.
                reportDrillDown.ReportViewerPart.GridView.AssertColumnValues("Height", 1, new string[] { "6.000000000" }, "Fail: Not getting expected values under 'Height' column on report drill down dialog which is opened after clicking on bubble tracker.");
                reportDrillDown.Close();

                // GoBack returns to the top level. Any ContextMenu instance can wait out the page
                // spinner, so the earlier menu object is reused for the wait.
                chartWithLabelAsName.ReportViewer.ChartView.Bubbles.GoBack();
                actionMenu.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(chartWithLabelAsName.ReportViewer.ChartView.Bubbles.IsTypeViewLoaded(), "Fail: Bubbles Chart view is not loaded after navigating back to charts from 'Go To Mara' action .");

                chartWithLabelAsName.ReportViewer.ChartView.Bubbles.ClickOnBubbleTracker("Abel", "1");
                // A fresh ContextMenu model is built for the menu opened by this new click, rather
                // than reusing the one from the earlier menu.
                actionMenu = new JaltaTec.UnitTests.Web.PageModels.Action.ContextMenu(driver);
                FrameworkUnitTestAssertion.Assert(actionMenu.IsVisibleWithWait(5), "Fail: Action menu is not displayed when clicked on bubble tracker on chartWithLabelAsName whose report has multiple grouping.");
                FrameworkUnitTestAssertion.Assert(actionMenu.HasActionPresent("Browse Abel", 5), "Fail: 'Browse Abel' action is not present on action menu when clicked on bubble tracker on chartWithLabelAsName whose report has multiple grouping.");
                // 'Browse Abel' opens a drill dialog instead of navigating inside the chart, so a
                // dialog model is built after the spinner clears.
                actionMenu.ClickOnAction("Browse Abel");
                actionMenu.WaitUntilSpinnerGone();

                reportDrillDown = new JaltaTec.UnitTests.Web.PageModels.Dialogs.DrillReportDialog(homePage);
                reportDrillDown.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;
                FrameworkUnitTestAssertion.Assert(reportDrillDown.ReportViewerPart.GridView.IsViewLoaded(), "Fail: Grid view is not loaded on report drill down dialog which is opened after clicking on 'Browse Abel' action.");

                expectedTexts = new string[] { "Abel [First Name]", "True [Is Married]" };
                reportDrillDown.ReportViewerPart.GridView.AssertGroupingRowHeader(expectedTexts, "Fail: Not getting expected group header on report drill down dialog which is opened after clicking on 'Browse Abel' action.");

                // Abel's one row has an Age of 30.
                reportDrillDown.ReportViewerPart.GridView.AssertColumnValues("Age", 2, new string[] { "30" }, "Fail: Not getting expected values under 'Age' column on report drill down dialog which is opened after clicking on 'Browse Abel' action.");
                reportDrillDown.Close();

                // The name-and-value chart is checked by its truncated label and by the tracker's
                // own text "1" before it is clicked.
                FrameworkUnitTestAssertion.Assert(chartWithLabelAsNameAndValue.ReportViewer.ChartView.Bubbles.HasBubbleTrackerOnAxis("6.2…00000 1", "1"), "Fail: Bubble tracker is not displayed at (6.2…00000 1,1) on chartWithLabelAsNameAndValue report viewer.");
                chartWithLabelAsNameAndValue.ReportViewer.ChartView.Bubbles.AssertTextOfBubbleTracker("6.2…00000 1", "1", "1", "Fail: Text on bubble tracker at (6.2…00000 1,1) is not matching on chartWithLabelAsNameAndValue report viewer.");

                // On this chart a bubble click opens the drill dialog directly, with no action
                // menu. The grid's group header shows the full 6.200000000 value, and the row's
                // Age is 22.
                chartWithLabelAsNameAndValue.ReportViewer.ChartView.Bubbles.ClickOnBubbleTracker("6.2…00000 1", "1");
                reportDrillDown = new JaltaTec.UnitTests.Web.PageModels.Dialogs.DrillReportDialog(homePage);
                reportDrillDown.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;
                FrameworkUnitTestAssertion.Assert(reportDrillDown.ReportViewerPart.GridView.IsViewLoaded(), "Fail: Grid view is not loaded on report drill down dialog which is opened after clicking on bubble tracker.");

                expectedTexts = new string[] { "6.200000000" };
                reportDrillDown.ReportViewerPart.GridView.AssertGroupingRowHeader(expectedTexts, "Fail: Not getting expected group header on report drill down dialog which is opened after clicking on bubble tracker.");

                reportDrillDown.ReportViewerPart.GridView.AssertColumnValues("Age", 2, new string[] { "22" }, "Fail: Not getting expected values under 'Age' column on report drill down dialog which is opened after clicking on bubble tracker.");
                reportDrillDown.Close();
            });
        }
        // Checks a bubble chart with two series: the tracker count and texts, per-series colors,
        // and drill dialogs opened from a bubble's text or position.
        [Test]
        public void MultipleSeriesTest()
        {
            WebTestRunner.RunTest((RemoteWebDriver driver) =>
            {
                HomePage homePage = new HomePage(driver, "63d08f48-795f-11ea-ab45-0c9d9266b5e4", "MultiSeriesTestPage");
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(10));

                var bubblesChart = homePage.GetComponentByID<ReportViewerPart>("30a472fb-ec94-4e15-84fd-bab8ebb92c57");
                bubblesChart.ReportViewer.ReportViewMode = ReportViewMode.Charts;
                bubblesChart.ReportViewer.ChartView.Type = ChartTypes.Bubbles;
                FrameworkUnitTestAssertion.Assert(bubblesChart.ReportViewer.ChartView.Bubbles.IsTypeViewLoaded(), "Fail: Bubbles Chart view is not loaded as default view on report viewer when no other charts type is present on report.");

                // The two series together show four bubbles.
                var count = bubblesChart.ReportViewer.ChartView.Bubbles.TotalCountOfBubbleTrackers;
                FrameworkUnitTestAssertion.Assert(count == 4, $"Fail: Not getting expected numbers of bubble trackers on report viewer having bubbles chart with multiple series, expected '4' but getting '{count}'.");

                // Tracker texts are compared in rendered order: 3, 2, 25, 30.
                string[] expectedTexts = { "3", "2", "25", "30" };
                bubblesChart.ReportViewer.ChartView.Bubbles.AssertBubbleTrackerText(expectedTexts, "Not getting expected bubble trackers texts on report viewer having bubbles chart with multiple series.");
                // The bubbles with texts "3" and "25" share the x label "False 3", which shows
                // that both series plot at the same x position.
                FrameworkUnitTestAssertion.Assert(bubblesChart.ReportViewer.ChartView.Bubbles.HasBubbleTrackerOnX_Axis("False 3", "3"), "Fail: Bubble tracker having text as '3' is not displayed on 'False 25' X-Axis on report viewer having bubbles chart with multiple series.");
                FrameworkUnitTestAssertion.Assert(bubblesChart.ReportViewer.ChartView.Bubbles.HasBubbleTrackerOnX_Axis("False 3", "25"), "Fail: Bubble tracker having text as '25' is not displayed on 'False 25' X-Axis on report viewer having bubbles chart with multiple series.");

                // Colors split by series: 30 and 25 share rgb(0, 176, 80), while 3 and 2 share
                // rgb(255, 255, 0).
                bubblesChart.ReportViewer.ChartView.Bubbles.AssertAppliedColor("30", "rgb(0, 176, 80)", "Fail: Given color is not applied on bubble tracker having text as '30' on report viewer having Bubbles chart with multiple series.");
                bubblesChart.ReportViewer.ChartView.Bubbles.AssertAppliedColor("25", "rgb(0, 176, 80)", "Fail: Given color is not applied on bubble tracker having text as '25' on report viewer having Bubbles chart with multiple series.");
                bubblesChart.ReportViewer.ChartView.Bubbles.AssertAppliedColor("3", "rgb(255, 255, 0)", "Fail: Given color is not applied on bubble tracker having text as '3' on report viewer having Bubbles chart with multiple series.");
                bubblesChart.ReportViewer.ChartView.Bubbles.AssertAppliedColor("2", "rgb(255, 255, 0)", "Fail: Given color is not applied on bubble tracker having text as '2' on report viewer having Bubbles chart with multiple series.");

                // This time the bubble is found by its text rather than by axis position; the two
                // boolean flags are passed as they stand.
                bubblesChart.ReportViewer.ChartView.Bubbles.BubbleChart.ClickOnBubbleTrackerViaText("30", false, true);
                var reportDrillDown = new JaltaTec.UnitTests.Web.PageModels.Dialogs.DrillReportDialog(homePage);
                reportDrillDown.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;
                FrameworkUnitTestAssertion.Assert(reportDrillDown.ReportViewerPart.GridView.IsViewLoaded(), "Fail: Grid view is not loaded on report drill down dialog which is opened after clicking on bubble tracker with text as '30'.");

                // The group header combines the group value with the aggregate, "Median(age): 30",
                // and the two matching first names are Abel and Adam.
                string[] expectedgroupHeaders = { "True Median(age): 30" };
                reportDrillDown.ReportViewerPart.GridView.AssertGroupingRowHeader(expectedgroupHeaders, "Fail: Not getting expected group header on report drill down dialog which is opened after clicking on bubble tracker with text as '30'.");

                string[] expectedValues = { "Abel", "Adam" };
                reportDrillDown.ReportViewerPart.GridView.AssertColumnValues("First Name", 0, expectedValues, "Fail: Not getting expected values under 'First Name' column on report drill down dialog which is opened after clicking on bubble tracker with text as '30'.");
                reportDrillDown.Close();
                // The dialog must be confirmed closed, and the chart's spinner cleared, before the
                // next bubble is clicked, so the next dialog model does not pick up the old one.
                FrameworkUnitTestAssertion.Assert(reportDrillDown.IsDialogClosed(), "Fail: Report drill down dialog does not get closed after click on close button");

                bubblesChart.WaitUntilSpinnerGone();
                // A second drill, by position (True 2, 2), lands in the same "True Median(age):
                // 30" group, and both of its rows have an Age of 30.
                bubblesChart.ReportViewer.ChartView.Bubbles.ClickOnBubbleTracker("True 2", "2");
                reportDrillDown = new JaltaTec.UnitTests.Web.PageModels.Dialogs.DrillReportDialog(homePage);
                reportDrillDown.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;
                FrameworkUnitTestAssertion.Assert(reportDrillDown.ReportViewerPart.GridView.IsViewLoaded(), "Fail: Grid view is not loaded on report drill down dialog which is opened after clicking on bubble tracker displayed on (True 30,2) axis.");

                expectedgroupHeaders = new string[] { "True Median(age): 30" };
                reportDrillDown.ReportViewerPart.GridView.AssertGroupingRowHeader(expectedgroupHeaders, "Fail: Not getting expected group header on report drill down dialog which is opened after clicking on bubble tracker displayed on (True 30,2) axis.");

                expectedValues = new string[] { "30", "30" };
                reportDrillDown.ReportViewerPart.GridView.AssertColumnValues("Age", 2, expectedValues, "Fail: Not getting expected values under 'Age' column on report drill down dialog which is opened after clicking on bubble tracker displayed on (True 30,2) axis.");
            });
        }
        // Checks that row selection in a parent grid drives the bubble chart in a child viewer.
        // One pair has 'Auto Select First Row' on and the other has it off.
        [Test]
        public void SelectionBusTest()
        {
            WebTestRunner.RunTest((RemoteWebDriver driver) =>
            {
                HomePage homePage = new HomePage(driver, "63d08f48-795f-11ea-ab45-0c9d9266b5e4", "SelectionBusTestPage");
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(10));

                // Four viewers in two parent/child pairs; each parent is read as a grid and each
                // child as charts.
                var reportViewerWithAutoSelect = homePage.GetComponentByID<ReportViewerPart>("29c193f9-d1c9-47a5-947b-367e2d8b8792");
                var childreportViewerForAutoSelect = homePage.GetComponentByID<ReportViewerPart>("9f7a5897-5625-413f-8dee-873179a62065");
                var reportViewerWithAutoSelectFalse = homePage.GetComponentByID<ReportViewerPart>("32107ba4-4def-4291-95c6-bf2979f00f1a");
                var childreportViewerForAutoSelectFalse = homePage.GetComponentByID<ReportViewerPart>("3d8a736b-3175-4ac0-96c2-c2e2a71fba8d");

                reportViewerWithAutoSelect.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                reportViewerWithAutoSelectFalse.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                childreportViewerForAutoSelect.ReportViewer.ReportViewMode = ReportViewMode.Charts;
                childreportViewerForAutoSelectFalse.ReportViewer.ReportViewMode = ReportViewMode.Charts;

                // All four viewers must load in their set modes before any selection is tested.
                FrameworkUnitTestAssertion.Assert(reportViewerWithAutoSelect.ReportViewer.GridView.IsViewLoaded(), "Fail: reportViewerWithAutoSelect does not loaded on the page. ");
                FrameworkUnitTestAssertion.Assert(reportViewerWithAutoSelectFalse.ReportViewer.GridView.IsViewLoaded(), "Fail: reportViewerWithAutoSelectFalse does not loaded on the page. ");
                FrameworkUnitTestAssertion.Assert(childreportViewerForAutoSelect.ReportViewer.ChartView.IsViewLoaded(), "Fail: ChildreportViewerForAutoSelect does not loaded on the page. ");
                FrameworkUnitTestAssertion.Assert(childreportViewerForAutoSelectFalse.ReportViewer.ChartView.IsViewLoaded(), "Fail: ChildreportViewerForAutoSelectFalse does not loaded on the page. ");

                // With auto-select on, row "0" is already selected, so the child chart shows data
                // for it (label "5.500000000 1") without any click.
                FrameworkUnitTestAssertion.Assert(reportViewerWithAutoSelect.ReportViewer.GridView.HasRowSelected("0"), "Fail: First row is not selected by default even after keeping 'Auto Select First Row' as true.");
                childreportViewerForAutoSelect.ReportViewer.ChartView.Type = ChartTypes.Bubbles;
                FrameworkUnitTestAssertion.Assert(childreportViewerForAutoSelect.ReportViewer.ChartView.Bubbles.BubbleChart.HasAxisLabel("5.500000000 1"), "Fail: '5.500000000 1' axis label is not displayed on ChildreportViewerForAutoSelect after first row is selected on reportViewerWithAutoSelect .");

                // Selecting the row at index 4 (the fifth row) reloads the child; its spinner is
                // waited on before the new label "5.800000000 1" and two trackers of "1" are
                // checked.
                reportViewerWithAutoSelect.ReportViewer.GridView.SelectRowByIndex(4);
                childreportViewerForAutoSelect.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(childreportViewerForAutoSelect.ReportViewer.ChartView.Bubbles.BubbleChart.HasAxisLabel("5.800000000 1"), "Fail: '5.800000000 1' axis label is not displayed on ChildreportViewerForAutoSelect after fifth row is selected on reportViewerWithAutoSelect .");
                childreportViewerForAutoSelect.ReportViewer.ChartView.Bubbles.AssertBubbleTrackerText(new string[] { "1", "1" }, "Fail: Not getting correct bubble tracker on ChildreportViewerForAutoSelect after selecting fifth row on reportViewerWithAutoSelect.");

                // The child is switched to grid through the shared helper, and once the spinner
                // clears its page-model mode is set to match, so GridView queries apply.
                CommonReportViewTest.SwitchViewMode(ReportViewMode.Grid, childreportViewerForAutoSelect);
                childreportViewerForAutoSelect.WaitUntilSpinnerGone();
                childreportViewerForAutoSelect.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                FrameworkUnitTestAssertion.Assert(childreportViewerForAutoSelect.ReportViewer.GridView.IsViewLoaded(), "Fail: ChildreportViewerForAutoSelect is not loaded with grid view after switching mode from charts view.");
                // In grid form the same selection shows two groups, 5.800000000 and 6.000000000,
                // which agrees with the two bubbles seen in the chart.
                childreportViewerForAutoSelect.ReportViewer.GridView.AssertGroupingRowHeader(new string[] { "5.800000000", "6.000000000" }, "Fail: Not getting expected group header on grid view of ChildreportViewerForAutoSelect.");

                // A new parent selection (index 1, the second row) updates the child while it is
                // in grid mode, and the child shows one row with Age 22.
                reportViewerWithAutoSelect.ReportViewer.GridView.SelectRowByIndex(1);
                childreportViewerForAutoSelect.WaitUntilSpinnerGone();
                childreportViewerForAutoSelect.ReportViewer.GridView.AssertColumnValues("Age", 2, new string[] { "22" }, "Fail: Not getting expected values under 'Age' column on grid view of ChildreportViewerForAutoSelect after selecting second row on reportViewerWithAutoSelect.");

                // Switching back to charts needs the mode and the bubbles type set again, since
                // the page model was pointed at the grid.
                CommonReportViewTest.SwitchViewMode(ReportViewMode.Charts, childreportViewerForAutoSelect);
                childreportViewerForAutoSelect.WaitUntilSpinnerGone();
                childreportViewerForAutoSelect.ReportViewer.ReportViewMode = ReportViewMode.Charts;
                childreportViewerForAutoSelect.ReportViewer.ChartView.Type = ChartTypes.Bubbles;
                FrameworkUnitTestAssertion.Assert(childreportViewerForAutoSelect.ReportViewer.ChartView.Bubbles.IsViewLoaded(), "Fail: ChildreportViewerForAutoSelect is not loaded with Area Chart view after switching mode from grid view.");
                // The chart for the second row shows the single label "6.200000000 1" and one
                // tracker, which agrees with the single grid row above.
                FrameworkUnitTestAssertion.Assert(childreportViewerForAutoSelect.ReportViewer.ChartView.Bubbles.BubbleChart.HasAxisLabel("6.200000000 1"), "Fail: '6.200000000 1' axis label is not displayed on ChildreportViewerForAutoSelect after selecting second row on reportViewerWithAutoSelect.");
                childreportViewerForAutoSelect.ReportViewer.ChartView.Bubbles.AssertBubbleTrackerText(new string[] { "1" }, "Fail: Not getting correct bubble tracker on ChildreportViewerForAutoSelect after selecting second row on reportViewerWithAutoSelect.");

                // With auto-select off, nothing is selected at first, and the child charts view
                // must show its no-data message within five seconds.
                FrameworkUnitTestAssertion.Assert(!reportViewerWithAutoSelectFalse.ReportViewer.GridView.HasRowSelected("0"), "Fail: First row of report viewer is default selected even after keeping 'Auto Select First Row' as false.");
                FrameworkUnitTestAssertion.Assert(childreportViewerForAutoSelectFalse.ReportViewer.ChartView.HasNoDataWithWait(5), "Fail: 'No data to display' message is not shown on charts view when no row is selected on the parent report viewer");
                // HasRowSelected takes the index as a string, while SelectRowByIndex takes an int;
                // both refer to index 2, the third row.
                reportViewerWithAutoSelectFalse.ReportViewer.GridView.SelectRowByIndex(2);
                FrameworkUnitTestAssertion.Assert(reportViewerWithAutoSelectFalse.ReportViewer.GridView.HasRowSelected("2"), "Fail: Third row is not selected after clicking on it on reportViewerWithAutoSelectFalse.");
                childreportViewerForAutoSelectFalse.WaitUntilSpinnerGone();

                // The bubbles type is chosen only after the child has data to show, and the
                // selected row yields the label "5.100000000 30" with two trackers of "30".
                childreportViewerForAutoSelectFalse.ReportViewer.ChartView.Type = ChartTypes.Bubbles;
                FrameworkUnitTestAssertion.Assert(childreportViewerForAutoSelectFalse.ReportViewer.ChartView.Bubbles.BubbleChart.HasAxisLabel("5.100000000 30"), "Fail: '5.100000000 30' axis label is not displayed on ChildreportViewerForAutoSelectFalse after selecting third row on reportViewerWithAutoSelectFalse .");
                childreportViewerForAutoSelectFalse.ReportViewer.ChartView.Bubbles.AssertBubbleTrackerText(new string[] { "30", "30" }, "Fail: Not getting correct bubble tracker on ChildreportViewerForAutoSelectFalse after selecting third row on reportViewerWithAutoSelectFalse .");
            });
        }
    }
}
