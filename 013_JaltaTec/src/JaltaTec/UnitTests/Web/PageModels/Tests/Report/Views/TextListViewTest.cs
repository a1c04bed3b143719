/*
 * Drives browser-based checks of the text list view of report viewer parts through page models.
 * Each test gets a driver from WebTestRunner.RunTest, opens a HomePage by folder ID and page name,
 * waits for the portal spinner, looks up ReportViewerPart components by ID, and assigns each part
 * a ReportViewMode before asserting on its TextView or GridView. The tests cover text rendering,
 * rule and color-flow row colors, search and reset, checkbox multi-selection with group actions,
 * row action menus, grouping, pagination, parent-child selection, invalid data and group
 * expand/collapse. Tests share only the folder ID and one page name, and tests that change runtime
 * report or flow settings undo them in a finally block.
 */
using JaltaTec.UnitTests.Web.PageModels.Action;
using JaltaTec.UnitTests.Web.PageModels.Report;
using JaltaTec.UnitTests.Web.PageModels.Report.Common;
using JaltaTec.UnitTests.Web.PageModels.Report.Views;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium.Remote;
using System;
using System.Linq;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using TorveNor.Design.Flow;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Report.Views
{
    /// <summary>
    /// Registers the fixture with NUnit and tags it with three category strings for the framework's
    /// test grouping. Every test method below wraps its whole body in one WebTestRunner.RunTest
    /// lambda, so the driver it receives is the only browser handle any test uses.
    /// </summary>
    [FrameworkUnitTestCategory("Page Controls", "Page Reports", "Report Viewer")]
    [TestFixture]
    public class TextListViewTest : BaseUnitTest
    {
        /// <summary>
        /// Page name shared by BasicTest, ColorsAndIconRuleTest, SearchAndResetTest,
        /// MultipleSelectionTest and AlwaysShowActionTest; the other tests pass their page names as
        /// literals. It is an instance field rather than a const, but nothing in the class assigns
        /// it after initialization, so every use reads this same value.
        /// </summary>
        string PAGENAME = "TextListViewTestPage";
        /// <summary>
        /// Folder ID passed to every HomePage constructed in this class, always paired with a page
        /// name. Changing it moves all thirteen page loads in the fixture at once, including the
        /// second page opened inside ColorsAndIconRuleTest.
        /// </summary>
        const string FOLDERID = "f0081ce6-5a9d-11e8-9bf8-902b34b816c8";

        /// <summary>
        /// Checks three parts on the shared page: the first and third are put in text mode and the
        /// second in grid mode, and each must report its view as loaded. The second part is then
        /// switched to text at runtime and must show four expected text rows, and the third part
        /// must show exactly two rows.
        /// </summary>
        [Test]
        public void BasicTest()
        {
            // 3. Verify loading for basic report viewer with text view  
            // 4. Verify loading for report viewer with more number of rows with text view
            // 5. Change mode from data view to text view

            WebTestRunner.RunTest((driver) =>
            {
                HomePage page = new HomePage(driver, FOLDERID, PAGENAME);
                // Every test waits for the portal spinner before its first GetComponentByID call;
                // most pass a five-second timeout, while SelectionBusTest calls the overload
                // without one and ExpandCollapseScenarios passes ten seconds.
                page.WaitForPortalSpinner(TimeSpan.FromSeconds(5));
                // The GUID strings are component IDs on the page. This text-view ID and the
                // data-view ID on the next line are looked up again in SearchAndResetTest,
                // MultipleSelectionTest and AlwaysShowActionTest, so replacing either part on the
                // page affects all of those tests.
                ReportViewerPart reportViewerWithDefaultTextView = page.GetComponentByID<ReportViewerPart>("7fe9971a-55b5-4e85-9bf4-63ba475e42cf");
                ReportViewerPart reportViewerWithDefaultDataView = page.GetComponentByID<ReportViewerPart>("4619d969-af9a-40e4-a326-61bb1b59dcfc");
                ReportViewerPart bikeReportWithLimitedRows = page.GetComponentByID<ReportViewerPart>("1fe8238a-57bc-40a6-ad9f-1a527b7f15df");
                
                // Mode is assigned on each part before any of its views is read. Later assertions
                // read TextView only for parts assigned Text and GridView only for the part
                // assigned Grid, and the rest of the class keeps that pairing.
                reportViewerWithDefaultTextView.ReportViewer.ReportViewMode = ReportViewMode.Text;
                reportViewerWithDefaultDataView.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                bikeReportWithLimitedRows.ReportViewer.ReportViewMode = ReportViewMode.Text;
                // Load checks run for all three parts before any content is inspected, so a part
                // that never loads fails here with its own message rather than later inside a row
                // or count assertion.
                FrameworkUnitTestAssertion.Assert(reportViewerWithDefaultTextView.ReportViewer.TextView.IsViewLoaded(), "Fail: reportViewerWithDefaultTextView does not loaded on the page. ");
                FrameworkUnitTestAssertion.Assert(reportViewerWithDefaultDataView.ReportViewer.GridView.IsViewLoaded(), "Fail: reportViewerWithDefaultDataView does not loaded on the page. ");
                FrameworkUnitTestAssertion.Assert(bikeReportWithLimitedRows.ReportViewer.TextView.IsViewLoaded(), "Fail: bikeReportWithLimitedRows does not loaded on the page. ");

                // Reads the mode back after it was set to Text. The string.Format argument is
                // evaluated before Assert is called, so ReportViewMode is read twice on this line
                // and the message is built even when the assertion passes.
                FrameworkUnitTestAssertion.Assert(reportViewerWithDefaultTextView.ReportViewer.ReportViewMode == ReportViewMode.Text, string.Format("Fail: Expected default view is not loaded. Expecting default view as 'TextListView or 'TextView', but getting '{0}' ", reportViewerWithDefaultTextView.ReportViewer.ReportViewMode));
            
                // 5. Change the mode of a running report dynamically - from DataView to Text view

                CommonReportViewTest.SwitchViewMode(ReportViewMode.Text, reportViewerWithDefaultDataView);
                // Switching from default DataGrid view to Text view only at runtime. 
                FrameworkUnitTestAssertion.Assert(reportViewerWithDefaultDataView.ReportViewer.TextView.IsViewLoaded(), "Fail: reportViewerWithDefaultDataView as TextView is not loaded , after Changing mode at runtime. ");

                // Expected text rows for the second part once it shows text, in display order. The
                // escaped \" pairs put literal quote characters into each value, and the spacing
                // around ':-' and the inner quotes is part of each string, so an edit to the
                // spacing here changes what is asserted.
                string[] expectedRowVal = new string[]{ "Bike Name is :-  \" Ducati \" And Bike Model is :- \" SuperSport \"",
                "Bike Name is :-  \" Honda  \" And Bike Model is :- \" Rebel 300/500 \"",
                "Bike Name is :-  \" Yamaha \" And Bike Model is :- \" SCR 950 \"",
                "Bike Name is :-  \" Kawasaki \" And Bike Model is :- \" Z125 Pro \""};

                // Validating data after changing the report mode on the dynamic
                reportViewerWithDefaultDataView.ReportViewer.TextView.AssertExpectedRowValues(expectedRowVal, "Data inside reportViewerWithDefaultTextView Does not Matches, After changing Mode at runtime. ");

                // Reads NumberOfRows directly rather than through the wait-based
                // IsNumberOfRowsMatched used in other tests, and the format argument reads it a
                // second time. The expected value of 2 is the paged row count of the third part,
                // against the four rows the second part shows.
                FrameworkUnitTestAssertion.Assert(bikeReportWithLimitedRows.ReportViewer.TextView.NumberOfRows == 2, string.Format("Fail : Use Paging :- Rows per Page - Expected Number of Rows as 2, but getting {0} ", bikeReportWithLimitedRows.ReportViewer.TextView.NumberOfRows));
            });
        }
        
        /// <summary>
        /// Covers row colors in two phases. On the shared page, rows 1 and 2 are checked
        /// unselected, then each is selected and checked again. On a second page with its own rule
        /// setup, rows 0, 1 and 3 are checked around SelectRowById and HasRowSelected, with each
        /// colour compared as an rgba string.
        /// </summary>
        [Test]
        public void ColorsAndIconRuleTest()
        {  
            // Verifying row background color and foreground color when Rule/Colorflow applied on Text view.
            // Reports Used: -
            // Flow :- WebTest_ReportViewerTest -> Report Used :- WebTest_RuleTest 
            // Page :- PageWithColorFlowAndRules
            // Page :- PageWithBackgroundAndForegroundColorRule. 

            WebTestRunner.RunTest((driver) =>
            {

                HomePage page = new HomePage(driver, FOLDERID, PAGENAME);
                page.WaitForPortalSpinner(TimeSpan.FromSeconds(5));
                ReportViewerPart reportViewerWithDefaultTextView = page.GetComponentByID<ReportViewerPart>("7fe9971a-55b5-4e85-9bf4-63ba475e42cf");

                reportViewerWithDefaultTextView.ReportViewer.ReportViewMode = ReportViewMode.Text;
                FrameworkUnitTestAssertion.Assert(reportViewerWithDefaultTextView.ReportViewer.TextView.IsViewLoaded(), "Fail: reportViewerWithDefaultTextView does not loaded on the page. ");

                // 2.) Unselected background and foreground color for row with rule applied
                reportViewerWithDefaultTextView.ReportViewer.TextView.AssertRowBackgroundColor("1", "rgba(121, 255, 182, 1)",
                    "Fail : Row with Rule applied & rowID: 1 does not have expected background color when it is not selected.");

                // Background and foreground of row 1 are both checked before any click.
                // Unselected, row 1 is expected to differ from row 2, and that difference is the
                // only evidence these lines give that the rule applies to row 1 alone.
                reportViewerWithDefaultTextView.ReportViewer.TextView.AssertRowForegroundColor("1", "rgba(48, 117, 255, 1)",
                    "Fail : Row with Rule applied & rowID: 1 does not have expected foreground color when it is not selected.");

                // 3.) Unselected background and foreground color for row without rule applied
                reportViewerWithDefaultTextView.ReportViewer.TextView.AssertRowBackgroundColor("2", "rgba(255, 255, 255, 1)",
                    "Fail : Row with Rule not applied & rowID: 2 does not have expected background color when it is not selected.");

                // Row 2 is the control row. Its unselected foreground rgba(0, 0, 0, 1) is asserted
                // again at 112 after selection, so the test expects selection to change row 2's
                // background but not its foreground.
                reportViewerWithDefaultTextView.ReportViewer.TextView.AssertRowForegroundColor("2", "rgba(0, 0, 0, 1)",
                    "Fail : Row with Rule not applied applied & rowID: 2 does not have expected foreground color when it is not selected.");

                // 4.) Selected background and foreground color for row with rule applied
                reportViewerWithDefaultTextView.ReportViewer.TextView.SelectRowById("1");
                
                // After SelectRowById("1") the same row must show rgba values different from those
                // asserted at 85 and 88 for its unselected state. No wait or HasRowSelected check
                // sits between the click and this assertion on this page, unlike the second page
                // below.
                reportViewerWithDefaultTextView.ReportViewer.TextView.AssertRowBackgroundColor("1", "rgba(255, 255, 102, 1)",
                    "Fail : Row with Rule applied & rowID: 1 does not have expected background color when it is selected.");

                reportViewerWithDefaultTextView.ReportViewer.TextView.AssertRowForegroundColor("1", "rgba(255, 64, 64, 1)",
                    "Fail : Row with Rule applied & rowID: 1 does not have expected foreground color when it is selected.");

                // 5.) Selecting the row without rule applied.
                reportViewerWithDefaultTextView.ReportViewer.TextView.SelectRowById("2");
                
                // Selecting row 2 moves the selection away from row 1, which is not checked again
                // on this page. The expected background here differs from the unselected rgba(255,
                // 255, 255, 1) asserted for the same row at 92.
                reportViewerWithDefaultTextView.ReportViewer.TextView.AssertRowBackgroundColor("2", "rgba(209, 237, 255, 1)",
                     "Fail : Row with Rule not applied & rowID: 2 does not have expected background color when it is selected.");
                reportViewerWithDefaultTextView.ReportViewer.TextView.AssertRowForegroundColor("2", "rgba(0, 0, 0, 1)",
                     "Fail : Row with Rule not applied applied & rowID: 2 does not have expected foreground color when it is selected.");

                // Rebinds page to a second page name in the same folder. The first HomePage and
                // its part variable are not used after this point, so later calls in this test act
                // only on the new page.
                string pageWithBackgroundAndForegroundColorRule = "PageWithBackgroundAndForegroundColorRule";
                page = new HomePage(driver, FOLDERID, pageWithBackgroundAndForegroundColorRule);
                page.WaitForPortalSpinner(TimeSpan.FromSeconds(5));
                // This component ID appears only in this test. The rows checked on this page start
                // at ID "0", while the first page's checks start at "1".
                ReportViewerPart reportViewerWithDefaultTextViewWithRule = page.GetComponentByID<ReportViewerPart>("5d6052d6-c10d-4a22-9bd7-27bddd2c7e32");

                // Same order as the first page: mode first, then a part-level load check at 121,
                // then the text-view load check at 123, and only then any row interaction.
                reportViewerWithDefaultTextViewWithRule.ReportViewer.ReportViewMode = ReportViewMode.Text;
                FrameworkUnitTestAssertion.Assert(reportViewerWithDefaultTextViewWithRule.ReportViewer.IsReportViewerPartLoaded(),
                    "Fail: Report viewer not loaded");
                FrameworkUnitTestAssertion.Assert(reportViewerWithDefaultTextViewWithRule.ReportViewer.TextView.IsViewLoaded(),
                    "Fail: Report data not loaded with Text view");     

                // Select the first row which Dynamic foreground color as blue 
                reportViewerWithDefaultTextViewWithRule.ReportViewer.TextView.SelectRowById("0");
                // SelectRowById is followed by HasRowSelected each time on this page, so the color
                // assertions after it run only once the selection state is confirmed.
                FrameworkUnitTestAssertion.Assert(reportViewerWithDefaultTextViewWithRule.ReportViewer.TextView.HasRowSelected("0"),
                    "Fail: Expected first row does not selected"); // wait for the row selected
                // Checks row 1 while row 0 is the selected row. The expected rgba(255, 192, 0, 1)
                // differs from the rgba(255, 64, 64, 1) expected at 137 once row 1 itself is
                // selected, so this pair covers one rule row in both states.
                reportViewerWithDefaultTextViewWithRule.ReportViewer.TextView.AssertRowBackgroundColor("1", "rgba(255, 192, 0, 1)",
                    "Fail : Row with rule applied & rowID: 1 does not have expected background color when it is not selected"); // due to current selection updated after row click

                // Select second row which have no rule applied 
                reportViewerWithDefaultTextViewWithRule.ReportViewer.TextView.SelectRowById("1");
                FrameworkUnitTestAssertion.Assert(reportViewerWithDefaultTextViewWithRule.ReportViewer.TextView.HasRowSelected("1"),
                    "Fail: Expected second row does not selected"); // wait for the row selected
                // Selecting row 1 makes it the selected row. The assertion at 130 gave its
                // background while row 0 was selected, so this value is the selected-state colour
                // for the same row.
                reportViewerWithDefaultTextViewWithRule.ReportViewer.TextView.AssertRowBackgroundColor("1", "rgba(255, 64, 64, 1)",
                    "Fail: Row with rule applied & rowID: 1 does not have expected background color when it is selected"); // due to current selection updated after row click

                // Select fourth row which has rule with red background and green foreground 
                reportViewerWithDefaultTextViewWithRule.ReportViewer.TextView.AssertRowForegroundColor("3", "rgba(152, 186, 255, 1)",
                    "Fail: Row with rule applied & rowID: 3 does not have expectd foreground color when it is not selecetd");
                // Row 3 gets a before/after pair: its foreground is asserted unselected just above
                // and again after selection at 146. Failure messages call it the fourth row
                // because row IDs on this page start at 0 ("0" is described as the first row).
                reportViewerWithDefaultTextViewWithRule.ReportViewer.TextView.SelectRowById("3");
                FrameworkUnitTestAssertion.Assert(reportViewerWithDefaultTextViewWithRule.ReportViewer.TextView.HasRowSelected("3"),
                    "Fail: Expected fourth row does not selected"); // wait for the row selected 
                // Expected foreground after selection is rgba(0, 176, 80, 1), against rgba(152,
                // 186, 255, 1) asserted just before the click, so the rule gives row 3 a different
                // foreground in each state.
                reportViewerWithDefaultTextViewWithRule.ReportViewer.TextView.AssertRowForegroundColor("3", "rgba(0, 176, 80, 1)",
                    "Fail: Row with rule applied & rowID: 3 does not have expected foreground color when it is selected");
            });
        }

        /// <summary>
        /// Checks row colors produced through a color flow on a text view: row 0 must be selected
        /// by default and carry its rule colors. After row 2 is selected, rows 0 and 3 are checked
        /// unselected and row 2 is checked with its default selected colors.
        /// </summary>
        [Test]
        public void RowColorWithColorFlowTest()
        {
            WebTestRunner.RunTest((driver) =>
            {
                // Unlike the shared-page tests, the page name is a literal here and is used only
                // by this test.
                HomePage page = new HomePage(driver, FOLDERID, "ColorFlowAndIconTestOnTextListView");
                page.WaitForPortalSpinner(TimeSpan.FromSeconds(5));
                ReportViewerPart reportViewerWithColorFlowText = page.GetComponentByID<ReportViewerPart>("6cb86f3a-d8e6-4fc2-9fbd-fd8b59be4fb3");

                // WaitUntilSpinnerGone runs both before the mode is set and again at 166 after the
                // load checks, so the default-selection check that follows starts after both
                // waits.
                reportViewerWithColorFlowText.ReportViewer.WaitUntilSpinnerGone();
                reportViewerWithColorFlowText.ReportViewer.ReportViewMode = ReportViewMode.Text;
                FrameworkUnitTestAssertion.Assert(reportViewerWithColorFlowText.ReportViewer.IsReportViewerPartLoaded(),
                    "Fail: Report viewer not loaded");
                FrameworkUnitTestAssertion.Assert(reportViewerWithColorFlowText.ReportViewer.TextView.IsViewLoaded(),
                    "Fail: Report data not loaded with Blurb view");
                // A second spinner wait after the load checks, placed before the default-selection
                // assertion that uses HasRowSelectedWithWait with a ten-second limit.
                reportViewerWithColorFlowText.ReportViewer.WaitUntilSpinnerGone();
                
                // Verifying default selected row 
                FrameworkUnitTestAssertion.Assert(reportViewerWithColorFlowText.ReportViewer.TextView.HasRowSelectedWithWait("0", TimeSpan.FromSeconds(10)),
                    "Fail: First row is not default selected on page load");

                // Row 0 is the default-selected row, so these two values are its selected colors.
                // The same row is checked again at 186 and 188, after row 2 takes the selection,
                // with different expected values.
                reportViewerWithColorFlowText.ReportViewer.TextView.AssertRowBackgroundColor("0", "rgba(0, 176, 80, 1)",
                    "Fail: Selected first row which has rule applied on it does not have expected background color when row coloring was done via color flow");
                reportViewerWithColorFlowText.ReportViewer.TextView.AssertRowForegroundColor("0", "rgba(255, 255, 0, 1)",
                    "Fail: Selected first row which has rule applied on it does not have expected foreground color when row coloring was done via color flow");

                // Verifying third row which have no rule applied 
                reportViewerWithColorFlowText.ReportViewer.TextView.SelectRowById("2");
                // HasRowSelectedWithWait gives the selection up to ten seconds, unlike the
                // immediate HasRowSelected used on the second page of ColorsAndIconRuleTest.
                FrameworkUnitTestAssertion.Assert(reportViewerWithColorFlowText.ReportViewer.TextView.HasRowSelectedWithWait("2", TimeSpan.FromSeconds(10)),
                    "Fail: Third row does not selected after clicking on it");
                // Row 2 has no rule, and its selected background rgba(209, 237, 255, 1) matches
                // the value asserted for the selected rule-free row 2 in ColorsAndIconRuleTest.
                reportViewerWithColorFlowText.ReportViewer.TextView.AssertRowBackgroundColor("2", "rgba(209, 237, 255, 1)",
                   "Fail: Selected third row which do not have rule applied on it does not have expected default background color when row coloring was done via color flow");
                reportViewerWithColorFlowText.ReportViewer.TextView.AssertRowForegroundColor("2", "rgba(0, 0, 0, 1)",
                    "Fail: Selected third row which do not have rule applied on it does not have expected deafult foreground color when row coloring was done via color flow");

                // Row 0 is now unselected, so rgba(255, 0, 0, 1) is its unselected rule
                // background, against rgba(0, 176, 80, 1) asserted at 172 while it was selected.
                reportViewerWithColorFlowText.ReportViewer.TextView.AssertRowBackgroundColor("0", "rgba(255, 0, 0, 1)",
                  "Fail: Non-Selected first row which has rule applied on it does not have expected background color when row coloring was done via color flow");
                reportViewerWithColorFlowText.ReportViewer.TextView.AssertRowForegroundColor("0", "rgba(0, 112, 192, 1)",
                    "Fail: Non-Selected first row which has rule applied on it does not have expected foreground color when row coloring was done via color flow");

                // Row 3 has no rule and is not selected. Its expected default background rgba(245,
                // 245, 245, 1) differs from the rgba(255, 255, 255, 1) asserted for an unselected
                // rule-free row in ColorsAndIconRuleTest.
                reportViewerWithColorFlowText.ReportViewer.TextView.AssertRowBackgroundColor("3", "rgba(245, 245, 245, 1)",
                   "Fail: Non-Selected fourth row which do not have rule applied on it does not have expected default background color when row coloring was done via color flow");
                reportViewerWithColorFlowText.ReportViewer.TextView.AssertRowForegroundColor("3", "rgba(0, 0, 0, 1)",
                    "Fail: Non-Selected fourth row which do not have rule applied on it does not have expected deafult foreground color when row coloring was done via color flow");
            });
        }

        /// <summary>
        /// Exercises header search and reset on three parts. On the text-view part, a search with
        /// no match must show no data, a search with one match must show one row and enable reset,
        /// and reset must restore four rows and disable reset again. The data-view part is switched
        /// to text and searched, and the third part is searched and reset.
        /// </summary>
        [Test]
        public void SearchAndResetTest()
        {
            WebTestRunner.RunTest((driver) =>
            {
                HomePage page = new HomePage(driver, FOLDERID, PAGENAME);
                page.WaitForPortalSpinner(TimeSpan.FromSeconds(5));
                ReportViewerPart reportViewerWithDefaultTextView = page.GetComponentByID<ReportViewerPart>("7fe9971a-55b5-4e85-9bf4-63ba475e42cf");
                ReportViewerPart reportViewerWithDefaultDataView = page.GetComponentByID<ReportViewerPart>("4619d969-af9a-40e4-a326-61bb1b59dcfc");
                // Third part used only here and in the cleanup at 292. It is assigned Text at 210,
                // reset at 273 and looked up again at 275.
                ReportViewerPart reportViewerWithBothViewAndGroupAllow = page.GetComponentByID<ReportViewerPart>("edd28196-61e4-4866-9b16-6e551b07c615");
                reportViewerWithDefaultTextView.ReportViewer.ReportViewMode = ReportViewMode.Text;
                reportViewerWithDefaultDataView.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                reportViewerWithBothViewAndGroupAllow.ReportViewer.ReportViewMode = ReportViewMode.Text;
                FrameworkUnitTestAssertion.Assert(reportViewerWithDefaultTextView.ReportViewer.TextView.IsViewLoaded(), "Fail: reportViewerWithDefaultTextView does not loaded on the page. ");
                FrameworkUnitTestAssertion.Assert(reportViewerWithDefaultDataView.ReportViewer.GridView.IsViewLoaded(), "Fail: reportViewerWithDefaultDataView does not loaded on the page. ");
                FrameworkUnitTestAssertion.Assert(reportViewerWithBothViewAndGroupAllow.ReportViewer.TextView.IsViewLoaded(), "Fail: Report Viewer not loaded with default view as Text List.");
                // The try wraps every step that changes search, mode or runtime settings, so the
                // finally block resets all three parts whether or not an assertion fails. If a
                // call inside finally throws, the reset steps after it do not run.
                try
                {
                    // Verifying reset setting is disabled at first time initial load
                    FrameworkUnitTestAssertion.Assert(!reportViewerWithDefaultTextView.ReportViewer.ReportHeader.IsResetSettingEnabled(), "Fail: Reset setting is enabled on report load.");

                    // Search present in header
                    FrameworkUnitTestAssertion.Assert(reportViewerWithDefaultTextView.ReportViewer.ReportHeader.HasSearchIconPresent(), "Fail: Search icon is not present on the Header of reportViewerWithDefaultTextView");
                    // Search for invalid data and verify "No Data".
                    reportViewerWithDefaultTextView.ReportViewer.ReportHeader.SearchAndEnter("Maruti");
                    // Each SearchAndEnter in this test is followed by WaitUntilSpinnerGone before
                    // rows are counted or the no-data state is checked.
                    reportViewerWithDefaultTextView.ReportViewer.WaitUntilSpinnerGone();
                    // HasNoDataWithWait(5) is the check for a search term that matches no row. The
                    // next search at 228 comes after ClearSearch, so this state is the starting
                    // point for the row-count check below.
                    FrameworkUnitTestAssertion.Assert(reportViewerWithDefaultTextView.ReportViewer.TextView.HasNoDataWithWait(5), "Fail: Searching for the value which is not present in the report, Expected no data, but Getting Some Data");

                    // Search for valid data and verify both number of rows and data
                    reportViewerWithDefaultTextView.ReportViewer.ReportHeader.ClearSearch();
                    // The second search runs after ClearSearch and is expected to narrow the four
                    // default rows to one (asserted at 231), which is the runtime change that
                    // enables reset at 235.
                    reportViewerWithDefaultTextView.ReportViewer.ReportHeader.SearchAndEnter("Yamaha");
                    reportViewerWithDefaultTextView.ReportViewer.WaitUntilSpinnerGone();

                    // IsNumberOfRowsMatched(1) returns the pass/fail condition. The message
                    // argument reads NumberOfRows separately, so the count shown on failure comes
                    // from a second read.
                    FrameworkUnitTestAssertion.Assert(reportViewerWithDefaultTextView.ReportViewer.TextView.IsNumberOfRowsMatched(1), string.Format("Fail: Searching for the value which is  present in the report, expected row count as : '1', but Getting : '{0}'",
                        reportViewerWithDefaultTextView.ReportViewer.TextView.NumberOfRows));

                    // Change the settings and verify if reset setting is enabled.
                    FrameworkUnitTestAssertion.Assert(reportViewerWithDefaultTextView.ReportViewer.ReportHeader.IsResetSettingEnabled(), "Fail: Reset setting is not enabled, even after making some runtime changes on the report");

                    // Do a reset from Header.
                    reportViewerWithDefaultTextView.ReportViewer.ReportHeader.ClickOnConfigurationIcon().Reset();
                    // After a reset the wait is on the page's spinner, not the part's, and the
                    // part is looked up again by ID below.
                    page.WaitUntilSpinnerGone();

                    // Verify if report has been reset to its default position.
                    reportViewerWithDefaultTextView = page.GetComponentByID<ReportViewerPart>("7fe9971a-55b5-4e85-9bf4-63ba475e42cf");
                    // After a reset the part is looked up again and its mode reassigned before any
                    // view is read. The same lookup-and-assign step follows the other resets at
                    // 274 to 276, 284 to 285, 288 to 289 and 292 to 293.
                    reportViewerWithDefaultTextView.ReportViewer.ReportViewMode = ReportViewMode.Text;
                    FrameworkUnitTestAssertion.Assert(reportViewerWithDefaultTextView.ReportViewer.TextView.IsViewLoaded(), "Fail: reportViewerWithDefaultTextView does not loaded on the page after reset. ");
                    // Worked through: the default load shows 4 rows, the search at 228 narrows it
                    // to 1, and reset must bring it back to 4. Reset must then be disabled again,
                    // as on the initial load at 217.
                    FrameworkUnitTestAssertion.Assert(reportViewerWithDefaultTextView.ReportViewer.TextView.IsNumberOfRowsMatched(4), string.Format("Fail: Report does not get reset, even after clicking on reset icon, Expected row count: '4', but Getting : '{0}'", reportViewerWithDefaultTextView.ReportViewer.TextView.NumberOfRows));
                    //Reset setting should get DISABLED after the Report Setting gets back to its default.
                    FrameworkUnitTestAssertion.Assert(!reportViewerWithDefaultTextView.ReportViewer.ReportHeader.IsResetSettingEnabled(), "Fail: Reset setting is still enabled, even after report is reset to its default.");

                    // Verifying that the run time change that have been made, gets reset even after switching the mode
                    // Switching to TextView taking default data as TextView which is not effected by the the previous runtime change in data view 
                    // since in data view we are executing runtime change 
                    CommonReportViewTest.SwitchViewMode(ReportViewMode.Text, reportViewerWithDefaultDataView);
                    // Checks with false that the text-view part's header dialog has closed, and
                    // this runs after SwitchViewMode has acted on the data-view part.
                    FrameworkUnitTestAssertion.Assert(reportViewerWithDefaultTextView.ReportViewer.ReportHeader.IsReportHeaderDialogDisplayedWithWait(false), "Fail: Report Header dialog box is not closed after clicking on configuration icon");

                    // Search in Data view and Verify after switching to Text View.
                    reportViewerWithDefaultDataView.ReportViewer.WaitUntilSpinnerGone();
                    // The mode is assigned Text again after SwitchViewMode on the data-view part,
                    // and then the search runs on that part's header.
                    reportViewerWithDefaultDataView.ReportViewer.ReportViewMode = ReportViewMode.Text;
                    reportViewerWithDefaultDataView.ReportViewer.ReportHeader.SearchAndEnter("Super");
                    reportViewerWithDefaultDataView.ReportViewer.WaitUntilSpinnerGone();

                    // NumberOfRowsWithWait(1) returns a bool that is asserted directly, and the
                    // single expected string at 262 must then match that one row.
                    FrameworkUnitTestAssertion.Assert(reportViewerWithDefaultDataView.ReportViewer.TextView.NumberOfRowsWithWait(1), string.Format("Fail: Row data count count does not match when switching from default grid to text list view and executing search on textlist view, Expected row count: '1' but getting '{0}'.", reportViewerWithDefaultDataView.ReportViewer.TextView.NumberOfRows));
                    // One-element array, matching the single row that NumberOfRowsWithWait(1)
                    // requires just above.
                    string[] expectedRowVal = new string[]{ "Bike Name is :-  \" Ducati \" And Bike Model is :- \" SuperSport \""};

                    // Compares the filtered row of the data-view part, now shown as text, against
                    // the single expected value.
                    reportViewerWithDefaultDataView.ReportViewer.TextView.AssertExpectedRowValues(expectedRowVal, "Fail: Expected Data on TextList View report is not matching ,after switching into TextList View.");

                    // Search in List view and Verify after reset.
                    reportViewerWithBothViewAndGroupAllow.ReportViewer.ReportHeader.SearchAndEnter("Yamaha");
                    // The third part's search follows the same pattern: wait, then check the count
                    // of 1 and that reset is enabled before resetting.
                    reportViewerWithBothViewAndGroupAllow.ReportViewer.WaitUntilSpinnerGone();
                    // A match count of 1 on this part is checked before reset, and the reset at
                    // 273 is then expected to leave it in its default Text List view.
                    FrameworkUnitTestAssertion.Assert(reportViewerWithBothViewAndGroupAllow.ReportViewer.TextView.IsNumberOfRowsMatched(1), string.Format("Fail: Report row data count does not match after searching valid value, Expected row count: '1', but Getting : '{0}'", reportViewerWithBothViewAndGroupAllow.ReportViewer.TextView.NumberOfRows));
                    // Reset must be enabled once the search has changed the view, which is the
                    // precondition for the reset that follows.
                    FrameworkUnitTestAssertion.Assert(reportViewerWithBothViewAndGroupAllow.ReportViewer.ReportHeader.IsResetSettingEnabled(), "Fail: Reset setting is not enabled, even after searching value on the run time");

                    // Reset.
                    reportViewerWithBothViewAndGroupAllow.ReportViewer.ReportHeader.ClickOnConfigurationIcon().Reset();
                    // The wait here is on the part's ReportViewer rather than on the page as at
                    // 239.
                    reportViewerWithBothViewAndGroupAllow.ReportViewer.WaitUntilSpinnerGone();
                    // The third part is looked up again after its reset, like the other parts,
                    // before its mode is set and its view is read.
                    reportViewerWithBothViewAndGroupAllow = page.GetComponentByID<ReportViewerPart>("edd28196-61e4-4866-9b16-6e551b07c615");
                    reportViewerWithBothViewAndGroupAllow.ReportViewer.ReportViewMode = ReportViewMode.Text;
                    // Confirms that after search and reset the third part still loads as a text
                    // view once its mode is assigned.
                    FrameworkUnitTestAssertion.Assert(reportViewerWithBothViewAndGroupAllow.ReportViewer.TextView.IsViewLoaded(), "Fail: Searching any value on Text List view and clicking on reset button does not dislpay the set default view Text List.");
                }
                finally // Clear flow environment setting.
                {
                    // Reset All the report viewer to default mode and setting
                    // 1.
                    reportViewerWithDefaultTextView.ReportViewer.ReportHeader.CheckReportHeaderDialogAndReset();
                    // The cleanup runs CheckReportHeaderDialogAndReset, a fresh lookup and a mode
                    // assignment for each part in turn. The data-view part is put back to Grid and
                    // the text-view part to Text.
                    reportViewerWithDefaultTextView = page.GetComponentByID<ReportViewerPart>("7fe9971a-55b5-4e85-9bf4-63ba475e42cf");
                    reportViewerWithDefaultTextView.ReportViewer.ReportViewMode = ReportViewMode.Text;
                    // 2.
                    reportViewerWithDefaultDataView.ReportViewer.ReportHeader.CheckReportHeaderDialogAndReset();
                    // Cleanup for the data-view part, in the same order as for the first part:
                    // reset, then look up again, then assign a mode.
                    reportViewerWithDefaultDataView = page.GetComponentByID<ReportViewerPart>("4619d969-af9a-40e4-a326-61bb1b59dcfc");
                    // The data-view part gets Grid here, its starting mode at 209, after the test
                    // switched it to text during the run.
                    reportViewerWithDefaultDataView.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    // 3.
                    reportViewerWithBothViewAndGroupAllow.ReportViewer.ReportHeader.CheckReportHeaderDialogAndReset();
                    // Cleanup for the third part follows the same reset, lookup and mode sequence
                    // as the other two.
                    reportViewerWithBothViewAndGroupAllow = page.GetComponentByID<ReportViewerPart>("edd28196-61e4-4866-9b16-6e551b07c615");
                    // The third part is given Grid here, while the test assigned it Text at 210.
                    reportViewerWithBothViewAndGroupAllow.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                }
            });
        }

        /// <summary>
        /// Works with checkboxes on two parts: multi-select mode is enabled on each, the data-view
        /// part is switched to text, and rows 1 to 3 are selected by checkbox and shift-click. The
        /// group actions dialog must then show a delete action labelled with the selection count,
        /// and that count must survive a deselect and a report refresh.
        /// </summary>
        [Test]
        /* Verify multiple selection feature on report view with text view.
         * Tests - Use Shift Key, Multi selection using checkboxt, Select Multipe Row, Select page, action list. 
         */
        public void MultipleSelectionTest()
        {
            WebTestRunner.RunTest((driver) =>
            {
                // Opens the shared page. The two parts below are the text-view and data-view parts
                // used by the other shared-page tests.
                HomePage page = new HomePage(driver, FOLDERID, PAGENAME);
                page.WaitForPortalSpinner(TimeSpan.FromSeconds(5));
                ReportViewerPart reportViewerWithDefaultDataView = page.GetComponentByID<ReportViewerPart>("4619d969-af9a-40e4-a326-61bb1b59dcfc");
                reportViewerWithDefaultDataView.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                ReportViewerPart reportViewerWithDefaultTextView = page.GetComponentByID<ReportViewerPart>("7fe9971a-55b5-4e85-9bf4-63ba475e42cf");
                reportViewerWithDefaultTextView.ReportViewer.ReportViewMode = ReportViewMode.Text;
                FrameworkUnitTestAssertion.Assert(reportViewerWithDefaultDataView.ReportViewer.GridView.IsViewLoaded(), "Fail: reportViewerWithDefaultDataView does not loaded on the page. ");
                FrameworkUnitTestAssertion.Assert(reportViewerWithDefaultTextView.ReportViewer.TextView.IsViewLoaded(), "Fail: reportViewerWithDefaultTextView does not loaded on the page. ");

                // Select Mode Check
                FrameworkUnitTestAssertion.Assert(reportViewerWithDefaultTextView.ReportViewer.ReportHeader.IsSelectionIconPresent(), "Fail: Selection Icon is not displayed on reportViewerWithDefaultTextView.");

                // Enable multi select mode
                reportViewerWithDefaultTextView.ReportViewer.ReportHeader.EnableMultiSelectMode();
                // IsMultiSelectModeEnabled is read as a property, unlike the method-style checks
                // around it.
                FrameworkUnitTestAssertion.Assert(reportViewerWithDefaultTextView.ReportViewer.ReportHeader.IsMultiSelectModeEnabled,"Fail: MultiSelect Mode not enabled on textList View of reportViewerWithDefaultTextView.");

                // switch to text view - {As by default reportViewerWithDefaultDataView is showing data and it opens only on Grid View}
                CommonReportViewTest.SwitchViewMode(ReportViewMode.Text, reportViewerWithDefaultDataView);
                // After the runtime switch the data-view part is checked as a text view, and its
                // later checkbox calls all go through TextView.
                FrameworkUnitTestAssertion.Assert(reportViewerWithDefaultDataView.ReportViewer.TextView.IsViewLoaded(), "Fail: reportViewerWithDefaultDataView does not loaded on the page, after changing mode at runtime. ");

                // Enable multi select mode
                reportViewerWithDefaultDataView.ReportViewer.ReportHeader.EnableMultiSelectMode();
                // This check reads row 0 on the text-view part, where multi-select was enabled at
                // 319, not on the data-view part just switched and enabled on the line above.
                FrameworkUnitTestAssertion.Assert(!reportViewerWithDefaultTextView.ReportViewer.TextView.HasRowsCheckBoxSelected("0"),"Fail: First row is default selected on textList View");
                FrameworkUnitTestAssertion.Assert(reportViewerWithDefaultDataView.ReportViewer.ReportHeader.IsMultiSelectModeEnabled,"Fail: MultiSelect Mode not enabled on textList View of reportViewerWithDefaultDataView.");
                // Checkbox visibility is checked on row 1 of the data-view part before that
                // checkbox is clicked at 333.
                FrameworkUnitTestAssertion.Assert(reportViewerWithDefaultDataView.ReportViewer.TextView.HasCheckBoxToSelectRowsDisplayed("1"),"Fail: Checkbox to select second row is not displayed on textList View of reportViewerWithDefaultDataView.");

                // Select one row check box.
                reportViewerWithDefaultDataView.ReportViewer.TextView.SelectCheckBoxOfRow("1");
                // Row 1 is the anchor for the shift-selection below: it must be selected before
                // SelectMultipleRowsUsingShiftKey("3") is called.
                FrameworkUnitTestAssertion.Assert(reportViewerWithDefaultDataView.ReportViewer.TextView.HasRowsCheckBoxSelected("1"),"Fail: Second row is not selected on textList View of reportViewerWithDefaultDataView.");

                // Select more than one row using shift key 
                reportViewerWithDefaultDataView.ReportViewer.TextView.SelectMultipleRowsUsingShiftKey("3");
                // Worked through: with row 1 checked, shift-selecting row 3 must check rows 1, 2
                // and 3. HasRowsCheckBoxSelected takes all three IDs in one call.
                FrameworkUnitTestAssertion.Assert(reportViewerWithDefaultDataView.ReportViewer.TextView.HasRowsCheckBoxSelected("1","2","3"),"Fail: Rows are not Selected by using ShiftKey on textList View of reportViewerWithDefaultDataView,");
                // Verify groupActions list 
                GroupActions groupActions = new GroupActions(driver);
                // A GroupActions page model is built from the driver, with a five-second
                // visibility wait after the shift-selection.
                FrameworkUnitTestAssertion.Assert(groupActions.IsVisibleWithWait(5), "Fail: RVSP: Group Action List dialog box is not visible after multi - selection operation performed using shift key");
                // The action label carries the selection count: three checked rows give "Delete
                // 3/3", and the later checks expect "Delete 2/2" once one row is deselected.
                FrameworkUnitTestAssertion.Assert(groupActions.HasActionPresent("Delete 3/3",5), "Group actions dialog not showing correct actions. Expected: 'Delete 3/3'.");
                // Deselact one row
                reportViewerWithDefaultDataView.ReportViewer.TextView.DeselectRowsCheckBox("1");
                // After DeselectRowsCheckBox("1") the selection drops from rows 1 to 3 to rows 2
                // and 3, so the checked count must be 2 on the next line.
                FrameworkUnitTestAssertion.Assert(!reportViewerWithDefaultDataView.ReportViewer.TextView.HasRowsCheckBoxSelected("1"), "Fail: Second row is not getting Deselected on textList View of reportViewerWithDefaultDataView, even after deselcting it.");
                // GetCheckBoxSelectedRowsCount is read as a property, once for the comparison and
                // again for the message.
                FrameworkUnitTestAssertion.Assert(reportViewerWithDefaultDataView.ReportViewer.TextView.GetCheckBoxSelectedRowsCount == 2, string.Format("Fail: Selected Rows count doesn't match on textList View of reportViewerWithDefaultDataView, expecting '2' but getting '{0}'", reportViewerWithDefaultDataView.ReportViewer.TextView.GetCheckBoxSelectedRowsCount));
                // A new GroupActions is built after each selection change and again after refresh,
                // instead of reusing the instance from 340.
                groupActions = new GroupActions(driver);
                FrameworkUnitTestAssertion.Assert(groupActions.IsVisibleWithWait(5),"Group actions dialog is not displayed after multiple selection on reportViewerWithDefaultDataView.");
                // With two rows checked the label must read "Delete 2/2", matching the count
                // asserted at 346.
                FrameworkUnitTestAssertion.Assert(groupActions.HasActionPresent("Delete 2/2", 5), "Group actions dialog not showing correct actions after deselecting a row. Expected: 'Delete 2/2'.");
                
                // Action list validation after report refresh
                reportViewerWithDefaultDataView.ReportViewer.ReportHeader.Refresh();
                // After the header refresh and spinner wait, the checked count must still be 2, so
                // checkbox selection is expected to survive a refresh.
                reportViewerWithDefaultDataView.ReportViewer.WaitUntilSpinnerGone();
                // Same count check as at 346, now after the refresh, together with the same 2/2
                // label on the rebuilt dialog below.
                FrameworkUnitTestAssertion.Assert(reportViewerWithDefaultDataView.ReportViewer.TextView.GetCheckBoxSelectedRowsCount == 2, string.Format("Fail: Selected Rows count doesn't match on textList View of reportViewerWithDefaultDataView, expecting '2' but getting '{0}'", reportViewerWithDefaultDataView.ReportViewer.TextView.GetCheckBoxSelectedRowsCount));
                // The dialog model is rebuilt once more after the refresh, with the same
                // five-second visibility wait.
                groupActions = new GroupActions(driver);
                // The group actions dialog must still be visible after the refresh while two rows
                // are checked.
                FrameworkUnitTestAssertion.Assert(groupActions.IsVisibleWithWait(5), "Group actions dialog is not displayed after refreshing a report when already two row's are selected.");
                // The failure message repeats the deselect wording from 349, but this check runs
                // after the refresh.
                FrameworkUnitTestAssertion.Assert(groupActions.HasActionPresent("Delete 2/2", 5), "Group actions dialog not showing correct actions after deselecting a row. Expected: 'Delete 2/2'.");
           });
        }
        /// <summary>
        /// Clicks row text on two parts and checks the action menu. On the text-view part the menu
        /// must not appear within two seconds. On the data-view part, switched to text, it must
        /// appear with a Delete action whose confirmation, when answered with No, leaves all four
        /// rows in place.
        /// </summary>
        [Test]
        /* Test for
         * 1. AlwaysShowActions must be enabled (default) to show the context menu while clicking on a row
         * 2. AlwaysShowActions setting must be read Reports setting, when there is no Report Viewer Runtime Setting.
         */
        public void AlwaysShowActionTest()
        {
            WebTestRunner.RunTest((driver) =>
            {
                // Opens the shared page and sets the two parts to Text and Grid, the same starting
                // modes as in BasicTest.
                HomePage page = new HomePage(driver, FOLDERID, PAGENAME);
                page.WaitForPortalSpinner(TimeSpan.FromSeconds(5));
                ReportViewerPart reportViewerWithDefaultTextView = page.GetComponentByID<ReportViewerPart>("7fe9971a-55b5-4e85-9bf4-63ba475e42cf");
                reportViewerWithDefaultTextView.ReportViewer.ReportViewMode = ReportViewMode.Text;
                ReportViewerPart reportViewerWithDefaultDataView = page.GetComponentByID<ReportViewerPart>("4619d969-af9a-40e4-a326-61bb1b59dcfc");
                reportViewerWithDefaultDataView.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                // Four rows is the baseline count, also used after the switch at 386 and after
                // cancelling the delete at 396.
                FrameworkUnitTestAssertion.Assert(reportViewerWithDefaultTextView.ReportViewer.TextView.IsNumberOfRowsMatched(4), string.Format("Fail :Expected Number of Rows on report load as 4, but getting {0} ", reportViewerWithDefaultTextView.ReportViewer.TextView.NumberOfRows));

                // Row ID "2" is the third row in the failure text. ClickOnTextOfRow clicks the
                // row's text, and this test checks what appears after that click.
                reportViewerWithDefaultTextView.ReportViewer.TextView.ClickOnTextOfRow("2");
                // The menu model is built right after the click, and IsVisibleWithWait(2) gives it
                // two seconds to appear, so a menu that appears later than that does not fail this
                // assertion.
                ContextMenu contextMenu = new ContextMenu(driver);
                // Negated check: the test expects no action menu for this part after a text click.
                FrameworkUnitTestAssertion.Assert(!contextMenu.IsVisibleWithWait(2), "Fail: Action Menu is displayed after clicking on text of third row of reportViewerWithDefaultTextView, even after making its 'Always Show Action on Row' property as False.");

                // Switching to Text View from data view - wher Always Show Action is True
                // Verfying Action is displayed after switching to Text View when "Always Show Action on Row" setting is getting inherit from Report Setting.

                CommonReportViewTest.SwitchViewMode(ReportViewMode.Text, reportViewerWithDefaultDataView);
                // The load check after the switch reads the text-view part, while the row count on
                // the next line reads the data-view part that was just switched.
                FrameworkUnitTestAssertion.Assert(reportViewerWithDefaultTextView.ReportViewer.TextView.IsViewLoaded(), "Fail: Report viewer does not loaded on the page with text list view. ");
                // The switched part must show the same four rows as the text-view part showed at
                // 375.
                FrameworkUnitTestAssertion.Assert(reportViewerWithDefaultDataView.ReportViewer.TextView.IsNumberOfRowsMatched(4), string.Format("Fail: Expected Number of Rows on report after switching from Data to Text View as 4, but getting {0} ", reportViewerWithDefaultDataView.ReportViewer.TextView.NumberOfRows));

                // Row ID "3" is the fourth row. A fresh ContextMenu is built after this click,
                // with a five-second visibility wait.
                reportViewerWithDefaultDataView.ReportViewer.TextView.ClickOnTextOfRow("3");
                contextMenu = new ContextMenu(driver);
                // On this part the menu must appear after a text click, the opposite of the result
                // expected at 379.
                FrameworkUnitTestAssertion.Assert(contextMenu.IsVisibleWithWait(5), "Fail: Action Menu is not displayed after clicking on text of fourth row of reportViewerWithDefaultTextView, even after making its 'Always Show Action on Row' property as True.");
                // Delete must be listed before it is clicked on the next line.
                FrameworkUnitTestAssertion.Assert(contextMenu.HasActionPresent("Delete"), "Fail : Delete action is not present on action menu");
                // Clicking Delete must open a confirmation dialog, which the test reads and then
                // cancels below.
                contextMenu.ClickOnAction("Delete");
                // ConfirmBoxDialog is built from the page object rather than from the driver like
                // the menu and group action models.
                ConfirmBoxDialog dlg = new ConfirmBoxDialog(page);
                // GetTitle is called once in the condition and again in the concatenated message,
                // and both run before Assert is entered.
                FrameworkUnitTestAssertion.Assert(dlg.GetTitle().Equals("Delete"), "Fail: Tiltle of confirmation dialog is not matched , expected Title as 'Delete' but getting " + dlg.GetTitle());
                // Answering No must leave the data unchanged, so the next line expects the same
                // four rows as before the click.
                dlg.ClickNo();
                // Reads NumberOfRows directly right after ClickNo, without a wait method.
                FrameworkUnitTestAssertion.Assert(reportViewerWithDefaultDataView.ReportViewer.TextView.NumberOfRows == 4, string.Format("Fail :Expected Number of Rows on report as 4, but getting {0} ", reportViewerWithDefaultDataView.ReportViewer.TextView.NumberOfRows));
            });
        }

        /// <summary>
        /// Uses a page with two parts. The first is switched from grid to text and grouped by a
        /// field: four headers must appear in a fixed order, reset must become enabled, grouping by
        /// another field must give two headers, and grouped records must survive a refresh. The
        /// second part must not show the group option.
        /// </summary>
        [Test]
        /* Test :  1. View setting - showing grouping option (true or false)
         *         2. Get and verify the grouped headers.
        */
        public void GroupingScenariosTest()
        {
            WebTestRunner.RunTest((driver) =>
            {
                // This page name is shared with ExpandCollapseScenarios, and both tests use
                // component ID 4936b66d-8d21-4bd4-a266-ea1e7f7dacf1 on it.
                HomePage page = new HomePage(driver, FOLDERID, "TextViewGroupingScenariosTestPage");
                page.WaitForPortalSpinner(TimeSpan.FromSeconds(5));

                // This part starts in Grid at 414 and is switched to text at runtime. The part on
                // the next line is set directly to Text and is used only at the end to check that
                // the group option is hidden.
                ReportViewerPart reportViewerWithTextViewAndGroupOption = page.GetComponentByID<ReportViewerPart>("4936b66d-8d21-4bd4-a266-ea1e7f7dacf1");
                ReportViewerPart reportViewerWithDataViewAndTextViewBothAllow = page.GetComponentByID<ReportViewerPart>("196e5f67-5327-422d-81ea-512dc4d22aca");

                // Grid is assigned first, so the following GridView load check and the runtime
                // switch at 422 act on a part that starts in grid mode.
                reportViewerWithTextViewAndGroupOption.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                reportViewerWithDataViewAndTextViewBothAllow.ReportViewer.ReportViewMode = ReportViewMode.Text;
                // Both parts are checked at part level and at view level before any grouping, each
                // against the view matching its assigned mode.
                FrameworkUnitTestAssertion.Assert(reportViewerWithTextViewAndGroupOption.ReportViewer.IsReportViewerPartLoaded(), "TextViewGroupingScenariosTestPage not loaded");
                FrameworkUnitTestAssertion.Assert(reportViewerWithTextViewAndGroupOption.ReportViewer.GridView.IsViewLoaded(), "Report Viewer not loaded with Grid View");
                FrameworkUnitTestAssertion.Assert(reportViewerWithDataViewAndTextViewBothAllow.ReportViewer.IsReportViewerPartLoaded(), "Report viewer part is not loaded");
                FrameworkUnitTestAssertion.Assert(reportViewerWithDataViewAndTextViewBothAllow.ReportViewer.TextView.IsViewLoaded(), "Report Viewer not loaded with Text View");

                // Switch mode from Grid View to Text View from the Configuration setting.
                CommonReportViewTest.SwitchViewMode(ReportViewMode.Text, reportViewerWithTextViewAndGroupOption);
                // A spinner wait follows the runtime switch before the text-view load check.
                reportViewerWithTextViewAndGroupOption.ReportViewer.WaitUntilSpinnerGone();
                // The failure text names a different part than the one this check reads.
                FrameworkUnitTestAssertion.Assert(reportViewerWithTextViewAndGroupOption.ReportViewer.TextView.IsViewLoaded(), "Fail: reportViewerWithDefaultDataView as TextView is not loaded , after Changing mode at runtime. ");

                // Verifying group option is displayed in config box
                reportViewerWithTextViewAndGroupOption.ReportViewer.ReportHeader.ClickOnConfigurationIcon();
                // The group option must be visible in the configuration dialog for this part once
                // it is in text mode.
                FrameworkUnitTestAssertion.Assert(reportViewerWithTextViewAndGroupOption.ReportViewer.ReportHeader.IsGroupOptionDisplayed(), "Fail: Group option is not displayed on text view even after 'Show Grouping Option' as true ");

                // Perform the Group By operation on the reportViewerTextViewGroupableFalse
                reportViewerWithTextViewAndGroupOption.ReportViewer.ReportHeader.ClickOnGroupOptionDropdownArrow();
                // The field list (layer) must appear after the dropdown arrow is clicked and
                // before a field is selected.
                FrameworkUnitTestAssertion.Assert(reportViewerWithTextViewAndGroupOption.ReportViewer.ReportHeader.IsLayerDisplayed(), "Fail: Layer is not displayed after click on dropdown arrow button. ");
                // Grouping by "Entity Type Short Name" yields the four headers checked below.
                reportViewerWithTextViewAndGroupOption.ReportViewer.ReportHeader.SelectGroupByField("Entity Type Short Name");
                // The configuration icon is clicked again here and before each later read. At 456
                // the dialog is asserted displayed after the fifth click in this sequence (427,
                // 434, 441, 446 and 455).
                reportViewerWithTextViewAndGroupOption.ReportViewer.ReportHeader.ClickOnConfigurationIcon();
                // The selected field is read back from the header and compared as text with the
                // name chosen at 433.
                string selectedGroupedField = reportViewerWithTextViewAndGroupOption.ReportViewer.ReportHeader.GetSelectedGroupByField();
                FrameworkUnitTestAssertion.Assert(selectedGroupedField == "Entity Type Short Name", "Fail: Selected group by field value does not matched. Expected is 'Entity Type Short Name' and actual is '" + selectedGroupedField + "'.");

                #region Verifying the group syntax as specified in report setting and, also verifying the Total Number of Grouped By header.

                // Verifying group count
                reportViewerWithTextViewAndGroupOption.ReportViewer.ReportHeader.ClickOnConfigurationIcon();
                // TotalGroupHeaders returns the header texts. The length check here is followed by
                // an ordered comparison of the same call's result at 449.
                string[] totalGrouped = reportViewerWithTextViewAndGroupOption.ReportViewer.TextView.TotalGroupHeaders();
                // Four headers are expected for this grouping, and the array at 447 names them in
                // order.
                FrameworkUnitTestAssertion.Assert(totalGrouped.Length == 4, "Fail: Expected Length is : '4' , Actual Length is : " + totalGrouped.Length.ToString());

                // Verifying Unique Name of each grouped
                reportViewerWithTextViewAndGroupOption.ReportViewer.ReportHeader.ClickOnConfigurationIcon();
                // Expected order of group headers. SequenceEqual compares element by element, so
                // four correct names in another order still fail at 449.
                String[] expected = { "Flow" , "Form" , "Report" , "Rule" };
                // Reads the headers a second time, after another configuration-icon click, rather
                // than reusing totalGrouped.
                string[] actual = reportViewerWithTextViewAndGroupOption.ReportViewer.TextView.TotalGroupHeaders();
                // Ordered comparison: the actual header texts must match the expected array
                // exactly and in the same order.
                FrameworkUnitTestAssertion.Assert(actual.SequenceEqual(expected), "Fail: Grouped headers does not matched.");
                #endregion 

                #region Verfifying reset setting - after group by OPERATION

                // Verifying reset setting is ENABLED after Group By operation.
                reportViewerWithTextViewAndGroupOption.ReportViewer.ReportHeader.ClickOnConfigurationIcon(); 
                // The dialog must be open with true before reset is checked as enabled and then
                // clicked.
                FrameworkUnitTestAssertion.Assert(reportViewerWithTextViewAndGroupOption.ReportViewer.ReportHeader.IsReportHeaderDialogDisplayedWithWait(true), "Fail : Configuration box is not displayed after clicking on configuration icon");
                // Grouping counts as a runtime change, so reset must be enabled before it is used
                // at 460.
                FrameworkUnitTestAssertion.Assert(reportViewerWithTextViewAndGroupOption.ReportViewer.ReportHeader.IsResetSettingEnabled(), "Fail: After applying the grouping option the reset icon does not enable");

                // Resetting the applied Grouping
                reportViewerWithTextViewAndGroupOption.ReportViewer.ReportHeader.Reset();
                // Waits after the reset before the part is looked up again below.
                reportViewerWithTextViewAndGroupOption.ReportViewer.WaitUntilSpinnerGone();
                #endregion

                #region Verifying Reset still working properly since the report is still in data view so verifying applied grouping before switching to text view

                // After reset the part is looked up again, assigned Grid, then switched back to
                // text, the same starting point as at 414 to 422.
                reportViewerWithTextViewAndGroupOption = page.GetComponentByID<ReportViewerPart>("4936b66d-8d21-4bd4-a266-ea1e7f7dacf1");
                // Grid is assigned before the switch, mirroring the first half of the test.
                reportViewerWithTextViewAndGroupOption.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                // Switches the freshly looked-up part from grid to text, as before the first
                // grouping.
                CommonReportViewTest.SwitchViewMode(ReportViewMode.Text, reportViewerWithTextViewAndGroupOption);
                // Spinner wait after the switch, before the load check on the next line.
                reportViewerWithTextViewAndGroupOption.ReportViewer.WaitUntilSpinnerGone();
                // Text view must load again after reset and switch before the second grouping
                // sequence begins.
                FrameworkUnitTestAssertion.Assert(reportViewerWithTextViewAndGroupOption.ReportViewer.TextView.IsViewLoaded(), "Fail: reportViewerWithDefaultDataView as TextView is not loaded , after Changing mode at runtime. ");

                // Perform Group By Operation
                reportViewerWithTextViewAndGroupOption.ReportViewer.ReportHeader.ClickOnConfigurationIcon();
                // Opens the field list again for the second grouping, which uses a different
                // field.
                reportViewerWithTextViewAndGroupOption.ReportViewer.ReportHeader.ClickOnGroupOptionDropdownArrow();
                // The list must be displayed before a field is selected at 476.
                FrameworkUnitTestAssertion.Assert(reportViewerWithTextViewAndGroupOption.ReportViewer.ReportHeader.IsLayerDisplayed(), "Fail: Layer is not Displayed , after Click on Dropdown Arrow Button. ");
                // Grouping by "State" yields two headers on this data, against four for "Entity
                // Type Short Name".
                reportViewerWithTextViewAndGroupOption.ReportViewer.ReportHeader.SelectGroupByField("State");
                // Icon click before the headers are read, as in the first sequence.
                reportViewerWithTextViewAndGroupOption.ReportViewer.ReportHeader.ClickOnConfigurationIcon();
                // The header count for the "State" grouping is read here and checked on the next
                // line.
                string[] totalGroupedByState = reportViewerWithTextViewAndGroupOption.ReportViewer.TextView.TotalGroupHeaders();
                // The length must be 2 for the "State" grouping.
                FrameworkUnitTestAssertion.Assert(totalGroupedByState.Length == 2, "Fail: Expected Length is : '2' , Actual Length is : " + totalGroupedByState.Length.ToString());

                // Converting data from remote to local
                reportViewerWithTextViewAndGroupOption.ReportViewer.ReportHeader.ClickOnConfigurationIcon();
                // Opens the dropdown again so the grouping can be changed back to "Entity Type
                // Short Name".
                reportViewerWithTextViewAndGroupOption.ReportViewer.ReportHeader.ClickOnGroupOptionDropdownArrow();
                // The field list must be visible again before the field change.
                FrameworkUnitTestAssertion.Assert(reportViewerWithTextViewAndGroupOption.ReportViewer.ReportHeader.IsLayerDisplayed(), "Fail: Layer is not Displayed , after Click on Dropdown Arrow Button. ");
                // Regrouping by "Entity Type Short Name" restores the four headers and, within
                // "Flow", the records checked below.
                reportViewerWithTextViewAndGroupOption.ReportViewer.ReportHeader.SelectGroupByField("Entity Type Short Name");
                // Spinner wait after the field change, before the records are read.
                reportViewerWithTextViewAndGroupOption.ReportViewer.WaitUntilSpinnerGone();
                // Icon click before the records are read from the text view.
                reportViewerWithTextViewAndGroupOption.ReportViewer.ReportHeader.ClickOnConfigurationIcon();
                // Expected records under the "Flow" header, in order, since SequenceEqual is
                // order-sensitive.
                string[] expectedGroupedVal = { "Simple Test Flow", "AdvancedMaskedFlow", "TexboxFlow", "ImageFlow" };
                // TotalGroupedRecords takes a header name and returns the record texts under it.
                string[] actualGroupedVal = reportViewerWithTextViewAndGroupOption.ReportViewer.TextView.TotalGroupedRecords("Flow");
                // The records under "Flow" must match the expected list in order.
                FrameworkUnitTestAssertion.Assert(actualGroupedVal.SequenceEqual(expectedGroupedVal), "Fail: Grouped records does not matched.");

                // Resetting to the default operation which is applied applied on remote data.
                reportViewerWithTextViewAndGroupOption.ReportViewer.ReportHeader.Refresh();
                // After the header refresh both the header list and the "Flow" records must still
                // equal the earlier arrays, so grouping is expected to survive a refresh.
                reportViewerWithTextViewAndGroupOption.ReportViewer.WaitUntilSpinnerGone();
                // The variable actual is reused and compared with expected, the array from 447.
                actual = reportViewerWithTextViewAndGroupOption.ReportViewer.TextView.TotalGroupHeaders();
                // Same ordered header comparison as at 449, now after the refresh.
                FrameworkUnitTestAssertion.Assert(actual.SequenceEqual(expected), "Fail: Grouped headers does not matched.");
                // The "Flow" records are read again after the refresh.
                actualGroupedVal = reportViewerWithTextViewAndGroupOption.ReportViewer.TextView.TotalGroupedRecords("Flow");
                // The records must match the same expected list as at 490.
                FrameworkUnitTestAssertion.Assert(actualGroupedVal.SequenceEqual(expectedGroupedVal), "Fail: Grouped records does not matched.");
                
                // Verifying reset setting is ENABLED after Group By operation.
                reportViewerWithTextViewAndGroupOption.ReportViewer.ReportHeader.ClickOnConfigurationIcon();
                // The dialog must be displayed before reset is checked as enabled.
                FrameworkUnitTestAssertion.Assert(reportViewerWithTextViewAndGroupOption.ReportViewer.ReportHeader.IsReportHeaderDialogDisplayedWithWait(true), "Fail : Configuration box is not displayed after clicking on configuration icon");
                // The grouping still counts as a runtime change after the refresh, so reset must
                // be enabled.
                FrameworkUnitTestAssertion.Assert(reportViewerWithTextViewAndGroupOption.ReportViewer.ReportHeader.IsResetSettingEnabled(),"Fail: After applying the grouping option the reset icon does not enable");

                // Resetting the applied Grouping
                reportViewerWithTextViewAndGroupOption.ReportViewer.ReportHeader.Reset();
                #endregion

                #region Verifying the group option visiblity on Text View 
                // The second part was assigned Text at 415 and is not changed by the grouping
                // steps above.
                reportViewerWithDataViewAndTextViewBothAllow.ReportViewer.ReportHeader.ClickOnConfigurationIcon();
                // Dialog-open check on the second part before its group option is inspected.
                FrameworkUnitTestAssertion.Assert(reportViewerWithDataViewAndTextViewBothAllow.ReportViewer.ReportHeader.IsReportHeaderDialogDisplayedWithWait(true), "Fail : Configuration box is not displayed after clicking on configuration icon");
                // Negated check: this part's configuration dialog must not offer the group option.
                FrameworkUnitTestAssertion.Assert(!reportViewerWithDataViewAndTextViewBothAllow.ReportViewer.ReportHeader.IsGroupOptionDisplayed(), "Fail: Group option is displayed on text view even after 'Show Grouping Option' as false");
                #endregion
            });
        }

        /// <summary>
        /// Loads a part configured for local paging, confirms its text view loads, and hands the
        /// shared pagination checks to CommonReportViewTest.
        /// </summary>
        [Test]
        /* Test for pagination on Text View with Pagination type = Local
         */

        public void PaginationBarTest()
        {
            WebTestRunner.RunTest((driver) =>
            {
                // Uses a page name that only this test opens.
                HomePage page = new HomePage(driver, FOLDERID, "PaginationTestPage");
                page.WaitForPortalSpinner(TimeSpan.FromSeconds(5));
                // This component ID appears only in this test.
                ReportViewerPart reportViewerWithPaginationAsLocal = page.GetComponentByID<ReportViewerPart>("c79379f8-80f4-473f-bbb1-bcfd62d18def");
                reportViewerWithPaginationAsLocal.ReportViewer.ReportViewMode = ReportViewMode.Text;
                // The TextView is stored once and reused for the load check and for the helper
                // call, which also receives its Pagination property.
                TextView textViewPaginationLocal = reportViewerWithPaginationAsLocal.ReportViewer.TextView;
                // The text view must load before the pagination helper runs.
                FrameworkUnitTestAssertion.Assert(textViewPaginationLocal.IsViewLoaded(), "Fail: reportViewer with text view does not loaded on the page. ");
                // Passes the view, ReportViewMode.Blurb, the part and the view's Pagination
                // object; the trailing comment gives the reason for this mode value.
                CommonReportViewTest.PaginationBarBasicTest(textViewPaginationLocal, ReportViewMode.Blurb, reportViewerWithPaginationAsLocal, textViewPaginationLocal.Pagination); // as report Viewer is displaying text view by default
             });
        }

        /// <summary>
        /// Loads a part with a runtime filter in text mode and runs CommonReportViewTest's
        /// pagination-with-filter sequence on it, then resets the part's runtime settings in a
        /// finally block.
        /// </summary>
        [Test]
        /* Test For Pagination Bar on Text View, Having Paging type as " Remote/Local" and Query with Runtime FILTER.
            1.) Set "Enable Runtime Filter" = True.
            2.) Initial Query with Filter IL = false -> Result 1 row
            3.) Query on Runtime Filter. -> Result = 3 Rows
        */
        public void PaginationWithRuntimeFilterTest()
        {
            WebTestRunner.RunTest((driver) =>
            {
                // Uses a page name that only this test opens.
                HomePage page = new HomePage(driver, FOLDERID, "PaginationWithRuntimeFilter");
                page.WaitForPortalSpinner(TimeSpan.FromSeconds(5));
                // This component ID is looked up here and again in the cleanup below.
                ReportViewerPart reportViewer = page.GetComponentByID<ReportViewerPart>("81b78f9d-d34b-4a07-85ad-e5db768c9a61");
                reportViewer.ReportViewer.ReportViewMode = ReportViewMode.Text;
                // The view and header are taken into locals once, right after the mode assignment.
                TextView textView = reportViewer.ReportViewer.TextView;
                ReportHeader reportHeader = reportViewer.ReportViewer.ReportHeader;
                // The text view must load before the shared filter helper runs.
                FrameworkUnitTestAssertion.Assert(textView.IsViewLoaded(), "Fail: reportViewer with text view does not loaded on the page. ");
               
                // The helper call is the only statement in the try, so a failing load check above
                // skips the finally reset.
                try
                {
                    // Unlike the other helper calls in this class, this one also receives the page
                    // object.
                    CommonReportViewTest.PaginationBarWithRunTimeFilterTest(textView, ReportViewMode.Text, reportViewer, textView.Pagination,page);
                }
                finally
                {
                    // Resets through the part variable's own header, not the reportHeader local,
                    // and then looks the part up again.
                    reportViewer.ReportViewer.ReportHeader.ClickOnConfigurationIcon().Reset();
                    // Fresh lookup after the reset, as after the other resets in this class.
                    reportViewer = page.GetComponentByID<ReportViewerPart>("81b78f9d-d34b-4a07-85ad-e5db768c9a61");
                    // Text is assigned again after the lookup, the mode this test started with.
                    reportViewer.ReportViewer.ReportViewMode = ReportViewMode.Text;
                }
            });
        }

        /// <summary>
        /// Checks selection passed from two parent parts to two child parts, all in text mode. With
        /// automatic first-row selection on, the child must show the value for parent row 0, then
        /// for row 2 once that row is selected. With it off, the child must show no data until a
        /// parent row is clicked. Each child is also checked in grid mode.
        /// </summary>
        [Test]
        /* Test For Selection Bus on Text View. Data View and text view, Both are allow
             (a) Remote Selection Source - Automatic Selection
            "ParentWithAutoSelectFirstRowAsTrue :- AutoSelectFirstRow = True"
            "ParentWithAutoSelectFirstRowAsFalse :-  AutoSelectFirstRow = False"
            "ChildWithAutoSelectFirstRowAsTrue :-  Input Mapping = Remote Selected"
            "ChildWithAutoSelectFirstRowAsFalse:- Input Mapping = Remote Selected" 
            */
        public void SelectionBusTest()
        {          
            WebTestRunner.RunTest((driver) =>
            {
                // Uses a page name that only this test opens.
                HomePage page = new HomePage(driver, FOLDERID, "SelectionBusTestingPage");
                // The only call in this class to WaitForPortalSpinner without a timeout argument.
                page.WaitForPortalSpinner();

                // All four parts are looked up, assigned Text and checked for load before any
                // selection check.
                ReportViewerPart parentWithAutoSelectFirstRowAsTrue = page.GetComponentByID<ReportViewerPart>("79f5fa70-3005-4537-8abe-c66235bf9a61");
                parentWithAutoSelectFirstRowAsTrue.ReportViewer.ReportViewMode = ReportViewMode.Text;
                FrameworkUnitTestAssertion.Assert(parentWithAutoSelectFirstRowAsTrue.ReportViewer.TextView.IsViewLoaded(), "Fail: Report viewer as 'ParentWithAutoSelectFirstRowAsTrue' does not loaded on the page.");
                
                // Second parent part, looked up and loaded in text mode like the first.
                ReportViewerPart parentWithAutoSelectFirstRowAsFalse = page.GetComponentByID<ReportViewerPart>("a154f097-36f3-41cc-bbfd-02d583de6bb7");
                // Text is assigned before the load check on the next line.
                parentWithAutoSelectFirstRowAsFalse.ReportViewer.ReportViewMode = ReportViewMode.Text;
                // The part must load in text view.
                FrameworkUnitTestAssertion.Assert(parentWithAutoSelectFirstRowAsFalse.ReportViewer.TextView.IsViewLoaded(), "Fail: Report viewer as 'ParentWithAutoSelectFirstRowAsFalse' does not loaded on the page.");

                // First child part, looked up and loaded in text mode.
                ReportViewerPart childWithAutoSelectFirstRowAsTrue = page.GetComponentByID<ReportViewerPart>("0005bc07-488e-4f93-b25a-c3651b287699");
                // Text is assigned before the load check on the next line.
                childWithAutoSelectFirstRowAsTrue.ReportViewer.ReportViewMode = ReportViewMode.Text;
                // The part must load in text view.
                FrameworkUnitTestAssertion.Assert(childWithAutoSelectFirstRowAsTrue.ReportViewer.TextView.IsViewLoaded(), "Fail: Report viewer as 'ChildWithAutoSelectFirstRowAsTrue' does not loaded on the page.");
                
                // Second child part, looked up and loaded in text mode.
                ReportViewerPart childWithAutoSelectFirstRowAsFalse = page.GetComponentByID<ReportViewerPart>("b15263da-a763-486c-8e6e-872e4044a71a");
                // Text is assigned before the load check on the next line.
                childWithAutoSelectFirstRowAsFalse.ReportViewer.ReportViewMode = ReportViewMode.Text;
                // The part must load in text view.
                FrameworkUnitTestAssertion.Assert(childWithAutoSelectFirstRowAsFalse.ReportViewer.TextView.IsViewLoaded(), "Fail: Report viewer as 'ChildWithAutoSelectFirstRowAsFalse' does not loaded on the page.");

                // Verfying Parent with AutoSelectionFirstRow as 'TRUE'
                FrameworkUnitTestAssertion.Assert(parentWithAutoSelectFirstRowAsTrue.ReportViewer.TextView.HasRowSelectedWithWait("0", TimeSpan.FromSeconds(10)),
                    "Fail: First row is not selected by default on ParentWithAutoSelectFirstRowAsTrue report viewer.");                
                // With row 0 selected automatically on the parent, the child must show one row
                // with the entity name for that parent row.
                childWithAutoSelectFirstRowAsTrue.ReportViewer.TextView.AssertExpectedRowValues(new string[] { "Entity Name: Ducati" },
                    "Fail: Not getting expected rows value on ChildWithAutoSelectFirstRowAsTrue report viewer, when first row is default selected on ParentWithAutoSelectFirstRowAsTrue report viewer."
                );

                // Selecting parent row 2 (the third row) must change the child to the row for that
                // selection; the wait and spinner checks below come between the click and the row
                // assertion.
                parentWithAutoSelectFirstRowAsTrue.ReportViewer.TextView.SelectRowById("2");
                // The parent selection of row 2 must be confirmed within ten seconds.
                FrameworkUnitTestAssertion.Assert(parentWithAutoSelectFirstRowAsTrue.ReportViewer.TextView.HasRowSelectedWithWait("2", TimeSpan.FromSeconds(10)),
                    "Fail: Third row is not selected after clicking on it on ParentWithAutoSelectFirstRowAsTrue report viewer.");
                // The spinner wait here is called on the child ReportViewerPart itself, not on its
                // ReportViewer.
                childWithAutoSelectFirstRowAsTrue.WaitUntilSpinnerGone();
                // The trailing 5 is an extra argument to AssertExpectedRowValues that BasicTest's
                // two-argument call does not pass.
                childWithAutoSelectFirstRowAsTrue.ReportViewer.TextView.AssertExpectedRowValues(new string[] { "Entity Name: Yamaha" },
                    "Fail: Not getting expected rows value on ChildWithAutoSelectFirstRowAsTrue report viewer, when Third row is selected on ParentWithAutoSelectFirstRowAsTrue report viewer.",5
                   );

                // Switching to Data View to assert the data correctness
                CommonReportViewTest.SwitchViewMode(ReportViewMode.Grid, childWithAutoSelectFirstRowAsTrue);
                // The child must load in grid view after the switch from text view.
                FrameworkUnitTestAssertion.Assert(childWithAutoSelectFirstRowAsTrue.ReportViewer.GridView.IsViewLoaded(), "Fail: ChildWithAutoSelectFirstRowAsTrue report viewer is not loaded in grid view after switching mode from text list view.");
                // AssertColumnValues reads the "Entity Name" column starting at row 0 and expects
                // the same single value the text view showed just above.
                childWithAutoSelectFirstRowAsTrue.ReportViewer.GridView.AssertColumnValues("Entity Name", 0, new string[] {"Yamaha" }, 
                    "Fail: Not getting expected row value on Grid view of ChildWithAutoSelectFirstRowAsTrue report viewer, when Third row is selected on ParentWithAutoSelectFirstRowAsTrue report viewer.",5);
                
                // Verfying Parent with AutoSelectionFirstRow as FALSE.
                FrameworkUnitTestAssertion.Assert(!parentWithAutoSelectFirstRowAsFalse.ReportViewer.TextView.HasRowSelected("0"),
                    "Fail: On ParentWithAutoSelectFirstRowAsFalse report viewer first row is selected, expected no row to be selected by default .");
                // With no row selected on the second parent, its child must show the no-data state
                // within five seconds.
                FrameworkUnitTestAssertion.Assert(childWithAutoSelectFirstRowAsFalse.ReportViewer.TextView.HasNoDataWithWait(5), 
                    "Fail: 'No Data To Display' message is not shown on ChildWithAutoSelectFirstRowAsFalse report viewer, when no row is selected on ParentWithAutoSelectFirstRowAsFalse report viewer.");

                // This parent gets its selection through ClickOnTextOfRow, unlike the first
                // parent's SelectRowById.
                parentWithAutoSelectFirstRowAsFalse.ReportViewer.TextView.ClickOnTextOfRow("1");
                // The click must select row 1, confirmed within ten seconds.
                FrameworkUnitTestAssertion.Assert(parentWithAutoSelectFirstRowAsFalse.ReportViewer.TextView.HasRowSelectedWithWait("1", TimeSpan.FromSeconds(10)),
                    "Fail: Second row is not selected after clicking on it on ParentWithAutoSelectFirstRowAsFalse report viewer.");
                // The child's spinner wait comes before its rows are read.
                childWithAutoSelectFirstRowAsFalse.WaitUntilSpinnerGone();
                // The single expected row is the value passed for parent row 1 through the input
                // mapping.
                childWithAutoSelectFirstRowAsFalse.ReportViewer.TextView.AssertExpectedRowValues(new string[] { "Character: *" },
                    "Fail: Not getting expected rows value on ChildWithAutoSelectFirstRowAsFalse report viewer, when Second row is selected on ParentWithAutoSelectFirstRowAsFalse report viewer.",5);               

                // Switching to Data View to assert the data correctness
                CommonReportViewTest.SwitchViewMode(ReportViewMode.Grid, childWithAutoSelectFirstRowAsFalse);
                // The second child must also load in grid view after switching.
                FrameworkUnitTestAssertion.Assert(childWithAutoSelectFirstRowAsFalse.ReportViewer.GridView.IsViewLoaded(), "Fail: ChildWithAutoSelectFirstRowAsFalse report viewer is not loaded in grid view after switching mode from text list view.");
                // The grid's "Character" column at row 0 must match the text-view value at 628.
                childWithAutoSelectFirstRowAsFalse.ReportViewer.GridView.AssertColumnValues("Character", 0, new string[] { "*" },
                    "Fail: Not getting expected row value on Grid view of ChildWithAutoSelectFirstRowAsFalse report viewer, when second row is selected on ParentWithAutoSelectFirstRowAsFalse report viewer.",5);
            });
        }

        /// <summary>
        /// Starts one flow by ID to change flow environment settings, loads a part fed with invalid
        /// data in text mode, checks that it loads, and runs CommonReportViewTest's invalid-data
        /// checks. A second flow is started in a finally block to undo the settings.
        /// </summary>
        [Test]
        /* Test for report with Invalid Data.
        1.) Empty Input Mapping, Expected Result = No Data on Report.
        2.) Empty Schema, Expected Result = Report Header, No Header for Value.
        5.) Invalid Input Mapping, Expected Result = Validation Message about Missing Requirement
        6.) Not enough Input Mapping, Expected Result = Validation message about missing requirement
        7.) Exception happens in Provider , Expected Result = Show Error Message
        */
        public void BasicTestWithInvalidData()
        {
            WebTestRunner.RunTest((driver) =>
            {
                /* Pre-requisite - Changing the Flow Environment Setting
                1.) Flow - WebTest_ReportViewerTest,  Changed flow setting via this flow
                2.) After Input Mapping gets change, flow setting gets reset.
                3.) Flow Environment setting - ISVDEFAULT = true, ISVDATAREMOTEPAGING = false, INITFORMLOCAL = false, SKIPINITIALQUERY = false.
                4.) Setting group name - "WebTest_ReportViewerTest". */

                FlowEngine.Start("e437dfbd-4f0b-11e9-9c74-902b34b3f4ae");
                
                // The page is opened after the first FlowEngine.Start, so the part loads with the
                // settings that flow applies.
                HomePage page = new HomePage(driver, FOLDERID, "TextListViewWithInvalidData");
                page.WaitForPortalSpinner(TimeSpan.FromSeconds(5));
                // This component ID appears only in this test.
                ReportViewerPart reportViewerWithInvalidData = page.GetComponentByID<ReportViewerPart>("9f5d8c3b-ce28-440b-bf72-290d947105c3");
                reportViewerWithInvalidData.ReportViewer.ReportViewMode = ReportViewMode.Text;
                // Spinner wait after the mode assignment, before the three load checks.
                reportViewerWithInvalidData.ReportViewer.WaitUntilSpinnerGone();
                // Part-level load check, before the text-view and data checks.
                FrameworkUnitTestAssertion.Assert(reportViewerWithInvalidData.ReportViewer.IsReportViewerPartLoaded(), "Report viewer with invalid data on the report not loaded");
                // The text view must be loaded.
                FrameworkUnitTestAssertion.Assert(reportViewerWithInvalidData.ReportViewer.TextView.IsViewLoaded(), "Report Viewer not loaded with Text List View");
                // IsDataLoaded(5) must hold even for invalid data; the message describes its
                // failure.
                FrameworkUnitTestAssertion.Assert(reportViewerWithInvalidData.ReportViewer.IsDataLoaded(5), "Fail: Report data is not loaded when it has invalid data");
                // The view is held in a local and passed to the helper below.
                TextView textView = reportViewerWithInvalidData.ReportViewer.TextView;
                // Only the helper call is inside the try, so the cleanup flow in finally runs when
                // the helper fails but not when a step between the first flow start and this line
                // fails.
                try
                {
                    // Passes the view, Text mode, the part and the driver to the shared
                    // invalid-data checks.
                    CommonReportViewTest.BasicTestWithInvalidData(textView, ReportViewMode.Text, reportViewerWithInvalidData, driver);
                }
                finally
                {
                    // Clear flow environment setting.
                    FlowEngine.Start("1f1dd011-4fc3-11e9-9c74-902b34b3f4ae");
                }
            });
        }

        /// <summary>
        /// On the grouping page, switches the first part from grid to text, groups by a field and
        /// toggles the Flow, Form and Report headers. The resulting states must survive a refresh
        /// and enabling multi-select mode, and a finally block resets the part and puts it back in
        /// grid mode.
        /// </summary>
        [Test]
        /* Test For Expand / Collapse scenarios:
         * 1. Grouping (groupable = true) - with visiblity on Data View and Text List View, group operation 
         * 2. Expand / Collapse on Header and Row
         * 3. In Multi-select mode, group states stay as they were
         */
        public void ExpandCollapseScenarios()
        {
            WebTestRunner.RunTest((driver) =>
            {
                // Same page and part as GroupingScenariosTest, with a ten-second portal spinner
                // wait instead of five.
                HomePage page = new HomePage(driver, FOLDERID, "TextViewGroupingScenariosTestPage");
                page.WaitForPortalSpinner(TimeSpan.FromSeconds(10));

                // The part is assigned Grid and checked in grid view before the try starts.
                ReportViewerPart reportViewerWithTextViewAndGroupOption = page.GetComponentByID<ReportViewerPart>("4936b66d-8d21-4bd4-a266-ea1e7f7dacf1");
                // Grid is the part's starting mode, and the finally block restores it.
                reportViewerWithTextViewAndGroupOption.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                // The part must load in its default grid view.
                FrameworkUnitTestAssertion.Assert(reportViewerWithTextViewAndGroupOption.ReportViewer.GridView.IsViewLoaded(), "Fail: Report viewer is not loaded in default grid view.");
                // Everything from the runtime switch onward is inside the try, so the finally
                // reset and mode restore run even if a group-state assertion fails.
                try
                {
                    // Switch mode from Grid View to Text View from the Configuration setting.
                    CommonReportViewTest.SwitchViewMode(ReportViewMode.Text, reportViewerWithTextViewAndGroupOption);
                    // The text view must load after the runtime switch.
                    FrameworkUnitTestAssertion.Assert(reportViewerWithTextViewAndGroupOption.ReportViewer.TextView.IsViewLoaded(), "Fail: reportViewerWithDefaultDataView as TextView is not loaded , after Changing mode at runtime. ");

                    // Verifying group option is displayed in config box
                    reportViewerWithTextViewAndGroupOption.ReportViewer.ReportHeader.ClickOnConfigurationIcon();
                    // The group option must be visible in the configuration dialog for this part
                    // in text mode.
                    FrameworkUnitTestAssertion.Assert(reportViewerWithTextViewAndGroupOption.ReportViewer.ReportHeader.IsGroupOptionDisplayed(), "Fail: Group option is not displayed on text view even after 'Show Grouping Option' as true ");

                    // Perform the Group By operation on the reportViewerTextViewGroupableFalse
                    reportViewerWithTextViewAndGroupOption.ReportViewer.ReportHeader.ClickOnGroupOptionDropdownArrow();
                    // The field list must be displayed before a field is selected.
                    FrameworkUnitTestAssertion.Assert(reportViewerWithTextViewAndGroupOption.ReportViewer.ReportHeader.IsLayerDisplayed(), "Fail: Layer is not displayed after click on drop-down arrow button. ");
                    // Grouping by "Entity Type Short Name" produces the Flow, Form and Report
                    // headers toggled below.
                    reportViewerWithTextViewAndGroupOption.ReportViewer.ReportHeader.SelectGroupByField("Entity Type Short Name");
                    // Spinner wait after grouping, before group states are read.
                    reportViewerWithTextViewAndGroupOption.ReportViewer.WaitUntilSpinnerGone();

                    // Verify All group is expanded on load
                    reportViewerWithTextViewAndGroupOption.ReportViewer.TextView.AssertGroupState("Flow", GroupHeaderState.Expand);
                    // Both headers start expanded, which is the baseline for the toggles below.
                    reportViewerWithTextViewAndGroupOption.ReportViewer.TextView.AssertGroupState("Form", GroupHeaderState.Expand);

                    // Collapse the flow header.
                    reportViewerWithTextViewAndGroupOption.ReportViewer.TextView.ToggleExpandCollapse(GroupHeaderState.Collapse ,"Flow");
                    // Spinner wait after the Flow collapse.
                    reportViewerWithTextViewAndGroupOption.ReportViewer.WaitUntilSpinnerGone();
                    // ToggleExpandCollapse takes the target state and then the header name, and
                    // the following AssertGroupState checks that state.
                    reportViewerWithTextViewAndGroupOption.ReportViewer.TextView.AssertGroupState("Flow", GroupHeaderState.Collapse);

                    // Verify there is not random behavior when you collpase flow it expands Form.
                    reportViewerWithTextViewAndGroupOption.ReportViewer.TextView.AssertGroupState("Form", GroupHeaderState.Expand);

                    // Expand Flow and collapse Form.
                    reportViewerWithTextViewAndGroupOption.ReportViewer.TextView.ToggleExpandCollapse(GroupHeaderState.Expand, "Flow");
                    // Two toggles run back to back, followed by a single spinner wait on the next
                    // line, before both states are checked.
                    reportViewerWithTextViewAndGroupOption.ReportViewer.TextView.ToggleExpandCollapse(GroupHeaderState.Collapse, "Form");
                    // One spinner wait covers both toggles above.
                    reportViewerWithTextViewAndGroupOption.ReportViewer.WaitUntilSpinnerGone();
                    // Verify Flow is expanded and Form is collapsed
                    reportViewerWithTextViewAndGroupOption.ReportViewer.TextView.AssertGroupState("Flow", GroupHeaderState.Expand);
                    // Form must now be collapsed while Flow is expanded.
                    reportViewerWithTextViewAndGroupOption.ReportViewer.TextView.AssertGroupState("Form", GroupHeaderState.Collapse);

                    // The 'Report' group can not be expanded in Grid View and it gets expanded in when we switch to Text select item "Entity Type Short Name" group by property file not showing  so we can not collpase it.
                    // At the end we will be resetting the report viewer then it will default to the 'Flow' grouping so no action is required to reset this change.
                    reportViewerWithTextViewAndGroupOption.ReportViewer.TextView.ToggleExpandCollapse(GroupHeaderState.Collapse, "Report");
                    // Spinner wait after the Report collapse.
                    reportViewerWithTextViewAndGroupOption.ReportViewer.WaitUntilSpinnerGone();
                    // Report must be collapsed before the refresh below.
                    reportViewerWithTextViewAndGroupOption.ReportViewer.TextView.AssertGroupState("Report", GroupHeaderState.Collapse);

                    // Verify group states are kept after reloading the report
                    reportViewerWithTextViewAndGroupOption.ReportViewer.ReportHeader.Refresh();
                    // Spinner wait after the refresh.
                    reportViewerWithTextViewAndGroupOption.ReportViewer.WaitUntilSpinnerGone();
                    // The part is looked up again and assigned Text before the states are read, as
                    // after the resets elsewhere in this class.
                    reportViewerWithTextViewAndGroupOption = page.GetComponentByID<ReportViewerPart>("4936b66d-8d21-4bd4-a266-ea1e7f7dacf1");
                    // Text is assigned after the lookup, before the states are read.
                    reportViewerWithTextViewAndGroupOption.ReportViewer.ReportViewMode = ReportViewMode.Text;
                    // Expected states after the refresh: Report collapsed, Flow expanded, Form
                    // collapsed, the same as just before the refresh.
                    reportViewerWithTextViewAndGroupOption.ReportViewer.TextView.AssertGroupState("Report", GroupHeaderState.Collapse);
                    // Flow must still be expanded after the refresh.
                    reportViewerWithTextViewAndGroupOption.ReportViewer.TextView.AssertGroupState("Flow", GroupHeaderState.Expand);
                    // Form must still be collapsed after the refresh.
                    reportViewerWithTextViewAndGroupOption.ReportViewer.TextView.AssertGroupState("Form", GroupHeaderState.Collapse);

                    // Verify Multi-select mode does not expand or collapse groups.
                    reportViewerWithTextViewAndGroupOption.ReportViewer.ReportHeader.EnableMultiSelectMode();
                    // The same three states are asserted after multi-select mode is enabled, so
                    // enabling it must not change any header.
                    reportViewerWithTextViewAndGroupOption.ReportViewer.TextView.AssertGroupState("Report", GroupHeaderState.Collapse);
                    // Flow must still be expanded.
                    reportViewerWithTextViewAndGroupOption.ReportViewer.TextView.AssertGroupState("Flow", GroupHeaderState.Expand);
                    // Form must still be collapsed.
                    reportViewerWithTextViewAndGroupOption.ReportViewer.TextView.AssertGroupState("Form", GroupHeaderState.Collapse);
                }
                finally
                {
                    // Reset All the report viewer to default mode and setting
                    // Reset to default setting. 
                    reportViewerWithTextViewAndGroupOption.ReportViewer.ReportHeader.CheckReportHeaderDialogAndReset();
                    // Fresh lookup after the reset, then Grid is assigned to match the part's
                    // starting mode at 694.
                    reportViewerWithTextViewAndGroupOption = page.GetComponentByID<ReportViewerPart>("4936b66d-8d21-4bd4-a266-ea1e7f7dacf1");
                    // Grid is restored to match the part's starting mode.
                    reportViewerWithTextViewAndGroupOption.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                }
            });
        }
    }
}
