/*
 * Browser tests for a report viewer's grid mode. Each test opens a portal page through
 * WebTestRunner, finds report viewer parts by component ID, switches them to grid mode and then
 * checks the GridView for several things: selection styles, row colours and icons driven by rules
 * and flows, row numbering, and default row actions. Most tests follow the same order: build a
 * HomePage, wait for the portal spinner, fetch the part, wait for its spinner, set
 * ReportViewMode.Grid, then read the grid. Colours are compared as rgba(...) strings, and many
 * checks select one row first because the expected colour of a row depends on whether it is
 * selected. The public static helpers repeat the rule checks on a GridView the caller passes in,
 * and DefaultRowActionsTest sets up and tears down its data by running a flow before and after the
 * browser steps.
 */
using NUnit.Framework;
using System;
using TorveNor.Utilities.FrameworkUnitTests;
using OpenQA.Selenium.Remote;
using JaltaTec.UnitTests.Web.PageModels.Report;
using Welnotec.Components.Page.ReportViewer;
using JaltaTec.UnitTests.Web.PageModels.Report.Views;
using TorveNor.Design.Flow;
using JaltaTec.UnitTests.Web.PageModels.Sliders;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using TorveNor.ServiceLayer.Services.ContextData;
using ReportViewMode = JaltaTec.UnitTests.Web.PageModels.Report.ReportViewMode;
using ReportViewerPart = JaltaTec.UnitTests.Web.PageModels.Report.ReportViewerPart;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Report.Views
{
    [TestFixture]
    public partial class GridViewTest : BaseUnitTest
    {

        /// <summary>
        /// Checks four report viewer parts on one page, each expected to use a different
        /// SelectedRowsStyle: Hover, Outline, Splash and None. For each part the indicator is
        /// checked with first argument 0 before row "1" is selected, and with 1 after, so every
        /// style is checked in both states.
        /// </summary>
        [Test]
        public void SelectedRowStyleTest()
        {
            string folderID = GRID_VIEW_FOLDER_ID;
            string pageName = "StretchModeGridViewPage";

            WebTestRunner.RunTest(delegate (RemoteWebDriver driver)
            {
                HomePage homepage = new HomePage(driver, folderID, pageName);
                // Waits up to five seconds for the portal spinner so that the components are on
                // the page before any lookup by ID.
                homepage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));
                // The same infoTable variable is reassigned to each of the four parts in turn, so
                // each block below acts only on the part fetched just above it.
                ReportViewerPart infoTable = homepage.GetComponentByID<ReportViewerPart>("44589967-34ef-4cf6-9179-0e1fa0740b7b");
                infoTable.ReportViewer.WaitUntilSpinnerGone();
                // Grid mode is set only after the part's spinner is gone, and before any GridView
                // call, because every check below reads grid rows.
                infoTable.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                infoTable.ReportViewer.GridView.HasSelectedRowIndicatorType(0, SelectedRowsStyle.Hover);
                infoTable.ReportViewer.GridView.SelectRowById("1");
                infoTable.ReportViewer.GridView.HasSelectedRowIndicatorType(1, SelectedRowsStyle.Hover);

                // Second part, same before/after sequence, expected to use the Outline style.
                infoTable = homepage.GetComponentByID<ReportViewerPart>("d7603bc7-5ce9-43a4-895f-c93c22ffb161");
                infoTable.ReportViewer.WaitUntilSpinnerGone();
                infoTable.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                infoTable.ReportViewer.GridView.HasSelectedRowIndicatorType(0, SelectedRowsStyle.Outline);
                infoTable.ReportViewer.GridView.SelectRowById("1");
                infoTable.ReportViewer.GridView.HasSelectedRowIndicatorType(1, SelectedRowsStyle.Outline);

                // Third part, expected to use the Splash style.
                infoTable = homepage.GetComponentByID<ReportViewerPart>("5b5b429f-d22d-4217-9c27-e36f82165258");
                infoTable.ReportViewer.WaitUntilSpinnerGone();
                infoTable.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                infoTable.ReportViewer.GridView.HasSelectedRowIndicatorType(0, SelectedRowsStyle.Splash);
                infoTable.ReportViewer.GridView.SelectRowById("1");
                infoTable.ReportViewer.GridView.HasSelectedRowIndicatorType(1, SelectedRowsStyle.Splash);

                // Fourth part, expected to use None; the same sequence runs, so the case with no
                // indicator style is covered too.
                infoTable = homepage.GetComponentByID<ReportViewerPart>("42ecbfdf-c784-48f7-929b-2e68800b3b27");
                infoTable.ReportViewer.WaitUntilSpinnerGone();
                infoTable.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                infoTable.ReportViewer.GridView.HasSelectedRowIndicatorType(0, SelectedRowsStyle.None);
                infoTable.ReportViewer.GridView.SelectRowById("1");
                infoTable.ReportViewer.GridView.HasSelectedRowIndicatorType(1, SelectedRowsStyle.None);
            });
        }

        /// <summary>
        /// Works through four parts on RowColoringTestPage. The first covers default, selected and
        /// hovered row colours, then rule colours and GhostCircle icons; the next three cover
        /// Circle, None and Image icons. It ends on a second page, where one rule sets the
        /// background colour and another the foreground colour.
        /// </summary>
        [Test]
        public void RowColorAndIconsWithRuleTest()
        {
            string folderID = GRID_VIEW_FOLDER_ID;
            string pageName = "RowColoringTestPage";

            WebTestRunner.RunTest(delegate (RemoteWebDriver driver)
            {
                HomePage homepage = new HomePage(driver, folderID, pageName);
                homepage.WaitForPortalSpinner();
                ReportViewerPart infoTable = homepage.GetComponentByID<ReportViewerPart>("dced1da1-2cf1-40d7-b412-2fd7a2d17dee");
                infoTable.ReportViewer.WaitUntilSpinnerGone();
                infoTable.ReportViewer.ReportViewMode = ReportViewMode.Grid;

                // Asserting that the grid loaded before reading any colour means a failed load is
                // reported as such, not as a colour mismatch.
                FrameworkUnitTestAssertion.Assert(infoTable.ReportViewer.GridView.IsViewLoaded(), "Report View not loaded with Grid View");

                // Expected colours use the rgba(r, g, b, a) form with alpha 1; they are reused for
                // every part on this page.
                string expectedBGColorWhite = "rgba(255, 255, 255, 1)";
                string expectedBGColorHoverRow = "rgba(209, 237, 255, 1)";
                string expectedBGColorStripedRow = "rgba(255, 237, 219, 1)";
                string expectedBGColorGreen = "rgba(146, 208, 80, 1)";
                string expectedBGColorBlue = "rgba(0, 176, 240, 1)";

                // This alias is used from the rule checks on; the first block still goes through
                // infoTable.ReportViewer.GridView for the same part.
                GridView gridView = infoTable.ReportViewer.GridView;

                // Row "1" is checked while unselected first, so the change to the striped colour
                // below can only come from selecting it.
                infoTable.ReportViewer.GridView.AssertRowBackgroundColor("1", expectedBGColorWhite, "Fail : Row does not have expected background-color");
                infoTable.ReportViewer.GridView.SelectRowById("1");
                // Hovering row "0" moves the pointer off row "1", so row 1 is read in its selected
                // state without hover, while row 0 gives the hover colour.
                infoTable.ReportViewer.GridView.HoverOnRowById("0");
                infoTable.ReportViewer.GridView.AssertRowBackgroundColor("1", expectedBGColorStripedRow, "Fail : Row does not have does not have expected background-color when row is selected");
                infoTable.ReportViewer.GridView.AssertRowBackgroundColor("0", expectedBGColorHoverRow, "Fail : Row does not have does not have expected background-color when row is selected");

                // Row "2" is expected in the green rule colour while unselected and in the blue
                // colour once selected.
                gridView.AssertRowBackgroundColor("2", expectedBGColorGreen, "Fail : Row with Rule applied & rowID: 1 does not have expected background-color ");
                gridView.SelectRowById("2");
                gridView.AssertRowBackgroundColor("2", expectedBGColorBlue, "Fail : Row does not have expected background-color when row is selected");
                // After row "2" is selected, rows 2 and 3 are both expected to show GhostCircle
                // icons but with different icon colours. Row 2 is the selected row; row 3 is not.
                gridView.CheckIconByIconType("2", RowIconType.GhostCircle, "Fail : Row With ID 2 does not have Ghost Circle icon.", "rgba(0, 0, 0, 255)");
                gridView.CheckIconByIconType("3", RowIconType.GhostCircle, "Fail : Row With ID 2 does not have Ghost Circle icon.", "rgba(255, 255, 255, 255)");

                // Second part: here the mode is set before waiting for the spinner, the reverse of
                // the order used for the first part.
                infoTable = homepage.GetComponentByID<ReportViewerPart>("60d4e47f-2c6c-4ad4-a62c-b509e3c8ec74");
                infoTable.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                infoTable.ReportViewer.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(infoTable.ReportViewer.GridView.IsViewLoaded(), "Report View not loaded with Grid View");
                gridView = infoTable.ReportViewer.GridView;
                // Confirms row "2" is present before its colour is read, so a missing row fails
                // with its own message instead of a colour assertion.
                FrameworkUnitTestAssertion.Assert(gridView.IsRowVisible("2", 20), "Fail: Row having ID as 2 is not present on the report.");
                gridView.AssertRowBackgroundColor("2", expectedBGColorGreen, "Fail : Row with Rule applied & rowID: 1 does not have expected background-color.");
                gridView.SelectRowById("2");
                gridView.AssertRowBackgroundColor("2", expectedBGColorBlue, "Fail : Row does not have expected background-color when row is selected");
                // Same selected/unselected icon contrast as above, but with the Circle icon type
                // and alpha 1 in the expected colours.
                gridView.CheckIconByIconType("2", RowIconType.Circle, "Fail : Row With ID 2 does not have Circle icon.", "rgba(0, 0, 0, 1)");
                gridView.CheckIconByIconType("3", RowIconType.Circle, "Fail : Row With ID 2 does not have Circle icon.", "rgba(255, 255, 255, 1)");

                // Third part: no spinner wait or load assertion runs before the grid is read; this
                // block checks the None icon type.
                infoTable = homepage.GetComponentByID<ReportViewerPart>("17c76c6c-e3ee-4410-99d1-a60a271436e1");
                infoTable.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                gridView = infoTable.ReportViewer.GridView;
                gridView.AssertRowBackgroundColor("2", expectedBGColorGreen, "Fail : Row with Rule applied & rowID: 1 does not have expected background-color.");
                gridView.SelectRowById("2");
                gridView.AssertRowBackgroundColor("2", expectedBGColorBlue, "Fail : Row does not have expected background-color when row is selected");
                gridView.CheckIconByIconType("2", RowIconType.None, "Fail : Row With ID 2 does not have No icon style.", "rgba(0, 0, 0, 1)");
                gridView.CheckIconByIconType("3", RowIconType.None, "Fail : Row With ID 2 does not have No icon style.", "rgba(255, 255, 255, 1)");

                // Fourth part: the Image icon type is checked, with an empty expected icon colour
                // passed for both rows.
                infoTable = homepage.GetComponentByID<ReportViewerPart>("ab228ea1-e2da-4a94-83a4-d6479592fce1");
                infoTable.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                gridView = infoTable.ReportViewer.GridView;
                gridView.AssertRowBackgroundColor("2", expectedBGColorGreen, "Fail : Row with Rule applied & rowID: 1 does not have expected background-color.");
                gridView.SelectRowById("2");
                gridView.AssertRowBackgroundColor("2", expectedBGColorBlue, "Fail : Row does not have expected background-color when row is selected");
                gridView.CheckIconByIconType("2", RowIconType.Image, "Fail : Row With ID 2 does not have Image icon style.", "");
                gridView.CheckIconByIconType("3", RowIconType.Image, "Fail : Row With ID 2 does not have Image icon style.", "");

                // Testing the rule with background and foreground colors

                folderID = "a2f90638-e183-11e7-b04a-902b34bb47a3";
                // Switches to a different folder and page; the same driver is used, and a new
                // HomePage replaces the old one.
                pageName = "ReportWithBackgroundAndForegroundColorRule";

                homepage = new HomePage(driver, folderID, pageName);
                homepage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));
                infoTable = homepage.GetComponentByID<ReportViewerPart>("64e3e79c-7513-4d18-8248-67bb2f208f73");
                infoTable.ReportViewer.WaitUntilSpinnerGone();
                infoTable.ReportViewer.ReportViewMode = ReportViewMode.Grid;

                // Both the part and its grid data are asserted as loaded before the colour checks.
                FrameworkUnitTestAssertion.Assert(infoTable.ReportViewer.IsReportViewerPartLoaded(), "Fail: Report viewer not loaded");
                FrameworkUnitTestAssertion.Assert(infoTable.ReportViewer.GridView.IsViewLoaded(), "Fail: Report data not loaded with gridview");

                gridView = infoTable.ReportViewer.GridView;

                // Selecting row "0" leaves rows 3 and 1 unselected, so both assertions below read
                // the colours those rows have when not selected.
                gridView.SelectRowById("0");
                // Row "3" is checked only for background colour and row "1" only for foreground
                // colour, one property for each rule.
                gridView.AssertRowBackgroundColor("3", "rgba(112, 48, 160, 1)", "Fail: Row with rule applied & rowID: 3 does not have expected background color when it is not selected");
                gridView.AssertRowForegroundColor("1", "rgba(255, 0, 0, 1)", "Fail: Row with rule applied & rowID: 1 does not have expectd foreground color when it is not selecetd");
            });
        }

        // Method to Test the row color and the icon with Ghost Circle Icon
        public static void RowColorWithGhostCircle(GridView gridView)
        {
            // Expects a grid already in grid mode and loaded. Row "2" is checked before and after
            // being selected, and row "3", left unselected, gives the contrasting icon colour. The
            // icon check for row 2 runs before its selected background check.
            gridView.AssertRowBackgroundColor("2", "rgba(146, 208, 80, 1)", "Fail : Row with Rule applied & rowID: 1 does not have expected background-color ");
            gridView.SelectRowById("2");
            gridView.CheckIconByIconType("2", RowIconType.GhostCircle, "Fail : Row With ID 2 does not have Ghost Circle icon.", "rgba(0, 0, 0, 255)");
            gridView.AssertRowBackgroundColor("2", "rgba(0, 176, 240, 1)", "Fail : Row with Rule applied & rowID: 1 does not have expected background-color when row is selected");
            gridView.CheckIconByIconType("3", RowIconType.GhostCircle, "Fail : Row With ID 2 does not have Ghost Circle icon.", "rgba(255, 255, 255, 255)");
        }

        // Method to Test the row color and the icon when the icon type is Circle
        public static void RowColorWithCircle(GridView gridView)
        {
            // Same steps as the GhostCircle helper, but both background checks on row "2" run
            // before the icon checks, which expect Circle icons with alpha 1 colours.
            gridView.AssertRowBackgroundColor("2", "rgba(146, 208, 80, 1)", "Fail : Row with Rule applied & rowID: 1 does not have expected background-color.");
            gridView.SelectRowById("2");
            gridView.AssertRowBackgroundColor("2", "rgba(0, 176, 240, 1)", "Fail : Row with Rule applied & rowID: 1 does not have expected background-color when row is selected.");
            gridView.CheckIconByIconType("2", RowIconType.Circle, "Fail : Row With ID 2 does not have Circle icon.", "rgba(0, 0, 0, 1)");
            gridView.CheckIconByIconType("3", RowIconType.Circle, "Fail : Row With ID 2 does not have Circle icon.", "rgba(255, 255, 255, 1)");
        }

        // Method to Test the row color and the icon when the icon type is No Icon (None)
        public static void RowColorWithNoIcon(GridView gridView)
        {
            // Selects row "2", then checks its None icon before its selected background colour;
            // row "3" stays unselected for the second icon check.
            gridView.AssertRowBackgroundColor("2", "rgba(146, 208, 80, 1)", "Fail : Row with Rule applied & rowID: 1 does not have expected background-color.");
            gridView.SelectRowById("2");
            gridView.CheckIconByIconType("2", RowIconType.None, "Fail : Row With ID 2 does not have No icon style.", "rgba(0, 0, 0, 1)");
            gridView.AssertRowBackgroundColor("2", "rgba(0, 176, 240, 1)", "Fail : Row with Rule applied & rowID: 1 does not have expected background-color when row is selected.");
            gridView.CheckIconByIconType("3", RowIconType.None, "Fail : Row With ID 2 does not have No icon style.", "rgba(255, 255, 255, 1)");
        }

        // Method to Test the row color and the icon when the icon type is Image
        public static void RowColorWithImageIcon(GridView gridView)
        {
            // Image icons are checked on selected row "2" and unselected row "3", with an empty
            // expected icon colour for both.
            gridView.AssertRowBackgroundColor("2", "rgba(146, 208, 80, 1)", "Fail : Row with Rule applied & rowID: 1 does not have expected background-color.");
            gridView.SelectRowById("2");
            gridView.CheckIconByIconType("2", RowIconType.Image, "Fail : Row With ID 2 does not have Image icon style.", "");
            gridView.AssertRowBackgroundColor("2", "rgba(0, 176, 240, 1)", "Fail : Row with Rule applied & rowID: 1 does not have expected background-color when row is selected.");
            gridView.CheckIconByIconType("3", RowIconType.Image, "Fail : Row With ID 2 does not have Image icon style.", "");
        }

        // Method to Test the row color and the icon , both background and foreground for different Rules
        public static void TestingBackgroundColorAndForegroundColorSeperately(GridView gridView)
        {
            // Each SelectRowById is followed by a HasRowSelected assertion, so the colour checks
            // after it run only once the selection is confirmed. Row 3 is read while row 0 is
            // selected, then after it is selected itself.
            gridView.SelectRowById("0");
            FrameworkUnitTestAssertion.Assert(gridView.HasRowSelected("0", 2), "Fail: Expected first row does not selected"); 
            gridView.AssertRowBackgroundColor("3", "rgba(112, 48, 160, 1)", "Fail: Row with rule applied & rowID: 3 does not have expected background color when it is not selected");
            gridView.SelectRowById("3");
            FrameworkUnitTestAssertion.Assert(gridView.HasRowSelected("3", 2), "Fail: Expected third row does not selected");
            gridView.AssertRowBackgroundColor("3", "rgba(191, 191, 0, 1)", "Fail: Row with rule applied & rowID: 3 does not have expected background color when it is selected");
            // Row "1" is read while row "3" holds the selection, which gives its unselected
            // foreground colour before row 1 is selected below.
            gridView.AssertRowForegroundColor("1", "rgba(255, 0, 0, 1)", "Fail: Row with rule applied & rowID: 1 does not have expectd foreground color when it is not selecetd");
            gridView.SelectRowById("1");
            FrameworkUnitTestAssertion.Assert(gridView.HasRowSelected("1", 2), "Fail: Expected second row does not selected");
            gridView.AssertRowForegroundColor("1", "rgba(0, 88, 40, 1)", "Fail: Row with rule applied & rowID: 1 does not have expectd foreground color when it is selecetd");
        }

        /// <summary>
        /// Checks colours set through a colour flow. Row "2" should keep the default colours, both
        /// unselected and selected; row "4" should get flow colours that change on selection. A
        /// second page then checks a background colour and a Circle icon colour.
        /// </summary>
        [Test]
        public void RowcolorWithColorFlowTest()
        {
            string folderID = GRID_VIEW_FOLDER_ID;
            string pageName = "ColorAndImageFlowTestPage";

            WebTestRunner.RunTest(delegate (RemoteWebDriver driver)
            {
                HomePage homepage = new HomePage(driver, folderID, pageName);
                // This test waits only two seconds for the portal spinner.
                homepage.WaitForPortalSpinner(TimeSpan.FromSeconds(2));
                ReportViewerPart infoTable = homepage.GetComponentByID<ReportViewerPart>("261d3006-a54b-4308-a9d4-d70effc64a1d");
                infoTable.ReportViewer.WaitUntilSpinnerGone();
                infoTable.ReportViewer.ReportViewMode = ReportViewMode.Grid;

                GridView gridView = infoTable.ReportViewer.GridView;
                gridView.AssertRowBackgroundColor("2", "rgba(255, 255, 255, 1)", "Fail : Non selected row with ID '2' does not have expected (default) background color");
                gridView.AssertRowForegroundColor("2", "rgba(0, 0, 0, 1)", "Fail : Non selected row with ID '2' does not have expected (default) foreground color");
                gridView.SelectRowById("2");
                // Hovering row "3" moves the pointer off row "2", so row 2 is read in its selected
                // state without the hover colour.
                gridView.HoverOnRowById("3");
                gridView.AssertRowBackgroundColor("2", "rgba(255, 237, 219, 1)", "Fail : Selected row with ID '2' does not have expected (default) background color");
                gridView.AssertRowForegroundColor("2", "rgba(0, 0, 0, 1)", "Fail : Selected row with ID '2' does not have expected (default) foreground color");

                // Row "4" is expected to have flow-driven background and foreground colours while
                // unselected; after it is selected, both colours are expected to change.
                gridView.AssertRowBackgroundColor("4", "rgba(255, 64, 64, 1)", "Fail : Row with Color Flow applied & rowID: 1 does not have expected background-color ");
                gridView.AssertRowForegroundColor("4", "rgba(255, 255, 255, 1)", "Fail : Row with Color Flow applied & rowID: 1 does not have expected foreground-color ");
                gridView.SelectRowById("4");
                gridView.AssertRowBackgroundColor("4", "rgba(112, 48, 160, 1)", "Fail : Row with Color Flow applied & rowID: 1 does not have expected background-color ");
                gridView.AssertRowForegroundColor("4", "rgba(255, 255, 0, 1)", "Fail : Row with Color Flow applied & rowID: 1 does not have expected foreground-color ");

                // Same folder, different page; the new HomePage replaces the earlier one on the
                // same driver.
                homepage = new HomePage(driver, folderID, "ColorFlowFalseColorTestPage");
                homepage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));
                infoTable = homepage.GetComponentByID<ReportViewerPart>("e4a073ee-8a84-4383-a512-b1f34d7c9d0d");
                infoTable.ReportViewer.WaitUntilSpinnerGone();
                infoTable.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                gridView = infoTable.ReportViewer.GridView;
                gridView.AssertRowBackgroundColor("2", "rgba(188, 255, 219, 1)", "Fail : Non selected row with ID '2' does not have expected background color");
                // Row "2" is not selected here, so the Circle icon colour checked is the one shown
                // on an unselected row.
                gridView.CheckIconByIconType("2", RowIconType.Circle, "Fail : Non selected row with ID '2' has Circle icon which does not have expected color", "rgba(0, 176, 80, 1)");
            });
        }

        /// <summary>
        /// Checks only that row "2" on the icon-flow part shows an Image icon. No wait for the
        /// part's spinner runs before the mode switch.
        /// </summary>
        [Test]
        public void RowIconWithIconFlowTest()
        {
            string folderID = GRID_VIEW_FOLDER_ID;
            string pageName = "ColorAndImageFlowTestPage";

            WebTestRunner.RunTest(delegate (RemoteWebDriver driver)
            {
                HomePage homepage = new HomePage(driver, folderID, pageName);
                homepage.WaitForPortalSpinner(TimeSpan.FromSeconds(2));
                ReportViewerPart infoTable = homepage.GetComponentByID<ReportViewerPart>("c63b98eb-e32d-457a-bb44-e56e7a2d5302");
                infoTable.ReportViewer.ReportViewMode = ReportViewMode.Grid;

                infoTable.ReportViewer.GridView.CheckIconByIconType("2", RowIconType.Image, "Fail : RVSP : Row With ID 2 does not have Image icon style.", "");
            });
        }

        /// <summary>
        /// Method to test the rule based icon when the rule source is icon flow.
        /// </summary>
        /// <param name="gridView"></param>
        public static void TestRowIconWithRuleSourceAsIconFlow(GridView gridView)
        {
            // Runs the same single check as RowIconWithIconFlowTest, but on a grid the caller has
            // already loaded in grid mode.
            gridView.CheckIconByIconType("2", RowIconType.Image, "Fail : RVSP : Row With ID 2 does not have Image icon style.", "");
        }

        /// <summary>
        /// Compares two parts on the same page: the first is expected to show a numbering column,
        /// the second is not.
        /// </summary>
        [Test]
        public void RowNumberingTest()
        {
            WebTestRunner.RunTest(delegate (RemoteWebDriver driver)
            {
                HomePage homepage = new HomePage(driver, GRID_VIEW_FOLDER_ID, "RVSP Default Grid Style Page");
                homepage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));
                ReportViewerPart infoTable = homepage.GetComponentByID<ReportViewerPart>("ea2e6860-5011-4a8a-987a-a5996658af19");
                infoTable.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                // In this test the mode is set before the spinner wait for each part.
                infoTable.ReportViewer.WaitUntilSpinnerGone();

                FrameworkUnitTestAssertion.Assert(infoTable.ReportViewer.IsReportViewerPartLoaded(), "Report viewer not loaded");
                FrameworkUnitTestAssertion.Assert(infoTable.ReportViewer.IsDataLoaded(5), "Fail: Report data is not loaded");
                FrameworkUnitTestAssertion.Assert(infoTable.ReportViewer.GridView.IsViewLoaded(), "Report Viewer not loaded with Grid View");

                // The numbering column must exist before its values are compared below.
                FrameworkUnitTestAssertion.Assert(infoTable.ReportViewer.GridView.HasNumberingColumn(), "Fail: Column with row numbers is not displayed when keeping 'Enable Row Numbering' property as true on report viewer.");
                // The expected values are the strings "1" to "5" in order, so a change in the
                // number of rows the report shows means this array must change too.
                infoTable.ReportViewer.GridView.AssertRowNumbers(new string[] {"1", "2", "3", "4", "5"}, "Fail: Values of the 'No' column does not match with the expected values when Row Numbering is set to true on the report viewer");

                // A separate variable holds the second part, so the first part's reference stays
                // as it was.
                ReportViewerPart infoTable1 = homepage.GetComponentByID<ReportViewerPart>("8072dfe4-5f54-4f6c-a17a-e4296ee23334");
                infoTable1.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                infoTable1.ReportViewer.WaitUntilSpinnerGone();

                FrameworkUnitTestAssertion.Assert(infoTable1.ReportViewer.IsReportViewerPartLoaded(), "Report viewer not loaded");
                FrameworkUnitTestAssertion.Assert(infoTable1.ReportViewer.IsDataLoaded(5), "Fail: Report data is not loaded");
                FrameworkUnitTestAssertion.Assert(infoTable1.ReportViewer.GridView.IsViewLoaded(), "Report Viewer not loaded with Grid View");
                // Negated check: this part is expected to have no numbering column.
                FrameworkUnitTestAssertion.Assert(!infoTable1.ReportViewer.GridView.HasNumberingColumn(), "Fail: Column with row numbers is displayed when keeping 'Enable Row Numbering' property as false on report viewer");
            });
        }

        /// <summary>
        /// Checks default row actions on three grids: one that opens a slider, one where the action
        /// link should stay hidden, and one whose action opens a form dialog. The data for the page
        /// is set up and torn down by a flow.
        /// </summary>
        [Test]
        public void DefaultRowActionsTest()
        {
            string folderID = "94d8f5ee-5634-11eb-96c3-1c1b0d5450bd";
            string pageName = "DefaultGridActionPage";
            // The same flow ID is run twice, with a "Run Type" value of TestSetUp at the start and
            // TestTearDown in the finally block.
            string dataAddingFlow = "348babea-563b-11eb-96c3-1c1b0d5450bd";
            WebTestRunner.RunTest(delegate (RemoteWebDriver driver)
            {
                // The try/finally makes the teardown run happen even when an assertion or browser
                // step throws.
                try
                {
                    // Runs the setup flow before the page is opened, so the data it sets up is in
                    // place when the grids load.
                    FlowEngine.StartSyncFlow(dataAddingFlow, new DataPair("Run Type", "TestSetUp"));

                    HomePage homepage = new HomePage(driver, folderID, pageName);
                    homepage.WaitForPortalSpinner();
                    // SetMode returns the part, so lookup and the switch to grid mode are chained;
                    // all three parts are switched before the first spinner wait.
                    ReportViewerPart defaultActionGrid = homepage.GetComponentByID<ReportViewerPart>("16f333af-a35a-4e6c-9206-2982be8070ff").SetMode(ReportViewMode.Grid);
                    ReportViewerPart alwaysShowGrid = homepage.GetComponentByID<ReportViewerPart>("04145222-ae0d-4f16-be41-b904956013f0").SetMode(ReportViewMode.Grid);
                    ReportViewerPart customStyleActionGrid = homepage.GetComponentByID<ReportViewerPart>("cf25de1f-acbf-40bf-98b0-e36653ff560f").SetMode(ReportViewMode.Grid);

                    defaultActionGrid.ReportViewer.WaitUntilSpinnerGone();
                    // Clicks the default action on the row matched by the value "Morgan".
                    defaultActionGrid.ReportViewer.GridView.ClickOnDefaultRowAction("Morgan");

                    // The slider is expected to open with the entity title checked below; it is
                    // closed before the next grid is used.
                    ReportSlider slider = new ReportSlider(homepage);
                    slider.AssertSliderDisplayed(true, "After clicking on the form entity Big Details Layer,");
                    slider.EntityDetails.AssertEntityTitle("PersonInfoFourthData");

                    slider.CloseSlider();

                    // Negated check: with the argument 2, no default action link is expected on
                    // this grid.
                    FrameworkUnitTestAssertion.Assert(
                            !alwaysShowGrid.ReportViewer.GridView.HasDefaultRowAction(2),
                            "Fail : RVSP : Action link displayed, even when always show actions disabled.");

                    // On this grid the action is expected to open a form dialog, whose label
                    // should show the same value that was clicked.
                    customStyleActionGrid.ReportViewer.GridView.ClickOnDefaultRowAction("Ryzen 5 3400G");

                    FormDialog formDialog = new FormDialog(homepage, "Processor Details", ".ui-dialog-content");
                    SilverLabel processorNameLabel = formDialog.GetComponentByID<SilverLabel>("837a0a22-b82b-47e5-9385-7480f51bb876");
                    processorNameLabel.AssertUntilTextMatch("Ryzen 5 3400G", "Fail: Processor Details not matched on form");
                    // The dialog is closed before the finally block runs the teardown flow.
                    formDialog.CloseFormDialog();
                }
                finally
                {
                    // Runs the teardown even when the test body fails, using the same flow as
                    // setup with the TestTearDown run type.
                    FlowEngine.StartSyncFlow(dataAddingFlow, new DataPair("Run Type", "TestTearDown"));
                }
            });
        }
    }
}
