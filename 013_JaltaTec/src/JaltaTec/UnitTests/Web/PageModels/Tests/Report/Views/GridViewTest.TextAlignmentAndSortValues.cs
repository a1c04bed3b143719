/*
 * UI tests that drive report viewers through a Selenium driver and check grid-view behaviour. Each
 * test runs inside WebTestRunner.RunTest, opens a HomePage in GRID_VIEW_FOLDER_ID, finds a
 * ReportViewerPart by component id, switches it to Grid mode and then asserts on the rendered
 * grid. The column tests edit one column through the property-grid dialog, apply the change and
 * read the refreshed grid back. The sort tests share TestSpecificSortValues and run the same
 * expectations against two reports. The settings tests change persisted designer settings and
 * restore the saved values in a finally block.
 */
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors;
using JaltaTec.UnitTests.Web.PageModels.Report;
using JaltaTec.UnitTests.Web.PageModels.Report.Views;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.Portal;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.FrameworkUnitTests;
using TorveNor.Design;
using System;
using System.Linq;
using Welnotec.Components;
using OpenQA.Selenium;
using JaltaTec.UnitTests.Web.PageModels;
using NUnit.Framework;
using TorveNor.Design.Properties;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Report.Views
{
    public partial class GridViewTest : BaseUnitTest
    {
		/// <summary>
		/// Sets the Alignment of the "Last Name" column three times in a row, to Center, then Left,
		/// then Right, and checks the grid after each change. Going from one non-default value to
		/// another shows that each edit is actually applied.
		/// </summary>
		[TestAttribute]
		public void ColumnTextAlignmentEditColumnTest()
		{
			string componentId = "76877560-f93a-4b22-ac8a-b260e287e131";
			string pageName = "ColumnPropertyEditPage";
			// RunTest passes the driver into this lambda, and every page, part and dialog below is
			// built from it.
			WebTestRunner.RunTest(driver =>
			{
				HomePage page = new HomePage(driver, GRID_VIEW_FOLDER_ID, pageName);
				page.WaitForPortalSpinner();
				var report = page.GetComponentByID<ReportViewerPart>(componentId);
				// Grid mode is set before any GridView query, because the asserts below read the
				// grid rendering of the report.
				report.ReportViewer.ReportViewMode = ReportViewMode.Grid;
				FrameworkUnitTestAssertion.Assert(report.ReportViewer.GridView.IsViewLoaded(), "Fail: Grid view is not loaded on the report viewer.");
				// The spinner wait comes before the try block, so a load failure surfaces here and
				// the finally reset runs only after the report was found.
				report.ReportViewer.WaitUntilSpinnerGone();
				try
				{
					// Any open notification is checked and closed before the first interaction
					// with the column header.
					page.CheckAndCloseNotification(5);
					string editColumn = "Last Name";
					// The name and index pair ("Last Name", 0) picks the column, and the same pair
					// is used by every later call in this test.
					FrameworkUnitTestAssertion.Assert(report.ReportViewer.GridView.HasColumnActionPresent(editColumn, 0, GridViewAction.editColumn), $"Fail : RVSP : No edit action icon found on '{editColumn}' Column.");
					report.ReportViewer.GridView.OpenColumnPropertiesEditor(editColumn);
					// The dialog is matched by its title, which is "Edit " plus the column name,
					// so here it is "Edit Last Name".
					var dialog = new PropertyGridDialog(page, "Edit " + editColumn, true, true);
					dialog.IsColumnPropertyEditorDialog = true;
					// The advanced toggle is switched on, then the spinner wait runs, and only
					// then is the Alignment editor looked up. Each of the three rounds keeps this
					// order.
					var advanceProperties = dialog.PropertyGrid.GetEditorByDataLabel<BoolEditor>("Show Advanced Properties");
					advanceProperties.Value = true;
					dialog.WaitUntilSpinnerGone();
					var alignEditor = dialog.PropertyGrid.GetEditorByDataLabel<ComboEditor>("Alignment");
					alignEditor.ClickOnDropDownButton();
					alignEditor.SelectItem("Center");
					dialog.SubmitValueOnPropertyGrid();
					// After the changes are applied, the report is looked up again by componentId
					// and Grid mode is set again. The assertion therefore works on the viewer as
					// it stands after the change, not on the handle obtained before it.
					report.ReportViewer.GridView.ApplyCurrentGridFilterLayerChanges();

					report = page.GetComponentByID<ReportViewerPart>(componentId);
					report.ReportViewer.ReportViewMode = ReportViewMode.Grid;
					report.ReportViewer.GridView.AssertColumnTextAllignment(editColumn, 0, LabelAlignment.Center, $"Fail : RVSP : '{editColumn}' column text is not aligned to CENTER, even when it is formatted to align center from edit column properties at run time");

					// Second round, identical apart from the chosen item: the column moves from
					// Center to Left.
					report.ReportViewer.GridView.OpenColumnPropertiesEditor(editColumn);
					dialog = new PropertyGridDialog(page, "Edit " + editColumn, true, true);
					dialog.IsColumnPropertyEditorDialog = true;
					advanceProperties = dialog.PropertyGrid.GetEditorByDataLabel<BoolEditor>("Show Advanced Properties");
					advanceProperties.Value = true;
					dialog.WaitUntilSpinnerGone();
					alignEditor = dialog.PropertyGrid.GetEditorByDataLabel<ComboEditor>("Alignment");
					alignEditor.ClickOnDropDownButton();
					alignEditor.SelectItem("Left");
					dialog.SubmitValueOnPropertyGrid();
					report.ReportViewer.GridView.ApplyCurrentGridFilterLayerChanges();

					report = page.GetComponentByID<ReportViewerPart>(componentId);
					report.ReportViewer.ReportViewMode = ReportViewMode.Grid;
					report.ReportViewer.GridView.AssertColumnTextAllignment(editColumn, 0, LabelAlignment.Left, $"Fail : RVSP : '{editColumn}' column text is not aligned to LEFT, even when it is formatted to align left from edit column properties at run time");

					// Third round: the column moves from Left to Right.
					report.ReportViewer.GridView.OpenColumnPropertiesEditor(editColumn);
					dialog = new PropertyGridDialog(page, "Edit " + editColumn, true, true);
					dialog.IsColumnPropertyEditorDialog = true;
					advanceProperties = dialog.PropertyGrid.GetEditorByDataLabel<BoolEditor>("Show Advanced Properties");
					advanceProperties.Value = true;
					dialog.WaitUntilSpinnerGone();
					alignEditor = dialog.PropertyGrid.GetEditorByDataLabel<ComboEditor>("Alignment");
					alignEditor.ClickOnDropDownButton();
					alignEditor.SelectItem("Right");
					dialog.SubmitValueOnPropertyGrid();
					report.ReportViewer.GridView.ApplyCurrentGridFilterLayerChanges();

					report = page.GetComponentByID<ReportViewerPart>(componentId);
					report.ReportViewer.ReportViewMode = ReportViewMode.Grid;
					report.ReportViewer.GridView.AssertColumnTextAllignment(editColumn, 0, LabelAlignment.Right, $"Fail : RVSP : '{editColumn}' column text is not aligned to RIGHT, even when it is formatted to align right from edit column properties at run time");
				}
				finally
				{
					// Runs even when an assertion throws, so the report header dialog is checked
					// and reset before the next test uses this page.
					report.ReportViewer.ReportHeader.CheckReportHeaderDialogAndReset();
				}
			});
		}

		/// <summary>
		/// Toggles the "Wrapping" property of "Last Name" between Wrap and NoWrap and checks the
		/// rendered grid after each change. Unlike the alignment test, it does not close
		/// notifications first, and it waits for the spinner after choosing the item rather than
		/// before looking up the editor.
		/// </summary>
		[TestAttribute]
		public void ColumnTextWrapEditColumnTest()
		{
			string componentId = "76877560-f93a-4b22-ac8a-b260e287e131";
			string pageName = "ColumnPropertyEditPage";
			WebTestRunner.RunTest(driver =>
			{
				HomePage page = new HomePage(driver, GRID_VIEW_FOLDER_ID, pageName);
				// This is the overload with an explicit wait span, here two seconds.
				page.WaitForPortalSpinner(TimeSpan.FromSeconds(2));
				var report = page.GetComponentByID<ReportViewerPart>(componentId);
				report.ReportViewer.ReportViewMode = ReportViewMode.Grid;
				try
				{
					string editColumn = "Last Name";
					FrameworkUnitTestAssertion.Assert(report.ReportViewer.GridView.HasColumnActionPresent(editColumn, 0, GridViewAction.editColumn), $"Fail : RVSP : No edit action icon found on '{editColumn}' Column.");
					report.ReportViewer.GridView.OpenColumnPropertiesEditor(editColumn);
					var dialog = new PropertyGridDialog(page, "Edit " + editColumn, true, true);
					dialog.IsColumnPropertyEditorDialog = true;
					var advanceProperties = dialog.PropertyGrid.GetEditorByDataLabel<BoolEditor>("Show Advanced Properties");
					advanceProperties.Value = true;
					// The Wrapping editor is fetched right after the advanced toggle, with no
					// spinner wait in between.
					var wrapEditor = dialog.PropertyGrid.GetEditorByDataLabel<ComboEditor>("Wrapping");
					wrapEditor.ClickOnDropDownButton();
					wrapEditor.SelectItem("Wrap");
					dialog.WaitUntilSpinnerGone();
					dialog.SubmitValueOnPropertyGrid();
					report.ReportViewer.GridView.ApplyCurrentGridFilterLayerChanges();

					report = page.GetComponentByID<ReportViewerPart>(componentId);
					report.ReportViewer.ReportViewMode = ReportViewMode.Grid;
					// The expected strings map the Wrap setting to "normal" and, further down, the
					// NoWrap setting to "nowrap". The "1" and the index 0 are passed through as
					// given.
					report.ReportViewer.GridView.AssertColumnTextWrapping("1", editColumn, 0, "normal", $"Fail : RVSP : '{editColumn}' column text is not Wrapped, even when it is set to wrap in edit column properties");

					report.ReportViewer.GridView.OpenColumnPropertiesEditor(editColumn);
					dialog = new PropertyGridDialog(page, "Edit " + editColumn, true, true);
					dialog.IsColumnPropertyEditorDialog = true;
					advanceProperties = dialog.PropertyGrid.GetEditorByDataLabel<BoolEditor>("Show Advanced Properties");
					advanceProperties.Value = true;
					wrapEditor = dialog.PropertyGrid.GetEditorByDataLabel<ComboEditor>("Wrapping");
					wrapEditor.ClickOnDropDownButton();
					// In this second round no spinner wait comes between the selection and the
					// submit.
					wrapEditor.SelectItem("NoWrap");
					dialog.SubmitValueOnPropertyGrid();
					report.ReportViewer.GridView.ApplyCurrentGridFilterLayerChanges();

					report = page.GetComponentByID<ReportViewerPart>(componentId);
					report.ReportViewer.ReportViewMode = ReportViewMode.Grid;
					report.ReportViewer.GridView.AssertColumnTextWrapping("1", editColumn, 0, "nowrap", $"Fail : RVSP : '{editColumn}' column text is Wrapped, even when it is set to no-wrap in edit column properties");
				}
				finally
				{
					report.ReportViewer.ReportHeader.CheckReportHeaderDialogAndReset();
				}
			});
		}

		/// <summary>
		/// Checks specific sort values on two reports placed on the same page, one backed by
		/// user-defined types and one by a CSV/Excel data source. Both reports have the same rows,
		/// so they share one set of expected values. On the CSV report the column names have no
		/// space and the trailing true flag is passed.
		/// </summary>
		[Test]
		public void SpecificSortValuesForSingleLevel()
		{
			WebTestRunner.RunTest(driver =>
			{
                HomePage page = new HomePage(driver, GRID_VIEW_FOLDER_ID, "SpecificSortValueAtSingleLevelSorting");
                // A five-second wait here, because two report parts must load on this page.
                page.WaitForPortalSpinner(TimeSpan.FromSeconds(5));
				var userDefinedTypeReport = page.GetComponentByID<ReportViewerPart>("bdff651f-bb51-422c-808e-c9fd57dec4d7");
				userDefinedTypeReport.ReportViewer.ReportViewMode = ReportViewMode.Grid;
				userDefinedTypeReport.ReportViewer.WaitUntilSpinnerGone();
				var csvDatesourceReport = page.GetComponentByID<ReportViewerPart>("6065e451-7dd3-415c-9142-5c97a6e6e9ef");
				csvDatesourceReport.ReportViewer.ReportViewMode = ReportViewMode.Grid;
				csvDatesourceReport.ReportViewer.WaitUntilSpinnerGone();
				try
				{
					// The expected group headers are in a fixed order that is not alphabetical:
					// Arlo, Abel, Mira, Silas. The five rows give only four groups, because two
					// rows share the first value.
					GroupRow[] firstNameColumnValueAfterGroupingAndAscendingSort = {new GroupRow("Arlo"), new GroupRow("Abel"), new GroupRow("Mira"), new GroupRow("Silas") };
                    // After sorting descending, the flat column read-back has five entries again,
                    // one per row: the shared value appears twice, followed by the rest in reverse
                    // group order.
                    string[] firstNameColumnValueAfterGroupingAndDescendingSort = { "Arlo", "Arlo", "Silas", "Mira", "Abel" };

                    // Checks the starting row order before any grouping, five rows for First Name
                    // at index 0 and Last Name at index 1. The trailing 10 is passed through
                    // unchanged.
                    userDefinedTypeReport.ReportViewer.GridView.AssertColumnValues("First Name", 0, new string[] { "Arlo", "Arlo", "Mira", "Silas", "Abel" },
						"Fail : Column 'First Name' values not matching when providing specific sort values on multiple column when report using data source as 'User Defined Types'", 10);
					userDefinedTypeReport.ReportViewer.GridView.AssertColumnValues("Last Name", 1, new string[] { "Rowe", "Marsh", "Moss", "Kent", "Marsh" },
						"Fail : Column 'Last Name' values not matching when providing specific sort values on multiple column when report using data source as 'User Defined Types'", 10);
					// The shared helper then groups and sorts the first-name column of this
					// report.
					TestSpecificSortValues(userDefinedTypeReport, "First Name", "Last Name", 
						firstNameColumnValueAfterGroupingAndAscendingSort, firstNameColumnValueAfterGroupingAndDescendingSort, "User Defined Types");

					// Same rows as the user-defined report, checked through the CSV column names
					// with the trailing true flag.
					csvDatesourceReport.ReportViewer.GridView.AssertColumnValues("FirstName", 0, new string[] { "Arlo", "Arlo", "Mira", "Silas", "Abel" },
						"Fail : Column 'FirstName' values not matching when providing specific sort values on multiple column when report using data source as 'CSV/Execl Data Source'", 10, true);
					csvDatesourceReport.ReportViewer.GridView.AssertColumnValues("LastName", 1, new string[] { "Rowe", "Marsh", "Moss", "Kent", "Marsh" },
						"Fail : Column 'LastName' values not matching when providing specific sort values on multiple column when report using data source as 'CSV/Execl Data Source'", 10, true);
					// The true argument here fills the helper's isFirstLetterCapital parameter,
					// which it passes on to its final AssertColumnValues call.
					TestSpecificSortValues(csvDatesourceReport, "FirstName", "LastName",
						firstNameColumnValueAfterGroupingAndAscendingSort, firstNameColumnValueAfterGroupingAndDescendingSort, 
						"CSV/Execl Data Source", true);
				}
				finally
				{
					// Both reports are reset in the finally block, so the page is returned to its
					// initial state whichever assertion failed.
					userDefinedTypeReport.ReportViewer.ReportHeader.CheckReportHeaderDialogAndReset();
					csvDatesourceReport.ReportViewer.ReportHeader.CheckReportHeaderDialogAndReset();
				}
            });
        }

        /// <summary>
        /// Same flow as the single-level test, but on the "SpecificSortValueAtMultiLevelSorting"
        /// page with different component ids and a different expected starting order.
        /// </summary>
        [Test]
        public void SpecificSortValuesForMultiLevel()
        {
            WebTestRunner.RunTest(driver =>
            {
                HomePage page = new HomePage(driver, GRID_VIEW_FOLDER_ID, "SpecificSortValueAtMultiLevelSorting");
                page.WaitForPortalSpinner(TimeSpan.FromSeconds(5));
                var userDefinedTypeReport = page.GetComponentByID<ReportViewerPart>("206507b4-2572-4e53-aa79-6db5a2d068d2");
                userDefinedTypeReport.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                userDefinedTypeReport.ReportViewer.WaitUntilSpinnerGone();
                var csvDatesourceReport = page.GetComponentByID<ReportViewerPart>("b37dc0d9-7068-4299-8dff-fbb2b1c63584");
                csvDatesourceReport.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                csvDatesourceReport.ReportViewer.WaitUntilSpinnerGone();
                try
                {
                    // The ascending group headers match the single-level case, even though the
                    // starting row order differs.
                    GroupRow[] firstNameColumnValueAfterGroupingAndAscendingSort = { new GroupRow("Arlo"), new GroupRow("Abel"), new GroupRow("Mira"), new GroupRow("Silas") };
                    // The descending read-back differs from the single-level case: after the
                    // shared value, the expected order is Abel, Silas, Mira.
                    string[] firstNameColumnValueAfterGroupingAndDescendingSort = { "Arlo", "Arlo", "Abel", "Silas", "Mira" };

                    // Here Abel comes third in the starting order, where in the single-level test
                    // it came last.
                    userDefinedTypeReport.ReportViewer.GridView.AssertColumnValues("First Name", 0, new string[] { "Arlo", "Arlo", "Abel", "Mira", "Silas" },
                        "Fail : Column 'First Name' values not matching when providing specific sort values on multiple column when report using data source as 'User Defined Types'", 10);
                    userDefinedTypeReport.ReportViewer.GridView.AssertColumnValues("Last Name", 1, new string[] { "Marsh", "Rowe", "Marsh", "Moss", "Kent" },
                        "Fail : Column 'Last Name' values not matching when providing specific sort values on multiple column when report using data source as 'User Defined Types'", 10);
                    TestSpecificSortValues(userDefinedTypeReport, "First Name", "Last Name",
						firstNameColumnValueAfterGroupingAndAscendingSort, firstNameColumnValueAfterGroupingAndDescendingSort, "User Defined Types");
					
					csvDatesourceReport.ReportViewer.GridView.AssertColumnValues("FirstName", 0, new string[] { "Arlo", "Arlo", "Abel", "Mira", "Silas" },
						"Fail : Column 'FirstName' values not matching when providing specific sort values on multiple column when report using data source as 'CSV/Execl Data Source'", 10, true);
					csvDatesourceReport.ReportViewer.GridView.AssertColumnValues("LastName", 1, new string[] { "Marsh", "Rowe", "Marsh", "Moss", "Kent" },
						"Fail : Column 'LastName' values not matching when providing specific sort values on multiple column when report using data source as 'CSV/Execl Data Source'", 10, true);
					TestSpecificSortValues(csvDatesourceReport, "FirstName", "LastName",
						firstNameColumnValueAfterGroupingAndAscendingSort, firstNameColumnValueAfterGroupingAndDescendingSort, 
						"CSV/Execl Data Source", true);
				}
				finally
				{
					userDefinedTypeReport.ReportViewer.ReportHeader.CheckReportHeaderDialogAndReset();
					csvDatesourceReport.ReportViewer.ReportHeader.CheckReportHeaderDialogAndReset();
				}
			});
		}

		/// <summary>
		/// Groups the given column, then checks in this order: the grouping icon, the hierarchical
		/// group rows (ascending), a descending sort through the grouping control, the sort order
		/// and finally the flat column values. The group rows are compared before sorting, so the
		/// ascending array must describe the grid as first grouped. The descending array is checked
		/// through AssertColumnValues at index 0, so it lists one entry per row, not one per group.
		/// </summary>
		static void TestSpecificSortValues(ReportViewerPart reportViewer, string FirstNameColumn, string LastNameColumn,
			GroupRow[] firstNameColumnValueAfterGroupingAndAscendingSort, string[] firstNameColumnValueAfterGroupingAndDescendingSort,
			string reportDataSource, bool isFirstLetterCapital = false)
		{
			reportViewer.ReportViewer.GridView.AddGrouping(FirstNameColumn);
			FrameworkUnitTestAssertion.Assert(reportViewer.ReportViewer.GridView.HasGroupingByColumn(FirstNameColumn), $"Fail : After Grouping, Group icon on '{FirstNameColumn}' column has to be visible, But it is invisible here");
			FrameworkUnitTestAssertion.Assert(reportViewer.ReportViewer.GridView.HasGroupingRowsPresentInHierarchical(firstNameColumnValueAfterGroupingAndAscendingSort), $"Fail : After grouping applied on '{FirstNameColumn}' column, Grouping rows text not matching with expected texts when sorting is ascending when report using data source as '{reportDataSource}'");
			// The true argument is passed to DoSortingByColumn unchanged. The failure message for
			// the next check refers to clicking the grouping icon.
			reportViewer.ReportViewer.GridView.DoSortingByColumn(FirstNameColumn,
					SortingOrder.Descending, true);
			FrameworkUnitTestAssertion.Assert(reportViewer.ReportViewer.GridView.CheckSortingOrder(FirstNameColumn, SortingOrder.Descending), $"Fail: '{FirstNameColumn}' Column of report is not sorted in Descending order, after clicking on grouping icon.");
			reportViewer.ReportViewer.GridView.AssertColumnValues(FirstNameColumn, 0, firstNameColumnValueAfterGroupingAndDescendingSort,
					$"Fail: Values on '{FirstNameColumn}' Column does not match, after sorting it in decending order when report using data source as '{reportDataSource}'", 10, isFirstLetterCapital);
		}

		/// <summary>
		/// Turns the designer's row-numeration setting off and then on, reopening the page after
		/// each save, and checks whether a numbering column is shown. The saved value is restored
		/// in the finally block.
		/// </summary>
		[TestAttribute]
        public void RowNumerationFromDesignerSetting()
        {
            string componentId = "59f2fb66-6eb2-4a37-a832-7e569ca0a773";
            string pageName = "ReportViewerWithCustomDataType";
            WebTestRunner.RunTest(driver =>
            {
                // The settings are read once for the current user context, and this same object is
                // changed and restored in the finally block. SaveSettings takes no argument, so
                // every change is made on this object before it is called.
                DesignerSettings settings = PortalSettingsService.Instance.GetDesignerSettings(UserContextHolder.GetCurrent());
                // The starting value is kept so that the finally block can restore it whatever the
                // outcome.
                bool defaultSettings = settings.IsRowNumerationEnable;
                try
                {
                    settings.IsRowNumerationEnable = false;
                    ModuleSettingsAccessor<DesignerSettings>.SaveSettings();
                    // The page is built only after the save, so it loads with numeration turned
                    // off.
                    HomePage page = new HomePage(driver, GRID_VIEW_FOLDER_ID, pageName);
                    page.WaitForPortalSpinner(TimeSpan.FromSeconds(2));
                    var reportPart = page.GetComponentByID<ReportViewerPart>(componentId);
                    reportPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    FrameworkUnitTestAssertion.Assert(reportPart.ReportViewer.IsReportViewerPartLoaded(), "Report with row numeration disable not loaded");
                    FrameworkUnitTestAssertion.Assert(!reportPart.ReportViewer.GridView.HasNumberingColumn(), "Fail: Column with row numbers should not be present as row numeration setting is set to false on Designer Studio Settings");
                    settings.IsRowNumerationEnable = true;
                    ModuleSettingsAccessor<DesignerSettings>.SaveSettings();
                    // A new HomePage is created after the second save, so the grid is rendered
                    // again with numeration turned on.
                    page = new HomePage(driver, GRID_VIEW_FOLDER_ID, pageName);
                    page.WaitForPortalSpinner(TimeSpan.FromSeconds(2));
                    reportPart = page.GetComponentByID<ReportViewerPart>(componentId);
                    reportPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    FrameworkUnitTestAssertion.Assert(reportPart.ReportViewer.GridView.HasNumberingColumn(),"Fail: Column with row numbers should be present as row numeration setting is set to true on Designer Studio Settings");
                    // columnName is used only in the failure message. AssertRowNumbers is passed
                    // just the expected values, "1" to "5" for the five rows.
                    string columnName = "No";
                    string[] columnValues = { "1", "2", "3", "4", "5" };
                    reportPart.ReportViewer.GridView.AssertRowNumbers(columnValues, $"Fail: Row numeration not working on report viewer, column : {columnName} values does not match with expected values.");
                }
                finally
                {
                    // Restores and saves the original value, so other tests that read designer
                    // settings are not affected by this test's changes.
                    settings.IsRowNumerationEnable = defaultSettings;
                    ModuleSettingsAccessor<DesignerSettings>.SaveSettings();
                }
            });
        }


		/// <summary>
		/// Turns grouping and sorting off together, then on together, in the designer settings, and
		/// checks how the grid reacts after reloading the page each time. Both original values are
		/// kept and restored.
		/// </summary>
		[TestAttribute]
		public void GroupingSortingOptionsOnDesignerStudio()
		{
            string componentId = "59f2fb66-6eb2-4a37-a832-7e569ca0a773";
            string pageName = "ReportViewerWithCustomDataType";
			WebTestRunner.RunTest(driver =>
			{
				DesignerSettings settings = PortalSettingsService.Instance.GetDesignerSettings(UserContextHolder.GetCurrent());
				bool defaultGroupingSettings = settings.IsGroupingEnable;
				bool defaultSortingSettings = settings.IsSortingEnable;
				// "Is Married" at column index 4 is the column whose action icons are checked once
				// both settings are on.
				string columnName = "Is Married";
				try
				{
					settings.IsGroupingEnable = false;
					settings.IsSortingEnable = false;
					ModuleSettingsAccessor<DesignerSettings>.SaveSettings();
					HomePage page = new HomePage(driver, GRID_VIEW_FOLDER_ID, pageName);

					page.WaitForPortalSpinner(TimeSpan.FromSeconds(2));
					var reportPart = page.GetComponentByID<ReportViewerPart>(componentId);
					reportPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
					// With both settings off, only the absence of grouping is asserted, and
					// sorting is not checked in this state.
					FrameworkUnitTestAssertion.Assert(!reportPart.ReportViewer.GridView.HasGroupingEnabled(), "Fail : RVSP : Grouping should not be available when grouping is disabled from Designer Studio");
					settings.IsGroupingEnable = true;
					settings.IsSortingEnable = true;
					ModuleSettingsAccessor<DesignerSettings>.SaveSettings();
					// The page is rebuilt after saving, so the grid picks up the re-enabled
					// settings.
					page = new HomePage(driver, GRID_VIEW_FOLDER_ID, pageName);
                    page.WaitForPortalSpinner(TimeSpan.FromSeconds(2));
                    reportPart = page.GetComponentByID<ReportViewerPart>(componentId);
					reportPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
					FrameworkUnitTestAssertion.Assert(reportPart.ReportViewer.GridView.HasGroupingEnabled(), "Fail : RVSP : Grouping should be available when grouping is enabled from Designer Studio");
					// Both icons are looked up on the same column and index, one assertion for
					// each action.
					FrameworkUnitTestAssertion.Assert(reportPart.ReportViewer.GridView.HasColumnActionPresent(columnName, 4, GridViewAction.grouping), $"Fail : RVSP : Grouping icon is not available on column '{columnName}' even when grouping is enabled from Designer Studio");
					FrameworkUnitTestAssertion.Assert(reportPart.ReportViewer.GridView.HasColumnActionPresent(columnName, 4, GridViewAction.sorting), $"Fail : RVSP : Sorting icon is not available on column '{columnName}' even when sorting is enabled from Designer Studio");
				}
				finally
				{
					// Both flags are restored before the single save, so one call persists the
					// original grouping and sorting values together.
					settings.IsGroupingEnable = defaultGroupingSettings;
					settings.IsSortingEnable = defaultSortingSettings;
					ModuleSettingsAccessor<DesignerSettings>.SaveSettings();
				}
			});
		}
    }
}
