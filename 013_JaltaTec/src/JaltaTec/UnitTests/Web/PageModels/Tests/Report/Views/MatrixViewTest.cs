/*
 * Runs browser tests against the matrix view of report viewer parts, with one test method for each
 * matrix feature. Each test passes a lambda to WebTestRunner.RunTest, which supplies a Selenium
 * driver. The lambda opens a HomePage for a page name under a folder or template id, waits for a
 * spinner, fetches ReportViewerPart objects by component id, and sets ReportViewMode before
 * reading MatrixView or GridView. Every check goes through FrameworkUnitTestAssertion.Assert with
 * a message that names the expectation. Tests that change server data or viewer configuration use
 * try/finally, so a cleanup flow or reset runs even after a failed assertion.
 */
using System;
using System.Linq;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.Report;
using JaltaTec.UnitTests.Web.PageModels.Report.Views;
using TorveNor.Design.Flow;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium.Remote;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Report.Views
{
    /// <summary>
    /// Tags the fixture with three framework unit-test categories, so it can be selected with other
    /// page-control and report-viewer tests. Every test but
    /// FieldDimensionSortingTestOnDifferentTypes opens its page through FOLDERID, so each page name
    /// used below must exist under that folder with the component ids each test looks up.
    /// </summary>
    [FrameworkUnitTestCategory("Page Controls", "Page Reports", "Report Viewer")]
    [TestFixture]
    public class MatrixViewTest : BaseUnitTest //IMPORTANT: The FolderId here must be the module included in the settings for this to work.
    {
        /// <summary>
        /// Folder id passed to HomePage by twelve of the thirteen tests.
        /// FieldDimensionSortingTestOnDifferentTypes builds its HomePage from its own template id
        /// instead. If this value changes, every other test opens pages from a different folder,
        /// and those pages must carry the same page names and component ids.
        /// </summary>
        const string FOLDERID = "55ee77c9-4f9f-11e8-9bf2-902b34b816c8";

        /// <summary>
        /// Loads four reports on one page and checks their view modes and their row and column size
        /// modes. It then switches a grid report to Matrix at run time through the header, checks
        /// that report's dimension labels and total cells, and collapses one horizontal and one
        /// vertical parent cell. The steps share page state, so later checks on the switched report
        /// depend on the earlier header-driven switch having completed.
        /// </summary>
        [Test]
        public void BasicTest()
        {
            // DrillDownTest opens this same page name, and its single component id is the first
            // one fetched here.
            string pageName = "BasicTestPage";
            // RunTest receives the whole test body as a lambda and supplies the driver. Every
            // step, the assertions included, runs inside it, so an assertion failure ends the
            // lambda at that point.
            WebTestRunner.RunTest((driver) => {
                // HomePage is bound to the driver, the folder and this page name. Every component
                // below is looked up through it, so all four parts come from this one page.
                HomePage homePage = new HomePage(driver, FOLDERID, pageName);

                //Wait for the portal spinner to go away
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));

                // Four report viewer parts are fetched by component id. The variable names record
                // which report each id is expected to hold, and every check below relies on that
                // pairing: swapping two ids would send each expectation to the wrong report.
                ReportViewerPart viewerPartWithdefaultMatrixViewReport = homePage.GetComponentByID<ReportViewerPart>("c6794345-3eff-4e21-b318-d02a2d715680");
                ReportViewerPart viewerPartWithdefaultDataViewReport = homePage.GetComponentByID<ReportViewerPart>("1bd1d149-9d91-472a-bf87-42e406c1baba");
                ReportViewerPart viewerPartWithdesignerSettingReport = homePage.GetComponentByID<ReportViewerPart>("1d995203-9556-4ccb-b545-e5d8e244a16e");
                ReportViewerPart viewerPartWithIntersectionReport = homePage.GetComponentByID<ReportViewerPart>("1c99765e-c2c1-4d62-9799-4992c2477860");

                // ReportViewMode is set on each part before any MatrixView or GridView member is
                // read. Three parts get Matrix and one gets Grid, the mode each report is expected
                // to open in.
                viewerPartWithdefaultMatrixViewReport.ReportViewer.ReportViewMode = ReportViewMode.Matrix;

                // This is the report that is switched to Matrix through the header further down.
                // It starts in Grid, so its first load check reads GridView instead of MatrixView.
                viewerPartWithdefaultDataViewReport.ReportViewer.ReportViewMode = ReportViewMode.Grid;

                viewerPartWithdesignerSettingReport.ReportViewer.ReportViewMode = ReportViewMode.Matrix;

                viewerPartWithIntersectionReport.ReportViewer.ReportViewMode = ReportViewMode.Matrix;

                // The load checks come first, so a report that failed to render stops the test
                // here rather than inside the size-mode and cell checks that follow.
                FrameworkUnitTestAssertion.Assert(viewerPartWithdefaultMatrixViewReport.ReportViewer.MatrixView.IsViewLoaded(), $"Fail: defaultMatrixViewReport does not loaded on the page. ");
                FrameworkUnitTestAssertion.Assert(viewerPartWithdefaultDataViewReport.ReportViewer.GridView.IsViewLoaded(), $"Fail: defaultDataViewReport does not loaded on the page. ");
                FrameworkUnitTestAssertion.Assert(viewerPartWithdesignerSettingReport.ReportViewer.MatrixView.IsViewLoaded(), $"Fail: designerSettingViewReport does not loaded on the page. ");
                FrameworkUnitTestAssertion.Assert(viewerPartWithIntersectionReport.ReportViewer.MatrixView.IsViewLoaded(), $"Fail: IntersectionReport does not loaded on the page. ");

                // Reads back the mode of the first part, which was set to Matrix above, and
                // reports the value it finds if the two differ.
                FrameworkUnitTestAssertion.Assert(viewerPartWithdefaultMatrixViewReport.ReportViewer.ReportViewMode == ReportViewMode.Matrix,
                        $"Fail: Expected default view is not loaded. Expecting default view as 'Matrix', but getting '{viewerPartWithdefaultMatrixViewReport.ReportViewer.ReportViewMode}' ");

                // The header of a matrix view is expected to show no selection icon. The same
                // negated check is repeated for the grid report after its run-time switch to
                // Matrix.
                FrameworkUnitTestAssertion.Assert(!viewerPartWithdefaultMatrixViewReport.ReportViewer.ReportHeader.IsSelectionIconPresent(),
                        $"Fail: Selection Icon is displayed on Matrix View");

                // MatchRowOrColumnSizeMode takes an axis name and a mode name, and its string
                // result is compared with the name of a SizeMode member, so the second argument
                // and the enum member must name the same mode. Example: ("row", "AutoSize") must
                // return "AutoSize", the text of SizeMode.AutoSize. The failure message calls the
                // method again to show what it returned.
                FrameworkUnitTestAssertion.Assert(viewerPartWithdefaultMatrixViewReport.ReportViewer.MatrixView.MatchRowOrColumnSizeMode("row", "AutoSize") == SizeMode.AutoSize.ToString(),
                        $"Fail: Given Row Size Mode is not matching on defaultMatrixViewReport, expected 'AutoSize' but Getting '{viewerPartWithdefaultMatrixViewReport.ReportViewer.MatrixView.MatchRowOrColumnSizeMode("row", "AutoSize")}' ");
                FrameworkUnitTestAssertion.Assert(viewerPartWithdefaultMatrixViewReport.ReportViewer.MatrixView.MatchRowOrColumnSizeMode("column", "AutoSize") == SizeMode.AutoSize.ToString(),
                        $"Fail: Given Column Size Mode is not matching on defaultMatrixViewReport, expected 'AutoSize' but Getting '{viewerPartWithdefaultMatrixViewReport.ReportViewer.MatrixView.MatchRowOrColumnSizeMode("column", "AutoSize")}' ");

                // The designer-setting report has a different mode on each axis, Value on rows and
                // Stretch on columns, so the two axes are checked with separate calls.
                FrameworkUnitTestAssertion.Assert(viewerPartWithdesignerSettingReport.ReportViewer.MatrixView.MatchRowOrColumnSizeMode("row", "Value") == SizeMode.Value.ToString(),
                       $"Fail: Given Row Size Mode is not matching on designerSettingReport, expected 'Value' but Getting '{viewerPartWithdesignerSettingReport.ReportViewer.MatrixView.MatchRowOrColumnSizeMode("row", "Value")}' ");

                FrameworkUnitTestAssertion.Assert(viewerPartWithdesignerSettingReport.ReportViewer.MatrixView.MatchRowOrColumnSizeMode("column", "Stretch") == SizeMode.Stretch.ToString(),
                        $"Fail: Given Column Size Mode is not matching on designerSettingReport, expected 'Stretch' but Getting '{viewerPartWithdesignerSettingReport.ReportViewer.MatrixView.MatchRowOrColumnSizeMode("column", "Stretch")}");

                // The intersection report is expected at Minimum on both axes, checked once per
                // axis.
                FrameworkUnitTestAssertion.Assert(viewerPartWithIntersectionReport.ReportViewer.MatrixView.MatchRowOrColumnSizeMode("row", "Minimum") == SizeMode.Minimum.ToString(),
                        $"Fail: Given Row Size Mode is not matching on IntersectionReport, expected 'Minimum' but Getting '{viewerPartWithIntersectionReport.ReportViewer.MatrixView.MatchRowOrColumnSizeMode("row", "Minimum")}' ");

                FrameworkUnitTestAssertion.Assert(viewerPartWithIntersectionReport.ReportViewer.MatrixView.MatchRowOrColumnSizeMode("column", "Minimum") == SizeMode.Minimum.ToString(),
                        $"Fail: Given Column Size Mode is not matching on IntersectionReport, expected 'Minimum' but Getting '{viewerPartWithIntersectionReport.ReportViewer.MatrixView.MatchRowOrColumnSizeMode("Column", "Minimum")}' ");

                //Change view at ruin time : Grid To Matrix
                viewerPartWithdefaultDataViewReport.ReportViewer.ReportHeader.ClickOnConfigurationIcon();
                // Chooses the Matrix view from the header menu that the configuration-icon click
                // just above opened. This is a run-time switch of a report that loaded in Grid.
                viewerPartWithdefaultDataViewReport.ReportViewer.ReportHeader.LoadView(ReportViewMode.Matrix);
                // Clicks the configuration icon a second time after the choice. SearchTest uses
                // the same open, choose and click sequence, with a portal spinner wait before the
                // closing click.
                viewerPartWithdefaultDataViewReport.ReportViewer.ReportHeader.ClickOnConfigurationIcon();
                // Sets the page-model mode to the view just chosen in the header before MatrixView
                // is read, in the same order used for the initial setup at the top of the test.
                viewerPartWithdefaultDataViewReport.ReportViewer.ReportViewMode = ReportViewMode.Matrix;
                // Both checks repeat the initial-load checks, a loaded matrix and no selection
                // icon, for a view reached at run time instead of at page load.
                FrameworkUnitTestAssertion.Assert(viewerPartWithdefaultDataViewReport.ReportViewer.MatrixView.IsViewLoaded(), $"Fail: defaultDataViewReport as matrix view is not loaded , after Changing mode at runtime. ");
                FrameworkUnitTestAssertion.Assert(!viewerPartWithdefaultDataViewReport.ReportViewer.ReportHeader.IsSelectionIconPresent(), $"Fail: Selection Icon is displayed on Matrix View, after Switching to Matrix View at run time");


                // Expected level-0 labels on each axis in display order, each list ending with its
                // Total entry. The arrays are passed whole with level 0 to the horizontal and
                // vertical matching methods.
                string[] listOfDimensionsOnHorizontalPanelAtZeroLevel = { "Moss", "Kerr", "Reed", "Muir", "Total" };//On horizontal Dimensions At level -0
                string[] listOfDimensionsOnverticalPanelAtZeroLevel = { "Marta", "Simon", "Adrian", "Aaron", "Total" };//On vernical Dimensions At level -0


                // Both dimension checks, and the cell and size-mode checks after them, read the
                // report that was switched at run time, so they depend on that switch having
                // completed.
                FrameworkUnitTestAssertion.Assert(viewerPartWithdefaultDataViewReport.ReportViewer.MatrixView.HasHorizontalDimensionValuesMatched(listOfDimensionsOnHorizontalPanelAtZeroLevel, 0),
                    $"Fail: Expected horizontal dimension name on level 0 is not matching on defaultDataViewReport. ");

                FrameworkUnitTestAssertion.Assert(viewerPartWithdefaultDataViewReport.ReportViewer.MatrixView.HasVerticalDimensionValuesMatched(listOfDimensionsOnverticalPanelAtZeroLevel, 0),
                $"Fail: Expected vertical dimension name on level 0 is not matching on defaultDataViewReport. ");

                // GetCellValue takes a row index and then a column index, going by the failure
                // messages. (1,4) lies in the Total column, (12,2) lies in the Total row, and
                // (12,4) is where the two meet, expected to read 5.
                FrameworkUnitTestAssertion.Assert(viewerPartWithdefaultDataViewReport.ReportViewer.MatrixView.GetCellValue(1, 4) == "1",
                    "Fail: Expected value for Total Column of intersecting cells of newFirstAgingDimensionReport at (1,4)  as '1', but getting '" + viewerPartWithdefaultDataViewReport.ReportViewer.MatrixView.GetCellValue(1, 4) + "'");

                FrameworkUnitTestAssertion.Assert(viewerPartWithdefaultDataViewReport.ReportViewer.MatrixView.GetCellValue(12, 2) == "2",
                    "Fail: Expected value for Total Row of intersecting cells of newFirstAgingDimensionReport at (12,2)  as '2', but getting '" + viewerPartWithdefaultDataViewReport.ReportViewer.MatrixView.GetCellValue(12, 2) + "'");

                FrameworkUnitTestAssertion.Assert(viewerPartWithdefaultDataViewReport.ReportViewer.MatrixView.GetCellValue(12, 4) == "5",
                    "Fail: Expected value for Total Row and column of intersecting cells of newFirstAgingDimensionReport at (12,4)  as '5', but getting '" + viewerPartWithdefaultDataViewReport.ReportViewer.MatrixView.GetCellValue(12, 4) + "'");

                // Size modes of the switched report, Value on columns and AutoSize on rows, are
                // read after the switch, so they reflect the matrix settings and not the grid it
                // loaded in.
                FrameworkUnitTestAssertion.Assert(viewerPartWithdefaultDataViewReport.ReportViewer.MatrixView.MatchRowOrColumnSizeMode("column", "Value") == SizeMode.Value.ToString(),
                        $"Fail: Given Column Size Mode is not matching on defaultDataViewReport, expected 'Value' but Getting '{viewerPartWithdefaultDataViewReport.ReportViewer.MatrixView.MatchRowOrColumnSizeMode("column", "Value")}' ");
                FrameworkUnitTestAssertion.Assert(viewerPartWithdefaultDataViewReport.ReportViewer.MatrixView.MatchRowOrColumnSizeMode("row", "AutoSize") == SizeMode.AutoSize.ToString(),
                        $"Fail: Given Row Size Mode is not matching on defaultDataViewReport, expected 'AutoSize' but Getting '{viewerPartWithdefaultDataViewReport.ReportViewer.MatrixView.MatchRowOrColumnSizeMode("row", "AutoSize")}' ");

                // The named arguments give the level and the parent cell text, and the two
                // trailing strings name the sibling entry and the value expected with it. The
                // check runs before any click, so the sibling must be visible as the report loads.
                FrameworkUnitTestAssertion.Assert(viewerPartWithdefaultMatrixViewReport.ReportViewer.MatrixView.HasSiblingOfHorizontalDimensionVisible(level: 0, position: "Moss", "less", "1"),
                    $"less value of 'Age' dimension on Horizontal dimension is not visible on report load ");

                // The parent cell was expanded at load, so this click on its expand/collapse icon
                // collapses it. The next check then expects the same call with the same arguments
                // to return false.
                viewerPartWithdefaultMatrixViewReport.ReportViewer.MatrixView.ClickOnExpandCollapseIconFromHorizontalCell(level: 0, position: "Moss");

                FrameworkUnitTestAssertion.Assert(!viewerPartWithdefaultMatrixViewReport.ReportViewer.MatrixView.HasSiblingOfHorizontalDimensionVisible(level: 0, position: "Moss", "less", "1"),
                    $"less value of 'Age' dimension on Horizontal dimension is still visible on report load, even after clicking on expandCollapse icon, to collapse it.");

                // Vertical counterpart of the sibling check, on the designer-setting report: a
                // named child under a level-0 parent must be visible before that parent's icon is
                // clicked.
                FrameworkUnitTestAssertion.Assert(viewerPartWithdesignerSettingReport.ReportViewer.MatrixView.HasChildOfVerticalDimensionVisible(level: 0, position: "Muir", "Aaron", "1"),
                    $"'Aaron' dimensionValue on vertical dimension is not visible on report load ");

                // Collapses that vertical parent, so the negated visibility check below must then
                // hold.
                viewerPartWithdesignerSettingReport.ReportViewer.MatrixView.ClickOnExpandCollapseIconFromVerticalCell(level: 0, position: "Muir");

                FrameworkUnitTestAssertion.Assert(!viewerPartWithdesignerSettingReport.ReportViewer.MatrixView.HasChildOfVerticalDimensionVisible(level: 0, position: "Muir", "Aaron", "1"),
                    $"'Aaron' dimensionValue on vertical dimension is  still visible on report load, even after clicking on expandCollapse icon, to collapse it.");
            });
        }

        /// <summary>
        /// Opens drill-down dialogs from data cells of the default-matrix report and checks the
        /// grid in each dialog: its column names, a no-data case, and filtering on the Age column.
        /// Each dialog is closed before the next cell click. The third opening repeats the second
        /// cell click and first checks the state the reopened dialog shows before any new filter is
        /// entered.
        /// </summary>
        [Test]
        public void DrillDownTest()
        {
            // Same page as BasicTest, using the first of its component ids.
            string pageName = "BasicTestPage";
            // Each test builds its own HomePage inside its own RunTest call, so no page state is
            // shared between tests through fields.
            WebTestRunner.RunTest((driver) =>
            {
                // The spinner wait below allows ten seconds, twice the five used by most other
                // tests in this class.
                HomePage homePage = new HomePage(driver, FOLDERID, pageName);

                //Wait for the portal spinner to go away
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(10));

                ReportViewerPart viewerPartWithdefaultMatrixViewReport = homePage.GetComponentByID<ReportViewerPart>("c6794345-3eff-4e21-b318-d02a2d715680");
                // The mode is set to Matrix before ClickOnDataCell, which is reached through
                // MatrixView.
                viewerPartWithdefaultMatrixViewReport.ReportViewer.ReportViewMode = ReportViewMode.Matrix;

                //Doing drilldown by double clicking on data-Cell when 'Show Intersection As Button' property does set to false
                viewerPartWithdefaultMatrixViewReport.ReportViewer.MatrixView.ClickOnDataCell(level: 0, position: 0);

                // The expected dialog title joins the intersected values with " x ", then " > "
                // and the nested value, then " data". The title changes with the clicked cell, as
                // the second dialog's title does for the level-1 cell.
                DrillReportDialog drillDowndialog = new DrillReportDialog(homePage, $"Marta x Moss > less data");

                // The dialog holds its own report viewer part, set to Grid so GridView can be
                // read. This is done again after every reopening, because each DrillReportDialog
                // object is new.
                drillDowndialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;

                // Five expected column names in order. The same array is reused for the second
                // dialog, and totalVisibleColumnCountInGridView is passed as 5.
                string[] expectedColumnNames = { "First Name", "Last Name", "Age", "Date Of Birth", "Height" };
                drillDowndialog.ReportViewerPart.GridView.AssertExpectedColumnNames(expectedColumnNames, "Fail: DrillDown : Grid view don't have expected column name in expected sequence", totalVisibleColumnCountInGridView: 5);

                // The first clicked cell holds the value 0, so its drill-down grid is expected to
                // show the no-data message. HasNoDataWithWait receives 5 as its wait argument.
                FrameworkUnitTestAssertion.Assert(drillDowndialog.ReportViewerPart.GridView.HasNoDataWithWait(5), $"Fail : DrillDown : No data Message is not displayed when click on cell which have value as '0'");

                // The dialog is closed before the next cell click, and the variable is then
                // reassigned to a new DrillReportDialog for that click.
                drillDowndialog.Close();

                //Doing drilldown on cell which have no data and is clicked second time too.
                viewerPartWithdefaultMatrixViewReport.ReportViewer.MatrixView.ClickOnDataCell(level: 1, position: 0);

                // Level 1, position 0 is the next cell. Its title ends with the other nested
                // value, and its grid holds a row whose Age column, passed as index 2, reads 25.
                drillDowndialog = new DrillReportDialog(homePage, $"Marta x Moss > perfect age data");

                drillDowndialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;

                drillDowndialog.ReportViewerPart.GridView.AssertExpectedColumnNames(expectedColumnNames, "Fail: DrillDown : Grid view don't have expected column name in expected sequence", totalVisibleColumnCountInGridView: 5);

                // The trailing 2 and true are passed through to AssertColumnValues unchanged. The
                // same argument pattern is used for each later Age check in this test.
                drillDowndialog.ReportViewerPart.GridView.AssertColumnValues("Age", 2, new string[] { "25" }, "Fail: DrillDown : value inside Age column not matched to expected value.", 2, true);

                // Going by the expectations, filtering matches by containment on the Age text. "3"
                // and "12" leave no rows for an age of 25, while "2" here and "5" in the third
                // dialog keep it. Example: "25" contains "2" and "5" but contains neither "3" nor
                // "12".
                drillDowndialog.ReportViewerPart.GridView.DoColumnFiltering("Age", "3");

                // "3" does not occur in "25", so the only row is filtered out and the no-data
                // message must appear within the wait of 5.
                FrameworkUnitTestAssertion.Assert(drillDowndialog.ReportViewerPart.GridView.HasNoDataWithWait(5), $"Fail : DrillDown : No data Message is not displayed when filtering Age column with wrong value");

                // Typing "2" after "3" brings the row back. The expectation therefore shows that
                // each DoColumnFiltering call replaces the previous filter text instead of adding
                // to it.
                drillDowndialog.ReportViewerPart.GridView.DoColumnFiltering("Age", "2");

                drillDowndialog.ReportViewerPart.GridView.AssertColumnValues("Age", 2, new string[] { "25" }, "Fail: DrillDown : value inside Age column not matched to expected value, after filtering with correct value.", 2, true);

                // "12" does not occur in "25", so this dialog is left with its Age filter hiding
                // every row.
                drillDowndialog.ReportViewerPart.GridView.DoColumnFiltering("Age", "12");

                FrameworkUnitTestAssertion.Assert(drillDowndialog.ReportViewerPart.GridView.HasNoDataWithWait(5), $"Fail : DrillDown : No data Message is not displayed when filtering Age column with wrong value");

                // Closed while that filter is still applied; the third opening below starts from
                // this point.
                drillDowndialog.Close();

                //Doing drilldown on cell which have no data and is clicked second time too and filtering should not effected by previous setting.

                viewerPartWithdefaultMatrixViewReport.ReportViewer.MatrixView.ClickOnDataCell(level: 1, position: 0);
                // Reopens the same level-1 cell as the second dialog, with the same expected
                // title.
                drillDowndialog = new DrillReportDialog(homePage, $"Marta x Moss > perfect age data");

                // The new dialog object needs its own mode setting before GridView can be read.
                drillDowndialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;

                // Checked before any filter is typed in this dialog. The grid is expected to show
                // no data on reopening, the state the previous dialog was closed in.
                FrameworkUnitTestAssertion.Assert(drillDowndialog.ReportViewerPart.GridView.HasNoDataWithWait(5), $"Fail : DrillDown : No data Message is not displayed when filtering Age column with wrong value and closing drill-down and opening again.");

                // A new filter of "5" replaces whatever filter is active, and "25" contains "5",
                // so the row is expected back.
                drillDowndialog.ReportViewerPart.GridView.DoColumnFiltering("Age", "5");
                // Same Age check and trailing arguments as before, now after the dialog was closed
                // and reopened.
                drillDowndialog.ReportViewerPart.GridView.AssertColumnValues("Age", 2, new string[] { "25" }, "Fail: DrillDown : value inside Age column not matched to expected value, after filtering with correct value after closing the dialog.", 2, true);

                // Closes the last dialog so the page is left without an open drill-down when the
                // lambda returns.
                drillDowndialog.Close();
            });
        }

        /// <summary>
        /// Checks intersection data on three matrix reports. Two reports show intersection data and
        /// one does not. It also compares the size of an intersection cell with the header cells,
        /// counts the intersecting columns, and reads the template text before and the template
        /// summary after the cell switch icons are clicked.
        /// </summary>
        [Test]
        public void IntersectionTest()
        {
            // A separate page from BasicTest, holding the three component ids fetched below.
            string pageName = "IntersectionTestPage";
            WebTestRunner.RunTest((driver) =>
            {
                // All three parts are looked up through this page object, so they all come from
                // one page.
                HomePage homePage = new HomePage(driver, FOLDERID, pageName);

                //Wait for the portal spinner to go away
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));

                //Reports
                ReportViewerPart viewerPartWithIntersectionReport = homePage.GetComponentByID<ReportViewerPart>("a5691afd-258c-43cd-b2af-a040c72c6e54");
                // The limited-item report is also the one whose cell sizes are measured further
                // down.
                ReportViewerPart viewerPartWithintersectionReportWithLimitedItem = homePage.GetComponentByID<ReportViewerPart>("ae102ecf-808e-4740-be9e-6380e600d965");
                ReportViewerPart viewerPartWithintersectionReportOnStringDataSource = homePage.GetComponentByID<ReportViewerPart>("a3ac681a-c33b-4ede-9dfc-441e233a8cb4");

                // All three parts are set to Matrix, because every check that follows reads
                // MatrixView.
                viewerPartWithIntersectionReport.ReportViewer.ReportViewMode = ReportViewMode.Matrix;
                viewerPartWithintersectionReportWithLimitedItem.ReportViewer.ReportViewMode = ReportViewMode.Matrix;
                viewerPartWithintersectionReportOnStringDataSource.ReportViewer.ReportViewMode = ReportViewMode.Matrix;

                // HasIntersectionDataShowing is read as a property. The first two reports must
                // show intersection data, and the string-data-source report must not.
                FrameworkUnitTestAssertion.Assert(viewerPartWithIntersectionReport.ReportViewer.MatrixView.HasIntersectionDataShowing,
                    $"Fail: Intersection data is not showing on intersectionReport, even after making its 'Show Intersection Data' property on report designer as 'true'. ");

                FrameworkUnitTestAssertion.Assert(viewerPartWithintersectionReportWithLimitedItem.ReportViewer.MatrixView.HasIntersectionDataShowing,
                    $"Fail: Intersection data is not showing on intersectionReportWithLimitedItem, even after making its 'Show Intersection Data' property on report designer as 'true'. ");

                // A negated check: the string-data-source report has intersection data switched
                // off, so the flag must be false.
                FrameworkUnitTestAssertion.Assert(!viewerPartWithintersectionReportOnStringDataSource.ReportViewer.MatrixView.HasIntersectionDataShowing,
                    $"Fail: Intersection data is showing on reportWithNoIntersection, even after making its 'Show Intersection Data' property on report designer as 'false'. ");

                //Taking height and width to compare it with Intersection data cell Size.
                int widthOfEatchVerticalCell = viewerPartWithintersectionReportWithLimitedItem.ReportViewer.MatrixView.GetSizeOfVerticalValueCell(level: 0, position: "Marta").Width;
                // Every measurement comes from the limited-item report: the width of a level-0
                // vertical cell, the height of a level-0 horizontal cell, and the size of data
                // cell (0,0), read twice for its height and width.
                int heightOfEatchHorizontalCell = viewerPartWithintersectionReportWithLimitedItem.ReportViewer.MatrixView.GetSizeOfHorizontalValueCell(level: 0, position: "Moss").Height;
                int initialIntersectionCellHeight = viewerPartWithintersectionReportWithLimitedItem.ReportViewer.MatrixView.GetSizeOfDataCell(level: 0, position: 0).Height;
                // The height must match exactly, while the width may differ by one. Example:
                // widths 120 and 121 pass, but 120 and 122 fail, because Math.Abs of the
                // difference must be at most 1.
                int initialIntersectionCellWidth = viewerPartWithintersectionReportWithLimitedItem.ReportViewer.MatrixView.GetSizeOfDataCell(level: 0, position: 0).Width;

                //Comparing height - Initial
                FrameworkUnitTestAssertion.Assert(heightOfEatchHorizontalCell.Equals(initialIntersectionCellHeight),
                    $"Fail : Initial height Of IntersectionData({initialIntersectionCellHeight}) is not matching with height of horizontal cell({heightOfEatchHorizontalCell}). ");

                //Comparing width - Initial - Difference of 1 is acceptable in alignment between intersection cell and other cell.
                FrameworkUnitTestAssertion.Assert(Math.Abs(widthOfEatchVerticalCell - initialIntersectionCellWidth) <= 1,
                    $"Initial Width of IntersectionData({initialIntersectionCellWidth}) is not matching with width of vertical cell({widthOfEatchVerticalCell}).");

                // Intersecting column counts differ by report: 5 on the full intersection report
                // and 2 on the limited-item one. One variable holds both expectations, so its
                // value at each assert is the one set just before it.
                int expectedIntersectingColumns = 5;
                FrameworkUnitTestAssertion.Assert(viewerPartWithIntersectionReport.ReportViewer.MatrixView.GetIntersectingColumnsCount() == expectedIntersectingColumns,
                    $"Fail: Expecting Items on Itersections is not matching on intersectionReport, given as '{expectedIntersectingColumns}' , but getting '{viewerPartWithIntersectionReport.ReportViewer.MatrixView.GetIntersectingColumnsCount()}'");

                // Reassigned to the limited-item report's expected count before its check runs.
                expectedIntersectingColumns = 2;
                FrameworkUnitTestAssertion.Assert(viewerPartWithintersectionReportWithLimitedItem.ReportViewer.MatrixView.GetIntersectingColumnsCount() == expectedIntersectingColumns,
                    $"Fail: Expecting Items on Itersections is not matching on intersectionReportWithLimitedItem, given as '{expectedIntersectingColumns}' ,'{viewerPartWithintersectionReportWithLimitedItem.ReportViewer.MatrixView.GetIntersectingColumnsCount()}'");

                // Template text is compared with each report's own configured text, "Intersection"
                // here and "Intersection Text" below.
                FrameworkUnitTestAssertion.Assert(viewerPartWithIntersectionReport.ReportViewer.MatrixView.HasIntersectionTemplateTextMatching("Intersection"),
                    $"Fail: Intersection Template Text is not matching to expected text on intersectionReport, Expecting : 'Intersection'");

                FrameworkUnitTestAssertion.Assert(viewerPartWithintersectionReportWithLimitedItem.ReportViewer.MatrixView.HasIntersectionTemplateTextMatching("Intersection Text"),
                    $"Fail: Intersection Template Text is not matching to expected text on intersectionReportWithLimitedItem, Expecting : 'Intersection Text'");

                //Below step will enable at run time.
                viewerPartWithIntersectionReport.ReportViewer.MatrixView.ClickOnCellSwitchIconFromHorizontalDimension(0, "Moss", "perfect age");
                // This call passes only the level and the horizontal parent, while the call above
                // adds a third value that names the nested cell. The summary checks below are read
                // after both clicks.
                viewerPartWithintersectionReportWithLimitedItem.ReportViewer.MatrixView.ClickOnCellSwitchIconFromHorizontalDimension(0, "Kerr");

                // Each report has its own expected summary text, checked only after its switch
                // icon has been clicked.
                FrameworkUnitTestAssertion.Assert(viewerPartWithIntersectionReport.ReportViewer.MatrixView.HasIntersectionTemplateSummaryMatching("Summary Test"),
                    $"Fail: Intersection Template summary is not matching to expected summary on intersectionReport, Expecting : 'Summary Test'");

                // The limited-item report's summary check is reached only after the full report's
                // summary check passed, so a failure above hides the state of this one.
                FrameworkUnitTestAssertion.Assert(viewerPartWithintersectionReportWithLimitedItem.ReportViewer.MatrixView.HasIntersectionTemplateSummaryMatching("Intersection Summary"),
                    $"Fail: Intersection Template summary is not matching to expected summary on intersectionReportWithLimitedItem, Expecting : 'Intersection Summary'");
            });
        }

        /// <summary>
        /// Loads five field-dimension reports and confirms each is loaded before any value check.
        /// It then checks a percentage cell format, reading "1 %" in cell (1,1), and where null
        /// values land when the sort places them first or last.
        /// </summary>
        [Test]
        public void FieldDimensionTest()
        {
            // The field-dimension page. Its first component id also appears on pages opened by
            // other tests in this class, and each lookup goes through the HomePage built for that
            // test's page.
            string pageName = "FieldDimensionTestPage";
            WebTestRunner.RunTest((driver) =>
            {
                HomePage homePage = new HomePage(driver, FOLDERID, pageName);

                //Wait for the portal spinner to go away
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));

                //Reports
                ReportViewerPart viewerPartWithFieldDimensionAsHorzontalPercentageFormat = homePage.GetComponentByID<ReportViewerPart>("ad62417a-eac1-4eb5-95cc-06806fa138f9");
                // Each report goes through the same three steps: set Matrix, wait for that
                // viewer's own spinner, then assert the matrix view is loaded. The spinner wait
                // sits between setting the mode and the load check.
                viewerPartWithFieldDimensionAsHorzontalPercentageFormat.ReportViewer.ReportViewMode = ReportViewMode.Matrix;
                viewerPartWithFieldDimensionAsHorzontalPercentageFormat.ReportViewer.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(viewerPartWithFieldDimensionAsHorzontalPercentageFormat.ReportViewer.MatrixView.IsViewLoaded(),
                    $"Fail: Report viewer not loaded with Matrix View");

                ReportViewerPart viewerPartWithFieldDimensionAsVerticalPercentageFormat = homePage.GetComponentByID<ReportViewerPart>("73deab1c-74b5-4ccc-8d80-534331a310d4");
                viewerPartWithFieldDimensionAsVerticalPercentageFormat.ReportViewer.ReportViewMode = ReportViewMode.Matrix;
                viewerPartWithFieldDimensionAsVerticalPercentageFormat.ReportViewer.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(viewerPartWithFieldDimensionAsVerticalPercentageFormat.ReportViewer.MatrixView.IsViewLoaded(),
                    $"Fail: Report viewer not loaded with Matrix View");

                // The two null-sorting reports differ only in where the null entry is expected.
                // Their horizontal level-0 values are compared after all five loads pass.
                ReportViewerPart viewerPartWithFieldDimensionAsNullSortingAtBeginning = homePage.GetComponentByID<ReportViewerPart>("b331f882-cb10-481a-8357-4bb4856e1eb5");
                viewerPartWithFieldDimensionAsNullSortingAtBeginning.ReportViewer.ReportViewMode = ReportViewMode.Matrix;
                viewerPartWithFieldDimensionAsNullSortingAtBeginning.ReportViewer.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(viewerPartWithFieldDimensionAsNullSortingAtBeginning.ReportViewer.MatrixView.IsViewLoaded(),
                    $"Fail: Report viewer not loaded with Matrix View");

                ReportViewerPart viewerPartWithFieldDimensionAsNullSortingAtEnd = homePage.GetComponentByID<ReportViewerPart>("573aada5-0616-480f-963b-48cf9577bfd3");
                viewerPartWithFieldDimensionAsNullSortingAtEnd.ReportViewer.ReportViewMode = ReportViewMode.Matrix;
                viewerPartWithFieldDimensionAsNullSortingAtEnd.ReportViewer.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(viewerPartWithFieldDimensionAsNullSortingAtEnd.ReportViewer.MatrixView.IsViewLoaded(),
                    $"Fail: Report viewer not loaded with Matrix View");

                ReportViewerPart viewerPartWithFieldDimensionAsNullIgnore = homePage.GetComponentByID<ReportViewerPart>("4d5f8387-91a2-48da-a26d-258020666ec6");
                viewerPartWithFieldDimensionAsNullIgnore.ReportViewer.ReportViewMode = ReportViewMode.Matrix;
                viewerPartWithFieldDimensionAsNullIgnore.ReportViewer.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(viewerPartWithFieldDimensionAsNullIgnore.ReportViewer.MatrixView.IsViewLoaded(),
                    $"Fail: Report viewer not loaded with Matrix View");

                //Test Start
                FrameworkUnitTestAssertion.Assert(viewerPartWithFieldDimensionAsNullIgnore.ReportViewer.MatrixView.GetCellValue(1, 1) == "1 %",
                    $"Fail: values in cells are not displayed in percentage format, even after selecting 'percentage' as cell format. " +
                    $"Expected '1 %', but getting'" + viewerPartWithFieldDimensionAsNullIgnore.ReportViewer.MatrixView.GetCellValue(1, 1) + "' .");

                // Null placement by sort option: "Null" comes first on one report's horizontal
                // values and last on the other's, with Male and Female in the same order between.
                FrameworkUnitTestAssertion.Assert(viewerPartWithFieldDimensionAsNullSortingAtBeginning.ReportViewer.MatrixView.HasHorizontalDimensionValuesMatched(new string[] { "Null", "Male", "Female" }, 0)
                , $"Fail: Null field behavior as 'Sort At Beginning' property not working correctly");

                FrameworkUnitTestAssertion.Assert(viewerPartWithFieldDimensionAsNullSortingAtEnd.ReportViewer.MatrixView.HasHorizontalDimensionValuesMatched(new string[] { "Male", "Female", "Null" }, 0)
                , $"Fail: Null field behavior as 'Sort At End' property not working correctly");

                // A second check on the sort-at-beginning report, this time on its vertical axis,
                // where the expected level-0 values are the two non-null entries only.
                FrameworkUnitTestAssertion.Assert(viewerPartWithFieldDimensionAsNullSortingAtBeginning.ReportViewer.MatrixView.HasVerticalDimensionValuesMatched(new string[] { "Male", "Female" }, 0)
                , $"Fail: Null field behavior as 'Ignore' property not working correctly");
            });
        }

        /// <summary>
        /// Checks level-0 order for string, integer, boolean, date-time and decimal dimensions
        /// under ascending, descending, none and custom sorting, using reports from a separate
        /// template. Each report is set to Matrix, waited on and checked as loaded before its order
        /// checks.
        /// </summary>
        [Test]
        public void FieldDimensionSortingTestOnDifferentTypes()
        {
            WebTestRunner.RunTest((driver) =>
            {
                // The only test in the class that opens its page from this template id instead of
                // FOLDERID.
                string templateId = "0bf059d9-1a20-11eb-9cf4-902b34b3f4ae";
                string pageName = "SortingTest";

                HomePage homePage = new HomePage(driver, templateId, pageName);

                // No TimeSpan is passed, so the wait uses the method's default time.
                homePage.WaitForPortalSpinner();

                // Both string-type parts are read through MatrixView below, whatever their
                // variable names say. The first holds the ascending and descending orders, the
                // second the none and custom orders.
                ReportViewerPart matrixviewerPartWithSortingOnStringType = homePage.GetComponentByID<ReportViewerPart>("380d7aad-ba3e-4b9b-9254-a6265f6ff4d0");
                matrixviewerPartWithSortingOnStringType.ReportViewer.ReportViewMode = ReportViewMode.Matrix;
                matrixviewerPartWithSortingOnStringType.ReportViewer.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(matrixviewerPartWithSortingOnStringType.ReportViewer.MatrixView.IsViewLoaded(),
                    $"Fail: Report viewer not loaded with Matrix View");

                ReportViewerPart gridviewerPartWithSortingOnStringType = homePage.GetComponentByID<ReportViewerPart>("f9797642-e388-47d0-9f65-e033c69bad32");
                gridviewerPartWithSortingOnStringType.ReportViewer.ReportViewMode = ReportViewMode.Matrix;
                gridviewerPartWithSortingOnStringType.ReportViewer.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(gridviewerPartWithSortingOnStringType.ReportViewer.MatrixView.IsViewLoaded(),
                    $"Fail: Report viewer not loaded with Matrix View");

                // The ascending and descending expectations are exact reverses of each other over
                // the same four values, one on each axis of the same report.
                FrameworkUnitTestAssertion.Assert(matrixviewerPartWithSortingOnStringType.ReportViewer.MatrixView.HasVerticalDimensionValuesMatched(new string[] { "Aaron", "Adrian", "Marta", "Simon" }, 0),
                    $"Fail: Sorting as Ascending is not correct for String type on right top/horizontal panel.");

                FrameworkUnitTestAssertion.Assert(matrixviewerPartWithSortingOnStringType.ReportViewer.MatrixView.HasHorizontalDimensionValuesMatched(new string[] { "Simon", "Marta", "Adrian", "Aaron" }, 0),
                    $"Fail: Sorting as Descending is not correct for String type on left vertical panel.");

                // The "None" and "Custom" expectations are fixed sequences that match neither
                // sorted order, so an accidental sort would fail them.
                FrameworkUnitTestAssertion.Assert(gridviewerPartWithSortingOnStringType.ReportViewer.MatrixView.HasVerticalDimensionValuesMatched(new string[] { "Marta", "Simon", "Adrian", "Aaron" }, 0),
                    $"Fail: Sorting as None is not correct for String type on right/horizontal panel.");

                FrameworkUnitTestAssertion.Assert(gridviewerPartWithSortingOnStringType.ReportViewer.MatrixView.HasHorizontalDimensionValuesMatched(new string[] { "Simon", "Aaron", "Marta", "Adrian" }, 0),
                    $"Fail: Sorting as Custom is not correct for String type on left panel.");

                // Integer values are compared as their displayed text. All four have two digits,
                // so the numeric ascending order equals the text order here.
                ReportViewerPart firstReportViewerWithSortingOnIntegerType = homePage.GetComponentByID<ReportViewerPart>("b0141cd8-fef8-47a6-ae2a-bf78aafec96b");
                firstReportViewerWithSortingOnIntegerType.ReportViewer.ReportViewMode = ReportViewMode.Matrix;
                firstReportViewerWithSortingOnIntegerType.ReportViewer.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(firstReportViewerWithSortingOnIntegerType.ReportViewer.MatrixView.IsViewLoaded(),
                    $"Fail: Report viewer not loaded with Matrix View");

                ReportViewerPart secondReportViewerWithSortingOnIntegerType = homePage.GetComponentByID<ReportViewerPart>("ee12f93a-dedf-4eaa-8dbe-1c2b75701fb1");
                secondReportViewerWithSortingOnIntegerType.ReportViewer.ReportViewMode = ReportViewMode.Matrix;
                secondReportViewerWithSortingOnIntegerType.ReportViewer.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(secondReportViewerWithSortingOnIntegerType.ReportViewer.MatrixView.IsViewLoaded(),
                    $"Fail: Report viewer not loaded with Matrix View");

                // Example: ascending 22, 25, 27, 30 reversed gives the descending 30, 27, 25, 22
                // expected on the other axis.
                FrameworkUnitTestAssertion.Assert(firstReportViewerWithSortingOnIntegerType.ReportViewer.MatrixView.HasVerticalDimensionValuesMatched(new string[] { "22", "25", "27", "30" }, 0),
                    $"Fail: Sorting as Ascending is not correct for Integer type on right top/horizontal panel.");

                FrameworkUnitTestAssertion.Assert(firstReportViewerWithSortingOnIntegerType.ReportViewer.MatrixView.HasHorizontalDimensionValuesMatched(new string[] { "30", "27", "25", "22" }, 0),
                    $"Fail: Sorting as Descending is not correct for Integer type on left vertical panel.");

                // The none and custom orders for integers are two different fixed sequences of the
                // same four values.
                FrameworkUnitTestAssertion.Assert(secondReportViewerWithSortingOnIntegerType.ReportViewer.MatrixView.HasVerticalDimensionValuesMatched(new string[] { "25", "22", "30", "27" }, 0),
                    $"Fail: Sorting as None is not correct for Integer type on right top/horizontal panel.");

                FrameworkUnitTestAssertion.Assert(secondReportViewerWithSortingOnIntegerType.ReportViewer.MatrixView.HasHorizontalDimensionValuesMatched(new string[] { "27", "22", "30", "25" }, 0),
                    $"Fail: Sorting as Custom is not correct for Integer type on left vertical panel.");

                // Booleans have only two values, so only ascending and descending are checked,
                // with False before True when ascending.
                ReportViewerPart firstReportViewerWithSortingOnBooleanType = homePage.GetComponentByID<ReportViewerPart>("e5e608bd-21f8-4ed2-93b7-82201bb3d14b");
                firstReportViewerWithSortingOnBooleanType.ReportViewer.ReportViewMode = ReportViewMode.Matrix;
                firstReportViewerWithSortingOnBooleanType.ReportViewer.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(firstReportViewerWithSortingOnBooleanType.ReportViewer.MatrixView.IsViewLoaded(),
                    $"Fail: Report viewer not loaded with Matrix View");

                // The expected boolean text is "False" and "True", capitalised as listed.
                FrameworkUnitTestAssertion.Assert(firstReportViewerWithSortingOnBooleanType.ReportViewer.MatrixView.HasVerticalDimensionValuesMatched(new string[] { "False", "True" }, 0),
                    $"Fail: Sorting as Ascending is not correct for Boolean type on right top/horizontal panel.");

                FrameworkUnitTestAssertion.Assert(firstReportViewerWithSortingOnBooleanType.ReportViewer.MatrixView.HasHorizontalDimensionValuesMatched(new string[] { "True", "False" }, 0),
                    $"Fail: Sorting as Descending is not correct for Boolean type on left vertical panel.");

                // Date-time values are expected as year text at level 0, four values per axis,
                // read from two more reports loaded the same way.
                ReportViewerPart firstReportViewerWithSortingOnDateTimeType = homePage.GetComponentByID<ReportViewerPart>("f3729c77-fe05-461f-9da1-7ad51b7c98c0");
                firstReportViewerWithSortingOnDateTimeType.ReportViewer.ReportViewMode = ReportViewMode.Matrix;
                firstReportViewerWithSortingOnDateTimeType.ReportViewer.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(firstReportViewerWithSortingOnDateTimeType.ReportViewer.MatrixView.IsViewLoaded(),
                    $"Fail: Report viewer not loaded with Matrix View");

                ReportViewerPart secondReportViewerWithSortingOnDateTimeType = homePage.GetComponentByID<ReportViewerPart>("66632dd4-449b-4efe-9b86-6c5a85b9ca2f");
                secondReportViewerWithSortingOnDateTimeType.ReportViewer.ReportViewMode = ReportViewMode.Matrix;
                secondReportViewerWithSortingOnDateTimeType.ReportViewer.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(secondReportViewerWithSortingOnDateTimeType.ReportViewer.MatrixView.IsViewLoaded(),
                    $"Fail: Report viewer not loaded with Matrix View");

                // The ascending and descending expectations reverse each other, and the none and
                // custom ones are fixed sequences.
                FrameworkUnitTestAssertion.Assert(firstReportViewerWithSortingOnDateTimeType.ReportViewer.MatrixView.HasVerticalDimensionValuesMatched(new string[] { "1987", "1992", "1995", "2017" }, 0),
                    $"Fail: Sorting as Ascending is not correct for DateTime type on right top/horizontal panel.");

                FrameworkUnitTestAssertion.Assert(firstReportViewerWithSortingOnDateTimeType.ReportViewer.MatrixView.HasHorizontalDimensionValuesMatched(new string[] { "2017", "1995", "1992", "1987" }, 0),
                    $"Fail: Sorting as Descending is not correct for DateTime type on left vertical panel.");

                // The none-order sequence differs from both sorted orders and from the custom
                // order on the other axis.
                FrameworkUnitTestAssertion.Assert(secondReportViewerWithSortingOnDateTimeType.ReportViewer.MatrixView.HasVerticalDimensionValuesMatched(new string[] { "1992", "1995", "2017", "1987" }, 0),
                    $"Fail: Sorting as None is not correct for DateTime type on right top/horizontal panel.");

                FrameworkUnitTestAssertion.Assert(secondReportViewerWithSortingOnDateTimeType.ReportViewer.MatrixView.HasHorizontalDimensionValuesMatched(new string[] { "1995", "2017", "1987", "1992" }, 0),
                    $"Fail: Sorting as Custom is not correct for DateTime type on left vertical panel.");

                // Decimal values are expected with two decimal places, five values per axis.
                // Ascending runs from 5.10 to 6.20, and descending runs the reverse.
                ReportViewerPart firstReportViewerWithSortingOnDecimalType = homePage.GetComponentByID<ReportViewerPart>("3c2d6e81-a3c8-4732-881b-9d4c2fbd4cd0");
                firstReportViewerWithSortingOnDecimalType.ReportViewer.ReportViewMode = ReportViewMode.Matrix;
                firstReportViewerWithSortingOnDecimalType.ReportViewer.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(firstReportViewerWithSortingOnDecimalType.ReportViewer.MatrixView.IsViewLoaded(),
                    $"Fail: Report viewer not loaded with Matrix View");

                ReportViewerPart secondReportViewerWithSortingOnDecimalType = homePage.GetComponentByID<ReportViewerPart>("2d89ec8d-926a-4091-aeb9-ce0a8411a335");
                secondReportViewerWithSortingOnDecimalType.ReportViewer.ReportViewMode = ReportViewMode.Matrix;
                secondReportViewerWithSortingOnDecimalType.ReportViewer.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(secondReportViewerWithSortingOnDecimalType.ReportViewer.MatrixView.IsViewLoaded(),
                    $"Fail: Report viewer not loaded with Matrix View");

                // Two fixed decimal places mean a value of six is expected as "6.00"; text without
                // the trailing zeros would not match.
                FrameworkUnitTestAssertion.Assert(firstReportViewerWithSortingOnDecimalType.ReportViewer.MatrixView.HasVerticalDimensionValuesMatched(new string[] { "5.10", "5.50", "5.80", "6.00", "6.20" }, 0),
                    $"Fail: Sorting as Ascending is not correct for Decimal type on right top/horizontal panel.");

                FrameworkUnitTestAssertion.Assert(firstReportViewerWithSortingOnDecimalType.ReportViewer.MatrixView.HasHorizontalDimensionValuesMatched(new string[] { "6.20", "6.00", "5.80", "5.50", "5.10" }, 0),
                    $"Fail: Sorting as Descending is not correct for Decimal type on left vertical panel.");

                // The none and custom decimal expectations are fixed sequences of the same five
                // values.
                FrameworkUnitTestAssertion.Assert(secondReportViewerWithSortingOnDecimalType.ReportViewer.MatrixView.HasVerticalDimensionValuesMatched(new string[] { "5.50", "6.20", "5.80", "5.10", "6.00" }, 0),
                    $"Fail: Sorting as None is not correct for Decimal type on right top/horizontal panel.");

                FrameworkUnitTestAssertion.Assert(secondReportViewerWithSortingOnDecimalType.ReportViewer.MatrixView.HasHorizontalDimensionValuesMatched(new string[] { "6.00", "5.50", "5.10", "6.20", "5.80" }, 0),
                    $"Fail: Sorting as Custom is not correct for Decimal type on left vertical panel.");
            });
        }

        /// <summary>
        /// Creates test data with a synchronous flow and loads three date-dimension reports. It
        /// checks eight levels of date parts on one horizontal axis, then sorting and null
        /// handling, and always runs a second flow in finally.
        /// </summary>
        [Test]
        public void DateDimensionTest()
        {
            WebTestRunner.RunTest((driver) =>
            {
                // The try opens before the data flow starts, so the closing flow in finally runs
                // even if the start flow or any assertion throws.
                try
                {
                    // The flow is identified by id only; its effects are known here only through
                    // the values the reports are expected to show.
                    string startCreateTestDataFlowId = "e532fe3e-aa1d-11e9-9c93-902b34b3f4ae";
                    // StartSyncFlow is called before the page is opened, so the page loads only
                    // after the call has returned.
                    FlowEngine.StartSyncFlow(startCreateTestDataFlowId);

                    // The page name is set inside the try, after the flow, rather than at the top
                    // of the method as in most tests.
                    string pageName = "DateDimensionTestPage";

                    HomePage homePage = new HomePage(driver, FOLDERID, pageName);

                    //Wait for the portal spinner to go away
                    homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));

                    //Reports
                    ReportViewerPart viewerPartWithSimpleDateDimensionsOnGrid = homePage.GetComponentByID<ReportViewerPart>("ad62417a-eac1-4eb5-95cc-06806fa138f9");
                    // The three reports go through the same mode, spinner and load steps as in the
                    // field-dimension test.
                    viewerPartWithSimpleDateDimensionsOnGrid.ReportViewer.ReportViewMode = ReportViewMode.Matrix;
                    viewerPartWithSimpleDateDimensionsOnGrid.ReportViewer.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(viewerPartWithSimpleDateDimensionsOnGrid.ReportViewer.MatrixView.IsViewLoaded(),
                        $"Fail: Report viewer not loaded with Matrix View");

                    ReportViewerPart viewerPartWithSortingOnDateDimension = homePage.GetComponentByID<ReportViewerPart>("3f6675e9-336b-4a76-8296-900b17883445");
                    viewerPartWithSortingOnDateDimension.ReportViewer.ReportViewMode = ReportViewMode.Matrix;
                    viewerPartWithSortingOnDateDimension.ReportViewer.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(viewerPartWithSortingOnDateDimension.ReportViewer.MatrixView.IsViewLoaded(),
                        $"Fail: Report viewer not loaded with Matrix View");

                    ReportViewerPart viewerPartWithNullFieldBehaviourOnDateDimension = homePage.GetComponentByID<ReportViewerPart>("05718955-273a-4df9-9455-a6ad8d58adc7");
                    viewerPartWithNullFieldBehaviourOnDateDimension.ReportViewer.ReportViewMode = ReportViewMode.Matrix;
                    viewerPartWithNullFieldBehaviourOnDateDimension.ReportViewer.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(viewerPartWithNullFieldBehaviourOnDateDimension.ReportViewer.MatrixView.IsViewLoaded(),
                        $"Fail: Report viewer not loaded with Matrix View");
                    //Test Start

                    //Assert for 'All Dimension' On horizontal panel only available with columns as 'All Dimension2'
                    //Refer MatrixDimensionMatrixGridView looking at matrixReport.columns callee
                    //Location on Dimension pannel:Matrix -> Dimensions Column-> Dimensions -> Columns(as Dimensions)

                    string[] yearAsLevelZero = { "1992", "1995", "2017", "1987" };
                    // The arrays hold four entries each and are checked at levels 0 to 7 in the
                    // order declared: year, month, day of week, day of month, hour, week, week of
                    // month and month with year.
                    string[] monthAsLevelOne = { "January", "November", "December", "March" };
                    string[] dayOfWeekAsLevelTwo = { "Wednesday", "Saturday", "Tuesday", "Tuesday" };
                    // Day-of-month and hour entries start with a space. The strings are passed
                    // exactly as written, so trimming them would change what is compared.
                    string[] dayOfMonthAsLevelThree = { " 1", " 11", " 26", " 17" };
                    string[] HourAsLevelFour = { " 17", " 17", " 17", " 17" };
                    // The week and week-of-month entries have no leading space, unlike the two
                    // arrays above.
                    string[] weekAsLevelFive = { "1", "45", "52", "12" };
                    string[] weekOfMonthAsLevelSix = { "1", "2", "5", "3" };
                    string[] monthAndYearAsLevelSeven = { "Jan 92", "Nov 95", "Dec 17", "Mar 87" };

                    // Each call pairs one array with its level number. The simple report carries
                    // all eight date parts as nested horizontal levels, so a level number off by
                    // one compares the wrong part.
                    FrameworkUnitTestAssertion.Assert(viewerPartWithSimpleDateDimensionsOnGrid.ReportViewer.MatrixView.HasHorizontalDimensionValuesMatched(yearAsLevelZero, 0),
                        $"Fail: 'Year' type horizontal dimension value on simpleDateDimensionReport is not matching at level 0.");

                    FrameworkUnitTestAssertion.Assert(viewerPartWithSimpleDateDimensionsOnGrid.ReportViewer.MatrixView.HasHorizontalDimensionValuesMatched(monthAsLevelOne, 1),
                        $"Fail: 'Month' type horizontal dimension value on simpleDateDimensionReport is not matching at level 1.");

                    FrameworkUnitTestAssertion.Assert(viewerPartWithSimpleDateDimensionsOnGrid.ReportViewer.MatrixView.HasHorizontalDimensionValuesMatched(dayOfWeekAsLevelTwo, 2),
                        $"Fail: 'Day Of Week' type horizontal dimension value on simpleDateDimensionReport is not matching at level 2.");

                    FrameworkUnitTestAssertion.Assert(viewerPartWithSimpleDateDimensionsOnGrid.ReportViewer.MatrixView.HasHorizontalDimensionValuesMatched(dayOfMonthAsLevelThree, 3),
                        $"Fail: 'Day of Month' type horizontal dimension value on simpleDateDimensionReport is not matching at level 3.");

                    FrameworkUnitTestAssertion.Assert(viewerPartWithSimpleDateDimensionsOnGrid.ReportViewer.MatrixView.HasHorizontalDimensionValuesMatched(HourAsLevelFour, 4),
                        $"Fail: 'Hour' type horizontal dimension value on simpleDateDimensionReport is not matching at level 4.");

                    FrameworkUnitTestAssertion.Assert(viewerPartWithSimpleDateDimensionsOnGrid.ReportViewer.MatrixView.HasHorizontalDimensionValuesMatched(weekAsLevelFive, 5),
                        $"Fail: 'Week' type horizontal dimension value on simpleDateDimensionReport is not matching at level 5.");

                    FrameworkUnitTestAssertion.Assert(viewerPartWithSimpleDateDimensionsOnGrid.ReportViewer.MatrixView.HasHorizontalDimensionValuesMatched(weekOfMonthAsLevelSix, 6),
                        $"Fail: 'Week of Month' type horizontal dimension value on simpleDateDimensionReport is not matching at level 6.");

                    // Level 7 combines a short month name with a two-digit year. After this, the
                    // sorting and null checks read the other two reports.
                    FrameworkUnitTestAssertion.Assert(viewerPartWithSimpleDateDimensionsOnGrid.ReportViewer.MatrixView.HasHorizontalDimensionValuesMatched(monthAndYearAsLevelSeven, 7),
                        $"Fail: 'Month And Year' type horizontal dimension value on simpleDateDimensionReport is not matching at level 7.");

                    //For Sorting Behavior on date dimension : Ascending
                    FrameworkUnitTestAssertion.Assert(viewerPartWithSortingOnDateDimension.ReportViewer.MatrixView.HasHorizontalDimensionValuesMatched(new string[] { "1976", "1994", "1999" }, 0),
                     $"Fail: Sorting as Ascending is not correct. Left horizontal dimension value is not in ascending order.");

                    //For Sorting Behavior on date dimension : Descending
                    FrameworkUnitTestAssertion.Assert(viewerPartWithSortingOnDateDimension.ReportViewer.MatrixView.HasVerticalDimensionValuesMatched(new string[] { "1999", "1994", "1976" }, 0),
                    $"Fail: Sorting as Descending is not correct. Right vertical dimension value is not in descending order. ");

                    //for Sorting Behaviour on date dimension : None
                    FrameworkUnitTestAssertion.Assert(viewerPartWithSimpleDateDimensionsOnGrid.ReportViewer.MatrixView.HasHorizontalDimensionValuesMatched(new string[] { "1992", "1995", "2017", "1987" }, 0),
                     $"Fail: Sorting as None is not correct. Left horizontal dimension value is not in correct order. ");

                    //For Null field Behaviour on date dimension : 'Sort At  End'
                    FrameworkUnitTestAssertion.Assert(viewerPartWithNullFieldBehaviourOnDateDimension.ReportViewer.MatrixView.HasHorizontalDimensionValuesMatched(new string[] { "1994", "1999", "1976", "Null" }, 0),
                     $"Fail: Null field behavior as 'Sort At End' property not working correctly");

                    //For Null field Behaviour on date dimension : 'At  Beginning'
                    FrameworkUnitTestAssertion.Assert(viewerPartWithNullFieldBehaviourOnDateDimension.ReportViewer.MatrixView.HasVerticalDimensionValuesMatched(new string[] { "Null Values", "1994", "1999", "1976" }, 0),
                    $"Fail: Null field behavior as 'Sort At Beginning' property not working correctly");

                    //For Null field Behaviour on date dimension : 'Ignore'
                    FrameworkUnitTestAssertion.Assert(viewerPartWithSortingOnDateDimension.ReportViewer.MatrixView.HasVerticalDimensionValuesMatched(new string[] { "1999", "1994", "1976" }, 0),
                    $"Fail: Null field behavior as 'Ignore' property not working correctly");


                }
                finally
                {
                    // The closing flow runs whether or not the checks passed, so the data the
                    // opening flow created does not stay behind after a failure.
                    string endCreateTestDataFlowId = "55b5f649-aa1f-11e9-9c93-902b34b3f4ae";
                    // Uses the same synchronous start call as the opening flow.
                    FlowEngine.StartSyncFlow(endCreateTestDataFlowId);
                }
            });
        }

        /// <summary>
        /// Runs a flow and then checks three aging-dimension reports: bucket labels at level 0, the
        /// count in each bucket row, and a drill-down into one bucket whose rows must match its
        /// count. A different flow runs in finally regardless of the outcome.
        /// </summary>
        [Test]
        public void AgingDimensionTest()
        {
            // The aging page. Two of its component ids also appear on other pages in this class,
            // and each lookup goes through this test's HomePage.
            string pageName = "AgingDimensionTestPage";
            WebTestRunner.RunTest((driver) =>
            {
                try
                {
                    //Creating testdata with flow.
                    string deleteExistingTestDataFlowId = "4ac8991c-4f66-11e8-9c26-902b34b80ee3";
                    // FlowEngine.Start is used here, whereas DateDimensionTest calls
                    // StartSyncFlow. The page is opened right after this call returns.
                    FlowEngine.Start(deleteExistingTestDataFlowId);

                    // The page is opened inside the try, so a failure while loading it still runs
                    // the finally flow.
                    HomePage homePage = new HomePage(driver, FOLDERID, pageName);

                    //Wait for the portal spinner to go away
                    homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));

                    //Reports
                    ReportViewerPart viewerPartWithAgingDimensionAsCalAbsoluteInPastXTwoDays = homePage.GetComponentByID<ReportViewerPart>("f7ffa99d-f5c6-4eda-a80d-f59799566c82");
                    // All three parts are switched to Matrix before any check, without the
                    // per-report spinner wait and load check used in the field-dimension tests.
                    ReportViewerPart viewerPartWithAgingDimensionAsCalAbsolute = homePage.GetComponentByID<ReportViewerPart>("ad62417a-eac1-4eb5-95cc-06806fa138f9");
                    ReportViewerPart viewerPartWithAgingDimensionAsCalAbsoluteInfuture = homePage.GetComponentByID<ReportViewerPart>("13e19761-c623-400c-ba0b-bd1d42d49563");

                    viewerPartWithAgingDimensionAsCalAbsolute.ReportViewer.ReportViewMode = ReportViewMode.Matrix;
                    viewerPartWithAgingDimensionAsCalAbsoluteInfuture.ReportViewer.ReportViewMode = ReportViewMode.Matrix;
                    viewerPartWithAgingDimensionAsCalAbsoluteInPastXTwoDays.ReportViewer.ReportViewMode = ReportViewMode.Matrix;

                    // The bucket labels are time spans before the current time, written as
                    // "-d.hh:mm:ss". The report with buckets six and four days back shows two of
                    // them.
                    string[] valuesOfPastXTwoDays = { "-6.00:00:00", "-4.00:00:00" };
                    FrameworkUnitTestAssertion.Assert(viewerPartWithAgingDimensionAsCalAbsoluteInPastXTwoDays.ReportViewer.MatrixView.HasHorizontalDimensionValuesMatched(valuesOfPastXTwoDays, 0),
                        $"Fail: Horizontal dimensions value is not, displaying as expected on agingDimensionReport, when applying following properties: 'Current Data Time(as end of Day)','In Past 6 Days And 4 Days'");

                    // The two bucket counts, 2 and 3, are read down column 0 in rows 0 and 1.
                    FrameworkUnitTestAssertion.Assert(viewerPartWithAgingDimensionAsCalAbsoluteInPastXTwoDays.ReportViewer.MatrixView.GetCellValue(0, 0) == "2",
                        "Fail: Expected value for '-6.00:00:00' first row as '2', but getting '" + viewerPartWithAgingDimensionAsCalAbsoluteInPastXTwoDays.ReportViewer.MatrixView.GetCellValue(0, 0) + "'");

                    FrameworkUnitTestAssertion.Assert(viewerPartWithAgingDimensionAsCalAbsoluteInPastXTwoDays.ReportViewer.MatrixView.GetCellValue(1, 0) == "3",
                        "Fail: Expected value for '-4.00:00:00' second row as '3', but getting '" + viewerPartWithAgingDimensionAsCalAbsoluteInPastXTwoDays.ReportViewer.MatrixView.GetCellValue(1, 0) + "'");

                    //Drill down on cell-'-4.00:00:00' : at level 0, and position 0-x
                    viewerPartWithAgingDimensionAsCalAbsoluteInPastXTwoDays.ReportViewer.MatrixView.ClickOnDataCell(1, 0);
                    // The clicked cell is row 1, column 0, the "-4.00:00:00" bucket with a count
                    // of 3, so the dialog's grid is checked against three employee names. The
                    // title joins "All Dimension" and the bucket label with " x ".
                    DrillReportDialog drillDowndialog = new DrillReportDialog(homePage, $"All Dimension x -4.00:00:00 data");

                    // The dialog's part is set to Grid so its GridView can be read.
                    drillDowndialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;

                    // The expected column names, in order.
                    string[] expectedColumnNames = { "Employee Name", "Dob", "City" };
                    drillDowndialog.ReportViewerPart.GridView.AssertExpectedColumnNames(expectedColumnNames, "Fail: DrillDown : Grid view don't have expected column name in expected sequence", totalVisibleColumnCountInGridView: 5);

                    string[] employeeNameColumnValues = { "Anton", "Ralph", "Stefan" };
                    // Column 0 is expected to list three names, the same number as the count of 3
                    // in the clicked cell.
                    drillDowndialog.ReportViewerPart.GridView.AssertColumnValues("Employee Name", 0, employeeNameColumnValues, "Fail : RVSP : 'Email Address' column values are not matching with expected values in drillDialog of second row of agingDimensionReport.");

                    // Closed before the other two reports are checked, so no dialog covers them.
                    drillDowndialog.Close();

                    //1
                    string[] valuesOfWithInTwoDays = { "after", "-2.00:00:00", "before" };
                    // Bucket labels for the past-two-days report: one day bucket between "after"
                    // and "before" buckets, which take the values outside the range.
                    FrameworkUnitTestAssertion.Assert(viewerPartWithAgingDimensionAsCalAbsolute.ReportViewer.MatrixView.HasHorizontalDimensionValuesMatched(valuesOfWithInTwoDays, 0),
                        $"Fail: Horizontal dimensions value is not displaying as expected on newFirstAgingDimensionReport, when applying following properties :'Newest To oldest',  'Current Data Time','In Past 2 Days', 'Put In other(after)',Put In other(before)");

                    // The counts per bucket row are 1, 1 and 4, so six records fall across the
                    // three buckets.
                    FrameworkUnitTestAssertion.Assert(viewerPartWithAgingDimensionAsCalAbsolute.ReportViewer.MatrixView.GetCellValue(0, 0) == "1",
                        "Fail: Expected value for 'after'  first row as '1', but getting '" + viewerPartWithAgingDimensionAsCalAbsolute.ReportViewer.MatrixView.GetCellValue(0, 0) + "'");

                    FrameworkUnitTestAssertion.Assert(viewerPartWithAgingDimensionAsCalAbsolute.ReportViewer.MatrixView.GetCellValue(1, 0) == "1",
                        "Fail: Expected value for '- 2.00:00:00' second row as '1', but getting '" + viewerPartWithAgingDimensionAsCalAbsolute.ReportViewer.MatrixView.GetCellValue(1, 0) + "'");

                    FrameworkUnitTestAssertion.Assert(viewerPartWithAgingDimensionAsCalAbsolute.ReportViewer.MatrixView.GetCellValue(2, 0) == "4",
                        "Fail: Expected value for 'before' third row as '4', but getting '" + viewerPartWithAgingDimensionAsCalAbsolute.ReportViewer.MatrixView.GetCellValue(2, 0) + "'");

                    //2
                    string[] valuesOfold = { "Before 2Days", "InFuture: 2Days", "After 2Days" };
                    // The future-looking report puts its outside buckets at both ends, "Before
                    // 2Days", then the in-range bucket, then "After 2Days".
                    FrameworkUnitTestAssertion.Assert(viewerPartWithAgingDimensionAsCalAbsoluteInfuture.ReportViewer.MatrixView.HasHorizontalDimensionValuesMatched(valuesOfold, 0),
                        $"Fail: Horizontal dimensions value is not displaying as expected on oldFirstAgingDimensionReport when applying following properties :'Oldest To Newes',  'Current Data Time(as beginning of Day)','In Future 2 Days(InFuture: 2Days)', 'Put In other(After 2Days)',Put In other(Before 2Days)");

                    // The counts 4, 1 and 1 also total six records across the three buckets.
                    FrameworkUnitTestAssertion.Assert(viewerPartWithAgingDimensionAsCalAbsoluteInfuture.ReportViewer.MatrixView.GetCellValue(0, 0) == "4",
                        "Fail: Expected value for 'Before 2Days'  first row as '4', but getting '" + viewerPartWithAgingDimensionAsCalAbsoluteInfuture.ReportViewer.MatrixView.GetCellValue(0, 0) + "'");

                    FrameworkUnitTestAssertion.Assert(viewerPartWithAgingDimensionAsCalAbsoluteInfuture.ReportViewer.MatrixView.GetCellValue(1, 0) == "1",
                        "Fail: Expected value for 'InFuture: 2Days' second row as '1', but getting '" + viewerPartWithAgingDimensionAsCalAbsoluteInfuture.ReportViewer.MatrixView.GetCellValue(1, 0) + "'");

                    FrameworkUnitTestAssertion.Assert(viewerPartWithAgingDimensionAsCalAbsoluteInfuture.ReportViewer.MatrixView.GetCellValue(2, 0) == "1",
                        "Fail: Expected value for 'After 2Days' third row as '1', but getting '" + viewerPartWithAgingDimensionAsCalAbsoluteInfuture.ReportViewer.MatrixView.GetCellValue(2, 0) + "'");

                }
                finally
                {
                    //Deleting testdata with flow.
                    string deleteTestDataFlowId = "bd39ba70-2eac-11e8-9c3a-902b34b3b5cb";
                    // The cleanup flow runs in finally so it runs even after a failed assertion,
                    // and it is started with the same Start call as the setup flow.
                    FlowEngine.Start(deleteTestDataFlowId);
                }

            });
        }

        /// <summary>
        /// Checks a numeric range dimension in which each range carries a count row and a percent
        /// row, then checks descending and none sorting on a second range report.
        /// </summary>
        [Test]
        public void NumericRangeDimensionTest()
        {
            string pageName = "NumericRangeDimensionTestPage";
            WebTestRunner.RunTest((driver) =>
            {
                HomePage homePage = new HomePage(driver, FOLDERID, pageName);

                //Wait for the portal spinner to go away
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));

                //Reports
                ReportViewerPart viewerPartWithFirstNumericRangeReport = homePage.GetComponentByID<ReportViewerPart>("f7ffa99d-f5c6-4eda-a80d-f59799566c82");
                // Both range reports go through the set-mode, wait and load-check sequence before
                // any value is read.
                viewerPartWithFirstNumericRangeReport.ReportViewer.ReportViewMode = ReportViewMode.Matrix;
                viewerPartWithFirstNumericRangeReport.ReportViewer.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(viewerPartWithFirstNumericRangeReport.ReportViewer.MatrixView.IsViewLoaded(),
                    $"Fail: Report viewer not loaded with Matrix View");

                ReportViewerPart viewerPartWithSecondNumericRangeReport = homePage.GetComponentByID<ReportViewerPart>("efcd6d66-7275-43ac-8362-4d1f0b882024");
                viewerPartWithSecondNumericRangeReport.ReportViewer.ReportViewMode = ReportViewMode.Matrix;
                viewerPartWithSecondNumericRangeReport.ReportViewer.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(viewerPartWithSecondNumericRangeReport.ReportViewer.MatrixView.IsViewLoaded(),
                    $"Fail: Report viewer not loaded with Matrix View");

                //Test Start
                string[] numericrangeValues = { "<25", "Percent", "25 - 27", "Percent", "27 - 30", "Percent", ">30", "Percent" };
                // The level-0 labels alternate between a range and "Percent", eight entries for
                // four ranges, so the data rows alternate too. Rows 0, 2, 4 and 6 hold counts, and
                // rows 1, 3 and 5 hold percentages of the total.
                FrameworkUnitTestAssertion.Assert(viewerPartWithFirstNumericRangeReport.ReportViewer.MatrixView.HasHorizontalDimensionValuesMatched(numericrangeValues, 0),
                    $"Fail: Horizontal dimension's range values are not displaying as expected on numericRangeReport, when applying following properties :'Ascending',  'Start :- 25'," +
                    $"' End - 27', 'Put In other(<25)',Put In other(>27)");

                // The counts 1, 2, 2 and 0 sum to 5, and each percent row is that range's count
                // over the total. Example: 1 / 5 = 0.2 and 2 / 5 = 0.4.
                FrameworkUnitTestAssertion.Assert(viewerPartWithFirstNumericRangeReport.ReportViewer.MatrixView.GetCellValue(0, 0) == "1",
                "Fail: Expected count for  '<25' range value as '1', but getting '" + viewerPartWithFirstNumericRangeReport.ReportViewer.MatrixView.GetCellValue(0, 0) + "'");

                // ConverNumberToPercent builds the expected text from the fraction, so the check
                // follows whatever percent format that helper produces and not a fixed string.
                FrameworkUnitTestAssertion.Assert(viewerPartWithFirstNumericRangeReport.ReportViewer.MatrixView.GetCellValue(1, 0) == WebTestsHelper.ConverNumberToPercent(0.2),
                    "Fail: Expected percentage of total data present in report comes into '<25' Age range value as '" + WebTestsHelper.ConverNumberToPercent(0.2) + "', but getting '" + viewerPartWithFirstNumericRangeReport.ReportViewer.MatrixView.GetCellValue(1, 0) + "'");

                FrameworkUnitTestAssertion.Assert(viewerPartWithFirstNumericRangeReport.ReportViewer.MatrixView.GetCellValue(2, 0) == "2",
                "Fail: Expected count for  '25 - 27' Age range value as '2', but getting '" + viewerPartWithFirstNumericRangeReport.ReportViewer.MatrixView.GetCellValue(2, 0) + "'");

                FrameworkUnitTestAssertion.Assert(viewerPartWithFirstNumericRangeReport.ReportViewer.MatrixView.GetCellValue(3, 0) == WebTestsHelper.ConverNumberToPercent(0.4),
                    "Fail: Expected percentage of total data present in report comes into '25 - 27' Age range value as '" + WebTestsHelper.ConverNumberToPercent(0.4) + "', but getting '" + viewerPartWithFirstNumericRangeReport.ReportViewer.MatrixView.GetCellValue(3, 0) + "'");

                FrameworkUnitTestAssertion.Assert(viewerPartWithFirstNumericRangeReport.ReportViewer.MatrixView.GetCellValue(4, 0) == "2",
                "Fail: Expected count for  '27 - 30' Age range value as '2', but getting '" + viewerPartWithFirstNumericRangeReport.ReportViewer.MatrixView.GetCellValue(4, 0) + "'");

                FrameworkUnitTestAssertion.Assert(viewerPartWithFirstNumericRangeReport.ReportViewer.MatrixView.GetCellValue(5, 0) == WebTestsHelper.ConverNumberToPercent(0.4),
                    "Fail: Expected percentage of total data present in report comes into '27 - 30' Age range value as '" + WebTestsHelper.ConverNumberToPercent(0.4) + "', but getting '" + viewerPartWithFirstNumericRangeReport.ReportViewer.MatrixView.GetCellValue(5, 0) + "'");

                // The ">30" range has a count of 0. Its percent row, row 7, is not checked.
                FrameworkUnitTestAssertion.Assert(viewerPartWithFirstNumericRangeReport.ReportViewer.MatrixView.GetCellValue(6, 0) == "0",
                "Fail: Expected count for '>30' Age range value as '0', but getting '" + viewerPartWithFirstNumericRangeReport.ReportViewer.MatrixView.GetCellValue(6, 0) + "'");

                //For Sorting Behavior on Numeric Range : Descending
                FrameworkUnitTestAssertion.Assert(
                    viewerPartWithSecondNumericRangeReport.ReportViewer.MatrixView.HasHorizontalDimensionValuesMatched(
                        new string[] { "Greater Than 30", "27 - 30", "25 - 27", "Less Than 25" }, 0),
                    $"Fail: Sorting as Descending is not correct. Left horizontal dimension value is not in descending order.");

                //For Sorting Behavior on Numeric Range : None
                FrameworkUnitTestAssertion.Assert(
                    viewerPartWithSecondNumericRangeReport.ReportViewer.MatrixView.HasVerticalDimensionValuesMatched(
                        new string[] { "Less Than 25", "25 - 27", "27 - 30", "Greater Than 30" }, 0),
                    $"Fail: Sorting as None is not correct. Right vertical dimension value is not in correct order.");
            });
        }

        /// <summary>
        /// Checks two summary-dimension reports: one with a single summary title and its count, and
        /// one with a label dimension at level 0 over two summaries at level 1. A drill-down into
        /// the first summary cell follows.
        /// </summary>
        [Test]
        public void SummaryAndLabelDimensionTest()
        {
            string pageName = "SummaryDimensionTestPage";
            WebTestRunner.RunTest((driver) =>
            {
                HomePage homePage = new HomePage(driver, FOLDERID, pageName);

                //Wait for the portal spinner to go away
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));

                //Reports
                ReportViewerPart viewerPartWithsummeryDimensionReport = homePage.GetComponentByID<ReportViewerPart>("f7ffa99d-f5c6-4eda-a80d-f59799566c82");

                // Both parts are set to Matrix below without a spinner wait or load check, so the
                // first value check is also the first sign of a failed load.
                ReportViewerPart viewerPartWithsummeryDimensionReportWithLabel = homePage.GetComponentByID<ReportViewerPart>("9c728347-c459-4073-aa74-0d69beff1762");

                viewerPartWithsummeryDimensionReport.ReportViewer.ReportViewMode = ReportViewMode.Matrix;
                viewerPartWithsummeryDimensionReportWithLabel.ReportViewer.ReportViewMode = ReportViewMode.Matrix;

                //Start Test Phases
                //1. This will tested already with Numeric Range Dimension and its product "summeryDimensionReport"
                string[] listSummariesDimension = { "LastName = Muir" };
                // A one-element array still goes through HasHorizontalDimensionValuesMatched at
                // level 0, because the summary title is the only value at that level.
                FrameworkUnitTestAssertion.Assert(viewerPartWithsummeryDimensionReport.ReportViewer.MatrixView.HasHorizontalDimensionValuesMatched(listSummariesDimension, 0),
                    $"Fail: Title of summeryDimension on Horizontal dimension is not matching to expected:'LastName = Muir'");


                // Cell (0,0) holds the number of records that match the summary condition,
                // expected to be 2.
                FrameworkUnitTestAssertion.Assert(viewerPartWithsummeryDimensionReport.ReportViewer.MatrixView.GetCellValue(0, 0) == "2",
                    "Fail: Expected summeriesData count for 'LastName = Muir' as '2', but getting '" + viewerPartWithsummeryDimensionReport.ReportViewer.MatrixView.GetCellValue(0, 0) + "'");

                //2.
                FrameworkUnitTestAssertion.Assert(viewerPartWithsummeryDimensionReportWithLabel.ReportViewer.MatrixView.HasHorizontalDimensionValuesMatched(new string[] { "Summarizing Data Based on 'Age'" }, 0),
                    $"Fail: Title given by LabelDimension on summeryDimensionReportWithLabel is not matching to expected: Summarizing Data Based on 'Age' ");

                // On the labelled report, the two summaries are a condition and its negation, both
                // at level 1 under the label.
                string[] listSummariesDimensiod = { "Age = 22", "Age != 22" };
                FrameworkUnitTestAssertion.Assert(viewerPartWithsummeryDimensionReportWithLabel.ReportViewer.MatrixView.HasHorizontalDimensionValuesMatched(listSummariesDimensiod, 1),
                    $"Fail: Title of summeryDimensionReportWithOther on Horizontal dimension is not matching to expected:'Age = 22','Age != 22'");

                // Counts 1 and 4 split five records between the condition and its negation. The
                // second count is read only after the dialog closes.
                FrameworkUnitTestAssertion.Assert(viewerPartWithsummeryDimensionReportWithLabel.ReportViewer.MatrixView.GetCellValue(0, 0) == "1",
                    "Fail: Expected summeriesData count for 'Age = 22' as '1', but getting '" + viewerPartWithsummeryDimensionReportWithLabel.ReportViewer.MatrixView.GetCellValue(0, 0) + "'");

                //To Test that Summary option is working.
                viewerPartWithsummeryDimensionReportWithLabel.ReportViewer.MatrixView.ClickOnDataCell(0, 0);
                // The title chains the column dimension, " x ", the label, " > ", the summary
                // title and " data".
                DrillReportDialog drillDowndialog = new DrillReportDialog(homePage, $"All Dimension x Summarizing Data Based on 'Age' > Age = 22 data");

                drillDowndialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;

                string[] expectedColumnNames = { "First Name", "Last Name", "Age", "Date Of Birth", "Height" };
                drillDowndialog.ReportViewerPart.GridView.AssertExpectedColumnNames(expectedColumnNames, "Fail: DrillDown : Grid view don't have expected column name in expected sequence", totalVisibleColumnCountInGridView: 5);

                // ColumnHasExpectedValuesWithWait checks the Age column, passed as index 2, for
                // the value 22. Its two flags are passed by name.
                FrameworkUnitTestAssertion.Assert(
                    drillDowndialog.ReportViewerPart.GridView.ColumnHasExpectedValuesWithWait("Age", 2, new string[] { "22" }, useRangexof: true, withRetry: true),
                    "Fail : DrillDown : Correct value on drillDown under age column is not displayed, expected '22'");

                // Closed before the second count is read from the matrix behind it.
                drillDowndialog.Close();

                // 4 plus the 1 in row 0 gives the five records split by the condition.
                FrameworkUnitTestAssertion.Assert(viewerPartWithsummeryDimensionReportWithLabel.ReportViewer.MatrixView.GetCellValue(1, 0) == "4",
                    "Fail: Expected summeriesData count for 'Age != 22' as '4', but getting '" + viewerPartWithsummeryDimensionReportWithLabel.ReportViewer.MatrixView.GetCellValue(1, 0) + "'");
            });
        }

        /// <summary>
        /// Checks a calculated dimension whose entries each aggregate Age with their own format and
        /// number of decimal places. It also collapses a nested field under a calculated parent,
        /// and reads totals over calculated dimensions combined by OR and by AND.
        /// </summary>
        [Test]
        public void CalculatedDimensionTest()
        {
            string pageName = "CalCDimensionTestPage";
            WebTestRunner.RunTest((driver) =>
            {
                HomePage homePage = new HomePage(driver, FOLDERID, pageName);

                //Wait for the portal spinner to go away
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));

                //Reports
                ReportViewerPart viewerPartWithCalculatedDimensionsReport = homePage.GetComponentByID<ReportViewerPart>("ad62417a-eac1-4eb5-95cc-06806fa138f9");
                // The four parts are switched to Matrix one after another, with no spinner wait or
                // load check before the value reads.
                viewerPartWithCalculatedDimensionsReport.ReportViewer.ReportViewMode = ReportViewMode.Matrix;

                ReportViewerPart viewerPartWithNestedFieldDimensionsReport = homePage.GetComponentByID<ReportViewerPart>("1d414a1d-67e7-43ed-a58b-31097e34795c");
                viewerPartWithNestedFieldDimensionsReport.ReportViewer.ReportViewMode = ReportViewMode.Matrix;

                ReportViewerPart viewerPartWithTotalSummationOR = homePage.GetComponentByID<ReportViewerPart>("2b6de97c-fee7-4ad3-88fe-cc404790771c");
                viewerPartWithTotalSummationOR.ReportViewer.ReportViewMode = ReportViewMode.Matrix;

                ReportViewerPart viewerPartWithTotalSummationAND = homePage.GetComponentByID<ReportViewerPart>("fe8e4fcd-d4f9-4eb4-ae89-50ab046fba62");
                viewerPartWithTotalSummationAND.ReportViewer.ReportViewMode = ReportViewMode.Matrix;

                //Test Start
                //1 Here Calc dimension is used as Horizontal panel on report and each field is further nested with one field dimension

                string[] listSummariesDimension = { "Age Count (Default Decimal Places)", "Age Sum (With Zero Decimal)", "Average Age (With Four Decimal Places)", "Minimum Age (With 9 Decimal Places)", "Maximum Age (With 2 Decimal Places)", "Median Of Age (With 5 Decimal Places)", "Count of Age (With Default Decimal Places)" };
                // Seven calculated entries sit at level 0, one per aggregate. The failure message
                // joins the expected titles with two spaces.
                FrameworkUnitTestAssertion.Assert(viewerPartWithCalculatedDimensionsReport.ReportViewer.MatrixView.HasHorizontalDimensionValuesMatched(listSummariesDimension, 0),
                    $"Fail: Title given to CalcDimensions on Horizontal dimension is not matching to expected:" + string.Join("  ", listSummariesDimension));

                // Row i, column 0 holds the result of the i-th entry as formatted text plus a
                // fixed suffix. Row 0 formats the count of 5 through ConverNumberToPercent.
                // Example: sum 134 over count 5 gives the average 26.8, shown with four decimals
                // as $26.8000.
                FrameworkUnitTestAssertion.Assert(viewerPartWithCalculatedDimensionsReport.ReportViewer.MatrixView.GetCellValue(0, 0) == WebTestsHelper.ConverNumberToPercent(5) + " is a Percent",
                    "Fail: Expected Age Count with Default Decimal Places as Percent on calCDimensionReport as '" + WebTestsHelper.ConverNumberToPercent(5) + " is a Percent', but getting '" + viewerPartWithCalculatedDimensionsReport.ReportViewer.MatrixView.GetCellValue(0, 0) + "'");
                FrameworkUnitTestAssertion.Assert(viewerPartWithCalculatedDimensionsReport.ReportViewer.MatrixView.GetCellValue(1, 0) == "134 is a Number",
                    "Fail: Expected Age Sum with With Zero Decimal as Number on calCDimensionReport as '134 is a Number', but getting '" + viewerPartWithCalculatedDimensionsReport.ReportViewer.MatrixView.GetCellValue(1, 0) + "'");
                FrameworkUnitTestAssertion.Assert(viewerPartWithCalculatedDimensionsReport.ReportViewer.MatrixView.GetCellValue(2, 0) == "$26.8000 is a Currency",
                    "Fail: Expected Average Age with Four Decimal Places as Currency on calCDimensionReport as '$26.8000 is a Currency', but getting '" + viewerPartWithCalculatedDimensionsReport.ReportViewer.MatrixView.GetCellValue(2, 0) + "'");
                // The minimum, 22, carries nine decimal places, as its title says. The maximum,
                // 30, and the median, 27, follow in rows 4 and 5.
                FrameworkUnitTestAssertion.Assert(viewerPartWithCalculatedDimensionsReport.ReportViewer.MatrixView.GetCellValue(3, 0) == "$22.000000000 is a Currency",
                    "Fail: Expected Minimum Age with Nine Decimal Places as Currency on calCDimensionReport as '$22.000000000 is a Currency', but getting '" + viewerPartWithCalculatedDimensionsReport.ReportViewer.MatrixView.GetCellValue(3, 0) + "'");
                FrameworkUnitTestAssertion.Assert(viewerPartWithCalculatedDimensionsReport.ReportViewer.MatrixView.GetCellValue(4, 0) == "$30.00 is a Currecy",
                    "Fail: Expected Maximum Age with Two Decimal Places as Currency on calCDimensionReport as '$30.00 is a Currecy', but getting '" + viewerPartWithCalculatedDimensionsReport.ReportViewer.MatrixView.GetCellValue(4, 0) + "'");
                FrameworkUnitTestAssertion.Assert(viewerPartWithCalculatedDimensionsReport.ReportViewer.MatrixView.GetCellValue(5, 0) == "27.00000 is a Number",
                    "Fail: Expected Median of Age with Five Decimal Places as Number on calCDimensionReport as '27.00000 is a Number', but getting '" + viewerPartWithCalculatedDimensionsReport.ReportViewer.MatrixView.GetCellValue(5, 0) + "'");
                // The second count entry uses a fixed format and shows 5.00, the same count as row
                // 0 in a different format.
                FrameworkUnitTestAssertion.Assert(viewerPartWithCalculatedDimensionsReport.ReportViewer.MatrixView.GetCellValue(6, 0) == "5.00 has a Fixed Format",
                    "Fail: Expected Count of Age with Default Decimal Places as Fixed on calCDimensionReport as '5.00 has a Fixed Format', but getting '" + viewerPartWithCalculatedDimensionsReport.ReportViewer.MatrixView.GetCellValue(6, 0) + "'");

                //2.The second report only check for :'Advanced Feature : Nested Field Dimension As is not available right now'
                FrameworkUnitTestAssertion.Assert(viewerPartWithNestedFieldDimensionsReport.ReportViewer.MatrixView.HasChildOfVerticalDimensionVisible(level: 0, position: "Count  Of First Name", "Moss", "1"),
                    $"Fail:  Value as 'Moss' of Nested Field Dimension under calc dimension is not visible");

                //Test collapse function also for Calc dimension.
                viewerPartWithNestedFieldDimensionsReport.ReportViewer.MatrixView.ClickOnExpandCollapseIconFromVerticalCell(level: 0, position: "Count  Of First Name");
                // The parent label has two spaces between "Count" and "Of". The same text is used
                // for the visibility check, for the click and for this negated check.
                FrameworkUnitTestAssertion.Assert(!viewerPartWithNestedFieldDimensionsReport.ReportViewer.MatrixView.HasChildOfVerticalDimensionVisible(level: 0, position: "Count  Of First Name", "Moss", "1"),
                    $"Fail:  Value as 'Moss' of Nested Field Dimension under calc dimension is still visible, even after clicking on collapse icon of its parent dimesion");

                //3. Asserting total SUM on Calc dimensions :OR
                FrameworkUnitTestAssertion.Assert(viewerPartWithTotalSummationOR.ReportViewer.MatrixView.GetCellValue(4, 0) == "4",
                    "Fail: Not getting expected total of Mfg Year as type 'Count', expected '4' but getting '" + viewerPartWithTotalSummationOR.ReportViewer.MatrixView.GetCellValue(4, 0) + "'");

                // Row 4 of the OR report holds totals of one field under six aggregates in columns
                // 0 to 5: count 4, sum 8065, average 8065 / 4 = 2016.25, minimum 2014, maximum
                // 2018, and a median of 2016.5 between them.
                FrameworkUnitTestAssertion.Assert(viewerPartWithTotalSummationOR.ReportViewer.MatrixView.GetCellValue(4, 1) == "8065",
                   "Fail: Not getting expected total of Mfg Year as type 'Sum', expected '8065' but getting " + viewerPartWithTotalSummationOR.ReportViewer.MatrixView.GetCellValue(4, 1) + "'");

                FrameworkUnitTestAssertion.Assert(viewerPartWithTotalSummationOR.ReportViewer.MatrixView.GetCellValue(4, 2) == "2016.25",
                   "Fail: Not getting expected total of Mfg Year as type 'Average', expected '2016.25' but getting " + viewerPartWithTotalSummationOR.ReportViewer.MatrixView.GetCellValue(4, 2) + "'");

                FrameworkUnitTestAssertion.Assert(viewerPartWithTotalSummationOR.ReportViewer.MatrixView.GetCellValue(4, 3) == "2014",
                "Fail: Not getting expected total of Mfg Year as type 'Minimum', expected '2014' but getting " + viewerPartWithTotalSummationOR.ReportViewer.MatrixView.GetCellValue(4, 3) + "'");

                FrameworkUnitTestAssertion.Assert(viewerPartWithTotalSummationOR.ReportViewer.MatrixView.GetCellValue(4, 4) == "2018",
                "Fail: Not getting expected total of Mfg Year as type 'Maximum', expected '2018' but getting " + viewerPartWithTotalSummationOR.ReportViewer.MatrixView.GetCellValue(4, 4) + "'");

                FrameworkUnitTestAssertion.Assert(viewerPartWithTotalSummationOR.ReportViewer.MatrixView.GetCellValue(4, 5) == "2016.5",
               "Fail: Not getting expected total of Mfg Year as type 'Median', expected '2016.5' but getting " + viewerPartWithTotalSummationOR.ReportViewer.MatrixView.GetCellValue(4, 5) + "'");

                // Column 6 of that row is the column-by-row total cell, expected to be an empty
                // string rather than a number.
                FrameworkUnitTestAssertion.Assert(viewerPartWithTotalSummationOR.ReportViewer.MatrixView.GetCellValue(4, 6) == string.Empty,
                "Fail: Not getting expected value for 'Column X Row' total, expected empty value but getting " + viewerPartWithTotalSummationOR.ReportViewer.MatrixView.GetCellValue(4, 6) + "'");

                //3. Asserting total SUM on Calc dimensions :AND
                FrameworkUnitTestAssertion.Assert(viewerPartWithTotalSummationAND.ReportViewer.MatrixView.GetCellValue(0, 4) == "1",
                    "Fail: Not getting expected total count of bike price X Ducati, expected '1' but getting " + viewerPartWithTotalSummationAND.ReportViewer.MatrixView.GetCellValue(0, 4) + "'");

                // On the AND report, column 4 and row 4 hold total counts. (0,4) and (2,4) are row
                // totals of 1, (4,1) and (4,3) are column totals of 1.
                FrameworkUnitTestAssertion.Assert(viewerPartWithTotalSummationAND.ReportViewer.MatrixView.GetCellValue(2, 4) == "1",
                   "Fail: Not getting expected total count of bike price X Yamaha, expected '1' but getting " + viewerPartWithTotalSummationAND.ReportViewer.MatrixView.GetCellValue(2, 4) + "'");

                FrameworkUnitTestAssertion.Assert(viewerPartWithTotalSummationAND.ReportViewer.MatrixView.GetCellValue(4, 1) == "1",
                   "Fail: Not getting expected total count of Honda X total count, expected '1' but getting " + viewerPartWithTotalSummationAND.ReportViewer.MatrixView.GetCellValue(4, 1) + "'");

                FrameworkUnitTestAssertion.Assert(viewerPartWithTotalSummationAND.ReportViewer.MatrixView.GetCellValue(4, 3) == "1",
                "Fail: Not getting expected total count of Kawasaki X total count, expected '1' but getting " + viewerPartWithTotalSummationAND.ReportViewer.MatrixView.GetCellValue(4, 3) + "'");

                // (4,4), where the total row and total column meet, is expected to read 4.
                FrameworkUnitTestAssertion.Assert(viewerPartWithTotalSummationAND.ReportViewer.MatrixView.GetCellValue(4, 4) == "4",
                "Fail: Not getting expected total row X total columns for count type, expected '4' but getting " + viewerPartWithTotalSummationAND.ReportViewer.MatrixView.GetCellValue(4, 4) + "'");
            });
        }

        /// <summary>
        /// Searches on two report viewers, one that opens in Grid and is switched to Matrix, and
        /// one that opens in Matrix and is switched to Grid at the end. On each, the overall count
        /// drops from 5 to 2 after searching, and a drill-down on that cell shows the two matching
        /// rows. The finally block resets both viewers' configuration.
        /// </summary>
        [Test]
        public void SearchTest()
        {
            WebTestRunner.RunTest((driver) =>
            {
                HomePage homePage = new HomePage(driver, FOLDERID, "SearchBarTestPage");

                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));

                // Both parts are fetched before the try, so the finally block can reset them.
                ReportViewerPart viewerPartWithSearchBarGridView = homePage.GetComponentByID<ReportViewerPart>("32ebdad4-a9c2-4ab0-b5bf-af82c3ccce4e");

                // The second part opens in Matrix and ends the test in Grid.
                ReportViewerPart viewerPartWithSearchBarMatrixView = homePage.GetComponentByID<ReportViewerPart>("feadb9ca-051a-42ac-94dd-81d6a36832d0");

                try
                {
                    // Starts in Grid. Both load checks run before the header switch.
                    viewerPartWithSearchBarGridView.ReportViewer.ReportViewMode = ReportViewMode.Grid;

                    FrameworkUnitTestAssertion.Assert(viewerPartWithSearchBarGridView.ReportViewer.IsReportViewerPartLoaded(), "Fail : reportViewerWithDefaultViewAsDataView is not loaded");
                    FrameworkUnitTestAssertion.Assert(viewerPartWithSearchBarGridView.ReportViewer.GridView.IsViewLoaded(), "Fail : Default view as grid is not loaded on reportViewerWithDefaultViewAsDataView");

                    viewerPartWithSearchBarGridView.ReportViewer.ReportHeader.ClickOnConfigurationIcon();
                    // Switches to Matrix through the header, waiting for the portal spinner before
                    // the menu is closed with a second icon click.
                    viewerPartWithSearchBarGridView.ReportViewer.ReportHeader.LoadView(ReportViewMode.Matrix);
                    homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(4));
                    viewerPartWithSearchBarGridView.ReportViewer.ReportHeader.ClickOnConfigurationIcon();
                    // The page-model mode follows the header switch before MatrixView is read.
                    viewerPartWithSearchBarGridView.ReportViewer.ReportViewMode = ReportViewMode.Matrix;

                    FrameworkUnitTestAssertion.Assert(viewerPartWithSearchBarGridView.ReportViewer.MatrixView.IsViewLoaded(), "Fail : Matrix view is not loaded on reportViewerWithDefaultViewAsDataView");

                    // The search icon must stay available after the switch to Matrix.
                    FrameworkUnitTestAssertion.Assert(viewerPartWithSearchBarGridView.ReportViewer.ReportHeader.HasSearchIconPresent(),
                        "Fail : RVSP : reportViewerWithDefaultViewAsDataView Search Icon is not visible on matrix view ");

                    // Cell (0,0) is the all-dimension intersection, which holds 5 before any
                    // search.
                    FrameworkUnitTestAssertion.Assert(viewerPartWithSearchBarGridView.ReportViewer.MatrixView.GetCellValue(0, 0) == "5",
                        "Fail : All Dimension data does not matched. Expected:'5' Actual :'" + viewerPartWithSearchBarGridView.ReportViewer.MatrixView.GetCellValue(0, 0) + "'");

                    // SearchAndEnter submits the term, and the part-level spinner wait separates
                    // the search from the count read.
                    viewerPartWithSearchBarGridView.ReportViewer.ReportHeader.SearchAndEnter("Adrian");
                    viewerPartWithSearchBarGridView.WaitUntilSpinnerGone();

                    // 2 records remain after the search, and the drill-down below expects those
                    // same two rows.
                    FrameworkUnitTestAssertion.Assert(viewerPartWithSearchBarGridView.ReportViewer.MatrixView.GetCellValue(0, 0) == "2",
                        "Fail : All Dimension data does not matched. Expected:'2' Actual :'" + viewerPartWithSearchBarGridView.ReportViewer.MatrixView.GetCellValue(0, 0) + "'");

                    viewerPartWithSearchBarGridView.ReportViewer.MatrixView.ClickOnDataCell(0, 0);
                    // The title "All Dimension x All Dimension data" matches the single
                    // all-dimension cell clicked.
                    DrillReportDialog drillDowndialog = new DrillReportDialog(homePage, $"All Dimension x All Dimension data");
                    drillDowndialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;
                    string[] expectedColumnNames = { "First Name", "Last Name", "Is Married" };
                    drillDowndialog.ReportViewerPart.GridView.AssertExpectedColumnNames(expectedColumnNames, "Fail: DrillDown : Grid view don't have expected column name in expected sequence", totalVisibleColumnCountInGridView: 5);

                    // The row count of 2 equals the cell count read just before the click.
                    FrameworkUnitTestAssertion.Assert(drillDowndialog.ReportViewerPart.GridView.GetDataRowsCount() == 2,
                        $"Fail: Row data count does not match on the drill down report dialogs, Expected row count as : '2', but Getting : '{drillDowndialog.ReportViewerPart.GridView.GetDataRowsCount()}'");

                    // Both rows are expected to hold the searched term in First Name, column 0.
                    // This array is reused for the second viewer and for its grid.
                    string[] firstNameColumnValues = { "Adrian", "Adrian" };
                    drillDowndialog.ReportViewerPart.GridView.AssertColumnValues("First Name", 0, firstNameColumnValues,
                        $"Fail: Row data does not match on the drill down report dialogs, Expected value inside First Name column as '{firstNameColumnValues}', but Getting : '{drillDowndialog.ReportViewerPart.GridView.GetCellValuesByColumnName("First Name", 0, false)}'");

                    drillDowndialog.Close();

                    // The search is cleared on the first viewer before the second viewer is used;
                    // the finally reset runs later.
                    viewerPartWithSearchBarGridView.ReportViewer.ReportHeader.ClearSearch();

                    // The second viewer repeats the same checks, starting in Matrix, with the same
                    // column names and expected first names.
                    viewerPartWithSearchBarMatrixView.ReportViewer.ReportViewMode = ReportViewMode.Matrix;

                    FrameworkUnitTestAssertion.Assert(viewerPartWithSearchBarMatrixView.ReportViewer.IsReportViewerPartLoaded(), "Fail : reportViewerWithDefaultViewAsMatrixView is not loaded");

                    FrameworkUnitTestAssertion.Assert(viewerPartWithSearchBarMatrixView.ReportViewer.MatrixView.IsViewLoaded(), "Fail : Default view as Matrix is not loaded on reportViewerWithDefaultViewAsMatrixView");

                    FrameworkUnitTestAssertion.Assert(viewerPartWithSearchBarMatrixView.ReportViewer.ReportHeader.HasSearchIconPresent(),
                        "Fail : RVSP : reportViewerWithDefaultViewAsMatrixView Search Icon is not visible on matrix view ");

                    // Same count of 5 before searching as on the first viewer.
                    FrameworkUnitTestAssertion.Assert(viewerPartWithSearchBarMatrixView.ReportViewer.MatrixView.GetCellValue(0, 0) == "5",
                        "Fail : All Dimension data does not matched. Expected:'5' Actual :'" + viewerPartWithSearchBarMatrixView.ReportViewer.MatrixView.GetCellValue(0, 0) + "'");

                    // Same search term and spinner wait as for the first viewer.
                    viewerPartWithSearchBarMatrixView.ReportViewer.ReportHeader.SearchAndEnter("Adrian");
                    viewerPartWithSearchBarMatrixView.WaitUntilSpinnerGone();

                    FrameworkUnitTestAssertion.Assert(viewerPartWithSearchBarMatrixView.ReportViewer.MatrixView.GetCellValue(0, 0) == "2",
                        "Fail : All Dimension data does not matched. Expected:'2' Actual :'" + viewerPartWithSearchBarMatrixView.ReportViewer.MatrixView.GetCellValue(0, 0) + "'");

                    viewerPartWithSearchBarMatrixView.ReportViewer.MatrixView.ClickOnDataCell(0, 0);
                    // The dialog variable is reused for this viewer's drill-down, after the first
                    // dialog was closed.
                    drillDowndialog = new DrillReportDialog(homePage, $"All Dimension x All Dimension data");
                    drillDowndialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;
                    drillDowndialog.ReportViewerPart.GridView.AssertExpectedColumnNames(expectedColumnNames, "Fail: DrillDown : Grid view don't have expected column name in expected sequence", totalVisibleColumnCountInGridView: 5);

                    FrameworkUnitTestAssertion.Assert(drillDowndialog.ReportViewerPart.GridView.GetDataRowsCount() == 2,
                        $"Fail: Row data count does not match on the drill down report dialogs, Expected row count as : '2', but Getting : '{drillDowndialog.ReportViewerPart.GridView.GetDataRowsCount()}'");

                    drillDowndialog.ReportViewerPart.GridView.AssertColumnValues("First Name", 0, firstNameColumnValues,
                        $"Fail: Row data does not match on the drill down report dialogs, Expected value inside First Name column as '{firstNameColumnValues}', but Getting : '{drillDowndialog.ReportViewerPart.GridView.GetCellValuesByColumnName("First Name", 0, false)}'");

                    drillDowndialog.Close();

                    // Switches this viewer to Grid through the header, in the same sequence as the
                    // earlier switch to Matrix.
                    viewerPartWithSearchBarMatrixView.ReportViewer.ReportHeader.ClickOnConfigurationIcon();
                    viewerPartWithSearchBarMatrixView.ReportViewer.ReportHeader.LoadView(ReportViewMode.Grid);
                    homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(4));
                    viewerPartWithSearchBarMatrixView.ReportViewer.ReportHeader.ClickOnConfigurationIcon();
                    viewerPartWithSearchBarMatrixView.ReportViewer.ReportViewMode = ReportViewMode.Grid;

                    FrameworkUnitTestAssertion.Assert(viewerPartWithSearchBarMatrixView.ReportViewer.GridView.IsViewLoaded(), "Fail : Grid view is not loaded when navigate from matrix view on reportViewerWithDefaultViewAs");

                    // The grid still shows only the two searched rows, because the search has not
                    // been cleared yet.
                    viewerPartWithSearchBarMatrixView.ReportViewer.GridView.AssertColumnValues("First Name", 0, firstNameColumnValues, "First Name Column values are not matching");

                    // The search is cleared only after the grid values were checked.
                    viewerPartWithSearchBarMatrixView.ReportViewer.ReportHeader.ClearSearch();
                }
                finally
                {
                    // Reset is called on the object that ClickOnConfigurationIcon returns, for
                    // both viewers, whether the try block finished or threw.
                    viewerPartWithSearchBarGridView.ReportViewer.ReportHeader.ClickOnConfigurationIcon().Reset();
                    viewerPartWithSearchBarMatrixView.ReportViewer.ReportHeader.ClickOnConfigurationIcon().Reset();
                }
            });
        }

        /// <summary>
        /// Checks that row selections on two parent grids drive the data shown by two child reports
        /// through the selection bus. One child is read again after switching between Matrix and
        /// Grid. The first parent has no selection at load, so its child starts empty, while the
        /// second parent's child shows a value before any click.
        /// </summary>
        [Test]
        public void SelectionBusTest()
        {
            WebTestRunner.RunTest((driver) =>
            {
                HomePage homePage = new HomePage(driver, FOLDERID, "SelectionBusTestPage");
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));

                // Four parts are set up: two parents in Grid and two children in Matrix, each
                // waited on and checked as loaded.
                ReportViewerPart repeaterReportViewerPart = homePage.GetComponentByID<ReportViewerPart>("e090986f-e385-4703-9b78-5f45b559d6af");
                repeaterReportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                repeaterReportViewerPart.ReportViewer.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(repeaterReportViewerPart.ReportViewer.GridView.IsViewLoaded(),
                        $"Fail : Report viewer not loaded with GridView");

                ReportViewerPart viewerPartWithoutDefaultSelectionsReport = homePage.GetComponentByID<ReportViewerPart>("39356e7e-4374-492a-bcb5-ddea4c9c3a8b");
                viewerPartWithoutDefaultSelectionsReport.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                viewerPartWithoutDefaultSelectionsReport.ReportViewer.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(viewerPartWithoutDefaultSelectionsReport.ReportViewer.GridView.IsViewLoaded(),
                        $"Fail : Report viewer not loaded with GridView");

                ReportViewerPart childRepeaterReportViewerPart = homePage.GetComponentByID<ReportViewerPart>("126e1d86-04aa-4ce2-b843-7da676a73b09");
                childRepeaterReportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Matrix;
                childRepeaterReportViewerPart.ReportViewer.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(childRepeaterReportViewerPart.ReportViewer.MatrixView.IsViewLoaded(),
                        $"Fail : Report viewer not loaded with Matrix View");

                ReportViewerPart childReportViewerPart = homePage.GetComponentByID<ReportViewerPart>("8afd2ab2-7c32-40cb-a9a1-7f6ff2ee4cdd");
                childReportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Matrix;
                childReportViewerPart.ReportViewer.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(childReportViewerPart.ReportViewer.MatrixView.IsViewLoaded(),
                        $"Fail : Report viewer not loaded with Matrix View");

                // Before any row is selected on the first parent, its child matrix is expected to
                // show no data.
                FrameworkUnitTestAssertion.Assert(childRepeaterReportViewerPart.ReportViewer.MatrixView.HasNoDataWithWait(5),
                        $"Fail: 'No data to display' message is not shown on matrix view when no row is selected on the first parent report viewer");

                // Row ids look zero-based going by the messages: "1" is the second row, "2" the
                // third and "0" the first. The child's spinner wait follows the selection.
                repeaterReportViewerPart.ReportViewer.GridView.SelectRowById("1");
                childRepeaterReportViewerPart.WaitUntilSpinnerGone();

                FrameworkUnitTestAssertion.Assert(childRepeaterReportViewerPart.ReportViewer.MatrixView.HasVerticalDimensionValuesMatched(new string[] { "Simon" }, 0),
                    $"Fail: Child report viewer with matrix view does not get expected data+ via selection bus, after selecting second row on the first parent report viewer");

                // Read with no click on the second parent, so this value comes from that parent's
                // state at load.
                FrameworkUnitTestAssertion.Assert(childReportViewerPart.ReportViewer.MatrixView.HasVerticalDimensionValuesMatched(new string[] { "Banana" }, 0),
                   $"Fail: Not getting expected value on second child report viewer via selection bus, when first row is default selected on second parent report viewer which has first row as default selected.");

                // Selects row "2" on the second parent, so its child must change from its load
                // value.
                viewerPartWithoutDefaultSelectionsReport.ReportViewer.GridView.SelectRowById("2");

                // Passes the id "2" and the number 2; the message calls this the third row.
                FrameworkUnitTestAssertion.Assert(viewerPartWithoutDefaultSelectionsReport.ReportViewer.GridView.HasRowSelected("2", 2),
                       $"Fail: Third row is not selected after clicking on it on second parent report viewer with default first row as selected.");

                childReportViewerPart.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(childReportViewerPart.ReportViewer.MatrixView.HasVerticalDimensionValuesMatched(new string[] { "Apple" }, 0),
                   $"Fail: Child report viewer with matrix view does not get expected data via selection bus, after selecting third row on the second parent report viewer");

                // SwitchViewMode moves the child to Grid. A selection made while it is in Grid
                // still reaches it, as the checks below expect.
                CommonReportViewTest.SwitchViewMode(ReportViewMode.Grid, childReportViewerPart);
                FrameworkUnitTestAssertion.Assert(childReportViewerPart.ReportViewer.GridView.IsViewLoaded(),
                    $"Fail: Second child report viewer is not loaded with grid view after switching mode from matrix view.");

                // In Grid, the value appears in the Name column, index 0, rather than as a
                // vertical dimension value.
                childReportViewerPart.ReportViewer.GridView.AssertColumnValues("Name", 0, new string[] { "Apple" }, "Fail: Not getting expected row value on Grid view on second child report viewer via selection bus, when Third row is selected on second parent report viewer.");

                // Selecting row "0" moves the child grid back to the value it showed at load.
                viewerPartWithoutDefaultSelectionsReport.ReportViewer.GridView.SelectRowById("0");

                childReportViewerPart.ReportViewer.GridView.AssertColumnValues("Name", 0, new string[] { "Banana" }, "Fail: Not getting expected row value on Grid view on second child report viewer via selection bus, when first row is selected on second parent report viewer.");

                // Switches the child back to Matrix for the final check.
                CommonReportViewTest.SwitchViewMode(ReportViewMode.Matrix, childReportViewerPart);

                childRepeaterReportViewerPart.ReportViewer.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(childRepeaterReportViewerPart.ReportViewer.MatrixView.IsViewLoaded(), "Fail : Second child report viewer is not loaded with matrix view after switching mode from grid view");

                // After switching back, the matrix shows the value from the last selection, which
                // was made while the child was in Grid.
                FrameworkUnitTestAssertion.Assert(childReportViewerPart.ReportViewer.MatrixView.HasVerticalDimensionValuesMatched(new string[] { "Banana" }, 0),
                    $"Fail: Not getting expected value on second child report viewer via selection bus, when first row is selected on second parent report viewer.");
            });
        }

        /// <summary>
        /// Checks cell sizes on two matrix reports, one with specified row and column sizes and one
        /// with minimum sizes. Four data cells are checked on each: rows 0 and 12 crossed with
        /// columns 0 and 4.
        /// </summary>
        [Test]
        public void CellSizeModeTest()
        {
            WebTestRunner.RunTest((driver) =>
            {
                HomePage homePage = new HomePage(driver, FOLDERID, "CellSizeModeTestPage");
                // Waits with WaitUntilSpinnerGone on the page rather than WaitForPortalSpinner;
                // this is the only test here that does.
                homePage.WaitUntilSpinnerGone();

                // The two parts differ only in how cell size is specified: fixed values on the
                // first, lower bounds on the second.
                ReportViewerPart viewerPartWithUseSpecifiedCellValue = homePage.GetComponentByID<ReportViewerPart>("dabe7fae-4ff7-408f-bbb1-bdb21ca2e6f4");
                ReportViewerPart viewerPartWithUseSpecifiedMinimumCellValue = homePage.GetComponentByID<ReportViewerPart>("423d374e-0561-4413-9586-ba38e1804a0f");

                viewerPartWithUseSpecifiedCellValue.ReportViewer.ReportViewMode = ReportViewMode.Matrix;
                viewerPartWithUseSpecifiedMinimumCellValue.ReportViewer.ReportViewMode = ReportViewMode.Matrix;

                FrameworkUnitTestAssertion.Assert(viewerPartWithUseSpecifiedCellValue.ReportViewer.MatrixView.IsViewLoaded(),
                        $"Fail: UseSpecifiedCellValue does not loaded on the page. ");
                FrameworkUnitTestAssertion.Assert(viewerPartWithUseSpecifiedMinimumCellValue.ReportViewer.MatrixView.IsViewLoaded(),
                        $"Fail: UseSpecifiedMinimumCellValue does not loaded on the page. ");

                // AssertCellSize receives a row, a column and two sizes, 60 and 130. Every checked
                // cell, corners included, must have the same specified size.
                viewerPartWithUseSpecifiedCellValue.ReportViewer.MatrixView.AssertCellSize(0, 0, 60, 130);
                viewerPartWithUseSpecifiedCellValue.ReportViewer.MatrixView.AssertCellSize(0, 4, 60, 130);
                viewerPartWithUseSpecifiedCellValue.ReportViewer.MatrixView.AssertCellSize(12, 0, 60, 130);
                viewerPartWithUseSpecifiedCellValue.ReportViewer.MatrixView.AssertCellSize(12, 4, 60, 130);

                // Minimum mode sets only lower bounds, height at least 40 and width at least 50,
                // so larger cells pass. Example: a 45 by 80 cell passes, while a 38 by 80 cell
                // fails on height.
                FrameworkUnitTestAssertion.Assert(viewerPartWithUseSpecifiedMinimumCellValue.ReportViewer.MatrixView.GetSizeOfDataCell(0, 0).Height >= 40,
                    $"Fail: Row height is less than specified minimum row height. Expected: Height should be greater than 40 and Actual: {viewerPartWithUseSpecifiedMinimumCellValue.ReportViewer.MatrixView.GetSizeOfDataCell(0, 0).Height}");
                FrameworkUnitTestAssertion.Assert(viewerPartWithUseSpecifiedMinimumCellValue.ReportViewer.MatrixView.GetSizeOfDataCell(0, 0).Width >= 50,
                    $"Fail: Column width is less than specified minimum column width. Expected: Width should be greater than 50 and Actual: {viewerPartWithUseSpecifiedMinimumCellValue.ReportViewer.MatrixView.GetSizeOfDataCell(0, 0).Width}");
                FrameworkUnitTestAssertion.Assert(viewerPartWithUseSpecifiedMinimumCellValue.ReportViewer.MatrixView.GetSizeOfDataCell(0, 4).Height >= 40,
                    $"Fail: Row height is less than specified minimum row height. Expected: Height should be greater than 40 and Actual: {viewerPartWithUseSpecifiedMinimumCellValue.ReportViewer.MatrixView.GetSizeOfDataCell(0, 4).Height}");
                FrameworkUnitTestAssertion.Assert(viewerPartWithUseSpecifiedMinimumCellValue.ReportViewer.MatrixView.GetSizeOfDataCell(0, 4).Width >= 50,
                    $"Fail: Column width is less than specified minimum column width. Expected: Width should be greater than 50 and Actual: {viewerPartWithUseSpecifiedMinimumCellValue.ReportViewer.MatrixView.GetSizeOfDataCell(0, 4).Width}");
                FrameworkUnitTestAssertion.Assert(viewerPartWithUseSpecifiedMinimumCellValue.ReportViewer.MatrixView.GetSizeOfDataCell(12, 0).Height >= 40,
                    $"Fail: Row height is less than specified minimum row height. Expected: Height should be greater than 40 and Actual: {viewerPartWithUseSpecifiedMinimumCellValue.ReportViewer.MatrixView.GetSizeOfDataCell(12, 0).Height}");
                FrameworkUnitTestAssertion.Assert(viewerPartWithUseSpecifiedMinimumCellValue.ReportViewer.MatrixView.GetSizeOfDataCell(12, 0).Width >= 50,
                    $"Fail: Column width is less than specified minimum column width. Expected: Width should be greater than 50 and Actual: {viewerPartWithUseSpecifiedMinimumCellValue.ReportViewer.MatrixView.GetSizeOfDataCell(12, 0).Width}");
                FrameworkUnitTestAssertion.Assert(viewerPartWithUseSpecifiedMinimumCellValue.ReportViewer.MatrixView.GetSizeOfDataCell(12, 4).Height >= 40,
                    $"Fail: Row height is less than specified minimum row height. Expected: Height should be greater than 40 and Actual: {viewerPartWithUseSpecifiedMinimumCellValue.ReportViewer.MatrixView.GetSizeOfDataCell(12, 4).Height}");
                FrameworkUnitTestAssertion.Assert(viewerPartWithUseSpecifiedMinimumCellValue.ReportViewer.MatrixView.GetSizeOfDataCell(12, 4).Width >= 50,
                    $"Fail: Column width is less than specified minimum column width. Expected: Width should be greater than 50 and Actual: {viewerPartWithUseSpecifiedMinimumCellValue.ReportViewer.MatrixView.GetSizeOfDataCell(12, 4).Width}");
            });
        }
    }
}
