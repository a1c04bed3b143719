/*
 * Drives the report viewer's cell-based layout view in a browser through page-model objects, with
 * one NUnit test per feature: default loading, color rules and color flow, search and reset,
 * action bars, text, data, image and spacer elements, pagination, selection-driven child reports
 * and invalid data. Every test runs inside WebTestRunner.RunTest, opens a portal page by folder ID
 * and page name, waits up to five seconds for the portal spinner and looks up ReportViewerPart
 * components by ID. Each part gets its ReportViewMode assigned before its CellView or GridView is
 * queried, and checks go through FrameworkUnitTestAssertion or the views' own Assert helpers.
 * Three tests wrap their steps in try/finally so that header resets or a second flow still run
 * when a check fails. Three tests hand their main checks to CommonReportViewTest.
 */
using System;
using NUnit.Framework;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.PageControls;
using JaltaTec.UnitTests.Web.PageModels.Report;
using JaltaTec.UnitTests.Web.PageModels.Report.Common;
using JaltaTec.UnitTests.Web.PageModels.Report.Views;
using TorveNor.Utilities.FrameworkUnitTests;
using System.Drawing;
using JaltaTec.UnitTests.Web.PageModels.Action;
using OpenQA.Selenium.Remote;
using TorveNor.Design.Flow;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Report.Views
{
    /// <summary>
    /// Groups this fixture under the framework's page-control and report-viewer categories. The
    /// class keeps no per-test state beyond one folder constant, so every test builds its own page
    /// and part objects from the driver it is handed.
    /// </summary>
    [FrameworkUnitTestCategory("Page Controls", "Page Reports", "Report Viewer")]
    [TestFixture]
    public class LayoutBasedViewTest : BaseUnitTest
    {
        /// <summary>
        /// Folder ID passed to HomePage in ColorsAndIconRuleTest. It holds the same text as the
        /// folder literal the other tests pass directly, so both forms open pages from one folder.
        /// A change here does not reach those literals.
        /// </summary>
        private const string FOLDERID = "14cc8395-5f21-11e8-9bfa-902b34b816c8";

        /// <summary>
        /// Opens a page that has two reports, one read as Cells and one as Grid. It checks that
        /// each loads and that the cell view shows no selection icon. It then switches the grid
        /// report to the cell view at runtime through the header configuration and checks cell text
        /// and the row count there.
        /// </summary>
        [Test]
        public void BasicTest()
        {
            // RunTest hands the lambda a driver. Every page model and dialog in this test is built
            // from that driver.
            WebTestRunner.RunTest(driver =>
            {
                // Builds the page model from folder ID and page name. The part IDs looked up below
                // belong to components on this page.
                HomePage homePage = new HomePage(driver, "14cc8395-5f21-11e8-9bfa-902b34b816c8", "LayoutViewTestPage");

                // The component lookups run only after the portal spinner is gone, bounded at five
                // seconds, so the parts they search for are present on the page.
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));
                // Two parts on the same page: part holds the report checked in cell view from the
                // start, and part1 holds the report that starts in a grid and is switched later.
                ReportViewerPart part = homePage.GetComponentByID<ReportViewerPart>("1d6bb721-8e3e-40ee-814a-1ab605bee290");
                ReportViewerPart part1 = homePage.GetComponentByID<ReportViewerPart>("4cda48db-c629-47ec-9b86-c964de71786a");
                // The modes assigned here decide which view object the checks below read: CellView
                // for part, GridView for part1. The assertion further down reads the same property
                // back.
                part.ReportViewer.ReportViewMode = ReportViewMode.Cells;
                part1.ReportViewer.ReportViewMode = ReportViewMode.Grid;

                #region Asserting default view load.

                // IsViewLoaded is queried on the view matching the mode assigned above. Reading
                // GridView for part1 matches that report's starting grid presentation.
                FrameworkUnitTestAssertion.Assert(
                        part.ReportViewer.CellView.IsViewLoaded(),
                        "Fail: SimpleLayoutBasedBikeReport does not loaded on the page. "
                    );

                FrameworkUnitTestAssertion.Assert(
                        part1.ReportViewer.GridView.IsViewLoaded(),
                        "Fail: SimpleLayoutBasedBikeReportWithLimitedRows does not loaded on the page. "
                    );

                #endregion Asserting default view load.

                #region Asserting isSelectionIconPresent

                // The cell view header must not offer the selection icon. The check is negated, so
                // it passes only when IsSelectionIconPresent returns false.
                FrameworkUnitTestAssertion.Assert(
                        !part.ReportViewer.ReportHeader.IsSelectionIconPresent(),
                        "Fail: Selection Icon is displayed on LayoutBased View"
                    );

                #endregion Asserting isSelectionIconPresent

                #region Asserting defaultView

                // Reads back the mode assigned to part at the top of the test. The message formats
                // the actual mode with {0}, so a failure shows which view the part reports.
                FrameworkUnitTestAssertion.Assert(
                        part.ReportViewer.ReportViewMode == ReportViewMode.Cells,
                        string.Format(
                            "Fail: Expected default view is not loaded. Expecting default view as 'LayoutBasedView, but getting '{0}' ",
                            part.ReportViewer.ReportViewMode
                        )
                    );

                #endregion Asserting defaultView

                #region Report ViewMode runtime

                // Runtime switch: the header's configuration icon is opened and LoadView asks for
                // the Cells presentation on the report that started as a grid.
                part1.ReportViewer.ReportHeader.ClickOnConfigurationIcon();
                part1.ReportViewer.ReportHeader.LoadView(ReportViewMode.Cells);

                #region Refreshing Report

                // A second configuration click follows LoadView, under the region labelled as
                // refreshing the report, before the new view is read.
                part1.ReportViewer.ReportHeader.ClickOnConfigurationIcon();

                #endregion Refreshing Report

                // After the runtime switch, part1's model is pointed at Cells so that the later
                // calls go to CellView instead of GridView.
                part1.ReportViewer.ReportViewMode = ReportViewMode.Cells;

                #region Asserting data load on LayoutBasedView

                // Confirms that the data shows in the cell view after the switch, not only in the
                // grid the report started with.
                FrameworkUnitTestAssertion.Assert(
                        part1.ReportViewer.CellView.IsViewLoaded(),
                        "Fail: SimpleLayoutBasedBikeReportWithLimitedRows as LayoutBasedView is not loaded , after Changing mode at runtime. "
                    );

                #endregion Asserting data load on LayoutBasedView

                #region Asserting ReportHeader on LayoutBasedView

                // Repeats the selection-icon check on the switched report, so the icon is also
                // absent when the cell view is reached at runtime rather than by default.
                FrameworkUnitTestAssertion.Assert(
                        !part1.ReportViewer.ReportHeader.IsSelectionIconPresent(),
                        "Fail: Selection Icon is displayed on LayoutBased View, after Switching to LayoutBased View at run time"
                    );

                #endregion Asserting ReportHeader on LayoutBasedView

                #region Asserting report Data of different column

                // GetTextOfRowCellByIndex takes a row ID as a string and a cell position as an
                // int. The message argument is built before Assert runs, so the cell text is read
                // twice on every pass, not only on failure.
                FrameworkUnitTestAssertion.Assert(
                        part1.ReportViewer.CellView.GetTextOfRowCellByIndex("0", 0) == "New Bike Details",
                        "Fail: Text at cell at rowIndex '0' of row with id '0' is not matching, expected 'New Bike Details', but getting '" +
                        part1.ReportViewer.CellView.GetTextOfRowCellByIndex("0", 0) + "'."
                    );

                // Cell 4 of row 0 holds the model value. This matches the row text in
                // SearchAndResetTest, whose order runs heading, Bike Name, name value, Bike Model,
                // model value, Bike Price, price, Company Logo, putting index 4 on the model
                // value.
                FrameworkUnitTestAssertion.Assert(
                        part1.ReportViewer.CellView.GetTextOfRowCellByIndex("0", 4) == "SuperSport",
                        "Fail: Text at cell at rowIndex '4' of row with id '0' is not matching, expected 'SuperSport', but getting '" +
                        part1.ReportViewer.CellView.GetTextOfRowCellByIndex("0", 4) + "'."
                    );

                // On row 1, index 2 falls on the name value, by the same cell order as above. This
                // row shows a different bike from row 0.
                FrameworkUnitTestAssertion.Assert(
                        part1.ReportViewer.CellView.GetTextOfRowCellByIndex("1", 2) == "Yamaha",
                        "Fail: Text at cell at rowIndex '2' of row with id '1' is not matching, expected 'New Bike Details', but getting '" +
                        part1.ReportViewer.CellView.GetTextOfRowCellByIndex("1", 2) + "'."
                    );

                // Index 7 is the last entry in that order, the Company Logo label, checked here on
                // the second row.
                FrameworkUnitTestAssertion.Assert(
                        part1.ReportViewer.CellView.GetTextOfRowCellByIndex("1", 7) == "Company Logo",
                        "Fail: Text at cell at rowIndex '7' of row with id '1' is not matching, expected 'Company Logo', but getting '" +
                        part1.ReportViewer.CellView.GetTextOfRowCellByIndex("1", 7) + "'."
                    );

                #endregion Asserting report Data of different column

                #region Asserting Number of rows

                // Only two rows appear in the switched report. The message ties this count to the
                // report's rows-per-page paging setting, so a change to that setting changes the
                // expected number.
                FrameworkUnitTestAssertion.Assert(
                        part1.ReportViewer.CellView.NumberOfRows == 2,
                        string.Format(
                            "Fail : Use Paging :- Rows per Page -  Expected Number of Rows on SimpleLayoutBasedBikeReportWithLimitedRows as 2, but getting {0} ",
                            part1.ReportViewer.CellView.NumberOfRows
                        )
                    );

                #endregion Asserting Number of rows

                #endregion Report ViewMode runtime
            });
        }

        /// <summary>
        /// Checks color rules in the cell view. It first covers a rule and a row without a rule,
        /// each before and after selection. It then covers a second page where background and
        /// foreground colors come from separate rules, checking each before and after the row is
        /// selected.
        /// </summary>
        [Test]
        public void ColorsAndIconRuleTest()
        {
            // Runs inside the test runner, which supplies the driver for both pages this test
            // opens in turn.
            WebTestRunner.RunTest(driver =>
            {
                // Uses the FOLDERID constant. The page and part ID are the same as those of the
                // first report in BasicTest.
                HomePage homePage1 = new HomePage(driver, FOLDERID, "LayoutViewTestPage");

                // Waits up to five seconds for the portal spinner before the part lookup.
                homePage1.WaitForPortalSpinner(TimeSpan.FromSeconds(5));
                // Only the first report on the page is used here. It is set to Cells so that the
                // color checks go to CellView.
                ReportViewerPart part = homePage1.GetComponentByID<ReportViewerPart>("1d6bb721-8e3e-40ee-814a-1ab605bee290");
                part.ReportViewer.ReportViewMode = ReportViewMode.Cells;

                // Color checks are only meaningful once the view is loaded, so this runs before
                // any of them.
                FrameworkUnitTestAssertion.Assert(
                        part.ReportViewer.CellView.IsViewLoaded(),
                        "Fail: SimpleLayoutBasedBikeReport does not loaded on the page. "
                    );

                #region Background Color Tests

                #region Asserting color rule without selection

                // Colors are compared as CSS rgba strings, the form browsers return for computed
                // colors. Row 0 has the rule applied and is expected to carry the rule's
                // background and foreground while unselected.
                part.ReportViewer.CellView.AssertCellBackgroundColor("0", "rgba(55, 255, 146, 1)", "Fail : Row with Rule applied & rowID: 0 does not have expected background color when it is not selected.");
                part.ReportViewer.CellView.AssertCellForegroundColor("0", "rgba(255, 255, 102, 1)", "Fail : Row with Rule applied & rowID: 0 does not have expected foreground color when it is not selected.");

                // Row 1 has no rule. rgba(255, 255, 255, 0) has alpha 0, which is a fully
                // transparent background, and its text is opaque black.
                part.ReportViewer.CellView.AssertCellBackgroundColor("1", "rgba(255, 255, 255, 0)", "Fail : Row with Rule not applied & rowID: 1 does not have expected background color when it is not selected.");
                part.ReportViewer.CellView.AssertCellForegroundColor("1", "rgba(0, 0, 0, 1)", "Fail : Row with Rule not applied applied & rowID: 1 does not have expected foreground color when it is not selected.");

                #endregion Asserting color rule without selection

                #region Asserting color rule on selection

                // Selecting row 0 changes its expected colors to a second pair, which shows that
                // the rule defines separate colors for the selected state.
                part.ReportViewer.CellView.SelectRowById("0");

                part.ReportViewer.CellView.AssertCellBackgroundColor("0", "rgba(255, 0, 0, 1)", "Fail : Row with Rule applied & rowID: 0 does not have expected background color when it is selected.");
                part.ReportViewer.CellView.AssertCellForegroundColor("0", "rgba(48, 117, 255, 1)", "Fail : Row with Rule applied & rowID: 0 does not have expected foreground color when it is selected.");

                // Row 1 is then selected. Its expected selected background, rgba(148, 212, 255,
                // 1), is the same value RowColorWithColorFlowTest expects for a selected row
                // without a rule, with black text.
                part.ReportViewer.CellView.SelectRowById("1");

                part.ReportViewer.CellView.AssertCellBackgroundColor("1", "rgba(148, 212, 255, 1)", "Fail : Row with Rule not applied & rowID: 1 does not have expected background color when it is selected.");
                part.ReportViewer.CellView.AssertCellForegroundColor("1", "rgba(0, 0, 0, 1)", "Fail : Row with Rule not applied applied & rowID: 1 does not have expected foreground color when it is selected.");

                #endregion Asserting color rule on selection

                #endregion Background Color Tests

                #region Color Rule test on Two reports

                #region Report one

                #region Loading report

                // Second scenario: a page in another folder. homePage1 is reassigned, and the
                // earlier part is not used after this point.
                string folderID = "a2f90638-e183-11e7-b04a-902b34bb47a3";
                string pageName = "ReportWithBackgroundAndForegroundColorRule";
                homePage1 = new HomePage(driver, folderID, pageName);
                // Waits for this page's spinner too, because the page model was just rebuilt for
                // the new page.
                homePage1.WaitForPortalSpinner(TimeSpan.FromSeconds(5));
                // This part is looked up on the new page and set to Cells before its checks.
                ReportViewerPart reportViewerPart = homePage1.GetComponentByID<ReportViewerPart>("80bfe62e-77f7-4ce4-ab36-b5aef050ced2");
                reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Cells;

                #endregion Loading report

                // IsReportViewerPartLoaded checks the part itself. The next assertion checks that
                // the data rendered in the cell view.
                FrameworkUnitTestAssertion.Assert(
                        reportViewerPart.ReportViewer.IsReportViewerPartLoaded(),
                        "Fail: Report viewer not loaded"
                    );

                // The message ties this check to the cell view being the one that renders the
                // report data.
                FrameworkUnitTestAssertion.Assert(
                        reportViewerPart.ReportViewer.CellView.IsViewLoaded(),
                        "Fail: Report data not loaded with cell view"
                    );

                #region Selection Test

                // The click is followed by HasRowSelectedWithWait, which waits up to three seconds
                // for the selection. Later color reads then happen after the selection has been
                // applied.
                reportViewerPart.ReportViewer.CellView.SelectRowById("0");

                // Confirms that row 0 took the selection before the color checks on other rows
                // begin.
                FrameworkUnitTestAssertion.Assert(
                        reportViewerPart.ReportViewer.CellView.HasRowSelectedWithWait("0", TimeSpan.FromSeconds(3)),
                        "Fail: Expected first row does not selected"
                    );
                #endregion Selection Test

                #region Background Color Test

                //When both foreground and background color set inside single color rule,getting overriden
                //by color applied by another color rule at the end.
                //Per bug DEC-8755 this change was scheduled for version 7.2.

                #region Asserting foreground and background color on not selected row

                reportViewerPart.ReportViewer.CellView.AssertCellBackgroundColor("3", "rgba(112, 48, 160, 1)", "Fail : Row with rule applied & rowID: 3 does not have expected background color when it is not selected");

                #endregion Asserting foreground and background color on not selected row

                #region Asserting foreground and background color on  selected row

                // Row 3 is read unselected just above, then selected here. The same row is checked
                // in both states so that the selected and unselected colors of one rule are
                // compared.
                reportViewerPart.ReportViewer.CellView.SelectRowById("3");

                // Waits up to three seconds for row 3 to show as selected. Without this the
                // background read below could see the previous state.
                FrameworkUnitTestAssertion.Assert(
                        reportViewerPart.ReportViewer.CellView.HasRowSelectedWithWait("3", TimeSpan.FromSeconds(3)),
                        "Fail: Expected fourth row does not selected"
                    );

                // With row 3 selected, the expected background changes from the purple value read
                // before selection to the selected-state value.
                reportViewerPart.ReportViewer.CellView.AssertCellBackgroundColor("3", "rgba(191, 191, 0, 1)", "Fail: Row with rule applied & rowID: 3 does not have expected background color when it is selected");

                #endregion Asserting foreground and background color on  selected row

                #endregion Background Color Test

                #region ForeGround Color Test

                //When both foreground and background color set inside single color rule,getting overriden
                //by color applied by another color rule at the end.
                //Per bug DEC-8755 this change was scheduled for version 7.2.

                #region Asserting foreground and background color on not selected row

                reportViewerPart.ReportViewer.CellView.AssertCellForegroundColor("1", "rgba(255, 0, 0, 1)", "Fail: Row with rule applied & rowID: 1 does not have expectd foreground color when it is not selecetd");

                #endregion Asserting foreground and background color on not selected row

                #region Asserting foreground and background color on  selected row

                // Same pattern for the foreground: row 1 is read unselected first, then selected
                // here and confirmed before the second read.
                reportViewerPart.ReportViewer.CellView.SelectRowById("1");

                // Confirms row 1 is selected within three seconds before its foreground color is
                // read.
                FrameworkUnitTestAssertion.Assert(
                        reportViewerPart.ReportViewer.CellView.HasRowSelectedWithWait("1", TimeSpan.FromSeconds(3)),
                        "Fail: Expected second row does not selected"
                    );

                // The selected foreground of row 1 differs from the red it showed before
                // selection.
                reportViewerPart.ReportViewer.CellView.AssertCellForegroundColor("1", "rgba(0, 88, 40, 1)", "Fail: Row with rule applied & rowID: 1 does not have expected foreground color when it is selected");

                #endregion Asserting foreground and background color on  selected row

                #endregion ForeGround Color Test

                #endregion Report one

                #endregion Color Rule test on Two reports
            });
        }

        /// <summary>
        /// Checks row colors supplied by a color flow instead of a static rule. The report selects
        /// its first row on load. The test moves the selection to row 2 and then checks selected
        /// and unselected colors on rows with and without the flow's coloring.
        /// </summary>
        [Test]
        public void RowColorWithColorFlowTest()
        {
            // Runs inside the test runner with the driver it supplies.
            WebTestRunner.RunTest(driver =>
            {
                // Opens the color-flow page in the shared folder.
                HomePage homePage = new HomePage(driver, "14cc8395-5f21-11e8-9bfa-902b34b816c8", "ColorFlowAndIconTestOnCellView");

                // Waits up to five seconds for the portal spinner before the lookup.
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));
                ReportViewerPart part = homePage.GetComponentByID<ReportViewerPart>("6cb86f3a-d8e6-4fc2-9fbd-fd8b59be4fb3");
                // The report's own spinner is awaited before the mode is set, and again after
                // loading. The colors here are applied by a flow, so reads taken while it is still
                // working could see uncolored rows.
                part.ReportViewer.WaitUntilSpinnerGone();
                part.ReportViewer.ReportViewMode = ReportViewMode.Cells;

                // Checks that the part loads before its cell view is examined.
                FrameworkUnitTestAssertion.Assert(
                     part.ReportViewer.IsReportViewerPartLoaded(),
                     "Fail: Report viewer not loaded"
                 );

                // The message text names a Blurb view, but the check is made on CellView, the view
                // this part was set to above.
                FrameworkUnitTestAssertion.Assert(
                        part.ReportViewer.CellView.IsViewLoaded(),
                        "Fail: Report data not loaded with Blurb view"
                    );

                // Second spinner wait, after the view is confirmed loaded and before the first
                // color reads.
                part.ReportViewer.WaitUntilSpinnerGone();

                #region Asserting selection color on page load

                //reportViewer has default selection on reportpage load,with ColorFlow applied on it.As per bug DEC-9028
                FrameworkUnitTestAssertion.Assert(
                        part.ReportViewer.CellView.HasRowSelectedWithWait("0", TimeSpan.FromSeconds(10)),
                        "Fail: First row is not default selected on page load"
                    );

                // Row 0 is selected by default, as asserted just above with a wait of up to ten
                // seconds. These are therefore the flow's selected-state colors for that row.
                part.ReportViewer.CellView.AssertCellBackgroundColor("0", "rgba(0, 176, 80, 1)", "Fail: Selected first row which has rule applied on it does not have expected background color when row coloring was done via color flow");
                part.ReportViewer.CellView.AssertCellForegroundColor("0", "rgba(255, 255, 0, 1)", "Fail: Selected first row which has rule applied on it does not have expected foreground color when row coloring was done via color flow");

                // Moving the selection to row 2 means the row 0 checks further down see it
                // unselected.
                part.ReportViewer.CellView.SelectRowById("2");

                // Waits up to ten seconds for row 2 to become selected before its colors are read.
                FrameworkUnitTestAssertion.Assert(
                    part.ReportViewer.CellView.HasRowSelectedWithWait("2", TimeSpan.FromSeconds(10)),
                    "Fail: Third row does not selected after clicking on it"
                );

                // Row 2 has no flow coloring. Selected, it shows the same light-blue background
                // and black text that ColorsAndIconRuleTest expects for a selected row without a
                // rule.
                part.ReportViewer.CellView.AssertCellBackgroundColor("2", "rgba(148, 212, 255, 1)", "Fail: Selected third row which do not have rule applied on it does not have expected default background color when row coloring was done via color flow");
                part.ReportViewer.CellView.AssertCellForegroundColor("2", "rgba(0, 0, 0, 1)", "Fail: Selected third row which do not have rule applied on it does not have expected deafult foreground color when row coloring was done via color flow");

                #endregion Asserting selection color on page load

                #region Asserting non-selective color on non-selected row

                // Row 0 is read again after the selection moved to row 2. The expected red
                // background and blue text differ from the values at the top of this region, so
                // this check depends on the reselection above.
                part.ReportViewer.CellView.AssertCellBackgroundColor("0", "rgba(255, 0, 0, 1)", "Fail: Non-Selected first row which has rule applied on it does not have expected background color when row coloring was done via color flow");
                part.ReportViewer.CellView.AssertCellForegroundColor("0", "rgba(0, 112, 192, 1)", "Fail: Non-Selected first row which has rule applied on it does not have expected foreground color when row coloring was done via color flow");

                // Row 3 is neither selected nor colored by the flow, so it keeps the transparent
                // background (alpha 0) and black text.
                part.ReportViewer.CellView.AssertCellBackgroundColor("3", "rgba(255, 255, 255, 0)", "Fail: Non-Selected fourth row which do not have rule applied on it does not have expected default background color when row coloring was done via color flow");
                part.ReportViewer.CellView.AssertCellForegroundColor("3", "rgba(0, 0, 0, 1)", "Fail: Non-Selected fourth row which do not have rule applied on it does not have expected deafult foreground color when row coloring was done via color flow");

                #endregion Asserting non-selective color on non-selected row
            });
        }

        /// <summary>
        /// Covers search and reset on three reports from one page. The first part tests searches
        /// with and without matches and the reset that follows. The second part keeps a search
        /// through a runtime switch from grid to cells. The third part tests a reset after a search
        /// with no matches.
        /// </summary>
        [Test]
        public void SearchAndResetTest()
        {
            // Runs inside the test runner. Every header change made below is undone in the finally
            // block at the end.
            WebTestRunner.RunTest(driver =>
            {
                #region Step 1 Loading Report viewer part

                // Same page as BasicTest, with a third report part used at the end of the test.
                HomePage homePage = new HomePage(driver, "14cc8395-5f21-11e8-9bfa-902b34b816c8", "LayoutViewTestPage");
                // Waits up to five seconds for the portal spinner before any lookup.
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));
                // The first two IDs are the two reports from BasicTest. The third report also
                // starts in the cell view.
                ReportViewerPart part = homePage.GetComponentByID<ReportViewerPart>("1d6bb721-8e3e-40ee-814a-1ab605bee290");
                ReportViewerPart part1 = homePage.GetComponentByID<ReportViewerPart>("4cda48db-c629-47ec-9b86-c964de71786a");
                ReportViewerPart part2 = homePage.GetComponentByID<ReportViewerPart>("b0b1ee55-48ef-4431-9c62-fafb031ce46d");
                // Modes mirror the reports' starting presentations: cells, grid, cells.
                part.ReportViewer.ReportViewMode = ReportViewMode.Cells;
                part1.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                part2.ReportViewer.ReportViewMode = ReportViewMode.Cells;

                #endregion Step 1 Loading Report viewer part

                #region Asserting data load

                // Each report must load in its starting view before searching begins.
                FrameworkUnitTestAssertion.Assert(
                    part.ReportViewer.CellView.IsViewLoaded(),
                    "Fail: SimpleLayoutBasedBikeReport does not loaded on the page. "
                );

                // part1 starts in a grid, so its loading is checked through GridView.
                FrameworkUnitTestAssertion.Assert(
                        part1.ReportViewer.GridView.IsViewLoaded(),
                        "Fail: SimpleLayoutBasedBikeReportWithLimitedRows does not loaded on the page. "
                    );
                // The third report's message ties this check to its default view being the
                // layout-based view.
                FrameworkUnitTestAssertion.Assert(
                       part2.ReportViewer.CellView.IsViewLoaded(),
                       "Fail: Report Viewer not loaded with default view as Layout Based view."
                   );

                #endregion Asserting data load

                #region Resetting searched data

                // The finally block resets the headers of all three parts even when an assertion
                // inside fails. part and part2 are reassigned inside this block, so the finally
                // uses the most recent lookups.
                try
                {
                    #region Asserting before search

                    // Before any runtime change, the reset setting must be disabled. This is the
                    // baseline that the later checks compare against.
                    FrameworkUnitTestAssertion.Assert(
                        !part.ReportViewer.ReportHeader.IsResetSettingEnabled(),
                        "Fail: Reset setting is enabled on report load."
                    );

                    // The search icon has to be present for the header searches below to be
                    // possible.
                    FrameworkUnitTestAssertion.Assert(
                        part.ReportViewer.ReportHeader.HasSearchIconPresent(),
                        "Fail: Search icon is not present on the Header of SimpleLayoutBasedBikeReport"
                    );

                    #endregion Asserting before search

                    #region Searching with no data

                    // Searches for a term the report does not contain, then waits for the report's
                    // spinner to clear.
                    part.ReportViewer.ReportHeader.SearchAndEnter("Maruti");
                    part.ReportViewer.WaitUntilSpinnerGone();

                    // HasNoDataWithWait(5) must see the empty-result state for the unmatched term.
                    FrameworkUnitTestAssertion.Assert(
                        part.ReportViewer.CellView.HasNoDataWithWait(5),
                        "Fail: Searching for the value which is not present in the report, Expected no data, but Getting Some Data"
                    );

                    #endregion Searching with no data


                    #region Searching with data

                    // ClearSearch removes the previous term before the next one is typed and
                    // submitted.
                    part.ReportViewer.ReportHeader.ClearSearch();
                    part.ReportViewer.ReportHeader.SearchAndEnter("Yamaha");
                    part.ReportViewer.WaitUntilSpinnerGone();

                    // NumberOfRowsWithWait(1) must see one row for the matching term, compared
                    // with four rows after reset below. The message reads the plain NumberOfRows
                    // at the moment it is built.
                    FrameworkUnitTestAssertion.Assert(
                        part.ReportViewer.CellView.NumberOfRowsWithWait(1),
                        "Fail: Searching for the value which is  present in the report, expected row count as : '1', but " + string.Format("Getting : '{0}'", part.ReportViewer.CellView.NumberOfRows)
                    );

                    // A search counts as a runtime change, so the reset setting becomes enabled
                    // only now.
                    FrameworkUnitTestAssertion.Assert(
                           part.ReportViewer.ReportHeader.IsResetSettingEnabled(),
                           "Fail: Reset setting is not enabled, even after making some runtime changes on the report"
                       );
                    #endregion Searching with data

                    #region Resetting report

                    // ClickOnConfigurationIcon returns an object whose Reset restores the report's
                    // defaults, so the two are chained in one statement.
                    part.ReportViewer.ReportHeader.ClickOnConfigurationIcon().Reset();

                    // After reset the part is looked up again by the same ID, and the old page
                    // model is replaced by the fresh one.
                    part = homePage.GetComponentByID<ReportViewerPart>("1d6bb721-8e3e-40ee-814a-1ab605bee290");

                    // Waits for the page spinner after the reset before the header is read.
                    homePage.WaitUntilSpinnerGone();

                    // After reset the reset setting is expected to be disabled again, as it was on
                    // first load.
                    FrameworkUnitTestAssertion.Assert(
                       !part.ReportViewer.ReportHeader.IsResetSettingEnabled(),
                       "Fail: Reset setting is still enabled, even after report is reset to its default."
                   );

                    // The freshly looked-up part gets its mode set again before CellView is used,
                    // as with the other parts in this test.
                    part.ReportViewer.ReportViewMode = ReportViewMode.Cells;

                    // Confirms the cell view reloads after the reset before its rows are counted.
                    FrameworkUnitTestAssertion.Assert(
                            part.ReportViewer.CellView.IsViewLoaded(),
                            "Fail: SimpleLayoutBasedBikeReport does not loaded on the page after reset. "
                        );

                    #endregion Resetting report

                    #region Asserting all data after reset

                    // Reset brings back all four rows. The Yamaha search narrowed them to one, so
                    // four here shows that the search term was cleared.
                    FrameworkUnitTestAssertion.Assert(
                        part.ReportViewer.CellView.NumberOfRows == 4,
                        string.Format("Fail: Report does not get reset, even after clicking on reset icon, expected row count as : '4', but Getting : '{0}'", part.ReportViewer.CellView.NumberOfRows)
                    );

                    #endregion Asserting all data after reset

                    #region Asserting reset report on decending order sorted report,GridView

                    // Searches the grid report for a partial term. One row is expected, whose Bike
                    // Model is SuperSport.
                    part1.ReportViewer.ReportHeader.SearchAndEnter("Super");
                    part1.ReportViewer.WaitUntilSpinnerGone();

                    // MatchDataRowsCountWithWait(1, 2 s) waits for the grid to settle on one data
                    // row. The message reads GetDataRowsCount for the failure text.
                    FrameworkUnitTestAssertion.Assert(
                        part1.ReportViewer.GridView.MatchDataRowsCountWithWait(1, TimeSpan.FromSeconds(2)),
                        string.Format("Fail: After search on gridView, Expected row count as : '1', but Getting : '{0}'", part1.ReportViewer.GridView.GetDataRowsCount())
                    );

                    // Checks the Bike Model column of the remaining row against a single expected
                    // value.
                    part1.ReportViewer.GridView.AssertColumnValues("Bike Model", 0, new string[] { "SuperSport" },
                        String.Format("Fail: After search on gridView, Expected value inside Bike model column as 'SuperSport', but Getting : '{0}',true", part1.ReportViewer.GridView.GetCellValuesByColumnName("Bike Model", 0, true)
                    ));

                    #endregion Asserting reset report on decending order sorted report,GridView

                    #region Presentation Change Test

                    //After changing the presentation through RuntimeReportPropertiesAPI,with searching ha been performed on the data,after togling back the runtime API
                    //presentation should be reset,as well as searching shooudl get over

                    part1.ReportViewer.ReportHeader.ClickOnConfigurationIcon();
                    // Switches the searched grid report to the cell view at runtime. The row
                    // checks below show that the search still applies after the switch.
                    part1.ReportViewer.ReportHeader.LoadView(ReportViewMode.Cells);

                    #region Refreshing Report

                    // Second configuration click, under the region labelled as refreshing the
                    // report, as in BasicTest.
                    part1.ReportViewer.ReportHeader.ClickOnConfigurationIcon();

                    #endregion Refreshing Report

                    // Points the page model at CellView after the switch.
                    part1.ReportViewer.ReportViewMode = ReportViewMode.Cells;

                    #region Asserting Presentation after runtime change

                    // The cell view must load after the runtime switch before its rows are
                    // inspected.
                    FrameworkUnitTestAssertion.Assert(
                        part1.ReportViewer.CellView.IsViewLoaded(),
                        "Fail: Report viewer data not loaded as Layout Based View"
                    );

                    // One row remains after the switch, compared with two in BasicTest where no
                    // search was made, so the search survived the change of view.
                    FrameworkUnitTestAssertion.Assert(
                        part1.ReportViewer.CellView.NumberOfRows == 1,
                        string.Format("Fail : Expected Number of Column as 1,after switching into LayoutBased View, but getting {0} ", part1.ReportViewer.CellView.NumberOfRows)
                    );

                    #endregion Asserting Presentation after runtime change

                    #region Asserting result after toggling back to actual result

                    // Expected text of that single row, in cell order with the parts joined by
                    // \r\n: heading, Bike Name, Ducati, Bike Model, SuperSport, Bike Price,
                    // 13000.0, Company Logo.
                    string[] expectedResult1 = { "New Bike Details\r\nBike Name\r\nDucati\r\nBike Model\r\nSuperSport\r\nBike Price\r\n13000.0\r\nCompany Logo" };

                    // Compares the cell view's row text with the single expected entry, so exactly
                    // the searched row is expected to be shown.
                    part1.ReportViewer.CellView.AssertExpectedRowValues(expectedResult1
                      , "Fail: Expected Data on LayoutBased View report is not matching ,after switching into LayoutBased View."
                      , 2);

                    #endregion Asserting result after toggling back to actual result

                    #endregion Presentation Change Test
                    #endregion Resetting searched data

                    #region Searching with no data reset button test

                    // Third report: searches for the unmatched term again, here to check the reset
                    // path from an empty result.
                    part2.ReportViewer.ReportHeader.SearchAndEnter("Maruti");
                    part2.ReportViewer.WaitUntilSpinnerGone();

                    //no data dipsplayed
                    FrameworkUnitTestAssertion.Assert(
                        part2.ReportViewer.CellView.HasNoDataWithWait(5),
                        "Fail: 'No data to displaye' message is not shown when searching invalid value"
                    );

                    // An unmatched search still counts as a runtime change, so reset must be
                    // enabled even though nothing is displayed.
                    FrameworkUnitTestAssertion.Assert(
                        part2.ReportViewer.ReportHeader.IsResetSettingEnabled(),
                        "Fail: Reset setting is not enabled, even after searching value on the run time"
                    );

                    // Resets through the configuration object, as for the first report.
                    part2.ReportViewer.ReportHeader.ClickOnConfigurationIcon().Reset();

                    // Waits for the report's spinner before the part is looked up again.
                    part2.ReportViewer.WaitUntilSpinnerGone();

                    // Replaces part2 with a fresh lookup. The finally block below then resets this
                    // new object rather than the one from before the reset.
                    part2 = homePage.GetComponentByID<ReportViewerPart>("b0b1ee55-48ef-4431-9c62-fafb031ce46d");

                    // Reassigns the mode on the new object so that CellView is read.
                    part2.ReportViewer.ReportViewMode = ReportViewMode.Cells;

                    // After the reset the report must come back in its default cell view with data
                    // loaded, not in the empty search result.
                    FrameworkUnitTestAssertion.Assert(
                        part2.ReportViewer.CellView.IsViewLoaded(),
                        "Fail: Searching any value on Layout Based view and clicking on reset button does not dislpay the set default view Layout Based View."
                    );

                    #endregion Searching with no data reset button test
                }
                finally
                {
                    // Runs whether or not the steps above passed. It leaves all three reports
                    // without runtime changes for the tests that follow.
                    part.ReportViewer.ReportHeader.CheckReportHeaderDialogAndReset();
                    part1.ReportViewer.ReportHeader.CheckReportHeaderDialogAndReset();
                    part2.ReportViewer.ReportHeader.CheckReportHeaderDialogAndReset();
                }
            });
        }

        /// <summary>
        /// Checks per-row action bars in the cell view. It covers primary and secondary action
        /// names, the DELETE confirm dialog, the Add context menu and a dialog it opens, action
        /// bars on rows that are off screen until scrolled to, and a report where the action bar is
        /// switched off.
        /// </summary>
        [Test]
        public void ActionBarTest()
        {
            // Runs inside the test runner. The driver is also used for the context menu built
            // below.
            WebTestRunner.RunTest(driver =>
            {
                // The action-bar page is opened first. The second half of the test moves to
                // another page.
                HomePage homePage1 = new HomePage(driver, "14cc8395-5f21-11e8-9bfa-902b34b816c8", "LayoutBasedBikeReportPage");
                // Waits up to five seconds for the portal spinner before the lookup.
                homePage1.WaitForPortalSpinner(TimeSpan.FromSeconds(5));
                ReportViewerPart part = homePage1.GetComponentByID<ReportViewerPart>("1d6bb721-8e3e-40ee-814a-1ab605bee290");
                // Sets the part to Cells so that ActionBar lookups go through CellView.
                part.ReportViewer.ReportViewMode = ReportViewMode.Cells;

                // Confirms the cell view loaded before its action bars are queried.
                FrameworkUnitTestAssertion.Assert(
                        part.ReportViewer.CellView.IsViewLoaded(),
                        "Fail: LayoutBasedBikeReport does not loaded on the page. "
                    );

                // Expected action names for the first row. The same two arrays are reused for row
                // 3, so both rows are expected to offer identical actions.
                string[] expectedPrimaryActionOnFirstRow = { "DEPENDENCIES", "MANAGE", "DELETE", "EDIT" };
                string[] expectedSecondaryActionOnFirstRow = { "Import/Export", "Add" };

                #region Hover And Tool Tip Test

                // ActionBar takes a row ID as a string. IsActionBarLoadedWithWait(5) must see the
                // bar for row 0.
                FrameworkUnitTestAssertion.Assert(
                        part.ReportViewer.CellView.ActionBar("0").IsActionBarLoadedWithWait(5),
                        "Fail: Action bar is not shown on first row"
                    );

                //PrimaryActions
                part.ReportViewer.CellView.ActionBar("0").AssertActionsByCategory(ActionCategory.Primary, expectedPrimaryActionOnFirstRow
                    , "Fail: Primary actions on first row of report is not macthing with expected actions", 2);

                // Clicks DELETE among the primary actions. The confirm box that opens is checked
                // by its title and then dismissed.
                part.ReportViewer.CellView.ActionBar("0").ClickOnActionByCategory(ActionCategory.Primary, "DELETE");

                // The dialog model is built from the page model after the click, so it wraps the
                // box that the click opened.
                ConfirmBoxDialog messageConfirmDialog = new ConfirmBoxDialog(homePage1);

                // The dialog title read back must be "Delete". The message reads the title once
                // more when it is built.
                FrameworkUnitTestAssertion.Assert(
                        messageConfirmDialog.GetTitle() == "Delete",
                        "Fail: After clicking on 'DELETE' action, opend dialog title is not matching to expected title as 'Delete', but getting " + messageConfirmDialog.GetTitle() + " ."
                    );

                // Answers No, so nothing is deleted and later checks still see the same rows.
                messageConfirmDialog.ClickNo();

                // Secondary actions are compared after the dialog is closed, using the second
                // expected array.
                part.ReportViewer.CellView.ActionBar("0").AssertActionsByCategory(ActionCategory.Secondary, expectedSecondaryActionOnFirstRow
                    , "Fail: Secondary actions on first row of report is not matching with expected actions", 2);


                // Add opens a context menu. The menu model is built from the driver rather than
                // the page model.
                part.ReportViewer.CellView.ActionBar("0").ClickOnActionByCategory(ActionCategory.Secondary, "Add");

                ContextMenu menu = new ContextMenu(driver);

                // HoverOnAction returns the sub-menu, so the hover on Setup has to come before the
                // click on Manage Tags.
                menu.HoverOnAction("Setup").ClickOnSubAction("Manage Tags");

                // Wraps the dialog opened by Manage Tags by its title, with two flags whose
                // meaning comes from the dialog model.
                PropertyGridDialog dialog = new PropertyGridDialog(homePage1, "Manage Tags", true, true);

                // Closes the dialog so that the row checks below are not covered by it.
                dialog.Close();

                #endregion Hover And Tool Tip Test

                #region Visibility Test

                // Before scrolling, row 3 has no action bar within five seconds. This negative
                // check is what makes the scroll below meaningful.
                FrameworkUnitTestAssertion.Assert(
                        !part.ReportViewer.CellView.ActionBar("3").IsActionBarLoadedWithWait(5),
                        "Fail: Action bar is shown on hidden row of report, even when row is not visible"
                    );

                // Scrolling row 3 into view is what makes its action bar appear.
                part.ReportViewer.CellView.ScrollToRow("3");

                // After the scroll, the bar for row 3 must load within five seconds.
                FrameworkUnitTestAssertion.Assert(
                        part.ReportViewer.CellView.ActionBar("3").IsActionBarLoadedWithWait(5),
                        "Fail: Action bar is not shown on last row of report, when scrolling to last row"
                    );

                // Waits for the actions inside the bar to load, so the names below are read only
                // once they exist.
                FrameworkUnitTestAssertion.Assert(
                        part.ReportViewer.CellView.ActionBar("3").IsActionsLoadedWithWait(),
                        "Fail: Actions within the action bar is not loaded"
                    );

                // Row 3 offers the same primary actions as row 0.
                part.ReportViewer.CellView.ActionBar("3").AssertActionsByCategory(ActionCategory.Primary, expectedPrimaryActionOnFirstRow
                  , "Fail: Primary actions on last row of report is not macthing with expected actions", 2);

                // Row 3 also offers the same secondary actions as row 0.
                part.ReportViewer.CellView.ActionBar("3").AssertActionsByCategory(ActionCategory.Secondary, expectedSecondaryActionOnFirstRow
                    , "Fail: Secondary actions on last row of report is not matching with expected actions", 2);

                #endregion Visibility Test

                #region ShowActionBarAsFalseTest

                // Moves to the page used by BasicTest. The component ID is the same as above, but
                // the report here has its action bar turned off.
                homePage1 = new HomePage(driver, "14cc8395-5f21-11e8-9bfa-902b34b816c8", "LayoutViewTestPage");
                // Waits up to five seconds for the new page's spinner before the lookup.
                homePage1.WaitForPortalSpinner(TimeSpan.FromSeconds(5));
                // Looks up the part on the new page, so it is a different object from the one
                // above despite the shared ID.
                ReportViewerPart part1 = homePage1.GetComponentByID<ReportViewerPart>("1d6bb721-8e3e-40ee-814a-1ab605bee290");
                // Sets Cells so that the action bar is looked for in the cell view.
                part1.ReportViewer.ReportViewMode = ReportViewMode.Cells;

                // The message names this report as the one with the action bar turned off.
                FrameworkUnitTestAssertion.Assert(
                        part1.ReportViewer.CellView.IsViewLoaded(),
                        "Fail: 'showActionBarAsFalseReport' does not loaded on page"
                    );

                // The bar for row 0 must not load within three seconds. This is a negative check,
                // so it passes by waiting out the timeout.
                FrameworkUnitTestAssertion.Assert(
                        !part1.ReportViewer.CellView.ActionBar("0").IsActionBarLoadedWithWait(3),
                        "Fail: Expected is action bar should not display when show action bar porperty set to false , but its displaying"
                    );

                #endregion ShowActionBarAsFalseTest
            });
        }

        /// <summary>
        /// Checks the text elements of the layout: that the labels are present, then font family,
        /// color, size, weight, style, decoration, cell size and wrapping, each read from the
        /// browser for a given text on a given row.
        /// </summary>
        [Test]
        public void AddTextTest()
        {
            // Runs inside the test runner with the driver it supplies.
            WebTestRunner.RunTest(driver =>
            {
                #region Step 1 Loading Report viewer part

                // Same page and part ID as ActionBarTest's first half.
                HomePage homePage = new HomePage(driver, "14cc8395-5f21-11e8-9bfa-902b34b816c8", "LayoutBasedBikeReportPage");

                // Waits up to five seconds for the portal spinner before the lookup.
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));
                // Only this one part is used, set to Cells so that every check goes to CellView.
                ReportViewerPart part = homePage.GetComponentByID<ReportViewerPart>("1d6bb721-8e3e-40ee-814a-1ab605bee290");
                part.ReportViewer.ReportViewMode = ReportViewMode.Cells;
                #endregion

                #region Step 2 Asserting report Viewer part load

                // In the checks that follow, the last string argument is the row ID. Company Logo
                // is checked for color on row 1 and for underline on row 0.
                FrameworkUnitTestAssertion.Assert(
                        part.ReportViewer.CellView.IsViewLoaded(),
                        "Fail: LayoutBasedBikeReport does not loaded on the page. "
                    );

                #endregion

                #region Step 3 Asserting given Text Present or not
                // The five labels of the layout. HasTextDisplayed gets the whole array, and the
                // failure message lists them with string.Join.
                string[] fullText = { "New Bike Details", "Company Logo", "Bike Name", "Bike Price", "Bike Model" };

                // Asserting if using Cell View and calling report.HasTextDisplayed()
                FrameworkUnitTestAssertion.Assert(
                       part.ReportViewer.CellView.HasTextDisplayed(fullText),
                       "Fail: Given all Text are not displayed on LayoutBasedBikeReport, Expected Text are:" + string.Join("  ", fullText)
                   );

                #endregion Step 3 Asserting given Text Present or not

                #region Step 4 Asserting Font Family

                // Asserting if using Cell View and calling report.HasFontFamilyToCellValuesByMatchingText() 
                FrameworkUnitTestAssertion.Assert(
                       part.ReportViewer.CellView.HasFontFamilyToCellValuesByMatchingText("New Bike Details", "Courier New", "0"),
                       "Fail: Wrong Font Family is applied on Text(New Bike Details) of LayoutBasedBikeReport, Expected :'Courier New'"
                   );

                #endregion Step 4 Asserting Font Family

                #region Step 5 Asserting Color

                // Asserting if using Cell View and calling report.AssertCssOfCellValuesByMatchingText()
                part.ReportViewer.CellView.AssertCssOfCellValuesByMatchingText("Company Logo", "color", "rgba(0, 0, 0, 1)", "Fail: Wrong Text Decoration is applied on Text(Company Logo) on rowId 1 of LayoutBasedBikeReport. ", "1");

                #endregion Step 5 Asserting Color

                #region Step 6 Asserting Font Size

                // Asserting if using Cell View and calling report.AssertCssOfCellValuesByMatchingText()
                part.ReportViewer.CellView.AssertCssOfCellValuesByMatchingText("Bike Name", "font-size", "13px", "Fail: Wrong Font Size is applied on Text(Bike Name) of LayoutBasedBikeReport. ", "0");

                #endregion Step 6 Asserting Font Size

                #region Step 7 Asserting Font Weight

                // Asserting if using Cell View and calling report.AssertCssOfCellValuesByMatchingText()
                part.ReportViewer.CellView.AssertCssOfCellValuesByMatchingText("Bike Price", "font-weight", "400", "Fail: Wrong Font Weight is applied on Text(Bike Price) of LayoutBasedBikeReport. ", "0");

                #endregion Step 7 Asserting Font Weight

                #region Step 8 Asserting Font Style

                // Asserting if using Cell View and calling report.AssertCssOfCellValuesByMatchingText()
                part.ReportViewer.CellView.AssertCssOfCellValuesByMatchingText("Bike Model", "font-style", "italic", "Fail: Wrong Font Style is applied on Text(Bike Model) of LayoutBasedBikeReport. ", "0");


                #endregion Step 8 Asserting Font Style

                #region Step 9 Asserting Text Decoration

                // Asserting if using Cell View and calling report.AssertCssOfCellValuesByMatchingText()
                part.ReportViewer.CellView.AssertCssOfCellValuesByMatchingText("Company Logo", "text-decoration", "underline", "Fail: Wrong Text Decoration is applied on Text(Company Logo) of LayoutBasedBikeReport. ", "0");


                #endregion Step 9 Asserting Text Decoration

                #region Step 10 Asserting Text Size

                // Asserting size is not specified in header definition ui
                FrameworkUnitTestAssertion.Assert(
                        part.ReportViewer.CellView.GetCellSize("Bike Model", "0") .Equals(new Size(50, 30)),
                        string.Format("Fail: Given Size is not applied on Text(Bike Model) of LayoutBasedBikeReport, Expected :'50,30' , but Getting :'{0}'", part.ReportViewer.CellView.GetCellSize("Bike Model", "0"))
                    );

                #endregion Step 10 Asserting Text Size

                #region Step 11 Asserting Text Wrapping

                // Asserting if using Cell View and calling report.AssertCssOfCellValuesByMatchingText()
                part.ReportViewer.CellView.AssertCssOfCellValuesByMatchingText("Bike Model", "white-space", "nowrap", "Fail: Text wrapping is set as 'No Wrap' for Bike Model text, then also Text gets wraped.", "0");
                // Pairs with the no-wrap check on Bike Model just above: Bike Price keeps the
                // default normal white-space. Both values come from the computed CSS of the
                // matching text on row 0.
                part.ReportViewer.CellView.AssertCssOfCellValuesByMatchingText("Bike Price", "white-space", "normal", "Fail: Fail : Wrong value for white-space is applied on Bike Price text ", "0");

                #endregion Step 11 Asserting Text Wrapping
            });
        }

        /// <summary>
        /// Checks the data elements of the layout: values of the added Bike Model, Bike Name and
        /// Bike Price columns, a maximum length, a fixed cell size and wrapping, on rows 0 and 1.
        /// </summary>
        [Test]
        public void AddDataTest()
        {
            // Runs inside the test runner with the driver it supplies.
            WebTestRunner.RunTest(driver =>
            {
                #region Step 1 Loading Report viewer part

                // Same page and part as AddTextTest.
                HomePage homePage = new HomePage(driver, "14cc8395-5f21-11e8-9bfa-902b34b816c8", "LayoutBasedBikeReportPage");

                // Waits up to five seconds for the portal spinner before the lookup.
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));
                // Sets the single part to Cells so that every check below goes to CellView.
                ReportViewerPart part = homePage.GetComponentByID<ReportViewerPart>("1d6bb721-8e3e-40ee-814a-1ab605bee290");
                part.ReportViewer.ReportViewMode = ReportViewMode.Cells;

                #endregion

                #region Step 2 Asserting report Viewer part load

                // Index 6 is the price cell in this layout's order. On row 0 it reads "13000.0",
                // which is 7 characters, so it fits the "at most 7" length bound checked for row
                // 1. The size check expects SuperSport's cell to be 25 by 70.
                FrameworkUnitTestAssertion.Assert(
                    part.ReportViewer.CellView.IsViewLoaded(),
                    "Fail: LayoutBasedBikeReport does not loaded on the page. "
                );

                #endregion

                #region Step 3 Asserting Bike model value got added

                // Asserting if using Cell View and calling report.HasValueOfDataDisplayed()
                FrameworkUnitTestAssertion.Assert(
                    part.ReportViewer.CellView.HasValueOfDataDisplayed("SuperSport", "0"),
                        "Fail: SuperSport value of added column (i.e. Bike Model) is not displayed on row with id as 0 on LayoutBasedBikeReport"
                );

                #endregion

                #region Step 4 Asserting BikeName value got added

                // Asserting if using Cell View and calling report.HasValueOfDataDisplayed()
                FrameworkUnitTestAssertion.Assert(
                     part.ReportViewer.CellView.HasValueOfDataDisplayed("Yamaha", "1"),
                        "Fail: Yamaha value of added column (i.e. Bike Name)is not displayed on row with id as 1 on LayoutBasedBikeReport"
                );

                #endregion

                #region Step 5 Asserting Bikeprice value got added

                // Asserting if using Cell View and calling report.GetTextOfRowCellByIndex()
                FrameworkUnitTestAssertion.Assert(
                       part.ReportViewer.CellView.GetTextOfRowCellByIndex("0", 6) == "13000.0",
                        "Fail: Text at cell at rowIndex '6' of row with id '0' is not matching, expected '13000.0', but getting '" + part.ReportViewer.CellView.GetTextOfRowCellByIndex("0", 6) + "'."
                    );

                #endregion

                #region Step 6 Asserting Maxlength value got added

                // Asserting if using Cell View and calling report.GetLengthOfTextOfRowCellByIndex()
                FrameworkUnitTestAssertion.Assert(
                        part.ReportViewer.CellView.GetLengthOfTextOfRowCellByIndex("1", 6) <= 7,
                        String.Format("Fail: Length Text at cell at rowIndex '6' of row with id '1' is not matching, expected <=7, but getting '{0}'.", part.ReportViewer.CellView.GetLengthOfTextOfRowCellByIndex("1", 6))
                    );

                #endregion

                #region Step 7 Asserting Size value got added

                // Asserting if using Cell View and calling report.GetCellSize()
                FrameworkUnitTestAssertion.Assert(
                        part.ReportViewer.CellView.GetCellSize("SuperSport", "0").Equals(new Size(25, 70)),
                        string.Format("Fail: Given width is not applied on Data value(SuperSport) of BikeModel of LayoutBasedBikeReport, Expected :'(25,70)' , but Getting :'{0}'", part.ReportViewer.CellView.GetCellSize("SuperSport", "0"))
                    );

                #endregion

                #region Step 8 Asserting Wrap value got added

                // Asserting if using Cell View and calling report.AssertCssOfCellValuesByMatchingText()
                part.ReportViewer.CellView.AssertCssOfCellValuesByMatchingText("Ducati", "white-space", "nowrap", "Fail: Text wrapping is set as 'No Wrap' for Data value(Ducati) of BikeName, then also Text gets wraped.", "0");
                // Data values carry their own wrap settings: Ducati (a name value) is nowrap,
                // while SuperSport (a model value) is normal, both read on row 0.
                part.ReportViewer.CellView.AssertCssOfCellValuesByMatchingText("SuperSport", "white-space", "normal", "Fail: Text wrapping is set as 'Wrap' for Data value(SuperSport) of BikeModel, but Text does not get wrap.", "0");

                #endregion
            });
        }

        /// <summary>
        /// Checks the image element: that the image with the given ID is displayed, and its
        /// rendered height of 50 and width of 100.
        /// </summary>
        [Test]
        public void AddImageTest()
        {
            // Runs inside the test runner with the driver it supplies.
            WebTestRunner.RunTest(driver =>
            {
                #region Step 1 Loading Report viewer part

                // Same page and part as the other element tests.
                HomePage homePage = new HomePage(driver, "14cc8395-5f21-11e8-9bfa-902b34b816c8", "LayoutBasedBikeReportPage");

                // Waits up to five seconds for the portal spinner before the lookup.
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));
                // Sets the part to Cells so that the image is looked for in CellView.
                ReportViewerPart part = homePage.GetComponentByID<ReportViewerPart>("1d6bb721-8e3e-40ee-814a-1ab605bee290");
                part.ReportViewer.ReportViewMode = ReportViewMode.Cells;

                #endregion

                #region Step 2 Asserting report Viewer part load

                // Confirms the cell view loaded before the image is looked for.
                FrameworkUnitTestAssertion.Assert(
                    part.ReportViewer.CellView.IsViewLoaded(),
                    "Fail: LayoutBasedBikeReport does not loaded on the page. "
                );

                #endregion

                #region Step 3 Asserting Image getting displayed 

                // Asserting if using Cell View and calling report.IsCorrectImageDisplayed()
                FrameworkUnitTestAssertion.Assert(
                    part.ReportViewer.CellView.IsCorrectImageDisplayed("019B1A2C1D3F6D2DE57EDAECEAA8EF5A"),
                        "Fail: Correct Image with id:'019B1A2C1D3F6D2DE57EDAECEAA8EF5A' is not displayed on LayoutBasedBikeReport"
                );

                #endregion

                #region Step 4 Asserting Image parameters

                // Asserting if using Cell View and calling report.GetImageSize()
                FrameworkUnitTestAssertion.Assert(
                    part.ReportViewer.CellView.GetImageSize("019B1A2C1D3F6D2DE57EDAECEAA8EF5A").Height == 50,
                        String.Format("Fail: Image is not displayed in given height, Expected height as '50', but Getting '{0}' ", part.ReportViewer.CellView.GetImageSize("019B1A2C1D3F6D2DE57EDAECEAA8EF5A").Height)
                );

                // Width is checked in its own assertion. GetImageSize is called again here and
                // once more for the message, so each check reads the size afresh.
                FrameworkUnitTestAssertion.Assert(
                     part.ReportViewer.CellView.GetImageSize("019B1A2C1D3F6D2DE57EDAECEAA8EF5A").Width == 100,
                       String.Format("Fail: Image is not displayed in given height, Expected width as '100', but Getting '{0}' ", part.ReportViewer.CellView.GetImageSize("019B1A2C1D3F6D2DE57EDAECEAA8EF5A").Width)
                );
                #endregion

            });
        }

        /// <summary>
        /// Checks spacer elements by their pixel height and width on row 0.
        /// </summary>
        [Test]
        public void AddSpacerTest()
        {
            // Runs inside the test runner with the driver it supplies.
            WebTestRunner.RunTest(driver =>
            {
                #region Step 1 Loading Report viewer part

                // Same page and part as the other element tests.
                HomePage homePage = new HomePage(driver, "14cc8395-5f21-11e8-9bfa-902b34b816c8", "LayoutBasedBikeReportPage");

                // Waits up to five seconds for the portal spinner before the lookup.
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));
                // Sets the part to Cells so that the spacers are looked for in CellView.
                ReportViewerPart part = homePage.GetComponentByID<ReportViewerPart>("1d6bb721-8e3e-40ee-814a-1ab605bee290");
                part.ReportViewer.ReportViewMode = ReportViewMode.Cells;

                #endregion

                #region Step 2 Asserting report Viewer part load

                // The message names a different report from the page opened above, but the check
                // is on this part's cell view.
                FrameworkUnitTestAssertion.Assert(
                        part.ReportViewer.CellView.IsViewLoaded(),
                        "Fail: SimpleLayoutBasedBikeReport does not loaded on the page. "
                    );

                #endregion

                #region Step 3 Asserting Spacer result

                // Asserting if using Cell View and calling report.HasSpacerDisplayedOnRow()
                FrameworkUnitTestAssertion.Assert(
                    part.ReportViewer.CellView.HasSpacerDisplayedOnRow("50px", "50px", "0"),
                        "Fail: Spacer with height as 50px and width as 50px is not displayed on LayoutBasedBikeReport"
                );

                // Second spacer on the same row. The arguments are height first, then width, as
                // strings with px units, so the sizes 30 by 40 and 50 by 50 are told apart by
                // order.
                FrameworkUnitTestAssertion.Assert(
                        part.ReportViewer.CellView.HasSpacerDisplayedOnRow("30px", "40px", "0"),
                        "Fail: Spacer with height as 30px and width as 40px is not displayed on LayoutBasedBikeReport"
                    );

                #endregion
            });
        }

        /// <summary>
        /// Opens a paginated report in cell view and hands the view, the part and its pagination
        /// bar to the shared pagination test.
        /// </summary>
        [Test]
        public void PaginationBarTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                // The page and part are specific to pagination. The spinner wait and mode setting
                // follow the same order as the other tests.
                HomePage homePage = new HomePage(driver, "14cc8395-5f21-11e8-9bfa-902b34b816c8", "PaginationTestPage");
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));
                ReportViewerPart part = homePage.GetComponentByID<ReportViewerPart>("19a35fd7-ec2b-4827-98ce-ea7e3de2bf48");
                part.ReportViewer.ReportViewMode = ReportViewMode.Cells;
                // The cell view is stored once and passed on together with its Pagination member.
                CellsView cellView = part.ReportViewer.CellView;

                // The shared test runs only after the cell view has loaded.
                FrameworkUnitTestAssertion.Assert(
                        cellView.IsViewLoaded(),
                        "Fail: reportViewer with cell view does not loaded on the page. "
                    );

                // The mode is passed explicitly so that the shared routine knows which view it is
                // given.
                CommonReportViewTest.PaginationBarBasicTest(cellView, ReportViewMode.Cells, part, cellView.Pagination);
            });
        }

        /// <summary>
        /// Same hand-off as PaginationBarTest, but for a report with a runtime filter. The header
        /// is reset afterwards even if the shared test fails.
        /// </summary>
        [Test]
        public void PaginationWithRuntimeFilterTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                // Opens the page whose report combines pagination with a runtime filter.
                HomePage homePage = new HomePage(driver, "14cc8395-5f21-11e8-9bfa-902b34b816c8", "PaginationWithRuntimeFilter");
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));
                ReportViewerPart part = homePage.GetComponentByID<ReportViewerPart>("8a9bc8a6-8d91-4764-a3ba-c422cee3819a");
                part.ReportViewer.ReportViewMode = ReportViewMode.Cells;
                // The view and its pagination bar are passed to the shared routine, together with
                // the page model.
                CellsView cellView = part.ReportViewer.CellView;
                ReportHeader reportHeader = part.ReportViewer.ReportHeader;

                // Confirms the cell view loaded before the shared test begins.
                FrameworkUnitTestAssertion.Assert(
                        cellView.IsViewLoaded(),
                        "Fail: reportViewer with cell view does not loaded on the page. "
                    );
                // The shared routine changes the report at runtime, and the finally block resets
                // the header regardless of its outcome.
                try
                {
                    // Unlike PaginationBarTest, the page model is passed as well.
                    CommonReportViewTest.PaginationBarWithRunTimeFilterTest(cellView, ReportViewMode.Cells, part, cellView.Pagination, homePage);
                }
                finally
                {
                    // Resets the header through the part rather than the stored header variable.
                    part.ReportViewer.ReportHeader.CheckReportHeaderDialogAndReset();
                }
            });
        }

        /// <summary>
        /// Checks selection-driven child reports. One parent selects its first row on load and its
        /// child follows each new selection. The other parent selects nothing, so its child shows
        /// no data until a row is picked, after which the child is read as a grid.
        /// </summary>
        [Test]
        public void SelectionBusTest()
        {
            // Runs inside the test runner with the driver it supplies.
            WebTestRunner.RunTest(driver =>
            {
                // Opens the page holding two parent reports and their two children.
                HomePage homePage = new HomePage(driver, "14cc8395-5f21-11e8-9bfa-902b34b816c8", "SelectionBusTestPage");
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));
                // The two parents differ by whether they select their first row on load, and each
                // drives one of the two children.
                ReportViewerPart parentWithSelectFirstRowAsTrue = homePage.GetComponentByID<ReportViewerPart>("b9f2321d-3ec5-45b2-9ede-0ae4bdad19a5");
                ReportViewerPart parentWithSelectFirstRowAsFalse = homePage.GetComponentByID<ReportViewerPart>("68a25418-5821-4a68-b1d4-1d8b4dc02977");
                ReportViewerPart firstChildReport = homePage.GetComponentByID<ReportViewerPart>("0b177adf-b862-4670-9526-18527bd0239b");
                ReportViewerPart secondChildReport = homePage.GetComponentByID<ReportViewerPart>("a273a838-32df-47a7-acfc-a00dcbd15364");
                // The second child gets no mode here. It is set to Grid only after a parent row is
                // selected, because it has no data before that.
                parentWithSelectFirstRowAsTrue.ReportViewer.ReportViewMode = ReportViewMode.Cells;
                parentWithSelectFirstRowAsFalse.ReportViewer.ReportViewMode = ReportViewMode.Cells;
                firstChildReport.ReportViewer.ReportViewMode = ReportViewMode.Cells;

                #region Asserting load

                // Each part's loading is checked, then its view, for both parents and the first
                // child.
                FrameworkUnitTestAssertion.Assert(
                        parentWithSelectFirstRowAsTrue.ReportViewer.IsReportViewerPartLoaded(),
                        "Fail: ParentWithAutoSelectFirstRowAsTrue report viewer does not loaded"
                    );

                // The first parent must show data in the cell view.
                FrameworkUnitTestAssertion.Assert(
                        parentWithSelectFirstRowAsTrue.ReportViewer.CellView.IsViewLoaded(),
                        "Fail: ParentWithAutoSelectFirstRowAsTrue report viewer not loaded with layout based view"
                    );

                // The second parent loads as a part even though no row in it is selected.
                FrameworkUnitTestAssertion.Assert(
                        parentWithSelectFirstRowAsFalse.ReportViewer.IsReportViewerPartLoaded(),
                        "Fail: ParentWithAutoSelectFirstRowAsFalse  report viewer does not loaded"
                    );

                // The message names a grid view, but the check is on CellView, matching the mode
                // set above.
                FrameworkUnitTestAssertion.Assert(
                        parentWithSelectFirstRowAsFalse.ReportViewer.CellView.IsViewLoaded(),
                        "Fail: ParentWithAutoSelectFirstRowAsFalse  report viewer not loaded with grid view"
                    );

                // The first child must load, because its parent has selected a row by the time it
                // is read.
                FrameworkUnitTestAssertion.Assert(
                        firstChildReport.ReportViewer.IsReportViewerPartLoaded(),
                        "Fail: ChildWithAutoSelectFirstRowAsTrue report viewer  does not loaded"
                    );

                // The first child is read through CellView, as set above.
                FrameworkUnitTestAssertion.Assert(
                        firstChildReport.ReportViewer.CellView.IsViewLoaded(),
                        "Fail: ChildWithAutoSelectFirstRowAsTrue report viewer not loaded with layout based view"
                    );

                #endregion

                #region Asserting selection bus for which ChildwithAutoSelectFirstRowAsTrue report viewer shoudl get bind

                //Asserting report load and in LayoutBased view mode
                FrameworkUnitTestAssertion.Assert(
                       parentWithSelectFirstRowAsTrue.ReportViewer.CellView.HasRowSelected("0"),
                       "Fail: First row is not selected by default on ParentWithAutoSelectFirstRowAsTrue report viewer."
                   );

                // Row 0 of the parent is selected on load, and the child shows a single row whose
                // two values are joined by \r\n.
                firstChildReport.ReportViewer.CellView.AssertExpectedRowValues(new string[] { "25\r\nFalse" }
                   , "Fail: Not geting expected rows value on ChildWithAutoSelectFirstRowAsTrue report viewer, when first row is default selected on ParentWithAutoSelectFirstRowAsTrue report viewer."
                   , 2);

                // Selecting row 2 in the parent should change the child's row.
                parentWithSelectFirstRowAsTrue.ReportViewer.CellView.SelectRowById("2");

                // Waits up to three seconds for the new selection, then for the child's spinner,
                // so the child is read after it reloads.
                FrameworkUnitTestAssertion.Assert(
                        parentWithSelectFirstRowAsTrue.ReportViewer.CellView.HasRowSelectedWithWait("2", TimeSpan.FromSeconds(3)),
                        "Fail: Expected third row does not selected"
                    );

                // Without this wait the child could still show the row from the previous
                // selection.
                firstChildReport.ReportViewer.WaitUntilSpinnerGone();

                // With row 2 selected, the child shows a different pair of values. The trailing
                // argument here is larger than in the first check.
                firstChildReport.ReportViewer.CellView.AssertExpectedRowValues(new string[] { "30\r\nTrue" }
                   , "Fail : Row value does not matched on firstChildReport"
                   , 5);

                // A third selection, on row 4, gives a third child value.
                parentWithSelectFirstRowAsTrue.ReportViewer.CellView.SelectRowById("4");

                // Waits up to three seconds for row 4 to be selected.
                FrameworkUnitTestAssertion.Assert(
                        parentWithSelectFirstRowAsTrue.ReportViewer.CellView.HasRowSelectedWithWait("4", TimeSpan.FromSeconds(3)),
                        "Fail: Expected fifth row does not selected"
                    );

                // Waits for the child to reload after the selection.
                firstChildReport.ReportViewer.WaitUntilSpinnerGone();

                // This check passes the largest trailing argument of the three.
                firstChildReport.ReportViewer.CellView.AssertExpectedRowValues(new string[] { "27\r\nFalse" }
                  , "Fail : Row value does not matched on firstChildReport"
                  , 60);

                #endregion

                #region Asserting selection bus for which ChildwithAutoSelectFirstRowAsFalse report viewer shoudl get bind

                //Asserting report not in loaded grid view mode
                FrameworkUnitTestAssertion.Assert(
                     !parentWithSelectFirstRowAsFalse.ReportViewer.CellView.HasRowSelected("0"),
                     "Fail: On ParentWithAutoSelectFirstRowAsFalse  report viewer first row is selected, expected no row to be selected by default ."
                 );

                // With nothing selected in its parent, the second child must show no data.
                // IsDataLoaded(5) has to return false.
                FrameworkUnitTestAssertion.Assert(
                     !secondChildReport.ReportViewer.IsDataLoaded(5),
                     "Fail: Expected no report data to be displayed on ChildWithAutoSelectFirstRowAsFalse report viewer, when no row is selected on ParentWithAutoSelectFirstRowAsFalse  report viewer."
                 );

                // Selecting row 1 in the second parent is what gives its child data.
                parentWithSelectFirstRowAsFalse.ReportViewer.CellView.SelectRowById("1");

                // Waits up to three seconds for the selection to register.
                FrameworkUnitTestAssertion.Assert(
                        parentWithSelectFirstRowAsFalse.ReportViewer.CellView.HasRowSelectedWithWait("1", TimeSpan.FromSeconds(3)),
                        "Fail: Expected second row does not selected"
                    );

                // Waits for the child's spinner, then checks that the part loaded.
                secondChildReport.ReportViewer.WaitUntilSpinnerGone();

                // The second child must now load, after its parent has a selected row.
                FrameworkUnitTestAssertion.Assert(
                        secondChildReport.ReportViewer.IsReportViewerPartLoaded(),
                        "Fail: Report does not loaded"
                    );

                // Only now is the second child read as a grid, after it has data.
                secondChildReport.ReportViewer.ReportViewMode = ReportViewMode.Grid;

                // Confirms the grid view loaded before its columns are read.
                FrameworkUnitTestAssertion.Assert(
                        secondChildReport.ReportViewer.GridView.IsViewLoaded(),
                        "Fail: Report not loaded with grid view"
                    );

                // Five expected names for the filtered child rows. The last value repeats an
                // earlier one, so the list is matched by position, not as a set of distinct names.
                String[] firstNameColumn =
                    {
                        "Meera",
                        "Rohan",
                        "Kiran",
                        "Nikhil",
                        "Kiran"
                    };

                // Compares the First Name column against the five names, with a trailing count of
                // 5 and a final false flag passed through to the grid helper.
                secondChildReport.ReportViewer.GridView.AssertColumnValues("First Name", 0, firstNameColumn, "Fail : 'First Name' column values does not matched",5 , false);


                #endregion
            });
        }

        /// <summary>
        /// Starts a flow that sets up invalid data, opens a cell-view report over it and checks
        /// that it still loads. It then runs the shared invalid-data checks and, in a finally
        /// block, starts a second flow.
        /// </summary>
        [Test]
        public void BasicTestWithInvalidData()
        {
            // Runs inside the test runner with the driver it supplies.
            WebTestRunner.RunTest(driver =>
            {
                //Date DB op:31-Mar hence updated to cover the desired scenario.
                FlowEngine.Start("e437dfbd-4f0b-11e9-9c74-902b34b3f4ae");

                // The flow started just above runs before this page opens, so the report loads the
                // data that flow prepared. A different flow ID is started in the finally block
                // below.
                HomePage homePage = new HomePage(driver, "14cc8395-5f21-11e8-9bfa-902b34b816c8", "CellViewWithInvalidData");
                // Waits up to five seconds for the portal spinner before the lookup.
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));
                ReportViewerPart part = homePage.GetComponentByID<ReportViewerPart>("8ddbe2d4-c669-419f-b069-bb4052945d4e");

                // The mode is set to Cells, then the report's spinner is awaited before any
                // loading checks.
                part.ReportViewer.ReportViewMode = ReportViewMode.Cells;

                part.ReportViewer.WaitUntilSpinnerGone();

                // The part must load despite the invalid values in its data.
                FrameworkUnitTestAssertion.Assert(
                    part.ReportViewer.IsReportViewerPartLoaded(),
                    "Report viewer with invalid data on the report not loaded"
                    );

                // The cell view must come up on the invalid data.
                FrameworkUnitTestAssertion.Assert(
                         part.ReportViewer.CellView.IsViewLoaded(),
                       "Report Viewer not loaded with Layout Based View"
                    );

                // IsDataLoaded(5) must see rows despite the invalid values.
                FrameworkUnitTestAssertion.Assert(
                    part.ReportViewer.IsDataLoaded(5),
                    "Fail: Report data is not loaded when it has invalid data"
                    );

                // The view is taken once and passed to the shared routine along with the driver.
                CellsView cellView = (part.ReportViewer.CellView);

                //Basic test with Cells page
                try
                {
                    // The shared checks for invalid data run inside try, so the flow in finally
                    // starts even if they fail.
                    CommonReportViewTest.BasicTestWithInvalidData(cellView, ReportViewMode.Cells, part, driver);
                }
                finally
                {
                    // Starts the second flow whether or not the shared checks passed.
                    FlowEngine.Start("1f1dd011-4fc3-11e9-9c74-902b34b3f4ae");
                }
            });

        }

    }
}
