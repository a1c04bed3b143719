/*
 * NUnit tests drive a browser through page models to check how the grid view of a report viewer
 * part shows column headers and column titles, and how it adds, removes and edits columns. Each
 * test runs inside WebTestRunner.RunTest, opens a portal page in the grid-view folder and looks up
 * a report viewer part by component id. It then switches that part to grid mode and checks that it
 * loaded before acting on it. Changes go through the grid filter layer opened from the report
 * header and take effect through Apply, Reset, Delete or closing the layer, after which the part
 * is often fetched again and set back to grid mode. Every test that changes a report resets it in
 * a finally block through CheckReportHeaderDialogAndReset, so later tests start from the report's
 * saved settings.
 */
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium.Remote;
using System;
using System.Linq;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors;
using JaltaTec.UnitTests.Web.PageModels.Report;
using JaltaTec.UnitTests.Web.PageModels.Report.Views;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Report.Views
{
    public partial class GridViewTest : BaseUnitTest
    {
        /// <summary>
        /// Test : HideColumnHeader
        /// Expectation : When 'Hide Column Header' disabled from report viewer settings, On grid view of report viewer part, column header should not be visible.
        /// </summary>
        [Test]
        public void HideColumnHeaderTest()
        {
            // The page name and component id select the first part checked here, whose header is
            // expected to be hidden; a second part on the same page is checked later for the
            // opposite result.
            string pageName = "PreviewPanelOutSidePage";
            string componentId = "8239afdf-0470-4fda-a2bb-f885f5210f45";
            WebTestRunner.RunTest(driver =>
            {
                HomePage homePage = new HomePage(driver, GRID_VIEW_FOLDER_ID, pageName);
                // The portal spinner is awaited before any component lookup, so the part is read
                // from a loaded page; this test passes two seconds, the others pass five or use
                // the default.
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(2));
                var reportViewerPart = homePage.GetComponentByID<ReportViewerPart>(componentId);
                // Grid mode is set before the load checks, because the checks that follow read the
                // part's GridView.
                reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.IsReportViewerPartLoaded(), $"'{pageName}' Page not loaded");
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsViewLoaded(), "Report View not loaded with Grid View");
                // This check is negated, so it passes only when this part shows no column header.
                FrameworkUnitTestAssertion.Assert(!reportViewerPart.ReportViewer.GridView.HasColumnHeaderDisplayed(), "Fail : RVSP : Column header expected to be  invisible as it is disabled from rvsp settings, but it is visible here");


                // ReportViewMode is set per part, so the second part on the same page is switched
                // to grid mode on its own before its header is read.
                reportViewerPart = homePage.GetComponentByID<ReportViewerPart>("d6d74c40-4117-4da5-ba40-f91fe374ccb5");
                reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                // This check is not negated, so the second part must show its header, which gives
                // the contrast with the first part.
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.HasColumnHeaderDisplayed(), "Fail : RVSP : Column header expected to be  invisible as it is disabled from rvsp settings, but it is visible here");
            });
        }

        /// <summary>
        /// Test : AllowAdjustingColumnProperties
        /// Expectation : If 'allowAdjustingColumnProperties' set to true, then after opening rvsp dialog at grid view, on column header 'editColumn' action should get
        /// appear on all columns. after clicking on that action it will open propertyGridDialog for concern column by clicking on which 'Title' of that particular column
        /// will update.
        /// </summary>
        [Test]
        public void AllowAdjustingColumnPropertiesTest()
        {
            // The folder id is copied into a local, and the lambda captures it when it builds the
            // HomePage.
            string folderID = GRID_VIEW_FOLDER_ID;
            string pageName = "PreviewPanelRightSideAndToolTipPage";
            WebTestRunner.RunTest(driver =>
            {
                HomePage homePage = new HomePage(driver, folderID, pageName);
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));
                var reportViewerPart = homePage.GetComponentByID<ReportViewerPart>("47911f2b-149d-4524-b038-a3b053728e1e");
                reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.IsReportViewerPartLoaded(),
                    $"Basic Test Report Page not loaded");
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsViewLoaded(), "Report View not loaded with Grid View");
                // The try opens only after the load checks, so the finally reset runs only for a
                // part that reached grid view.
                try
                {
                    string columnName = "Email Address";
                    // The second argument is the column position: "Email Address" is third in the
                    // list checked at the end, so it is index 2 counting from zero, and the edit
                    // action must be on that header.
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.HasColumnActionPresent(columnName, 2, GridViewAction.editColumn),
                        $"Fail : RVSP : As allow edit column properties option enable, then it should be available for column '{columnName}'.");

                    // ClickOnGridFilter returns the filter layer object, and the edit click and
                    // the final Apply both go through this same object fv.
                    GridViewFilterLayer fv = reportViewerPart.ReportViewer.ReportHeader.ClickOnGridFilter();
                    fv.ClickOnEditColumn(columnName);
                    // The dialog is found by its title, "Edit " plus the column name, for example
                    // "Edit Email Address", and it is marked as the column property editor before
                    // its Title editor is fetched.
                    PropertyGridDialog dialog = new PropertyGridDialog(homePage, $"Edit {columnName}");
                    dialog.IsColumnPropertyEditorDialog = true;
                    var stringEditor = dialog.PropertyGrid.GetEditorByDataLabel<StringEditor>("Title");
                    stringEditor.Clear();
                    stringEditor.Text = "Email";
                    // The new title is only passed on when SubmitValueOnPropertyGrid is called;
                    // the grid is not expected to show it until the filter layer is applied below.
                    dialog.SubmitValueOnPropertyGrid();

                    // After Apply the part is fetched again by id and set to grid mode, so the
                    // header check reads the part as it is after Apply and not through the object
                    // obtained before it.
                    fv.Apply();
                    reportViewerPart = homePage.GetComponentByID<ReportViewerPart>("47911f2b-149d-4524-b038-a3b053728e1e");
                    reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;

                    // Only the edited title changes: the other three columns keep their names and
                    // order, and "Email" sits at index 2, where "Email Address" was.
                    string[] expectedColumnNames = { "Account Id", "Account Type", "Email", "Entity Name" };
                    reportViewerPart.ReportViewer.GridView.AssertExpectedColumnNames(expectedColumnNames,
                        $"Fail : RVSP : Title of '{columnName}' column is not changed to 'Email' even after changing its title from column property editor dialog");
                }
                finally
                {
                    // reportViewerPart may have been replaced inside the try, so the reset goes
                    // through the latest object and puts the report back so that the renamed title
                    // does not carry into other tests on this page.
                    reportViewerPart.ReportViewer.ReportHeader.CheckReportHeaderDialogAndReset();
                }
            });
        }

        /// <summary>
        /// Tests the adding columns functionality.
        /// </summary>
        [Test]
        public void CanAddColumnsTest()
        {
            string pageName = "DefaultCollapseAndAddColumnTestPage";
            string componentId = "097b4928-b70a-4f78-8a9e-2df8ff03259c";
            WebTestRunner.RunTest(driver =>
            {
                HomePage homePage = new HomePage(driver, GRID_VIEW_FOLDER_ID, pageName);
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));
                var reportViewerPart = homePage.GetComponentByID<ReportViewerPart>(componentId);
                reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.IsReportViewerPartLoaded(), $"'{pageName}' Page not loaded");
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsViewLoaded(),
                    "Report View not loaded with Grid View");

                try
                {
                    // The same array is used again at the end of the test, once Reset has run, as
                    // the list of default columns.
                    string[] expected = { "ACCOUNT ID", "ACCOUNT TYPE" };
                    reportViewerPart.ReportViewer.GridView.AssertExpectedColumnNames(expected, "Fail : RVSP : Names of default columns are not matching with expected column names");
                    // AddColumn is called on the filter layer itself here, and the added column
                    // goes to the end, as the three-name list below shows.
                    var gridViewFilter = reportViewerPart.ReportViewer.ReportHeader.ClickOnGridFilter();
                    gridViewFilter.AddColumn("Email Address");
                    gridViewFilter.Apply();

                    // The part is fetched again after Apply before its headers are read, as in the
                    // other tests.
                    reportViewerPart = homePage.GetComponentByID<ReportViewerPart>(componentId);
                    reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    string[] expectedWithUpdates = { "ACCOUNT ID", "ACCOUNT TYPE", "EMAIL ADDRESS" };
                    reportViewerPart.ReportViewer.GridView.AssertExpectedColumnNames(expectedWithUpdates, "Fail : RVSP : After adding new column, Names of All columns not matching with Expected names");

                    gridViewFilter = reportViewerPart.ReportViewer.ReportHeader.ClickOnGridFilter();
                    // RemoveColumn returns the column editor, so the three removals chain, and
                    // after them the report has no columns left.
                    gridViewFilter.ColumnEditor.RemoveColumn("Account Id").RemoveColumn("Account Type").RemoveColumn("Email Address");
                    gridViewFilter.Apply();

                    // A report with no columns is expected to show the no-data message instead of
                    // a grid.
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.HasNoDataWithWait(),
                        $"Fail : After removing all columns report is expected to show no data message");

                    gridViewFilter = reportViewerPart.ReportViewer.ReportHeader.ClickOnGridFilter();
                    // Adding one column back to the empty report must give a grid with just that
                    // column; here the part is not fetched again before the check.
                    gridViewFilter.AddColumn("Account Id");
                    gridViewFilter.Apply();
                    reportViewerPart.ReportViewer.GridView.AssertExpectedColumnNames(new[] { "ACCOUNT ID" }, "Fail : RVSP : After adding new column, Names of All columns not matching with Expected names");

                    // Reset on a fresh filter layer restores the default columns with no Apply
                    // call, and the check reuses the first expected array, so the defaults must be
                    // exactly Account Id and Account Type.
                    var tmpFilter = reportViewerPart.ReportViewer.ReportHeader.ClickOnGridFilter();
                    tmpFilter.Reset();
                    reportViewerPart.ReportViewer.GridView.AssertExpectedColumnNames(expected, "Fail : RVSP : Names of default columns are not matching with expected column names");
                }
                finally
                {
                    reportViewerPart.ReportViewer.ReportHeader.CheckReportHeaderDialogAndReset();
                }
            });
        }

        /// <summary>
        /// Tests the adding columns functionality.
        /// </summary>
        [Test]
        public void CanAddColumnsWithEditedProperties()
        {
            string pageName = "DefaultCollapseAndAddColumnTestPage";
            string componentId = "097b4928-b70a-4f78-8a9e-2df8ff03259c";
            // The expected emails are read through AccountService for the current user context
            // before the browser run starts, so they come from the service and not from the page.
            Account[] accounts = AccountService.Instance.GetAll(UserContextHolder.GetCurrent());
            // Sorting by AccountID fixes the row order the grid is expected to match; for example,
            // accounts with ids 3, 1 and 2 give the emails of 1, 2 and 3 in that order.
            var expectedEmailId = accounts.OrderBy(t => t.AccountID).Select(t => t.EmailAddress).ToArray();
            WebTestRunner.RunTest(driver =>
            {
                HomePage homePage = new HomePage(driver, GRID_VIEW_FOLDER_ID, pageName);
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));
                var reportViewerPart = homePage.GetComponentByID<ReportViewerPart>(componentId);
                reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.IsReportViewerPartLoaded(), $"'{pageName}' Page not loaded");
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsViewLoaded(), "Report View not loaded with Grid View");

                try
                {
                    string[] expected = { "Account Id", "Account Type" };
                    reportViewerPart.ReportViewer.GridView.AssertExpectedColumnNames(expected, "Fail : RVSP : Names of default columns are not matching with expected column names");

                    var gridViewFilter = reportViewerPart.ReportViewer.ReportHeader.ClickOnGridFilter();
                    gridViewFilter.AddColumn("Email Address");
                    // The new column must be in the column editor's list before EditColumn is
                    // called on it.
                    gridViewFilter.ColumnEditor.AssertHasColumns(new[] { "Email Address"});
                    // This test opens the dialog through ColumnEditor.EditColumn, while the later
                    // rename of "Account Id" goes through ClickOnEditColumn on the filter layer.
                    gridViewFilter.ColumnEditor.EditColumn("Email Address");
                    PropertyGridDialog dialog = new PropertyGridDialog(homePage, $"Edit Email Address");
                    dialog.IsColumnPropertyEditorDialog = true;

                    string expectedTitle = "New Email";
                    var stringEditor = dialog.PropertyGrid.GetEditorByDataLabel<StringEditor>("Title");
                    stringEditor.Clear();
                    stringEditor.Text = expectedTitle;
                    dialog.SubmitValueOnPropertyGrid();

                    // Apply is called after the dialog is submitted, and only then is the property
                    // grid checked to be closed.
                    gridViewFilter.Apply();
                    FrameworkUnitTestAssertion.Assert(dialog.PropertyGrid.IsPropertyGridClosed(), $"Fail : RVSP : After Clicking on 'OK button' on property grid, it is expected that it will close, but here it does not closed");
                    reportViewerPart = homePage.GetComponentByID<ReportViewerPart>(componentId);
                    reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;

                    // The new column appears last and carries the title set in the dialog instead
                    // of its field name.
                    string[] expectedWithUpdates = { "Account Id", "Account Type", expectedTitle };
                    reportViewerPart.ReportViewer.GridView.AssertExpectedColumnNames(expectedWithUpdates, "Fail : RVSP : After adding new column, Names of All columns not matching with Expected names");

                    // Values are looked up by the field name "Email Address" at index 2, although
                    // the header now reads "New Email", and they must equal the service emails in
                    // AccountID order.
                    reportViewerPart.ReportViewer.GridView.AssertColumnValues("Email Address", 2, expectedEmailId, $"Fail : RVSP : Newly Added  '{expectedTitle}' column data values not matching with expected values.");

                    // The new column is found by its new title at index 2 for both its delete and
                    // edit actions, while "Account Id" at index 0 is checked only for the edit
                    // action.
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.HasColumnActionPresent(expectedTitle, 2, GridViewAction.deleteColumn),
                        $"Fail : RVSP : Delete column icon not found on '{expectedTitle}' column.");
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.HasColumnActionPresent(expectedTitle, 2, GridViewAction.editColumn),
                        $"Fail : RVSP : Edit column icon not found on '{expectedTitle}' column.");
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.HasColumnActionPresent("Account Id", 0, GridViewAction.editColumn),
                        $"Fail : RVSP : Edit column icon not found on 'Account Id' column.");


                    // The filter layer, dialog and string editor variables are reused for the
                    // second rename, which follows the same steps as the first: open, clear Title,
                    // set it, submit, apply.
                    gridViewFilter = reportViewerPart.ReportViewer.ReportHeader.ClickOnGridFilter();
                    gridViewFilter.ClickOnEditColumn("Account Id");
                    dialog = new PropertyGridDialog(homePage, $"Edit Account Id");
                    dialog.IsColumnPropertyEditorDialog = true;
                    stringEditor = dialog.PropertyGrid.GetEditorByDataLabel<StringEditor>("Title");
                    stringEditor.Clear();
                    stringEditor.Text = "Account No";
                    dialog.SubmitValueOnPropertyGrid();
                    gridViewFilter.Apply();
                    reportViewerPart = homePage.GetComponentByID<ReportViewerPart>(componentId);
                    reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    // "NEW EMAIL" is still expected, so renaming the first column must leave the
                    // earlier title change in place.
                    string[] expectedWithFirstColumnUpdate = { "ACCOUNT NO", "ACCOUNT TYPE", "NEW EMAIL" };
                    reportViewerPart.ReportViewer.GridView.AssertExpectedColumnNames(expectedWithFirstColumnUpdate, "Fail : RVSP : Title of 'Account Id' column is not changed to 'Account No' even after changing its title from column property editor dialog");


                    var fl = reportViewerPart.ReportViewer.ReportHeader.ClickOnGridFilter();
                    // ClickOnDeleteColumn acts from the layer with no Apply call, and the spinner
                    // wait lets the report reload before the part is fetched again.
                    fl.ClickOnDeleteColumn(expectedTitle);
                    homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));
                    reportViewerPart = homePage.GetComponentByID<ReportViewerPart>(componentId);
                    reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    // Only the new column is removed, and the renamed first column stays as
                    // "ACCOUNT NO".
                    string[] expectedAfterDeleteUpdate = { "ACCOUNT NO", "ACCOUNT TYPE" };
                    reportViewerPart.ReportViewer.GridView.AssertExpectedColumnNames(expectedAfterDeleteUpdate, "Fail : RVSP : 'New Email' column is still visible even after delete column action performed on it");                    
                }
                finally
                {
                    reportViewerPart.ReportViewer.ReportHeader.CheckReportHeaderDialogAndReset();
                }
            });
        }

        /// <summary>
        /// Tests adding multiple columns and adding columns with editing properties functionalities.
        /// </summary>
        [Test]
        public void CanAddMultipleColumnsTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                // Both parts used by this test are on one page, so a single HomePage serves them,
                // and the spinner wait uses its default time.
                HomePage homePage = new HomePage(driver, GRID_VIEW_FOLDER_ID, "CanAddMultipleColumnsTestPage");
                homePage.WaitForPortalSpinner();

                // Per the failure messages below, this part lets several columns be picked at once
                // in the add-column layer, and the second part does not.
                var columnExtenderReportViewerPart = homePage.GetComponentByID<ReportViewerPart>("62560ed2-5339-4baf-8ff1-df67fbd140d9");
                columnExtenderReportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                FrameworkUnitTestAssertion.Assert(columnExtenderReportViewerPart.ReportViewer.GridView.IsViewLoaded(), "Report View not loaded with Grid View");

                var addColumnReportViewerPart = homePage.GetComponentByID<ReportViewerPart>("8d1d6b92-6cf7-49ed-8574-39ac95958a67");
                addColumnReportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                FrameworkUnitTestAssertion.Assert(addColumnReportViewerPart.ReportViewer.GridView.IsViewLoaded(), "Report View not loaded with Grid View");

                try
                {
                    // The variable holds the filter layer, and its ColumnEditor property gives the
                    // column list inside it.
                    var columnEditor = addColumnReportViewerPart.ReportViewer.ReportHeader.ClickOnGridFilter();

                    FrameworkUnitTestAssertion.Assert(columnEditor.IsFilterLayerDisplayed(10),
                        "Fail: Filter layer is not displayed when clicked on the filter icon.");

                    // ClickOnAddColumn opens the add-column layer, which the page model built on
                    // the next line then works with.
                    columnEditor.ColumnEditor.ClickOnAddColumn();

                    // A new AddColumnLayer is built after each ClickOnAddColumn, so it works with
                    // the layer just opened and not with one from an earlier opening.
                    var addColumnView = new AddColumnLayer(driver);
                    addColumnView.ToggleColumnSelection("Email Address");
                    addColumnView.AssertSelectedColumns("Email Address");
                    // On this part a second toggle replaces the first choice instead of adding to
                    // it, so only Department stays selected and the next check requires "Email
                    // Address" to be unselected.
                    addColumnView.ToggleColumnSelection("Department");
                    addColumnView.AssertSelectedColumns("Department");
                    FrameworkUnitTestAssertion.Assert(!addColumnView.IsColumnSelected("Email Address"),
                        "Fail: 'Email Address' column is selected after selecting 'Department' column, when 'Can Add Multiple Columns' property is set to False.");

                    addColumnView.Add();
                    // Add closes the add-column layer, and waiting on the filter layer's spinner
                    // lets the column list refresh before it is checked.
                    columnEditor.WaitUntilSpinnerGone();

                    // Department is added after the two default columns.
                    var expectedColumns = new[] { "Account Id", "Account Type", "Department" };
                    columnEditor.ColumnEditor.AssertColumns(expectedColumns);

                    // The layer is closed with its close link, not with Apply, and the check that
                    // follows requires it to be gone.
                    columnEditor.CloseLayer();
                    FrameworkUnitTestAssertion.Assert(!columnEditor.IsFilterLayerDisplayed(2),
                        "Fail: Filter layer does not get closed when clicked on the close link present on the filter layer.");

                    // The grid must list Department once the layer is closed, so here the added
                    // column reaches the grid without Apply.
                    addColumnReportViewerPart.ReportViewer.GridView.AssertExpectedColumnNames(expectedColumns,
                        "Fail: Not getting expected columns on the report viewer after adding a column.");

                    columnEditor = columnExtenderReportViewerPart.ReportViewer.ReportHeader.ClickOnGridFilter();

                    FrameworkUnitTestAssertion.Assert(columnEditor.IsFilterLayerDisplayed(10),
                        "Fail: Filter layer is not displayed when clicked on the filter icon.");

                    columnEditor.ColumnEditor.ClickOnAddColumn();

                    addColumnView = new AddColumnLayer(driver);
                    // On this part toggles add to the selection: two toggles select both columns,
                    // and toggling "Is Married" again deselects only it and leaves Height.
                    addColumnView.ToggleColumnSelection("Is Married");
                    addColumnView.AssertSelectedColumns("Is Married");
                    addColumnView.ToggleColumnSelection("Height");
                    addColumnView.AssertSelectedColumns("Is Married", "Height");
                    addColumnView.ToggleColumnSelection("Is Married");
                    addColumnView.AssertSelectedColumns("Height");

                    // Cancel drops the selection, so the column list still holds only "First
                    // Name".
                    addColumnView.Cancel();
                    columnEditor.WaitUntilSpinnerGone();
                    columnEditor.ColumnEditor.AssertColumns(new[] { "First Name" });

                    columnEditor.ColumnEditor.ClickOnAddColumn();

                    addColumnView = new AddColumnLayer(driver);
                    addColumnView.ToggleColumnSelection("Is Married");
                    addColumnView.ToggleColumnSelection("Last Name");
                    addColumnView.AssertSelectedColumns("Is Married", "Last Name");

                    // The two picked columns are added after "First Name" in the order they were
                    // toggled: First Name, Is Married, Last Name.
                    addColumnView.Add();
                    columnEditor.WaitUntilSpinnerGone();

                    expectedColumns = new[] { "First Name", "Is Married", "Last Name" };
                    columnEditor.ColumnEditor.AssertColumns(expectedColumns);

                    // AddSorting returns an object on which the sorting combo is checked to show
                    // "Is Married" as the selected value.
                    columnEditor.AddSorting("Is Married", SortingOrder.Descending, false)
                        .AssertSortingComboSelectedValue("Is Married");

                    // This check runs before Apply, so the grid must already list the added
                    // columns while the filter layer is still open.
                    columnExtenderReportViewerPart.ReportViewer.GridView.AssertExpectedColumnNames(expectedColumns,
                        "Fail: Not getting expected columns on the report viewer after adding multiple columns.");

                    // After Apply the layer is expected to close, which the next check confirms.
                    columnEditor.Apply();
                    FrameworkUnitTestAssertion.Assert(!columnEditor.IsFilterLayerDisplayed(2),
                        "Fail: Filter layer does not get closed when clicked on the close link present on the filter layer.");

                    // "Last Name" at index 2 must hold these five values in row order; "Brandt"
                    // appears twice, so two rows share it.
                    columnExtenderReportViewerPart.ReportViewer.GridView.AssertColumnValues("Last Name", 2,
                        new[] { "Okafor", "Brandt", "Lindqvist", "Moreau", "Brandt" },
                        "Fail: Not getting expected values under the added 'Last Name' columns on the report viewer.");
                }
                finally
                {
                    // Both parts are changed inside the try, so each gets its own reset.
                    addColumnReportViewerPart.ReportViewer.ReportHeader.CheckReportHeaderDialogAndReset();
                    columnExtenderReportViewerPart.ReportViewer.ReportHeader.CheckReportHeaderDialogAndReset();
                }
            });
        }

        /// <summary>
        /// Tests adding multiple columns and adding columns with editing properties and filter layer actions(grouping, sorting, and filter) functionalities.
        /// </summary>
        [Test]
        public void AddMultipleColumnsWithFilterLayerActionTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                // This test opens the same page as the one before it, but it uses only the part
                // that allows picking several columns at once.
                HomePage homePage = new HomePage(driver, GRID_VIEW_FOLDER_ID, "CanAddMultipleColumnsTestPage");
                homePage.WaitForPortalSpinner();

                var addColumnReportViewerPart = homePage.GetComponentByID<ReportViewerPart>("62560ed2-5339-4baf-8ff1-df67fbd140d9");
                addColumnReportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                FrameworkUnitTestAssertion.Assert(addColumnReportViewerPart.ReportViewer.GridView.IsViewLoaded(), "Report View not loaded with Grid View");

                try
                {
                    var columnEditor = addColumnReportViewerPart.ReportViewer.ReportHeader.ClickOnGridFilter();

                    columnEditor.ColumnEditor.ClickOnAddColumn();

                    var addColumnView = new AddColumnLayer(driver);
                    addColumnView.ToggleColumnSelection("Is Married");
                    addColumnView.ToggleColumnSelection("Last Name");
                    addColumnView.AssertSelectedColumns("Is Married", "Last Name");
                    addColumnView.Add();
                    columnEditor.WaitUntilSpinnerGone();

                    var expectedColumns = new[] { "First Name", "Is Married", "Last Name" };
                    columnEditor.ColumnEditor.AssertColumns(expectedColumns);

                    columnEditor.IsColumnGroupable("Is Married", false);
                    columnEditor.IsColumnSortable("Is Married", false);
                    columnEditor.IsColumnFilterable("Is Married", false);

                    // Grouping, descending sorting on "Is Married" and a filter of "Brandt" on
                    // "Last Name" are all set before one Apply sends them together.
                    columnEditor.AddGrouping("Is Married");
                    columnEditor.AddSorting("Is Married", SortingOrder.Descending, true);
                    columnEditor.AddColumnFilter("Last Name", "Brandt");
                    columnEditor.Apply();
                    // The wait is on the part's spinner and not on the layer's, because Apply
                    // closes the layer and reloads the grid.
                    addColumnReportViewerPart.WaitUntilSpinnerGone();

                    addColumnReportViewerPart.ReportViewer.GridView.AssertExpectedColumnNames(expectedColumns,
                        "Fail: Not getting expected columns on the report viewer after adding multiple columns.");
                    // Descending sorting on "Is Married" puts the "True" group header before
                    // "False".
                    addColumnReportViewerPart.ReportViewer.GridView.AssertGroupingRowHeader(new[] { "True", "False" }, "Fail: Not getting expected group header after applying grouping on 'Is Married' added column.");
                    // The filter leaves two rows, one under each group, so the first names at
                    // index 0 read "Arlo" and then "Avery".
                    addColumnReportViewerPart.ReportViewer.GridView.AssertColumnValues("First Name", 0,
                        new[] { "Arlo", "Avery" },
                        "Fail: Not getting expected values under the added 'First Name' columns on the report viewer after applying descending sorting on 'Is Married' added column.");
                    // Both remaining rows have "Brandt" at index 2, which shows the filter was
                    // applied.
                    addColumnReportViewerPart.ReportViewer.GridView.AssertColumnValues("Last Name", 2,
                        new[] { "Brandt", "Brandt" },
                        "Fail: Not getting expected values under the added 'Last Name' columns on the report viewer after applying sorting on it.");

                    columnEditor = addColumnReportViewerPart.ReportViewer.ReportHeader.ClickOnGridFilter();

                    // The spinner wait lets the column list refresh after the removal, before it
                    // is checked.
                    columnEditor.ColumnEditor.RemoveColumn("Last Name");
                    columnEditor.WaitUntilSpinnerGone();

                    columnEditor.ColumnEditor.AssertColumns(new[] { "First Name", "Is Married" });

                    columnEditor.ColumnEditor.ClickOnAddColumn();

                    addColumnView = new AddColumnLayer(driver);
                    // The entry picked in the list is "AddFields", while the column it adds is
                    // named "add_fields" in the editor and in the grid.
                    addColumnView.ToggleColumnSelection("AddFields");
                    addColumnView.Add();
                    columnEditor.WaitUntilSpinnerGone();

                    columnEditor.ColumnEditor.AssertColumns(new[] { "First Name", "Is Married", "add_fields" });

                    // The layer is closed without Apply, and the grid is expected to keep "Last
                    // Name" next to the new "add_fields": the added column reaches the grid but
                    // the removal does not.
                    columnEditor.CloseLayer();
                    addColumnReportViewerPart.WaitUntilSpinnerGone();
                    addColumnReportViewerPart.ReportViewer.GridView.AssertExpectedColumnNames(new[] { "First Name", "Is Married", "Last Name", "add_fields" },
                        "Fail: Not getting expected columns on the report viewer after removing a column,adding calculated column and the closing the layer.");
                    // "add_fields" is at index 3 with two values, one for each row left by the
                    // "Brandt" filter; these values are read before its fields are set in the
                    // dialog further down.
                    addColumnReportViewerPart.ReportViewer.GridView.AssertColumnValues("add_fields", 3,
                        new[] { "-1", "-1" },
                        "Fail: Not getting expected values under the added 'add_fields' calculated columns on the report viewer.");

                    columnEditor = addColumnReportViewerPart.ReportViewer.ReportHeader.ClickOnGridFilter();

                    // "Last Name" is removed again because closing the layer above left it in the
                    // report, and "Is Married" is removed with it.
                    columnEditor.ColumnEditor.RemoveColumn("Last Name");
                    columnEditor.ColumnEditor.RemoveColumn("Is Married");

                    columnEditor.ColumnEditor.AssertColumns(new[] { "First Name", "add_fields" });

                    columnEditor.ColumnEditor.ClickOnAddColumn();

                    addColumnView = new AddColumnLayer(driver);
                    addColumnView.ToggleColumnSelection("Height");
                    addColumnView.Add();
                    columnEditor.WaitUntilSpinnerGone();

                    // Height is added after the calculated column, giving the column order that
                    // the dialog step and the final checks rely on.
                    columnEditor.ColumnEditor.AssertColumns(new[] { "First Name", "add_fields", "Height" });

                    columnEditor.ColumnEditor.EditColumn("add_fields");

                    // This dialog takes the filter layer as its parent where earlier dialogs take
                    // the home page, and no column-property flag is set on it.
                    PropertyGridDialog dialog = new PropertyGridDialog(columnEditor, $"Edit add_fields");

                    var comboEditor = dialog.PropertyGrid.GetEditorByDataLabel<ComboEditor>("First field");
                    comboEditor.ClickOnDropDownButton();
                    // Each field combo must offer exactly two columns; "Age" is picked for the
                    // first field and "Height" for the second.
                    comboEditor.AssertListItemsCount(2, "Fail: Not getting expected column count under 'First field' of 'Edit add_fields' property grid dialog.");
                    comboEditor.SelectItem("Age");

                    // The spinner is awaited after the first choice, before the second combo is
                    // read.
                    dialog.WaitUntilSpinnerGone();

                    var secondFieldComboEditor = dialog.PropertyGrid.GetEditorByDataLabel<ComboEditor>("Second field");
                    secondFieldComboEditor.ClickOnDropDownButton();
                    secondFieldComboEditor.AssertListItemsCount(2, "Fail: Not getting expected column count under 'Second field' of 'Edit add_fields' property grid dialog.");
                    secondFieldComboEditor.SelectItem("Height");

                    dialog.SubmitValueOnPropertyGrid();

                    // Submitting through the Save button is expected to close the dialog.
                    FrameworkUnitTestAssertion.Assert(dialog.IsDialogClosed(),
                        "Fail: 'Edit add_fields' property grid dialog not gets closed after clicking on its Save button.");

                    // Setting the calculated column's fields leaves the column list as it was:
                    // First Name, add_fields, Height.
                    expectedColumns = new[] { "First Name", "add_fields", "Height" };
                    columnEditor.ColumnEditor.AssertColumns(expectedColumns);

                    columnEditor.Apply();
                    addColumnReportViewerPart.WaitUntilSpinnerGone();

                    addColumnReportViewerPart.ReportViewer.GridView.AssertExpectedColumnNames(expectedColumns,
                        "Fail: Not getting expected columns on the report viewer after adding and moving up column.");
                    // After Apply "add_fields" is at index 1 with five values shown with nine
                    // decimal places; five rows are expected here against two before, so the
                    // earlier two-row limit no longer holds after this Apply.
                    addColumnReportViewerPart.ReportViewer.GridView.AssertColumnValues("add_fields", 1,
                        new[] { "30.500000000", "28.200000000", "35.800000000", "35.100000000", "33.000000000" },
                        "Fail: Not getting expected values under the added 'add_fields' calculated columns on the report viewer.");
                }
                finally
                {
                    // The reset restores the part's columns, grouping, sorting and filter, so
                    // later tests on this page start from its saved settings.
                    addColumnReportViewerPart.ReportViewer.ReportHeader.CheckReportHeaderDialogAndReset();
                }
            });
        }
    }
}
