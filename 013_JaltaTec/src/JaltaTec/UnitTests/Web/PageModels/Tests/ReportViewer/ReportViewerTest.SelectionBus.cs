/*
 * Runs browser tests of the selection bus, where choosing something in one part of a page changes
 * the report shown in another part. Each test opens a page in the same folder through
 * WebTestRunner and HomePage and finds report viewer parts by component ID. It then clicks a tile
 * or selects a row in a source grid. After each selection it looks the target part up again, sets
 * it to Grid mode and waits for its spinner. It checks the loaded report's name in the header
 * configuration dialog, then the grid's column names and the values in one column. The tests share
 * no state; each builds its own HomePage inside its own RunTest callback.
 */
using JaltaTec.UnitTests.Web.PageModels.PageControls.Tiles;
using JaltaTec.UnitTests.Web.PageModels.Tests.Report;
using OpenQA.Selenium.Remote;
using System.Linq;
using TorveNor.Utilities.FrameworkUnitTests;
using JaltaTec.UnitTests.Web.PageModels.Report;
using TorveNor.ServiceLayer.Services.Accounts;
using NUnit.Framework;
using System;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.ReportViewer
{
    [FrameworkUnitTestCategory("Page Controls", "Page Reports")]
    [TestFixture]
    public partial class ReportViewerTest : BaseUnitTest
    {
        /// <summary>
        /// Clicks two tiles in turn on the SelectionBusTesting page. Each click loads a different
        /// report into the same report viewer part, and each report's columns and values are
        /// checked. The second report's expected values come from the account service, not from a
        /// fixed list.
        /// </summary>
        [Test]
        public void GetReportBySelectionBusTest()
        {
            // Every test in this file opens a page from this same folder ID; only the page name
            // differs between tests.
            string folderID = "a2f90638-e183-11e7-b04a-902b34bb47a3";
            string pageName = "SelectionBusTesting";
            WebTestRunner.RunTest((driver) =>
            {
                // Every component below is looked up through this HomePage, which is built from
                // the driver, the folder and the page name.
                HomePage HomePage = new HomePage(driver, folderID, pageName);

                // We have to give this wait because report displayed on 'ReportViewerPartToDisplayReport' is set on the load event of  the page. 
                HomePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));
                // The same component ID is looked up again after the tile click. The assertions
                // read the part as it is after the selection bus has loaded the new report, not
                // this first reference.
                ReportViewerPart rvp = HomePage.GetComponentByID<ReportViewerPart>("511b36fc-ace4-4b37-bbb3-0915c0ddbf3e");
                // The tiles part is the source of the selection; clicking a tile in it is what
                // changes the report viewer's content.
                TilesPart tableTilesReport = HomePage.GetComponentByID<TilesPart>("8d4974d7-f3af-488c-a3d8-d815f49d64c0");
                // The expected account IDs are read from the service layer with the current user's
                // context. The account report check then follows whatever accounts exist when the
                // test runs.
                Account[] data = AccountService.Instance.GetAll(TorveNor.ServiceLayer.Utilities.UserContextHolder.GetCurrent());
                // Only the IDs are kept. They are sorted with the default string ordering when
                // they are compared, so the grid must list them in that order.
                string[] accountIds = data.Select(t => t.AccountID).ToArray();

                // When user clic on the 'CollegeStudentsWitPagination' tile, CollegeStudentsWitPagination report is loaded on 'ReportViewerPartToDisplayReport' through selection bus.
                tableTilesReport.ClickOnTile("101b3c87-1308-11e8-9bca-902b34bb47a3"); // Load the 'CollegeStudentsWitPagination' on the 'ReportViewerPartToDisplayReport_ID'
                // Looked up again after the click because the viewer's content has been replaced
                // by the newly loaded report.
                rvp = HomePage.GetComponentByID<ReportViewerPart>("511b36fc-ace4-4b37-bbb3-0915c0ddbf3e");                
                // The GridView assertions below only make sense while the viewer shows the Grid
                // view.
                rvp.ReportViewer.ReportViewMode = ReportViewMode.Grid;                      // Changing the mode of 'ReportViewerPartToDisplayReport_ID' to Grid to bring it to the defined state.
                // Waiting for the spinner here keeps the column read from running against the
                // report that was shown before the click.
                rvp.WaitUntilSpinnerGone();
                string[] expectedColumnNames = { "Last Name", "Age", "Is Married" };
                // The trailing 5 is the same value given to every AssertExpectedColumnNames and
                // AssertColumnValues call in this file.
                rvp.ReportViewer.GridView.AssertExpectedColumnNames(expectedColumnNames,
                    "Fail : RVSP : Report Columns not matching with expected column names after loading report by Report Selection Bus",
                    5);
                // The values are checked by position, one per row. The column index 2 passed with
                // "Is Married" matches its place in the expected column names (Last Name 0, Age 1,
                // Is Married 2).
                string[] expectedColumnValues = { "False", "False", "True", "True", "False" };
                rvp.ReportViewer.GridView.AssertColumnValues("Is Married", 2, expectedColumnValues,
                    "Fail : RVSP : Report Columns 'Is Married' values not matching with expected column names after loading report by Report Selection Bus",
                    5);

                // When user clic on the 'AccountInformation' tile, AccountCollectionDataAccessReport report is loaded on 'ReportViewerPartToDisplayReport'.
                tableTilesReport.ClickOnTile("0f3b9c0c-f69d-11e7-b04e-902b34bb47a3");
                // For the second tile, the spinner wait comes first and the part is looked up
                // afterwards. This is the reverse of the order used for the first tile.
                rvp.ReportViewer.WaitUntilSpinnerGone();
                rvp = HomePage.GetComponentByID<ReportViewerPart>("511b36fc-ace4-4b37-bbb3-0915c0ddbf3e");
                // Grid is set again because the newly loaded report is read through GridView
                // below.
                rvp.ReportViewer.ReportViewMode = ReportViewMode.Grid ;
                // Two columns are expected, so "Account Id" is at index 0 in the value check that
                // follows.
                string[] expectedColumnNames2 = { "Account Id", "Email Address" };
                rvp.ReportViewer.GridView.AssertExpectedColumnNames(expectedColumnNames2,
                    "Fail : RVSP : Report Columns not matching with expected column names after loading report by Report Selection Bus",
                    5);
                // Worked case: if the service returns IDs "b", "a", "c", the grid's first column
                // must read "a", "b", "c" from top to bottom.
                rvp.ReportViewer.GridView.AssertColumnValues("Account Id", 0, accountIds.OrderBy(t => t).ToArray(),
                    "Fail : RVSP : Report Columns 'Email Address' values not matching with expected column names after loading report by Report Selection Bus",
                    5);
            });
        }

        /// <summary>
        /// Uses four report viewer parts on one page. The first and second parts are source grids
        /// whose selected row passes a report ID through the selection bus. The third and fourth
        /// parts show the report with that ID. Four selections are checked: rows 1 and 3 of the
        /// first part, then rows 4 and 0 of the second part. Each is verified by report name,
        /// column names and one column's values.
        /// </summary>
        [Test]
        public void RunReportFromAnotherReportUsingSelectionBus()
        {
            string folderID = "a2f90638-e183-11e7-b04a-902b34bb47a3";
            string pageName = "RunReportFromAnotherReportUsingSelectionBus";
            WebTestRunner.RunTest((driver) =>
            {
                // The portal spinner is waited on once before any part is looked up, so that the
                // parts exist when their IDs are searched.
                HomePage homePage = new HomePage(driver, folderID, pageName);
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));                
                // All four parts are put into Grid mode up front. Later row selections and grid
                // reads all go through GridView.
                ReportViewerPart reportViewerPart1 = homePage.GetComponentByID<ReportViewerPart>("f935efff-7c26-4cdf-9f28-69fb6c59b991");
                reportViewerPart1.ReportViewer.ReportViewMode = ReportViewMode.Grid; // Changing the mode to Grid to bring it to the defined state.
                ReportViewerPart reportViewerPart2 = homePage.GetComponentByID<ReportViewerPart>("03205067-2355-426d-a16a-a7d61326f3ca");
                reportViewerPart2.ReportViewer.ReportViewMode = ReportViewMode.Grid; // Changing the mode to Grid to bring it to the defined state.
                ReportViewerPart reportViewerPart3 = homePage.GetComponentByID<ReportViewerPart>("781795ba-82ca-4c5d-a183-4030693894e0");
                reportViewerPart3.ReportViewer.ReportViewMode = ReportViewMode.Grid; // Changing the mode to Grid to bring it to the defined state.
                ReportViewerPart reportViewerPart4 = homePage.GetComponentByID<ReportViewerPart>("fb2515e2-7519-442c-bd71-9b9b8217e4a7");
                reportViewerPart4.ReportViewer.ReportViewMode = ReportViewMode.Grid; // Changing the mode to Grid to bring it to the defined state.
                // Only the first part is waited on here because its rows are selected next. The
                // display parts are waited on after each selection instead.
                reportViewerPart1.WaitUntilSpinnerGone();
                // Row IDs are passed as strings. Row "1" is expected to carry the ID of
                // CombineTextFieldsReport into the third part.
                reportViewerPart1.ReportViewer.GridView.SelectRowById("1"); // Fetching report id from 'RowId' column by clicking on Row id =1: 'CombineTextFieldsReport'
                // Looked up again so the checks below read the third part as it is after the
                // selection.
                reportViewerPart3 = homePage.GetComponentByID<ReportViewerPart>("781795ba-82ca-4c5d-a183-4030693894e0"); // use to refresh the page
                reportViewerPart3.ReportViewer.ReportViewMode = ReportViewMode.Grid; // Changing the mode to Grid to bring it to the defined state.
                // The wait comes after the lookup, so it applies to the part that now holds the
                // passed report.
                reportViewerPart3.ReportViewer.WaitUntilSpinnerGone();
                // The icon's presence is asserted first, because the name check needs it to be
                // clicked.
                FrameworkUnitTestAssertion.Assert(reportViewerPart3.ReportViewer.ReportHeader.HasConfigurationIcon(),
                    "Fail : Configuration icon is not found on report header");
                // Opens the header dialog where the current report name is read. The icon is
                // clicked a second time after the name check, before the grid is read, and these
                // clicks come in pairs in every scenario.
                reportViewerPart3.ReportViewer.ReportHeader.ClickOnConfigurationIcon();
                // The true argument is passed to the header's dialog check, which waits for the
                // dialog before the name is read from it.
                FrameworkUnitTestAssertion.Assert(reportViewerPart3.ReportViewer.ReportHeader.IsReportHeaderDialogDisplayedWithWait(true),
                    "Fail : Configuration box is not displayed");
                // A failed name check here means the selection bus passed a different report ID,
                // or none at all, to the third part.
                FrameworkUnitTestAssertion.Assert(reportViewerPart3.ReportViewer.ReportHeader.HasCurrentReportByName("CombineTextFieldsReport"),
                    $"Fail: ReportName not matched, Correct report is not loaded on reportViewerPartToDisplayReport after passing reportId from SelectionBus.");
                reportViewerPart3.ReportViewer.ReportHeader.ClickOnConfigurationIcon();
                // Four columns are expected, which puts "Combine Text Fields" at index 2 in the
                // value check below.
                string[] expectedColumnNames = { "First Name", "Last Name", "Combine Text Fields", "Is Married" };
                reportViewerPart3.ReportViewer.GridView.AssertExpectedColumnNames(expectedColumnNames, "Fail:: Not getting expected column names on report displayed on reportViewerPartToDisplayReport after passing reportId from SelectionBus.",
                    5);
                // The combined values pair the first names and last names checked elsewhere in
                // this file. For example, "Chris" and "Dalton" give "Chris Dalton" in the fifth
                // row.
                string[] expectedColumnVales = { "Alice Archer", "Bruno Baker", "Chris Carter", "Dylan Dalton", "Chris Dalton" };
                reportViewerPart3.ReportViewer.GridView.AssertColumnValues("Combine Text Fields", 2, expectedColumnVales, "Fail:: Not getting expected values inside Combine Text Fields on report displayed on reportViewerPartToDisplayReport after passing reportId from SelectionBus.",
                    5);
                //-----------------------------------------------------------------------------------------------------------------------------------
                // Test Case when we use selection bus from report which is showing without any filtering, ex. 'SubTotalSummaryTestReport' 
                //-----------------------------------------------------------------------------------------------------------------------------------
                reportViewerPart1.ReportViewer.GridView.SelectRowById("3"); // Fetching report id from 'RowId' column by clicking on Row id =3: 'SubTotalSummaryTestReport'
                // This wait uses the reference obtained before the new selection. The part is then
                // looked up again before its mode is set.
                reportViewerPart3.ReportViewer.WaitUntilSpinnerGone();
                // Row "3" of the first part is expected to have put SubTotalSummaryTestReport into
                // this same third part.
                reportViewerPart3 = homePage.GetComponentByID<ReportViewerPart>("781795ba-82ca-4c5d-a183-4030693894e0"); // use to refresh the page
                reportViewerPart3.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                FrameworkUnitTestAssertion.Assert(reportViewerPart3.ReportViewer.ReportHeader.HasConfigurationIcon(),
                    "Fail : Configuration icon is not found on report header");
                reportViewerPart3.ReportViewer.ReportHeader.ClickOnConfigurationIcon();
                FrameworkUnitTestAssertion.Assert(reportViewerPart3.ReportViewer.ReportHeader.IsReportHeaderDialogDisplayedWithWait(true),
                    "Fail : Configuration box is not displayed");
                // The third part now has to show a different report from the earlier one, so a
                // stale display from row "1" fails this check.
                FrameworkUnitTestAssertion.Assert(reportViewerPart3.ReportViewer.ReportHeader.HasCurrentReportByName("SubTotalSummaryTestReport"),
                    $"Fail: ReportName not matched, Correct report is not loaded on reportViewerPartToDisplayReport after passing reportId from SelectionBus.");
                reportViewerPart3.ReportViewer.ReportHeader.ClickOnConfigurationIcon();
                string[] expectedColumnNames2 = { "Bike Model", "Bike Name", "Bike Price" };
                reportViewerPart3.ReportViewer.GridView.AssertExpectedColumnNames(expectedColumnNames2, "Fail:: Not getting expected column names on report displayed on reportViewerPartToDisplayReport after passing reportId from SelectionBus.",
                    5);
                // Only four values are expected here, so this grid must show exactly these four
                // bike names at column index 1.
                string[] expectedColumnVales2 = { "Honda", "Yamaha", "Ducati", "Kawasaki" };
                reportViewerPart3.ReportViewer.GridView.AssertColumnValues("Bike Name", 1, expectedColumnVales2, "Fail:: Not getting expected values inside Bike Name column on report displayed on reportViewerPartToDisplayReport after passing reportId from SelectionBus.",
                                   5);
                //-----------------------------------------------------------------------------------------------------------------------------------
                // Test Case when we use selection bus from report whose 'AlwaysShow' action is not set to 'True'                
                //-----------------------------------------------------------------------------------------------------------------------------------
                reportViewerPart2.ReportViewer.GridView.SelectRowById("4");
                // The second source part sends its selection to the fourth part, so the wait moves
                // to the fourth part for the two remaining scenarios.
                reportViewerPart4.ReportViewer.WaitUntilSpinnerGone();
                reportViewerPart4 = homePage.GetComponentByID<ReportViewerPart>("fb2515e2-7519-442c-bd71-9b9b8217e4a7"); // use to refresh the page
                reportViewerPart4.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                FrameworkUnitTestAssertion.Assert(reportViewerPart4.ReportViewer.ReportHeader.HasConfigurationIcon(),
                    "Fail : Configuration icon is not found on report header");
                reportViewerPart4.ReportViewer.ReportHeader.ClickOnConfigurationIcon();
                FrameworkUnitTestAssertion.Assert(reportViewerPart4.ReportViewer.ReportHeader.IsReportHeaderDialogDisplayedWithWait(true),
                    "Fail : Configuration box is not displayed");
                // Row "4" of the second source part is expected to load YesOrNoInlineFieldReport.
                FrameworkUnitTestAssertion.Assert(reportViewerPart4.ReportViewer.ReportHeader.HasCurrentReportByName("YesOrNoInlineFieldReport"),
                    "Fail: ReportName not matched, Correct report is not loaded on reportViewerPartToDisplayReportForReportWhoseAlwaysShowActionIsFalse after passing reportId from SelectionBus.");
                reportViewerPart4.ReportViewer.ReportHeader.ClickOnConfigurationIcon();
                string[] expectedColumnNames3 = { "First Name", "Yes Or No Inline Field" };
                reportViewerPart4.ReportViewer.GridView.AssertExpectedColumnNames(expectedColumnNames3, "Fail:: Not getting expected column names on report displayed on " +
                    "reportViewerPartToDisplayReportForReportWhoseAlwaysShowActionIsFalse after passing reportId from SelectionBus.",
                    5);
                // "Chris" appears twice because the values are compared row by row, so duplicate
                // names in the data are expected as separate entries.
                string[] expectedColumnVales3 = { "Alice", "Bruno", "Chris", "Dylan", "Chris" };
                reportViewerPart4.ReportViewer.GridView.AssertColumnValues("First Name", 0, expectedColumnVales3, "Fail:: Not getting expected values inside First Name column on report displayed on " +
                    "reportViewerPartToDisplayReportForReportWhoseAlwaysShowActionIsFalse after passing reportId from SelectionBus.",
                                   5);
                //-----------------------------------------------------------------------------------------------------------------------------------
                // Test Case when we use selection bus from report whose 'AlwaysShow' action is set to 'True'                
                //-----------------------------------------------------------------------------------------------------------------------------------
                reportViewerPart2.ReportViewer.GridView.SelectRowById("0");
                // The same wait, look-up and Grid steps as in the earlier scenarios are repeated
                // for the fourth part after row "0" is selected.
                reportViewerPart4.ReportViewer.WaitUntilSpinnerGone();
                reportViewerPart4 = homePage.GetComponentByID<ReportViewerPart>("fb2515e2-7519-442c-bd71-9b9b8217e4a7"); // use to refresh the page
                reportViewerPart4.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                FrameworkUnitTestAssertion.Assert(reportViewerPart4.ReportViewer.ReportHeader.HasConfigurationIcon(),
                    "Fail : Configuration icon is not found on report header");
                reportViewerPart4.ReportViewer.ReportHeader.ClickOnConfigurationIcon();
                FrameworkUnitTestAssertion.Assert(reportViewerPart4.ReportViewer.ReportHeader.IsReportHeaderDialogDisplayedWithWait(true),
                    "Fail : Configuration box is not displayed");
                // Row "0" loads ColorFlowTestReport. The auto-select test below checks the same
                // report name, columns and last names.
                FrameworkUnitTestAssertion.Assert(reportViewerPart4.ReportViewer.ReportHeader.HasCurrentReportByName("ColorFlowTestReport"),
                    "Fail: ReportName not matched, Correct report is not loaded on reportViewerPartToDisplayReportForReportWhoseAlwaysShowActionIsFalse after passing reportId from SelectionBus.");
                reportViewerPart4.ReportViewer.ReportHeader.ClickOnConfigurationIcon();
                string[] expectedColumnNames4 = { "Last Name", "Is Married" };
                reportViewerPart4.ReportViewer.GridView.AssertExpectedColumnNames(expectedColumnNames4, "Fail:: Not getting expected column names on report displayed on " +
                    "reportViewerPartToDisplayReportForReportWhoseAlwaysShowActionIsFalse after passing reportId from SelectionBus.",
                    5);
                // "Dalton" is repeated because two rows share that last name, and every row is
                // checked by position.
                string[] expectedColumnVales4 = { "Archer", "Baker", "Carter", "Dalton", "Dalton"};
                reportViewerPart4.ReportViewer.GridView.AssertColumnValues("Last Name", 0, expectedColumnVales4, "Fail:: Not getting expected values inside Combine Text Fields on report displayed on " +
                    "reportViewerPartToDisplayReportForReportWhoseAlwaysShowActionIsFalse after passing reportId from SelectionBus.",
                                   5);
            });
        }

        /// <summary>
        /// Makes no selection of its own. The first report viewer part must already show
        /// ColorFlowTestReport with its data when the page loads. A second part that is given an
        /// invalid value must show the no-data message.
        /// </summary>
        [Test]
        public void AutoSelectFirstRowDataPassedViaSelectionBusTest()
        {           
            WebTestRunner.RunTest((driver) =>
            {
                // Named arguments are used here in place of the local folder and page name
                // variables used by the earlier tests.
                HomePage HomePage = new HomePage(driver, folderId: "a2f90638-e183-11e7-b04a-902b34bb47a3", pageName: "AutoSelectFirstRowTestPage");                
                // No portal spinner wait comes before this lookup. The view-loaded assertion that
                // follows is the only check that the grid is ready.
                ReportViewerPart reportViewerPart = HomePage.GetComponentByID<ReportViewerPart>("42f5f662-34f0-44ae-a4b4-37010c0f3d09");
                reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid; // Changing the mode to Grid to bring it to the defined state.              
                // The grid must report itself loaded before the header and grid values are read.
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsViewLoaded(), "Fail : Report data not loaded with 'Data Grid'" +
                "view");                
                reportViewerPart.ReportViewer.ReportHeader.ClickOnConfigurationIcon();
                // The name is read while the configuration dialog is open. The next click on the
                // icon comes after the result has been stored.
                bool hasName = reportViewerPart.ReportViewer.ReportHeader.HasCurrentReportByName("ColorFlowTestReport");
                FrameworkUnitTestAssertion.Assert(hasName, "Fail : Report Name is different from expected name.");
                reportViewerPart.ReportViewer.ReportHeader.ClickOnConfigurationIcon();
                // Two columns are expected, so "Last Name" is read at index 0 below.
                string[] expectedColumnNames = { "Last Name", "Is Married" };
                reportViewerPart.ReportViewer.GridView.AssertExpectedColumnNames(expectedColumnNames, "Fail:: Not getting expected column names on report displayed on ReportViewerViaSelectionBus.",
                    5);
                string[] expectedColumnVales = { "Archer", "Baker", "Carter", "Dalton", "Dalton" };
                reportViewerPart.ReportViewer.GridView.AssertColumnValues("Last Name", 0, expectedColumnVales, "Fail:: Not getting expected values inside Combine Text Fields on report displayed on " +
                    "ReportViewerViaSelectionBus.",
                                   5);
                // Verify the Invalid Value use data
                reportViewerPart = HomePage.GetComponentByID<ReportViewerPart>("12948409-e6dd-4342-b7c1-9af9fe83e9bf"); // Refrsh the ReportViewerPart                
                // This is a different component ID from the first part. The invalid-value case is
                // checked on its own report viewer.
                reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid; // Changing the mode to Grid to bring it to the defined state.
                // RVSP take some milisecond to display "No Data To Display" message.
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsViewLoaded(),
                    $"Fail : Report data not loaded with 'Data Grid'" +
                                "view");
                // The configuration icon is clicked before the no-data check and again after it,
                // matching the click pairs used elsewhere.
                reportViewerPart.ReportViewer.ReportHeader.ClickOnConfigurationIcon();
                // Waits for the no-data message, with 5 passed as its argument, since the message
                // can appear a little after the grid is shown.
                bool HasNoDataMessage = reportViewerPart.ReportViewer.GridView.HasNoDataWithWait(5);
                FrameworkUnitTestAssertion.Assert(HasNoDataMessage, $"Fail : No Data Message is not displayed when runtime filtering with invalid value");
                reportViewerPart.ReportViewer.ReportHeader.ClickOnConfigurationIcon();                
            });
        }

        /// <summary>
        /// Checks selection-bus chains whose parent grid has pagination. A parent row selection
        /// fills a first child, and a row selection in that child fills a second child. A second
        /// parent that passes a report ID fills the same second child with another report. It then
        /// checks that the second child keeps following the parent after the parent's page and view
        /// mode are changed.
        /// </summary>
        [Test]
        public void SelectionBusTestWithPagination()
        {
            WebTestRunner.RunTest((driver) =>
            {
                // The portal spinner is awaited before the three starting parts are looked up and
                // set to Grid.
                HomePage homePage = new HomePage(driver, folderId: "a2f90638-e183-11e7-b04a-902b34bb47a3", pageName: "SelectionBusReportWithPagination");
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));

                ReportViewerPart hasPaginationReportViewerPart = homePage.GetComponentByID<ReportViewerPart>("d76f7f50-585c-4d27-b87c-f8d6b6f5431b");
                hasPaginationReportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid; // Changing the mode to Grid to bring it to the defined state.
                ReportViewerPart firstChildReportViewer = homePage.GetComponentByID<ReportViewerPart>("6bb79055-99f7-4e97-a1d3-80ee6e966c18");
                firstChildReportViewer.ReportViewer.ReportViewMode = ReportViewMode.Grid; // Changing the mode to Grid to bring it to the defined state.
                ReportViewerPart secondReportParentViewer = homePage.GetComponentByID<ReportViewerPart>("25cd1ff2-f0c3-4c5f-94e7-1f8811fb2193");                
                secondReportParentViewer.ReportViewer.ReportViewMode = ReportViewMode.Grid; // Changing the mode to Grid to bring it to the defined state.

                // Two assertions confirm the parent part and its grid are loaded before any of its
                // values are compared.
                FrameworkUnitTestAssertion.Assert(hasPaginationReportViewerPart.ReportViewer.IsReportViewerPartLoaded(), "Fail: Report not loaded");
                FrameworkUnitTestAssertion.Assert(hasPaginationReportViewerPart.ReportViewer.GridView.IsViewLoaded(), "Fail: Report not loaded with grid view");
                // Despite the variable name, these are expected values: the parent grid must show
                // a single "Erin" at column index 0.
                string[] expectedColumnNames = { "Erin" };
                hasPaginationReportViewerPart.ReportViewer.GridView.AssertColumnValues("First Name", 0, expectedColumnNames, "Fail: Values on 'First Name' column does not match when pagination is present", 5);

                // Verify the scenario when there is no row selected on the parent report.
                FrameworkUnitTestAssertion.Assert(firstChildReportViewer.ReportViewer.GridView.HasNoDataWithWait(5),
                    "Fail: Data is displaying on 'firstChildReportViewer' even no row is selected on the parent report");

                // Verify the scenario when there is some selction made on the parent report
                hasPaginationReportViewerPart.ReportViewer.GridView.SelectRowById("0");             
                // After row "0" of the parent is selected, the child must show the single "Erin"
                // row passed to it.
                firstChildReportViewer.ReportViewer.GridView.AssertColumnValues("First Name", 0, new string[]{ "Erin"}, 
                    "Fail: Child report does not get updated as per the selected row on the parent report when it has only single row and selection bus uses fiters", 5);   
                // The failure message is built before Assert is called, so GetSelectedRowsCount
                // runs even when the count matches. The expected count of 0 means passing data
                // must not select a row in the child.
                FrameworkUnitTestAssertion.Assert(firstChildReportViewer.ReportViewer.GridView.MatchSelectedRowCountWithWait(0, 5),
                    $"Fail: after passing data on firstChildReportViewer via selection bus, expected no row to be selected, but '{firstChildReportViewer.ReportViewer.GridView.GetSelectedRowsCount()}' are selected.");

                // The second child is looked up only here, after the first child has data. Its own
                // no-data state is checked before it receives anything.
                ReportViewerPart secondChildReportViewer = homePage.GetComponentByID<ReportViewerPart>("0e9b1ac1-6022-44d5-81fa-83cbf419f662");
                secondChildReportViewer.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                FrameworkUnitTestAssertion.Assert(secondChildReportViewer.ReportViewer.GridView.IsViewLoaded(), "Fail: secondChildReport is not loaded with default grid view. ");
                FrameworkUnitTestAssertion.Assert(secondChildReportViewer.ReportViewer.GridView.HasNoDataWithWait(5), "Fail:On load, 'No Data to display' message is not displayed on secondChildReportViewer. ");

                // Select the row on the firstChildReportViewer after which the data gets showed on the secondChildReportViewer.
                firstChildReportViewer.ReportViewer.GridView.SelectRowById("0");
                // The spinner wait on the second child covers the load started by selecting row
                // "0" in the first child.
                secondChildReportViewer.WaitUntilSpinnerGone();
                // Two "Erin" rows are expected. This call passes 10 where the other value checks
                // pass 5.
                secondChildReportViewer.ReportViewer.GridView.AssertColumnValues("First Name", 0, new string[]{"Erin","Erin"}, "Fail: Values on 'First Name' column of 'secondChildReportViewer' does not match, after passing data to it via selection bus.", 10);
                //---------------------------------------------------------------------------------------------------------------------------------------------------------
                // Section to test case, passing data from report viewer part to another, in which second report    
                // uses report id as, selection bus fields.
                //---------------------------------------------------------------------------------------------------------------------------------------------------------

                // Verify the scenario when there is no row selected on the parent report.
                string[] expectedColumnNames2 = { "58476922-0819-11e8-9bca-902b34bb47a3" };
                // The second parent must show one row whose Report Id column holds this string.
                // That row is selected next, and the second child is expected to load the report
                // with this ID.
                secondReportParentViewer.ReportViewer.GridView.AssertColumnValues("Report Id", 0, expectedColumnNames2, 
                    "Fail: Values on 'ReportId' column does not matching when pagination is present", 5);

                // Verify the scenario when there is some selction made on the parent report
                secondReportParentViewer.ReportViewer.GridView.SelectRowById("0");
                // A page-level spinner wait is used here in place of a part-level one, before the
                // second child is looked up again.
                homePage.WaitUntilSpinnerGone();
                secondChildReportViewer = homePage.GetComponentByID<ReportViewerPart>("0e9b1ac1-6022-44d5-81fa-83cbf419f662");
                secondChildReportViewer.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                // IsDataLoaded is given 5 and must return true; the message text does not change
                // what this assertion requires.
                FrameworkUnitTestAssertion.Assert(secondChildReportViewer.ReportViewer.IsDataLoaded(5), "Fail: data is loaded on secondChildReport when passing report id from selection bus.");
                // The message is built before the assertion runs, so GetDataRowsCount is called
                // whether or not the count of 5 matches.
                FrameworkUnitTestAssertion.Assert(secondChildReportViewer.ReportViewer.GridView.MatchDataRowsCountWithWait(5, TimeSpan.FromSeconds(5)),
                    $"Fail: Row data count does not match on the 'secondChildReportViewer' after selection made on the parent report where selection bus uses report id. Expected row count: '5' but getting: '{secondChildReportViewer.ReportViewer.GridView.GetDataRowsCount()}'.");                
                // The five last names are compared in row order, so the repeated "Dalton" must
                // appear in both of the last two rows.
                secondChildReportViewer.ReportViewer.GridView.AssertColumnValues("Last Name", 0, new string[] { "Archer",  "Baker", "Carter", "Dalton", "Dalton" }, "Fail: Values on 'LastName' column on 'secondChildReportViewer' does not match after selection made on the parent report where selection bus uses report id"
                                                                                                 , 5);
                
                // Switch between view modes and check if selected row data are retained in other views.
                secondReportParentViewer.ReportViewer.NavigateToGridPageNumber(2);
                // The mode change goes through CommonReportViewTest.SwitchViewMode, not by setting
                // ReportViewMode. The cell view is asserted loaded right after.
                CommonReportViewTest.SwitchViewMode(ReportViewMode.Cells, secondReportParentViewer);  
                FrameworkUnitTestAssertion.Assert(secondReportParentViewer.ReportViewer.CellView.IsViewLoaded(), "Fail: secondParentReportViewer as LayoutBasedView is not loaded , after Changing mode at runtime. ");
                // In the cell view, row "1" is selected and then asserted as selected before the
                // child is read.
                secondReportParentViewer.ReportViewer.CellView.SelectRowById("1");
                FrameworkUnitTestAssertion.Assert(secondReportParentViewer.ReportViewer.CellView.HasRowSelected("1"), "Fail:Expected first Row of 'secondParentReportViewer'to be selected when clicked on it, but it is not selected");
                // The child is expected to reload after the parent's selection changes. Its
                // spinner is awaited and its loaded state is asserted.
                secondChildReportViewer.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(secondChildReportViewer.ReportViewer.IsReportViewerPartLoaded(), "Fail: Report does not loaded");
                // When second parent report is updated, the child report also get refreshed to second page. 
                // But RVSP is taking lots of time to do this. (At back-end API call is made twice). Iut may not possible to see the effect UI.

                secondChildReportViewer = homePage.GetComponentByID<ReportViewerPart>("0e9b1ac1-6022-44d5-81fa-83cbf419f662"); // Refresh the page
                // The child is looked up again and set back to Grid, because its columns and
                // values are read through GridView below.
                secondChildReportViewer.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                FrameworkUnitTestAssertion.Assert(secondChildReportViewer.ReportViewer.GridView.IsViewLoaded(), "Fail: Report not loaded with grid view");
                // Four columns are expected, which places "First Name" at index 0 for the value
                // check that follows.
                secondChildReportViewer.ReportViewer.GridView.AssertExpectedColumnNames(new string[] {"First Name", "Last Name", "Combine Text Fields", "Is Married" }, "Fail : Column names does not matched",5);
                // These five first names are what the child must show after the page-2 cell view
                // selection in the parent.
                string[] expectedColumnValues = { "Alice", "Bruno", "Chris", "Dylan", "Chris" };
                // A failure here means the child kept showing the report loaded before the
                // parent's page and view mode changed.
                secondChildReportViewer.ReportViewer.GridView.AssertColumnValues("First Name", 0, expectedColumnValues, "Fail : 'First Name' column values does not matched", 5);
            });
        }
    }   
}
