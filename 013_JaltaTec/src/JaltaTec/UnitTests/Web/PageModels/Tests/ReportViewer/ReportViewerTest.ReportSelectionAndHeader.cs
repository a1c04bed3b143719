/*
 * Runs browser tests against pages in one portal folder. Each test opens a named page through
 * HomePage and looks up report viewer parts by component ID. It forces each viewer into a view
 * mode, waits for its spinner, and then asserts on what the header or view shows. The tests cover
 * four things: changing the report from the header, a sender grid's row selection filtering
 * listener viewers, a hidden header, and search box visibility after switching to Tiles. Nothing
 * is shared between tests except the folder and the page setup, but inside each test the order of
 * steps matters because later checks read the state that earlier clicks leave behind.
 */
using Decisions.UnitTests.Web;
using JaltaTec.UnitTests.Web.PageModels.Report;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.Tests.Report;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium.Remote;
using System;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.ReportViewer
{
    [TestFixture]
    public partial class ReportViewerTest : BaseUnitTest
    {
        /// <summary>
        /// Checks four viewers whose settings differ in Show Report Selection and Selection Folder.
        /// All four are first loaded in Grid. The False viewer's header must open without a
        /// change-report option and close on a second click. The Current and None viewers must
        /// offer the option. The None viewer is then switched to another report, looked up again,
        /// and checked for the new name and its columns.
        /// </summary>
        [Test]
        public void ShowReportSelectionAndChangeReportAtRuntimeTest()
        {
            // The same folder ID is used by every test in this file, so all four pages must live
            // in that folder; only the page name picks which layout the test runs on.
            string folderID = "a2f90638-e183-11e7-b04a-902b34bb47a3";
            // The page must hold the four viewer components whose IDs are looked up below, or
            // GetComponentByID has nothing to return.
            string pageName = "ReportChangingPage";

            // Everything inside the lambda runs against the driver that RunTest supplies, so every
            // page model below is built on that one browser session.
            WebTestRunner.RunTest(driver =>
            {

                // Navigating to the home page
                var basePage = new HomePage(driver, folderID, pageName);

                // Get the report viewer 
                JaltaTec.UnitTests.Web.PageModels.Report.ReportViewerPart reportWithShowSelectionTrue_SelectionFolderNone = basePage.GetComponentByID<JaltaTec.UnitTests.Web.PageModels.Report.ReportViewerPart>("0accfa3c-903b-40f1-b9dd-ad6089ca0437");
                // The mode is set before the spinner wait, so the IsViewLoaded check below reads
                // the grid only after the loading started by the switch has cleared.
                reportWithShowSelectionTrue_SelectionFolderNone.ReportViewer.ReportViewMode = JaltaTec.UnitTests.Web.PageModels.Report.ReportViewMode.Grid;
                // Without this wait the grid check could run while the viewer is still loading and
                // fail even though the setting works.
                reportWithShowSelectionTrue_SelectionFolderNone.ReportViewer.WaitUntilSpinnerGone();
                // Assert that report viewer is loaded with GarndView
                FrameworkUnitTestAssertion.Assert(
                    reportWithShowSelectionTrue_SelectionFolderNone.ReportViewer.GridView.IsViewLoaded(),
                    "Fail : Report viewer not loaded with GridView when property 'Show Report Selection' is set as True and 'Selection Folder' as None");

                // Get the report viewer 
                JaltaTec.UnitTests.Web.PageModels.Report.ReportViewerPart reportWithShowSelectionTrue_SelectionFolderCurrent = basePage.GetComponentByID<JaltaTec.UnitTests.Web.PageModels.Report.ReportViewerPart>("bc800acc-1c0b-4c91-8cea-7347e1d465cf");
                // Same load-and-check sequence as above, for the viewer whose selection folder is
                // Current; this object is reused later for the header click and the change-report
                // link.
                reportWithShowSelectionTrue_SelectionFolderCurrent.ReportViewer.ReportViewMode = JaltaTec.UnitTests.Web.PageModels.Report.ReportViewMode.Grid;
                // The wait has to finish before the header is touched later, because the region
                // below clicks into this viewer's header.
                reportWithShowSelectionTrue_SelectionFolderCurrent.ReportViewer.WaitUntilSpinnerGone();
                // Assert that report viewer is loaded with GarndView
                FrameworkUnitTestAssertion.Assert(
                    reportWithShowSelectionTrue_SelectionFolderCurrent.ReportViewer.GridView.IsViewLoaded(),
                    "Fail : Report viewer not loaded with GridView when property 'Show Report Selection' is set as True and 'Selection Folder' as Current");

                // Get the report viewer 
                JaltaTec.UnitTests.Web.PageModels.Report.ReportViewerPart reportWithShowSelectionTrue_SelectionFolderRoot = basePage.GetComponentByID<JaltaTec.UnitTests.Web.PageModels.Report.ReportViewerPart>("bd6062df-044d-4d1f-b752-9bfa06ec6c31");
                // The Root viewer is only checked for loading in Grid; no header assertions are
                // made on it later in this test.
                reportWithShowSelectionTrue_SelectionFolderRoot.ReportViewer.ReportViewMode = JaltaTec.UnitTests.Web.PageModels.Report.ReportViewMode.Grid;
                // Cleared spinner here means all three Show Report Selection True viewers are
                // loaded before the False viewer's checks begin.
                reportWithShowSelectionTrue_SelectionFolderRoot.ReportViewer.WaitUntilSpinnerGone();
                // Assert that report viewer is loaded with GarndView
                FrameworkUnitTestAssertion.Assert(
                    reportWithShowSelectionTrue_SelectionFolderRoot.ReportViewer.GridView.IsViewLoaded(),
                    "Fail : Report viewer not loaded with GridView when property 'Show Report Selection' is set as True and 'Selection Folder' as Root");

                // Get the report viewer 
                JaltaTec.UnitTests.Web.PageModels.Report.ReportViewerPart reportWithShowSelectionFalse = basePage.GetComponentByID<JaltaTec.UnitTests.Web.PageModels.Report.ReportViewerPart>("802cfdf1-8df4-4b45-965e-27fd6f031571");
                // This viewer is the one opened first in the header region: its dialog must
                // appear, show no change-report option, and close when the configuration icon is
                // clicked a second time.
                reportWithShowSelectionFalse.ReportViewer.ReportViewMode = JaltaTec.UnitTests.Web.PageModels.Report.ReportViewMode.Grid;
                // The False case must be fully loaded before ClickOnConfigurationIcon, or the
                // dialog check below could time out on a still-loading header.
                reportWithShowSelectionFalse.ReportViewer.WaitUntilSpinnerGone();
                // Assert that report viewer is loaded with GarndView
                FrameworkUnitTestAssertion.Assert(
                    reportWithShowSelectionFalse.ReportViewer.GridView.IsViewLoaded(),
                    "Fail : Report viewer not loaded with GridView when property 'Show Report Selection' is set to False");

                #region To verify report header with "Show Report Selection" set as TRUE.

                // Click on the report header
                reportWithShowSelectionFalse.ReportViewer.ReportHeader.ClickOnConfigurationIcon();
                // Assert that the report header dialog box is displayed.
                FrameworkUnitTestAssertion.Assert(
                    reportWithShowSelectionFalse.ReportViewer.ReportHeader.IsReportHeaderDialogDisplayedWithWait(true),
                    "Fail : Report header dialog is not displayed when clicked on the configuration icon when report viewer has setting 'Show Report Selection' as False.");

                // Asserting that the change report option is not visible on the report header.
                FrameworkUnitTestAssertion.Assert(
                    !reportWithShowSelectionFalse.ReportViewer.ReportHeader.ShowReportSelection(),
                    "Fail : Change report option is visible on the report header even when 'Show Report Selection' is set to false");

                // Click on the report header
                reportWithShowSelectionFalse.ReportViewer.ReportHeader.ClickOnConfigurationIcon();
                // Assert that the report header dialog box is not displayed.
                FrameworkUnitTestAssertion.Assert(
                    reportWithShowSelectionFalse.ReportViewer.ReportHeader.IsReportHeaderDialogDisplayedWithWait(false),
                    "Fail : Report Header dialog box is not closed after clicking on configuration icon when report viewer has setting 'Show Report Selection' as False.");

                // Click on the report header
                reportWithShowSelectionTrue_SelectionFolderCurrent.ReportViewer.ReportHeader.ClickOnConfigurationIcon();
                // Assert that the report header dialog box is displayed.
                FrameworkUnitTestAssertion.Assert(
                    reportWithShowSelectionTrue_SelectionFolderCurrent.ReportViewer.ReportHeader.IsReportHeaderDialogDisplayedWithWait(true),
                    "Fail : Report header dialog is not displayed when clicked on the configuration icon when report viewer has setting 'Show Report Selection' as true and 'Selection Folder' as Current.");

                // Asserting that the change report option is visible on the report header.
                FrameworkUnitTestAssertion.Assert(
                    reportWithShowSelectionTrue_SelectionFolderCurrent.ReportViewer.ReportHeader.ShowReportSelection(),
                    "Fail : Change report option is not visible on the report header even when 'Show Report Selection' is set to true");

                // Clicking on the change report link from the report header.
                reportWithShowSelectionTrue_SelectionFolderCurrent.ReportViewer.ReportHeader.ClickChangeReportLink();
                // Waiting for the loading of new report
                reportWithShowSelectionTrue_SelectionFolderNone.ReportViewer.WaitUntilSpinnerGone();

                // Select a new report from the change report dialog.
                reportWithShowSelectionTrue_SelectionFolderNone.ReportViewer.ReportHeader.SelectReportFromDialogAndClickOk("36882ee5-63cb-11e8-9bfc-902b34b816c8");

                // Click on the report header
                reportWithShowSelectionTrue_SelectionFolderNone.ReportViewer.ReportHeader.ClickOnConfigurationIcon();
                // Assert that the report header dialog box is displayed.
                FrameworkUnitTestAssertion.Assert(
                    reportWithShowSelectionTrue_SelectionFolderNone.ReportViewer.ReportHeader.IsReportHeaderDialogDisplayedWithWait(true),
                    "Fail : Report header dialog is not displayed when clicked on the configuration icon when report viewer has setting 'Show Report Selection' as true and 'Selection Folder' as None.");

                // Asserting that the change report option is visible on the report header.
                FrameworkUnitTestAssertion.Assert(
                    reportWithShowSelectionTrue_SelectionFolderNone.ReportViewer.ReportHeader.ShowReportSelection(),
                    "Fail : Change report option is not visible on the report header even when 'Show Report Selection' is set to true and 'Selection Folder' as None.");


                // Assert that the report viewer name is default report i.e : BasicTestReport
                FrameworkUnitTestAssertion.Assert(
                    reportWithShowSelectionTrue_SelectionFolderNone.ReportViewer.ReportHeader.HasCurrentReportByName("BasicTestReport"),
                    "Fail : RVSP : Don't have expected default report i.e : BasicTestReport");

                // Clicking on the change report link from the report header.
                reportWithShowSelectionTrue_SelectionFolderNone.ReportViewer.ReportHeader.ClickChangeReportLink();
                // Waiting for the loading of new report
                reportWithShowSelectionTrue_SelectionFolderNone.ReportViewer.WaitUntilSpinnerGone();

                // Select a new report from the change report dialog.
                reportWithShowSelectionTrue_SelectionFolderNone.ReportViewer.ReportHeader.SelectReportFromDialogAndClickOk("101b3c87-1308-11e8-9bca-902b34bb47a3");

                // Again getting the report viewer 
                reportWithShowSelectionTrue_SelectionFolderNone = basePage.GetComponentByID<JaltaTec.UnitTests.Web.PageModels.Report.ReportViewerPart>("0accfa3c-903b-40f1-b9dd-ad6089ca0437"); reportWithShowSelectionTrue_SelectionFolderNone.ReportViewer.ReportViewMode = JaltaTec.UnitTests.Web.PageModels.Report.ReportViewMode.Grid;
                // The lookup and the Grid mode switch on the line above build a fresh page object
                // for the same component ID after the report change. This wait lets the new report
                // finish loading before the grid, header name and column checks read it.
                reportWithShowSelectionTrue_SelectionFolderNone.ReportViewer.WaitUntilSpinnerGone();
                // Assert that report viewer is loaded with GarndView
                FrameworkUnitTestAssertion.Assert(
                    reportWithShowSelectionTrue_SelectionFolderNone.ReportViewer.GridView.IsViewLoaded(),
                    "Fail : Report viewer not loaded with GridView when changing report from the report header");

                // Asserting the change in report of report viewer
                // Click on the report header configuration icon
                reportWithShowSelectionTrue_SelectionFolderNone.ReportViewer.ReportHeader.ClickOnConfigurationIcon();
                // Assert that the report header dialog box is displayed.
                FrameworkUnitTestAssertion.Assert(
                    reportWithShowSelectionTrue_SelectionFolderNone.ReportViewer.ReportHeader.IsReportHeaderDialogDisplayedWithWait(true),
                    "Fail : Report header is not displayed when clicked on the configuration icon after changing report from the report header, when report viewer has setting 'Show Report Selection' as true and 'Selection Folder' as None.");

                // Asserting that the report header name has the new name
                FrameworkUnitTestAssertion.Assert(
                    reportWithShowSelectionTrue_SelectionFolderNone.ReportViewer.ReportHeader.HasCurrentReportByName("BasicCustomDataReport"),
                    "Fail : Report header does not display the correct name of the new change report. Expected: 'BasicCustomDataReport'");

                // Assert the column names of the new change report
                reportWithShowSelectionTrue_SelectionFolderNone.ReportViewer.GridView.AssertExpectedColumnNames(new string[] { "Last Name", "Age", "Is Married" },
                    "Fail: Column Names does not match with the expected after changing report from the report header.", 5);
                #endregion
            });
        }

        /// <summary>
        /// A grid viewer acts as sender and six viewers act as listeners in Grid, Text, Blurb,
        /// Tiles, Matrix and Cells modes. Clicking a sender row is expected to make each listener
        /// show that row's Email Address. Matrix and Tiles are checked through drill-down dialogs
        /// opened in Grid. The same pass runs for a first row and then a "GUEST" row, and the
        /// sender is reset in finally.
        /// </summary>
        [Test]
        public void ReportListenerTest()
        {
            // Same folder as the other tests; this page name is also used by
            // HideReportViewerHeaderTest, so both depend on the sender and rich text components on
            // this page.
            string folderID = "a2f90638-e183-11e7-b04a-902b34bb47a3";
            // The page must contain the sender component and all six listener component IDs used
            // below.
            string pageName = "ReportListenerTest";

            // The driver passed in is shared by the sender, the listeners and both drill dialogs
            // created later.
            WebTestRunner.RunTest(driver =>
            {
                // Navigating to the home page
                var basePage = new HomePage(driver, folderID, pageName);
                // Waits up to five seconds for the portal spinner before any component lookup, so
                // the viewers exist in the page when GetComponentByID runs.
                basePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));
                // getting report viewers
                ReportViewerPart SenderView = basePage.GetComponentByID<ReportViewerPart>("eae85308-3783-4350-a811-4cecede5375a"); // singlerow select gridview
                // wait until spiner get offline
                SenderView.ReportViewer.WaitUntilSpinnerGone();
                // The sender must be in Grid because both row selections below go through
                // GridView.ClickOnSpecificColumnOfRow.
                SenderView.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                // The try starts after SenderView is assigned, so the finally block can always
                // reset it. If the sender lookup itself throws, no reset runs.
                try
                {
                    // The listener grid; its Email Address column is what the first assertion
                    // compares against the sender's selection.
                    ReportViewerPart gridView = basePage.GetComponentByID<ReportViewerPart>("d1175a64-78a2-41e5-9ec0-e575e2b8a489");
                    // wait until spiner get offline
                    gridView.WaitUntilSpinnerGone();
                    // Grid mode is required because the checks below read
                    // GridView.AssertColumnValues on this viewer.
                    gridView.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    // The text listener; its checks go through TextView, which matches the Text
                    // mode set on the next lines.
                    ReportViewerPart textView = basePage.GetComponentByID<ReportViewerPart>("9ddf26a1-b300-458e-ba1d-f8b648ea22b2");
                    // wait until spiner get offline
                    textView.WaitUntilSpinnerGone();
                    // Text mode must be set here, because TextView.AssertExpectedRowValues is
                    // called on this viewer after each sender selection.
                    textView.ReportViewer.ReportViewMode = ReportViewMode.Text;
                    ReportViewerPart richtextView = basePage.GetComponentByID<ReportViewerPart>("c0381f83-5da1-44c5-b351-da7321e65fc4");
                    // wait until spiner get offline
                    richtextView.WaitUntilSpinnerGone();
                    // The rich text listener is read through BlurbView, which is why the mode is
                    // Blurb rather than a text mode.
                    richtextView.ReportViewer.ReportViewMode = ReportViewMode.Blurb;
                    ReportViewerPart Tilesview = basePage.GetComponentByID<ReportViewerPart>("0ae722d8-4011-4052-a35b-4735ce2515d8");
                    // wait until spiner get offline
                    Tilesview.WaitUntilSpinnerGone();
                    // Tiles mode lets ClickOnTileByIndex(0) open the drill dialog titled "Data"
                    // further down.
                    Tilesview.ReportViewer.ReportViewMode = ReportViewMode.Tiles;
                    ReportViewerPart MatrixView = basePage.GetComponentByID<ReportViewerPart>("4724b449-b471-4568-98ba-d659656efc74");
                    // wait until spiner get offline
                    MatrixView.WaitUntilSpinnerGone();
                    // Matrix mode lets ClickCellByRowAndColumnName("All Dimension", "All
                    // Dimension") open the drill dialog further down.
                    MatrixView.ReportViewer.ReportViewMode = ReportViewMode.Matrix;
                    ReportViewerPart CellsView = basePage.GetComponentByID<ReportViewerPart>("4360dfaa-75f2-4bef-a443-972eb98d9dee");
                    // wait until spiner get offline
                    CellsView.WaitUntilSpinnerGone();
                    // Cells mode matches the CellView accessor used in both assertion passes.
                    CellsView.ReportViewer.ReportViewMode = ReportViewMode.Cells;

                    // Select the first row in SenderView gridview
                    SenderView.ReportViewer.GridView.ClickOnSpecificColumnOfRow("admin@example.com", 1);
                    // The listener grid is waited on after the sender click, so the column check
                    // reads the refreshed data rather than the earlier load.
                    gridView.WaitUntilSpinnerGone();
                    // asserting the EmailAddress column value of gridview matching with expected value.
                    String[] expected = new String[1] { "admin@example.com" };
                    // Compares the listener grid's Email Address column against the one-element
                    // expected array holding the address of the clicked sender row.
                    gridView.ReportViewer.GridView.AssertColumnValues(@"Email Address", 0, expected,
                        "Fail : RVSP : 'Email Address' column values are not matching with expected values in listener gridview, after selecting First row in Sender report.");

                    #region Asserting listener MatrixView after drill down on cell
                    // The matrix is refreshed by the sender selection too, so its spinner must be
                    // gone before a cell click can open a drill-down.
                    MatrixView.WaitUntilSpinnerGone();
                    // The cell where row and column are both named "All Dimension" is clicked; the
                    // dialog created next is located by the title built from those two names.
                    MatrixView.ReportViewer.MatrixView.ClickCellByRowAndColumnName("All Dimension", "All Dimension");
                    // open drill down dialog
                    DrillReportDialog drill = new DrillReportDialog(basePage, "All Dimension x All Dimension data");
                    // The drill dialog is switched to Grid so its data can be checked with the
                    // same Email Address column assertion used for the listener grid.
                    drill.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;
                    // asserting the EmailAddress column value of gridview matching with expected value.
                    drill.ReportViewerPart.GridView.AssertColumnValues(@"Email Address", 0, expected,
                    "Fail : RVSP : 'Email Address' column values are not matching with expected values in listener MatrixView Drill Down, after selecting First row in Sender report.");
                    // close the dialog
                    drill.Close();
                    #endregion

                    #region Asserting Listener TextView
                    // Waits for the text listener to finish reacting to the sender selection
                    // before its rows are compared.
                    textView.WaitUntilSpinnerGone();
                    // The expected array and the trailing count are passed to TextView's row
                    // check; the same array is used for the blurb and cells listeners next.
                    textView.ReportViewer.TextView.AssertExpectedRowValues(expected,
                    "Fail : RVSP : TextView listener values are not matching with expected values, after selecting First row in Sender report.",
                    2);
                    #endregion

                    #region Asserting Listener RichText view
                    // Same wait-then-assert pattern for the rich text listener.
                    richtextView.WaitUntilSpinnerGone();
                    // Passes if the blurb rows match the single selected email address.
                    richtextView.ReportViewer.BlurbView.AssertExpectedRowValues(expected,
                    "Fail : RVSP : Rich TextView listener values are not matching with expected values, after selecting First row in Sender report.",
                    2);
                    #endregion

                    #region Listener cellsview
                    // The cells listener gets the same wait before its row check.
                    CellsView.WaitUntilSpinnerGone();
                    // Last of the three row-based listener checks for the first selection.
                    CellsView.ReportViewer.CellView.AssertExpectedRowValues(expected,
                    "Fail : RVSP : CellsView listener values are not matching with expected values, after selecting First row in Sender report.",
                    2);
                    #endregion

                    #region Asserting listener tilesview after drill down on tile 
                    // Clicks the first tile (index 0), which is expected to open a drill dialog
                    // titled "Data".
                    Tilesview.ReportViewer.TilesView.ClickOnTileByIndex(0);
                    // The drill variable is reassigned; the matrix dialog was already closed
                    // above, so only this dialog is open.
                    drill = new DrillReportDialog(basePage, "Data");
                    // Grid mode again, so the drill dialog exposes the GridView used for the Email
                    // Address check.
                    drill.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;
                    // asserting the EmailAddress column value of gridview matching with expected value.
                    drill.ReportViewerPart.GridView.AssertColumnValues(@"Email Address", 0, expected,
                    "Fail : RVSP : 'Email Address' column values are not matching with expected values in listener TilesView Drill Down, after selecting First row in Sender report.");
                    // close the dialog
                    drill.Close();
                    #endregion

                    // Select the second row in SenderView gridview
                    SenderView.ReportViewer.GridView.ClickOnSpecificColumnOfRow("GUEST", 1);
                    // Overwrites the element in the same array, so every assertion from here on
                    // expects "GUEST" instead of the first address. For example, the text, blurb
                    // and cells checks below all compare against { "GUEST" }.
                    expected[0] = "GUEST";
                    // Checks that the listener grid followed the second sender selection; this
                    // reuses the gridView object from the first pass.
                    gridView.ReportViewer.GridView.AssertColumnValues(@"Email Address", 0, expected,
                        "Fail : RVSP : 'Email Address' column values are not matching with expected values in listener gridview, after selecting First row in Sender report.");

                    #region Asserting listener textview
                    // Second text listener check after the "GUEST" row was clicked; the text view
                    // object from the first pass is reused.
                    textView.ReportViewer.TextView.AssertExpectedRowValues(expected,
                    "Fail : RVSP : TextView listener values are not matching with expected values, after selecting First row in Sender report.",
                    5);
                    #endregion

                    #region Asserting listener rich textview
                    // Rich text listener must now show the GUEST row rather than the first
                    // address.
                    richtextView.ReportViewer.BlurbView.AssertExpectedRowValues(expected,
                   "Fail : RVSP : Rich Text View listener values are not matching with expected values, after selecting First row in Sender report.",
                   5);
                    #endregion

                    #region Asserting cells 
                    // Cells listener must also have switched to the GUEST row.
                    CellsView.ReportViewer.CellView.AssertExpectedRowValues(expected,
                    "Fail : RVSP : CellsView listener values are not matching with expected values, after selecting First row in Sender report.",
                    5);
                    #endregion

                    #region Asserting listener MatrixView after drill down on cell
                    // The matrix is waited on again because the second sender click makes it
                    // reload before the drill-down.
                    MatrixView.WaitUntilSpinnerGone();
                    // Same All Dimension cell as in the first pass, so the drill dialog title
                    // stays "All Dimension x All Dimension data".
                    MatrixView.ReportViewer.MatrixView.ClickCellByRowAndColumnName("All Dimension", "All Dimension");
                    // open drill down dialog
                    drill = new DrillReportDialog(basePage, "All Dimension x All Dimension data");
                    // The drill dialog from the second selection is set to Grid before its Email
                    // Address column is compared with "GUEST".
                    drill.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;
                    // asserting the EmailAddress column value of gridview matching with expected value.
                    drill.ReportViewerPart.GridView.AssertColumnValues(@"Email Address", 0, expected,
                    "Fail : RVSP : 'Email Address' column values are not matching with expected values in listener MatrixView Drill Down, after selecting First row in Sender report.");
                    // close the dialog
                    drill.Close();
                    #endregion


                    // Second tile drill-down, opened after the matrix dialog is closed, so only
                    // one drill dialog is open at a time.
                    Tilesview.ReportViewer.TilesView.ClickOnTileByIndex(0);
                    // The dialog is found by the same "Data" title as in the first pass.
                    drill = new DrillReportDialog(basePage, "Data");
                    // Grid mode lets the GridView assertion below read the drill data.
                    drill.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;
                    // Waits on the dialog's spinner after the mode switch so the grid has loaded
                    // before the final column comparison.
                    drill.WaitUntilSpinnerGone();
                    // asserting the EmailAddress column value of gridview matching with expected value.
                    drill.ReportViewerPart.GridView.AssertColumnValues(@"Email Address", 0, expected,
                    "Fail : RVSP : 'Email Address' column values are not matching with expected values in listener TilesView Drill Down, after selecting First row in Sender report.");
                    // close the dialog
                    drill.Close();
                }
                finally
                {
                    // resting the reports to defaul
                    CommonReportViewTest.ResetReport(SenderView.ReportViewer);
                }
            });
        }


        /// <summary>
        /// Uses the listener page: the sender viewer has its header shown and the rich text viewer
        /// has it hidden. Both headers must be loaded, but only the sender's may be visible. The
        /// rich text part's height must then be nearly all taken by the blurb content.
        /// </summary>
        [Test]
        public void HideReportViewerHeaderTest()
        {
            // Same folder as the other tests.
            string folderID = "a2f90638-e183-11e7-b04a-902b34bb47a3";
            // Shares the page with ReportListenerTest, so this test relies on the same sender and
            // rich text component IDs.
            string pageName = "ReportListenerTest";

            // All lookups and size readings run on the driver supplied here.
            WebTestRunner.RunTest(driver =>
            {
                // Navigating to the home page
                var basePage = new HomePage(driver, folderID, pageName);
                // Five-second portal spinner wait before the components are looked up.
                basePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));
                // getting report viewers
                ReportViewerPart sender = basePage.GetComponentByID<ReportViewerPart>("eae85308-3783-4350-a811-4cecede5375a");
                // Here the mode is set before the spinner wait, so the wait also covers any reload
                // the mode switch starts.
                sender.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                // wait until spiner get offline
                sender.ReportViewer.WaitUntilSpinnerGone();
                // The rich text viewer is the one whose header is configured to be hidden.
                ReportViewerPart richTextView = basePage.GetComponentByID<ReportViewerPart>("c0381f83-5da1-44c5-b351-da7321e65fc4");
                // Blurb mode is required because the height check below reads BlurbView.GetSize.
                richTextView.ReportViewer.ReportViewMode = ReportViewMode.Blurb;
                // wait until spiner get offline
                richTextView.ReportViewer.WaitUntilSpinnerGone();
                // Loaded and visible are checked separately, because a hidden header is still
                // expected to be present in the page.
                FrameworkUnitTestAssertion.Assert(sender.ReportViewer.ReportHeader.IsReportHeaderLoaded(),
                    "Fail : RVSP : Report Viewer Header not loaded");
                // The boolean passed in is the expected visibility: true here for the sender,
                // whose header is not hidden.
                FrameworkUnitTestAssertion.Assert(sender.ReportViewer.ReportHeader.IsReportHeaderVisible(true),
                    "Fail : RVSP : Report Viewer Header loaded but not visible, even when hide report header option is not enabled");

                // Even with its header hidden, the rich text viewer's header must be loaded.
                FrameworkUnitTestAssertion.Assert(richTextView.ReportViewer.ReportHeader.IsReportHeaderLoaded(),
                    "Fail : RVSP : Report Viewer Header not loaded, when report header set to hide");
                // Passing false makes this assert succeed only when the header is not visible.
                FrameworkUnitTestAssertion.Assert(richTextView.ReportViewer.ReportHeader.IsReportHeaderVisible(false),
                    "Fail : RVSP : Report Viewer Header loaded and visible, even when hide report header option is enabled");

                // The height of the whole rich text part, header area included.
                int totalHeight = richTextView.GetSize().Height;
                // The height of the blurb content, read through GetSize with argument 1.
                int reportViewerHeight = richTextView.ReportViewer.BlurbView.GetSize(1).Height;
                // Passes when the part is less than 5 pixels taller than its blurb content, which
                // shows the hidden header takes no room. For example, 400 and 398 differ by 2 and
                // pass, while 420 and 398 differ by 22 and fail.
                FrameworkUnitTestAssertion.Assert(totalHeight - reportViewerHeight < 5,
                    string.Format(" Fail : Rich Text view on hidden header reportViewer is not loaded in correct height, expected '{0}' getting '{1}'", totalHeight, reportViewerHeight));
            });
        }


        /// <summary>
        /// Loads three viewers in Grid and switches each to Tiles through
        /// CommonReportViewTest.SwitchViewMode. It then checks the search box after the switch. For
        /// showSearch_keepSearchOpen the box must not be displayed, for showSearch it must be
        /// displayed, and for defaultReportViewer neither the box nor the search icon may appear.
        /// </summary>
        [Test]
        public void ShowSearchAndKeepSearchOpenTest()
        {
            // Same folder as the rest of the file.
            string folderID = "a2f90638-e183-11e7-b04a-902b34bb47a3";
            // This page must contain the three viewer component IDs used below.
            string pageName = "SearchBoxHideShow";

            // The driver supplied here is shared by the three viewers and the view switches.
            WebTestRunner.RunTest(driver =>
            {
                // Opens the search-box page in the given folder.
                var basePage = new HomePage(driver, folderID, pageName);
                // Called without a timeout, unlike the five-second waits in the other tests.
                basePage.WaitForPortalSpinner();
                
                // Getting the elements present on the home page
                JaltaTec.UnitTests.Web.PageModels.Report.ReportViewerPart showSearch_keepSearchOpen = 
                    basePage.GetComponentByID<JaltaTec.UnitTests.Web.PageModels.Report.ReportViewerPart>("4dc487e6-6cb4-4058-b61d-fb0d38d49d58");
                // Here the spinner wait comes before the mode is set to Grid, the reverse of the
                // order used in ShowReportSelectionAndChangeReportAtRuntimeTest.
                showSearch_keepSearchOpen.ReportViewer.WaitUntilSpinnerGone();
                // Each viewer starts in Grid so the switch below is always Grid to Tiles.
                showSearch_keepSearchOpen.ReportViewer.ReportViewMode = JaltaTec.UnitTests.Web.PageModels.Report.ReportViewMode.Grid;
                // The Grid start state is checked before any switch, so a later Tiles failure
                // cannot come from a viewer that never loaded.
                FrameworkUnitTestAssertion.Assert(showSearch_keepSearchOpen.ReportViewer.GridView.IsViewLoaded(),
                    "Fail: Report viewer not loaded with Grid view");

                // The second viewer; after its switch to Tiles, the search box is expected to be
                // displayed.
                JaltaTec.UnitTests.Web.PageModels.Report.ReportViewerPart showSearch = 
                    basePage.GetComponentByID<JaltaTec.UnitTests.Web.PageModels.Report.ReportViewerPart>("819bc560-6126-4cad-a496-673fb8b5268d");
                // Same wait-then-Grid sequence as for the first viewer.
                showSearch.ReportViewer.WaitUntilSpinnerGone();
                // Grid mode is set as the starting view for this viewer's switch.
                showSearch.ReportViewer.ReportViewMode = JaltaTec.UnitTests.Web.PageModels.Report.ReportViewMode.Grid;
                // Confirms the Grid start state for showSearch.
                FrameworkUnitTestAssertion.Assert(showSearch.ReportViewer.GridView.IsViewLoaded(),
                    "Fail: Report viewer not loaded with Grid view");

                // The third viewer; after its switch, both the search box and the search icon must
                // be absent.
                JaltaTec.UnitTests.Web.PageModels.Report.ReportViewerPart defaultReportViewer =
                    basePage.GetComponentByID<JaltaTec.UnitTests.Web.PageModels.Report.ReportViewerPart>("f445b39f-6f94-4dd1-9d17-1555c0fa6569");
                // Waits for this viewer to finish loading before setting its mode.
                defaultReportViewer.ReportViewer.WaitUntilSpinnerGone();
                // Grid start state for the third viewer.
                defaultReportViewer.ReportViewer.ReportViewMode = JaltaTec.UnitTests.Web.PageModels.Report.ReportViewMode.Grid;
                // Last Grid load check before the three switches.
                FrameworkUnitTestAssertion.Assert(defaultReportViewer.ReportViewer.GridView.IsViewLoaded(),
                    "Fail: Report viewer not loaded with Grid view");

                // Switching from Grid -> Tiles view
                CommonReportViewTest.SwitchViewMode(JaltaTec.UnitTests.Web.PageModels.Report.ReportViewMode.Tiles, showSearch_keepSearchOpen);
                // The Tiles view must load before the search box state is judged.
                FrameworkUnitTestAssertion.Assert(showSearch_keepSearchOpen.ReportViewer.TilesView.IsViewLoaded(),
                    "Fail: Report viewer not loaded with Tiles view");
                // Negated check: it passes only when IsSearchBoxDisplayed returns false for this
                // viewer after the switch.
                FrameworkUnitTestAssertion.Assert(!showSearch_keepSearchOpen.ReportViewer.ReportHeader.IsSearchBoxDisplayed(),
                    "Fail: Search Box is displayed as open on the Tiles View when switching from grid view when 'Show search' is set to true and 'Keep Search Open' as false");

                // Switching from Grid -> Tiles view
                CommonReportViewTest.SwitchViewMode(JaltaTec.UnitTests.Web.PageModels.Report.ReportViewMode.Tiles, showSearch);
                // Same Tiles load check for the second viewer.
                FrameworkUnitTestAssertion.Assert(showSearch.ReportViewer.TilesView.IsViewLoaded(),
                    "Fail : Report viewer not loaded with Tiles view");
                // Not negated: this viewer must keep its search box displayed after switching to
                // Tiles.
                FrameworkUnitTestAssertion.Assert(showSearch.ReportViewer.ReportHeader.IsSearchBoxDisplayed(),
                    "Fail: Search Box is not displayed as open on the Tiles View when switching from grid view when 'Show search' is set to true and 'Keep Search Open' as true");

                // Switching from Grid -> Tiles view
                CommonReportViewTest.SwitchViewMode(JaltaTec.UnitTests.Web.PageModels.Report.ReportViewMode.Tiles, defaultReportViewer);
                // Tiles load check for the third viewer.
                FrameworkUnitTestAssertion.Assert(defaultReportViewer.ReportViewer.TilesView.IsViewLoaded(),
                    "Fail : Report viewer not loaded with Tiles view");
                // The box must be absent here, the same expectation as for the first viewer.
                FrameworkUnitTestAssertion.Assert(!defaultReportViewer.ReportViewer.ReportHeader.IsSearchBoxDisplayed(),
                    "Fail: Search Box is displayed on the Tiles View when switching from grid view when 'Show search' is set to false");
                // This viewer alone is also checked for the icon: HasSearchIconPresent must return
                // false.
                FrameworkUnitTestAssertion.Assert(!defaultReportViewer.ReportViewer.ReportHeader.HasSearchIconPresent(),
                    "Fail: On Tiles view Search Icon is visible on search box even when 'Show Search' is set to false");
            });
        }
    }
}
