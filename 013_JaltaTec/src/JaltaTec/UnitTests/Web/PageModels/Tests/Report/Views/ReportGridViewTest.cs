/*
 * Browser tests for the report viewer's grid mode, each run inside WebTestRunner. Each test opens
 * a portal page, waits for its spinner, switches the list's viewer part to Grid mode, and runs a
 * named report through that row's "Run Report" action. It then checks the dialog that opens
 * through the RunReportDialog page model. BasicTest compares column headers and cell values and
 * opens edit dialogs from rows. BasicGroupingTest uses a flow to add data, then groups, collapses,
 * expands, deletes, ungroups and resets through the report header. MulitLevelGroupingTest stacks
 * two grouping levels on the grid and removes one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NUnit.Framework;
using TorveNor.Utilities.FrameworkUnitTests;
using TorveNor.ServiceLayer.Services.Accounts;
using OpenQA.Selenium.Remote;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Design.Flow;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.Report;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors;
using TorveNor.Utilities;
using JaltaTec.UnitTests.Web.PageModels.Report.Common;
using JaltaTec.UnitTests.Web.PageModels.Report.Views;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Report.Views
{
    [TestFixture]
    internal partial class ReportGridViewTest : BaseUnitTest
    {
        /// <summary>
        /// Runs three reports one after another from the same list viewer. The list viewer is
        /// reused after each report dialog closes, so each dialog must be closed before the next
        /// row action is run on the list grid.
        /// </summary>
        [Test]
        public void BasicTest()
        {
            // Accounts are read through the service layer under the current user context before
            // the browser starts. They become the expected Email Address values further down.
            var accounts = AccountService.Instance.GetAll(UserContextHolder.GetCurrent());
            WebTestRunner.RunTest((driver) =>
            {
                // The page is built from its id and "List". WaitForPortalSpinner runs before the
                // component lookup so the viewer is not searched for while the page is still
                // loading.
                HomePage homePage = new HomePage(driver, "a2f90638-e183-11e7-b04a-902b34bb47a3", "List");
                homePage.WaitForPortalSpinner();
                // SetMode returns the viewer part, so Grid mode is set in the same chain as the
                // lookup. The GridView calls below rely on that mode.
                ReportViewerPart reportViewer = homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e").SetMode(ReportViewMode.Grid);
                reportViewer.ReportViewer.WaitUntilSpinnerGone();
                string reportName = "BasicTestReport";
                // Row actions are addressed by the text of a row, here the report name. The dialog
                // object built next is located by that same name.
                reportViewer.ReportViewer.GridView.ExecuteActionForRow(reportName, "Run Report");
                RunReportDialog reportDialog = new RunReportDialog(homePage, reportName);
                // The dialog has its own viewer part, separate from the list viewer, so Grid mode
                // is set again on it before its grid is queried.
                reportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;
                FrameworkUnitTestAssertion.Assert(reportDialog.ReportViewerPart.IsReportViewerPartLoaded(), $"'{reportName}' report not loaded");
                FrameworkUnitTestAssertion.Assert(reportDialog.ReportViewerPart.GridView.IsViewLoaded(), "Report not loaded with Grid View");
                // Header order matters here: "Email Address" sits at zero-based position 1, the
                // index passed for that column below.
                string[] expectedCloumnNames = new string[] {"Account Id","Email Address","Account Type","Created On Date"};
                reportDialog.ReportViewerPart.GridView.AssertExpectedColumnNames(
                        expectedCloumnNames,
                        "Fail : Report : Grid view Column names from loaded report viewer is not matching with expected values",
                        5);
                // Emails are sorted before comparison. For example, accounts with "b@x" and "a@x"
                // give ["a@x", "b@x"], so "a@x" becomes the row used for the edit action below.
                var expectedEmailAddresses = accounts.OrderBy(t => t.EmailAddress).Select(t => t.EmailAddress).ToArray();
                reportDialog.ReportViewerPart.GridView.AssertColumnValues(
                    "Email Address",
                    1,
                    expectedEmailAddresses, 
                    "Fail : Report : Specified Column data values not matching with expected values",
                    5);
                // Indexing element 0 needs at least one account. The row is found by its email
                // text, which is the first value after sorting.
                reportDialog.ReportViewerPart.GridView.ExecuteActionForRow(expectedEmailAddresses[0], "Edit Account");
                // The edit dialog is located by the title "Edit Entity", although the row action
                // is named "Edit Account".
                PropertyGridDialog propertyGridPopup = new PropertyGridDialog(homePage, "Edit Entity");
                StringEditor emailEditor = propertyGridPopup.PropertyGrid.GetEditorByDataLabel<StringEditor>("Email");
                FrameworkUnitTestAssertion.Assert(emailEditor.IsLoaded(), "Fail: 'Email' editor is expected to be loaded");
                // MatchTextWithWait waits for the editor to show the email of the row whose action
                // was run. The failure message reads Text again to report what was actually shown.
                FrameworkUnitTestAssertion.Assert(emailEditor.MatchTextWithWait( expectedEmailAddresses[0]), 
                    $"Fail: 'Email' editor is expected to have value: '{expectedEmailAddresses[0]}', but actual value is {emailEditor.Text} ");
                // The headers are checked again while the edit dialog is still open, confirming
                // that opening it left the report grid's columns as they were.
                reportDialog.ReportViewerPart.GridView.AssertExpectedColumnNames(
                        expectedCloumnNames,
                        "Fail : Report : Grid view Column names from loaded report viewer is not matching with expected values",
                        5);
                // Dialogs close innermost first: property grid, then report dialog. The list
                // viewer's spinner must then be gone before its grid is checked and used again.
                propertyGridPopup.Close();
                reportDialog.CloseReportDialog();
                reportViewer.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(reportViewer.ReportViewer.GridView.IsViewLoaded(), "Report not loaded with Grid View");
                // Second report, run from the same list grid after the first dialog has closed.
                reportViewer.ReportViewer.GridView.ExecuteActionForRow("DataFromFlowReport", "Run Report");
                reportViewer.WaitUntilSpinnerGone();
                // The dialog object is created only after the list viewer's spinner is gone, and
                // is then switched to Grid mode like the first one.
                reportDialog = new RunReportDialog(homePage, "DataFromFlowReport");
                reportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;
                FrameworkUnitTestAssertion.Assert(reportDialog.ReportViewerPart.GridView.IsViewLoaded(), "Report not loaded with Grid View");
                // "Sample" is the row text used to find the row whose Edit action opens "Edit
                // Person Info".
                reportDialog.ReportViewerPart.GridView.ExecuteActionForRow("Sample", "Edit");
                PropertyGridDialog personInfoPropertyGridPopup = new PropertyGridDialog(homePage, "Edit Person Info");
                StringEditor firstNameStringEditor = personInfoPropertyGridPopup.PropertyGrid.GetEditorByDataLabel<StringEditor>("FirstName");
                // The first name must read "Jordan" before it is changed, which checks that the
                // editor loaded the row's data.
                FrameworkUnitTestAssertion.Assert(firstNameStringEditor.MatchTextWithWait("Jordan"),
                    $"Fail: 'FirstName' field does not has expected value, expected value as 'Jordan' but getting '{firstNameStringEditor.Text}'.");
                // Clear runs before the new text is set, so the following wait compares against
                // "Bob" alone.
                firstNameStringEditor.Clear();
                firstNameStringEditor.Text = "Bob";
                FrameworkUnitTestAssertion.Assert(firstNameStringEditor.MatchTextWithWait("Bob"),
                    $"Fail: 'FirstName' field does not has new given value, expected value as 'Bob' but getting '{firstNameStringEditor.Text}'.");
                // IsDialogClosed is asserted before the report dialog is closed. The next row
                // action therefore runs on the list grid without the edit dialog in the way.
                personInfoPropertyGridPopup.Close();
                FrameworkUnitTestAssertion.Assert(personInfoPropertyGridPopup.IsDialogClosed(),
                    "Fail: 'Edit Person Info' dialog does not gets closed after closing it ");
                reportDialog.CloseReportDialog();
                // Third report, whose field names end in trailing zeros.
                reportViewer.ReportViewer.GridView.ExecuteActionForRow("ReportWithTrailingZerosOnFieldName", "Run Report");
                reportDialog = new RunReportDialog(homePage, "ReportWithTrailingZerosOnFieldName");
                reportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;
                FrameworkUnitTestAssertion.Assert(reportDialog.ReportViewerPart.IsReportViewerPartLoaded(), $"'ReportWithTrailingZerosOnFieldName' report not loaded");
                FrameworkUnitTestAssertion.Assert(reportDialog.ReportViewerPart.GridView.IsViewLoaded(), "Report not loaded with Grid View");
                // Six headers where "T 10" appears twice, at zero-based positions 1 and 5. For
                // that reason the value checks below pass a column index as well as a name.
                string[] expectedCloumnNamesForReportWithTrailingZerosOnFieldName = new string[] { "T 11", "T 10", "T 100", "T 101", "T 1010", "T 10" };
                reportDialog.ReportViewerPart.GridView.AssertExpectedColumnNames(
                        expectedCloumnNamesForReportWithTrailingZerosOnFieldName,
                        "Fail : Report : Columns Name with trailing zeros on 'ReportWithTrailingZerosOnFieldName' does not match with expected values",
                        5);
                string[] expectedValues1 = new string[] { "T11", "Ta11" };
                // Each check passes the header text and its position. It expects two cells: the
                // header without its space, and the same with "Ta". Empty values are kept and
                // cells are trimmed before comparing.
                FrameworkUnitTestAssertion.Assert( reportDialog.ReportViewerPart.GridView.ColumnHasExpectedValuesWithWait("T 11", 0, expectedValues1, removeEmptyValues: false, trim: true),
                            "Fail : Report : Column data values not matching with expected values when column names has Trailing zeros");
                string[] expectedValues2 = new string[] { "T10", "Ta10" };
                // First "T 10" column, at index 1. The second one at index 5 is checked last with
                // the same expected values.
                FrameworkUnitTestAssertion.Assert(reportDialog.ReportViewerPart.GridView.ColumnHasExpectedValuesWithWait("T 10", 1, expectedValues2, removeEmptyValues: false, trim: true),
                            "Fail : Report : Column data values not matching with expected values when column names has Trailing zeros");
                string[] expectedValues3 = new string[] { "T100", "Ta100" };
                // Index 2 is "T 100"; its values must differ from "T 10", for example "T100"
                // rather than "T10".
                FrameworkUnitTestAssertion.Assert(reportDialog.ReportViewerPart.GridView.ColumnHasExpectedValuesWithWait("T 100", 2, expectedValues3, removeEmptyValues: false, trim: true),
                            "Fail : Report : Column data values not matching with expected values when column names has Trailing zeros");
                string[] expectedValues4 = new string[] { "T101", "Ta101" };
                FrameworkUnitTestAssertion.Assert(reportDialog.ReportViewerPart.GridView.ColumnHasExpectedValuesWithWait("T 101", 3, expectedValues4, removeEmptyValues: false, trim: true),
                            "Fail : Report : Column data values not matching with expected values when column names has Trailing zeros");
                string[] expectedValues5 = new string[] { "T1010", "Ta1010" };
                // Longest name, "T 1010", at index 4, expected as "T1010" and "Ta1010".
                FrameworkUnitTestAssertion.Assert(reportDialog.ReportViewerPart.GridView.ColumnHasExpectedValuesWithWait("T 1010", 4, expectedValues5, removeEmptyValues: false, trim: true),
                            "Fail : Report : Column data values not matching with expected values when column names has Trailing zeros");
                string[] expectedValues6 = new string[] { "T10", "Ta10" };
                // Second "T 10" column, at index 5. Together with index 1, this shows both columns
                // that share the same header keep the same data.
                FrameworkUnitTestAssertion.Assert(reportDialog.ReportViewerPart.GridView.ColumnHasExpectedValuesWithWait("T 10", 5, expectedValues6, removeEmptyValues: false, trim: true),
                            "Fail : Report : Column data values not matching with expected values when column names has Trailing zeros");
            });
        }
        /// <summary>
        /// Checks grouping by "Bike Model" through the header filter. It covers the expand state of
        /// the group rows across collapse-all, a single click, a row delete and expand-all, then
        /// removal, re-adding and a reset.
        /// </summary>
        [Test]
        public void BasicGroupingTest()
        {
            WebTestRunner.RunTest((driver) => {
                // Started with true before the page opens, so the rows this report groups exist
                // when the report runs.
                FlowEngine.StartSyncFlow("381df1aa-7b1e-11ea-9485-1c1b0d5450bd",
                            new DataPair("True To ADD/False To REMOVE", true));
                // Declared outside the try and left null so the finally block can tell whether a
                // dialog was ever created.
                RunReportDialog reportDialog = null;
                // The try starts right after the data is added, so the finally always runs the
                // same flow with false to undo it, even when the report fails to load, and resets
                // the header so later tests see the report without grouping.
                try
                {
                    HomePage homePage = new HomePage(driver, "1100e4c3-7b1e-11ea-9485-1c1b0d5450bd", "List");
                    homePage.WaitForPortalSpinner();
                    ReportViewerPart reportViewer = homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e").SetMode(ReportViewMode.Grid);
                    reportViewer.ReportViewer.WaitUntilSpinnerGone();
                    string reportName = "AdvanceTestReport";
                    reportViewer.ReportViewer.GridView.ExecuteActionForRow(reportName, "Run Report");
                    reportDialog = new RunReportDialog(homePage, reportName);
                    reportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;
                    FrameworkUnitTestAssertion.Assert(reportDialog.ReportViewerPart.IsReportViewerPartLoaded(), $"'{reportName}' report not loaded");
                    FrameworkUnitTestAssertion.Assert(reportDialog.ReportViewerPart.GridView.IsViewLoaded(), "Report not loaded with Grid View");
                    string groupingcoumnBikeModel = "Bike Model";
                    // Grid mode is set a second time and the dialog's spinner waited on before the
                    // default grouping state is checked.
                    reportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;
                    reportDialog.ReportViewerPart.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(reportDialog.ReportViewerPart.GridView.IsViewLoaded(), "Report is not loaded with default grid view");
                    // Without grouping, no group row may appear at first.
                    FrameworkUnitTestAssertion.Assert(!reportDialog.ReportViewerPart.GridView.CheckAnyGroupingRowPresent(),
                        "Fail : Report : No grouping is applied by default, But still it is showing some grouping on report viewer part.");
                    // ClickOnConfigurationIcon is called in pairs: the first call opens the header
                    // dialog and the second closes it. Here the expand/collapse action must be
                    // absent while nothing is grouped.
                    reportDialog.ReportViewerPart.ReportHeader.ClickOnConfigurationIcon();
                    FrameworkUnitTestAssertion.Assert(!reportDialog.ReportViewerPart.ReportHeader.HasActionButtonsPresent(HeaderDialogActions.ExpandCollapse),
                       "Fail : Report : As no grouping is applied, All grouping collapse-expand button should not be displayed on Header Dialog.");
                    reportDialog.ReportViewerPart.ReportHeader.ClickOnConfigurationIcon();
                    // ClickOnGridFilter returns a filter builder, so adding the grouping and
                    // applying it happen in one chain.
                    reportDialog.ReportViewerPart.ReportHeader.ClickOnGridFilter().AddGrouping(groupingcoumnBikeModel).Apply();
                    // All three group rows start expanded after grouping, and rows 0, 4 and 8 are
                    // checked with the same state.
                    reportDialog.ReportViewerPart.GridView.HasExpandedIconOnGroupingRow(new GroupRow("Commuter"), true);
                    reportDialog.ReportViewerPart.GridView.HasExpandedIconOnGroupingRow(new GroupRow("Cruiser"), true);
                    reportDialog.ReportViewerPart.GridView.HasExpandedIconOnGroupingRow(new GroupRow("Sport"), true);
                    // The row-index checks below mirror the group checks: when only Cruiser is
                    // expanded, only row 4 is expected expanded.
                    reportDialog.ReportViewerPart.GridView.HasRowExpandedByRowIndex(0, true);
                    reportDialog.ReportViewerPart.GridView.HasRowExpandedByRowIndex(4, true);
                    reportDialog.ReportViewerPart.GridView.HasRowExpandedByRowIndex(8, true);
                    // The expand/collapse button must appear once grouping exists. Collapse-all is
                    // used from the open header dialog, and then the dialog is closed.
                    reportDialog.ReportViewerPart.ReportHeader.ClickOnConfigurationIcon();
                    FrameworkUnitTestAssertion.Assert(reportDialog.ReportViewerPart.ReportHeader.HasActionButtonsPresent(HeaderDialogActions.ExpandCollapse),
                       "Fail : Report : As grouping is applied, All grouping collapse-expand button should be displayed on Header Dialog.");
                    reportDialog.ReportViewerPart.ReportHeader.CollapseAllGroupings();
                    reportDialog.ReportViewerPart.ReportHeader.ClickOnConfigurationIcon();
                    // After collapse-all, every group and rows 0, 4 and 8 are expected collapsed.
                    reportDialog.ReportViewerPart.GridView.HasExpandedIconOnGroupingRow(new GroupRow("Commuter"), false);
                    reportDialog.ReportViewerPart.GridView.HasExpandedIconOnGroupingRow(new GroupRow("Cruiser"), false);
                    reportDialog.ReportViewerPart.GridView.HasExpandedIconOnGroupingRow(new GroupRow("Sport"), false);
                    reportDialog.ReportViewerPart.GridView.HasRowExpandedByRowIndex(0, false);
                    reportDialog.ReportViewerPart.GridView.HasRowExpandedByRowIndex(4, false);
                    reportDialog.ReportViewerPart.GridView.HasRowExpandedByRowIndex(8, false);
                    // Clicking one group row expands only that group. Cruiser and row 4 become
                    // expanded while the other two stay collapsed.
                    reportDialog.ReportViewerPart.GridView.ClickOnGropingRow(new GroupRow("Cruiser"));
                    reportDialog.ReportViewerPart.GridView.HasExpandedIconOnGroupingRow(new GroupRow("Cruiser"), true);
                    reportDialog.ReportViewerPart.GridView.HasRowExpandedByRowIndex(4, true);
                    // A row is deleted while only Cruiser is expanded. The checks after the
                    // confirmation show that the delete keeps that mixed expand state instead of
                    // expanding or collapsing all groups.
                    reportDialog.ReportViewerPart.GridView.ExecuteActionForRow("Enticer 125", "Delete");
                    // The confirmation box is located inside the report dialog by its "Delete"
                    // title and must be confirmed for the delete to go through.
                    ConfirmBoxDialog deleteConfirmationDialog = new ConfirmBoxDialog(reportDialog, "Delete");
                    deleteConfirmationDialog.ClickYes();
                    reportDialog.ReportViewerPart.GridView.HasExpandedIconOnGroupingRow(new GroupRow("Commuter"), false);
                    reportDialog.ReportViewerPart.GridView.HasExpandedIconOnGroupingRow(new GroupRow("Cruiser"), true);
                    reportDialog.ReportViewerPart.GridView.HasExpandedIconOnGroupingRow(new GroupRow("Sport"), false);
                    reportDialog.ReportViewerPart.GridView.HasRowExpandedByRowIndex(0, false);
                    reportDialog.ReportViewerPart.GridView.HasRowExpandedByRowIndex(4, true);
                    reportDialog.ReportViewerPart.GridView.HasRowExpandedByRowIndex(8, false);
                    // ClickOnConfigurationIcon returns the header, so expand-all is chained onto
                    // opening the dialog. The next call closes it.
                    reportDialog.ReportViewerPart.ReportHeader.ClickOnConfigurationIcon().ExpandAllGroupings();
                    reportDialog.ReportViewerPart.ReportHeader.ClickOnConfigurationIcon();
                    reportDialog.ReportViewerPart.GridView.HasExpandedIconOnGroupingRow(new GroupRow("Commuter"), true);
                    reportDialog.ReportViewerPart.GridView.HasExpandedIconOnGroupingRow(new GroupRow("Cruiser"), true);
                    reportDialog.ReportViewerPart.GridView.HasExpandedIconOnGroupingRow(new GroupRow("Sport"), true);
                    reportDialog.ReportViewerPart.GridView.HasRowExpandedByRowIndex(0, true);
                    reportDialog.ReportViewerPart.GridView.HasRowExpandedByRowIndex(4, true);
                    reportDialog.ReportViewerPart.GridView.HasRowExpandedByRowIndex(8, true);
                    // Removing the only grouping must leave no group rows and, after that, no
                    // expand/collapse button in the header dialog.
                    reportDialog.ReportViewerPart.ReportHeader.ClickOnGridFilter().RemoveGrouping(groupingcoumnBikeModel).Apply();
                    FrameworkUnitTestAssertion.Assert(!reportDialog.ReportViewerPart.GridView.CheckAnyGroupingRowPresent(),
                        "Fail : Report : grouping removed, But still it is showing some grouping on viewer.");

                    reportDialog.ReportViewerPart.ReportHeader.ClickOnConfigurationIcon();
                    FrameworkUnitTestAssertion.Assert(!reportDialog.ReportViewerPart.ReportHeader.HasActionButtonsPresent(HeaderDialogActions.ExpandCollapse),
                       "Fail : Report : As grouping is removed, All grouping collapse-expand button should not be displayed on Header Dialog.");
                    reportDialog.ReportViewerPart.ReportHeader.ClickOnConfigurationIcon();
                    // Grouping is added again so that Reset has something to clear.
                    reportDialog.ReportViewerPart.ReportHeader.ClickOnGridFilter().AddGrouping(groupingcoumnBikeModel).Apply();
                    FrameworkUnitTestAssertion.Assert(reportDialog.ReportViewerPart.GridView.CheckAnyGroupingRowPresent(),
                        $"Fail : Report :  Grouping Applied on column '{groupingcoumnBikeModel}', But not found any grouping row");
                    // Reset through the filter is expected to drop the grouping.
                    reportDialog.ReportViewerPart.ReportHeader.ClickOnGridFilter().Reset();

                    homePage.WaitForPortalSpinner();
                    // A new dialog object for the same report is built after the portal spinner
                    // clears. It is used to confirm that no grouping survives the reset.
                    reportDialog = (new RunReportDialog(homePage, reportName));
                    reportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;
                    FrameworkUnitTestAssertion.Assert(!reportDialog.ReportViewerPart.GridView.CheckAnyGroupingRowPresent(), 
                        "Fail : Report :  Report Viewer reseted, But still have some grouping on it");
                }
                finally
                {
                    FlowEngine.StartSyncFlow("381df1aa-7b1e-11ea-9485-1c1b0d5450bd",
                            new DataPair("True To ADD/False To REMOVE", false));
                    // Runs after the data-removal flow, so it uses the last dialog object, which
                    // is the one created after Reset when the try block completed. No dialog is
                    // reset if the report was never opened.
                    reportDialog?.ReportViewerPart.ReportHeader.CheckReportHeaderDialogAndReset();
                }
            });
        }
        /// <summary>
        /// Groups on "Is Married", then adds "Age" as a second level, and checks the group row
        /// labels at both levels before removing the second level.
        /// </summary>
        [Test]
        public void MulitLevelGroupingTest()
        {
            WebTestRunner.RunTest((driver) => {
                // The page is opened by GRID_VIEW_FOLDER_ID instead of a literal id.
                HomePage homePage = new HomePage(driver, GRID_VIEW_FOLDER_ID, "List");
                homePage.WaitForPortalSpinner();
                ReportViewerPart reportViewer = homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e").SetMode(ReportViewMode.Grid);
                reportViewer.ReportViewer.WaitUntilSpinnerGone();
                string reportName = "ReportWithCustomDataType";
                reportViewer.ReportViewer.GridView.ExecuteActionForRow(reportName, "Run Report");
                RunReportDialog reportDialog = new RunReportDialog(homePage, reportName);
                reportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;
                FrameworkUnitTestAssertion.Assert(reportDialog.ReportViewerPart.IsReportViewerPartLoaded(), $"'{reportName}' report not loaded");
                FrameworkUnitTestAssertion.Assert(reportDialog.ReportViewerPart.GridView.IsViewLoaded(), "Report not loaded with Grid View");
                // The try starts only after the report dialog is open, so the finally block can
                // use reportDialog without a null check. A failure while opening skips the reset.
                try
                {
                    string firstLevelGrupingColumn = "Is Married";
                    string[] firstLevelGroupingValues = new string[] { "False", "True" };
                    FrameworkUnitTestAssertion.Assert(!reportDialog.ReportViewerPart.GridView.CheckAnyGroupingRowPresent(),
                        "Fail : Report : No grouping is applied by default, But still it is showing some grouping on report viewer part");
                    // Grouping here is added on the grid itself, not through the header's filter
                    // builder as in BasicGroupingTest.
                    reportDialog.ReportViewerPart.GridView.AddGrouping(firstLevelGrupingColumn);
                    FrameworkUnitTestAssertion.Assert(reportDialog.ReportViewerPart.GridView.HasGroupingByColumn(firstLevelGrupingColumn),
                        $"Fail : Report : After Grouping, Group icon on '{firstLevelGrupingColumn}' column has to be visible, But it is invisible here");
                    // Level 0 labels are plain values, "False" and "True", while only one grouping
                    // exists. The check waits up to two seconds for them.
                    FrameworkUnitTestAssertion.Assert(reportDialog.ReportViewerPart.GridView.HasGroupingRowsPresentByLevelByWait(0, firstLevelGroupingValues, TimeSpan.FromSeconds(2)),
                        $"Fail : Report : After grouping applied on '{firstLevelGrupingColumn}' column, Grouping rows text not matching with expected texts");
                    string SecondLevelGroupingColumn = "Age";
                    // Second-level labels carry the column name in brackets, such as "22 [Age]".
                    string[] SecondLevelGroupingValues = new string[] { "22 [Age]", "25 [Age]", "27 [Age]", "30 [Age]" };
                    // Once a second level exists, the first-level labels also gain their column
                    // name, so "False" becomes "False [Is Married]".
                    string[] mixedFirstLevelAndSecondLevelGroupingValues = new string[] { "False [Is Married]", "True [Is Married]" };
                    reportDialog.ReportViewerPart.GridView.AddGrouping(SecondLevelGroupingColumn);
                    FrameworkUnitTestAssertion.Assert(reportDialog.ReportViewerPart.GridView.HasGroupingByColumn(SecondLevelGroupingColumn),
                      $"Fail : Report : After Grouping, Group icon on '{SecondLevelGroupingColumn}' column has to be visible, But it is invisible here");
                    FrameworkUnitTestAssertion.Assert(reportDialog.ReportViewerPart.GridView.HasGroupingRowsPresentByLevelByWait(1, SecondLevelGroupingValues, TimeSpan.FromSeconds(2)),
                       $"Fail : Report : After grouping on '{SecondLevelGroupingColumn}' column, Grouping rows text not matching with expected values");
                    // No wait is given here because the level 1 check just before it has already
                    // waited for the regrouped rows.
                    FrameworkUnitTestAssertion.Assert(reportDialog.ReportViewerPart.GridView.HasGroupingRowsPresentByLevelByWait(0, mixedFirstLevelAndSecondLevelGroupingValues, TimeSpan.FromSeconds(0)),
                        $"Fail : Report : After adding 2nd level grouping on '{SecondLevelGroupingColumn}' column, column '{firstLevelGrupingColumn}' Grouping rows text not matching with expected values");
                    // Only the second level is removed, so the assertion is limited to the "Age"
                    // group icon.
                    reportDialog.ReportViewerPart.GridView.RemoveGrouping(SecondLevelGroupingColumn);
                    FrameworkUnitTestAssertion.Assert(!reportDialog.ReportViewerPart.GridView.HasGroupingByColumn(SecondLevelGroupingColumn),
                      $"Fail : Report : After Ungrouping, Group icon on '{SecondLevelGroupingColumn}' column has to be invisible, But it is visible here");
                }
                finally
                {
                    // Resets the header, then builds a fresh dialog object for the same report and
                    // switches it to Grid mode.
                    reportDialog.ReportViewerPart.ReportHeader.CheckReportHeaderDialogAndReset();
                    reportDialog = (new RunReportDialog(homePage, reportName));
                    reportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;
                }
            });
        }
    }
}
