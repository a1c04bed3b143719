/*
 * Runs browser tests of a report grid through page objects. One test groups rows at runtime and
 * toggles whether they are collapsed. One swaps two columns and checks that the new order survives
 * leaving the page, a reset and filtering. Two resize columns in pixel and percentage units. Each
 * test runs inside WebTestRunner.RunTest with the driver it is given: it opens a portal page by
 * folder id and page name, waits on the spinner, fetches a ReportViewerPart by component id and
 * sets it to Grid mode before any check. Changes made in each try block are followed by a finally
 * block that calls CheckReportHeaderDialogAndReset on the report part or parts the test changed.
 */
using JaltaTec.UnitTests.Web.PageModels.Report;
using JaltaTec.UnitTests.Web.PageModels.Report.Common;
using JaltaTec.UnitTests.Web.PageModels.Report.Views;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium;
using OpenQA.Selenium.Remote;
using System;
using System.Collections.Generic;
using System.Linq;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Report.Views
{
    [TestFixture]
    public partial class GridViewTest : BaseUnitTest
    {

        #region Tests

        /// <summary>
        /// Works on three report parts that sit on one page. The first is grouped by hand on "Is
        /// Married" and its collapse state is toggled in several ways. The second starts with no
        /// grouping rows and is grouped the same way. The third already shows grouping rows when
        /// the page loads. All three are fetched, set to Grid and checked as loaded before the try
        /// block, so the finally block has a valid part to reset for each one.
        /// </summary>
        [Test]
        public void RowCollapseExpandWithRuntimeGrouping()
        {
            // pageName is used to open the page and also in the load-failure message of each of
            // the three parts, so a renamed page only needs this one value changed.
            string pageName = "ReportViewerWithCustomDataType";
            string componentId = "59f2fb66-6eb2-4a37-a832-7e569ca0a773";
            string componentIdDefaultGrouping = "76b3f81f-7812-44b4-b1cc-705530f89039";
            string componentIdRuntimeGrouping = "6ca6b168-68b6-47b7-a37d-0547fbbfbc4d";
            WebTestRunner.RunTest((driver) =>
            {
                HomePage homePage = new HomePage(driver, folderId: GRID_VIEW_FOLDER_ID, pageName: pageName);
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));
                ReportViewerPart reportViewerPart = homePage.GetComponentByID<ReportViewerPart>(componentId);
                // Select ReportViewer
                reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                // These load checks sit outside the try block, as do the matching checks for the
                // other two parts. If one fails, the test ends without running the resets in the
                // finally block, but no grouping or dialog state has been changed yet at that
                // point.
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.IsReportViewerPartLoaded(), "'" + pageName + "' Page not loaded");
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsViewLoaded(), "Report View not loaded with Grid View");
                ReportViewerPart reportViewerPartWithTMGrouping = homePage.GetComponentByID<ReportViewerPart>(componentIdRuntimeGrouping);
                // Select ReportViewer
                reportViewerPartWithTMGrouping.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                FrameworkUnitTestAssertion.Assert(reportViewerPartWithTMGrouping.ReportViewer.IsReportViewerPartLoaded(), "'" + pageName + "' Page not loaded");
                FrameworkUnitTestAssertion.Assert(reportViewerPartWithTMGrouping.ReportViewer.GridView.IsViewLoaded(), "Report View not loaded with Grid View");
                ReportViewerPart reportViewerPartWithDM = homePage.GetComponentByID<ReportViewerPart>(componentIdDefaultGrouping);
                // Select ReportViewer
                reportViewerPartWithDM.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                FrameworkUnitTestAssertion.Assert(reportViewerPartWithDM.ReportViewer.IsReportViewerPartLoaded(), "'" + pageName + "' Page not loaded");
                FrameworkUnitTestAssertion.Assert(reportViewerPartWithDM.ReportViewer.GridView.IsViewLoaded(), "Report View not loaded with Grid View");

                try
                {
                    string columnName = "Is Married";

                    // The grouping is added at runtime on the first part. The next assert requires
                    // the group icon to show on that column before any row checks run.
                    reportViewerPart.ReportViewer.GridView.AddGrouping(columnName);
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.HasGroupingByColumn(columnName), $"Fail : RVSP : After Grouping, Group icon on '{columnName}' column has to be visible, But it is invisible here");

                    // The expected group rows are listed in the order the grid must show them:
                    // "False" before "True". The same two GroupRow instances are reused below as
                    // click targets and for icon checks, so their group text must match what the
                    // grid renders for the boolean column.
                    List<GroupRow> expectedGroupingRows = new List<GroupRow>();
                    GroupRow groupRow = new GroupRow(group: "False");
                    GroupRow groupRow2 = new GroupRow(group: "True");
                    expectedGroupingRows.Add(groupRow);
                    expectedGroupingRows.Add(groupRow2);

                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.HasGroupingRowsPresentInHierarchical(expectedGroupingRows.ToArray()), $"Fail : RVSP : After grouping on '{columnName}' column, Grouping rows data not matching with expected values");
                    // Data rows of the first grouping row have to be displayed
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.HasRowExpanded(0, true), $"Fail : RVSP : Report loaded in GridView expanded mode, still first row is collapsed");

                    // CollapseAllGroupings and ExpandAllGroupings are reached through the header
                    // configuration dialog. The dialog is opened first, and the assert stops the
                    // test if it is not shown, instead of letting the collapse call fail on a
                    // missing control.
                    reportViewerPart.ReportViewer.ReportHeader.ClickOnConfigurationIcon();
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.ReportHeader.IsReportHeaderDialogDisplayed(), $"Fail : RVSP : Report Header dialog box is not opened after clicking on configuration icon on header");

                    // Row index 0 is the row checked as the first group's data. It must be hidden
                    // after collapse-all and shown again after expand-all, which returns the grid
                    // to the expanded state it loaded in.
                    reportViewerPart.ReportViewer.ReportHeader.CollapseAllGroupings();
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.HasRowExpanded(0, false), $"Fail : RVSP : After grid collapse action performed, first row need to be in collapse mode");

                    reportViewerPart.ReportViewer.ReportHeader.ExpandAllGroupings();
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.HasRowExpanded(0, true), $"Fail : RVSP : After grid expand action performed, first row need to be in expanded mode");

                    // Expanded/Collapse on Grouping row level
                    reportViewerPart.ReportViewer.GridView.ClickOnGropingRow(groupRow);
                    // Each ClickOnGropingRow call on groupRow toggles that group. The three clicks
                    // go collapse, expand, collapse, and after each one both the data row at index
                    // 0 and the group row's icon are checked, so the "False" group is collapsed
                    // when the refresh below runs.
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.HasRowExpanded(0, false), $"Fail : RVSP : After grid collapse action performed first grouping row, its data rows has to be hidden");
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.HasExpandedIconOnGroupingRow(groupRow, false), $"Fail : RVSP : After grid collapse action performed first grouping row, its Expand/Collapse icon has to be in collapsed mode");
                    reportViewerPart.ReportViewer.GridView.ClickOnGropingRow(groupRow);
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.HasRowExpanded(0, true), $"Fail : RVSP : after expanded first grouping row, its data rows has to be visible, but they are not.");
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.HasExpandedIconOnGroupingRow(groupRow, true), $"Fail : RVSP : After grid expand action performed on first grouping row, its Expand/Collapse icon has to be in expanded mode");
                    reportViewerPart.ReportViewer.GridView.ClickOnGropingRow(groupRow);
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.HasRowExpanded(0, false), $"Fail : RVSP : After grid collapse action performed first grouping row, its data rows has to be hidden");
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.HasExpandedIconOnGroupingRow(groupRow, false), $"Fail : RVSP : After grid collapse action performed first grouping row, its Expand/Collapse icon has to be in collapsed mode");

                    // Expanded/Collapse on Grouping row level - After Refresh... Build Report
                    reportViewerPart.ReportViewer.ReportHeader.Refresh();
                    // After Refresh, the "False" group must still be collapsed, with its icon in
                    // collapsed form. The report is rebuilt but does not fall back to the expanded
                    // state it had on load.
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.HasRowExpanded(0, false), $"Fail : RVSP : After grid collapse action performed first grouping row, its data rows has to be hidden");
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.HasExpandedIconOnGroupingRow(groupRow, false), $"Fail : RVSP : After grid collapse action performed first grouping row, its Expand/Collapse icon has to be in collapsed mode");
                    // Clicking the "True" group collapses it too, so both groups are now
                    // collapsed. Row index 5 is the data row that the test checks under this
                    // second group.
                    reportViewerPart.ReportViewer.GridView.ClickOnGropingRow(groupRow2);
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.HasRowExpanded(5, false), $"Fail : RVSP : After grid collapse action performed first grouping row, its data rows with value as 'Casey Morgan' has to be hidden");
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.HasExpandedIconOnGroupingRow(groupRow2, false), $"Fail : RVSP : After grid collapse action performed first grouping row, its Expand/Collapse icon has to be in collapsed mode");
                    // A second Refresh checks that both collapsed groups, rows 0 and 5 and both
                    // icons, stay collapsed together after a rebuild, not just the group that was
                    // toggled last.
                    reportViewerPart.ReportViewer.ReportHeader.Refresh();
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.HasRowExpanded(0, false), $"Fail : RVSP : After refresh action performed, Data rows with value as 'Jordan Blake' under collapsed 'First' grouping row has to be hidden");
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.HasExpandedIconOnGroupingRow(groupRow, false), $"Fail : RVSP : After refresh action performed, First grouping row Expand/Collapse icon has to be in collapsed mode");
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.HasRowExpanded(5, false), $"Fail : RVSP : After refresh action performed, Data rows with value as 'Casey Morgan' under collapsed 'Second' grouping row has to be hidden");
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.HasExpandedIconOnGroupingRow(groupRow2, false), $"Fail : RVSP : After refresh action performed, Second grouping row Expand/Collapse icon has to be in collapsed mode");


                    // Runtime Grouping Report Tests
                    FrameworkUnitTestAssertion.Assert(!reportViewerPartWithTMGrouping.ReportViewer.GridView.CheckAnyGroupingRowPresent(), $"Fail : RVSP : After grouping on '{columnName}' column, Grouping rows data not matching with expected values");
                    // The part is first asserted to have no grouping rows at all, so the grouping
                    // rows checked next can only come from this AddGrouping call on the same "Is
                    // Married" column.
                    reportViewerPartWithTMGrouping.ReportViewer.GridView.AddGrouping(columnName);
                    FrameworkUnitTestAssertion.Assert(reportViewerPartWithTMGrouping.ReportViewer.GridView.CheckAnyGroupingRowPresent(), $"Fail : RVSP : After grouping on '{columnName}' column, Grouping rows data not matching with expected values");
                    // Like the first part, this part must show its first data row expanded as soon
                    // as the grouping is added.
                    FrameworkUnitTestAssertion.Assert(reportViewerPartWithTMGrouping.ReportViewer.GridView.HasRowExpanded(0, true), $"Fail : RVSP : Report loaded in GridView expanded mode, still first row is collapsed");
                    reportViewerPartWithTMGrouping.ReportViewer.ReportHeader.ClickOnConfigurationIcon();
                    FrameworkUnitTestAssertion.Assert(reportViewerPartWithTMGrouping.ReportViewer.ReportHeader.IsReportHeaderDialogDisplayed(), $"Fail : RVSP : Report Header dialog box is not opened after clicking on configuration icon on header");
                    // The dialog is opened and must be shown. This part must still offer no
                    // ExpandCollapse action in its header dialog even though it has grouping rows.
                    // The check is written as == false, so a visible button fails the test.
                    FrameworkUnitTestAssertion.Assert(reportViewerPartWithTMGrouping.ReportViewer.ReportHeader.HasActionButtonsPresent(HeaderDialogActions.ExpandCollapse) == false, $"Fail : RVSP : Collapse Expand option is enable after selecting show collapse/Expand as property to none");

                    // Data Model Report Type Tests
                    FrameworkUnitTestAssertion.Assert(reportViewerPartWithDM.ReportViewer.GridView.CheckAnyGroupingRowPresent(), $"Fail : RVSP : After grouping on '{columnName}' column, Grouping rows data not matching with expected values");
                    FrameworkUnitTestAssertion.Assert(reportViewerPartWithDM.ReportViewer.GridView.HasRowExpanded(0, true), $"Fail : RVSP : Report loaded in GridView expanded mode, still first row is collapsed");
                    reportViewerPartWithDM.ReportViewer.ReportHeader.ClickOnConfigurationIcon();
                    FrameworkUnitTestAssertion.Assert(reportViewerPartWithDM.ReportViewer.ReportHeader.IsReportHeaderDialogDisplayed(), $"Fail : RVSP : Report Header dialog box is not opened after clicking on configuration icon on header");
                    FrameworkUnitTestAssertion.Assert(reportViewerPartWithDM.ReportViewer.ReportHeader.HasActionButtonsPresent(HeaderDialogActions.ExpandCollapse) == false, $"Fail : RVSP : Collapse Expand option is enable after selecting show collapse/Expand as property to none");
                }
                finally
                {
                    // Runs whether or not an assertion in the try block failed. Each of the three
                    // parts is reset in turn, including the two whose header dialogs were opened
                    // only near the end of the try block.
                    reportViewerPart.ReportViewer.ReportHeader.CheckReportHeaderDialogAndReset();
                    reportViewerPartWithTMGrouping.ReportViewer.ReportHeader.CheckReportHeaderDialogAndReset();
                    reportViewerPartWithDM.ReportViewer.ReportHeader.CheckReportHeaderDialogAndReset();
                }
            });
        }


        /// <summary>
        /// Checks swapping the "Character" and "Char Name" columns. It runs the initial order and
        /// value checks, a move through the grid filter layer, a visit to another page and back, a
        /// reset, filtering followed by a move in the other direction, and a final reset. The part
        /// is looked up again after each page reload or layout change and set to Grid each time.
        /// </summary>
        [Test]
        public void ColumnInterchangeTest()
        {
            string folderID = GRID_VIEW_FOLDER_ID;
            string pageName = "PageForColumnInterchange";
            WebTestRunner.RunTest((driver) =>
            {
                HomePage homePage = new HomePage(driver, folderId: folderID, pageName: pageName);
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));
                // The same component id literal appears four times in this method, once for each
                // fresh lookup of the part, so all four have to change together if the component
                // changes.
                ReportViewerPart reportViewerPart = homePage.GetComponentByID<ReportViewerPart>("a363c5ed-ad23-4477-86a8-311d8e0ae8c2");
                // Select ReportViewer
                reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.IsReportViewerPartLoaded(), "PageForColumnInterchange is not loaded");
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsViewLoaded(), $"Report View not loaded with Grid View");

                // colIndex1 and colIndex2 are the starting positions of the two columns. After a
                // swap the test passes the literals 1 and 0 instead. After a reset it goes back to
                // colIndex2, which checks that the reset restored the original order.
                string columnName1 = "Character";
                int colIndex1 = 0;
                string columnName2 = "Char Name";
                int colIndex2 = 1;

                // The two name arrays differ only in their first two entries. The other four
                // columns must keep their places through every move and reset below.
                string[] AssertGridViewColumnNames = new string[] { columnName1, columnName2, "Entity Folder Id", "Created By", "Id", "Created On Date" };
                string[] AssertInterchangedColumnNames = new string[] { columnName2, columnName1, "Entity Folder Id", "Created By", "Id", "Created On Date" };

                // Both value arrays hold 33 entries and are checked in the same row order, so
                // entries at the same index belong to one row, for example ")" with "Right
                // parenthesis" and "Sp ace" with "Space". "\\" and "\"" are C# escapes for a
                // single backslash and a double quote.
                string[] AssertColumnValue1 = new string[] {
                    ")","*","Sp ace","+","!",",","-",".","/",":",";","<","=",">","?","@","[","\\","]","\"","^","#","_","$","`","%","{","&","|","}","'","~","("
                };
                string[] AssertColumnValue2 = new string[] {
                    "Right parenthesis", "Asterisk", "Space", "Plus", "Exclamation", "Comma", "Minus", "Full stop", "Slash", "Colon", "Semicolon", "Less than", "Equal sign", "Greater than", "Question mark", "At sign", "Left bracket", "Back slash", "Right bracket", "Double Quote", "Caret", "Hash", "Underscore", "Dollar", "Grave accent (backtick)", "Percent", "Left brace", "Ampersand", "Vertical bar", "Right brace", "Single quote", "Tilde", "Left parenthesis"
                 };

                // These first checks run outside the try block. A failure here ends the test
                // without the reset in the finally block, which is harmless because no column has
                // been moved yet.
                reportViewerPart.ReportViewer.GridView.AssertExpectedColumnNames(
                    AssertGridViewColumnNames,
                    $"Fail : RVSP - Grid view Column names from loaded report viewer is not matching with expected values"
                    );
                // Every AssertColumnValues call in this file passes the same trailing arguments, 5
                // and false. Only the column name, index, expected values and message vary.
                reportViewerPart.ReportViewer.GridView.AssertColumnValues(
                    columnName1, colIndex1,
                    AssertColumnValue1,
                    $"Fail : RVSP - '{columnName1}' Column data values not matching with expected values", 5, false);
                reportViewerPart.ReportViewer.GridView.AssertColumnValues(
                    columnName2, colIndex2,
                    AssertColumnValue2,
                    $"Fail : RVSP - '{columnName2}' Column data values not matching with expected values", 5, false);
                try
                {
                    // Moving "Character" one place to the right swaps it with "Char Name". The
                    // resulting header order must equal AssertInterchangedColumnNames, with the
                    // other four columns unchanged.
                    reportViewerPart.ReportViewer.ReportHeader.ClickOnGridFilter()
                      .MoveColumnRight(columnName1, 1);

                    reportViewerPart.ReportViewer.GridView.AssertExpectedColumnNames(
                        AssertInterchangedColumnNames,
                        $"Fail: RVSP - Grid view Column names not matching with expected values after interchanging column position"
                        );

                    // re-instantiate to make new changes to dom disappear
                    reportViewerPart = homePage.GetComponentByID<ReportViewerPart>("a363c5ed-ad23-4477-86a8-311d8e0ae8c2");
                    // Grid mode is set again on the part that was just fetched before its values
                    // are read. The values are now read at index 1 for "Character" and index 0 for
                    // "Char Name", so the data moved along with the headers.
                    reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    // Character column data values should be now in new column
                    // Char Name column data values should be now in new column
                    reportViewerPart.ReportViewer.GridView.AssertColumnValues(
                        columnName1, 1,
                        AssertColumnValue1,
                        $"Fail : RVSP - '{columnName1}' Column data values not matching with expected values", 5, false);
                    reportViewerPart.ReportViewer.GridView.AssertColumnValues(
                        columnName2, 0,
                        AssertColumnValue2,
                        $"Fail : RVSP - '{columnName2}' Column data values not matching with expected values", 5, false);


                    // Navigate to some other page and come back to 'PageForColumnInterchange' page
                    homePage = new HomePage(driver, folderId: "b1b932e6-9c5b-11e7-b72d-9cb6d0e06c46", pageName: "List");
                    homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));
                    // A report part on a different page is opened and must load. This confirms
                    // that the browser really left the column page before the test returns to it.
                    ReportViewerPart reportViewerPartTM = homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
                    // Select ReportViewer
                    reportViewerPartTM.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    FrameworkUnitTestAssertion.Assert(reportViewerPartTM.ReportViewer.IsReportViewerPartLoaded(), "List page is not loaded on 'Form Controls' folder");

                    // A new HomePage reopens the column page and the part is fetched from the
                    // freshly loaded page. The swapped order asserted below therefore has to come
                    // from the kept grid settings, not from the earlier in-page move.
                    homePage = new HomePage(driver, folderId: folderID, pageName: pageName);
                    homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));
                    // re-instantiate to make new changes to dom disappear
                    reportViewerPart = homePage.GetComponentByID<ReportViewerPart>("a363c5ed-ad23-4477-86a8-311d8e0ae8c2");
                    // Select ReportViewer
                    reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.IsReportViewerPartLoaded(), "PageForColumnInterchange is not loaded");
                    // Both the part and its grid must be loaded again before the header order is
                    // compared after the round trip.
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsViewLoaded(), $"Report View not loaded with Grid View");
                    // interchanged column position is kept after navigating back and forth
                    reportViewerPart.ReportViewer.GridView.AssertExpectedColumnNames(
                        AssertInterchangedColumnNames,
                        $"Fail: RVSP - Interchanged column position and navigating back and forth resets the column position"
                        );

                    // reset to configuration
                    reportViewerPart.ReportViewer.ReportHeader.ClickOnGridFilter().Reset();

                    // Performing Filtering Operation after the Column interchange action has been performed.
                    reportViewerPart.ReportViewer.GridView.AssertColumnValues(
                        columnName2, colIndex2,
                        AssertColumnValue2,
                        $"Fail : RVSP - '{columnName2}' Column data values not matching with expected values", 5, false);
                    // The value check just before this line reads "Char Name" at colIndex2, which
                    // requires the reset to have restored the original order. Filtering that
                    // column on "Left" must leave only the three names with that text, "Left
                    // bracket", "Left brace" and "Left parenthesis", in the same order they have
                    // in the full list.
                    reportViewerPart.ReportViewer.GridView.DoColumnFiltering(
                        columnName2, "Left");
                    reportViewerPart.ReportViewer.GridView.AssertColumnValues(
                        columnName2, colIndex2,
                        new string[] {
                            "Left bracket","Left brace",  "Left parenthesis"
                        },
                        $"Fail : RVSP - '{columnName2}' Column data values not matching with expected values after filtering", 5, false);

                    // Character column data values should be now in new column after filtering and column interchange
                    // Char Name column data values should be now in new column after filtering and column interchange
                    reportViewerPart.ReportViewer.ReportHeader.ClickOnGridFilter().MoveColumnLeft(columnName2, 1);
                    // Moving "Char Name" one place to the left gives the same order as the earlier
                    // right move of "Character", so the same expected array is reused. The three
                    // filtered values must then sit at index 0, so the filter stays applied across
                    // the move.
                    reportViewerPart.ReportViewer.GridView.AssertExpectedColumnNames(
                        AssertInterchangedColumnNames,
                        $"Fail: RVSP - Grid view Column names not matching with expected values after interchanging column position"
                        );
                    reportViewerPart.ReportViewer.GridView.AssertColumnValues(
                        columnName2, 0,
                        new string[] {
                           "Left bracket","Left brace",  "Left parenthesis"
                        },
                        $"Fail : RVSP - '{columnName2}' Column data values not matching with expected values after filtering and column rearrange", 5, false);

                    // Rest filtering and column interchange
                    reportViewerPart.ReportViewer.ReportHeader.ClickOnGridFilter().Reset();
                    // The reset is expected to clear both the filter and the column move. The full
                    // 33-value list must again appear for "Char Name" at colIndex2.
                    reportViewerPart.ReportViewer.GridView.AssertColumnValues(
                        columnName2, colIndex2,
                        AssertColumnValue2,
                        $"Fail : RVSP - '{columnName2}' Column data values not matching with expected values", 5, false);
                }
                finally
                {
                    // The try block opens another page partway through. The page is therefore
                    // reopened here, and the part fetched and set to Grid, before
                    // CheckReportHeaderDialogAndReset runs, so the reset always acts on this
                    // page's component.
                    homePage = new HomePage(driver, folderId: folderID, pageName: pageName);
                    homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));
                    // re-instantiate to make new changes to dom disappear
                    reportViewerPart = homePage.GetComponentByID<ReportViewerPart>("a363c5ed-ad23-4477-86a8-311d8e0ae8c2");
                    // Select ReportViewer
                    reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    // Get back to original order               
                    reportViewerPart.ReportViewer.ReportHeader.CheckReportHeaderDialogAndReset();
                }

            }
            );
        }

        /// <summary>
        /// Checks column widths on a page whose three columns start at 295 px each, a sum of 885.
        /// It covers setting a width in the filter layer, dragging a column edge in the grid by a
        /// pixel offset, how the other columns absorb the change, half-pixel set sizes against
        /// rounded rendered widths, switching the width unit to percentage, and resets back to 295
        /// each. A reset is done between scenarios so each one starts from the same widths.
        /// </summary>
        [Test]
        public void ResizeColumnTest()
        {
            string folderID = GRID_VIEW_FOLDER_ID;
            string pageName = "ColumnResizingAtRuntime";
            string componentId = "99b7b4ef-a5e4-4e5d-a131-5a7b62335a82";

            WebTestRunner.RunTest((driver) =>
            {
                HomePage homePage = new HomePage(driver, folderId: folderID, pageName: pageName);
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));
                ReportViewerPart reportViewerPart = homePage.GetComponentByID<ReportViewerPart>(componentId);
                // Select ReportViewer
                reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.IsReportViewerPartLoaded(), $"ColumnResizingAtRuntime Page not loaded");
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsViewLoaded(), $"Report View not loaded with Grid View");
                // The column indexes are fixed because this test never moves a column. The name
                // and index pairs are passed together to every width check.
                const string CN_FirstName = "First Name";
                const int CN_FirstName_ColIndex = 0;
                const string CN_LastName = "Last Name";
                const int CN_LastName_ColIndex = 1;
                const string CN_IsMarried = "Is Married";
                const int CN_IsMarried_ColIndex = 2;
                int grandTotalWidth = reportViewerPart.GetSize().Width; // 888

                try
                {
                    // Current Element size pushed to configuration
                    // At this point, we are having configuration with sizeunit as 'px'. 
                    reportViewerPart.ReportViewer.GridView.AssertColumnWidth(CN_FirstName, CN_FirstName_ColIndex, 295);
                    reportViewerPart.ReportViewer.GridView.AssertColumnWidth(CN_LastName, CN_LastName_ColIndex, 295);
                    reportViewerPart.ReportViewer.GridView.AssertColumnWidth(CN_IsMarried, CN_IsMarried_ColIndex, 295);

                    // Resize actions with value spread across columns
                    // Resize lastname(295px) to 400px
                    // Actual Order: FN LN IM -> 
                    // FN 243 | LN 400 | IM 243 -> total=886 
                    reportViewerPart.ReportViewer.ReportHeader.ClickOnGridFilter().ResizeColumn(CN_LastName, 400);
                    // Setting "Last Name" to 400 in the filter layer leaves 885 − 400 = 485 for
                    // the other two columns, or 242.5 each. The rendered widths for those two are
                    // asserted as 243.
                    reportViewerPart.ReportViewer.GridView.AssertColumnWidth(CN_FirstName, CN_FirstName_ColIndex, 243);
                    reportViewerPart.ReportViewer.GridView.AssertColumnWidth(CN_LastName, CN_LastName_ColIndex, 400);
                    reportViewerPart.ReportViewer.GridView.AssertColumnWidth(CN_IsMarried, CN_IsMarried_ColIndex, 243);

                    // Resize firstname - to 252px
                    // Actual Order: FN LN IM -> 
                    // FN 200 | LN 400 | IM 285 -> total=885
                    reportViewerPart.ReportViewer.GridView.ResizeColumn(CN_FirstName, CN_FirstName_ColIndex, -43);
                    // Dragging the "First Name" edge by −43 takes it from 243 to 200. "Last Name"
                    // keeps 400, and "Is Married" is asserted at 285 because it takes up the freed
                    // space: 200 + 400 + 285 = 885.
                    reportViewerPart.ReportViewer.GridView.AssertColumnWidth(CN_FirstName, CN_FirstName_ColIndex, 200);
                    reportViewerPart.ReportViewer.GridView.AssertColumnWidth(CN_LastName, CN_LastName_ColIndex, 400);
                    reportViewerPart.ReportViewer.GridView.AssertColumnWidth(CN_IsMarried, CN_IsMarried_ColIndex, 285);
                    // The filter layer must report 200, 400 and 285 as set sizes. This means a
                    // drag in the grid is written back to the configuration, not only rendered.
                    reportViewerPart.ReportViewer.ReportHeader.ClickOnGridFilter()
                        .AssertColumnCurrentSetSize(CN_FirstName, 200d)
                        .AssertColumnCurrentSetSize(CN_LastName, 400d)
                        .AssertColumnCurrentSetSize(CN_IsMarried, 285d);

                    // Resize lastname to 443px
                    // Actual Order: FN LN IM -> 
                    // FN 200 | LN 443 | IM 285 -> total=888
                    reportViewerPart.ReportViewer.GridView.ResizeColumn(CN_LastName, 1, 43);
                    // Dragging "Last Name" by +43 takes it from 400 to 443. With "First Name" held
                    // at 200, "Is Married" shrinks and is asserted at 243, so the added width
                    // comes out of the column to its right.
                    reportViewerPart.ReportViewer.GridView.AssertColumnWidth(CN_FirstName, CN_FirstName_ColIndex, 200);
                    reportViewerPart.ReportViewer.GridView.AssertColumnWidth(CN_LastName, CN_LastName_ColIndex, 443);
                    reportViewerPart.ReportViewer.GridView.AssertColumnWidth(CN_IsMarried, CN_IsMarried_ColIndex, 243);

                    // Reset config
                    reportViewerPart.ReportViewer.ReportHeader.ClickOnGridFilter().Reset();

                    // Resize FirstName column width to px(200px from 295px). Width gap space having total 95px
                    // Still the Left out space(95px) has not been distributed to other columns
                    reportViewerPart.ReportViewer.ReportHeader.ClickOnGridFilter().ResizeColumn(CN_FirstName, 345);
                    // Resize IsMarried column width to px(200px from 295px). Width gap space having total 190px
                    // Still the Left out space(190px) has not been distributed to other columns
                    reportViewerPart.ReportViewer.ReportHeader.ClickOnGridFilter().ResizeColumn(CN_IsMarried, 345);
                    // After a reset, setting "First Name" and "Is Married" to 345 each leaves 885
                    // − 690 = 195 for "Last Name". The set sizes must stay exactly 345, while the
                    // rendered "Last Name" width is asserted as 196.
                    reportViewerPart.ReportViewer.ReportHeader.ClickOnGridFilter()
                        .AssertColumnCurrentSetSize(CN_FirstName, 345d)
                        .AssertColumnCurrentSetSize(CN_IsMarried, 345d);
                    reportViewerPart.ReportViewer.GridView.AssertColumnWidth(CN_FirstName, CN_FirstName_ColIndex, 345);
                    // Last name column is bounced back to its ideal size, because we have resized other two columns.
                    // Total == 345 + 345 + 196 = 886.
                    reportViewerPart.ReportViewer.GridView.AssertColumnWidth(CN_LastName, CN_LastName_ColIndex, 196);
                    reportViewerPart.ReportViewer.GridView.AssertColumnWidth(CN_IsMarried, CN_IsMarried_ColIndex, 345);

                    // Reset Grid filter
                    reportViewerPart.ReportViewer.ReportHeader.ClickOnGridFilter().Reset();
                    // Resize LastName column width (200 porition has left out of the width). 
                    // Distribute the Left out space for 2 columns -> each 100 width space(x - (200/2)) 
                    //  LN(295+100) = 395px
                    //  FN(295+100) = 395px
                    // Total==200+395+395 = 990
                    // -----------------------------
                    // To make sure, we have the grand total=888
                    // (990 - 888) =  102 >> Extra width
                    // So now, (102/2) = 51 to be applied to Other two columns
                    // FN(197+50) = 197+51, IM(197+50) = 197+51
                    // FN 347 | LN 200 | IM 347 -> total=894
                    reportViewerPart.ReportViewer.ReportHeader.ClickOnGridFilter().ResizeColumn(CN_LastName, 200);
                    // Setting "Last Name" to 200 leaves 885 − 200 = 685, split as 342.5 for each
                    // of the other two columns. The set sizes keep the half pixel (342.5), while
                    // the rendered widths are asserted as 343.
                    reportViewerPart.ReportViewer.GridView.AssertColumnWidth(CN_FirstName, CN_FirstName_ColIndex, 343);
                    reportViewerPart.ReportViewer.GridView.AssertColumnWidth(CN_LastName, CN_LastName_ColIndex, 200);
                    reportViewerPart.ReportViewer.GridView.AssertColumnWidth(CN_IsMarried, CN_IsMarried_ColIndex, 343);
                    reportViewerPart.ReportViewer.ReportHeader.ClickOnGridFilter()
                        .AssertColumnCurrentSetSize(CN_FirstName, 342.5)
                        .AssertColumnCurrentSetSize(CN_LastName, 200d)
                        .AssertColumnCurrentSetSize(CN_IsMarried, 342.5);

                    // Reset config. 
                    reportViewerPart.ReportViewer.ReportHeader.ClickOnGridFilter().Reset();

                    // Resize FirstName column width to 443px from 295px.
                    // this added with LastName and IsMarried equals 265px (refer above LastName resize logic)
                    // so these two columns has been reduced. So reset config, we have -> 
                    // FN(295+133) = 295+133, IM(197+95) = 197+95
                    // FN 428 | LN 98 | IM 342    **total 868    
                    reportViewerPart.ReportViewer.GridView.ResizeColumn(CN_LastName, 1, -95);
                    reportViewerPart.ReportViewer.GridView.AssertColumnWidth(CN_FirstName, CN_FirstName_ColIndex, 342); // Draggable part gap result in horizontal scrollbar
                    // After another reset, dragging "Last Name" by −95 from 295 also reaches 200
                    // and must give the same 342.5 set sizes. Here, though, the rendered neighbour
                    // widths are expected as 342, not 343.
                    reportViewerPart.ReportViewer.GridView.AssertColumnWidth(CN_LastName, CN_LastName_ColIndex, 200);
                    reportViewerPart.ReportViewer.GridView.AssertColumnWidth(CN_IsMarried, CN_IsMarried_ColIndex, 342);
                    reportViewerPart.ReportViewer.ReportHeader.ClickOnGridFilter()
                        .AssertColumnCurrentSetSize(CN_FirstName, 342.5)
                        .AssertColumnCurrentSetSize(CN_LastName, 200d)
                        .AssertColumnCurrentSetSize(CN_IsMarried, 342.5);

                    // Reset grid
                    reportViewerPart.ReportViewer.ReportHeader.ClickOnGridFilter().Reset();
                    // Reset must return all three rendered widths, and the set sizes in the config
                    // table, to 295.
                    reportViewerPart.ReportViewer.GridView.AssertColumnWidth(CN_FirstName, CN_FirstName_ColIndex, 295);
                    reportViewerPart.ReportViewer.GridView.AssertColumnWidth(CN_LastName, CN_LastName_ColIndex, 295);
                    reportViewerPart.ReportViewer.GridView.AssertColumnWidth(CN_IsMarried, CN_IsMarried_ColIndex, 295);
                    // Assert configuration in config table
                    reportViewerPart.ReportViewer.ReportHeader.ClickOnGridFilter()
                        .AssertColumnCurrentSetSize(CN_FirstName, 295d)
                        .AssertColumnCurrentSetSize(CN_LastName, 295d)
                        .AssertColumnCurrentSetSize(CN_IsMarried, 295d);

                    // Test percentage and px size logic. Change size unit
                    GridViewFilterLayer column_editor = reportViewerPart.ReportViewer.ReportHeader.ClickOnGridFilter();
                    // uncollapse and collapse column editor
                    column_editor.ColumnEditor.ToggleColumnEditor().AssertColumnEditorCollapsed(true)
                        .ToggleColumnEditor().AssertColumnEditorCollapsed(false);
                    // The column editor is collapsed and then expanded again, asserting each
                    // state, before the width unit is switched to percentage and applied. Right
                    // after the switch, each column is expected to render at 888, the full width
                    // noted beside grandTotalWidth.
                    column_editor.ColumnEditor.EnableRsizeWidthUnit(SizeUnit.Percentage);
                    column_editor.Apply();
                    // Total 888px
                    reportViewerPart.ReportViewer.GridView.AssertColumnWidth(CN_FirstName, CN_FirstName_ColIndex, 888);
                    reportViewerPart.ReportViewer.GridView.AssertColumnWidth(CN_LastName, CN_LastName_ColIndex, 888);
                    reportViewerPart.ReportViewer.GridView.AssertColumnWidth(CN_IsMarried, CN_IsMarried_ColIndex, 888);
                    // Resize all of them to Xpx before testing the size calculation logic
                    column_editor = reportViewerPart.ReportViewer.ReportHeader.ClickOnGridFilter();
                    // Each round gets its column_editor from a new ClickOnGridFilter call before
                    // resizing and applying. In this round the percentages are 20, 60 and 20,
                    // which sum to 100.
                    column_editor.ColumnEditor.ResizeColumn(CN_FirstName, 20).ResizeColumn(CN_LastName, 60).ResizeColumn(CN_IsMarried, 20);
                    column_editor.Apply();

                    // Current Element size calculation logic.
                    reportViewerPart.ReportViewer.GridView.AssertColumnWidth(CN_FirstName, CN_FirstName_ColIndex, 177); // Draggable part gap result in horizontal scrollbar
                    reportViewerPart.ReportViewer.GridView.AssertColumnWidth(CN_LastName, CN_LastName_ColIndex, 533);
                    reportViewerPart.ReportViewer.GridView.AssertColumnWidth(CN_IsMarried, CN_IsMarried_ColIndex, 177);
                    column_editor = reportViewerPart.ReportViewer.ReportHeader.ClickOnGridFilter();
                    // 40, 20 and 40 percent of 888 give 355.2, 177.6 and 355.2, asserted as 355,
                    // 177 and 355.
                    column_editor.ColumnEditor.ResizeColumn(CN_FirstName, 40).ResizeColumn(CN_LastName, 20).ResizeColumn(CN_IsMarried, 40);
                    column_editor.Apply();
                    reportViewerPart.ReportViewer.GridView.AssertColumnWidth(CN_FirstName, CN_FirstName_ColIndex, 355);
                    reportViewerPart.ReportViewer.GridView.AssertColumnWidth(CN_LastName, CN_LastName_ColIndex, 177);
                    reportViewerPart.ReportViewer.GridView.AssertColumnWidth(CN_IsMarried, CN_IsMarried_ColIndex, 355);
                    reportViewerPart.ReportViewer.ReportHeader.ClickOnGridFilter().Reset();

                    // Reload the Page
                    reportViewerPart.ReportViewer.WaitForPortalSpinner();
                    // Assert configuration in config table
                    reportViewerPart.ReportViewer.GridView.AssertColumnWidth(CN_FirstName, CN_FirstName_ColIndex, 295);
                    reportViewerPart.ReportViewer.GridView.AssertColumnWidth(CN_LastName, CN_LastName_ColIndex, 295);
                    reportViewerPart.ReportViewer.GridView.AssertColumnWidth(CN_IsMarried, CN_IsMarried_ColIndex, 295);
                }
                finally
                {
                    // Get back to original state
                    reportViewerPart.ReportViewer.ReportHeader.CheckReportHeaderDialogAndReset();
                }
            }
            );
        }

        #endregion

        /// <summary>
        /// Runs the same width scenarios as ResizeColumnTest on a page whose grid is in stretch
        /// mode, with the same 295 px starting widths and the same expected rendered widths. The
        /// differences are that each set-size chain passes true as a third argument on its last
        /// column, and that the step setting "Last Name" to 200 in the filter layer is left out, so
        /// only the −95 drag is tested for that result.
        /// </summary>
        [Test]
        public void ResizeColumnInStretchModeTest()
        {

            string folderID = GRID_VIEW_FOLDER_ID;
            string pageName = "ExpandedGridStretchModPage";
            WebTestRunner.RunTest((driver) =>
            {
                HomePage homePage = new HomePage(driver, folderId: folderID, pageName: pageName);
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));
                ReportViewerPart reportViewerPart = homePage.GetComponentByID<ReportViewerPart>("7be8f9c6-7977-458c-b63c-98f9e3280811");
                // Select ReportViewer
                reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                // These load checks run outside the try block, so a failure here skips the reset
                // in the finally block.
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.IsReportViewerPartLoaded(), "Basic Test Report Page not loaded");
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsViewLoaded(), $"Report View not loaded with Grid View");
                const string CN_FirstName = "First Name";
                const int CN_FirstName_ColIndex = 0;
                const string CN_LastName = "Last Name";
                const int CN_LastName_ColIndex = 1;
                const string CN_IsMarried = "Is Married";
                const int CN_IsMarried_ColIndex = 2;
                int grandTotalWidth = reportViewerPart.GetSize().Width;

                try
                {
                    // Current Element size pushed to configuration
                    // At this point, we are having configuration with sizeunit as 'px'. 
                    reportViewerPart.ReportViewer.GridView.AssertColumnWidth(CN_FirstName, CN_FirstName_ColIndex, 295);
                    reportViewerPart.ReportViewer.GridView.AssertColumnWidth(CN_LastName, CN_LastName_ColIndex, 295);
                    reportViewerPart.ReportViewer.GridView.AssertColumnWidth(CN_IsMarried, CN_IsMarried_ColIndex, 295);

                    // Resize actions with value spread across columns
                    // Resize lastname(295px) to 400px
                    // Actual Order: FN LN IM -> 
                    // FN 243 | LN 400 | IM 243 -> total=886 
                    reportViewerPart.ReportViewer.ReportHeader.ClickOnGridFilter().ResizeColumn(CN_LastName, 400);
                    // As in the pixel test, the 485 px left after "Last Name" is set to 400 is
                    // split as 242.5 per column and asserted as 243.
                    reportViewerPart.ReportViewer.GridView.AssertColumnWidth(CN_FirstName, CN_FirstName_ColIndex, 243);
                    reportViewerPart.ReportViewer.GridView.AssertColumnWidth(CN_LastName, CN_LastName_ColIndex, 400);
                    reportViewerPart.ReportViewer.GridView.AssertColumnWidth(CN_IsMarried, CN_IsMarried_ColIndex, 243);

                    // Resize firstname to 200px
                    // Actual Order: FN LN IM -> 
                    // FN 200 | LN 400 | IM 285 -> total=885
                    reportViewerPart.ReportViewer.GridView.ResizeColumn(CN_FirstName, CN_FirstName_ColIndex, -43);
                    // The −43 drag takes "First Name" from 243 to 200, and "Is Married" grows to
                    // 285 so the total stays at 885.
                    reportViewerPart.ReportViewer.GridView.AssertColumnWidth(CN_FirstName, CN_FirstName_ColIndex, 200);
                    reportViewerPart.ReportViewer.GridView.AssertColumnWidth(CN_LastName, CN_LastName_ColIndex, 400);
                    reportViewerPart.ReportViewer.GridView.AssertColumnWidth(CN_IsMarried, CN_IsMarried_ColIndex, 285);
                    // In this stretch-mode test, true is passed only on the last set-size check of
                    // each chain. The other two checks use the two-argument form, as in
                    // ResizeColumnTest.
                    reportViewerPart.ReportViewer.ReportHeader.ClickOnGridFilter()
                        .AssertColumnCurrentSetSize(CN_FirstName, 200d)
                        .AssertColumnCurrentSetSize(CN_LastName, 400d)
                        .AssertColumnCurrentSetSize(CN_IsMarried, 285d, true);

                    // Resize lastname to 443px
                    // Actual Order: FN LN IM -> 
                    // FN 200 | LN 443 | IM 243 -> total=886
                    reportViewerPart.ReportViewer.GridView.ResizeColumn(CN_LastName, 1, 43);
                    // The +43 drag takes "Last Name" to 443, and "Is Married" drops to 243 while
                    // "First Name" stays at 200.
                    reportViewerPart.ReportViewer.GridView.AssertColumnWidth(CN_FirstName, CN_FirstName_ColIndex, 200);
                    reportViewerPart.ReportViewer.GridView.AssertColumnWidth(CN_LastName, CN_LastName_ColIndex, 443);
                    reportViewerPart.ReportViewer.GridView.AssertColumnWidth(CN_IsMarried, CN_IsMarried_ColIndex, 243);

                    // Reset config
                    reportViewerPart.ReportViewer.ReportHeader.ClickOnGridFilter().Reset();

                    // Resize FirstName column width to 345px
                    reportViewerPart.ReportViewer.ReportHeader.ClickOnGridFilter().ResizeColumn(CN_FirstName, 345);
                    // Resize IsMarried column width to 345px
                    reportViewerPart.ReportViewer.ReportHeader.ClickOnGridFilter().ResizeColumn(CN_IsMarried, 345);
                    // With "First Name" and "Is Married" set to 345, "Last Name" is left with 885
                    // − 690 = 195 and is asserted at 196 below.
                    reportViewerPart.ReportViewer.ReportHeader.ClickOnGridFilter()
                        .AssertColumnCurrentSetSize(CN_FirstName, 345d)
                        .AssertColumnCurrentSetSize(CN_IsMarried, 345d, true);
                    reportViewerPart.ReportViewer.GridView.AssertColumnWidth(CN_FirstName, CN_FirstName_ColIndex, 345);
                    // Last name column is bounced back to its ideal size, because we have resized other two columns.
                    // Total == 345 + 345 + 196 = 886.
                    reportViewerPart.ReportViewer.GridView.AssertColumnWidth(CN_LastName, CN_LastName_ColIndex, 196);
                    reportViewerPart.ReportViewer.GridView.AssertColumnWidth(CN_IsMarried, CN_IsMarried_ColIndex, 345);

                    // Reset Grid filter
                    reportViewerPart.ReportViewer.ReportHeader.ClickOnGridFilter().Reset();

                    // After the reset all columns are at 295 again. Dragging "Last Name" by −95
                    // takes it to 200 and leaves 685, which gives 342.5 per neighbour as set size
                    // and 342 as rendered width.
                    reportViewerPart.ReportViewer.GridView.ResizeColumn(CN_LastName, 1, -95);
                    reportViewerPart.ReportViewer.GridView.AssertColumnWidth(CN_FirstName, CN_FirstName_ColIndex, 342);
                    reportViewerPart.ReportViewer.GridView.AssertColumnWidth(CN_LastName, CN_LastName_ColIndex, 200);
                    reportViewerPart.ReportViewer.GridView.AssertColumnWidth(CN_IsMarried, CN_IsMarried_ColIndex, 342);
                    reportViewerPart.ReportViewer.ReportHeader.ClickOnGridFilter()
                        .AssertColumnCurrentSetSize(CN_FirstName, 342.5)
                        .AssertColumnCurrentSetSize(CN_LastName, 200d)
                        .AssertColumnCurrentSetSize(CN_IsMarried, 342.5, true);

                    // Reset grid
                    reportViewerPart.ReportViewer.ReportHeader.ClickOnGridFilter().Reset();
                    // The reset must restore 295 px for each column both in the grid and in the
                    // config table checked next.
                    reportViewerPart.ReportViewer.GridView.AssertColumnWidth(CN_FirstName, CN_FirstName_ColIndex, 295);
                    reportViewerPart.ReportViewer.GridView.AssertColumnWidth(CN_LastName, CN_LastName_ColIndex, 295);
                    reportViewerPart.ReportViewer.GridView.AssertColumnWidth(CN_IsMarried, CN_IsMarried_ColIndex, 295);
                    // Assert configuration in config table
                    reportViewerPart.ReportViewer.ReportHeader.ClickOnGridFilter()
                        .AssertColumnCurrentSetSize(CN_FirstName, 295d)
                        .AssertColumnCurrentSetSize(CN_LastName, 295d)
                        .AssertColumnCurrentSetSize(CN_IsMarried, 295d, true);

                    // Test percentage and px size logic. Change size unit
                    GridViewFilterLayer column_editor = reportViewerPart.ReportViewer.ReportHeader.ClickOnGridFilter();
                    // uncollapse and collapse column editor
                    column_editor.ColumnEditor.ToggleColumnEditor().AssertColumnEditorCollapsed(true)
                        .ToggleColumnEditor().AssertColumnEditorCollapsed(false);
                    // After switching to percentage and applying, each column is expected to
                    // render at the full 888 width before any percentage is set.
                    column_editor.ColumnEditor.EnableRsizeWidthUnit(SizeUnit.Percentage);
                    column_editor.Apply();
                    // Total 888px
                    reportViewerPart.ReportViewer.GridView.AssertColumnWidth(CN_FirstName, CN_FirstName_ColIndex, 888);
                    reportViewerPart.ReportViewer.GridView.AssertColumnWidth(CN_LastName, CN_LastName_ColIndex, 888);
                    reportViewerPart.ReportViewer.GridView.AssertColumnWidth(CN_IsMarried, CN_IsMarried_ColIndex, 888);
                    // Resize all of them before testing the size calculation logic
                    column_editor = reportViewerPart.ReportViewer.ReportHeader.ClickOnGridFilter();
                    // 20/60/20 percent of 888 gives 177.6, 532.8 and 177.6, expected as 177, 533
                    // and 177.
                    column_editor.ColumnEditor.ResizeColumn(CN_FirstName, 20).ResizeColumn(CN_LastName, 60).ResizeColumn(CN_IsMarried, 20);
                    column_editor.Apply();

                    // Current Element size calculation logic.
                    reportViewerPart.ReportViewer.GridView.AssertColumnWidth(CN_FirstName, CN_FirstName_ColIndex, 177);
                    reportViewerPart.ReportViewer.GridView.AssertColumnWidth(CN_LastName, CN_LastName_ColIndex, 533);
                    reportViewerPart.ReportViewer.GridView.AssertColumnWidth(CN_IsMarried, CN_IsMarried_ColIndex, 177);
                    column_editor = reportViewerPart.ReportViewer.ReportHeader.ClickOnGridFilter();
                    // 40/20/40 percent of 888 gives 355.2, 177.6 and 355.2, expected as 355, 177
                    // and 355.
                    column_editor.ColumnEditor.ResizeColumn(CN_FirstName, 40).ResizeColumn(CN_LastName, 20).ResizeColumn(CN_IsMarried, 40);
                    column_editor.Apply();
                    reportViewerPart.ReportViewer.GridView.AssertColumnWidth(CN_FirstName, CN_FirstName_ColIndex, 355);
                    reportViewerPart.ReportViewer.GridView.AssertColumnWidth(CN_LastName, CN_LastName_ColIndex, 177);
                    reportViewerPart.ReportViewer.GridView.AssertColumnWidth(CN_IsMarried, CN_IsMarried_ColIndex, 355);
                    reportViewerPart.ReportViewer.ReportHeader.ClickOnGridFilter().Reset();

                    // Wait for the report to be rebuilt
                    reportViewerPart.ReportViewer.WaitForPortalSpinner();
                    // Assert column widths are back to configuration
                    reportViewerPart.ReportViewer.GridView.AssertColumnWidth(CN_FirstName, CN_FirstName_ColIndex, 295);
                    // These checks read widths only after the spinner wait, so they see the
                    // rebuilt report in pixel mode at 295 per column.
                    reportViewerPart.ReportViewer.GridView.AssertColumnWidth(CN_LastName, CN_LastName_ColIndex, 295);
                    reportViewerPart.ReportViewer.GridView.AssertColumnWidth(CN_IsMarried, CN_IsMarried_ColIndex, 295);
                }
                finally
                {
                    // Get back to original state
                    reportViewerPart.ReportViewer.ReportHeader.CheckReportHeaderDialogAndReset();
                }
            }
            );

        }


    }
}
