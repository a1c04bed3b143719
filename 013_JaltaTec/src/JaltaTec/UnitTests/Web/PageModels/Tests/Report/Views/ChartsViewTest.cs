/*
 * End-to-end browser tests, run through Selenium's RemoteWebDriver, check a report viewer's charts
 * view. They cover switching between grid and chart modes, choosing chart types, searching,
 * runtime-editable filters of several data types, adding and removing ad-hoc charts, legend
 * positions, and filtering driven by a flow part. Each test passes a delegate to
 * WebTestRunner.RunTest, opens a HomePage, finds ReportViewerPart components by ID and asserts
 * through page-model objects. Most tests use try/finally so CheckReportHeaderDialogAndReset still
 * restores the report settings after a failed assertion. The private SelectChartType helper is the
 * shared path for picking a chart from the configuration dialog.
 */
using System;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.PageControls.Flows;
using JaltaTec.UnitTests.Web.PageModels.PageControls.Reports;
using JaltaTec.UnitTests.Web.PageModels.Report;
using JaltaTec.UnitTests.Web.PageModels.Report.Views;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium.Remote;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Report.Views
{
	/// <summary>
	/// The category names put this fixture under page controls, page reports and charts. Every test
	/// inherits BaseUnitTest and runs its browser session through WebTestRunner.RunTest, passing
	/// null and false after the delegate.
	/// </summary>
	[FrameworkUnitTestCategory(new string[]
	{
		"Page Controls",
		"Page Reports",
		"Charts"
	})]
	[TestFixture]
	public class ChartsViewTest : BaseUnitTest
	{
		// Uses two viewers on the same page. The first opens in charts mode and the second in grid
		// mode, which shows that each viewer takes its start view from its own designer setting
		// and not from the report. The test then switches the grid viewer to charts, searches,
		// resets, and drills down from area-chart intersection markers into a DrillReportDialog.
		[Test]
		public void BasicTest()
		{
			// The runner supplies the RemoteWebDriver. Every page model below is built from that
			// driver through HomePage, so all lookups in this delegate act on one browser session.
			WebTestRunner.RunTest(delegate (RemoteWebDriver driver)
			{


				// Every test in this fixture passes the same first ID to HomePage and picks its
				// test page by the second argument. Here that is the page holding both viewers
				// used below.
				HomePage homePage = new HomePage(driver, "e267af91-757f-11ea-ab43-0c9d9266b5e4", "BasicTestPage");
				// Passing null gives no explicit timeout. Other tests pass
				// TimeSpan.FromSeconds(10.0) instead. Component lookups only start after this
				// wait.
				homePage.WaitForPortalSpinner(null);
				// The component is found by its ID on the page. The variable name reflects the
				// view the viewer is expected to open in, not a type.
				ReportViewerPart chartViewReport = homePage.GetComponentByID<ReportViewerPart>("054979a7-86e3-476d-a3a3-a3ecfd3cc3c2");
				// The mode is set to Charts before the spinner wait, and the later IsViewLoaded
				// check reads the charts view through this viewer's ReportViewer.ChartView.
				chartViewReport.ReportViewer.ReportViewMode = ReportViewMode.Charts;
				chartViewReport.WaitUntilSpinnerGone();
				// This is the second viewer on the page. Although it is named for the grid, the
				// test later switches it to charts, searches on it, and drills into it.
				ReportViewerPart gridViewReport = homePage.GetComponentByID<ReportViewerPart>("79c8a2af-f9e8-4264-a93a-6a60bfe77a81");
				// This viewer is lined up with Grid, so the GridView check in the try block
				// matches the view it should show on load.
				gridViewReport.ReportViewer.ReportViewMode = ReportViewMode.Grid;
				// Both viewers are reset in the finally block, so reports changed here by
				// searching or switching views return to defaults even when an assertion throws.
				try
				{
					//Verify chart view loaded as report viewer uses designer setting instead of report settings.
					FrameworkUnitTestAssertion.Assert(chartViewReport.ReportViewer.ChartView.IsViewLoaded(), "Fail: Charts view is not loaded as default view on report viewer when report has charts as default view and report viewer uses designer setting.", Array.Empty<object>());
					//Verify grid view loaded as report viewer uses designer setting instead of report settings.
					FrameworkUnitTestAssertion.Assert(gridViewReport.ReportViewer.GridView.IsViewLoaded(), "Fail: Grid view is not loaded as default view on report viewer when report has charts as default view and report viewer has grid as default view.", Array.Empty<object>());
					// CommonReportViewTest.SwitchViewMode moves the grid viewer to charts. The
					// next assertion then checks the charts view on this same viewer, not on the
					// first one.
					CommonReportViewTest.SwitchViewMode(ReportViewMode.Charts, gridViewReport);
					FrameworkUnitTestAssertion.Assert(gridViewReport.ReportViewer.ChartView.IsViewLoaded(), "Fail: Charts view is not loaded on report viewer when switching from grid view.", Array.Empty<object>());
					// Setting Type tells the page model which chart sub-view to use.
					// IsTypeViewLoaded is then asked through the Areas accessor that matches this
					// type.
					gridViewReport.ReportViewer.ChartView.Type = ChartTypes.Areas;
					FrameworkUnitTestAssertion.Assert(gridViewReport.ReportViewer.ChartView.Areas.IsTypeViewLoaded(), "Fail: Areas Chart is not loaded as default view on report viewer when switching from grid view to charts view.", Array.Empty<object>());

					//Chek filtering on charts view
					gridViewReport.ReportViewer.ReportHeader.SearchAndSubmit("stefan");
					// wait until not view loading spinners in gone.
					gridViewReport.ReportViewer.WaitUntilSpinnerGone();
					// After the search submitted above and the spinner wait, exactly one
					// intersection marker must remain. That is one group left on the area chart.
					int totalMarkers = gridViewReport.ReportViewer.ChartView.Areas.TotalIntersectionMarkers;
					FrameworkUnitTestAssertion.Assert(totalMarkers == 1, string.Format("Fail: Not getting expected numbers of intersection markers on area chart view after searching for 'stefan', expected '1' but getting '{0}'.", totalMarkers), Array.Empty<object>());
					// The one remaining marker must read "1", meaning the group that matches the
					// search has a count of one. This agrees with the axis label checked next,
					// which also ends in 1.
					gridViewReport.ReportViewer.ChartView.Areas.AssertIntersectionMarkerTexts(new string[]
					{
						"1"
					}, "Fail: ");
					// The axis label is the group name followed by its count. Here the search term
					// capitalised, plus the count 1 from the marker above.
					FrameworkUnitTestAssertion.Assert(gridViewReport.ReportViewer.ChartView.Areas.AreaChart.HasAxisLabel("Stefan 1", 10), "Fail: ", Array.Empty<object>());

					// This resets the grid viewer mid-test, which undoes the search so the chart
					// shows every group again. The spinner wait that follows must finish before
					// the component is looked up again.
					gridViewReport.ReportViewer.ReportHeader.CheckReportHeaderDialogAndReset();
					gridViewReport.WaitUntilSpinnerGone();


					// The viewer is fetched again by the same ID after the reset, so later calls
					// act on the component as it was re-rendered rather than on the earlier
					// page-model object.
					gridViewReport = homePage.GetComponentByID<ReportViewerPart>("79c8a2af-f9e8-4264-a93a-6a60bfe77a81");
					// The mode and chart type are set again on the new page-model object. The
					// earlier assignments belonged to the object that was just replaced.
					gridViewReport.ReportViewer.ReportViewMode = ReportViewMode.Charts;
					gridViewReport.ReportViewer.ChartView.Type = ChartTypes.Areas;
					// After the reset the four groups come back with counts 1, 1, 2 and 1, which
					// is five rows in total. The single-marker state from the search is gone.
					gridViewReport.ReportViewer.ChartView.Areas.AssertIntersectionMarkerTexts(new string[]
					{
						"1",
						"1",
						"2",
						"1"
					}, "Fail: Not getting expected intersection marker text on area chart view after resetting report.");

					// The first viewer still shows its default data. A marker with value 2 must
					// sit on the axis label whose count is 2, the group that holds two rows.
					chartViewReport.ReportViewer.ChartView.Type = ChartTypes.Areas;
					FrameworkUnitTestAssertion.Assert(chartViewReport.ReportViewer.ChartView.Areas.HasIntersectionMarkerOnAxis("Adrian 2", "2"), "Fail: Intersection marker is not displayed at (Adrian,2) on report viewer with areas chart.", Array.Empty<object>());

					// This clicks a marker by index, unlike the label-and-value overload used on
					// the other viewer. Between this click and the same click repeated after the
					// check, the marker on the axis label with count 1 must be present.
					chartViewReport.ReportViewer.ChartView.Areas.AreaChart.ClickOnIntersectionMarker(1);
					FrameworkUnitTestAssertion.Assert(chartViewReport.ReportViewer.ChartView.Areas.HasIntersectionMarkerOnAxis("Abel 1", "1"), "Fail: Intersection marker is not displayed at (Abel 1,1) on report viewer with areas chart.", Array.Empty<object>());
					chartViewReport.ReportViewer.ChartView.Areas.AreaChart.ClickOnIntersectionMarker(1);

					// The type is set again on the grid viewer before checking its markers,
					// because the checks just above went through the other viewer's chart view.
					gridViewReport.ReportViewer.ChartView.Type = ChartTypes.Areas;
					FrameworkUnitTestAssertion.Assert(gridViewReport.ReportViewer.ChartView.Areas.HasIntersectionMarkerOnAxis("Adrian 2", "2"), "Fail: Intersection marker is not displayed at (Adrian,2) on report viewer with areas chart.", Array.Empty<object>());
					// Clicking the marker found by axis label and value opens a drill-down dialog.
					// The DrillReportDialog created next attaches to it through the home page.
					gridViewReport.ReportViewer.ChartView.Areas.ClickOnIntersectionMarker("Adrian 2", "2");

					// The dialog object is built only after the click, because it wraps the
					// drill-down that the click opens. Its ReportViewerPart is then switched to
					// Grid so the rows can be read.
					var reportDialog = new DrillReportDialog(homePage);
					reportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;
					FrameworkUnitTestAssertion.Assert(reportDialog.ReportViewerPart.GridView.IsViewLoaded(), "Fail: Grid view is not loaded on report drill down dialog which is opened after clicking on intersection marker.", Array.Empty<object>());
					// The marker with value 2 drills into two rows, with ages 30 and 27. Their
					// sum, 57, is the same bar value and group-header sum seen for this group in
					// other tests.
					reportDialog.ReportViewerPart.GridView.AssertColumnValues("Age", 1, new string[]
					{
					"30",
					"27"
					}, "Fail: Not getting expected values under 'Age' column on report drill down dialog which is opened after clicking on intersection marker.", 5, false);
					// The dialog is closed, and IsDrillReportDialogClosed must report it gone
					// before the viewer underneath is used again.
					reportDialog.Close();
					FrameworkUnitTestAssertion.Assert(reportDialog.IsDrillReportDialogClosed(), "Fail: Report drill down dialog does not gets closed after clicking on its cross icon.", Array.Empty<object>());

					// The test waits for the viewer behind the closed dialog to finish loading
					// before it checks and clicks its next marker.
					gridViewReport.WaitUntilSpinnerGone();
					FrameworkUnitTestAssertion.Assert(gridViewReport.ReportViewer.ChartView.Areas.HasIntersectionMarkerOnAxis("Abel 1", "1"), "Fail: Intersection marker is not displayed at (Abel 1,1) on report viewer with areas chart.", Array.Empty<object>());
					gridViewReport.ReportViewer.ChartView.Areas.ClickOnIntersectionMarker("Abel 1", "1");

					// A second dialog object replaces the first because a new drill-down opens for
					// the marker with value 1. This drill-down should list exactly one age.
					reportDialog = new DrillReportDialog(homePage);
					reportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;
					FrameworkUnitTestAssertion.Assert(reportDialog.ReportViewerPart.GridView.IsViewLoaded(), "Fail: Grid view is not loaded on report drill down dialog which is opened after clicking on intersection marker.", Array.Empty<object>());
					//gridview will have no grouping when area chart does not had grouping option
					reportDialog.ReportViewerPart.GridView.AssertColumnValues("Age", 1, new string[]
					{
					"30"
					}, "Fail: Not getting expected values under 'Age' column on report drill down dialog which is opened after clicking on intersection marker.", 5, false);
					reportDialog.Close();

				}
				finally
				{
					// Both viewers are reset in the finally block. The reset acts on the variable
					// as last assigned, which is the re-fetched grid viewer when the try block got
					// that far.
					chartViewReport.ReportViewer.ReportHeader.CheckReportHeaderDialogAndReset();
					gridViewReport.ReportViewer.ReportHeader.CheckReportHeaderDialogAndReset();
				}
			}
, null, false);
		}

		// Moves one viewer through every chart type offered in its configuration dialog, using
		// SelectChartType. For each type it checks that the matching sub-view loaded and that its
		// labels or markers show the expected values for the same four groups.
		[Test]
		public void ChartTypesSwitchingTest()
		{

			WebTestRunner.RunTest(delegate (RemoteWebDriver driver)
			{
				HomePage homePage = new HomePage(driver, "e267af91-757f-11ea-ab43-0c9d9266b5e4", "BasicTestPage");
				// A ten-second timeout is passed for the portal spinner. The chart viewer is
				// looked up only after that wait.
				homePage.WaitForPortalSpinner(new TimeSpan?(TimeSpan.FromSeconds(10.0)));
				ReportViewerPart chartViewReport = homePage.GetComponentByID<ReportViewerPart>("054979a7-86e3-476d-a3a3-a3ecfd3cc3c2");
				chartViewReport.ReportViewer.ReportViewMode = ReportViewMode.Charts;
				// The try starts after the mode is set, so the finally reset always has an
				// assigned viewer to act on.
				try
				{
				//Default chart type is areas
				chartViewReport.ReportViewer.ChartView.Type = ChartTypes.Areas;
				// Areas must be the loaded chart type before any configuration change, which ties
				// the later "selected by default" check to a real chart.
				FrameworkUnitTestAssertion.Assert(chartViewReport.ReportViewer.ChartView.Areas.IsTypeViewLoaded(), "Fail: Areas Chart is not loaded as default view on report viewer.", Array.Empty<object>());
				// The first click opens the configuration dialog. The next checks need it open to
				// read the chart-type content and the selected type text.
				chartViewReport.ReportViewer.ReportHeader.ClickOnConfigurationIcon();
				FrameworkUnitTestAssertion.Assert(chartViewReport.ReportViewer.ReportHeader.IsReportHeaderDialogDisplayed(), "Fail: Report configuration dialog is not displayed after clicking on report's configuration icon.", Array.Empty<object>());
				FrameworkUnitTestAssertion.Assert(chartViewReport.ReportViewer.ReportHeader.HasChartTypeContent, "Fail: Chart mode content is not displayed on report's configuration icon which has charts view on it.", Array.Empty<object>());
				// ChartsType.Text is the label of the selected entry in the chart-type drop-down.
				// The ad-hoc test reads the same field to get a chart's title.
				string selectedType = chartViewReport.ReportViewer.ReportHeader.ChartsType.Text;
				FrameworkUnitTestAssertion.Assert(selectedType == "Areas", string.Concat(new string[]
				{
				"Fail: Areas chart type is not selected by default, getting selected chart type as '",
				selectedType,
				"'."
				}), Array.Empty<object>());

				//Check switching chart types from drop down.
				chartViewReport.ReportViewer.ReportHeader.ClickOnConfigurationIcon();
				// The display name "Bars" is passed to pick the entry, and ChartTypes.Bars tells
				// the page model which sub-view to read. The two names do not always match, as the
				// later "Bubbles Chart Title" and "Ring" calls show.
				SelectChartType(chartViewReport, "Bars", ChartTypes.Bars);
				FrameworkUnitTestAssertion.Assert(chartViewReport.ReportViewer.ChartView.Bars.IsTypeViewLoaded(), "Fail: Bars Chart is not loaded after selecting 'Bars' from chart type list.", Array.Empty<object>());
				// Bar labels 22, 25, 57 and 30 match the ring labels below in reverse order, where
				// the code comment says ring labels show sum(age). For example, 57 is 30 plus 27,
				// the two ages behind the group with count 2.
				chartViewReport.ReportViewer.ChartView.Bars.AssertBarLabels(new string[]
				{
				"22",
				"25",
				"57",
				"30"
				}, "Not getting expected bar tracker label text on bars chart.");

				// The drop-down entry for bubbles is titled "Bubbles Chart Title", but the
				// page-model type is still ChartTypes.Bubbles.
				SelectChartType(chartViewReport, "Bubbles Chart Title", ChartTypes.Bubbles);
				FrameworkUnitTestAssertion.Assert(chartViewReport.ReportViewer.ChartView.Bubbles.IsTypeViewLoaded(), "Fail: Bubbles Chart is not loaded after selecting 'Bubbles Chart Title' from chart type list.", Array.Empty<object>());
				// Bubble tracker texts are the group counts 1, 2, 1, 1, in a different order from
				// the area markers' 1, 1, 2, 1. They sum to the same five rows.
				chartViewReport.ReportViewer.ChartView.Bubbles.AssertBubbleTrackerText(new string[]
				{
				"1",
				"2",
				"1",
				"1"
				}, "Not getting expected bubble trackers texts on bubbles chart.");

				// The Columns sub-view is checked with AssertBarLabels, and its labels are the
				// group counts rather than the age sums that the Bars chart showed.
				SelectChartType(chartViewReport, "Columns", ChartTypes.Columns);
				FrameworkUnitTestAssertion.Assert(chartViewReport.ReportViewer.ChartView.Columns.IsTypeViewLoaded(), "Fail: Columns Chart is not loaded after selecting 'Columns' from chart type list.", Array.Empty<object>());
				chartViewReport.ReportViewer.ChartView.Columns.AssertBarLabels(new string[]
				{
				"1",
				"2",
				"1",
				"1"
				}, "Not getting expected column trackers texts on columns chart.");

				// Dots and Lines both report intersection markers instead of bar labels. The
				// expected order 1, 1, 2, 1 is the same as on the area chart.
				SelectChartType(chartViewReport, "Dots", ChartTypes.Dots);
				FrameworkUnitTestAssertion.Assert(chartViewReport.ReportViewer.ChartView.Dots.IsTypeViewLoaded(), "Fail: Dots Chart is not loaded after selecting 'Dots' from chart type list.", Array.Empty<object>());
				chartViewReport.ReportViewer.ChartView.Dots.AssertIntersectionMarkerTexts(new string[]
				{
				"1",
				"1",
				"2",
				"1"
				}, "Not getting expected dot trackers texts on Dots chart.");

				SelectChartType(chartViewReport, "Lines", ChartTypes.Lines);
				FrameworkUnitTestAssertion.Assert(chartViewReport.ReportViewer.ChartView.Lines.IsTypeViewLoaded(), "Fail: Lines Chart is not loaded after selecting 'Lines' from chart type list.", Array.Empty<object>());
				chartViewReport.ReportViewer.ChartView.Lines.AssertIntersectionMarkerTexts(new string[]
				{
				"1",
				"1",
				"2",
				"1"
				}, "Not getting expected line trackers texts on Lines chart.");

				// Mixed Bars is read through the Bars accessor here, while later tests read it
				// through ChartView.MixedBars. Both paths expose IsTypeViewLoaded and
				// AssertBarLabels.
				SelectChartType(chartViewReport, "Mixed Bars", ChartTypes.MixedBars);
				FrameworkUnitTestAssertion.Assert(chartViewReport.ReportViewer.ChartView.Bars.IsTypeViewLoaded(), "Fail: Bars Chart is not loaded after selecting 'Mixed Bars' from chart type list.", Array.Empty<object>());
				chartViewReport.ReportViewer.ChartView.Bars.AssertBarLabels(new string[]
				{
				"1",
				"2",
				"1",
				"1"
				}, "Not getting expected bar tracker label text on mixed bars chart.");

				// The pie labels carry the group name and count, as the axis labels do on the area
				// chart, and not the numeric values.
				SelectChartType(chartViewReport, "Pies", ChartTypes.Pies);
				FrameworkUnitTestAssertion.Assert(chartViewReport.ReportViewer.ChartView.Pies.IsTypeViewLoaded(), "Fail: Pies Chart is not loaded after selecting 'Pies' from chart type list.", Array.Empty<object>());
				//Pie tracker labels display avg(age) and not count(first_name)
				chartViewReport.ReportViewer.ChartView.Pies.AssertPieLabels(new string[]
				{
				"Abel 1",
				"Adrian 2",
				"Mirela 1",
				"Stefan 1"
				}, "Not getting expected pie label text on Pies chart.");

				// ChartTypes.Rings is set, but the ring chart is read through the Pies accessor.
				// SearchTest reads the same chart through ChartView.Rings.
				SelectChartType(chartViewReport, "Ring", ChartTypes.Rings);
				FrameworkUnitTestAssertion.Assert(chartViewReport.ReportViewer.ChartView.Pies.IsTypeViewLoaded(), "Fail: Ring Chart is not loaded after selecting 'Ring' from chart type list.", Array.Empty<object>());
				//Ring tracker labels display sum(age) and not count(first_name)
				chartViewReport.ReportViewer.ChartView.Pies.AssertPieLabels(new string[]
				{
				"30",
				"57",
				"25",
				"22"
				}, "Not getting expected pie label text on Rings chart.");

				// Simple Bars shows counts in the order 1, 1, 2, 1, while Mixed Bars above shows
				// 1, 2, 1, 1. Both are read through the Bars accessor.
				SelectChartType(chartViewReport, "Simple Bars", ChartTypes.SimpleBars);
				FrameworkUnitTestAssertion.Assert(chartViewReport.ReportViewer.ChartView.Bars.IsTypeViewLoaded(), "Fail: Bars Chart is not loaded after selecting 'Simple Bars' from chart type list.", Array.Empty<object>());
				chartViewReport.ReportViewer.ChartView.Bars.AssertBarLabels(new string[]
				{
				"1",
				"1",
				"2",
				"1"
				}, "Not getting expected bar tracker label text on Simple bars chart.");

				SelectChartType(chartViewReport, "Stacked Bars", ChartTypes.StackedBars);
				FrameworkUnitTestAssertion.Assert(chartViewReport.ReportViewer.ChartView.Bars.IsTypeViewLoaded(), "Fail: Bars Chart is not loaded after selecting 'Stacked Bars' from chart type list.", Array.Empty<object>());
				//no group count for Grouping on 'age' field so bars are stacked.
				chartViewReport.ReportViewer.ChartView.Bars.AssertBarLabels(new string[]
				{
				"1",
				"1",
				"2",
				"1"
				}, "Not getting expected bar tracker label text on Stacked bars chart.");
				}
				finally
				{
					// This one viewer is the only report changed by this test, so only it is
					// reset.
					chartViewReport.ReportViewer.ReportHeader.CheckReportHeaderDialogAndReset();
				}
			}
, null, false);
		}

		// Covers search on the grid viewer across both views. A search term entered in one view
		// must carry into the other. The reset icon must be enabled only after data changes.
		// Paging must follow the row count against the two-rows-per-page setting. Every chart type
		// must show "No Data Available" when the search matches nothing.
		[Test]
		public void SearchTest()
		{
			WebTestRunner.RunTest(delegate (RemoteWebDriver driver)
			{
				HomePage homePage = new HomePage(driver, "e267af91-757f-11ea-ab43-0c9d9266b5e4", "BasicTestPage");
				homePage.WaitForPortalSpinner(null);
				ReportViewerPart gridViewReport = homePage.GetComponentByID<ReportViewerPart>("79c8a2af-f9e8-4264-a93a-6a60bfe77a81");
				gridViewReport.ReportViewer.ReportViewMode = ReportViewMode.Grid;
				gridViewReport.WaitUntilSpinnerGone();
				// The grid view must be loaded before the try block, because the first check
				// inside it reads the grid's paging controls.
				FrameworkUnitTestAssertion.Assert(gridViewReport.ReportViewer.GridView.IsViewLoaded(), "Fail: Grid view is not loaded as default view on report viewer.", Array.Empty<object>());
				try
				{
					//Check that report's rows per page setting setting developer provided as 2, is applied on grid view
					FrameworkUnitTestAssertion.Assert(gridViewReport.ReportViewer.HasPagingControlsDisplayed(2), "Fail: Pagination bar is not displayed on grid view when given rows per page as 2.", Array.Empty<object>());
					// The view switches to charts while the report still holds its default data,
					// so the axis label count checked next is the unfiltered one.
					CommonReportViewTest.SwitchViewMode(ReportViewMode.Charts, gridViewReport);
					gridViewReport.ReportViewer.ChartView.Type = ChartTypes.Areas;
					FrameworkUnitTestAssertion.Assert(gridViewReport.ReportViewer.ChartView.Areas.IsTypeViewLoaded(), "Fail: Areas Chart is not loaded as default view on report viewer when switching from grid view to charts view.", Array.Empty<object>());
					// The charts view must show no pagination bar, even though the same report
					// pages its grid at two rows.
					FrameworkUnitTestAssertion.Assert(!gridViewReport.ReportViewer.ChartView.Pagination.IsPaginationBarLoaded(), "Fail: Pagination bar is loaded on charts view.", Array.Empty<object>());
					//checking tick count defined in grouping bundle with 'Count(First_Name)' grouping attribute.
					gridViewReport.ReportViewer.ChartView.Areas.AreaChart.AsssertAxisLabelCount(10, "Fail: Not getting expected axis label count on areas chart.", 10);

					//Check that reset icon is disabled when default report data is loaded.
					gridViewReport.ReportViewer.ReportHeader.ClickOnConfigurationIcon();
					// The reset setting must be disabled while the default data is showing. The
					// icon is clicked before and after this check to open and then close the
					// configuration dialog.
					FrameworkUnitTestAssertion.Assert(!gridViewReport.ReportViewer.ReportHeader.IsResetSettingEnabled(), "Fail: Report reset icon is enabled on charts view.", Array.Empty<object>());
					gridViewReport.ReportViewer.ReportHeader.ClickOnConfigurationIcon();

					//1)Check filtering works on charts binder
					gridViewReport.ReportViewer.ReportHeader.SearchAndSubmit("mirela");
					// wait until not view loading spinners in gone.
					gridViewReport.ReportViewer.WaitUntilSpinnerGone();
					//Check that reset icon is enabled when  grid data is reset using search box.
					gridViewReport.ReportViewer.ReportHeader.ClickOnConfigurationIcon();
					// After one search the reset setting must be enabled. The message text says
					// "is enabled" but this assertion fails when it is disabled.
					FrameworkUnitTestAssertion.Assert(gridViewReport.ReportViewer.ReportHeader.IsResetSettingEnabled(), "Fail: Report reset icon is enabled on charts view after searching on it.", Array.Empty<object>());
					gridViewReport.ReportViewer.ReportHeader.ClickOnConfigurationIcon();
					//Check charts view data is changed as per search performed and tick count
					gridViewReport.ReportViewer.ChartView.Areas.AreaChart.AsssertAxisLabelCount(2, "Fail: Not getting expected axis label count on areas chart after searching for 'mirela'.", 10);
					FrameworkUnitTestAssertion.Assert(!gridViewReport.ReportViewer.ChartView.Areas.AreaChart.HasAxisLabel("Adrian 2", 10), "Fail: 'Adrian 2' axis label is displayed on areas chart after searching for 'mirela'.", Array.Empty<object>());
					FrameworkUnitTestAssertion.Assert(gridViewReport.ReportViewer.ChartView.Areas.HasIntersectionMarkerOnAxis("Mirela 1", "1"), "Fail: Intersection marker is not displayed at (Mirela 1,1) on areas chart after searching for 'mirela'.", Array.Empty<object>());

					//2)check search value entered on charts view is carried on grid view when switched, and filtering if performed on grid view after searching on charts view gets reflected on charts view when switched there.
					CommonReportViewTest.SwitchViewMode(ReportViewMode.Grid, gridViewReport);
					// The grid must show the single row matching the earlier chart search. This
					// proves the search term carried over from the charts view.
					FrameworkUnitTestAssertion.Assert(gridViewReport.ReportViewer.GridView.IsViewLoaded(), "Fail: Grid view is not loaded on report viewer when switching from charts view to Grid view.", Array.Empty<object>());
					gridViewReport.ReportViewer.GridView.AssertColumnValues("First Name", 0, new string[]
					{
					"Mirela"
					}, "Fail: Not getting expected values for 'First Name' column after searching for 'mirela' on charts view and then switching to Grid view.", 5, false);
					// With one row and two rows per page, no paging controls should appear. The
					// same holds after the next search returns two rows, since two rows still fit
					// one page.
					FrameworkUnitTestAssertion.Assert(!gridViewReport.ReportViewer.HasPagingControlsDisplayed(2), "Fail: Pagination bar is loaded on grid view when it has only one row.", Array.Empty<object>());
					// This search is made on the grid view. The next block checks that the charts
					// view picks up its result when switched back.
					gridViewReport.ReportViewer.ReportHeader.SearchAndSubmit("Adrian");
					// wait until not view loading spinners in gone.
					gridViewReport.ReportViewer.WaitUntilSpinnerGone();
					gridViewReport.ReportViewer.GridView.AssertColumnValues("First Name", 0, new string[]
					{
					"Adrian",
					"Adrian"
					}, "Fail: Not getting expected values for 'First Name' column after searching for 'Adrian' on grid view.", 5, false);
					FrameworkUnitTestAssertion.Assert(!gridViewReport.ReportViewer.HasPagingControlsDisplayed(2), "Fail: Pagination bar is loaded on grid view when it has two rows after searching for 'Adrian'.", Array.Empty<object>());

					CommonReportViewTest.SwitchViewMode(ReportViewMode.Charts, gridViewReport);
					gridViewReport.ReportViewer.ChartView.Type = ChartTypes.Areas;
					FrameworkUnitTestAssertion.Assert(gridViewReport.ReportViewer.ChartView.Areas.IsTypeViewLoaded(), "Fail: Areas Chart is not loaded as default view on report viewer when switching from grid view to charts view.", Array.Empty<object>());
					//Check filter value is carried over to the charts view and charts view data gets changed
					gridViewReport.ReportViewer.ReportHeader.ClickOnConfigurationIcon();
					// The reset setting must still be enabled after switching views, because the
					// search made on the grid view is still in force.
					FrameworkUnitTestAssertion.Assert(gridViewReport.ReportViewer.ReportHeader.IsResetSettingEnabled(), "Fail: Report reset icon is enabled on charts view after searching on grid view and then switching to charts view.", Array.Empty<object>());
					gridViewReport.ReportViewer.ReportHeader.ClickOnConfigurationIcon();
					gridViewReport.ReportViewer.ChartView.Areas.AreaChart.AsssertAxisLabelCount(2, "Fail: Not getting expected axis label count on areas chart after searching for 'Adrian' on grid view and then switching to charts view.", 10);
					SelectChartType(gridViewReport, "Ring", ChartTypes.Rings);
					FrameworkUnitTestAssertion.Assert(gridViewReport.ReportViewer.ChartView.Rings.IsTypeViewLoaded(), "Fail: Ring Chart is not loaded after selecting 'Ring' from chart type list.", Array.Empty<object>());
					// The ring and bar charts show 57 for the one group left, the sum of its two
					// ages, 30 and 27. The lines chart shows 2, that group's row count.
					gridViewReport.ReportViewer.ChartView.Rings.AssertPieLabels(new string[]
					{
					"57"
					}, "Not getting expected pie label text on Rings chart after searching for 'Adrian'");
					SelectChartType(gridViewReport, "Bars", ChartTypes.Bars);
					FrameworkUnitTestAssertion.Assert(gridViewReport.ReportViewer.ChartView.Bars.IsTypeViewLoaded(), "Fail: Bars Chart is not loaded after selecting 'Bars' from chart type list.", Array.Empty<object>());
					gridViewReport.ReportViewer.ChartView.Bars.AssertBarLabels(new string[]
					{
					"57"
					}, "Not getting expected bar tracker label text on bars chart after searching for 'Adrian'");
					SelectChartType(gridViewReport, "Lines", ChartTypes.Lines);
					FrameworkUnitTestAssertion.Assert(gridViewReport.ReportViewer.ChartView.Lines.IsTypeViewLoaded(), "Fail: Lines Chart is not loaded after selecting 'Lines' from chart type list.", Array.Empty<object>());
					gridViewReport.ReportViewer.ChartView.Lines.AssertIntersectionMarkerTexts(new string[]
					{
					"2"
					}, "Not getting expected line trackers texts on Lines chart after searching for 'Adrian'");
					// No Data Availabe This report has no data matching the given search criteria
					gridViewReport.ReportViewer.ReportHeader.ClearSearch();
					gridViewReport.ReportViewer.ReportHeader.SearchAndSubmit("Wave");
					gridViewReport.ReportViewer.WaitUntilSpinnerGone();
					// HasNoDataWithWait(5) is used instead of an immediate check because the "No
					// Data Available" message shows only after the reload. The same call is
					// repeated for pies and bubbles.
					FrameworkUnitTestAssertion.Assert(gridViewReport.ReportViewer.ChartView.HasNoDataWithWait(5), "Fail: 'No Data Available' message is not displayed on lines charts view after searching for 'Wave'.", Array.Empty<object>());
					// check no data message is displayed with all charts when searched from charts view
					SelectChartType(gridViewReport, "Pies", ChartTypes.Pies);
					FrameworkUnitTestAssertion.Assert(gridViewReport.ReportViewer.ChartView.HasNoDataWithWait(5), "Fail: 'No Data Available' message is not displayed on pies charts view after searching for 'Wave'.", Array.Empty<object>());
					SelectChartType(gridViewReport, "Bubbles Chart Title", ChartTypes.Bubbles);
					FrameworkUnitTestAssertion.Assert(gridViewReport.ReportViewer.ChartView.HasNoDataWithWait(5), "Fail: 'No Data Available' message is not displayed on bubbles charts view after searching for 'Wave'.", Array.Empty<object>());

					// check no data message is displayed with grid view when searched from charts view
					CommonReportViewTest.SwitchViewMode(ReportViewMode.Grid, gridViewReport);
					FrameworkUnitTestAssertion.Assert(gridViewReport.ReportViewer.GridView.IsViewLoaded(), "Fail: Grid view is not loaded on report viewer when switching from charts view to Grid view.", Array.Empty<object>());
					FrameworkUnitTestAssertion.Assert(gridViewReport.ReportViewer.GridView.HasNoDataWithWait(5), "Fail: 'No Data Available' message is not displayed on grid view after searching for 'Wave' on charts view.", Array.Empty<object>());
					GridViewFilterLayer popup = gridViewReport.ReportViewer.ReportHeader.ClickOnGridFilter();
					popup.AssertSearchText("Wave", "Fail: Not getting expected search value on grid view when searched on charts view and then switched to grid view.", null);
					// RemoveFiltering clears the search from the popup. After the spinner wait,
					// the full data set returns.
					popup.RemoveFiltering();
					gridViewReport.ReportViewer.WaitUntilSpinnerGone();
					// All five rows are back, which is more than two per page, so paging controls
					// reappear and only the first two first names show.
					FrameworkUnitTestAssertion.Assert(gridViewReport.ReportViewer.HasPagingControlsDisplayed(2), "Fail: Pagination bar is not displayed on grid view after removing search.", Array.Empty<object>());
					gridViewReport.ReportViewer.GridView.AssertColumnValues("First Name", 0, new string[]
					{
					"Abel",
					"Adrian"
					}, "Fail: Not getting expected values for 'First Name' column after removing search on grid view.", 5, false);

					CommonReportViewTest.SwitchViewMode(ReportViewMode.Charts, gridViewReport);
					gridViewReport.ReportViewer.ChartView.Type = ChartTypes.Areas;
					FrameworkUnitTestAssertion.Assert(gridViewReport.ReportViewer.ChartView.Areas.IsTypeViewLoaded(), "Fail: Areas Chart is not loaded as default view on report viewer when switching from grid view to charts view.", Array.Empty<object>());

					//Check default values are loaded on charts view after removing search, also 'No Data Available' message gets removed.
					gridViewReport.ReportViewer.ChartView.Areas.AssertIntersectionMarkerTexts(new string[]
					{
					"1",
					"1",
					"2",
					"1"
					}, "Fail: Not getting expected intersection marker text on area chart view after removing search from grid view and then switching to charts view.");
					SelectChartType(gridViewReport, "Bars", ChartTypes.Bars);
					FrameworkUnitTestAssertion.Assert(gridViewReport.ReportViewer.ChartView.Bars.IsTypeViewLoaded(), "Fail: Bars Chart is not loaded after selecting 'Bars' from chart type list.", Array.Empty<object>());
					// The default bar values 22, 25, 57 and 30 must match those in
					// ChartTypesSwitchingTest. This confirms the filter left no trace on the
					// charts view.
					gridViewReport.ReportViewer.ChartView.Bars.AssertBarLabels(new string[]
					{
					"22",
					"25",
					"57",
					"30"
					}, "Not getting expected bar tracker label text on bars chart after removing search.");
				}
				finally
				{
					gridViewReport.ReportViewer.ReportHeader.CheckReportHeaderDialogAndReset();
				}
			}
, null, false);
		}

		// Uses a page whose report starts with no charts view. An ad-hoc chart is added through
		// the Add Chart dialog and checked, including a drill-down. A second chart is added and
		// then removed, and the test confirms that resetting the report, from either the header or
		// the grid view, removes every ad-hoc chart.
		[Test]
		public void AdhocChartTest()
		{
			WebTestRunner.RunTest(delegate (RemoteWebDriver driver)
			{
				HomePage homePage = new HomePage(driver, "e267af91-757f-11ea-ab43-0c9d9266b5e4", "AdHocChartTestPage");
				homePage.WaitForPortalSpinner(new TimeSpan?(TimeSpan.FromSeconds(10.0)));
				ReportViewerPart chartViewReport = homePage.GetComponentByID<ReportViewerPart>("054979a7-86e3-476d-a3a3-a3ecfd3cc3c2");
				chartViewReport.ReportViewer.ReportViewMode = ReportViewMode.Grid;
				FrameworkUnitTestAssertion.Assert(chartViewReport.ReportViewer.GridView.IsViewLoaded(), "Fail: Grid view is not loaded as default view on report viewer.", Array.Empty<object>());
				try
				{
					chartViewReport.ReportViewer.ReportHeader.ClickOnConfigurationIcon();
					FrameworkUnitTestAssertion.Assert(chartViewReport.ReportViewer.ReportHeader.IsReportHeaderDialogDisplayed(), "Fail: Report configuration dialog is not displayed after clicking on report's configuration icon.", Array.Empty<object>());
					// Before any chart is added, the configuration dialog must offer no Charts
					// view-mode button, but it must show the Add Chart button.
					FrameworkUnitTestAssertion.Assert(!chartViewReport.ReportViewer.ReportHeader.HasViewModeButtonPresent(ReportViewMode.Charts), "Fail: Charts view is displayed under report configuration dialog.", Array.Empty<object>());
					FrameworkUnitTestAssertion.Assert(chartViewReport.ReportViewer.ReportHeader.IsAddChartButtonDisplayed(5), "Fail: 'Add Chart Button' is not displayed under report configuration dialog after passing value as button to its 'Show Add/Remove Chart As' property.", Array.Empty<object>());
					chartViewReport.ReportViewer.ReportHeader.ClickOnAddChartButton();
					//Open AddChart dialog
					AddChartDialog addChartDialog = new AddChartDialog(chartViewReport);
					// The dialog's defaults are the Areas type and the Count(first_name) field.
					// This first chart keeps both defaults and only sets a title.
					FrameworkUnitTestAssertion.Assert(addChartDialog.Type.Value == "Areas", "Fail: Correct type is not selected as default on 'Add Chart' dialog, expected 'Areas' but getting '" + addChartDialog.Type.Value + "'", Array.Empty<object>());
					addChartDialog.Title = "AreaChart";
					FrameworkUnitTestAssertion.Assert(addChartDialog.Field.Value == "Count(first_name)", "Fail: Correct field is not selected as default on 'Add Chart' dialog, expected 'Count(first_name)' but getting '" + addChartDialog.Field.Value + "'", Array.Empty<object>());
					addChartDialog.AddChart();
					FrameworkUnitTestAssertion.Assert(addChartDialog.IsDialogClosed(), "Fail: 'Add Chart' dialog does not gets closed after clicking on 'Add Chart' button.", Array.Empty<object>());

					chartViewReport.ReportViewer.ReportHeader.ClickOnConfigurationIcon();
					// Adding a chart makes the Charts view-mode button appear. LoadView then
					// switches to it, and ChartsType.Text must equal the title entered in the
					// dialog.
					FrameworkUnitTestAssertion.Assert(chartViewReport.ReportViewer.ReportHeader.HasViewModeButtonPresent(ReportViewMode.Charts), "Fail: Charts view is not displayed under report configuration dialog after adding a chart via 'Add Chart' button.", Array.Empty<object>());
					chartViewReport.ReportViewer.ReportHeader.LoadView(ReportViewMode.Charts);
					string chartName = chartViewReport.ReportViewer.ReportHeader.ChartsType.Text;
					FrameworkUnitTestAssertion.Assert(chartName == "AreaChart", "Fail: Chart does not has given title, given title as 'AreaChart', but getting '" + chartName + "'.", Array.Empty<object>());
					// This closes the configuration dialog before the mode is set and the chart
					// view is checked.
					chartViewReport.ReportViewer.ReportHeader.ClickOnConfigurationIcon();
					chartViewReport.ReportViewer.ReportViewMode = ReportViewMode.Charts;
					FrameworkUnitTestAssertion.Assert(chartViewReport.ReportViewer.ChartView.IsViewLoaded(), "Fail: Charts view is not loaded on report viewer when switching from grid view.", Array.Empty<object>());
					chartViewReport.ReportViewer.ChartView.Type = ChartTypes.Areas;
					FrameworkUnitTestAssertion.Assert(chartViewReport.ReportViewer.ChartView.Areas.IsTypeViewLoaded(), "Fail: Areas Chart is not loaded as chart view on report viewer when switching to created chart.", Array.Empty<object>());
					// This ad-hoc chart labels its axis with group names alone, without counts, so
					// four groups give four markers and the marker is found by name only.
					int markersCount = chartViewReport.ReportViewer.ChartView.Areas.TotalIntersectionMarkers;
					FrameworkUnitTestAssertion.Assert(markersCount == 4, string.Format("Fail: Intersection markers count not matched, Expected:4, Actual: {0}", markersCount), Array.Empty<object>());
					FrameworkUnitTestAssertion.Assert(chartViewReport.ReportViewer.ChartView.Areas.HasIntersectionMarkerOnAxis("Adrian", "2"), "Fail: Intersection marker is not displayed at (Adrian,2) on chartWithLabelAsName report viewer.", Array.Empty<object>());
					chartViewReport.ReportViewer.ChartView.Areas.ClickOnIntersectionMarker("Adrian", "2");
					var reportDialog = new DrillReportDialog(homePage);
					reportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;
					FrameworkUnitTestAssertion.Assert(reportDialog.ReportViewerPart.GridView.IsViewLoaded(), "Fail: Grid view is not loaded on report drill down dialog which is opened after clicking on intersection marker.", Array.Empty<object>());
					// The drill-down groups its rows, and the header for the two-row group shows
					// Sum(age): 57. That is 30 plus 27, the two ages checked next.
					reportDialog.ReportViewerPart.GridView.AssertGroupingRowHeader(new string[]
					{
					"Adrian Sum(age): 57"
					}, "Fail: Not getting expected group header on report drill down dialog which is opened after clicking on intersection marker.");
					reportDialog.ReportViewerPart.GridView.AssertColumnValues("Age", 1, new string[]
					{
					"30",
					"27"
					}, "Fail: Not getting expected values under 'Age' column on report drill down dialog which is opened after clicking on intersection marker.", 5, false);
					reportDialog.Close();

					// Check that ad-hoc chart can be removed via "Remove Ad-hoc Chart" button.
					chartViewReport.ReportViewer.ReportHeader.ClickOnConfigurationIcon();
					chartViewReport.ReportViewer.ReportHeader.ClickOnAddChartButton();
					//Open AddChart dialog
					addChartDialog = new AddChartDialog(chartViewReport);
					// The type combo box is opened with its arrow icon so HasItem can find "Bars"
					// in the list before SelectItem picks it.
					addChartDialog.Type.ClickOnArrowIcon();
					FrameworkUnitTestAssertion.Assert(addChartDialog.Type.HasItem("Bars", 10), "Fail: 'Bars' chart is not present under list opened after clicking on arrow icon of types combo box.", Array.Empty<object>());
					addChartDialog.Type.SelectItem("Bars", false);
					addChartDialog.Title = "BarsChart";
					FrameworkUnitTestAssertion.Assert(addChartDialog.Field.Value == "Count(first_name)", "Fail: Correct field is not selected as default on 'Add Chart' dialog, expected 'Count(first_name)' but getting '" + addChartDialog.Field.Value + "'", Array.Empty<object>());
					addChartDialog.AddChart();
					FrameworkUnitTestAssertion.Assert(addChartDialog.IsDialogClosed(), "Fail: 'Add Chart' dialog does not gets closed after clicking on 'Add Chart' button.", Array.Empty<object>());

					// The new chart is picked from the drop-down by its title, "BarsChart", not by
					// the type name. ChartTypes.Bars tells the page model to read it through the
					// Bars accessor.
					SelectChartType(chartViewReport, "BarsChart", ChartTypes.Bars);
					FrameworkUnitTestAssertion.Assert(chartViewReport.ReportViewer.ChartView.Bars.IsTypeViewLoaded(), "Fail: Bars Chart is not loaded after selecting 'Bars' from chart type list.", Array.Empty<object>());
					chartViewReport.ReportViewer.ChartView.Bars.AssertBarLabels(new string[]
					{
					"1",
					"1",
					"2",
					"1"
					}, "Not getting expected bar tracker label text on bars chart.");

					chartViewReport.ReportViewer.ReportHeader.ClickOnConfigurationIcon();
					FrameworkUnitTestAssertion.Assert(chartViewReport.ReportViewer.ReportHeader.IsRemoveChartButtonDisplayed(5), "Fail: 'Remove Ad-hoc Chart' Button is not displayed under report configuration dialog after adding charts.", Array.Empty<object>());
					// Clicking Remove Ad-hoc Chart removes one added chart. The spinner wait lets
					// the report re-render before the views are checked.
					chartViewReport.ReportViewer.ReportHeader.ClickOnRemoveChartButton();
					chartViewReport.WaitUntilSpinnerGone();

					chartViewReport.ReportViewer.ReportViewMode = ReportViewMode.Grid;
					FrameworkUnitTestAssertion.Assert(chartViewReport.ReportViewer.GridView.IsViewLoaded(), "Fail: Grid view is not loaded on report viewer when removing added chart via 'Remove Ad-hoc Chart' Button.", Array.Empty<object>());
					chartViewReport.ReportViewer.ReportHeader.LoadView(ReportViewMode.Charts);
					chartViewReport.ReportViewer.ReportViewMode = ReportViewMode.Charts;
					FrameworkUnitTestAssertion.Assert(chartViewReport.ReportViewer.ChartView.IsViewLoaded(), "Fail: Charts view is not loaded on report viewer when switching from grid view.", Array.Empty<object>());
					//After remove only one charts view is displayed
					chartViewReport.ReportViewer.ReportHeader.ChartsType.ClickOnArrowButton();
					// After one of the two added charts is removed, the chart-type list holds
					// exactly one entry.
					int totalCharts = chartViewReport.ReportViewer.ReportHeader.ChartsType.TotalItemsInList();
					FrameworkUnitTestAssertion.Assert(totalCharts == 1, string.Format("Fail: Not getting expected chart type under list after deleting one added chart, expected chart type count as '1' but getting '{0}'.", totalCharts), Array.Empty<object>());

					// Reset returns the report to its designer settings. The component is then
					// looked up again, because the test checks the report as it is drawn after the
					// reset.
					chartViewReport.ReportViewer.ReportHeader.Reset();
					chartViewReport.WaitUntilSpinnerGone();

					// Check report gets reset to default settings i.e with only one chart view when clicked on reset button after adding charts via "Add Chart" button.
					chartViewReport = homePage.GetComponentByID<ReportViewerPart>("054979a7-86e3-476d-a3a3-a3ecfd3cc3c2");
					chartViewReport.ReportViewer.ReportViewMode = ReportViewMode.Grid;
					FrameworkUnitTestAssertion.Assert(chartViewReport.ReportViewer.GridView.IsViewLoaded(), "Fail: Grid view is not loaded on report viewer when resetting report on added charts.", Array.Empty<object>());
					chartViewReport.ReportViewer.ReportHeader.ClickOnConfigurationIcon();
					FrameworkUnitTestAssertion.Assert(chartViewReport.ReportViewer.ReportHeader.IsReportHeaderDialogDisplayed(), "Fail: Report configuration dialog is not displayed after clicking on report's configuration icon.", Array.Empty<object>());
					// After the reset the Charts view-mode button is gone again. Ad-hoc charts do
					// not survive a reset.
					FrameworkUnitTestAssertion.Assert(!chartViewReport.ReportViewer.ReportHeader.HasViewModeButtonPresent(ReportViewMode.Charts), "Fail: Charts view is displayed under report configuration dialog after resetting reports.", Array.Empty<object>());

					chartViewReport.ReportViewer.ReportHeader.ClickOnAddChartButton();
					//Open AddChart dialog
					addChartDialog = new AddChartDialog(chartViewReport);
					addChartDialog.Type.ClickOnArrowIcon();
					FrameworkUnitTestAssertion.Assert(addChartDialog.Type.HasItem("Ring", 10), "Fail: 'Ring' chart is not present under list opened after clicking on arrow icon of types combo box.", Array.Empty<object>());
					// Ring is picked this time, to show that an ad-hoc chart can also use a type
					// other than the default Areas.
					addChartDialog.Type.SelectItem("Ring", false);
					addChartDialog.Title = "RingsChart";
					FrameworkUnitTestAssertion.Assert(addChartDialog.Field.Value == "Count(first_name)", "Fail: Correct field is not selected as default on 'Add Chart' dialog, expected 'Count(first_name)' but getting '" + addChartDialog.Field.Value + "'", Array.Empty<object>());
					addChartDialog.AddChart();
					FrameworkUnitTestAssertion.Assert(addChartDialog.IsDialogClosed(), "Fail: 'Add Chart' dialog does not gets closed after clicking on 'Add Chart' button.", Array.Empty<object>());

					chartViewReport.ReportViewer.ReportHeader.ClickOnConfigurationIcon();
					FrameworkUnitTestAssertion.Assert(chartViewReport.ReportViewer.ReportHeader.HasViewModeButtonPresent(ReportViewMode.Charts), "Fail: Charts view is not displayed under report configuration dialog after adding a chart via 'Add Chart' button.", Array.Empty<object>());
					chartViewReport.ReportViewer.ReportHeader.LoadView(ReportViewMode.Charts);
					chartName = chartViewReport.ReportViewer.ReportHeader.ChartsType.Text;
					FrameworkUnitTestAssertion.Assert(chartName == "RingsChart", "Fail: Chart does not has given title, given title as 'RingsChart', but getting '" + chartName + "'.", Array.Empty<object>());
					chartViewReport.ReportViewer.ReportHeader.ClickOnConfigurationIcon();
					chartViewReport.ReportViewer.ReportViewMode = ReportViewMode.Charts;
					FrameworkUnitTestAssertion.Assert(chartViewReport.ReportViewer.ChartView.IsViewLoaded(), "Fail: Charts view is not loaded on report viewer when switching from grid view.", Array.Empty<object>());
					// ChartTypes.Rings is set, but the chart is read through the Pies accessor,
					// the same pairing used in ChartTypesSwitchingTest.
					chartViewReport.ReportViewer.ChartView.Type = ChartTypes.Rings;
					FrameworkUnitTestAssertion.Assert(chartViewReport.ReportViewer.ChartView.Pies.IsTypeViewLoaded(), "Fail: Ring Chart is not loaded as chart view on report viewer when switching to created chart.", Array.Empty<object>());
					//Count of First_Name when no Group is applied on 'First_Name' attribute is '1' not total
					chartViewReport.ReportViewer.ChartView.Pies.AssertPieLabels(new string[]
					{
					"Abel",
					"Adrian",
					"Mirela",
					"Stefan"
					}, "Fail: Not getting correct ring labels on reportViewer.");

					// This time the reset is done from the grid view through
					// CheckReportHeaderDialogAndReset, and the component is fetched again
					// afterwards for the same absence check.
					CommonReportViewTest.SwitchViewMode(ReportViewMode.Grid, chartViewReport);
					FrameworkUnitTestAssertion.Assert(chartViewReport.ReportViewer.GridView.IsViewLoaded(), "Fail: Grid view is not loaded on report viewer when switching from charts view.", Array.Empty<object>());
					chartViewReport.ReportViewer.ReportHeader.CheckReportHeaderDialogAndReset();
					chartViewReport.WaitUntilSpinnerGone();

					// Check report gets reset to default settings i.e with only one chart view when clicked on reset button using report configuration dialog on grid view.

					chartViewReport = homePage.GetComponentByID<ReportViewerPart>("054979a7-86e3-476d-a3a3-a3ecfd3cc3c2");
					chartViewReport.ReportViewer.ReportViewMode = ReportViewMode.Grid;
					FrameworkUnitTestAssertion.Assert(chartViewReport.ReportViewer.GridView.IsViewLoaded(), "Fail: Grid view is not loaded on report viewer when resetting report on added charts.", Array.Empty<object>());
					chartViewReport.ReportViewer.ReportHeader.ClickOnConfigurationIcon();
					FrameworkUnitTestAssertion.Assert(chartViewReport.ReportViewer.ReportHeader.IsReportHeaderDialogDisplayed(), "Fail: Report configuration dialog is not displayed after clicking on report's configuration icon.", Array.Empty<object>());
					FrameworkUnitTestAssertion.Assert(!chartViewReport.ReportViewer.ReportHeader.HasViewModeButtonPresent(ReportViewMode.Charts), "Fail: Charts view is displayed under report configuration dialog after resetting reports on the grid view.", Array.Empty<object>());



				}
				finally
				{
					chartViewReport.ReportViewer.ReportHeader.CheckReportHeaderDialogAndReset();
				}
			}
, null, false);
		}

		// Uses a page whose viewer has runtime-editable From and To filters on an int-typed field.
		// Both start at 0, which matches no data. Setting them to 22 and 27 through the
		// property-grid dialog must leave three groups with count 1 each, on both the area chart
		// and the mixed bars chart.
		[Test]
		public void RuntimeFilterForIntTypesTest()
		{

			WebTestRunner.RunTest(delegate (RemoteWebDriver driver)
			{


				HomePage homePage = new HomePage(driver, "e267af91-757f-11ea-ab43-0c9d9266b5e4", "RuntimeFilterForDecimalAndIntType");
				homePage.WaitForPortalSpinner(null);
				// The variable name says decimal, but this viewer holds the From and To filters
				// checked below. The decimal viewer is looked up by a different ID in the next
				// test.
				ReportViewerPart reportViewerWithDecimalType = homePage.GetComponentByID<ReportViewerPart>("513911c4-5182-42db-bc25-26015c076821");
				reportViewerWithDecimalType.ReportViewer.ReportViewMode = ReportViewMode.Charts;
				reportViewerWithDecimalType.WaitUntilSpinnerGone();
				FrameworkUnitTestAssertion.Assert(reportViewerWithDecimalType.ReportViewer.ChartView.IsViewLoaded(), "Fail: Charts view is not loaded as default view on report viewer when report has charts as default view and report viewer uses designer setting.", Array.Empty<object>());
				try
				{
					//content displayed on report header considers type of runttime editable filter and not the display value of it.
					//In below example, 'To' field expects an enum, so the enum's numeric value is used to display the filter value instead of displaying enum's display value attribute.

					string filter1 = reportViewerWithDecimalType.ReportViewer.RuntimeFilter.GetFilterValue("To:");
					FrameworkUnitTestAssertion.Assert(filter1 == "0", " Fail: Filter value for 'To:' filter displayed on report header is not matching, expected '0' but getting " + filter1, Array.Empty<object>());
					filter1 = reportViewerWithDecimalType.ReportViewer.RuntimeFilter.GetFilterValue("From:");
					//Report has grouping on age field with premitive condition ">=", so we need to check for value 10 appering on report header filter, but as 'From' field accepts an enum type, default enum value is used to display its value on header.
					FrameworkUnitTestAssertion.Assert(filter1 == "0", " Fail: Filter value for 'From:' filter displayed on report header is not matching, expected '0' but getting " + filter1, Array.Empty<object>());
					//Check no data is displayed when age is filtered 'To: 0 From: 0'
					FrameworkUnitTestAssertion.Assert(reportViewerWithDecimalType.ReportViewer.ChartView.HasNoDataWithWait(5), "Fail: No data is not displayed on charts view, when filtering age 'To: 0 From: 0'.", Array.Empty<object>());


					//filtering on decimal value
					FrameworkUnitTestAssertion.Assert(reportViewerWithDecimalType.ReportViewer.RuntimeFilter.IsEditLinkDisplayed(), "Fail: RunTime filter edit action is not present on report when filter is runtime editable.", Array.Empty<object>());
					// The runtime filter's edit link opens a property-grid dialog, which is found
					// by its title. The From and To editors inside it are found by their data
					// labels.
					reportViewerWithDecimalType.ReportViewer.RuntimeFilter.ClickOnEditLink();
					PropertyGridDialog filterEditorDialog = reportViewerWithDecimalType.ReportViewer.RuntimeFilter.GetEditFiltersDialog("Runtime Editable Filters");
					DigitsEditor from = filterEditorDialog.PropertyGrid.GetEditorByDataLabel<DigitsEditor>("From");
					from.Text = "22";
					DigitsEditor to = filterEditorDialog.PropertyGrid.GetEditorByDataLabel<DigitsEditor>("To");
					to.Text = "27";
					// After submitting, the property grid must close before the home page spinner
					// is awaited and the chart is read.
					filterEditorDialog.SubmitValueOnPropertyGrid();
					FrameworkUnitTestAssertion.Assert(filterEditorDialog.PropertyGrid.IsPropertyGridClosed(), "Fail: After submitting value on filterEditorDialog, filterEditorDialog does not get closed", Array.Empty<object>());
					homePage.WaitUntilSpinnerGone();

					reportViewerWithDecimalType.ReportViewer.ChartView.Type = ChartTypes.Areas;
					FrameworkUnitTestAssertion.Assert(reportViewerWithDecimalType.ReportViewer.ChartView.Areas.IsTypeViewLoaded(), "Fail: Areas Chart is not loaded as default charts view on report viewer when filtering age 'From: 22 To: 27'.", Array.Empty<object>());
					// The filter from 22 to 27 leaves three groups, each with axis label count 1.
					// The three markers checked below must all read 1 to agree.
					FrameworkUnitTestAssertion.Assert(reportViewerWithDecimalType.ReportViewer.ChartView.Areas.AreaChart.HasAxisLabel("Mirela 1", 10), "Fail: 'Mirela 1' axis label is not displayed on report viewer when filtering age 'From: 22 To: 27'.", Array.Empty<object>());
					FrameworkUnitTestAssertion.Assert(reportViewerWithDecimalType.ReportViewer.ChartView.Areas.AreaChart.HasAxisLabel("Stefan 1", 10), "Fail: 'Stefan 1' axis label is not displayed on report viewer when filtering age 'From: 22 To: 27'.", Array.Empty<object>());
					FrameworkUnitTestAssertion.Assert(reportViewerWithDecimalType.ReportViewer.ChartView.Areas.AreaChart.HasAxisLabel("Adrian 1", 10), "Fail: 'Adrian 1' axis label is not displayed on report viewer when filtering age 'From: 22 To: 27'.", Array.Empty<object>());
					reportViewerWithDecimalType.ReportViewer.ChartView.Areas.AreaChart.AssertIntersectionMarkerTexts(new string[]
					{
					"1",
					"1",
					"1"
					}, "Fail: Correct intersection markers are not displayed on report viewer when filtering age 'From: 22 To: 27'.");

					// Mixed Bars is read through the MixedBars accessor and its BarChart here, and
					// must show the same three labels and counts as the area chart.
					SelectChartType(reportViewerWithDecimalType, "Mixed Bars", ChartTypes.MixedBars);
					FrameworkUnitTestAssertion.Assert(reportViewerWithDecimalType.ReportViewer.ChartView.MixedBars.IsTypeViewLoaded(), "Fail: Bars Chart is not loaded after selecting 'Mixed Bars' from chart type list.", Array.Empty<object>());
					FrameworkUnitTestAssertion.Assert(reportViewerWithDecimalType.ReportViewer.ChartView.MixedBars.BarChart.HasAxisLabel("Mirela 1", 10), "Fail: 'Mirela 1' axis label is not displayed on report viewer with mixed bars chart after switching from areas chart.", Array.Empty<object>());
					FrameworkUnitTestAssertion.Assert(reportViewerWithDecimalType.ReportViewer.ChartView.MixedBars.BarChart.HasAxisLabel("Stefan 1", 10), "Fail: 'Stefan 1' axis label is not displayed on report viewer with mixed bars chart after switching from areas chart.", Array.Empty<object>());
					FrameworkUnitTestAssertion.Assert(reportViewerWithDecimalType.ReportViewer.ChartView.MixedBars.BarChart.HasAxisLabel("Adrian 1", 10), "Fail: 'Adrian 1' axis label is not displayed on report viewer with mixed bars chart after switching from areas chart.", Array.Empty<object>());
					reportViewerWithDecimalType.ReportViewer.ChartView.MixedBars.AssertBarLabels(new string[]
					{
					"1",
					"1",
					"1"
					}, "Not getting expected bar tracker label text on mixed bars chart after switching from areas chart.");
				}
				finally
				{
					reportViewerWithDecimalType.ReportViewer.ReportHeader.CheckReportHeaderDialogAndReset();
				}
			}
, null, false);
		}

		// Uses the same page but another viewer, with a decimal Height Less Than filter. At 0 the
		// bar chart has no data. At 6 it shows three groups, and the grid view then lists heights
		// that are all below 6.
		[Test]
		public void RuntimeFilterForDecimalTypesTest()
		{

			WebTestRunner.RunTest(delegate (RemoteWebDriver driver)
			{


				HomePage homePage = new HomePage(driver, "e267af91-757f-11ea-ab43-0c9d9266b5e4", "RuntimeFilterForDecimalAndIntType");
				homePage.WaitForPortalSpinner(null);
				ReportViewerPart reportViewerWithDecimalType = homePage.GetComponentByID<ReportViewerPart>("1d582f90-87fa-4fec-a085-3aeb45cce6a1");
				reportViewerWithDecimalType.ReportViewer.ReportViewMode = ReportViewMode.Charts;
				reportViewerWithDecimalType.WaitUntilSpinnerGone();
				FrameworkUnitTestAssertion.Assert(reportViewerWithDecimalType.ReportViewer.ChartView.IsViewLoaded(), "Fail: Charts view is not loaded as default view on report viewer when report has charts as default view and report viewer uses designer setting.", Array.Empty<object>());
				try
				{
					//content displayed on report header is value of single property 'Height_Less_Than' which is decimal type, and that decimal value is not filterd, as we needs decimal value to be '0'.
					string filter1 = reportViewerWithDecimalType.ReportViewer.RuntimeFilter.GetFilterValue("Height Less Than:");
					FrameworkUnitTestAssertion.Assert(filter1 == "0", " Fail: Filter value for 'Height Less Than:' filter displayed on report header is not matching, expected '0' but getting " + filter1, Array.Empty<object>());
					//Bar charts have decimal filter with '=' condition hence it will not have any data match
					//checking no data is displayed and filter value is carried over to the chart view
					SelectChartType(reportViewerWithDecimalType, "Bars", ChartTypes.Bars);
					FrameworkUnitTestAssertion.Assert(reportViewerWithDecimalType.ReportViewer.ChartView.HasNoDataWithWait(5), "Fail: No data is not displayed on charts view, when filtering 'Height Less Than: 0'.", Array.Empty<object>());

					//editing the runtime behind the charts view
					reportViewerWithDecimalType.ReportViewer.RuntimeFilter.ClickOnEditLink();
					PropertyGridDialog filterEditorDialog = reportViewerWithDecimalType.ReportViewer.RuntimeFilter.GetEditFiltersDialog("Runtime Editable Filters");
					DigitsEditor height = filterEditorDialog.PropertyGrid.GetEditorByDataLabel<DigitsEditor>("Height Less Than");
					// A value of 6 lets the three heights listed at the end through: 5.1, 5.8 and
					// 5.5 are each below 6.
					height.Text = "6";
					filterEditorDialog.SubmitValueOnPropertyGrid();
					FrameworkUnitTestAssertion.Assert(filterEditorDialog.PropertyGrid.IsPropertyGridClosed(), "Fail: After submitting value on filterEditorDialog, filterEditorDialog does not get closed", Array.Empty<object>());
					homePage.WaitUntilSpinnerGone();

					reportViewerWithDecimalType.ReportViewer.ChartView.Type = ChartTypes.Bars;
					FrameworkUnitTestAssertion.Assert(reportViewerWithDecimalType.ReportViewer.ChartView.Bars.IsTypeViewLoaded(), "Fail: Bars Chart is not loaded  on report viewer when filtering 'Height Less Than: 6'.", Array.Empty<object>());
					// These axis labels pair a name with a number, and the bar labels 25, 30 and
					// 30 are the same numbers in order.
					FrameworkUnitTestAssertion.Assert(reportViewerWithDecimalType.ReportViewer.ChartView.Bars.BarChart.HasAxisLabel("Mirela 25", 10), "Fail: 'Mirela 25' axis label is not displayed on report viewer when filtering 'Height Less Than: 6'.", Array.Empty<object>());
					FrameworkUnitTestAssertion.Assert(reportViewerWithDecimalType.ReportViewer.ChartView.Bars.BarChart.HasAxisLabel("Abel 30", 10), "Fail: 'Abel 30' axis label is not displayed on report viewer when filtering 'Height Less Than: 6'.", Array.Empty<object>());
					FrameworkUnitTestAssertion.Assert(reportViewerWithDecimalType.ReportViewer.ChartView.Bars.BarChart.HasAxisLabel("Adrian 30", 10), "Fail: 'Adrian 30' axis label is not displayed on report viewer when filtering 'Height Less Than: 6'.", Array.Empty<object>());
					reportViewerWithDecimalType.ReportViewer.ChartView.Bars.BarChart.AssertBarLabels(new string[]
					{
					"25",
					"30",
					"30"
					}, "Fail: Correct bar labels are not displayed on report viewer when filtering 'Height Less Than: 6'.");

					//Filtering is on same view, aslo now checking if its carried over to the grid view
					CommonReportViewTest.SwitchViewMode(ReportViewMode.Grid, reportViewerWithDecimalType);
					//Check its loaded grid view and data
					reportViewerWithDecimalType.WaitUntilSpinnerGone();
					// The mode is set to Grid after SwitchViewMode and the spinner wait, so the
					// GridView check reads the grid this viewer now shows.
					reportViewerWithDecimalType.ReportViewer.ReportViewMode = ReportViewMode.Grid;
					FrameworkUnitTestAssertion.Assert(reportViewerWithDecimalType.ReportViewer.GridView.IsViewLoaded(), "Fail: reportViewerWithDecimalType is not loaded with grid view after switching mode from charts view.", Array.Empty<object>());
					// Each height is shown with nine decimal places. Every value is below the
					// filter value 6 set on the charts view, which proves the filter carried over
					// to the grid.
					reportViewerWithDecimalType.ReportViewer.GridView.AssertColumnValues("Height", 2, new string[]
					{
					"5.100000000",
					"5.800000000",
					"5.500000000"
					}, "Fail: Not getting expected values under 'Height' column on grid view of report view when switching from charts view.", 5, false);
				}
				finally
				{
					reportViewerWithDecimalType.ReportViewer.ReportHeader.CheckReportHeaderDialogAndReset();
				}
			}
, null, false);
		}

		// Uses a viewer with a date filter whose default, 13 May 2020, matches no rows. It moves
		// the filter to 11 November 1995 through the grid filter layer, checks the grid and the
		// bubble chart, then uses the runtime filter's reset link to restore the default and the
		// empty result.
		[Test]
		public void RuntimeFilterForDateTimeTypesTest()
		{

			WebTestRunner.RunTest(delegate (RemoteWebDriver driver)
			{
				HomePage homePage = new HomePage(driver, "e267af91-757f-11ea-ab43-0c9d9266b5e4", "RuntimeFilterForDateTimeAndBooleanType");
				homePage.WaitForPortalSpinner(new TimeSpan?(TimeSpan.FromSeconds(10.0)));
				ReportViewerPart reportViewerWithDateTime = homePage.GetComponentByID<ReportViewerPart>("513911c4-5182-42db-bc25-26015c076821");
				reportViewerWithDateTime.ReportViewer.ReportViewMode = ReportViewMode.Grid;
				FrameworkUnitTestAssertion.Assert(reportViewerWithDateTime.ReportViewer.GridView.IsViewLoaded(), "Fail: Grid view is not loaded as default view on report viewer.", Array.Empty<object>());
				try
				{
					FrameworkUnitTestAssertion.Assert(reportViewerWithDateTime.ReportViewer.GridView.HasNoDataWithWait(5), "Fail: No data is not displayed on grid view, when filtering 'Date of Birth Greater Than Or Equal To: 5/13/2020'.", Array.Empty<object>());

					//filtering on dateTime value
					GridViewFilterLayer filtercontainerReport = reportViewerWithDateTime.ReportViewer.ReportHeader.ClickOnGridFilter();
						//the date shown in editor here is as per computer's locale settings not as per application and so it is causing failure
					DateEditor dateEditor = filtercontainerReport.PropertyGrid.GetEditorByDataLabel<DateEditor>("Date of Birth Greater Than Or Equal To");
					// The date editor must show exactly this date before it is changed.
					// HasDateTimeValue compares against the DateTime built here.
					DateTime dateTime = new DateTime(2020, 05, 13);
					FrameworkUnitTestAssertion.Assert(dateEditor.DateControl.HasDateTimeValue(dateTime), string.Format("Fail: 'Date of Birth Greater Than Or Equal To' date editor does not has given date.Expected:'{0}' Getting:'{1}'", dateTime, dateEditor.DateControl.Value), Array.Empty<object>());

					// The calendar is used to pick the new date, and Apply then re-runs the
					// report.
					dateEditor.DateControl.OpenCalendarAndSelectDate(new DateTime(1995, 11, 11), true, true);
					filtercontainerReport.Apply();

					// wait until not view loading spinners in gone.
					reportViewerWithDateTime.WaitUntilSpinnerGone();
					// Both dates of birth listed fall on or after 11/11/1995, one in 2017 and one
					// on that day. Only these two rows pass the new filter.
					reportViewerWithDateTime.ReportViewer.GridView.AssertColumnValues("Date of Birth", 5, new string[]
					{
					"12/26/2017 5:37 PM",
					"11/11/1995 5:42 PM"
					}, "Fail: Not getting expected values under 'Height' column on grid view of report view when switching from charts view.", 5, false);

					//Filtering is on grid view, check that value is carried over to charts view and charts view is changed due to that
					CommonReportViewTest.SwitchViewMode(ReportViewMode.Charts, reportViewerWithDateTime);
					reportViewerWithDateTime.WaitUntilSpinnerGone();
					SelectChartType(reportViewerWithDateTime, "Bubbles Chart Title", ChartTypes.Bubbles);
					FrameworkUnitTestAssertion.Assert(reportViewerWithDateTime.ReportViewer.ChartView.Bubbles.IsTypeViewLoaded(), "Fail: Bubbles Chart is not loaded after selecting 'Bubbles Chart Title' from chart type list.", Array.Empty<object>());
					// getting value from runtime filter header, its carried over
					string filter = reportViewerWithDateTime.ReportViewer.RuntimeFilter.GetFilterValue("Date of Birth Greater Than Or Equal To:");
					FrameworkUnitTestAssertion.Assert(filter == "11/11/1995", " Fail: Filter value for 'Date of Birth Greater Than Or Equal To:' filter displayed on report header is not matching, expected '11/11/1995' but getting " + filter, Array.Empty<object>());
					//bubbles chart data
					FrameworkUnitTestAssertion.Assert(reportViewerWithDateTime.ReportViewer.ChartView.Bubbles.BubbleChart.HasAxisLabel("Stefan 1", 10), "Fail: 'Stefan 1' axis label is not displayed on report viewer when switching to bubbles chart from grid view after filtering 'Date of Birth Greater Than Or Equal To: 11/11/1995'.", Array.Empty<object>());
					FrameworkUnitTestAssertion.Assert(reportViewerWithDateTime.ReportViewer.ChartView.Bubbles.BubbleChart.HasAxisLabel("Adrian 1", 10), "Fail: 'Adrian 1' axis label is not displayed on report viewer when switching to bubbles chart from grid view after filtering 'Date of Birth Greater Than Or Equal To: 11/11/1995'.", Array.Empty<object>());
					reportViewerWithDateTime.ReportViewer.ChartView.Bubbles.AssertBubbleTrackerText(new string[]
					{
					"1",
					"1"
					}, "Not getting expected bubble trackers texts on report viewer when switching to bubbles chart from grid view after filtering 'Date of Birth Greater Than Or Equal To: 11/11/1995'.");

					// ClickOnResetLink restores the filter to 5/13/2020. After the spinner wait
					// the header shows that date again and the chart has no data.
					reportViewerWithDateTime.ReportViewer.RuntimeFilter.ClickOnResetLink();
					reportViewerWithDateTime.WaitUntilSpinnerGone();
					filter = reportViewerWithDateTime.ReportViewer.RuntimeFilter.GetFilterValue("Date of Birth Greater Than Or Equal To:");
					FrameworkUnitTestAssertion.Assert(filter == "5/13/2020", " Fail: After runtime filter reset, filter value for 'Date of Birth Greater Than Or Equal To:' filter displayed on report header is not matching, expected '5/13/2020' but getting " + filter, Array.Empty<object>());
					FrameworkUnitTestAssertion.Assert(reportViewerWithDateTime.ReportViewer.ChartView.HasNoDataWithWait(5), "Fail: No data is not displayed on charts view, when resetting runtime filter.", Array.Empty<object>());
				}
				finally
				{
					reportViewerWithDateTime.ReportViewer.ReportHeader.CheckReportHeaderDialogAndReset();
				}
			}
, null, false);
		}

		// Uses a viewer with a boolean Is Married Equals filter. It starts at False, which gives
		// three pie slices. After the BoolEditor is set to true, the header must read True and the
		// pie must show two slices.
		[Test]
		public void RuntimeFilterForBoolTypesTest()
		{

			WebTestRunner.RunTest(delegate (RemoteWebDriver driver)
			{
				HomePage homePage = new HomePage(driver, "e267af91-757f-11ea-ab43-0c9d9266b5e4", "RuntimeFilterForDateTimeAndBooleanType");
				homePage.WaitForPortalSpinner(new TimeSpan?(TimeSpan.FromSeconds(10.0)));
				ReportViewerPart reportViewerWithBooleanType = homePage.GetComponentByID<ReportViewerPart>("1d582f90-87fa-4fec-a085-3aeb45cce6a1");
				reportViewerWithBooleanType.ReportViewer.ReportViewMode = ReportViewMode.Charts;
				try
				{
					//Checking the runtime filter value is displayed correctly on report header
					string filter = reportViewerWithBooleanType.ReportViewer.RuntimeFilter.GetFilterValue("Is Married Equals:");
					FrameworkUnitTestAssertion.Assert(filter == "False", " Fail: Filter value for 'Is Married Equals:' filter displayed on report header is not matching, expected 'False' but getting " + filter, Array.Empty<object>());
					SelectChartType(reportViewerWithBooleanType, "Pies", ChartTypes.Pies);
					FrameworkUnitTestAssertion.Assert(reportViewerWithBooleanType.ReportViewer.ChartView.Pies.IsTypeViewLoaded(), "Fail: Pies Chart is not loaded after selecting 'Pies' from chart type list.", Array.Empty<object>());
					reportViewerWithBooleanType.ReportViewer.ChartView.Pies.AssertPieLabels(new string[]
					{
					"Adrian 1",
					"Mirela 1",
					"Stefan 1"
					}, "Fail: Not getting correct pie labels on report when filtering is applied as 'Is Married Equals: False'.");
					//editing the runtime behind the charts view
					reportViewerWithBooleanType.ReportViewer.RuntimeFilter.ClickOnEditLink();
					PropertyGridDialog filterEditorDialog = reportViewerWithBooleanType.ReportViewer.RuntimeFilter.GetEditFiltersDialog("Runtime Editable Filters");
					BoolEditor editor = filterEditorDialog.PropertyGrid.GetEditorByDataLabel<BoolEditor>("Is Married Equals");
					// BoolEditor takes a bool value directly, unlike the DigitsEditor and
					// ComboEditor used elsewhere, which take text or a picked item.
					editor.Value = true;
					filterEditorDialog.SubmitValueOnPropertyGrid();
					FrameworkUnitTestAssertion.Assert(filterEditorDialog.PropertyGrid.IsPropertyGridClosed(), "Fail: After submitting value on filterEditorDialog, filterEditorDialog does not get closed", Array.Empty<object>());
					homePage.WaitUntilSpinnerGone();
					filter = reportViewerWithBooleanType.ReportViewer.RuntimeFilter.GetFilterValue("Is Married Equals:");
					FrameworkUnitTestAssertion.Assert(filter == "True", " Fail: Filter value for 'Is Married Equals:' filter displayed on report header is not matching after changing filter value, expected 'True' but getting " + filter, Array.Empty<object>());
					// The pie is read again without selecting the chart type again. It still uses
					// the Pies accessor set before the filter was edited.
					reportViewerWithBooleanType.ReportViewer.ChartView.Pies.AssertPieLabels(new string[]
					{
					"Abel 1",
					"Adrian 1"
					}, "Fail: Not getting correct pie labels on report after filtering with 'Is Married Equals: True'.");

				}
				finally
				{
					reportViewerWithBooleanType.ReportViewer.ReportHeader.CheckReportHeaderDialogAndReset();
				}
			}
, null, false);
		}

		// Tests three viewers, each with a runtime filter edited through a different combo picker.
		// The first, with no filter applied, shows no data until Last Name Starts With is set. The
		// second starts with First Name Contains set and is changed to another name. The third
		// starts empty and is filtered with Does Not Equal.
		[Test]
		public void RunTimeFilterForDifferentPickerTest()
		{
			WebTestRunner.RunTest(delegate (RemoteWebDriver driver)
			{


				HomePage homePage = new HomePage(driver, "e267af91-757f-11ea-ab43-0c9d9266b5e4", "RunTimeFilterForDifferentPickerTestPage");
				homePage.WaitForPortalSpinner(null);
				ReportViewerPart chartViewReport = homePage.GetComponentByID<ReportViewerPart>("22b86f1f-8489-4290-bc92-bdccf0764df9");
				chartViewReport.ReportViewer.ReportViewMode = ReportViewMode.Charts;
				chartViewReport.WaitUntilSpinnerGone();
				// The variable name says grid, but this viewer is set to Charts and checked only
				// through chart accessors.
				ReportViewerPart gridViewReport = homePage.GetComponentByID<ReportViewerPart>("d4649010-504a-49d2-9a23-fe010249176a");
				gridViewReport.ReportViewer.ReportViewMode = ReportViewMode.Charts;
				ReportViewerPart charts_viewReport = homePage.GetComponentByID<ReportViewerPart>("abdfa0c3-7962-44e9-9212-165a5d74bff1");
				charts_viewReport.ReportViewer.ReportViewMode = ReportViewMode.Charts;
				try
				{
					// With no filter applied, the header says so and the chart has no data. The
					// combo filter set below is what brings data in.
					FrameworkUnitTestAssertion.Assert(chartViewReport.ReportViewer.RuntimeFilter.HasNoFilterApplied(), "Fail: No filter is applied is not displayed on runtime filter header.", Array.Empty<object>());
					FrameworkUnitTestAssertion.Assert(chartViewReport.ReportViewer.ChartView.HasNoDataWithWait(5), "Fail: No data is not displayed on charts view, when no filter is applied'.", Array.Empty<object>());
					chartViewReport.ReportViewer.RuntimeFilter.ClickOnEditLink();
					PropertyGridDialog filterEditorDialog = chartViewReport.ReportViewer.RuntimeFilter.GetEditFiltersDialog("Runtime Editable Filters");
					ComboEditor comboLastName = filterEditorDialog.PropertyGrid.GetEditorByDataLabel<ComboEditor>("Last Name Starts With");
					comboLastName.ClickOnDropDownButton();
					// The combo picker is opened with its drop-down button before SelectItem,
					// because the item is chosen from the opened list.
					comboLastName.SelectItem("k");
					filterEditorDialog.SubmitValueOnPropertyGrid();
					FrameworkUnitTestAssertion.Assert(filterEditorDialog.PropertyGrid.IsPropertyGridClosed(), "Fail: After submitting value on filterEditorDialog, filterEditorDialog does not get closed", Array.Empty<object>());
					homePage.WaitUntilSpinnerGone();

					chartViewReport.ReportViewer.ChartView.Type = ChartTypes.Areas;
					FrameworkUnitTestAssertion.Assert(chartViewReport.ReportViewer.ChartView.Areas.IsTypeViewLoaded(), "Fail: Areas Chart is not loaded on report viewer when filtering 'Last Name Starts With: k'.", Array.Empty<object>());
					FrameworkUnitTestAssertion.Assert(chartViewReport.ReportViewer.ChartView.Areas.AreaChart.HasAxisLabel("Stefan 1", 10), "Fail: 'Stefan 1' axis label is not displayed on report viewer when filtering 'Last Name Starts With: k'.", Array.Empty<object>());
					chartViewReport.ReportViewer.ChartView.Areas.AreaChart.AssertIntersectionMarkerTexts(new string[]
					{
					"1"
					}, "Fail: Correct intersection markers  are not displayed on report viewer when 'Last Name Starts With: k'.");

					// This viewer already has a First Name Contains value in its header. The bar
					// label 57 checked next is that one group's value.
					string filter = gridViewReport.ReportViewer.RuntimeFilter.GetFilterValue("First Name Contains:");
					FrameworkUnitTestAssertion.Assert(filter == "Adrian", " Fail: Filter value for 'First Name Contains:' filter displayed on report header is not matching, expected 'Adrian' but getting " + filter, Array.Empty<object>());
					gridViewReport.ReportViewer.ChartView.Type = ChartTypes.Bars;
					FrameworkUnitTestAssertion.Assert(gridViewReport.ReportViewer.ChartView.Bars.IsTypeViewLoaded(), "Fail: Bars Chart is not loaded  on report viewer when filtering as 'First Name Contains: Adrian'.", Array.Empty<object>());
					FrameworkUnitTestAssertion.Assert(gridViewReport.ReportViewer.ChartView.Bars.BarChart.HasAxisLabel("Adrian 57", 10), "Fail: 'Adrian 57' axis label is not displayed on report viewer when filtering as 'First Name Contains: Adrian'.", Array.Empty<object>());
					gridViewReport.ReportViewer.ChartView.Bars.BarChart.AssertBarLabels(new string[]
					{
					"57"
					}, "Fail: Correct bar labels are not displayed on report viewer  when filtering as 'First Name Contains: Adrian'.");
					gridViewReport.ReportViewer.RuntimeFilter.ClickOnEditLink();
					filterEditorDialog = gridViewReport.ReportViewer.RuntimeFilter.GetEditFiltersDialog("Runtime Editable Filters");
					ComboEditor firstnameContains = filterEditorDialog.PropertyGrid.GetEditorByDataLabel<ComboEditor>("First Name Contains");
					firstnameContains.ClickOnDropDownButton();
					firstnameContains.SelectItem("Mirela");
					filterEditorDialog.SubmitValueOnPropertyGrid();
					FrameworkUnitTestAssertion.Assert(filterEditorDialog.PropertyGrid.IsPropertyGridClosed(), "Fail: After submitting value on filterEditorDialog, filterEditorDialog does not get closed", Array.Empty<object>());
					homePage.WaitUntilSpinnerGone();
					// The type is set again after the filter reload, so the Bars accessor reads
					// the redrawn chart. It now shows 25 for the newly chosen name.
					gridViewReport.ReportViewer.ChartView.Type = ChartTypes.Bars;
					FrameworkUnitTestAssertion.Assert(gridViewReport.ReportViewer.ChartView.Bars.IsTypeViewLoaded(), "Fail: Bars Chart is not loaded on report viewer when filtering 'First Name Contains: Mirela'.", Array.Empty<object>());
					FrameworkUnitTestAssertion.Assert(gridViewReport.ReportViewer.ChartView.Bars.BarChart.HasAxisLabel("Mirela 25", 10), "Fail: 'Mirela 25' axis label is not displayed on report viewer when filtering 'First Name Contains: Mirela'.", Array.Empty<object>());
					gridViewReport.ReportViewer.ChartView.Bars.BarChart.AssertBarLabels(new string[]
					{
					"25"
					}, "Fail: Correct bar labels are not displayed on report viewer when filtering 'First Name Contains: Mirela'.");

					FrameworkUnitTestAssertion.Assert(charts_viewReport.ReportViewer.RuntimeFilter.HasNoFilterApplied(), "Fail: No filter is applied is not displayed on runtime filter header.", Array.Empty<object>());
					FrameworkUnitTestAssertion.Assert(charts_viewReport.ReportViewer.ChartView.HasNoDataWithWait(5), "Fail: No data is not displayed on charts view, when no filter is applied'.", Array.Empty<object>());
					charts_viewReport.ReportViewer.RuntimeFilter.ClickOnEditLink();
					filterEditorDialog = charts_viewReport.ReportViewer.RuntimeFilter.GetEditFiltersDialog("Runtime Editable Filters");
					// Does Not Equal with one name removes that group, leaving three bubbles, each
					// with count 1.
					ComboEditor firstnameDoesnotEqual = filterEditorDialog.PropertyGrid.GetEditorByDataLabel<ComboEditor>("First Name Does Not Equal");
					firstnameDoesnotEqual.ClickOnDropDownButton();
					firstnameDoesnotEqual.SelectItem("Adrian");
					filterEditorDialog.SubmitValueOnPropertyGrid();
					FrameworkUnitTestAssertion.Assert(filterEditorDialog.PropertyGrid.IsPropertyGridClosed(), "Fail: After submitting value on filterEditorDialog, filterEditorDialog does not get closed", Array.Empty<object>());
					homePage.WaitUntilSpinnerGone();
					charts_viewReport.ReportViewer.ChartView.Type = ChartTypes.Bubbles;
					FrameworkUnitTestAssertion.Assert(charts_viewReport.ReportViewer.ChartView.Bubbles.IsTypeViewLoaded(), "Fail: Bubbles Chart is not loaded on report viewer when filtering 'First Name Does Not Equal: Adrian'.", Array.Empty<object>());
					FrameworkUnitTestAssertion.Assert(charts_viewReport.ReportViewer.ChartView.Bubbles.BubbleChart.HasAxisLabel("Stefan 1", 10), "Fail: 'Stefan 1' axis label is not displayed on report viewer when filtering 'First Name Does Not Equal: Adrian'.", Array.Empty<object>());
					FrameworkUnitTestAssertion.Assert(charts_viewReport.ReportViewer.ChartView.Bubbles.BubbleChart.HasAxisLabel("Abel 1", 10), "Fail: 'Abel 1' axis label is not displayed on report viewer when filtering 'First Name Does Not Equal: Adrian'.", Array.Empty<object>());
					FrameworkUnitTestAssertion.Assert(charts_viewReport.ReportViewer.ChartView.Bubbles.BubbleChart.HasAxisLabel("Mirela 1", 10), "Fail: 'Mirela 1' axis label is not displayed on report viewer when filtering 'First Name Does Not Equal: Adrian'.", Array.Empty<object>());
					charts_viewReport.ReportViewer.ChartView.Bubbles.BubbleChart.AssertBubbleTrackerText(new string[]
					{
					"1",
					"1",
					"1"
					}, "Fail: Correct bubble trackers are not displayed on report viewer when 'First Name Does Not Equal: Adrian'.");
				}
				finally
				{
					// All three viewers are reset, because each had its filter or mode changed in
					// this test.
					chartViewReport.ReportViewer.ReportHeader.CheckReportHeaderDialogAndReset();
					gridViewReport.ReportViewer.ReportHeader.CheckReportHeaderDialogAndReset();
					charts_viewReport.ReportViewer.ReportHeader.CheckReportHeaderDialogAndReset();
				}
			}
, null, false);
		}

		// Loads each chart type in turn and checks its legend position. Positions differ by type,
		// from north to west, because each chart can override the report's default. The chartView
		// reference is taken once and used for every type.
		[Test]
		public void ChartLegendPositionsTest()
		{

			WebTestRunner.RunTest(delegate (RemoteWebDriver driver)
			{


				HomePage homePage = new HomePage(driver, "e267af91-757f-11ea-ab43-0c9d9266b5e4", "ChartViewsCommonTestPage");
				homePage.WaitForPortalSpinner(null);
				ReportViewerPart chartViewReport = homePage.GetComponentByID<ReportViewerPart>("b74a896c-4064-43f2-b18a-8e9f90d8ac45");
				chartViewReport.ReportViewer.ReportViewMode = ReportViewMode.Charts;
				// ChartsView is read once from the viewer. Each SelectChartType call sets
				// ChartView.Type on the same viewer before the matching sub-accessor is read from
				// this reference.
				ChartsView chartView = chartViewReport.ReportViewer.ChartView;
				chartView.Type = ChartTypes.Areas;
				FrameworkUnitTestAssertion.Assert(chartView.Areas.IsTypeViewLoaded(), "Fail: Areas Chart is not loaded as default view on report viewer.", Array.Empty<object>());
				chartView.Areas.AreaChart.MatchLegendPosition(LegendPosition.North);
				//charts can override default value of legend position
				SelectChartType(chartViewReport, "Bars", ChartTypes.Bars);
				chartView.Bars.BarChart.MatchLegendPosition(LegendPosition.South);

				SelectChartType(chartViewReport, "Bubbles Chart Title", ChartTypes.Bubbles);
				chartView.Bubbles.BubbleChart.MatchLegendPosition(LegendPosition.East);

				SelectChartType(chartViewReport, "Columns", ChartTypes.Columns);
				chartView.Columns.ColumnChart.MatchLegendPosition(LegendPosition.West);

				SelectChartType(chartViewReport, "Dots", ChartTypes.Dots);
				chartView.Dots.DotChart.MatchLegendPosition(LegendPosition.North);


				SelectChartType(chartViewReport, "Lines", ChartTypes.Lines);
				// The Lines chart is checked through a member named DotChart, and its expected
				// position is South.
				chartView.Lines.DotChart.MatchLegendPosition(LegendPosition.South);

				SelectChartType(chartViewReport, "Mixed Bars", ChartTypes.MixedBars);
				chartView.MixedBars.BarChart.MatchLegendPosition(LegendPosition.East);

				SelectChartType(chartViewReport, "Simple Bars", ChartTypes.SimpleBars);
				// Both Mixed Bars and Simple Bars expect East, while Stacked Bars expects West.
				// Each override is checked separately.
				chartView.SimpleBars.BarChart.MatchLegendPosition(LegendPosition.East);

				SelectChartType(chartViewReport, "Stacked Bars", ChartTypes.StackedBars);
				chartView.StackedBars.BarChart.MatchLegendPosition(LegendPosition.West);

				SelectChartType(chartViewReport, "Win Loss Bars", ChartTypes.WinLossBars);
				chartView.WinLossBars.BarChart.MatchLegendPosition(LegendPosition.North);
			}
, null, false);
		}

		// Filters a chart from a flow part on the same page. A value is typed into an input of one
		// data type, that data type is picked in a radio list, and a button is clicked. The
		// chart's axis labels must then narrow. The page is refreshed between cases so each filter
		// starts from the default data.
		[Test]
		public void FilterByDashboardParameters()
		{
			WebTestRunner.RunTest(delegate (RemoteWebDriver driver)
			{
				var homePage = new HomePage(driver, "e267af91-757f-11ea-ab43-0c9d9266b5e4", "ChartViewsCommonTestPage");
				homePage.WaitForPortalSpinner(null);
				// The locals are typed by casting null and start as null. Because the dug delegate
				// assigns them, C# definite-assignment rules would otherwise reject reading them
				// after dug() is called.
				var chartViewReport = (ReportViewerPart)null;
				var chartsView = (ChartsView)null;
				var flowRunSilverPart = (FlowRunSilverPart)null;
				var filterButton = (SilverButton)null;
				var dataTypeList = (SilverRadioButtonList)null;

				// The delegate captures the outer locals, so each call to dug() writes fresh
				// page-model references into them. That is how the references are rebound after
				// each page refresh.
				System.Action dug = delegate ()
				{
					chartViewReport = homePage.GetComponentByID<ReportViewerPart>("b74a896c-4064-43f2-b18a-8e9f90d8ac45");
					chartViewReport.ReportViewer.ReportViewMode = ReportViewMode.Charts;
					chartsView = chartViewReport.ReportViewer.ChartView;
					chartsView.Type = ChartTypes.Areas;
					flowRunSilverPart = homePage.GetComponentByID<FlowRunSilverPart>("bfa86996-d0f1-412a-bc5e-84f91b02f7a6");
					filterButton = flowRunSilverPart.GetComponentByID<SilverButton>("0ca4c28f-4ac5-4340-9d44-55785306c08f");
					dataTypeList = flowRunSilverPart.GetComponentByID<SilverRadioButtonList>("2ed44f54-4641-4b0e-831d-e34d96fe4a9e");
				};
				// dug() must run before any use of chartsView, flowRunSilverPart, filterButton or
				// dataTypeList, since they are null until it runs.
				dug();
				// Before any filter is applied the chart shows three axis labels. Each filter
				// below must leave a smaller set.
				chartsView.Areas.AreaChart.AssertAxisLabels(new string[] { "Adrian", "Mirela", "Stefan" }, false, 10);
				//user provides input for string typed filter
				var imputText1 = flowRunSilverPart.GetComponentByID<SilverTextBox>("97013b64-5778-46b9-9f95-5bc7e12ebcf0");
				imputText1.Text = "Harlow";
				// The value is entered first, then String is chosen in the radio list. Clicking
				// the filter button submits both, and the chart drops to one label.
				dataTypeList.SelectedItem = "String";
				filterButton.Click();
				homePage.WaitUntilSpinnerGone();
				chartsView.Areas.AreaChart.AssertAxisLabels(new string[] { "Mirela" }, false, 10);
				//refreshing the page get fresh controls on charts view
				homePage.TopBar.NavigationBar.RefreshPage();
				homePage.WaitUntilSpinnerGone();
				dug();
				//user provides input for Int typed filter
				var imputNumber1 = flowRunSilverPart.GetComponentByID<SilverNumberBox>("1dfdc407-5301-4919-b07f-cd2da1aabc49");
				// ValueAsInt sets 23 in the number box. With Integer selected, the chart must keep
				// two labels.
				imputNumber1.ValueAsInt = 23;
				dataTypeList.SelectedItem = "Integer";
				filterButton.Click();
				chartViewReport.ReportViewer.WaitUntilSpinnerGone();
				chartsView.Areas.AreaChart.AssertAxisLabels(new string[] { "Adrian", "Mirela" }, false, 10);
				//refreshing the page get fresh controls on charts view
				homePage.TopBar.NavigationBar.RefreshPage();
				homePage.WaitUntilSpinnerGone();
				dug();
				//user provides input for Boolean typed filter
				var imputCheck1 = flowRunSilverPart.GetComponentByID<SilverCheckBox>("5078db8b-f684-43f7-a639-60ba29f1f92e");
				// The check box is set to true, and Boolean is chosen in the radio list. The
				// filter must leave two labels, and the first of them was not present before the
				// filter.
				imputCheck1.SetCheckBoxValue(true);
				dataTypeList.SelectedItem = "Boolean";
				filterButton.Click();
				chartViewReport.ReportViewer.WaitUntilSpinnerGone();
				chartsView.Areas.AreaChart.AssertAxisLabels(new string[] { "Abel", "Adrian" }, false, 10);
			}
, null, false);
		}

		// Picks a chart by its display name from the configuration dialog. It opens the dialog
		// with the configuration icon, opens the chart-type drop-down, asserts the name is listed,
		// selects it, and clicks the icon again to close the dialog. After the spinner wait it
		// sets ChartView.Type to Charttype, so the sub-accessor the caller uses next, such as Bars
		// or Pies, matches the chart now on screen.
		private static void SelectChartType(ReportViewerPart reportViewer, string chartName, ChartTypes Charttype)
		{
			reportViewer.ReportViewer.ReportHeader.ClickOnConfigurationIcon();
			reportViewer.ReportViewer.ReportHeader.ChartsType.ClickOnArrowButton();
			// Presence is asserted before selecting, so a missing name fails with a message naming
			// the chart, not inside SelectItemFromOpenedList.
			FrameworkUnitTestAssertion.Assert(reportViewer.ReportViewer.ReportHeader.ChartsType.HasItem(chartName), "Fail: '" + chartName + "' is not present under chart type list displayed after clicking on arrow icon of chart mode content drop down.", Array.Empty<object>());
			reportViewer.ReportViewer.ReportHeader.ChartsType.SelectItemFromOpenedList(chartName);
			reportViewer.ReportViewer.ReportHeader.ClickOnConfigurationIcon();
			// The wait comes after the dialog closes and before Type is set. Callers check
			// IsTypeViewLoaded right after this helper returns.
			reportViewer.WaitUntilSpinnerGone();
			reportViewer.ReportViewer.ChartView.Type = Charttype;
		}
	}
}
