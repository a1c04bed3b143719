/*
 * Opens one page holding four report viewer parts and checks that searching for a string of
 * letters, digits and special characters narrows each part's report to a single matching row. Each
 * part is first put into its own starting mode: grid, rich text (Blurb), cells or text list. The
 * search is typed in that mode, then the view is switched three times through the header's
 * configuration dialog. After every switch the test asserts that the view loaded, that one row
 * remains, and that the search text is still shown; most switches also check the row text. The
 * expected strings are built once at the top and shared by all four parts, and the parts are
 * exercised one after another on the same HomePage.
 */
using JaltaTec.UnitTests.Web.PageModels.Report;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium.Remote;
using System;
using System.Collections.Generic;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.ReportViewer
{
    [TestFixture]
    public partial class ReportViewerTest : BaseUnitTest
    {
        /// <summary>
        /// All inputs are fixed in the method: one folder, one page name, four component IDs and
        /// one search string. Changing the page's layout or data means updating the IDs and the
        /// expected row strings together.
        /// </summary>
        [Test]
        public void SearchTest()
        {
            // The folder ID and page name are passed together to HomePage to open the page. The
            // four component IDs below are then looked up on that page.
            string folderID = "a2f90638-e183-11e7-b04a-902b34bb47a3";
            string pageName = "ReportViewerWithDifferentTypesOfCharacters";
            // In this verbatim string a doubled quote becomes one double quote and backslashes
            // stay literal, so the value contains one " and a literal \/ pair. The same literal is
            // repeated inside the unfiltered expected rows further down, so editing it here means
            // editing those copies too.
            string valueToSearch = @"$pecial $ymbol`!@#%^*(~)_+.,?\/|]""[';-:=Report12";
            // The grid checks compare only the Character column, so the expected entry is the bare
            // search value. The array has one element because exactly one row is expected after
            // filtering.
            string[] expectedValueOnGridView = new string[]
            {
                 @"$pecial $ymbol`!@#%^*(~)_+.,?\/|]""[';-:=Report12",
            };
            // Rich text and cell views are expected to show a row as name, value and a trailing {}
            // joined by CRLF; {{}} in an interpolated string produces a literal {}. The single
            // expected row is therefore AlphaNumericWithSpecialCharacterAndSpace, CRLF, the search
            // value, CRLF, {}.
            string[] expectedValueOnBlurbAndCellView = new string[]
            {
                    $"AlphaNumericWithSpecialCharacterAndSpace\r\n{valueToSearch}\r\n{{}}",
            };

            // Text list expects the same three pieces joined by single spaces instead of CRLF. For
            // example, the row ends with the search value, then a space, then {}.
            string[] expectedValueOnTextListView = new string[]
            {
                    $"AlphaNumericWithSpecialCharacterAndSpace {valueToSearch} {{}}",
            };

            // The lambda receives the driver through which HomePage and all four parts below act.
            // Every assertion in it runs in sequence inside this single call.
            WebTestRunner.RunTest((driver) =>
            {
                // The portal spinner wait is made once, before any part is looked up.
                HomePage reportViewerComponentPage = new HomePage(driver, folderID, pageName);
                reportViewerComponentPage.WaitForPortalSpinner();

                //Device 1
                ReportViewerPart reportViewerPageGrid =
                    reportViewerComponentPage.GetComponentByID<ReportViewerPart>(
                        ("ccada87a-87a3-4952-9ef6-c324c3023875"));
                // Each part is looked up by its own component ID and forced into a different
                // starting mode, grid here. IsViewLoaded then confirms that view before any search
                // is made. All four mode assignments happen before the first search.
                reportViewerPageGrid.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                FrameworkUnitTestAssertion.Assert(reportViewerPageGrid.ReportViewer.GridView.IsViewLoaded(), $"Fail : Report data not loaded with GridView when default view is set as Grid View");


                //Device 2
                ReportViewerPart reportViewerPageBlurb =
                    reportViewerComponentPage.GetComponentByID<ReportViewerPart>(
                        ("9840c563-6c87-45f4-8b79-78d130956920"));
                // The second part starts in Blurb mode, which the messages call rich text.
                reportViewerPageBlurb.ReportViewer.ReportViewMode = ReportViewMode.Blurb;
                FrameworkUnitTestAssertion.Assert(reportViewerPageBlurb.ReportViewer.BlurbView.IsViewLoaded(), $"Fail : Report data not loaded with BlurbView when default view is set as Rich Text View");


                //Device 3
                ReportViewerPart reportViewerPageCell =
                    reportViewerComponentPage.GetComponentByID<ReportViewerPart>(
                        ("10789b08-2af5-4330-bc6a-37843771de41"));
                // The third part starts in Cells mode, which the messages also call layout based
                // view.
                reportViewerPageCell.ReportViewer.ReportViewMode = ReportViewMode.Cells;
                FrameworkUnitTestAssertion.Assert(reportViewerPageCell.ReportViewer.CellView.IsViewLoaded(), $"Fail : Report data not loaded with GridView when default view is set as Layout Based View");


                //Device 4
                ReportViewerPart reportViewerPageText =
                    reportViewerComponentPage.GetComponentByID<ReportViewerPart>(
                        ("8c6440b0-ea57-4e9f-b33e-219b89ed11f9"));
                // The fourth part starts in Text mode, called text list in the messages.
                reportViewerPageText.ReportViewer.ReportViewMode = ReportViewMode.Text;
                FrameworkUnitTestAssertion.Assert(reportViewerPageText.ReportViewer.TextView.IsViewLoaded(), $"Fail : Report data not loaded with GridView when default view is set as Text List View");


                // The grid part is searched first. The spinner wait comes before the count check,
                // and the count is given a four-second TimeSpan to reach exactly one row.
                reportViewerPageGrid.ReportViewer.ReportHeader.SearchAndEnter(valueToSearch);
                reportViewerPageGrid.ReportViewer.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(reportViewerPageGrid.ReportViewer.GridView.MatchDataRowsCountWithWait(1, TimeSpan.FromSeconds(4)), $"Fail: RVSP : Data row count does not match when searching with combination of alphabet, number and special characters on Grid view");
                // Only the Character column is compared against expectedValueOnGridView. The 1 and
                // the two booleans are passed to ColumnHasExpectedValuesWithWait as they stand.
                FrameworkUnitTestAssertion.Assert(reportViewerPageGrid.ReportViewer.GridView.ColumnHasExpectedValuesWithWait("Character", 1, expectedValueOnGridView, false, true), $"Fail: RVSP: 'Character' column does not have expected row values when searching with combination of alphabet, number and special characters on Grid view");


                //Grid View
                reportViewerPageGrid.ReportViewer.ReportHeader.ClickOnConfigurationIcon();
                // The configuration click just before this opens the header dialog. It stays open
                // across this LoadView and the next two, and is clicked again only after the
                // switch to text list. Each LoadView is followed by a spinner wait.
                reportViewerPageGrid.ReportViewer.ReportHeader.LoadView(ReportViewMode.Blurb);
                reportViewerPageGrid.ReportViewer.WaitUntilSpinnerGone();


                // ReportViewMode is then set to the same mode just loaded through the header,
                // followed by a second spinner wait. Every switch below repeats this pairing, and
                // the assertions after it read the view that matches the new mode.
                reportViewerPageGrid.ReportViewer.ReportViewMode = ReportViewMode.Blurb;
                reportViewerPageGrid.ReportViewer.WaitUntilSpinnerGone();


                // After a switch the checks run in this order: view loaded, one row, row text, and
                // the header search box still holding exactly the search string. The last check
                // shows the search survived the mode change.
                FrameworkUnitTestAssertion.Assert(reportViewerPageGrid.ReportViewer.BlurbView.IsViewLoaded(), $"Fail: Report is not loaded with rich text view after switching the from the grid view");
                // The message is interpolated when the argument is built, so NumberOfRows is read
                // before the assertion runs, even when the count matches.
                FrameworkUnitTestAssertion.Assert(reportViewerPageGrid.ReportViewer.BlurbView.NumberOfRowsWithWait(1, TimeSpan.FromSeconds(4)), $"Fail:  On rich text view report row data count does not match after searching with combination of alphabet, number and special characters on grid view and switching to rich text view. Expected row count: 1, but getting {reportViewerPageGrid.ReportViewer.BlurbView.NumberOfRows} ");
                reportViewerPageGrid.ReportViewer.BlurbView.AssertExpectedRowValues(expectedValueOnBlurbAndCellView, $"Fail: RVSP: On rich text view data does not match when searching with combination of alphabet, number and special characters on grid view and switching to Rich Text view");
                // GetSearchBoxValue is compared with the string == operator, an exact ordinal
                // match of the whole value. The failure message calls GetSearchBoxValue a second
                // time.
                FrameworkUnitTestAssertion.Assert(reportViewerPageGrid.ReportViewer.ReportHeader.GetSearchBoxValue() == valueToSearch, $"Fail: Search text does not match or displayed on rich text view when search was made on the grid view and switched to rich text view. Expected: '{valueToSearch}' and Actual: '{reportViewerPageGrid.ReportViewer.ReportHeader.GetSearchBoxValue()}'.");



                //Rich Text View
                reportViewerPageGrid.ReportViewer.ReportHeader.LoadView(ReportViewMode.Cells);
                // The view labels in this block name the view being switched away from. Here rich
                // text is left and Cells is loaded.
                reportViewerPageGrid.ReportViewer.WaitUntilSpinnerGone();


                reportViewerPageGrid.ReportViewer.ReportViewMode = ReportViewMode.Cells;
                reportViewerPageGrid.ReportViewer.WaitUntilSpinnerGone();


                FrameworkUnitTestAssertion.Assert(reportViewerPageGrid.ReportViewer.CellView.IsViewLoaded(), $"Fail: Report is not loaded with cell after switching the from the rich text view when default view is grid");
                // NumberOfRowsWithWait is called here without a TimeSpan, unlike the rich text
                // check, so its own default applies.
                FrameworkUnitTestAssertion.Assert(reportViewerPageGrid.ReportViewer.CellView.NumberOfRowsWithWait(1), $"Fail: On cell view report row data count does not match after searching with combination of alphabet, number and special characters on grid view and view switch is in sequence Grid>Blurb>Cell. Expected row count: 1, but getting {reportViewerPageGrid.ReportViewer.CellView.NumberOfRows} ");
                // The cells view is held to the same CRLF-joined expectation as rich text.
                reportViewerPageGrid.ReportViewer.CellView.AssertExpectedRowValues(expectedValueOnBlurbAndCellView, $"Fail: RVSP: On Cell view data does not match when searching with combination of alphabet, number and special characters on grid view and view switch is in sequence Grid>Blurb>Cell");
                FrameworkUnitTestAssertion.Assert(reportViewerPageGrid.ReportViewer.ReportHeader.GetSearchBoxValue() == valueToSearch, $"Fail: Search text does not match or displayed on layout based view when search was made on the grid view and switched to layout based view. Expected: '{valueToSearch}' and Actual: '{reportViewerPageGrid.ReportViewer.ReportHeader.GetSearchBoxValue()}'.");

                //Layout Based View
                reportViewerPageGrid.ReportViewer.ReportHeader.LoadView(ReportViewMode.Text);
                // This is the grid part's last switch, to text list. The configuration click right
                // after it closes the header dialog that was opened before the first switch.
                reportViewerPageGrid.ReportViewer.WaitUntilSpinnerGone();
                reportViewerPageGrid.ReportViewer.ReportHeader.ClickOnConfigurationIcon();


                reportViewerPageGrid.ReportViewer.ReportViewMode = ReportViewMode.Text;
                reportViewerPageGrid.ReportViewer.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(reportViewerPageGrid.ReportViewer.TextView.IsViewLoaded(), $"Fail: Report is not loaded with text list view after switching the from the cell view when default view is grid");
                // Text list row count goes through IsNumberOfRowsMatched, which takes no timeout
                // argument, unlike the grid and rich text checks.
                FrameworkUnitTestAssertion.Assert(reportViewerPageGrid.ReportViewer.TextView.IsNumberOfRowsMatched(1), $"Fail: On text list view report row data count does not match after searching with combination of alphabet, number and special characters on grid view and view switch is in sequence Grid>Blurb>Cell>TextList. Expected row count: 1, but getting {reportViewerPageGrid.ReportViewer.TextView.NumberOfRows} ");
                // Text list expects the space-joined form built in expectedValueOnTextListView.
                reportViewerPageGrid.ReportViewer.TextView.AssertExpectedRowValues(expectedValueOnTextListView, $"Fail: RVSP: On text list view data does not match when searching with combination of alphabet, number and special characters on grid view and view switch is in sequence Grid>Blurb>Cell>TextList");
                FrameworkUnitTestAssertion.Assert(reportViewerPageGrid.ReportViewer.ReportHeader.GetSearchBoxValue() == valueToSearch, $"Fail: Search text does not match or displayed on text list view when search was made on the grid view and switched to text list view. Expected: '{valueToSearch}' and Actual: '{reportViewerPageGrid.ReportViewer.ReportHeader.GetSearchBoxValue()}'.");



                //Rich Text View
                reportViewerPageBlurb.ReportViewer.BlurbView.AssertExpectedRowValues(
                new[]
                {
                            $"HtmlFormat\r\nZebra<abc>\r\n{{}}",
                            $"AlphaNumericWithSpecialCharacterAndSpace\r\n{@"$pecial $ymbol`!@#%^*(~)_+.,?\/|]""[';-:=Report12"}\r\n{{}}",
                            $"Alphabet\r\nabcdefghijklmnopqrstuvwxyz\r\n{{}}",
                            $"Number\r\n1234567890\r\n{{}}",
                            $"SpecialCharacter\r\n>~!@`$\"%':;/*()-.=_|+] [#}}{{\\^,?&<\r\n{{}}"
                }, $"Fail: RVSP: Data does not match");
                // Before this search, the rich text part is checked to still list all five rows
                // even though the grid part was already searched, so a search stays local to its
                // own part. This search uses SearchAndSubmit rather than SearchAndEnter and has no
                // spinner wait after it; the count check that follows has a four-second TimeSpan.
                reportViewerPageBlurb.ReportViewer.ReportHeader.SearchAndSubmit(valueToSearch);
                FrameworkUnitTestAssertion.Assert(reportViewerPageBlurb.ReportViewer.BlurbView.NumberOfRowsWithWait(1, TimeSpan.FromSeconds(4)), $"Fail: RVSP : On rich text view data row count does not match when searching with combination of alphabet, number and special characters on search box and clicking on the Refresh icon");
                // After filtering, the rich text row must equal the shared CRLF-joined
                // expectation.
                reportViewerPageBlurb.ReportViewer.BlurbView.AssertExpectedRowValues(expectedValueOnBlurbAndCellView, $"Fail: RVSP: Data does not match when searching with combination of alphabet, number and special characters on Rich Text view");


                reportViewerPageBlurb.ReportViewer.ReportHeader.ClickOnConfigurationIcon();
                // The configuration dialog is opened here, which lets the test check that Reset
                // setting is enabled while a search is active. The dialog then stays open for the
                // next two LoadView calls.
                FrameworkUnitTestAssertion.Assert(reportViewerPageBlurb.ReportViewer.ReportHeader.IsResetSettingEnabled(), $"Fail : Reset setting option is disable after searching with combination of alphabet, number and special characters on Rich Text view");

                // The rich text part's first switch goes to text list.
                reportViewerPageBlurb.ReportViewer.ReportHeader.LoadView(ReportViewMode.Text);
                reportViewerPageBlurb.ReportViewer.WaitUntilSpinnerGone();


                reportViewerPageBlurb.ReportViewer.ReportViewMode = ReportViewMode.Text;
                reportViewerPageBlurb.ReportViewer.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(reportViewerPageBlurb.ReportViewer.TextView.IsViewLoaded(), $"Fail: Report is not loaded with text list view after switching the from the rich text view");
                // This switch checks load, count and search text but not row text.
                FrameworkUnitTestAssertion.Assert(reportViewerPageBlurb.ReportViewer.TextView.IsNumberOfRowsMatched(1), $"Fail: On text list view, report row data count does not match after searching with combination of alphabet, number and special characters on rich text view and switching to text list view. Expected row count: 1, but getting {reportViewerPageBlurb.ReportViewer.TextView.NumberOfRows} ");
                FrameworkUnitTestAssertion.Assert(reportViewerPageBlurb.ReportViewer.ReportHeader.GetSearchBoxValue() == valueToSearch, $"Fail: Search text does not match or displayed on text list view when search was made on the rich text view and switched to text list view. Expected: '{valueToSearch}' and Actual: '{reportViewerPageGrid.ReportViewer.ReportHeader.GetSearchBoxValue()}'.");


                //Text List View
                reportViewerPageBlurb.ReportViewer.ReportHeader.LoadView(ReportViewMode.Grid);
                // The second switch goes from text list to grid, with the dialog still open.
                reportViewerPageBlurb.ReportViewer.WaitUntilSpinnerGone();


                reportViewerPageBlurb.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                reportViewerPageBlurb.ReportViewer.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(reportViewerPageBlurb.ReportViewer.GridView.IsViewLoaded(), $"Fail: Report is not loaded with grid view after switching the from the text list view when default view is blurb");
                FrameworkUnitTestAssertion.Assert(reportViewerPageBlurb.ReportViewer.GridView.MatchDataRowsCountWithWait(1, TimeSpan.FromSeconds(4)), $"Fail:  On grid view, report row data count does not match after searching with combination of alphabet, number and special characters on rich text view and and view switch is in sequence Blurb>TextList>Grid. Expected row count: 1, but getting {reportViewerPageBlurb.ReportViewer.GridView.GetDataRowsCount()} ");
                // The Character column check is the same one used for the grid part's own search.
                FrameworkUnitTestAssertion.Assert(reportViewerPageBlurb.ReportViewer.GridView.ColumnHasExpectedValuesWithWait("Character", 1, expectedValueOnGridView, false, true), $"Fail: RVSP: On grid view 'Character' column does not have expected row values when searching with combination of alphabet, number and special characters on rich text view and view switch is in sequence Blurb>TextList>Grid");


                reportViewerPageBlurb.ReportViewer.ReportHeader.ClickOnConfigurationIcon();
                // The dialog is closed before the grid filter is opened, and the check with false
                // confirms it is gone. Each configuration click toggles the dialog, as this check
                // and the later check with true show.
                FrameworkUnitTestAssertion.Assert(reportViewerPageBlurb.ReportViewer.ReportHeader.IsReportHeaderDialogDisplayedWithWait(false), $"Fail: Report Header dialog box is not closed after clicking on configuration icon");

                // In grid mode the search text is read back through the filter layer rather than
                // GetSearchBoxValue. The layer is opened, checked as displayed with the argument
                // 10, has its search text asserted, is closed, and is then checked as hidden.
                GridViewFilterLayer gridViewFilterLayerBlurb = reportViewerPageBlurb.ReportViewer.ReportHeader.ClickOnGridFilter();
                FrameworkUnitTestAssertion.Assert(gridViewFilterLayerBlurb.IsFilterLayerDisplayed(10), $"Fail: Filter layer is not displayed when clicked on the filter icon.");
                gridViewFilterLayerBlurb.AssertSearchText(valueToSearch, $"Fail: Search text does not match or displayed on grid view when search was made on the rich text view and switched to grid view");
                gridViewFilterLayerBlurb.CloseLayer();
                FrameworkUnitTestAssertion.Assert(!gridViewFilterLayerBlurb.IsFilterLayerDisplayed(10), $"Fail: Filter layer does not get closed when clicked on the close link present on the filter layer.");
                // The dialog is reopened because the last LoadView for this part needs it.
                reportViewerPageBlurb.ReportViewer.ReportHeader.ClickOnConfigurationIcon();
                FrameworkUnitTestAssertion.Assert(reportViewerPageBlurb.ReportViewer.ReportHeader.IsReportHeaderDialogDisplayedWithWait(true), $"Fail: Report Header dialog box is displayed after clicking on configuration icon");
                reportViewerPageBlurb.ReportViewer.ReportHeader.LoadView(ReportViewMode.Cells);


                // The wait follows the LoadView to Cells, before the dialog is closed again.
                reportViewerPageBlurb.ReportViewer.WaitUntilSpinnerGone();


                // The dialog is closed before the mode is set and the cells view is checked.
                reportViewerPageBlurb.ReportViewer.ReportHeader.ClickOnConfigurationIcon();
                //Layout Based View
                reportViewerPageBlurb.ReportViewer.ReportViewMode = ReportViewMode.Cells;
                reportViewerPageBlurb.ReportViewer.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(reportViewerPageBlurb.ReportViewer.CellView.IsViewLoaded(), $"Fail: Report is not loaded with layout based view after switching the from the grid view when default view is blurb");
                // The cell count uses NumberOfRowsWithWait without a TimeSpan, as in the grid
                // part's cells check.
                FrameworkUnitTestAssertion.Assert(reportViewerPageBlurb.ReportViewer.CellView.NumberOfRowsWithWait(1), $"Fail: On cell view report row data count does not match after searching with combination of alphabet, number and special characters on rich text view and view switch is in sequence Blurb>TextList>Grid>Cell. Expected row count: 1, but getting {reportViewerPageBlurb.ReportViewer.CellView.NumberOfRows} ");
                reportViewerPageBlurb.ReportViewer.CellView.AssertExpectedRowValues(expectedValueOnBlurbAndCellView, $"Fail: RVSP: On Cell view data does not match when searching with combination of alphabet, number and special characters on rich text view and view switch is in sequence Blurb>TextList>Grid>Cell");
                // This is the rich text part's final check: its search text survived Blurb, text
                // list, grid and cells in turn.
                FrameworkUnitTestAssertion.Assert(reportViewerPageBlurb.ReportViewer.ReportHeader.GetSearchBoxValue() == valueToSearch, $"Fail: Search text does not match or displayed on layout based view when search was made on the rich text view and switched to layout based view. Expected: '{valueToSearch}' and Actual: '{reportViewerPageGrid.ReportViewer.ReportHeader.GetSearchBoxValue()}'.");

                //Layout Based View
                reportViewerPageCell.ReportViewer.CellView.AssertExpectedRowValues(
                new[]
                {
                            $"HtmlFormat\r\nZebra\r\n{{}}",
                            $"AlphaNumericWithSpecialCharacterAndSpace\r\n{@"$pecial $ymbol`!@#%^*(~)_+.,?\/|]""[';-:=Report12"}\r\n{{}}",
                            $"Alphabet\r\nabcdefghijklmnopqrstuvwxyz\r\n{{}}",
                            $"Number\r\n1234567890\r\n{{}}",
                            $"SpecialCharacter\r\n>~!@`$\"%':;/*()-.=_|+] [#}}{{\\^,?&<\r\n{{}}"
                }, $"Fail: RVSP: Data does not match");
                // Before searching, the cells part is checked to show all five rows. Its
                // HtmlFormat row expects Zebra alone, where the rich text and text list parts
                // expect Zebra<abc>. In the SpecialCharacter entry, a regular interpolated string,
                // \" gives a quote, }} and {{ give single braces, and \\ gives one backslash.
                reportViewerPageCell.ReportViewer.ReportHeader.SearchAndEnter(valueToSearch);
                reportViewerPageCell.ReportViewer.WaitUntilSpinnerGone();
                // One row must remain after the search, checked after the spinner wait.
                FrameworkUnitTestAssertion.Assert(reportViewerPageCell.ReportViewer.CellView.NumberOfRowsWithWait(1), $"Fail: RVSP : Data row count does not match when searching with combination of alphabet, number and special characters on Layout Based View");
                reportViewerPageCell.ReportViewer.CellView.AssertExpectedRowValues(expectedValueOnBlurbAndCellView, $"Fail: RVSP: Data does not match when searching with combination of alphabet, number and special characters on Layout Based view");

                reportViewerPageCell.ReportViewer.ReportHeader.ClickOnConfigurationIcon();
                // The dialog is opened and Reset setting must be enabled. The dialog stays open
                // for the switch to grid.
                FrameworkUnitTestAssertion.Assert(reportViewerPageCell.ReportViewer.ReportHeader.IsResetSettingEnabled(), $"Fail : Reset setting option is disable after searching with combination of alphabet, number and special characters on Layout Based view");

                //Grid
                reportViewerPageCell.ReportViewer.ReportHeader.LoadView(ReportViewMode.Grid);
                reportViewerPageCell.ReportViewer.WaitUntilSpinnerGone();


                // Unlike the other switches, no spinner wait follows this mode assignment. The
                // count check below has a four-second TimeSpan.
                reportViewerPageCell.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                FrameworkUnitTestAssertion.Assert(reportViewerPageCell.ReportViewer.GridView.IsViewLoaded(), $"Fail: Report is not loaded with grid view after switching the from the layout based view");
                // This switch checks load and row count but not Character values. The search text
                // is then read from the filter layer.
                FrameworkUnitTestAssertion.Assert(reportViewerPageCell.ReportViewer.GridView.MatchDataRowsCountWithWait(1, TimeSpan.FromSeconds(4)), $"Fail:  On grid view, report row data count does not match after searching with combination of alphabet, number and special characters on layout based view and switching to grid view. Expected row count: 1, but getting {reportViewerPageCell.ReportViewer.GridView.GetDataRowsCount()} ");


                reportViewerPageCell.ReportViewer.ReportHeader.ClickOnConfigurationIcon();
                // The dialog is closed, and its absence confirmed, before the grid filter is used.
                FrameworkUnitTestAssertion.Assert(reportViewerPageCell.ReportViewer.ReportHeader.IsReportHeaderDialogDisplayedWithWait(false), $"Fail: Report Header dialog box is not closed after clicking on configuration icon");

                // The filter layer variable is reassigned here. It now refers to the layer opened
                // from the cells part, not the rich text part.
                gridViewFilterLayerBlurb = reportViewerPageCell.ReportViewer.ReportHeader.ClickOnGridFilter();
                FrameworkUnitTestAssertion.Assert(gridViewFilterLayerBlurb.IsFilterLayerDisplayed(10), $"Fail: Filter layer is not displayed when clicked on the filter icon.");
                gridViewFilterLayerBlurb.AssertSearchText(valueToSearch, $"Fail: Search text does not match or displayed on grid view when search was made on the layout based view and switched to grid view");
                gridViewFilterLayerBlurb.CloseLayer();
                // After the layer is closed it must report not displayed with the same argument
                // 10.
                FrameworkUnitTestAssertion.Assert(!gridViewFilterLayerBlurb.IsFilterLayerDisplayed(10), $"Fail: Filter layer does not get closed when clicked on the close link present on the filter layer.");
                reportViewerPageCell.ReportViewer.ReportHeader.ClickOnConfigurationIcon();
                // The dialog is reopened for the next two LoadView calls.
                FrameworkUnitTestAssertion.Assert(reportViewerPageCell.ReportViewer.ReportHeader.IsReportHeaderDialogDisplayedWithWait(true), $"Fail: Report Header dialog box is displayed after clicking on configuration icon");


                reportViewerPageCell.ReportViewer.ReportHeader.LoadView(ReportViewMode.Text);
                // The switch goes from grid to text list.
                reportViewerPageCell.ReportViewer.WaitUntilSpinnerGone();

                reportViewerPageCell.ReportViewer.ReportViewMode = ReportViewMode.Text;
                reportViewerPageCell.ReportViewer.WaitUntilSpinnerGone();


                FrameworkUnitTestAssertion.Assert(reportViewerPageCell.ReportViewer.TextView.IsViewLoaded(), $"Fail: Report is not loaded with text list view after switching the from the grid view when default view is cell view");
                // The row count is checked in text list with IsNumberOfRowsMatched, as in the
                // other text list checks.
                FrameworkUnitTestAssertion.Assert(reportViewerPageCell.ReportViewer.TextView.IsNumberOfRowsMatched(1), $"Fail: On text list view report row data count does not match after searching with combination of alphabet, number and special characters on cell view and view switch is in sequence Cell>Grid>TextList. Expected row count: 1, but getting {reportViewerPageCell.ReportViewer.TextView.NumberOfRows} ");
                // Text list row text uses the space-joined expectation.
                reportViewerPageCell.ReportViewer.TextView.AssertExpectedRowValues(expectedValueOnTextListView, $"Fail: RVSP: On text list view data does not match when searching with combination of alphabet, number and special characters on Cell view and view switch is in sequence Cell>Grid>TextList");
                FrameworkUnitTestAssertion.Assert(reportViewerPageCell.ReportViewer.ReportHeader.GetSearchBoxValue() == valueToSearch, $"Fail: Search text does not match or displayed on text list view when search was made on the cell view and switched to text list view. Expected: '{valueToSearch}' and Actual: '{reportViewerPageGrid.ReportViewer.ReportHeader.GetSearchBoxValue()}'.");

                // The mode from text list to rich text is loaded, and the dialog is closed
                // straight after, before the mode is set.
                reportViewerPageCell.ReportViewer.ReportHeader.LoadView(ReportViewMode.Blurb);
                reportViewerPageCell.ReportViewer.WaitUntilSpinnerGone();
                reportViewerPageCell.ReportViewer.ReportHeader.ClickOnConfigurationIcon();


                //Rich Text View 
                reportViewerPageCell.ReportViewer.ReportViewMode = ReportViewMode.Blurb;
                reportViewerPageCell.ReportViewer.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(reportViewerPageCell.ReportViewer.BlurbView.IsViewLoaded(), $"Fail: Report is not loaded with rich text view after switching the from the text list view when default view is cell view");
                // The rich text count is given the four-second TimeSpan, as in the other Blurb
                // checks.
                FrameworkUnitTestAssertion.Assert(reportViewerPageCell.ReportViewer.BlurbView.NumberOfRowsWithWait(1, TimeSpan.FromSeconds(4)), $"Fail: On rich text view report row data count does not match after searching with combination of alphabet, number and special characters on cell view and view switch is in sequence Cell>Grid>TextList>Blurb. Expected row count: 1, but getting {reportViewerPageCell.ReportViewer.BlurbView.NumberOfRows} ");
                reportViewerPageCell.ReportViewer.BlurbView.AssertExpectedRowValues(expectedValueOnBlurbAndCellView, $"Fail: RVSP: On rich text view data does not match when searching with combination of alphabet, number and special characters on cell view and view switch is in sequence Cell>Grid>TextList>Blurb");
                // This is the cells part's final check: the search text survived cells, grid, text
                // list and rich text.
                FrameworkUnitTestAssertion.Assert(reportViewerPageCell.ReportViewer.ReportHeader.GetSearchBoxValue() == valueToSearch, $"Fail: Search text does not match or displayed on rich text view when search was made on the layout based view and switched to rich text view. Expected: '{valueToSearch}' and Actual: '{reportViewerPageGrid.ReportViewer.ReportHeader.GetSearchBoxValue()}'.");

                //Text List View
                reportViewerPageText.ReportViewer.TextView.AssertExpectedRowValues(
                new[]
                {
                            $"HtmlFormat Zebra<abc> {{}}",
                            $"AlphaNumericWithSpecialCharacterAndSpace {@"$pecial $ymbol`!@#%^*(~)_+.,?\/|]""[';-:=Report12"} {{}}",
                            $"Alphabet abcdefghijklmnopqrstuvwxyz {{}}",
                            $"Number 1234567890 {{}}",
                            $"SpecialCharacter >~!@`$\"%':;/*()-.=_|+] [#}}{{\\^,?&< {{}}"
                }, $"Fail: RVSP: Data does not match");
                // The text list part's unfiltered check expects every row as name, value and {}
                // joined by single spaces. Then the search is typed and the spinner is waited out.
                reportViewerPageText.ReportViewer.ReportHeader.SearchAndEnter(valueToSearch);
                reportViewerPageText.ReportViewer.WaitUntilSpinnerGone();
                // One space-joined row must remain.
                FrameworkUnitTestAssertion.Assert(reportViewerPageText.ReportViewer.TextView.IsNumberOfRowsMatched(1), $"Fail: RVSP : Data row count does not match when searching with combination of alphabet, number and special characters on Text List view");
                reportViewerPageText.ReportViewer.TextView.AssertExpectedRowValues(expectedValueOnTextListView, $"Fail: RVSP: Data does not match when searching with combination of alphabet, number and special characters on Text List view");
                reportViewerPageText.ReportViewer.ReportHeader.ClickOnConfigurationIcon();
                // The dialog is opened here, Reset setting must be enabled, and the dialog stays
                // open for the next two switches.
                FrameworkUnitTestAssertion.Assert(reportViewerPageText.ReportViewer.ReportHeader.IsResetSettingEnabled(), $"Fail : Reset setting option is disable after searching with combination of alphabet, number and special characters on Text List view");

                //Cells View
                reportViewerPageText.ReportViewer.ReportHeader.LoadView(ReportViewMode.Cells);
                // The text list part's first switch goes to cells.
                reportViewerPageText.ReportViewer.WaitUntilSpinnerGone();


                reportViewerPageText.ReportViewer.ReportViewMode = ReportViewMode.Cells;
                reportViewerPageText.ReportViewer.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(reportViewerPageText.ReportViewer.CellView.IsViewLoaded(), $"Fail: Report is not loaded with layout based view after switching the from the text list view");
                // After text list to cells, only load, count and search text are checked, not row
                // text.
                FrameworkUnitTestAssertion.Assert(reportViewerPageText.ReportViewer.CellView.NumberOfRowsWithWait(1), $"Fail: On cell view, report row data count does not match after searching with combination of alphabet, number and special characters on text list view and switching to cell view. Expected row count: 1, but getting {reportViewerPageText.ReportViewer.CellView.NumberOfRows} ");
                FrameworkUnitTestAssertion.Assert(reportViewerPageText.ReportViewer.ReportHeader.GetSearchBoxValue() == valueToSearch, $"Fail: Search text does not match or displayed on layout based view when search was made on the text list view and switched to layout based view. Expected: '{valueToSearch}' and Actual: '{reportViewerPageGrid.ReportViewer.ReportHeader.GetSearchBoxValue()}'.");


                reportViewerPageText.ReportViewer.ReportHeader.LoadView(ReportViewMode.Grid);
                // The second switch goes from cells to grid.
                reportViewerPageText.ReportViewer.WaitUntilSpinnerGone();
                reportViewerPageText.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                reportViewerPageText.ReportViewer.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(reportViewerPageText.ReportViewer.GridView.IsViewLoaded(), $"Fail: Report is not loaded with grid view after switching the from the cell view when default view is text list");
                FrameworkUnitTestAssertion.Assert(reportViewerPageText.ReportViewer.GridView.MatchDataRowsCountWithWait(1, TimeSpan.FromSeconds(4)), $"Fail:  On grid view, report row data count does not match after searching with combination of alphabet, number and special characters on text list view and and view switch is in sequence TextList>Cell>Grid. Expected row count: 1, but getting {reportViewerPageText.ReportViewer.GridView.GetDataRowsCount()} ");
                // The Character column is checked as in the other two switches into grid.
                FrameworkUnitTestAssertion.Assert(reportViewerPageText.ReportViewer.GridView.ColumnHasExpectedValuesWithWait("Character", 1, expectedValueOnGridView, false, true), $"Fail: RVSP: On grid view 'Character' column does not have expected row values when searching with combination of alphabet, number and special characters on text list view and view switch is in sequence TextList>Cell>Grid");


                reportViewerPageText.ReportViewer.ReportHeader.ClickOnConfigurationIcon();
                // The dialog is closed before the filter layer is opened.
                FrameworkUnitTestAssertion.Assert(reportViewerPageText.ReportViewer.ReportHeader.IsReportHeaderDialogDisplayedWithWait(false), $"Fail: Report Header dialog box is not closed after clicking on configuration icon");

                // The filter layer variable is reassigned once more, now to the text list part's
                // layer.
                gridViewFilterLayerBlurb = reportViewerPageText.ReportViewer.ReportHeader.ClickOnGridFilter();
                FrameworkUnitTestAssertion.Assert(gridViewFilterLayerBlurb.IsFilterLayerDisplayed(10), $"Fail: Filter layer is not displayed when clicked on the filter icon.");
                gridViewFilterLayerBlurb.AssertSearchText(valueToSearch, $"Fail: Search text does not match or displayed on grid view when search was made on the layout based view and switched to grid view");
                gridViewFilterLayerBlurb.CloseLayer();
                // The layer must report hidden after CloseLayer.
                FrameworkUnitTestAssertion.Assert(!gridViewFilterLayerBlurb.IsFilterLayerDisplayed(10), $"Fail: Filter layer does not get closed when clicked on the close link present on the filter layer.");
                reportViewerPageText.ReportViewer.ReportHeader.ClickOnConfigurationIcon();
                FrameworkUnitTestAssertion.Assert(reportViewerPageText.ReportViewer.ReportHeader.IsReportHeaderDialogDisplayedWithWait(true), $"Fail: Report Header dialog box is displayed after clicking on configuration icon");
                // The dialog is reopened for the final switch to rich text.
                reportViewerPageText.ReportViewer.ReportHeader.LoadView(ReportViewMode.Blurb);
                reportViewerPageText.ReportViewer.WaitUntilSpinnerGone();


                // The dialog is closed before the rich text view is checked.
                reportViewerPageText.ReportViewer.ReportHeader.ClickOnConfigurationIcon();
                //Rich Text View
                reportViewerPageText.ReportViewer.ReportViewMode = ReportViewMode.Blurb;
                reportViewerPageText.ReportViewer.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(reportViewerPageText.ReportViewer.BlurbView.IsViewLoaded(), $"Fail: Report is not loaded with rich text view after switching the from the grid view when default view is text list view");
                // The rich text count uses the four-second TimeSpan.
                FrameworkUnitTestAssertion.Assert(reportViewerPageText.ReportViewer.BlurbView.NumberOfRowsWithWait(1, TimeSpan.FromSeconds(4)), $"Fail: On rich text view report row data count does not match after searching with combination of alphabet, number and special characters on text list view and view switch is in sequence TextList>Cell>Grid>Blurb. Expected row count: 1, but getting {reportViewerPageText.ReportViewer.BlurbView.NumberOfRows} ");
                reportViewerPageText.ReportViewer.BlurbView.AssertExpectedRowValues(expectedValueOnBlurbAndCellView, $"Fail: RVSP: On rich text view data does not match when searching with combination of alphabet, number and special characters on text list view and view switch is in sequence TextList>Cell>Grid>Blurb");
                // This is the last check of the test: the text list part's search text survived
                // text list, cells, grid and rich text.
                FrameworkUnitTestAssertion.Assert(reportViewerPageText.ReportViewer.ReportHeader.GetSearchBoxValue() == valueToSearch, $"Fail: Search text does not match or displayed on rich text view when search was made on the text list view and switched to rich text view. Expected: '{valueToSearch}' and Actual: '{reportViewerPageGrid.ReportViewer.ReportHeader.GetSearchBoxValue()}'.");
            });
        }
    }
}
