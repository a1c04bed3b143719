/*
 * Selenium-driven UI tests for the column chart type of the report viewer part. Each test runs
 * inside WebTestRunner.RunTest with a WebDriver and opens a portal page through HomePage. Every
 * test follows the same order: wait for the portal spinner, look up ReportViewerPart components by
 * id, set ReportViewMode and the chart Type on each page model, then assert through
 * ChartView.Columns and its ColumnChart. Clicking a column tracker or the Show Data button opens a
 * DrillReportDialog, which is switched to grid mode and checked for group headers and column
 * values before Close is called. The last test wires parent grids to child charts and checks that
 * row selection drives the child chart's data.
 */
using System;
using System.Web;
using JaltaTec.UnitTests.Web.PageModels.Action;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.Report;
using JaltaTec.UnitTests.Web.PageModels.Report.Views;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium;
using OpenQA.Selenium.Remote;
using OpenQA.Selenium.Support.UI;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Report.Views
{
	/// <summary>
	/// Files the fixture under three category strings and inherits BaseUnitTest. The tests share no
	/// fields, so each one builds its own page objects inside its RunTest callback and depends on
	/// nothing another test leaves behind.
	/// </summary>
	[FrameworkUnitTestCategory("Page Controls", "Page Reports", "Charts")]
	[TestFixture]
	public class ColumnsChartViewTest : BaseUnitTest
	{
		
		/// <summary>
		/// Checks display settings of four column charts on one page: axis labels and their count,
		/// titles, Show Data button visibility, axis minimum, maximum and step, the over-value
		/// cut-off, label truncation, tooltip text and default colour. Most checks rely on how each
		/// part is configured on the test page, as the failure messages state.
		/// </summary>
		[Test]
		public void BasicPropertyTest()
		{
			// RunTest hands the lambda a driver; every page object below is built from it, either
			// directly or through homePage.
			WebTestRunner.RunTest(driver =>
			{
				// The first argument is the same id in all four tests; only the page name argument
				// changes, and it selects which test page is loaded.
				HomePage homePage = new HomePage(driver, "c9e7e329-7a28-11ea-ab47-0c9d9266b5e4", "BasicPropertyTestPage");

				// Components are looked up only after the portal spinner has cleared, with ten
				// seconds allowed for it.
				homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(10));

				ReportViewerPart reportViewerPartForSingleGroupingWithXAndYLabelsNotDisplayed = homePage.GetComponentByID<ReportViewerPart>("6c51ee58-8635-4ccd-8cb5-74287585553d");
				// ReportViewMode and Type are assigned on the page model before any ChartView
				// member is read; the same pair of assignments is repeated for each of the four
				// parts.
				reportViewerPartForSingleGroupingWithXAndYLabelsNotDisplayed.ReportViewer.ReportViewMode = ReportViewMode.Charts;
				reportViewerPartForSingleGroupingWithXAndYLabelsNotDisplayed.ReportViewer.ChartView.Type = ChartTypes.Columns;

				ReportViewerPart reportViewerWithLabelAsNone = homePage.GetComponentByID<ReportViewerPart>("2112a1cf-c4db-445f-a725-ae6d5efdf5b3");
				reportViewerWithLabelAsNone.ReportViewer.ReportViewMode = ReportViewMode.Charts;
				reportViewerWithLabelAsNone.ReportViewer.ChartView.Type = ChartTypes.Columns;

				ReportViewerPart reportViewerWithLabelAsValue = homePage.GetComponentByID<ReportViewerPart>("50a55ad2-fa45-497e-a12f-6b0269e866d5");
				reportViewerWithLabelAsValue.ReportViewer.ReportViewMode = ReportViewMode.Charts;
				reportViewerWithLabelAsValue.ReportViewer.ChartView.Type = ChartTypes.Columns;

				ReportViewerPart reportViewerWithLabelAsNameAndValue = homePage.GetComponentByID<ReportViewerPart>("4899def6-d3ec-4200-b63b-bb359a7eb49f");
				reportViewerWithLabelAsNameAndValue.ReportViewer.ReportViewMode = ReportViewMode.Charts;
				reportViewerWithLabelAsNameAndValue.ReportViewer.ChartView.Type = ChartTypes.Columns;

				// Only the first part is checked at the ChartView level; the later checks go
				// through Columns, whose IsTypeViewLoaded is checked on the part with no labels.
				FrameworkUnitTestAssertion.Assert(reportViewerPartForSingleGroupingWithXAndYLabelsNotDisplayed.ReportViewer.ChartView.IsViewLoaded(), "Fail: Chart view is not loaded as default view on report viewer when passed 'Charts' to its default view property.");

				FrameworkUnitTestAssertion.Assert(reportViewerWithLabelAsNone.ReportViewer.ChartView.Columns.IsTypeViewLoaded(), "Fail: Columns Chart view is not loaded as default view on report viewer when no other charts type is present on report.");
				// In HasAxisLabel the second argument is 10 wherever a label is expected to be
				// present and 2 wherever it is expected to be absent.
				FrameworkUnitTestAssertion.Assert(reportViewerPartForSingleGroupingWithXAndYLabelsNotDisplayed.ReportViewer.ChartView.Columns.ColumnChart.HasAxisLabel("Osmund", 10), "Fail: 'Osmund' axis label is not displayed on chartWithLabelAsName.");

				// The part with no labels must show exactly 11 axis labels; AsssertAxisLabelCount
				// raises the failure itself instead of returning a bool.
				reportViewerWithLabelAsNone.ReportViewer.ChartView.Columns.ColumnChart.AsssertAxisLabelCount(11, "Fail: Not getting expected axis label count on chartWithLabelAsNone.", 10);

				FrameworkUnitTestAssertion.Assert(reportViewerWithLabelAsValue.ReportViewer.ChartView.Columns.ColumnChart.HasAxisLabel("1", 10), "Fail: '1' axis label is not displayed on chartWithLabelAsValue.");
				FrameworkUnitTestAssertion.Assert(reportViewerWithLabelAsNameAndValue.ReportViewer.ChartView.Columns.ColumnChart.HasAxisLabel("5.10…000000 1", 10), "Fail: '5.10…000000 1' axis label is not displayed on chartWithLabelAsNameAndValue.");

				FrameworkUnitTestAssertion.Assert(reportViewerWithLabelAsNameAndValue.ReportViewer.ChartView.Columns.ColumnChart.IsTitleDisplayed, "Fail: Title is not displayed on chartWithLabelAsNameAndValue report viewer when passed value as true to its 'Show Title' property.");
				// The title check is paired: it is shown on the name-and-value part and must be
				// absent on the value part, so a chart that always or never draws a title fails
				// one of the two.
				FrameworkUnitTestAssertion.Assert(!reportViewerWithLabelAsValue.ReportViewer.ChartView.Columns.ColumnChart.IsTitleDisplayed, "Fail: Title is displayed on chartWithLabelAsValue report viewer when passed value as false to its 'Show Title' property.");

				string title = reportViewerWithLabelAsNone.ReportViewer.ChartView.Columns.ColumnChart.Title;
				// The title is compared as an exact string, so any change in spacing or wording of
				// the generated title text fails the test.
				FrameworkUnitTestAssertion.Assert(title == "Is Married X Count", $"Fail: Given title is not displayed on chartWithLabelAsNone report viewer, expected 'Is Married X Count' but getting '{title}'.");

				FrameworkUnitTestAssertion.Assert(reportViewerPartForSingleGroupingWithXAndYLabelsNotDisplayed.ReportViewer.ChartView.Columns.ColumnChart.IsShowDataButtonDisplayed, "Fail: 'Show Data' button is not displayed on chartWithLabelAsName report viewer when passed value as true to its 'Show data button' property.");
				FrameworkUnitTestAssertion.Assert(reportViewerWithLabelAsNameAndValue.ReportViewer.ChartView.Columns.ColumnChart.IsShowDataButtonHidden, "Fail: 'Show Data' button is displayed on chartWithLabelAsNameAndValue report viewer when passed value as false to its 'Show data button' property.");

                // Show Data is clicked on the part with no labels. The DrillReportDialog page
                // object is built only after the click, from homePage.
                reportViewerWithLabelAsNone.ReportViewer.ChartView.Columns.ColumnChart.ClickOnShowDataButton();

                DrillReportDialog reportDrillDownDialog = new DrillReportDialog(homePage);
                // The dialog's own report part is set to grid mode before its GridView is read,
                // the same way the chart parts are set before ChartView is read.
                reportDrillDownDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;

				// This step also ensure pram is getting passed correctly 
				FrameworkUnitTestAssertion.Assert(reportDrillDownDialog.ReportViewerPart.GridView.IsViewLoaded(), "Fail: Grid view is not loaded on report drill down dialog which is opened after clicking on 'Show Data' button.");
				// Both grouping values appear here. In DrillDownTest, clicking a single tracker on
				// this part yields only the "False" header.
				reportDrillDownDialog.ReportViewerPart.GridView.AssertGroupingRowHeader(new[] { "False", "True" }, "Fail: Not getting expected group header on report drill down dialog which is opened after clicking on 'Show Data' button.");
				
				// The dialog is closed before the chart assertions continue on the page's parts.
				reportDrillDownDialog.Close();

				// These three checks cover the over-value cut-off of 3 named in the messages: a
				// shortened name label is shown, the one after it is absent, and an "Other 1"
				// label stands in for the rest.
				FrameworkUnitTestAssertion.Assert(reportViewerWithLabelAsNameAndValue.ReportViewer.ChartView.Columns.ColumnChart.HasAxisLabel("5.80…000000 1", 10), "Fail: '5.80…000000 1' axis label is not displayed on chartWithLabelAsNameAndValue.");
				FrameworkUnitTestAssertion.Assert(!reportViewerWithLabelAsNameAndValue.ReportViewer.ChartView.Columns.ColumnChart.HasAxisLabel("6.20…000000 1", 2), "Fail: '6.2…000000 1' axis label is  displayed on chartWithLabelAsNameAndValue when 'Over X Value' is set to 3.");
				FrameworkUnitTestAssertion.Assert(reportViewerWithLabelAsNameAndValue.ReportViewer.ChartView.Columns.ColumnChart.HasAxisLabel("Other 1", 10), "Fail: 'Other 2' axis label is not displayed on chartWithLabelAsNameAndValue when 'Over X Value' is set to 3.");
				// AssertColumnsLabels is called on the first part and expects exactly the column
				// labels "1" and "2".
				reportViewerPartForSingleGroupingWithXAndYLabelsNotDisplayed.ReportViewer.ChartView.Columns.AssertColumnsLabels(new[] { "1", "2" }, "Fail: Not getting correct column label on chartWithLabelAsNameAndValue when 'Over X Value' is set to 3.");

				// Worked example from the messages: with min 0.8, step 0.4 and max 2.3, ticks fall
				// at 0.8, 1.2, 1.6 and 2.0. So 0.4 is below the minimum and 2.4 is above the
				// maximum, and both must be missing.
				FrameworkUnitTestAssertion.Assert(reportViewerWithLabelAsValue.ReportViewer.ChartView.Columns.ColumnChart.HasAxisLabel("0.8", 10), "Fail: '0.8' axis label is not displayed on chartWithLabelAsValue, when step value is set to 0.4");
				FrameworkUnitTestAssertion.Assert(!reportViewerWithLabelAsValue.ReportViewer.ChartView.Columns.ColumnChart.HasAxisLabel("0.4", 2), "Fail: '0.4' axis label is displayed on chartWithLabelAsValue, when step value is set to 0.4 and Min Value is 0.8");
				FrameworkUnitTestAssertion.Assert(reportViewerWithLabelAsValue.ReportViewer.ChartView.Columns.ColumnChart.HasAxisLabel("1.2", 10), "Fail: '1.2' axis label is not displayed on chartWithLabelAsValue, when step value is set to 0.4");
				FrameworkUnitTestAssertion.Assert(reportViewerWithLabelAsValue.ReportViewer.ChartView.Columns.ColumnChart.HasAxisLabel("1.6", 10), "Fail: '1.6' axis label is not displayed on chartWithLabelAsValue, when step value is set to 0.4");
				FrameworkUnitTestAssertion.Assert(!reportViewerWithLabelAsValue.ReportViewer.ChartView.Columns.ColumnChart.HasAxisLabel("2.4", 2), "Fail: '2.4' axis label is displayed on chartWithLabelAsValue, when step value is set to 0.4 and max value is 2.3");

				int actualColumnTrackersCount = reportViewerWithLabelAsValue.ReportViewer.ChartView.Columns.TotalCountOfColumnsTrackers;
				// The value part must show exactly four column trackers;
				// TotalCountOfColumnsTrackers is read into a local so the failure message can
				// report the actual count.
				FrameworkUnitTestAssertion.Assert(actualColumnTrackersCount == 4, $"Fail: Not getting expected columns trackers on chartWithLabelAsValue when step value is set to 0.4, expected count as '4' but getting '{actualColumnTrackersCount}'.");

				// With the minimum at 2.5, labels 2.5 and 2.9 (0.4 apart) must appear, while 2 and
				// 0, both below the minimum, must not.
				FrameworkUnitTestAssertion.Assert(reportViewerWithLabelAsNone.ReportViewer.ChartView.Columns.ColumnChart.HasAxisLabel("2.5", 10), "Fail: '2.5' axis label is not displayed on chartWithLabelAsNone, when Min value is set to 2.5");
				FrameworkUnitTestAssertion.Assert(!reportViewerWithLabelAsNone.ReportViewer.ChartView.Columns.ColumnChart.HasAxisLabel("2", 2), "Fail: '2' axis label is displayed on chartWithLabelAsNone, when Min value is set to 2.5");
				FrameworkUnitTestAssertion.Assert(reportViewerWithLabelAsNone.ReportViewer.ChartView.Columns.ColumnChart.HasAxisLabel("2.9", 10), "Fail: '2.9' axis label is not displayed on chartWithLabelAsNone, when Min value is set to 2.5");
				FrameworkUnitTestAssertion.Assert(!reportViewerWithLabelAsNone.ReportViewer.ChartView.Columns.ColumnChart.HasAxisLabel("0", 2), "Fail: '0' axis label is displayed on chartWithLabelAsNone, when Min value is set to 2.5");

				// With the maximum at 1.1, the axis ends with labels 1 and 1.1, and 1.2 must not
				// be drawn.
				FrameworkUnitTestAssertion.Assert(reportViewerWithLabelAsNameAndValue.ReportViewer.ChartView.Columns.ColumnChart.HasAxisLabel("1.1", 10), "Fail: '1.1' axis label is not displayed on chartWithLabelAsNameAndValue, when Max value is set to 1.1");
				FrameworkUnitTestAssertion.Assert(reportViewerWithLabelAsNameAndValue.ReportViewer.ChartView.Columns.ColumnChart.HasAxisLabel("1", 10), "Fail: '1' axis label is not displayed on chartWithLabelAsNameAndValue, when Max value is set to 1.1");
				FrameworkUnitTestAssertion.Assert(!reportViewerWithLabelAsNameAndValue.ReportViewer.ChartView.Columns.ColumnChart.HasAxisLabel("1.2", 2), "Fail: '1.2' axis label is displayed on chartWithLabelAsNameAndValue, when Max value is set to 1.1");

				FrameworkUnitTestAssertion.Assert(reportViewerWithLabelAsNameAndValue.ReportViewer.ChartView.Columns.ColumnChart.HasAxisLabel("5.50…000000 1", 10), "Fail: '5.5…000000 1' axis label is not displayed on chartWithLabelAsNameAndValue, when maximum label length is set to 10");

				// The hover targets the tracker through its Y axis label "1", and the tooltip must
				// be visible before its text is read.
				reportViewerWithLabelAsNameAndValue.ReportViewer.ChartView.Columns.HoverOnColumnsTrackerViaY_AxisLabel("1");
				FrameworkUnitTestAssertion.Assert(reportViewerWithLabelAsNameAndValue.ReportViewer.ChartView.Columns.ColumnChart.IsToolTipDisplayed(), "Fail: Tool tip is not displayed after hover on column tracker when maximum label length is set to 10 ");

				string toolTipValue = reportViewerWithLabelAsNameAndValue.ReportViewer.ChartView.Columns.ColumnChart.ToolTipText;
				FrameworkUnitTestAssertion.Assert(toolTipValue == "5.100000000: 1", $"Fail: Not getting expected text on tool tip when hovered on column tracker of '1' Y_label axis, expected '5.100000000: 1' but getting '{toolTipValue}'");

				// With no colour configured, the column labelled "1" on the first part must carry
				// BaseChartsView.DEFAULT_COLOR_1.
				reportViewerPartForSingleGroupingWithXAndYLabelsNotDisplayed.ReportViewer.ChartView.Columns.AssertAppliedColorViabBarLabelText("1", BaseChartsView.DEFAULT_COLOR_1, "Fail: Default color is not applied to the column tracker of chartWithLabelAsName when no color is given.");
			});
		}

		/// <summary>
		/// Checks what clicking a column tracker does. On a single-grouped report it opens a
		/// drill-down dialog straight away; on a multi-grouped report it opens an action menu whose
		/// Go To action moves the chart into a group and whose Browse action opens the dialog.
		/// </summary>
		[Test]
		public void DrillDownTest()
		{
			WebTestRunner.RunTest(driver =>
			{
				HomePage homePage = new HomePage(driver, "c9e7e329-7a28-11ea-ab47-0c9d9266b5e4", "BasicPropertyTestPage");
				
				homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(10));

				// These are the same two parts BasicPropertyTest uses, with the local names bound
				// the other way round: this variable holds the part that BasicPropertyTest calls
				// reportViewerWithLabelAsNone, and the next one holds its first part.
				ReportViewerPart reportViewerWithLabelAsName = homePage.GetComponentByID<ReportViewerPart>("2112a1cf-c4db-445f-a725-ae6d5efdf5b3");
				reportViewerWithLabelAsName.ReportViewer.ReportViewMode = ReportViewMode.Charts;
				reportViewerWithLabelAsName.ReportViewer.ChartView.Type = ChartTypes.Columns;

				ReportViewerPart reportViewerWithLabelAsNone = homePage.GetComponentByID<ReportViewerPart>("6c51ee58-8635-4ccd-8cb5-74287585553d");
				reportViewerWithLabelAsNone.ReportViewer.ReportViewMode = ReportViewMode.Charts;
				reportViewerWithLabelAsNone.ReportViewer.ChartView.Type = ChartTypes.Columns;
                
				FrameworkUnitTestAssertion.Assert(reportViewerWithLabelAsName.ReportViewer.ChartView.Columns.IsTypeViewLoaded(), "Fail: Columns Chart view is not loaded as default view on report viewer when no other charts type is present on report.");

				// The tracker at Y label "3" is checked to exist, with 5 passed as the second
				// argument, before it is clicked.
				FrameworkUnitTestAssertion.Assert(reportViewerWithLabelAsName.ReportViewer.ChartView.Columns.HasColumnsTrackerViaY_AxisLabel("3", 5), "Fail: Column tracker is not displayed at '3' Y_Axis label on chartWithLabelAsName report viewer.");
				// On this part the click opens the drill-down dialog directly, without a context
				// menu.
				reportViewerWithLabelAsName.ReportViewer.ChartView.Columns.ClickOnColumnsTrackerViaY_AxisLabel("3");

                DrillReportDialog reportDrillDownDialog = new DrillReportDialog(homePage);
                reportDrillDownDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;

                FrameworkUnitTestAssertion.Assert(reportDrillDownDialog.ReportViewerPart.GridView.IsViewLoaded(), "Fail: Grid view is not loaded on report drill down dialog which is opened after clicking on column tracker of '3' Y_Axis label.");
				reportDrillDownDialog.ReportViewerPart.GridView.AssertGroupingRowHeader(new[] { "False" }, "Fail: Not getting expected group header on report drill down dialog which is opened after clicking on column tracker of '3' Y_Axis label.");
				// The column at index 2 holds three Age values, matching the tracker's label of 3,
				// and all fall under the single "False" group.
				reportDrillDownDialog.ReportViewerPart.GridView.AssertColumnValues("Age", 2, new[] { "22", "25", "27" }, "Fail: Not getting expected values under 'Age' column on report drill down dialog which is opened after clicking on column tracker of '3' Y_Axis label.");

				reportDrillDownDialog.Close();

				// On the multi-grouped part, the bar under the name label is checked to carry the
				// label "1" before the tracker at Y label "1" is clicked.
				FrameworkUnitTestAssertion.Assert(reportViewerWithLabelAsNone.ReportViewer.ChartView.Columns.HasColumnsTrackerViaY_AxisLabel("2", 5), "Fail: Column tracker is not displayed at '2' Y_Axis label on chartWithLabelAsName report viewer.");
				reportViewerWithLabelAsNone.ReportViewer.ChartView.Columns.ColumnChart.AssertBarsUnderX_AxisLabel("Osmund", new[] { "1" });
				reportViewerWithLabelAsNone.ReportViewer.ChartView.Columns.ClickOnColumnsTrackerViaY_AxisLabel("1");

				// Here the click opens an action menu instead of a dialog. ContextMenu is built
				// from the driver, not from homePage.
				ContextMenu contextMenu = new ContextMenu(driver);
				FrameworkUnitTestAssertion.Assert(contextMenu.IsVisibleWithWait(5), "Fail: Action menu is not displayed when clicked on column tracker on chartWithLabelAsName whose report has multiple grouping.");

				FrameworkUnitTestAssertion.Assert(contextMenu.HasActionPresent("Go To Osmund", 5), "Fail: 'Go To Osmund' action is not present on action menu when clicked on column tracker on chartWithLabelAsName whose report has multiple grouping.");
				// Choosing the Go To action reloads the chart, so the test waits for the spinner
				// before it inspects the chart again.
				contextMenu.ClickOnAction("Go To Osmund");
				contextMenu.WaitUntilSpinnerGone();

				// After Go To, the chart must still be a column chart, show a Go Back button,
				// report the group name as its path through AssertGoneToPath, and show a single
				// column labelled "1".
				FrameworkUnitTestAssertion.Assert(reportViewerWithLabelAsNone.ReportViewer.ChartView.Columns.IsTypeViewLoaded(), "Fail: Columns Chart view is not loaded after clicking on 'Go To Beltran' action.");
				FrameworkUnitTestAssertion.Assert(reportViewerWithLabelAsNone.ReportViewer.ChartView.Columns.GoBackButtonDisplayed, "Fail: Go Back button is not displayed on columns chart view after clicking on 'Go To Beltran' action.");

				reportViewerWithLabelAsNone.ReportViewer.ChartView.Columns.AssertGoneToPath("Osmund");
				reportViewerWithLabelAsNone.ReportViewer.ChartView.Columns.AssertColumnsLabels(new[] { "1" }, "Fail: Not getting correct column tracker label on columns chart view after clicking on 'Go To Beltran' action.");

				// Inside the group, a tracker click opens the drill-down dialog straight away,
				// without a context menu.
				reportViewerWithLabelAsNone.ReportViewer.ChartView.Columns.ClickOnColumnsTrackerViaY_AxisLabel("1");

				reportDrillDownDialog = new DrillReportDialog(homePage);
				reportDrillDownDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;

				FrameworkUnitTestAssertion.Assert(reportDrillDownDialog.ReportViewerPart.GridView.IsViewLoaded(), "Fail: Grid view is not loaded on report drill down dialog which is opened after clicking on column tracker.");
				// Both grouping levels appear as headers, one for each level the drill passed
				// through, and the Height column at index 1 holds exactly one value.
				reportDrillDownDialog.ReportViewerPart.GridView.AssertGroupingRowHeader(new[] { "Osmund [First Name]", "True [Is Married]" }, "Fail: Not getting expected group header on report drill down dialog which is opened after clicking on column tracker.");
				reportDrillDownDialog.ReportViewerPart.GridView.AssertColumnValues("Height", 1, new[] { "5.100000000" }, "Fail: Not getting expected values under 'Height' column on report drill down dialog which is opened after clicking on column tracker.");

				reportDrillDownDialog.Close();

				// Go Back triggers a reload; the existing contextMenu object is reused only to
				// wait for the spinner.
				reportViewerWithLabelAsNone.ReportViewer.ChartView.Columns.GoBack();
				contextMenu.WaitUntilSpinnerGone();

				FrameworkUnitTestAssertion.Assert(reportViewerWithLabelAsNone.ReportViewer.ChartView.Columns.IsTypeViewLoaded(), "Fail: Columns Chart view is not loaded after navigating back to charts from 'Go To Beltran' action .");

				reportViewerWithLabelAsNone.ReportViewer.ChartView.Columns.ClickOnColumnsTrackerViaY_AxisLabel("1");

				// A new ContextMenu page object is built for the reopened menu, just as a new
				// DrillReportDialog is built for each dialog.
				contextMenu = new ContextMenu(driver);
				FrameworkUnitTestAssertion.Assert(contextMenu.IsVisibleWithWait(5), "Fail: Action menu is not displayed when clicked on columns tracker on chartWithLabelAsName whose report has multiple grouping.");

				FrameworkUnitTestAssertion.Assert(contextMenu.HasActionPresent("Browse Osmund", 5), "Fail: 'Browse Osmund' action is not present on action menu when clicked on columns tracker on chartWithLabelAsName whose report has multiple grouping.");
				// Browse opens the same drill-down data as the tracker click made after Go To: the
				// same two headers and the same single Height value.
				contextMenu.ClickOnAction("Browse Osmund");
				contextMenu.WaitUntilSpinnerGone();

				reportDrillDownDialog = new DrillReportDialog(homePage);
				reportDrillDownDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;

				FrameworkUnitTestAssertion.Assert(reportDrillDownDialog.ReportViewerPart.GridView.IsViewLoaded(), "Fail: Grid view is not loaded on report drill down dialog which is opened after clicking on 'Browse Osmund' action.");
				reportDrillDownDialog.ReportViewerPart.GridView.AssertGroupingRowHeader(new[] { "Osmund [First Name]", "True [Is Married]" }, "Fail: Not getting expected group header on report drill down dialog which is opened after clicking on 'Browse Osmund' action.");
				reportDrillDownDialog.ReportViewerPart.GridView.AssertColumnValues("Height", 1, new[] { "5.100000000" }, "Fail: Not getting expected values under 'Height' column on report drill down dialog which is opened after clicking on 'Browse Osmund' action.");

				reportDrillDownDialog.Close();
			});
		}

		/// <summary>
		/// Checks a column chart that plots several series per category: tracker count, labels,
		/// per-series default colours, and the drill-down dialog for a chosen tracker.
		/// </summary>
		[Test]
		public void MultipleSeriesTest()
		{
			WebTestRunner.RunTest(driver =>
			{
				// Same first argument as the other tests; the page name loads the multi-series
				// page.
				HomePage homePage = new HomePage(driver, "c9e7e329-7a28-11ea-ab47-0c9d9266b5e4", "MultiSeriesTestPage");

				homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(10));

				ReportViewerPart reportViewerPartWithCountSeries =
					homePage.GetComponentByID<ReportViewerPart>("30a472fb-ec94-4e15-84fd-bab8ebb92c57");
                // A single part is used, set to chart mode and the column chart type before its
                // view is checked.
                reportViewerPartWithCountSeries.ReportViewer.ReportViewMode = ReportViewMode.Charts;
				reportViewerPartWithCountSeries.ReportViewer.ChartView.Type = ChartTypes.Columns;
				FrameworkUnitTestAssertion.Assert(reportViewerPartWithCountSeries.ReportViewer.ChartView.Columns.IsTypeViewLoaded(), "Fail: Columns chart view is not loaded as default view on report viewer when no other charts type is present on report.");

				// This test reads TotalCountOfBarTrackers, while BasicPropertyTest reads
				// TotalCountOfColumnsTrackers; the expected total here is 12.
				int totalColumnTrackerOnCharts = reportViewerPartWithCountSeries.ReportViewer.ChartView.Columns.TotalCountOfBarTrackers;
				FrameworkUnitTestAssertion.Assert(totalColumnTrackerOnCharts == 12, $"Fail: Not getting expected numbers of column tracker on report viewer having column chart with multiple series, expected '12' but getting '{totalColumnTrackerOnCharts}'.");

				// The expected label list has nine entries, against the 12 trackers counted above.
				reportViewerPartWithCountSeries.ReportViewer.ChartView.Columns.AssertBarLabels(new[] { "2", "6.2", "5.5", "6", "11", "22", "25", "27", "30" }, "Not getting expected column tracker label text on report viewer having column chart with multiple series.");
                // Under the X axis label "30 2" there are three bars, labelled 2, 11 and 30, one
                // for each series.
                reportViewerPartWithCountSeries.ReportViewer.ChartView.Columns.ColumnChart.AssertBarsUnderX_AxisLabel("30 2", new []{"2", "11", "30"}); 

				// Default colours are assigned per series: the checks expect colour 3 on the bar
				// labelled 30, colour 4 on 5.5 and colour 1 on 2.
				reportViewerPartWithCountSeries.ReportViewer.ChartView.Columns.AssertAppliedColorViabBarLabelText("30", BaseChartsView.DEFAULT_COLOR_3, "Fail: Default color is not applied on column tracker with text 30 on report viewer having columns chart with multiple series.");
				reportViewerPartWithCountSeries.ReportViewer.ChartView.Columns.AssertAppliedColorViabBarLabelText("5.5", BaseChartsView.DEFAULT_COLOR_4, "Fail: Default color is not applied on column tracker with text 5.5 on report viewer having columns chart with multiple series.");
				reportViewerPartWithCountSeries.ReportViewer.ChartView.Columns.AssertAppliedColorViabBarLabelText("2", BaseChartsView.DEFAULT_COLOR_1, "Fail: Default color is not applied on column tracker with text 2 on report viewer having columns chart with multiple series.");

				// Clicking the tracker labelled 22 drills into that tracker's group, as the header
				// checked below shows.
				reportViewerPartWithCountSeries.ReportViewer.ChartView.Columns.ClickOnColumnsTrackerViaY_AxisLabel("22");

				DrillReportDialog reportDrillDownDialog = new DrillReportDialog(homePage);
				reportDrillDownDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;

				FrameworkUnitTestAssertion.Assert(reportDrillDownDialog.ReportViewerPart.GridView.IsViewLoaded(), "Fail: Grid view is not loaded on report drill down dialog which is opened after clicking on column tracker of '22' Y_Axis.");
				// The header pairs the group value 22 with both aggregates, Sum(Height) 6.2 and
				// Average(Age) 22.0. So the bars labelled 22 and 6.2 in the chart belong to the
				// same group.
				reportDrillDownDialog.ReportViewerPart.GridView.AssertGroupingRowHeader(new[] { "22 Sum(Height): 6.2,Average(Age): 22.0" }, "Fail: Not getting expected group header on report drill down dialog which is opened after clicking on column tracker of '22' Y_Axis.");
				reportDrillDownDialog.ReportViewerPart.GridView.AssertColumnValues("Height", 1, new[] { "6.200000000" }, "Fail: Not getting expected values under 'Height' column on report drill down dialog which is opened after clicking on column tracker of '22' Y_Axis.");

				reportDrillDownDialog.Close();

				// The dialog must report itself closed, and the part's spinner must clear, before
				// the next tracker click.
				FrameworkUnitTestAssertion.Assert(reportDrillDownDialog.IsDialogClosed(), "Fail: Report drill down dialog does not get closed after click on close button");
				reportViewerPartWithCountSeries.WaitUntilSpinnerGone();

				// The tracker labelled 6 maps to the group with Average(Age) 27.0, since that
				// group's Sum(Height) is 6.0.
				reportViewerPartWithCountSeries.ReportViewer.ChartView.Columns.ClickOnColumnsTrackerViaY_AxisLabel("6");

				reportDrillDownDialog = new DrillReportDialog(homePage);
				reportDrillDownDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;

				FrameworkUnitTestAssertion.Assert(reportDrillDownDialog.ReportViewerPart.GridView.IsViewLoaded(), "Fail: Grid view is not loaded on report drill down dialog which is opened after clicking on column tracker of '6' Y_Axis.");
				reportDrillDownDialog.ReportViewerPart.GridView.AssertGroupingRowHeader(new[] { "27 Sum(Height): 6.0,Average(Age): 27.0" }, "Fail: Not getting expected group header on report drill down dialog which is opened after clicking on column tracker of '6' Y_Axis.");
				// Column index 0 of the First Name column must hold exactly one value for that
				// group.
				reportDrillDownDialog.ReportViewerPart.GridView.AssertColumnValues("First Name", 0, new[] { "Beltran" }, "Fail: Not getting expected values under 'First Name' column on report drill down dialog which is opened after clicking on column tracker of '6' Y_Axis.");
			});
		}

		/// <summary>
		/// Checks the selection link between parent grids and child charts. With auto-select on,
		/// the first row is selected at load and the child chart follows later selections. With it
		/// off, nothing is selected and the child chart shows no data until a row is clicked.
		/// </summary>
		[Test]
		public void SelectionBusTest()
		{
			WebTestRunner.RunTest(driver =>
			{
				HomePage homePage = new HomePage(driver, "c9e7e329-7a28-11ea-ab47-0c9d9266b5e4", "SelectionBusTestPage");

				homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(10));

				// Two parent and child pairs are looked up; each child chart reacts to the row
				// selected in its parent grid.
				ReportViewerPart reportViewerWithAutoSelect = homePage.GetComponentByID<ReportViewerPart>("29c193f9-d1c9-47a5-947b-367e2d8b8792");
				ReportViewerPart childReportViewerForAutoSelect = homePage.GetComponentByID<ReportViewerPart>("9f7a5897-5625-413f-8dee-873179a62065");

				ReportViewerPart reportViewerWithAutoSelectFalse = homePage.GetComponentByID<ReportViewerPart>("32107ba4-4def-4291-95c6-bf2979f00f1a");
				ReportViewerPart childReportViewerForAutoSelectFalse = homePage.GetComponentByID<ReportViewerPart>("3d8a736b-3175-4ac0-96c2-c2e2a71fba8d");
				
				// Parents are read as grids and children as charts; each mode is set before the
				// matching view is queried.
				reportViewerWithAutoSelect.ReportViewer.ReportViewMode = ReportViewMode.Grid;
				reportViewerWithAutoSelectFalse.ReportViewer.ReportViewMode = ReportViewMode.Grid;

                childReportViewerForAutoSelect.ReportViewer.ReportViewMode = ReportViewMode.Charts;
                childReportViewerForAutoSelectFalse.ReportViewer.ReportViewMode = ReportViewMode.Charts;

                FrameworkUnitTestAssertion.Assert(reportViewerWithAutoSelect.ReportViewer.GridView.IsViewLoaded(), "Fail: reportViewerWithAutoSelect does not loaded on the page. ");
                FrameworkUnitTestAssertion.Assert(reportViewerWithAutoSelectFalse.ReportViewer.GridView.IsViewLoaded(), "Fail: reportViewerWithAutoSelectFalse does not loaded on the page. ");
                FrameworkUnitTestAssertion.Assert(childReportViewerForAutoSelect.ReportViewer.ChartView.IsViewLoaded(), "Fail: ChildreportViewerForAutoSelect does not loaded on the page. ");
                FrameworkUnitTestAssertion.Assert(childReportViewerForAutoSelectFalse.ReportViewer.ChartView.IsViewLoaded(), "Fail: ChildreportViewerForAutoSelectFalse does not loaded on the page. ");

                // HasRowSelected takes the row index as a string, so "0" is the first row.
                FrameworkUnitTestAssertion.Assert(reportViewerWithAutoSelect.ReportViewer.GridView.HasRowSelected("0", 2), "Fail: First row is not selected by default even after keeping 'Auto Select First Row' as true.");

                // The chart type is set on the child only after its chart view has loaded.
                childReportViewerForAutoSelect.ReportViewer.ChartView.Type = ChartTypes.Columns;
				FrameworkUnitTestAssertion.Assert(childReportViewerForAutoSelect.ReportViewer.ChartView.Columns.ColumnChart.HasAxisLabel("5.500000000 1", 10), "Fail: '5.500000000 1' axis label is not displayed on ChildreportViewerForAutoSelect after first row is selected on reportViewerWithAutoSelect .");

                // SelectRowByIndex(3) picks the fourth row; the child reloads, so the test waits
                // on the child part's spinner, not the parent's.
                reportViewerWithAutoSelect.ReportViewer.GridView.SelectRowByIndex(3);
				childReportViewerForAutoSelect.WaitUntilSpinnerGone();

				FrameworkUnitTestAssertion.Assert(childReportViewerForAutoSelect.ReportViewer.ChartView.Columns.ColumnChart.HasAxisLabel("5.100000000 1", 10), "Fail: '5.100000000 1' axis label is not displayed on ChildreportViewerForAutoSelect after fourth row is selected on reportViewerWithAutoSelect .");
				// After that selection the child chart shows one column labelled "1".
				childReportViewerForAutoSelect.ReportViewer.ChartView.Columns.AssertBarLabels(new[] { "1" }, "Fail: Not getting correct column tracker on ChildreportViewerForAutoSelect after selecting fourth row on reportViewerWithAutoSelect.");

				// SwitchViewMode acts on the rendered part; after the spinner clears, the page
				// model's ReportViewMode is set to match before its GridView is read.
				CommonReportViewTest.SwitchViewMode(ReportViewMode.Grid, childReportViewerForAutoSelect);
				childReportViewerForAutoSelect.WaitUntilSpinnerGone();

				childReportViewerForAutoSelect.ReportViewer.ReportViewMode = ReportViewMode.Grid;
				FrameworkUnitTestAssertion.Assert(childReportViewerForAutoSelect.ReportViewer.GridView.IsViewLoaded(), "Fail: ChildreportViewerForAutoSelect is not loaded with grid view after switching mode from charts view.");
				// The grid shows one group header, the same value that the chart's axis label
				// showed for the fourth row.
				childReportViewerForAutoSelect.ReportViewer.GridView.AssertGroupingRowHeader(new[] { "5.100000000" }, "Fail: Not getting expected group header on grid view of ChildreportViewerForAutoSelect.");

				reportViewerWithAutoSelect.ReportViewer.GridView.SelectRowByIndex(2);
				childReportViewerForAutoSelect.WaitUntilSpinnerGone();
				// The third row yields two rows, whose Age values at column index 2 are 30 and 27.
				childReportViewerForAutoSelect.ReportViewer.GridView.AssertColumnValues("Age", 2, new[] { "30", "27" }, "Fail: Not getting expected values under 'Age' column on grid view of ChildreportViewerForAutoSelect after selecting third row on reportViewerWithAutoSelect.");
				
				// Switching back to charts needs both the mode and the chart type set again on the
				// page model before the Columns view is checked.
				CommonReportViewTest.SwitchViewMode(ReportViewMode.Charts, childReportViewerForAutoSelect);
				childReportViewerForAutoSelect.WaitUntilSpinnerGone();

				childReportViewerForAutoSelect.ReportViewer.ReportViewMode = ReportViewMode.Charts;
				childReportViewerForAutoSelect.ReportViewer.ChartView.Type = ChartTypes.Columns;
				FrameworkUnitTestAssertion.Assert(childReportViewerForAutoSelect.ReportViewer.ChartView.Columns.IsViewLoaded(), "Fail: ChildreportViewerForAutoSelect is not loaded with Area Chart view after switching mode from grid view.");
				FrameworkUnitTestAssertion.Assert(childReportViewerForAutoSelect.ReportViewer.ChartView.Columns.ColumnChart.HasAxisLabel("6.000000000 1", 10), "Fail: '6.000000000 1' axis label is not displayed on ChildreportViewerForAutoSelect after selecting third row on reportViewerWithAutoSelect.");
				// Two columns, each labelled "1", match the two rows the grid showed for the same
				// selection.
				childReportViewerForAutoSelect.ReportViewer.ChartView.Columns.AssertBarLabels(new[] { "1", "1" }, "Fail: Not getting correct column tracker on ChildreportViewerForAutoSelect after selecting third row on reportViewerWithAutoSelect.");

				// Without auto-select, no row is selected at load, and the child chart must show
				// its no-data message within the wait given.
				FrameworkUnitTestAssertion.Assert(!reportViewerWithAutoSelectFalse.ReportViewer.GridView.HasRowSelected("0", 2), "Fail: First row of report viewer is default selected even after keeping 'Auto Select First Row' as false.");
				FrameworkUnitTestAssertion.Assert(childReportViewerForAutoSelectFalse.ReportViewer.ChartView.HasNoDataWithWait(5), "Fail: 'No data to display' message is not shown on charts view when no row is selected on the parent report viewer");
				
				// Clicking the fourth row must leave it selected, which is checked by the string
				// index "3".
				reportViewerWithAutoSelectFalse.ReportViewer.GridView.SelectRowByIndex(3);
				FrameworkUnitTestAssertion.Assert(reportViewerWithAutoSelectFalse.ReportViewer.GridView.HasRowSelected("3", 2), "Fail: Fourth row is not selected after clicking on it on reportViewerWithAutoSelectFalse.");

				// The chart type is set only after the child's spinner clears, because the child
				// was showing no data until this selection.
				childReportViewerForAutoSelectFalse.WaitUntilSpinnerGone();
				childReportViewerForAutoSelectFalse.ReportViewer.ChartView.Type = ChartTypes.Columns;
				FrameworkUnitTestAssertion.Assert(childReportViewerForAutoSelectFalse.ReportViewer.ChartView.Columns.ColumnChart.HasAxisLabel("5.800000000 30", 10), "Fail: '5.800000000 30' axis label is not displayed on ChildreportViewerForAutoSelectFalse after selecting fourth row on reportViewerWithAutoSelectFalse .");
				// That selection yields two columns, each labelled 30.
				childReportViewerForAutoSelectFalse.ReportViewer.ChartView.Columns.AssertBarLabels(new[] { "30", "30" }, "Fail: Not getting correct column tracker on ChildreportViewerForAutoSelectFalse after selecting fourth row on reportViewerWithAutoSelectFalse .");
			});
		}

	}
}
