/*
 * Browser-driven NUnit tests that open a grid-view folder on the home page, run a named report
 * from that folder's grid into a run-report dialog, and check how the report's grid columns behave
 * when they are moved, resized, added, retitled or deleted, and how selected rows are styled.
 * Every test follows the same path: build HomePage, wait for the portal spinner, find the viewer
 * part by a fixed component ID in Grid mode, start the report with its "Run Report" row action,
 * wrap the result in RunReportDialog and assert that it loaded. Where cell values are checked, the
 * expected arrays come from AccountService before the browser session starts and are ordered by
 * AccountID. Layout changes go through the object returned by ReportHeader.ClickOnGridFilter, and
 * a finally block runs a reset step even when an assertion throws.
 */
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.FrameworkUnitTests;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors;
using JaltaTec.UnitTests.Web.PageModels.Report;
using JaltaTec.UnitTests.Web.PageModels.Report.Views;
using SelectedRowsStyle = Welnotec.Components.Page.ReportViewer.SelectedRowsStyle;
using System;
using System.Linq;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Report.Views
{
    internal partial class ReportGridViewTest : BaseUnitTest
    {
        /// <summary>
        /// Moves "Account Type" from position 1 two places right and expects it to end last, at
        /// position 3. The other columns keep their order, and the values of both the moved column
        /// and "Account Id" must match what they were before the move.
        /// </summary>
        [NUnit.Framework.Test]
        public void ChangeColumnPositionsTest()
        {
            // Accounts are read through the service layer with the current user context, outside
            // the browser lambda, so the expected values are fixed before the UI is touched.
            var testAccounts = AccountService.Instance.GetAll(UserContextHolder.GetCurrent());
            // Both expected arrays are ordered by AccountID, so the value assertions rely on the
            // report listing its rows in that same order.
            var initialAccountIdvalues = testAccounts.OrderBy(t => t.AccountID).Select(t => t.AccountID).ToArray();
            // string.Format with "{0}" turns each AccountType into its default string form, which
            // is the text compared with the grid cells.
            var initialAccountTypevalues = testAccounts.OrderBy(t => t.AccountID).Select(t => string.Format("{0}", t.AccountType)).ToArray();

            WebTestRunner.RunTest(driver =>
            {
                // The home page is opened on the grid-view folder, and the spinner wait comes
                // before any component lookup.
                var page = new HomePage(driver, GRID_VIEW_FOLDER_ID);
                page.WaitForPortalSpinner();

                // The same component ID is used by every test here; SetMode(Grid) makes the report
                // list a grid whose rows offer actions such as "Run Report".
                var viewer = page.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e").SetMode(ReportViewMode.Grid);
                viewer.ReportViewer.WaitUntilSpinnerGone();

                var reportName = "BasicGridViewTestReport";
                // Starts the report from its row in the folder grid; the dialog that opens is then
                // located by the same report name.
                viewer.ReportViewer.GridView.ExecuteActionForRow(reportName, "Run Report");
                var reportDialog = new RunReportDialog(page, reportName);
                // The dialog's viewer is put into Grid mode so that the GridView checks below
                // apply to it.
                reportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;

                // These load checks sit before the try, so if they fail the finally reset is never
                // reached.
                FrameworkUnitTestAssertion.Assert(reportDialog.ReportViewerPart.IsReportViewerPartLoaded(), "'" + reportName + "' report not loaded");
                FrameworkUnitTestAssertion.Assert(reportDialog.ReportViewerPart.GridView.IsViewLoaded(), "Report not loaded with Grid View");

                var accountTypeColumnName = "Account Type";
                // Positions are zero-based: "Account Id" is 0 and "Account Type" is 1 in the
                // initial layout.
                var accountTypeColumnPosition = 1;
                var columnNames = new string[] { "Account Id", accountTypeColumnName, "Email Address", "Entity Name" };
                // After a move of two places, index 1 becomes index 3; "Email Address" and "Entity
                // Name" each shift left by one, to 1 and 2.
                var expectedColumnNames = new string[] { "Account Id", "Email Address", "Entity Name", accountTypeColumnName };
                try
                {
                    reportDialog.ReportViewerPart.GridView.AssertExpectedColumnNames(columnNames, "Fail : Report : Grid view Column names from loaded report viewer is not matching with expected values", 5);
                    reportDialog.ReportViewerPart.GridView.AssertColumnValues(accountTypeColumnName, accountTypeColumnPosition, initialAccountTypevalues, "Fail : Report : '"+ accountTypeColumnName + "' Column data values not matching with expected values", 5);
                    reportDialog.ReportViewerPart.GridView.AssertColumnValues("Account Id", 0, initialAccountIdvalues, "Fail : Report : 'Account ID' Column data values not matching with expected values", 5);

                    // MoveColumnRight(name, 2) on a column at position 1 targets position 3, which
                    // is the last of the four columns.
                    reportDialog.ReportViewerPart.ReportHeader.ClickOnGridFilter().MoveColumnRight(accountTypeColumnName, 2);
                    reportDialog.ReportViewerPart.GridView.AssertExpectedColumnNames(expectedColumnNames, "Fail : Report : After performing move column operation, Grid view Column names not matching with expected values", 5);
                    // The moved column is now looked up at position 3 with the same values, so the
                    // move must change the column order without reordering rows.
                    reportDialog.ReportViewerPart.GridView.AssertColumnValues(accountTypeColumnName, 3, initialAccountTypevalues, "Fail : Report : After performing move column operation, '"+accountTypeColumnName+"' Column data values not matching with expected values", 5);
                    reportDialog.ReportViewerPart.GridView.AssertColumnValues("Account Id", 0, initialAccountIdvalues, "Fail : Report : After performing move column operation, 'Account Id' Column data values not matching with expected values", 5);
                }
                finally
                {
                    // Runs whether the try block passed or threw.
                    reportDialog.ReportViewerPart.ReportHeader.CheckReportHeaderDialogAndReset();
                }
            });
        }

        /// <summary>
        /// Sets the "Account Type" column to a width of 300, then 50, checking each width. Reset
        /// must then bring it back to the width read before any change.
        /// </summary>
        [NUnit.Framework.Test]
        public void ResizeColumnTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                var page = new HomePage(driver, GRID_VIEW_FOLDER_ID);
                page.WaitForPortalSpinner();

                var viewer = page.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e").SetMode(ReportViewMode.Grid);
                viewer.ReportViewer.WaitUntilSpinnerGone();

                var reportName = "GridStretchModOffReport";
                viewer.ReportViewer.GridView.ExecuteActionForRow(reportName, "Run Report");
                var reportDialog = new RunReportDialog(page, reportName);
                reportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;

                FrameworkUnitTestAssertion.Assert(reportDialog.ReportViewerPart.IsReportViewerPartLoaded(), "'" + reportName + "' report not loaded");
                FrameworkUnitTestAssertion.Assert(reportDialog.ReportViewerPart.GridView.IsViewLoaded(), "Report not loaded with Grid View");

                var columnName = "Account Type";
                var columnPosition = 1;
                try
                {
                    // The width is captured before any resize, because it is the expected value
                    // after Reset.
                    var originalWidth = reportDialog.ReportViewerPart.GridView.GetColumnWidth(columnName, columnPosition);

                    // The grid filter is opened again for each action rather than reusing one
                    // returned object.
                    reportDialog.ReportViewerPart.ReportHeader.ClickOnGridFilter().ResizeColumn(columnName, 300);
                    reportDialog.ReportViewerPart.GridView.AssertColumnWidth(columnName, columnPosition, 300);

                    // Going from 300 to 50 checks that a column can shrink as well as grow.
                    reportDialog.ReportViewerPart.ReportHeader.ClickOnGridFilter().ResizeColumn(columnName, 50);
                    reportDialog.ReportViewerPart.GridView.AssertColumnWidth(columnName, columnPosition, 50);

                    // Reset is expected to restore the captured width, not either of the widths
                    // set above.
                    reportDialog.ReportViewerPart.ReportHeader.ClickOnGridFilter().Reset();
                    reportDialog.ReportViewerPart.GridView.AssertColumnWidth(columnName, columnPosition, originalWidth);
                }
                finally
                {
                    // Runs even if a width assertion fails partway.
                    reportDialog.ReportViewerPart.ReportHeader.CheckReportHeaderDialogAndReset();
                }
            });
        }

        /// <summary>
        /// Adds "Email Address" to a report that has two default columns, checks that it appears
        /// after them, then checks that Reset leaves only the defaults.
        /// </summary>
        [NUnit.Framework.Test]
        public void CanAddColumnsTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                var page = new HomePage(driver, GRID_VIEW_FOLDER_ID);
                page.WaitForPortalSpinner();

                var viewer = page.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e").SetMode(ReportViewMode.Grid);
                viewer.ReportViewer.WaitUntilSpinnerGone();

                var reportName = "ReportWithAddColumnEnabled";
                viewer.ReportViewer.GridView.ExecuteActionForRow(reportName, "Run Report");
                var reportDialog = new RunReportDialog(page, reportName);
                reportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;

                FrameworkUnitTestAssertion.Assert(reportDialog.ReportViewerPart.IsReportViewerPartLoaded(), "'" + reportName + "' report not loaded");
                FrameworkUnitTestAssertion.Assert(reportDialog.ReportViewerPart.GridView.IsViewLoaded(), "Report not loaded with Grid View");

                try
                {
                    // The report opens with these two columns, in this order.
                    var originalColumnNames = new string[] { "Account Id", "Account Type" };
                    reportDialog.ReportViewerPart.GridView.AssertExpectedColumnNames(originalColumnNames, "Fail : Report : Names of default columns are not matching with expected column names", 5);

                    var gridView = reportDialog.ReportViewerPart.ReportHeader.ClickOnGridFilter();
                    var addColumnEmailAddress = "Email Address";
                    // AddColumn stages the column, and Apply commits it; the spinner wait keeps
                    // the name check from reading the grid before it reloads.
                    gridView.AddColumn(addColumnEmailAddress);
                    gridView.Apply();
                    reportDialog.ReportViewerPart.WaitUntilSpinnerGone();
                    // The added column is expected at the end, after the existing columns.
                    var expectedColumnNamesAfterAddingNewColumns= new string[] { "Account Id", "Account Type", addColumnEmailAddress};
                    reportDialog.ReportViewerPart.GridView.AssertExpectedColumnNames(expectedColumnNamesAfterAddingNewColumns, "Fail : Report : After adding new column, Names of All columns not matching with Expected names", 5);

                    reportDialog.ReportViewerPart.ReportHeader.ClickOnGridFilter().Reset();
                    // The spinner wait again comes before reading column names, this time after
                    // Reset.
                    reportDialog.ReportViewerPart.WaitUntilSpinnerGone();
                    reportDialog.ReportViewerPart.GridView.AssertExpectedColumnNames(originalColumnNames, "Fail : Report : Names of default columns are not matching with expected column names after clicking on the reset icon", 5);
                }
                finally
                {
                    reportDialog.ReportViewerPart.ReportHeader.CheckReportHeaderDialogAndReset();
                }
            });
        }

        /// <summary>
        /// Adds "Email Address", retitles it "New Email" in the property dialog, and checks its
        /// values and column actions. It then retitles "Account Id" to "Account No" from the grid
        /// header and deletes the added column, so each step starts from the layout left by the one
        /// before.
        /// </summary>
        [NUnit.Framework.Test]
        public void CanAddColumnsWithEditedProperties()
        {
            var accounts = AccountService.Instance.GetAll(UserContextHolder.GetCurrent());
            // Email addresses ordered by AccountID are the expected values for the added column at
            // index 2.
            var expectedEmailId = accounts.OrderBy(t => t.AccountID).Select(t => t.EmailAddress).ToArray();

            WebTestRunner.RunTest(driver =>
            {
                var page = new HomePage(driver, GRID_VIEW_FOLDER_ID);
                page.WaitForPortalSpinner();

                var viewer = page.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e").SetMode(ReportViewMode.Grid);
                viewer.ReportViewer.WaitUntilSpinnerGone();

                var reportName = "ReportWithAddColumnEnabled";
                viewer.ReportViewer.GridView.ExecuteActionForRow(reportName, "Run Report");
                var reportDialog = new RunReportDialog(page, reportName);
                reportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;

                FrameworkUnitTestAssertion.Assert(reportDialog.ReportViewerPart.IsReportViewerPartLoaded(), "'" + reportName + "' report not loaded");
                FrameworkUnitTestAssertion.Assert(reportDialog.ReportViewerPart.GridView.IsViewLoaded(), "Report not loaded with Grid View");
                // An extra spinner wait here, before the first column check.
                reportDialog.ReportViewerPart.WaitUntilSpinnerGone();

                try
                {
                    var originalColumnNames = new string[] { "Account Id", "Account Type" };
                    reportDialog.ReportViewerPart.GridView.AssertExpectedColumnNames(originalColumnNames, "Fail : Report : Names of default columns are not matching with expected column names", 5);

                    var gridView = reportDialog.ReportViewerPart.ReportHeader.ClickOnGridFilter();
                    // Fails early if the add-column link is missing, before AddColumn is
                    // attempted.
                    FrameworkUnitTestAssertion.Assert(gridView.HasAddColumnLink(10), "Fail : Report : Column adding feature is enable, still add column icon is not found on report viewer");

                    var addColumnEmailAddress = "Email Address";
                    gridView.AddColumn(addColumnEmailAddress);
                    // The column editor must list the staged column before it can be edited.
                    gridView.ColumnEditor.AssertHasColumns(new string[] { addColumnEmailAddress});
                    gridView.ColumnEditor.EditColumn(addColumnEmailAddress);
                    // The property dialog is found by its title, "Edit " followed by the column
                    // name, and is flagged as a column property editor.
                    var propertyDialog = new PropertyGridDialog(page, "Edit " + addColumnEmailAddress) { IsColumnPropertyEditorDialog = true };

                    var columnTitle = "New Email";
                    var editor = propertyDialog.PropertyGrid.GetEditorByDataLabel<StringEditor>("Title");
                    // Clear runs first so the old title is not left beside the new text.
                    editor.Clear();
                    editor.Text = columnTitle;

                    propertyDialog.SubmitValueOnPropertyGrid();
                    // Checks that the property grid closed before Apply is pressed on the grid
                    // filter.
                    FrameworkUnitTestAssertion.Assert(propertyDialog.PropertyGrid.IsPropertyGridClosed(), "Fail : Report : After Clicking on 'OK button' on property grid, it is expected that it will close, but here it does not closed");
                    gridView.Apply();

                    // The dialog object is rebuilt after Apply, and later lookups use the new one;
                    // because the variable is reassigned, the finally block resets whichever
                    // dialog object was built last.
                    reportDialog = new RunReportDialog(page, reportName);
                    reportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;
                    var expectedColumnNamesAfterAddingNewColumns = new string[] { "Account Id", "Account Type", columnTitle };
                    reportDialog.ReportViewerPart.GridView.AssertExpectedColumnNames(expectedColumnNamesAfterAddingNewColumns, "Fail : Report : After adding new column, Names of All columns not matching with Expected names", 5);
                    // Values are located with the source name "Email Address" at index 2 even
                    // though the header now reads "New Email".
                    reportDialog.ReportViewerPart.GridView.AssertColumnValues(addColumnEmailAddress, 2, expectedEmailId, "Fail : Report : Newly Added  '"+ columnTitle + "' column data values not matching with expected values.", 5);
                    // The added column must offer both delete and edit actions; "Account Id" at
                    // index 0 is checked only for edit.
                    FrameworkUnitTestAssertion.Assert(reportDialog.ReportViewerPart.GridView.HasColumnActionPresent(columnTitle, 2, GridViewAction.deleteColumn), "Fail : Report : Delete column icon not found on '"+columnTitle+"' column.");
                    FrameworkUnitTestAssertion.Assert(reportDialog.ReportViewerPart.GridView.HasColumnActionPresent(columnTitle, 2, GridViewAction.editColumn), "Fail : Report : Edit column icon not found on '"+columnTitle+"' column.");
                    FrameworkUnitTestAssertion.Assert(reportDialog.ReportViewerPart.GridView.HasColumnActionPresent("Account Id", 0, GridViewAction.editColumn), "Fail : Report : Edit column icon not found on 'Account Id' column.");

                    // The same variable is reused to hold "Account Id", and its editor is opened
                    // straight from the grid header rather than from the column editor.
                    addColumnEmailAddress = "Account Id";
                    reportDialog.ReportViewerPart.GridView.OpenColumnPropertiesEditor(addColumnEmailAddress);
                    propertyDialog = new PropertyGridDialog(page, "Edit " + addColumnEmailAddress) { IsColumnPropertyEditorDialog = true };
                    editor = propertyDialog.PropertyGrid.GetEditorByDataLabel<StringEditor>("Title");
                    editor.Clear();
                    editor.Text = "Account No";
                    propertyDialog.SubmitValueOnPropertyGrid();
                   
                    // This change is committed with ApplyCurrentGridFilterLayerChanges instead of
                    // the grid filter's Apply, then the dialog is rebuilt before checking.
                    reportDialog.ReportViewerPart.GridView.ApplyCurrentGridFilterLayerChanges();
                    reportDialog = new RunReportDialog(page, reportName);
                    reportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;
                    // Only the first title changes; "Account Type" and the added column keep their
                    // names and positions.
                    expectedColumnNamesAfterAddingNewColumns = new string[] { "Account No", "Account Type", columnTitle };
                    reportDialog.ReportViewerPart.GridView.AssertExpectedColumnNames(expectedColumnNamesAfterAddingNewColumns, "Fail : Report : Title of 'Account Id' column is not changed to 'Account No' even after changing its title from column property editor dialog", 5);

                    // Deletes the added column by its new title, then waits for the portal spinner
                    // and rebuilds the dialog before checking.
                    reportDialog.ReportViewerPart.ReportHeader.ClickOnGridFilter().ClickOnDeleteColumn(columnTitle);
                    page.WaitForPortalSpinner();
                    reportDialog = new RunReportDialog(page, reportName);
                    reportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;
                    // Two columns remain, and the first keeps the "Account No" title set earlier.
                    expectedColumnNamesAfterAddingNewColumns = new string[] { "Account No", "Account Type"};
                    reportDialog.ReportViewerPart.GridView.AssertExpectedColumnNames(expectedColumnNamesAfterAddingNewColumns, "Fail : Report : '"+ columnTitle + "' column is still visible even after delete column action performed on it", 5);
                }
                finally
                {
                    reportDialog.ReportViewerPart.ReportHeader.CheckReportHeaderDialogAndReset();
                }
            });
        }

        /// <summary>
        /// Runs four reports, each set up with a different SelectedRowsStyle, and for each one
        /// checks the style with 0 before any selection and with 1 after selecting the row with ID
        /// "1".
        /// </summary>
        [NUnit.Framework.Test]
        public void SelectedRowStyleTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                var page = new HomePage(driver, GRID_VIEW_FOLDER_ID);
                page.WaitForPortalSpinner();
                var viewer = page.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e").SetMode(ReportViewMode.Grid);

                viewer.ReportViewer.WaitUntilSpinnerGone();

                var reportName = "ReportRowLeftRightIndicator";
                viewer.ReportViewer.GridView.ExecuteActionForRow(reportName, "Run Report");
                var dialog = new RunReportDialog(page, reportName);
                dialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;
                // The dialog spinner wait comes before the load checks and the style checks.
                dialog.WaitUntilSpinnerGone();

                FrameworkUnitTestAssertion.Assert(dialog.ReportViewerPart.IsReportViewerPartLoaded(), "'" + reportName + "' report not loaded");
                FrameworkUnitTestAssertion.Assert(dialog.ReportViewerPart.GridView.IsViewLoaded(), "Report not loaded with Grid View");
                try
                {
                    //LeftRight IndicatorType
                    dialog.ReportViewerPart.GridView.HasSelectedRowIndicatorType(0, SelectedRowsStyle.LeftRightIndicator);
                    dialog.ReportViewerPart.GridView.SelectRowById("1");
                    dialog.ReportViewerPart.GridView.HasSelectedRowIndicatorType(1, SelectedRowsStyle.LeftRightIndicator);
                    // Each dialog is closed before the next report is started from the folder grid
                    // held in viewer.
                    dialog.CloseReportDialog();

                    //RowBackground Indicator Type
                    reportName = "ReportRowBackGround";
                    // The same start, Grid mode and spinner sequence repeats for each report, with
                    // only the name and the expected style changing.
                    viewer.ReportViewer.GridView.ExecuteActionForRow(reportName, "Run Report");
                    dialog = new RunReportDialog(page, reportName);
                    dialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;
                    dialog.WaitUntilSpinnerGone();
                    dialog.ReportViewerPart.GridView.HasSelectedRowIndicatorType(0, SelectedRowsStyle.RowBackgroundOnly);
                    dialog.ReportViewerPart.GridView.SelectRowById("1");
                    dialog.ReportViewerPart.GridView.HasSelectedRowIndicatorType(1, SelectedRowsStyle.RowBackgroundOnly);
                    dialog.CloseReportDialog();

                    //LeftIndicator Type
                    reportName = "ReportRowLeftIndicator";
                    viewer.ReportViewer.GridView.ExecuteActionForRow(reportName, "Run Report");
                    dialog = new RunReportDialog(page, reportName);
                    dialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;
                    dialog.WaitUntilSpinnerGone();
                    dialog.ReportViewerPart.GridView.HasSelectedRowIndicatorType(0, SelectedRowsStyle.LeftIndicator);
                    dialog.ReportViewerPart.GridView.SelectRowById("1");
                    dialog.ReportViewerPart.GridView.HasSelectedRowIndicatorType(1, SelectedRowsStyle.LeftIndicator);
                    dialog.CloseReportDialog();

                    //RowBackgound_RightIndicator Type
                    reportName = "ReportRowBackgroundRightIndicator";
                    viewer.ReportViewer.GridView.ExecuteActionForRow(reportName, "Run Report");
                    dialog = new RunReportDialog(page, reportName);
                    dialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;
                    dialog.WaitUntilSpinnerGone();
                    dialog.ReportViewerPart.GridView.HasSelectedRowIndicatorType(0, SelectedRowsStyle.RowBackgroundRightIndicator);
                    dialog.ReportViewerPart.GridView.SelectRowById("1");
                    dialog.ReportViewerPart.GridView.HasSelectedRowIndicatorType(1, SelectedRowsStyle.RowBackgroundRightIndicator);
                }
                finally
                {
                    // Because dialog is reassigned for each report, this resets the viewer part of
                    // the dialog opened last.
                    CommonReportViewTest.ResetReport(dialog.ReportViewerPart);
                }
            });
        }
    }
}
