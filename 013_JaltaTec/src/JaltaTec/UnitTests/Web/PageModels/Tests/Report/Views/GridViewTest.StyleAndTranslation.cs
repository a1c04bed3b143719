/*
 * NUnit browser tests that drive a report viewer part in grid mode through the page models and
 * check how it behaves. One test changes the shared designer settings object, saves it and reloads
 * the page after each change, so that the grid shows the new header style, selected-row style, row
 * icon and grouping subtotals; it restores the saved values at the end. A second test groups,
 * filters and searches in two report viewer parts on one page, then checks that the reset action
 * and a portal refresh both bring the grid back to its default rows with no grouping. A third test
 * signs in as another account and checks one translated column title. Each test runs inside
 * `WebTestRunner.RunTest`, which hands it the driver used to build every `HomePage`.
 */
using System;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors;
using JaltaTec.UnitTests.Web.PageModels.Report;
using JaltaTec.UnitTests.Web.PageModels.Report.Views;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.Portal;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using Serilog;
using Welnotec.Components.Page.ReportViewer;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Report.Views
{
	[TestFixture]
	public partial class GridViewTest : BaseUnitTest
	{

		/// <summary>
		/// Runs against a fixed folder, page and component id, so the page must already exist with
		/// that grid part. Settings are changed before each page load, so the check that follows
		/// sees the new value.
		/// </summary>
		[Test]
		public void ReportGridStyleTest()
		{
			// The folder id and page name must match an existing page; `HomePage` is built from
			// them each time the page has to be reloaded.
			const string folderID = "a2f90638-e183-11e7-b04a-902b34bb47a3";
			const string pageName = "GridStyleTestPage";

			const string columnName = "Last Name";

			const string componentId = "2203ae20-d63f-4982-8fe2-a2baba8ddff9";

			// Everything inside the lambda uses the same driver, so each new `HomePage` loads in
			// the same browser session and sees the settings saved just before it.
			WebTestRunner.RunTest(test: driver =>
			{
				// The designer settings object for the current user context. The test changes and
				// saves this same object again and again; no fresh copy is fetched later.
				var preference = PortalSettingsService.Instance.GetDesignerSettings(UserContextHolder.GetCurrent());

				// These three values are kept so that the `finally` block can write them back,
				// whether the assertions pass or fail.
				var previousGridIconPreference = preference.GridIconType;
				var previousSelectedRowsStylePreference = preference.SelectedRowsStyle;
				var previousShowSelectedRowIndicatorPreference = preference.ShowSelectedRowIndicator;

				// The row indicator is turned on and the icon type set to Circle before the first
				// page load, so the first grid already shows them.
				preference.ShowSelectedRowIndicator = true;
				preference.GridIconType = GridIconType.Circle;
				// Saving must happen before the `HomePage` below is built; otherwise the page
				// would load with the old settings.
				ModuleSettingsAccessor<TorveNor.Design.DesignerSettings>.SaveSettings();

				// The first load waits up to five seconds for the portal spinner; later reloads
				// wait two seconds.
				HomePage homePage = new HomePage(driver, folderId: folderID, pageName: pageName);
				homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));
				// The grid spinner must be gone before the view mode is set; otherwise the
				// assertions would run against a grid that has not finished loading.
				var gridViewComponent = homePage.GetComponentByID<ReportViewerPart>(componentId);
				gridViewComponent.ReportViewer.WaitUntilSpinnerGone();
				gridViewComponent.ReportViewer.ReportViewMode = ReportViewMode.Grid;

				// The view mode has been set before this `try`, so `gridViewComponent` is never
				// null when the `finally` block uses it.
				try
				{
					FrameworkUnitTestAssertion.Assert(gridViewComponent.ReportViewer.IsReportViewerPartLoaded(), "Fail : Report Not Loaded");

					FrameworkUnitTestAssertion.Assert(gridViewComponent.ReportViewer.GridView.IsViewLoaded(), "Fail : Report data not loaded with 'Grid View'");

					// `isText` picks between the header's text element (font size) and the header
					// itself (background colour); each check compares one CSS property with an
					// exact computed value.
					gridViewComponent.ReportViewer.GridView.AssertStyleForColumnHeader(isText: true, "font-size", "14px", $"Fail : RVSP : '{columnName}' column text font size does not match with expected value");
					gridViewComponent.ReportViewer.GridView.AssertStyleForColumnHeader(isText: false, "background-color", "rgba(0, 129, 194, 1)", $"Fail : RVSP : '{columnName}' column text font size does not match with expected value");

					//VALIDATING BACKGROUND SHADE ON SELECTED ROW.
					preference.SelectedRowsStyle = SelectedRowsStyle.Background;
					// Each selected-row style gets the same cycle: save, build a new `HomePage`,
					// look up the part again and set Grid mode. The objects from before the reload
					// are replaced, not reused.
					ModuleSettingsAccessor<TorveNor.Design.DesignerSettings>.SaveSettings();

					// A new page object is needed because the setting only shows after the page
					// loads again.
					homePage = new HomePage(driver, folderId: folderID, pageName: pageName);
					homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(2));
					gridViewComponent = homePage.GetComponentByID<ReportViewerPart>(componentId);
					gridViewComponent.ReportViewer.ReportViewMode = ReportViewMode.Grid;
					// The first argument is 0 before any row is selected and 1 after the row with
					// id "1" is selected, so the style is checked both without and with a
					// selection.
					gridViewComponent.ReportViewer.GridView.HasSelectedRowIndicatorType(0, SelectedRowsStyle.Background);
					gridViewComponent.ReportViewer.GridView.SelectRowById("1");
					// The Background, None, Border and Underline blocks differ only in the enum
					// value, so the same id "1" is selected after each reload.
					gridViewComponent.ReportViewer.GridView.HasSelectedRowIndicatorType(1, SelectedRowsStyle.Background);

					//VALIDATING NONE ON SELECTED ROW.
					preference.SelectedRowsStyle = SelectedRowsStyle.None;
					ModuleSettingsAccessor<TorveNor.Design.DesignerSettings>.SaveSettings();

					homePage = new HomePage(driver, folderId: folderID, pageName: pageName);
					homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(2));
					gridViewComponent = homePage.GetComponentByID<ReportViewerPart>(componentId);
					gridViewComponent.ReportViewer.ReportViewMode = ReportViewMode.Grid;
					gridViewComponent.ReportViewer.GridView.HasSelectedRowIndicatorType(0, SelectedRowsStyle.None);
					gridViewComponent.ReportViewer.GridView.SelectRowById("1");
					gridViewComponent.ReportViewer.GridView.HasSelectedRowIndicatorType(1, SelectedRowsStyle.None);

					//VALIDATING BORDER ON SELECTED ROW.
					preference.SelectedRowsStyle = SelectedRowsStyle.Border;
					ModuleSettingsAccessor<TorveNor.Design.DesignerSettings>.SaveSettings();

					homePage = new HomePage(driver, folderId: folderID, pageName: pageName);
					homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(2));
					gridViewComponent = homePage.GetComponentByID<ReportViewerPart>(componentId);
					gridViewComponent.ReportViewer.ReportViewMode = ReportViewMode.Grid;
					gridViewComponent.ReportViewer.GridView.HasSelectedRowIndicatorType(0, SelectedRowsStyle.Border);
					gridViewComponent.ReportViewer.GridView.SelectRowById("1");
					gridViewComponent.ReportViewer.GridView.HasSelectedRowIndicatorType(1, SelectedRowsStyle.Border);

					//VALIDATING UNDERLINE ON SELECTED ROW.
					preference.SelectedRowsStyle = SelectedRowsStyle.Underline;
					ModuleSettingsAccessor<TorveNor.Design.DesignerSettings>.SaveSettings();

					homePage = new HomePage(driver, folderId: folderID, pageName: pageName);
					homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(2));
					gridViewComponent = homePage.GetComponentByID<ReportViewerPart>(componentId);
					gridViewComponent.ReportViewer.ReportViewMode = ReportViewMode.Grid;
					gridViewComponent.ReportViewer.GridView.HasSelectedRowIndicatorType(0, SelectedRowsStyle.Underline);
					gridViewComponent.ReportViewer.GridView.SelectRowById("1");
					gridViewComponent.ReportViewer.GridView.HasSelectedRowIndicatorType(1, SelectedRowsStyle.Underline);

					// This runs on the grid loaded with the Underline style and expects every data
					// row to be 23 pixels high.
					gridViewComponent.ReportViewer.GridView.AssertAllRowsHeight(23);
					//VALIDATING ROW ICONS CIRCLE
					gridViewComponent.ReportViewer.GridView.CheckIconByIconType(rowNumber: "3", RowIconType.Circle
						, desc: "Fail : RVSP : Fourth row does not have Image icon even when it is set in studio setting.", iconColor: "rgba(0, 176, 80, 1)");

					//VALIDATING ROW ICONS GHOSTCIRCLE
					preference.GridIconType = GridIconType.GhostCircle;
					// Changing the icon type requires another save and reload, like the row-style
					// changes above; the Circle check just before it used the page loaded last.
					ModuleSettingsAccessor<TorveNor.Design.DesignerSettings>.SaveSettings();
					homePage = new HomePage(driver, folderId: folderID, pageName: pageName);
					homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(2));
					gridViewComponent = homePage.GetComponentByID<ReportViewerPart>(componentId);
					gridViewComponent.ReportViewer.ReportViewMode = ReportViewMode.Grid;
					// The expected icon colour is compared as the exact string given here, so its
					// format has to match what the check reads from the page.
					gridViewComponent.ReportViewer.GridView.CheckIconByIconType(rowNumber: "3", RowIconType.GhostCircle,
						desc: "Fail : RVSP : Fourth row does not have Ghost Circle icon even when it is set in studio setting.", iconColor: "rgba(0, 176, 80, 255)");

					//VALIDATING ROW ICONS NONE
					preference.GridIconType = GridIconType.None;
					ModuleSettingsAccessor<TorveNor.Design.DesignerSettings>.SaveSettings();
					homePage = new HomePage(driver, folderId: folderID, pageName: pageName);
					homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(2));
					gridViewComponent = homePage.GetComponentByID<ReportViewerPart>(componentId);
					gridViewComponent.ReportViewer.ReportViewMode = ReportViewMode.Grid;
					// With the icon type set to None, the row's icon is expected to be of type
					// `RowIconType.Image`, and no colour is given.
					gridViewComponent.ReportViewer.GridView.CheckIconByIconType(rowNumber: "3", RowIconType.Image,
						desc: "Fail : RVSP : Fourth row does not have Image icon even when it is set in studio setting.");

					//VALIDATING GROUPING OPERATION AND GROUP HEADER
					const string columnNameToDoGrouping = "Last Name";
					// Grouping is applied to the page loaded with icon type None, on the same
					// column that the header style checks named.
					gridViewComponent.ReportViewer.GridView.AddGrouping(columnNameToDoGrouping);
					FrameworkUnitTestAssertion.Assert(gridViewComponent.ReportViewer.GridView.HasGroupingByColumn(columnNameToDoGrouping)
						, $"Fail : RVSP : After Grouping, Group icon on '{columnNameToDoGrouping}' column has to be visible, But it is invisible here");

					//VALIDATING SUBTOTAL COUNT AND ITS SUMMARY, IT SHOULD BE AS REPORT LINE BELOW  => FORMULA AS NAME=TOTAL_ROWS_COUNT
					var subTotalValues = new string[] { "No. of Person : 1", "No. of Person : 1", "No. of Person : 2", "No. of Person : 1" };
					// The four subtotals are checked in group order: 1 + 1 + 2 + 1 = 5 rows in
					// all.
					gridViewComponent.ReportViewer.GridView.AssertGroupingRowsSubTotal(subTotalValues, "Fail : RVSP : SubTotal does not have expected value of count");
					// The summary text expects the total of those subtotals, 5; the second
					// argument, 10, is passed to `SummaryOfSubTotal` along with the text.
					FrameworkUnitTestAssertion.Assert(gridViewComponent.ReportViewer.GridView.SummaryOfSubTotal("No. of Person :5", 10)
						, "Fail : RVSP : SubTotal summary does not have expected value of count");

					// Group header rows are expected to be 22 pixels high, one less than the 23
					// expected for data rows above.
					gridViewComponent.ReportViewer.GridView.AssertAllGroupHeadersHeight(22);
				}
				finally
				{
					// All three captured values are written back and saved in a single call, so
					// later tests using this user's settings start from the values they had
					// before.
					preference.ShowSelectedRowIndicator = previousShowSelectedRowIndicatorPreference;
					preference.GridIconType = previousGridIconPreference;
					preference.SelectedRowsStyle = previousSelectedRowsStylePreference;
					ModuleSettingsAccessor<TorveNor.Design.DesignerSettings>.SaveSettings();

					// The grouping added above is a runtime change to the report; this call checks
					// the header dialog and resets it on the last loaded part so later tests do
					// not find it grouped.
					gridViewComponent.ReportViewer.ReportHeader.CheckReportHeaderDialogAndReset();
				}
			});
		}

		/// <summary>
		/// Two report viewer parts on one page go through the same steps: check the defaults, group
		/// and filter, reset, check that the defaults are back, then refresh the portal and check
		/// that the grouping is not restored.
		/// </summary>
		[Test]
		public void LoadReportAfterReset()
		{
			const string firstNameColumnName = "First Name";
			const string lastNameColumnName = "Last Name";
			const string ageColumnName = "Age (add_field_by_value)";
			const string isMarriedColumnName = "Is Married (yes_no_inline_field)";

			// The page is loaded once, and both parts are looked up from the same `homePage`.
			WebTestRunner.RunTest(test: driver =>
			{
				//RESET FROM VIA NAVIGTAION BAR WHEN THE LOADED REPORT VIEW STATE HAS BEEN CHANGED.
				HomePage homePage = new HomePage(driver, folderId: "d14e2793-3f1a-11e8-9bd3-902b34bb47a3", pageName: "RunTimeFilterOnColumnsAndCalculatedColumns");
				homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));
				const string runTimeFilteringOnColumnsId = "82bfa49a-6bf8-4dab-98a3-7d5a1d27f5ef";
				// Each part is set to Grid mode right after it is looked up, because the grid
				// assertions need that view.
				var runTimeFilteringOnColumns = homePage.GetComponentByID<ReportViewerPart>(runTimeFilteringOnColumnsId);
				runTimeFilteringOnColumns.ReportViewer.ReportViewMode = ReportViewMode.Grid;

				// The second part's id is kept as a constant because the part is looked up again
				// after every reset, after every refresh and in `finally`.
				const string runTimeFilteringOnCalculatedColumnsId = "f8f773bd-a5a3-4519-a922-b8ca2266417e";
				var runTimeFilteringOnCalculatedColumns = homePage.GetComponentByID<ReportViewerPart>(runTimeFilteringOnCalculatedColumnsId);
				runTimeFilteringOnCalculatedColumns.ReportViewer.ReportViewMode = ReportViewMode.Grid;

				try
				{
					FrameworkUnitTestAssertion.Assert(runTimeFilteringOnColumns.ReportViewer.IsReportViewerPartLoaded()
						, "Report viewer with column and calculated column Page not loaded");

					FrameworkUnitTestAssertion.Assert(runTimeFilteringOnColumns.ReportViewer.GridView.IsViewLoaded(), "Report Viewer not loaded with Grid View");

					// Both default checks are needed: later steps compare against a grid with no
					// grouping and no filter.
					FrameworkUnitTestAssertion.Assert(!runTimeFilteringOnColumns.ReportViewer.GridView.CheckAnyGroupingRowPresent()
						, "Fail : RVSP : No grouping is applied by default, But still it is showing some grouping on report viewer part.");
					FrameworkUnitTestAssertion.Assert(!runTimeFilteringOnColumns.ReportViewer.GridView.CheckAnyFilterPresent()
						, "Fail: RVSP : It is expected that no filtering is present on report viewer but it has some filtering.");

					// After grouping by first name, the data rows are expected to collapse under
					// one group row for each of the four names listed below.
					runTimeFilteringOnColumns.ReportViewer.GridView.AddGrouping(firstNameColumnName);
					FrameworkUnitTestAssertion.Assert(runTimeFilteringOnColumns.ReportViewer.GridView.HasGroupingByColumn(firstNameColumnName)
						, $"Fail : RVSP : After Grouping, Group icon on '{firstNameColumnName}' column has to be visible, But it is invisible here");

					//VALIDATING AFTER GROUPING HAS BEEN DONE, THE MAIN ROWS GETS COLLAPSED AND GROUP ROW IS SHOWN.
					GroupRow[] nameGroupings = { new GroupRow(group: "Alden"), new GroupRow(group: "Bexley"), new GroupRow(group: "Corwin"), new GroupRow(group: "Dorian") };

					// The group rows are compared in this order as the expected hierarchy.
					FrameworkUnitTestAssertion.Assert(runTimeFilteringOnColumns.ReportViewer.GridView.HasGroupingRowsPresentInHierarchical(nameGroupings)
						, $"Fail : RVSP : After performing grouping on '{firstNameColumnName}' column, Grouping rows data not matching with expected values");

					runTimeFilteringOnColumns.ReportViewer.GridView.DoColumnFiltering(isMarriedColumnName, "Yes");
					// Filtering the yes/no column for "Yes" leaves 2 rows; the wait allows up to
					// five seconds for the grid to update.
					FrameworkUnitTestAssertion.Assert(runTimeFilteringOnColumns.ReportViewer.GridView.MatchDataRowsCountWithWait(2, waitUpto: TimeSpan.FromSeconds(5))
						, $"Fail: RVSP : After column filtering on 'Is Married (yes_no_inline_field)' column, expected total row count does not match. Expected: '2' and actual: '{runTimeFilteringOnColumns.ReportViewer.GridView.GetDataRowsCount()}'");

					// Reset is reached through the grid filter utility in the report header, then
					// the page spinner is waited on before the grid is read again.
					runTimeFilteringOnColumns.ReportViewer.ReportHeader.ClickOnGridFilter().Reset();
					homePage.WaitUntilSpinnerGone();

					// The part is looked up again after the reset, so the checks that follow run
					// on the grid as drawn after it.
					runTimeFilteringOnColumns = homePage.GetComponentByID<ReportViewerPart>(runTimeFilteringOnColumnsId);
					runTimeFilteringOnColumns.ReportViewer.ReportViewMode = ReportViewMode.Grid;
					FrameworkUnitTestAssertion.Assert(runTimeFilteringOnColumns.ReportViewer.IsReportViewerPartLoaded()
						, "Report viewer with column and calculated column Page not loaded");

					FrameworkUnitTestAssertion.Assert(runTimeFilteringOnColumns.ReportViewer.GridView.IsViewLoaded(), "Report View not loaded with Grid View");

					// Before grouping and filtering the grid had 5 rows; the reset must bring back
					// all 5, remove the grouping and remove the filter.
					FrameworkUnitTestAssertion.Assert(runTimeFilteringOnColumns.ReportViewer.GridView.MatchDataRowsCountWithWait(5, waitUpto: TimeSpan.FromSeconds(4))
						, $"Fail: RVSP : Data row count does not match when reseting after grouping and column filtering. Expected: '5' and Acutal: {runTimeFilteringOnColumns.ReportViewer.GridView.GetDataRowsCount()}");

					FrameworkUnitTestAssertion.Assert(!runTimeFilteringOnColumns.ReportViewer.GridView.CheckAnyGroupingRowPresent()
						, $"Fail : RVSP : Grouping is expected to be gone when clicked on the reset icon, But still it is showing some grouping on report viewer part.");
					FrameworkUnitTestAssertion.Assert(!runTimeFilteringOnColumns.ReportViewer.GridView.CheckAnyFilterPresent()
						, "Fail: RVSP : It is expected that no filtering is present on report viewer after clicking on reset icon but it has some filtering.");

					/* VALIDATING RESET VIA NAVIGATION BAR REFRESH 
					 * RUNTIME FILTERING AND GROUPING OPERATION ARE NOT MEMORIZED 
					 * DONE BY THIS VALIDATION BLOCK
					 */
					homePage.TopBar.NavigationBar.RefreshPage();
					// After the navigation bar refresh, the part is looked up again and set back
					// to Grid mode before any assertion.
					homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));

					runTimeFilteringOnColumns = homePage.GetComponentByID<ReportViewerPart>(runTimeFilteringOnColumnsId);
					runTimeFilteringOnColumns.ReportViewer.ReportViewMode = ReportViewMode.Grid;
					homePage.WaitUntilSpinnerGone();
					FrameworkUnitTestAssertion.Assert(runTimeFilteringOnColumns.ReportViewer.IsReportViewerPartLoaded()
						, "Report viewer with column and calculated column Page not loaded");

					FrameworkUnitTestAssertion.Assert(runTimeFilteringOnColumns.ReportViewer.GridView.IsViewLoaded(), "Report View not loaded with Grid View");

					// Searching for one known first name must give 1 row, and no group rows may
					// appear: the earlier grouping must not come back after reset and refresh.
					runTimeFilteringOnColumns.ReportViewer.ReportHeader.SearchAndEnter("Corwin");
					runTimeFilteringOnColumns.ReportViewer.WaitUntilSpinnerGone();
					FrameworkUnitTestAssertion.Assert(runTimeFilteringOnColumns.ReportViewer.GridView.MatchDataRowsCountWithWait(1, waitUpto: TimeSpan.FromSeconds(4))
						, $"Fail: RVSP : Data row count does not match when searching valid value. Expected: '1' and Acutal: {runTimeFilteringOnColumns.ReportViewer.GridView.GetDataRowsCount()}");

					// The column filter was already cleared by the reset, so this step only checks
					// that the grouping does not come back.
					FrameworkUnitTestAssertion.Assert(!runTimeFilteringOnColumns.ReportViewer.GridView.CheckAnyGroupingRowPresent()
						, "Fail : RVSP : Grouping done on column gets back after resetting and portal refresh");

					//ON SECOND COMPONENT. RESET MUST BE ACHIEVED VIA GRID UTILITY.
					runTimeFilteringOnCalculatedColumns = homePage.GetComponentByID<ReportViewerPart>(runTimeFilteringOnCalculatedColumnsId);
					// The second part holds calculated columns. Its reset goes through the grid
					// filter utility after a property-grid filter, not after a column filter.
					runTimeFilteringOnCalculatedColumns.ReportViewer.ReportViewMode = ReportViewMode.Grid;
					FrameworkUnitTestAssertion.Assert(runTimeFilteringOnCalculatedColumns.ReportViewer.IsReportViewerPartLoaded()
						, "Report viewer with column and calculated column Page not loaded");

					FrameworkUnitTestAssertion.Assert(runTimeFilteringOnCalculatedColumns.ReportViewer.GridView.IsViewLoaded(), "Report Viewer not loaded with Grid View");

					FrameworkUnitTestAssertion.Assert(!runTimeFilteringOnCalculatedColumns.ReportViewer.GridView.CheckAnyGroupingRowPresent()
						, "Fail : RVSP : No grouping is applied by default, But still it is showing some grouping on report viewer part.");
					// The same 5-row default is expected here as for the first part.
					FrameworkUnitTestAssertion.Assert(runTimeFilteringOnCalculatedColumns.ReportViewer.GridView.MatchDataRowsCountWithWait(5, waitUpto: TimeSpan.FromSeconds(5))
						, $"Fail: RVSP : Report row count does not match. Expected: '5' and actual: '{runTimeFilteringOnCalculatedColumns.ReportViewer.GridView.GetDataRowsCount()}'");

					// Grouping uses the full column title, but the group check below passes only
					// the text inside its parentheses.
					runTimeFilteringOnCalculatedColumns.ReportViewer.GridView.AddGrouping(ageColumnName);
					// For a calculated column, `HasGroupingByColumn` receives the name inside the
					// parentheses of the title used to add the grouping.
					FrameworkUnitTestAssertion.Assert(runTimeFilteringOnCalculatedColumns.ReportViewer.GridView.HasGroupingByColumn("add_field_by_value")
						, $"Fail : RVSP : After Grouping, Group icon on 'Age (add_field_by_value)' calculated column has to be visible, But it is invisible here");

					// The 5 rows fall into four age groups at level 0, checked in the order given,
					// with up to four seconds of waiting.
					FrameworkUnitTestAssertion.Assert(runTimeFilteringOnCalculatedColumns.ReportViewer.GridView.HasGroupingRowsPresentByLevelByWait(0, new string[] { "22", "25", "27", "30" }, waitUpto: TimeSpan.FromSeconds(4))
						, $"Fail : RVSP : After performing grouping on 'Age (add_field_by_value)' calculated column, Grouping rows data not matching with expected values");

					var gridFilterUtility = runTimeFilteringOnCalculatedColumns.ReportViewer.ReportHeader.ClickOnGridFilter();

					// The editor is looked up by its data label in the filter utility's property
					// grid, so this label must match the one shown in the filter panel.
					StringEditor lastNameEditor = gridFilterUtility.PropertyGrid.GetEditorByDataLabel<StringEditor>("Last Name Contains");
					lastNameEditor.Clear();
					// The editor is cleared first, so the new text replaces any value already
					// there and is not added to it.
					lastNameEditor.Text = "Ellery";
					gridFilterUtility.Apply();
					// Applying the "contains" filter on last name is expected to leave exactly 1
					// of the 5 rows.
					FrameworkUnitTestAssertion.Assert(runTimeFilteringOnCalculatedColumns.ReportViewer.GridView.MatchDataRowsCountWithWait(1, waitUpto: TimeSpan.FromSeconds(5))
						, $"Fail: RVSP : After run time filtering on '{lastNameColumnName}' column, expected total row count does not match. Expected: '1' and actual: '{runTimeFilteringOnCalculatedColumns.ReportViewer.GridView.GetDataRowsCount()}'");

					// A second `ClickOnGridFilter` call is used for the reset; it does not reuse
					// `gridFilterUtility` from the apply step.
					runTimeFilteringOnCalculatedColumns.ReportViewer.ReportHeader.ClickOnGridFilter().Reset();
					homePage.WaitUntilSpinnerGone();
					runTimeFilteringOnCalculatedColumns = homePage.GetComponentByID<ReportViewerPart>(runTimeFilteringOnCalculatedColumnsId);
					runTimeFilteringOnCalculatedColumns.ReportViewer.ReportViewMode = ReportViewMode.Grid;
					FrameworkUnitTestAssertion.Assert(runTimeFilteringOnCalculatedColumns.ReportViewer.IsReportViewerPartLoaded()
						, "Report viewer with column and calculated column Page not loaded");

					FrameworkUnitTestAssertion.Assert(runTimeFilteringOnCalculatedColumns.ReportViewer.GridView.IsViewLoaded(), "Report View not loaded with Grid View");

					// After the reset all 5 rows must return and the age grouping must be gone.
					FrameworkUnitTestAssertion.Assert(runTimeFilteringOnCalculatedColumns.ReportViewer.GridView.MatchDataRowsCountWithWait(5, waitUpto: TimeSpan.FromSeconds(4))
						, $"Fail: RVSP : Data row count does not match when reseting after grouping and run time filtering. Expected: '5' and Acutal: {runTimeFilteringOnCalculatedColumns.ReportViewer.GridView.GetDataRowsCount()}");

					FrameworkUnitTestAssertion.Assert(!runTimeFilteringOnCalculatedColumns.ReportViewer.GridView.CheckAnyGroupingRowPresent()
						, $"Fail : RVSP : Grouping is expected to be gone when clicked on the reset icon, But still it is showing some grouping on report viewer part.");

					/* VALIDATING RESET VIA NAVIGATION BAR REFRESH 
					 * RUNTIME FILTERING AND GROUPING OPERATION ARE NOT MEMORIZED 
					 * DONE BY THIS VALIDATION BLOCK
					 */
					homePage.TopBar.NavigationBar.RefreshPage();
					// After the refresh, the same wait-and-look-up order is used as for the first
					// part.
					homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));
					runTimeFilteringOnCalculatedColumns = homePage.GetComponentByID<ReportViewerPart>(runTimeFilteringOnCalculatedColumnsId);
					runTimeFilteringOnCalculatedColumns.ReportViewer.ReportViewMode = ReportViewMode.Grid;
					homePage.WaitUntilSpinnerGone();
					FrameworkUnitTestAssertion.Assert(runTimeFilteringOnCalculatedColumns.ReportViewer.IsReportViewerPartLoaded()
						, "Report viewer with column and calculated column Page not loaded");

					FrameworkUnitTestAssertion.Assert(runTimeFilteringOnCalculatedColumns.ReportViewer.GridView.IsViewLoaded(), "Report View not loaded with Grid View");

					// Searching for one known last name must give exactly 2 rows and no group
					// rows, so neither the grouping nor the property-grid filter came back.
					runTimeFilteringOnCalculatedColumns.ReportViewer.ReportHeader.SearchAndEnter("Bexley");
					runTimeFilteringOnCalculatedColumns.ReportViewer.WaitUntilSpinnerGone();
					FrameworkUnitTestAssertion.Assert(runTimeFilteringOnCalculatedColumns.ReportViewer.GridView.MatchDataRowsCountWithWait(2, waitUpto: TimeSpan.FromSeconds(4))
						, $"Fail: RVSP : Data row count does not match when searching valid value. Expected: '2' and Acutal: {runTimeFilteringOnCalculatedColumns.ReportViewer.GridView.GetDataRowsCount()}");

					FrameworkUnitTestAssertion.Assert(runTimeFilteringOnCalculatedColumns.ReportViewer.GridView.MatchDataRowsCountWithWait(2, waitUpto: TimeSpan.FromSeconds(4))
						, $"Fail: RVSP : Run time filtering done on column gets back after resetting and portal refresh. Expected: '2' and Acutal: {runTimeFilteringOnCalculatedColumns.ReportViewer.GridView.GetDataRowsCount()}");

					FrameworkUnitTestAssertion.Assert(!runTimeFilteringOnCalculatedColumns.ReportViewer.GridView.CheckAnyGroupingRowPresent()
						, "Fail : RVSP : Grouping done on column gets back after resetting and portal refresh");

				}
				finally
				{
					// Both parts are looked up again, because the page may have been reset or
					// refreshed since the last lookup. Each is put in Grid mode before its header
					// is reset.
					runTimeFilteringOnColumns = homePage.GetComponentByID<ReportViewerPart>(runTimeFilteringOnColumnsId);
					runTimeFilteringOnColumns.ReportViewer.ReportViewMode = ReportViewMode.Grid;

					runTimeFilteringOnCalculatedColumns = homePage.GetComponentByID<ReportViewerPart>(runTimeFilteringOnCalculatedColumnsId);
					runTimeFilteringOnCalculatedColumns.ReportViewer.ReportViewMode = ReportViewMode.Grid;

					// Each part gets its own reset, so grouping or filters left by a failed
					// assertion do not carry over to other tests.
					runTimeFilteringOnColumns.ReportViewer.ReportHeader.CheckReportHeaderDialogAndReset();
					runTimeFilteringOnCalculatedColumns.ReportViewer.ReportHeader.CheckReportHeaderDialogAndReset();
				}
			});
		}

		/// <summary>
		/// The test checks only the title of one column, shown to a user signed in with another
		/// account.
		/// </summary>
		[Test]
		public void TranslationTest()
		{
			// Arrange

			WebTestRunner.RunTest(test: driver =>
			{
				const string pageName = "BasicGridViewTestPage";
				// Passing `username` and `password` signs in as that account in place of the
				// default one; the folder comes from the class constant `GRID_VIEW_FOLDER_ID`.
				HomePage homePage = new HomePage(driver, folderId: GRID_VIEW_FOLDER_ID, pageName: pageName, username: "TRANSLATION ACCOUNT", password: "PASSWORD_PLACEHOLDER");
				homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));
				const string componentId = "f82b7275-9285-41a6-96e2-7877b6d98994";
				var gridViewComponent = homePage.GetComponentByID<ReportViewerPart>(componentId);
				// The title check takes the expected English title and the expected translated
				// title, each with position 2.
				gridViewComponent.ReportViewer.ReportViewMode = ReportViewMode.Grid;

				// Act & Assert
				gridViewComponent.ReportViewer.GridView.AssertColumnTitle("Email Address", 2, "Adres elektronnoy pochty", 2);
			});
		}
	}
}
