/*
 * Browser tests for report viewer parts on portal pages, each run through WebTestRunner, which
 * supplies a driver. Each test opens a page by folder ID and page name, waits for the portal
 * spinner, finds report viewer parts by component ID, and then asserts on their header, views and
 * data. The first test drives one part through search, view switching, reset and grouping in the
 * right-side header. It also checks that a second part hides its search box in every view, and a
 * finally block resets the first part. The other tests check custom no-data messages across views,
 * the header title, and how the Allow Line Breaks setting changes grid cell text.
 */
using System;
using NUnit.Framework;
using OpenQA.Selenium.Remote;
using JaltaTec.UnitTests.Web.PageModels.Report;
using JaltaTec.UnitTests.Web.PageModels.Tests.Report;
using TorveNor.Utilities.FrameworkUnitTests;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.ReportViewer
{
    [TestFixture]
    public partial class ReportViewerTest : BaseUnitTest
    {
        /// <summary>
        /// Exercises the right-side header on two parts of the same page. The first part runs a
        /// search, a reset, grouping and a view-by-view search box check, while the second is only
        /// switched through views to confirm its search box stays hidden. The row counts trace the
        /// flow: 11 rows unfiltered, 1 after searching "PagingReport", and 11 again after reset.
        /// </summary>
        [Test]
        public void RightSideHeaderToolbarTest()
        {
            // This test only checks the visibility on right side header, Quick Functional Test covers the detailed functional test on right side of grid view layout.
            string folderID = "a2f90638-e183-11e7-b04a-902b34bb47a3";
            // The folder ID and page name together select the page HomePage opens, and both
            // component IDs below are looked up on that one page.
            string pageName = "ReportHeaderAsRightSide";
            WebTestRunner.RunTest((driver) =>
            {
                // HomePage wraps the driver handed in by WebTestRunner, so every page model
                // created in this lambda works against the same browser session.
                HomePage homePage = new HomePage(driver, folderID, pageName);
                // Waiting for the portal spinner before looking up components lets the page render
                // its parts first, with five seconds as the wait limit.
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));
                ReportViewerPart reportViewerPart = homePage.GetComponentByID<ReportViewerPart>("a7dd91a2-57d7-4040-bf30-1e44c2410fc5");
                // This second part is the one whose search box is expected to be hidden. Apart
                // from the header flag set below, it is used only in the hidden-search checks at
                // the end of the try block.
                ReportViewerPart reportViewerPartShowSearchFalse = homePage.GetComponentByID<ReportViewerPart>("833e35cc-91ae-4ed6-914e-a8be2a38d97d");

                // Waiting for the viewer spinner before setting the mode and asserting avoids
                // reading the grid while the report is still loading.
                reportViewerPart.ReportViewer.WaitUntilSpinnerGone();
                reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                // IsRightSideHeader is set on both parts before any header call on either of them,
                // so each part's header model expects the right-side layout.
                reportViewerPart.ReportViewer.ReportHeader.IsRightSideHeader = true;
                reportViewerPartShowSearchFalse.ReportViewer.ReportHeader.IsRightSideHeader = true;
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsViewLoaded(), "Fail : Report viewer not loaded with GridView");
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.ReportHeader.IsRightSideHeaderOptionsDisplayed(), "Fail: RVSP: Report header is not displayed at right side, even when 'Show Header As Toolbar' is kept as No on report viewer.");

                // The try block holds every step that changes report settings, so the finally
                // block can restore the first part even when an assertion fails partway through.
                try
                {
                    // The expected count of 11 is the unfiltered baseline that the reset step
                    // returns to later. The actual count in the message is read when string.Format
                    // builds it, which happens before Assert runs.
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.MatchDataRowsCountWithWait(11, TimeSpan.FromSeconds(10)),
                            string.Format("Fail: RVSP: Data row count does not match on the Grid view. Expected: '11' and Actual: '{0}'.",
                            reportViewerPart.ReportViewer.GridView.GetDataRowsCount()));

                    // Performing Search
                    reportViewerPart.ReportViewer.ReportHeader.SearchAndSubmit("PagingReport");
                    // The search reloads the data, so the spinner wait comes before the row count
                    // check that expects the result to narrow from 11 rows to 1.
                    reportViewerPart.ReportViewer.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.MatchDataRowsCountWithWait(1, TimeSpan.FromSeconds(10)),
                        string.Format("Fail: RVSP: Data row count does not match on the grid view when searching with valid values. Expected: '1' and Actual: '{0}'.",
                        reportViewerPart.ReportViewer.GridView.GetDataRowsCount()));

                    //Check on Text List View
                    reportViewerPart.ReportViewer.ReportHeader.LoadView(ReportViewMode.Text);
                    // After LoadView switches the view through the header and the spinner clears,
                    // ReportViewMode is set to the same view so the page model matches what the
                    // browser shows. This load, wait and set sequence repeats for every view
                    // change below.
                    reportViewerPart.ReportViewer.WaitUntilSpinnerGone();
                    reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Text;
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.TextView.IsViewLoaded(), "Fail: Report not loaded with the text list view.");
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.IsDataLoaded(5), "Fail: Report data is not loaded on text list view");
                    // The expected count is still 1 because the search made on the grid stays in
                    // effect after switching to the text view.
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.TextView.NumberOfRowsWithWait(1),
                        string.Format("Fail: On Text List view report row data count does not match after search. Expected row count: 1, but getting {0} ",
                        reportViewerPart.ReportViewer.TextView.NumberOfRows));

                    //Availability of Search Box, group, reset options of below views for Default report header and Right Side Header                        
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.ReportHeader.IsGroupOptionDisplayed(), "Fail: Group option is not displayed on text view for report header at rightside");
                    // The reset option is asserted as enabled while the search is active, right
                    // before it is used to clear that search.
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.ReportHeader.IsResetSettingEnabled(), "Fail: Reset setting option is not enabled after performing search");

                    // Reset reloads the report, and the wait lets the text view show the full row
                    // set before the count is checked.
                    reportViewerPart.ReportViewer.ReportHeader.Reset();
                    reportViewerPart.ReportViewer.WaitUntilSpinnerGone();

                    // Expecting 11 again, the same count the grid showed before searching,
                    // confirms that the reset removed the search filter.
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.TextView.NumberOfRowsWithWait(11),
                       string.Format("Fail: On Text List view report row data count does not match after search after executing reset action. Expected row count: 11, but getting {0} ",
                       reportViewerPart.ReportViewer.TextView.NumberOfRows));

                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.ReportHeader.IsGroupOptionDisplayed(), "Fail: Groups option is not displayed on the report header on text list view");
                    // The group dropdown must be opened before the layer check and the field
                    // selection, since both act on the opened layer.
                    reportViewerPart.ReportViewer.ReportHeader.ClickOnGroupOptionDropdownArrow();
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.ReportHeader.IsLayerDisplayed(), "Fail: Layer is not displayed after click on dropdown arrow button of Groups option. ");
                    // The selected group-by field is read back and compared as an exact string
                    // with the field name that was just chosen.
                    reportViewerPart.ReportViewer.ReportHeader.SelectGroupByField("Entity Type Short Name");
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.ReportHeader.GetSelectedGroupByField() == "Entity Type Short Name",
                        "Fail: Selected group by field value does not matched. Expected is 'Entity Type Short Name' and actual is '" +
                        reportViewerPart.ReportViewer.ReportHeader.GetSelectedGroupByField() + "'.");

                    // Four group headers are expected once the 11 rows are grouped by the chosen
                    // field. TotalGroupHeaders is called a second time for the message, and that
                    // call also runs before the assertion.
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.TextView.TotalGroupHeaders().Length == 4, string.Format("Fail: Grouping header count does not match. Expected Length is: '4' , Actual Length is: {0}", reportViewerPart.ReportViewer.TextView.TotalGroupHeaders().Length));

                    // From here the first part is taken through the Text, Blurb, Cells, Calendar,
                    // Matrix, Tiles and Columns views, and its search box must be visible in each
                    // one.
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.ReportHeader.IsSearchBoxDisplayed(), "Fail : Search Box is not displayed on the Text List View");
                    // Blurb is the view the failure messages call Rich Text.
                    reportViewerPart.ReportViewer.ReportHeader.LoadView(ReportViewMode.Blurb);
                    reportViewerPart.ReportViewer.WaitUntilSpinnerGone();
                    reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Blurb;
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.ReportHeader.IsSearchBoxDisplayed(), "Fail : Search Box is not displayed on the Rich Text View");
                    // Cells is the view the failure messages call Layout Based.
                    reportViewerPart.ReportViewer.ReportHeader.LoadView(ReportViewMode.Cells);
                    reportViewerPart.ReportViewer.WaitUntilSpinnerGone();
                    reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Cells;
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.ReportHeader.IsSearchBoxDisplayed(), "Fail : Search Box is not displayed on the Layout Based View");
                    // The calendar view is checked only for the search box; its data is not
                    // inspected.
                    reportViewerPart.ReportViewer.ReportHeader.LoadView(ReportViewMode.Calendar);
                    reportViewerPart.ReportViewer.WaitUntilSpinnerGone();
                    reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Calendar;
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.ReportHeader.IsSearchBoxDisplayed(), "Fail : Search Box is not displayed on the Calendar View");
                    // Each view change waits for the viewer spinner before the search box is
                    // checked, because the header may not be ready while the report reloads.
                    reportViewerPart.ReportViewer.ReportHeader.LoadView(ReportViewMode.Matrix);
                    reportViewerPart.ReportViewer.WaitUntilSpinnerGone();
                    reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Matrix;
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.ReportHeader.IsSearchBoxDisplayed(), "Fail : Search Box is not displayed on the Matrix View");
                    reportViewerPart.ReportViewer.ReportHeader.LoadView(ReportViewMode.Tiles);
                    reportViewerPart.ReportViewer.WaitUntilSpinnerGone();
                    reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Tiles;
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.ReportHeader.IsSearchBoxDisplayed(), "Fail : Search Box is not displayed on the Tiles View");
                    // Columns is the last view for the first part; the checks then move to the
                    // part with the hidden search box.
                    reportViewerPart.ReportViewer.ReportHeader.LoadView(ReportViewMode.Columns);
                    reportViewerPart.ReportViewer.WaitUntilSpinnerGone();
                    reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Columns;
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.ReportHeader.IsSearchBoxDisplayed(), "Fail : Search Box is not displayed on the Columns View");

                    // Availability of Search Box, group, reset options of below views for Search Box Hide
                    reportViewerPartShowSearchFalse.ReportViewer.ReportHeader.LoadView(ReportViewMode.Tiles);
                    // The second part follows the same load, wait and set sequence, but it visits
                    // the views in a different order, starting from Tiles.
                    reportViewerPartShowSearchFalse.ReportViewer.WaitUntilSpinnerGone();
                    reportViewerPartShowSearchFalse.ReportViewer.ReportViewMode = ReportViewMode.Tiles;
                    // Each view of the second part is first confirmed as loaded through its own
                    // view model, so a missing search box is not mistaken for a view that failed
                    // to load.
                    FrameworkUnitTestAssertion.Assert(reportViewerPartShowSearchFalse.ReportViewer.TilesView.IsViewLoaded(), "Fail : Report viewer not loaded with Tiles view");
                    // This assertion is negated: it passes only when the search box is absent,
                    // which is the expected state for this part in all seven views.
                    FrameworkUnitTestAssertion.Assert(!reportViewerPartShowSearchFalse.ReportViewer.ReportHeader.IsSearchBoxDisplayed(), "Fail : Search Box is displayed on the Tiles View when show search is set to false");
                    reportViewerPartShowSearchFalse.ReportViewer.ReportHeader.LoadView(ReportViewMode.Matrix);
                    reportViewerPartShowSearchFalse.ReportViewer.WaitUntilSpinnerGone();
                    reportViewerPartShowSearchFalse.ReportViewer.ReportViewMode = ReportViewMode.Matrix;
                    // The matrix check reads MatrixView, so the ReportViewMode set just above has
                    // to name the matrix view.
                    FrameworkUnitTestAssertion.Assert(reportViewerPartShowSearchFalse.ReportViewer.MatrixView.IsViewLoaded(), "Fail : Report viewer not loaded with Matrix view");
                    FrameworkUnitTestAssertion.Assert(!reportViewerPartShowSearchFalse.ReportViewer.ReportHeader.IsSearchBoxDisplayed(), "Fail : Search Box is displayed on the Matrix View when show search is set to false");
                    reportViewerPartShowSearchFalse.ReportViewer.ReportHeader.LoadView(ReportViewMode.Calendar);
                    reportViewerPartShowSearchFalse.ReportViewer.WaitUntilSpinnerGone();
                    reportViewerPartShowSearchFalse.ReportViewer.ReportViewMode = ReportViewMode.Calendar;
                    // The same pairing holds here, with a load check followed by a negated search
                    // box check, this time for the calendar view.
                    FrameworkUnitTestAssertion.Assert(reportViewerPartShowSearchFalse.ReportViewer.CalendarView.IsViewLoaded(), "Fail : Report viewer not loaded with Calendar view");
                    FrameworkUnitTestAssertion.Assert(!reportViewerPartShowSearchFalse.ReportViewer.ReportHeader.IsSearchBoxDisplayed(), "Fail : Search Box is displayed on the Calendar View when show search is set to false");
                    reportViewerPartShowSearchFalse.ReportViewer.ReportHeader.LoadView(ReportViewMode.Blurb);
                    reportViewerPartShowSearchFalse.ReportViewer.WaitUntilSpinnerGone();
                    reportViewerPartShowSearchFalse.ReportViewer.ReportViewMode = ReportViewMode.Blurb;
                    // BlurbView is the view model for the Blurb mode that was just loaded.
                    FrameworkUnitTestAssertion.Assert(reportViewerPartShowSearchFalse.ReportViewer.BlurbView.IsViewLoaded(), "Fail : Report viewer not loaded with RichText view");
                    FrameworkUnitTestAssertion.Assert(!reportViewerPartShowSearchFalse.ReportViewer.ReportHeader.IsSearchBoxDisplayed(), "Fail : Search Box is displayed on the RichText View when show search is set to false");
                    reportViewerPartShowSearchFalse.ReportViewer.ReportHeader.LoadView(ReportViewMode.Text);
                    reportViewerPartShowSearchFalse.ReportViewer.WaitUntilSpinnerGone();
                    reportViewerPartShowSearchFalse.ReportViewer.ReportViewMode = ReportViewMode.Text;
                    // The text view of this part is loaded here without any search, unlike the
                    // first part's text view.
                    FrameworkUnitTestAssertion.Assert(reportViewerPartShowSearchFalse.ReportViewer.TextView.IsViewLoaded(), "Fail : Report viewer not loaded with TextList view");
                    FrameworkUnitTestAssertion.Assert(!reportViewerPartShowSearchFalse.ReportViewer.ReportHeader.IsSearchBoxDisplayed(), "Fail : Search Box is displayed on the TextList View when show search is set to false");
                    reportViewerPartShowSearchFalse.ReportViewer.ReportHeader.LoadView(ReportViewMode.Cells);
                    reportViewerPartShowSearchFalse.ReportViewer.WaitUntilSpinnerGone();
                    reportViewerPartShowSearchFalse.ReportViewer.ReportViewMode = ReportViewMode.Cells;
                    // CellView is the view model that matches the Cells mode.
                    FrameworkUnitTestAssertion.Assert(reportViewerPartShowSearchFalse.ReportViewer.CellView.IsViewLoaded(), "Fail : Report viewer not loaded with LayoutBased view");
                    FrameworkUnitTestAssertion.Assert(!reportViewerPartShowSearchFalse.ReportViewer.ReportHeader.IsSearchBoxDisplayed(), "Fail : Search Box is displayed on the LayoutBased View when show search is set to false");
                    reportViewerPartShowSearchFalse.ReportViewer.ReportHeader.LoadView(ReportViewMode.Columns);
                    reportViewerPartShowSearchFalse.ReportViewer.WaitUntilSpinnerGone();
                    reportViewerPartShowSearchFalse.ReportViewer.ReportViewMode = ReportViewMode.Columns;
                    // Columns ends the hidden-search checks. The second part is left in this view,
                    // and the finally block below resets only the first part.
                    FrameworkUnitTestAssertion.Assert(reportViewerPartShowSearchFalse.ReportViewer.ColumnsView.IsViewLoaded(), "Fail : Report viewer not loaded with Column view");
                    FrameworkUnitTestAssertion.Assert(!reportViewerPartShowSearchFalse.ReportViewer.ReportHeader.IsSearchBoxDisplayed(), "Fail : Search Box is displayed on the Column View when show search is set to false");
                }
                finally
                {
                    // Runs whether the try block passed or threw. ResetReport and then the
                    // header's CheckReportHeaderDialogAndReset act on the first part, whose
                    // search, grouping and view were changed above.
                    CommonReportViewTest.ResetReport(reportViewerPart.ReportViewer);
                    reportViewerPart.ReportViewer.ReportHeader.CheckReportHeaderDialogAndReset();
                }
            });
        }

        /// <summary>
        /// Checks four parts on one page, each in a different view: Grid, Matrix, Hierarchical and
        /// Cells. The first three must show a no-data message with the expected text, while the
        /// fourth is only checked to load.
        /// </summary>
        [Test]
        public void TestCustomNoDataMessage()
        {
            string folderID = "a2f90638-e183-11e7-b04a-902b34bb47a3";
            string pageName = "TestCustomNoDataMessage";

            WebTestRunner.RunTest((driver) =>
            {
                HomePage homePage = new HomePage(driver, folderID, pageName);
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));

                // reportViewMode is only a label for failure messages. It is reassigned before
                // each part so that every message names the view being checked.
                string reportViewMode = "Grid View";
                // Each view has its own part with its own component ID, so the parts are looked up
                // one at a time just before their checks.
                ReportViewerPart reportGridPart = homePage.GetComponentByID<ReportViewerPart>("9168be12-bead-4571-afb6-16875b0b083b");
                reportGridPart.ReportViewer.WaitUntilSpinnerGone();
                reportGridPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                FrameworkUnitTestAssertion.Assert(reportGridPart.ReportViewer.IsReportViewerPartLoaded(), "Report Viewer part not loaded on the page");
                // The load assertions come before the no-data checks, so a failure here points to
                // loading rather than to the message.
                FrameworkUnitTestAssertion.Assert(reportGridPart.ReportViewer.GridView.IsViewLoaded(), "Fail : Report viewer not loaded with " + reportViewMode);
                FrameworkUnitTestAssertion.Assert(reportGridPart.ReportViewer.GridView.HasNoDataWithWait(10),
                    "Fail: No data Message is not displayed when no data is displayed on the " + reportViewMode);

                // Checking for the clip of No data message if exceeds 500 characters.
                string longText = "Decisions operates on modern browser technologies that are capable of HTML5 and CSS3. Decisions does not have browser specific considerations, but we only " +
                        "certify the Designer Studio against IE and Chrome due to their prevalence in the business community. Decisions operates on modern browser technologies that are capable " +
                        "of HTML and CSS. Decisions does not have browser specifics considerations, but we only certify the Designer Studio against IE and Chrome due to their prevalence in the business";
                // The full long text is passed as the expected message. GetNoDataMessage is read
                // for the failure text while the message string is being concatenated, which
                // happens before the match runs.
                FrameworkUnitTestAssertion.Assert(reportGridPart.ReportViewer.GridView.MatchNoDataMessageWithWait(longText, 10), "Fail: Provided custom 'No Data Message' with character" +
                        " more than 500 on the report viewer " + reportViewMode + " does not clipped. Expected: '" + longText + "' and actual: '" + reportGridPart.ReportViewer.GridView.GetNoDataMessage() + "'.");

                // Checking for the No Data Message on the Matrix View
                reportViewMode = "Matrix View";
                ReportViewerPart reportMatrixPart = homePage.GetComponentByID<ReportViewerPart>("1e374e88-0089-4bcf-b179-58ab28c1e449");
                reportMatrixPart.ReportViewer.WaitUntilSpinnerGone();
                // The mode is set only after the spinner wait, which is the same order used for
                // the grid part above.
                reportMatrixPart.ReportViewer.ReportViewMode = ReportViewMode.Matrix;
                FrameworkUnitTestAssertion.Assert(reportMatrixPart.ReportViewer.IsReportViewerPartLoaded(), "Report Viewer part not loaded on the page");
                FrameworkUnitTestAssertion.Assert(reportMatrixPart.ReportViewer.MatrixView.IsViewLoaded(), "Fail : Report viewer not loaded with " + reportViewMode);
                FrameworkUnitTestAssertion.Assert(reportMatrixPart.ReportViewer.MatrixView.HasNoDataWithWait(10),
                    "Fail: No data Message is not displayed when no data is displayed on the " + reportViewMode);
                // The matrix and hierarchical parts are both expected to show the short message
                // "No data", matched with the same ten-unit wait as the grid check.
                FrameworkUnitTestAssertion.Assert(reportMatrixPart.ReportViewer.MatrixView.MatchNoDataMessageWithWait("No data", 10), "Fail: Provided custom 'No Data Message' on the report viewer " + reportViewMode + " does not match. Expected: 'No data' and actual: '" + reportMatrixPart.ReportViewer.MatrixView.GetNoDataMessage() + "'.");

                // Checking for the No Data Message on the Hierarchial View
                reportViewMode = "Hierarchical View";
                ReportViewerPart reportHierarchyPart = homePage.GetComponentByID<ReportViewerPart>("227b9318-3641-476b-b049-58afd3feb171");
                reportHierarchyPart.ReportViewer.WaitUntilSpinnerGone();
                // The Hierarchical mode is used only in this test, where it routes the checks
                // through HierarchicalView.
                reportHierarchyPart.ReportViewer.ReportViewMode = ReportViewMode.Hierarchical;
                FrameworkUnitTestAssertion.Assert(reportHierarchyPart.ReportViewer.IsReportViewerPartLoaded(), "Report Viewer part not loaded on the page");
                FrameworkUnitTestAssertion.Assert(reportHierarchyPart.ReportViewer.HierarchicalView.IsViewLoaded(), "Fail : Report viewer not loaded with " + reportViewMode);
                FrameworkUnitTestAssertion.Assert(reportHierarchyPart.ReportViewer.HierarchicalView.HasNoDataWithWait(10),
                    "Fail: No data Message is not displayed when no data is displayed on the " + reportViewMode);
                FrameworkUnitTestAssertion.Assert(reportHierarchyPart.ReportViewer.HierarchicalView.MatchNoDataMessageWithWait("No data", 10), "Fail: Provided custom 'No Data Message' on the report viewer " + reportViewMode + " does not match. Expected: 'No data' and actual: '" + reportHierarchyPart.ReportViewer.HierarchicalView.GetNoDataMessage() + "'.");

                // Checking the Layout Based View
                reportViewMode = "Layout Based View";
                ReportViewerPart reportCellPart = homePage.GetComponentByID<ReportViewerPart>("76ba0145-a477-4adc-9e17-551d167b9976");
                reportCellPart.ReportViewer.WaitUntilSpinnerGone();
                // Cells is the layout-based view, and the label above is the name used in its
                // failure message.
                reportCellPart.ReportViewer.ReportViewMode = ReportViewMode.Cells;
                FrameworkUnitTestAssertion.Assert(reportCellPart.ReportViewer.IsReportViewerPartLoaded(), "Report Viewer part not loaded on the page");
                // For the layout-based part only loading is asserted; it has no no-data message
                // check.
                FrameworkUnitTestAssertion.Assert(reportCellPart.ReportViewer.CellView.IsViewLoaded(), "Fail : Report viewer not loaded with " + reportViewMode);
            });
        }

        /// <summary>
        /// Reads the header title of one grid part and requires it to equal the expected title
        /// exactly, since string == in C# is an ordinal, case-sensitive comparison.
        /// </summary>
        [Test]
        public void ReportViewerTitlesTest()
        {
            string folderID = "a2f90638-e183-11e7-b04a-902b34bb47a3";
            string pageName = "ReportListenerTest";
            WebTestRunner.RunTest((driver) =>
            {
                HomePage homePage = new HomePage(driver, folderID, pageName);
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));
                ReportViewerPart reportViewerPart = homePage.GetComponentByID<ReportViewerPart>("eae85308-3783-4350-a811-4cecede5375a");

                reportViewerPart.ReportViewer.WaitUntilSpinnerGone();
                reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                // The title is read once, after the spinner wait and mode set, so the failure
                // message reports the same value that was compared.
                string actualTitle = reportViewerPart.ReportViewer.ReportHeader.ReportHeaderTitle;
                string expectedTitle = "Sender Report";
                FrameworkUnitTestAssertion.Assert(actualTitle == expectedTitle, "Fail : RVSP : Report viewer title not matching. Expected is '" + expectedTitle + "' and actual is '" + actualTitle + "'");
            });
        }

        /// <summary>
        /// Compares the Description column of two grid parts on one page. The part whose failure
        /// message names the false setting must show each text on one line. The other part must
        /// show the same text with CR LF line breaks.
        /// </summary>
        [Test]
        public void AllowLineBreaksPropertyTest()
        {
            WebTestRunner.RunTest((driver) =>
            {
                HomePage homePage = new HomePage(driver, "a2f90638-e183-11e7-b04a-902b34bb47a3",
                    "AllowLineBreaksTestPage");
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));

                ReportViewerPart reportViewerWithAllowLinesBreaks =
                  homePage.GetComponentByID<ReportViewerPart>("a15cc98a-1c66-413a-a3ea-146f8f059fb0");
                // Each part's mode is set to Grid right after its lookup, and the IsViewLoaded
                // assertions below confirm that both grids loaded.
                reportViewerWithAllowLinesBreaks.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                ReportViewerPart reportViewerWithDontAllowLinesBreaks =
                    homePage.GetComponentByID<ReportViewerPart>("2079a2e8-4f1a-4cee-8170-ca756e1b2cc7");
                reportViewerWithDontAllowLinesBreaks.ReportViewer.ReportViewMode = ReportViewMode.Grid;

                FrameworkUnitTestAssertion.Assert(reportViewerWithAllowLinesBreaks.ReportViewer.GridView.IsViewLoaded(),
                    "Fail: reportViewerWithAllowLinesBreaks is not loaded with default grid view.");
                FrameworkUnitTestAssertion.Assert(reportViewerWithDontAllowLinesBreaks.ReportViewer.GridView.IsViewLoaded(),
                    "Fail: reportViewerWithDontAllowLinesBreaks is not loaded with default grid view.");

                // These are the single-line expectations, where spaces sit at the points where the
                // other part breaks the line.
                var values = new string[]
                {
                    "Example Headquarters 100 Sample Street Springfield, ST 00000",
                    "To force line breaks in a text, use the br element."
                };
                // The 2 passed here matches the two entries in values. modifiedValue: true is
                // passed to both column checks.
                reportViewerWithDontAllowLinesBreaks.ReportViewer.GridView.AssertColumnValues("Description", 2,values,
                    "Fail: Not getting expected values under 'Description' column when 'Allow Line Breaks' property is set to false.", modifiedValue: true);

                // These are the same texts with "\r\n" in place of spaces at the break points. For
                // example, the second entry splits into five lines, from "To force" through
                // "element.".
                values = new string[]
                {
                    "Example Headquarters\r\n100 Sample Street\r\nSpringfield, ST 00000",
                    "To force\r\nline breaks\r\nin a text,\r\nuse the br\r\nelement."
                };
                // Because values was reassigned just above, the line-broken texts are checked only
                // against the part whose failure message names the true setting.
                reportViewerWithAllowLinesBreaks.ReportViewer.GridView.AssertColumnValues("Description", 2, values,
                    "Fail: Not getting expected values under 'Description' column when 'Allow Line Breaks' property is set to true.", modifiedValue: true);


            });
        }
    }
}
