/*
 * Tests how date columns are formatted in the grid views of two report viewer parts on one report
 * page, comparing each rendered cell with a string computed locally for the same date, format and
 * culture. Both tests follow one path: start the DynamicSetup flow, open the page through a
 * HomePage model, switch each viewer part to grid mode, confirm it loaded, then assert one format
 * after another. The expected value always comes from the part's own GridView helper, so a check
 * fails whenever that helper and the rendered cell disagree. DynamicTearDown runs in a finally
 * block, so setup data is removed even after a failed assertion. The second test repeats the
 * checks as a newly created user whose culture is de-DE and deletes that account afterwards.
 */
using System;
using System.Globalization;
using JaltaTec.UnitTests.Web.PageModels.Report;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Flow;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Utilities.Data;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium;
using OpenQA.Selenium.Remote;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Report.Views
{
    [FrameworkUnitTestCategory("Page Controls", "Page Reports", "Report Viewer")]
    [TestFixture]
    public partial class GridViewTest : BaseUnitTest
    {
        /// <summary>
        /// Checks the grid against en-US formatting for the default login. It reads only five cells
        /// of the first part, leaving cells 3 and 5 out, so ShortTime and FullDateTimeShort are
        /// asserted only in DateTimeColumnWithCultureTest.
        /// </summary>
        [Test]
        public void DateTimeColumnFormatting()
        {
            // Everything, setup included, runs inside the driver callback, so the setup flow
            // starts only once a browser driver exists.
            WebTestRunner.RunTest(driver =>
            {
                // Both tests open this same page, and the name also appears in the load-failure
                // messages.
                const string pageName = "DateTimeColumnFormattingRVSP";
                // Expected strings are produced with this culture, so the assertions hold only
                // while the grid renders dates the en-US way for the account the page is opened
                // with.
                CultureInfo currentCulture = new CultureInfo("en-US");

                // Starts the report setup flow before the page is opened; every path after it
                // reaches the matching teardown through the finally block.
                FlowEngine.Start(ProcessConstants.Core.Report.DynamicSetup);
                try
                {
                    // Opens the page without an explicit account, unlike the culture test, which
                    // passes the new user's email address.
                    var homePage = new HomePage(driver, ProcessConstants.Core.Report.Core_Report, pageName);

                    // Waits up to five seconds for the portal's loading spinner before any
                    // component lookup, so the lookups do not run against a half-built page.
                    homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));

                    // Looks up the first report viewer part by its fixed component ID; its grid
                    // holds the single formats read from cells 1 to 7 below.
                    var rvsp1 = homePage.GetComponentByID<ReportViewerPart>("0e174edb-cf14-41a0-8a2e-9760f0976d1b");
                    // Grid mode is set before the load checks because IsViewLoaded is asked of the
                    // GridView specifically.
                    rvsp1.ReportViewer.ReportViewMode = ReportViewMode.Grid;

                    // These checks stop the test early with a readable message instead of letting
                    // it fail later on a missing cell.
                    FrameworkUnitTestAssertion.Assert(rvsp1.ReportViewer.IsReportViewerPartLoaded(), "'" + pageName + "' Page not loaded");
                    FrameworkUnitTestAssertion.Assert(rvsp1.ReportViewer.GridView.IsViewLoaded(), "Report View not loaded with Grid View");

                    // The second part holds the combined date-and-time formats and the custom
                    // pattern; it gets the same grid switch and load checks as the first.
                    var rvsp2 = homePage.GetComponentByID<ReportViewerPart>("e6ba26f4-3fe4-4acf-a252-f549811b7415");
                    rvsp2.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    FrameworkUnitTestAssertion.Assert(rvsp2.ReportViewer.IsReportViewerPartLoaded(), "'" + pageName + "' Page not loaded");
                    FrameworkUnitTestAssertion.Assert(rvsp2.ReportViewer.GridView.IsViewLoaded(), "Report View not loaded with Grid View");

                    // Today's local date at midnight minus five days, so the value has no time of
                    // day and every time portion in the expected strings shows midnight in the
                    // chosen culture. Because it is built from DateTime.Now, it matches the grid
                    // only when the displayed value also lies five days before the current day.
                    DateTime expectedDateTime = DateTime.Now.Date.Subtract(TimeSpan.FromDays(5));
                    // Each check has three steps: compute the expected text from format, date and
                    // culture, read the rendered cell, then compare. The format and the cell index
                    // change together, so moving a column on the page means changing the index
                    // here as well.
                    string formattedValue = rvsp1.ReportViewer.GridView.GetFormattedDateTimeValue(DateTimeFormat.ShortDate, expectedDateTime, currentCulture);
                    // The "1" and "Dob" arguments stay the same in every read; only the last
                    // argument, the cell position, changes with each format.
                    string actualValue = rvsp1.ReportViewer.GridView.GetCellValue("1", "Dob", 1);
                    // String.Equals is an ordinal, case-sensitive comparison, so any difference in
                    // spacing, separators or AM/PM text fails; the message shows both strings and
                    // the format name.
                    FrameworkUnitTestAssertion.Assert(formattedValue.Equals(actualValue), "Fail: Formatted datetime value according to DateTimeFormat - '" + DateTimeFormat.ShortDate.ToString() + "' does not matched. Expected is '" + formattedValue + "' and actual is '" + actualValue + "'");

                    formattedValue = rvsp1.ReportViewer.GridView.GetFormattedDateTimeValue(DateTimeFormat.LongDate, expectedDateTime, currentCulture);
                    actualValue = rvsp1.ReportViewer.GridView.GetCellValue("1", "Dob", 2);
                    FrameworkUnitTestAssertion.Assert(formattedValue.Equals(actualValue), "Fail: Formatted datetime value according to DateTimeFormat - '" + DateTimeFormat.LongDate.ToString() + "' does not matched. Expected is '" + formattedValue + "' and actual is '" + actualValue + "'");

                    // Cell 4 is read here while cell 3 is skipped, so the indices in this test are
                    // not contiguous.
                    formattedValue = rvsp1.ReportViewer.GridView.GetFormattedDateTimeValue(DateTimeFormat.LongTime, expectedDateTime, currentCulture);
                    actualValue = rvsp1.ReportViewer.GridView.GetCellValue("1", "Dob", 4);
                    FrameworkUnitTestAssertion.Assert(formattedValue.Equals(actualValue), "Fail: Formatted datetime value according to DateTimeFormat - '" + DateTimeFormat.LongTime.ToString() + "' does not matched. Expected is '" + formattedValue + "' and actual is '" + actualValue + "'");

                    // Cell 6 uses FullDateTimeLong; cell 5 of this part is left unchecked.
                    formattedValue = rvsp1.ReportViewer.GridView.GetFormattedDateTimeValue(DateTimeFormat.FullDateTimeLong, expectedDateTime, currentCulture);
                    actualValue = rvsp1.ReportViewer.GridView.GetCellValue("1", "Dob", 6);
                    FrameworkUnitTestAssertion.Assert(formattedValue.Equals(actualValue), "Fail: Formatted datetime value according to DateTimeFormat - '" + DateTimeFormat.FullDateTimeLong.ToString() + "' does not matched. Expected is '" + formattedValue + "' and actual is '" + actualValue + "'");

                    // Sortable is the last check on the first part, at cell 7.
                    formattedValue = rvsp1.ReportViewer.GridView.GetFormattedDateTimeValue(DateTimeFormat.Sortable, expectedDateTime, currentCulture);
                    actualValue = rvsp1.ReportViewer.GridView.GetCellValue("1", "Dob", 7);
                    FrameworkUnitTestAssertion.Assert(formattedValue.Equals(actualValue), "Fail: Formatted datetime value according to DateTimeFormat - '" + DateTimeFormat.Sortable.ToString() + "' does not matched. Expected is '" + formattedValue + "' and actual is '" + actualValue + "'");

                    // From here the second part is read, and its cell numbering starts again at 1.
                    formattedValue = rvsp2.ReportViewer.GridView.GetFormattedDateTimeValue(DateTimeFormat.ShortDateShortTime, expectedDateTime, currentCulture);
                    actualValue = rvsp2.ReportViewer.GridView.GetCellValue("1", "Dob", 1);
                    FrameworkUnitTestAssertion.Assert(formattedValue.Equals(actualValue), "Fail: Formatted datetime value according to DateTimeFormat - '" + DateTimeFormat.ShortDateShortTime.ToString() + "' does not matched. Expected is '" + formattedValue + "' and actual is '" + actualValue + "'");

                    formattedValue = rvsp2.ReportViewer.GridView.GetFormattedDateTimeValue(DateTimeFormat.ShortDateLongTime, expectedDateTime, currentCulture);
                    actualValue = rvsp2.ReportViewer.GridView.GetCellValue("1", "Dob", 2);
                    FrameworkUnitTestAssertion.Assert(formattedValue.Equals(actualValue), "Fail: Formatted datetime value according to DateTimeFormat - '" + DateTimeFormat.ShortDateLongTime.ToString() + "' does not matched. Expected is '" + formattedValue + "' and actual is '" + actualValue + "'");

                    // The enum member LongDateShortime is used with its spelling as it stands, and
                    // its ToString text appears in the failure message.
                    formattedValue = rvsp2.ReportViewer.GridView.GetFormattedDateTimeValue(DateTimeFormat.LongDateShortime, expectedDateTime, currentCulture);
                    actualValue = rvsp2.ReportViewer.GridView.GetCellValue("1", "Dob", 3);
                    FrameworkUnitTestAssertion.Assert(formattedValue.Equals(actualValue), "Fail: Formatted datetime value according to DateTimeFormat - '" + DateTimeFormat.LongDateShortime.ToString() + "' does not matched. Expected is '" + formattedValue + "' and actual is '" + actualValue + "'");

                    formattedValue = rvsp2.ReportViewer.GridView.GetFormattedDateTimeValue(DateTimeFormat.LongDateLongTime, expectedDateTime, currentCulture);
                    actualValue = rvsp2.ReportViewer.GridView.GetCellValue("1", "Dob", 4);
                    FrameworkUnitTestAssertion.Assert(formattedValue.Equals(actualValue), "Fail: Formatted datetime value according to DateTimeFormat - '" + DateTimeFormat.LongDateLongTime.ToString() + "' does not matched. Expected is '" + formattedValue + "' and actual is '" + actualValue + "'");

                    // Cell 5 uses the default custom format with date and time; cell 7 below
                    // checks the variant without them.
                    formattedValue = rvsp2.ReportViewer.GridView.GetFormattedDateTimeValue(DateTimeFormat.DefaultCustomFormatWithDateTime, expectedDateTime, currentCulture);
                    actualValue = rvsp2.ReportViewer.GridView.GetCellValue("1", "Dob", 5);
                    FrameworkUnitTestAssertion.Assert(formattedValue.Equals(actualValue), "Fail: Formatted datetime value according to DateTimeFormat - '" + DateTimeFormat.DefaultCustomFormatWithDateTime.ToString() + "' does not matched. Expected is '" + formattedValue + "' and actual is '" + actualValue + "'");

                    // With DateTimeFormat.None, the extra argument supplies the pattern. In .NET
                    // custom format terms it gives the full day name, two-digit day, full month
                    // name and four-digit year, then the 12-hour hour, the minutes and the AM/PM
                    // designator joined by colons. For this midnight value in en-US, hh yields
                    // "12", mm "00" and tt "AM".
                    formattedValue = rvsp2.ReportViewer.GridView.GetFormattedDateTimeValue(DateTimeFormat.None, expectedDateTime, currentCulture, "dddd, dd MMMM yyyy hh:mm:tt");
                    actualValue = rvsp2.ReportViewer.GridView.GetCellValue("1", "Dob", 6);
                    FrameworkUnitTestAssertion.Assert(formattedValue.Equals(actualValue), "Fail: Formatted datetime value according to DateTimeFormat - '" + DateTimeFormat.None.ToString() + "' does not matched. Expected is '" + formattedValue + "' and actual is '" + actualValue + "'");

                    // Final check on the second part, at cell 7.
                    formattedValue = rvsp2.ReportViewer.GridView.GetFormattedDateTimeValue(DateTimeFormat.DefaultCustomFormatWithoutDateTime, expectedDateTime, currentCulture);
                    actualValue = rvsp2.ReportViewer.GridView.GetCellValue("1", "Dob", 7);
                    FrameworkUnitTestAssertion.Assert(formattedValue.Equals(actualValue), "Fail: Formatted datetime value according to DateTimeFormat - '" + DateTimeFormat.DefaultCustomFormatWithoutDateTime.ToString() + "' does not matched. Expected is '" + formattedValue + "' and actual is '" + actualValue + "'");
                }
                finally
                {
                    // The teardown flow runs whatever happened in the try block, undoing
                    // DynamicSetup so that later tests start from the same state.
                    FlowEngine.Start(ProcessConstants.Core.Report.DynamicTearDown);
                }
            });
        }

        /// <summary>
        /// Runs all seven cells of both parts, fourteen checks in all, as a new user whose account
        /// culture is de-DE, with the expected strings built for that culture.
        /// </summary>
        [Test]
        public void DateTimeColumnWithCultureTest()
        {
            // Same page as in the en-US test.
            const string pageName = "DateTimeColumnFormattingRVSP";
            // This one name feeds both the account creation and the CultureInfo used for the
            // expected values, so the page and the expectations stay in step if it changes.
            const string userCultureName = "de-DE";
            // Creates the user before the driver starts; the account is deleted in the finally
            // block inside the callback.
            Account newUser = WebTestsHelper.AddNewAccountInDesignerGroupWithCulture(userCultureName);
            CultureInfo currentCulture = new CultureInfo(userCultureName);

            // Here setup runs before WebTestRunner.RunTest and outside the try block, while
            // teardown stays in the callback's finally.
            FlowEngine.Start(ProcessConstants.Core.Report.DynamicSetup);
            
            WebTestRunner.RunTest(driver =>
            {
                try
                {
                    // Passing the new user's email address opens the page as that account, so the
                    // grid is expected to render in the account's de-DE culture.
                    var homePage = new HomePage(driver, ProcessConstants.Core.Report.Core_Report, pageName, newUser.EmailAddress);

                    homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));

                    var rvsp1 = homePage.GetComponentByID<ReportViewerPart>("0e174edb-cf14-41a0-8a2e-9760f0976d1b");
                    rvsp1.ReportViewer.ReportViewMode = ReportViewMode.Grid;

                    FrameworkUnitTestAssertion.Assert(rvsp1.ReportViewer.IsReportViewerPartLoaded(), "'" + pageName + "' Page not loaded");
                    FrameworkUnitTestAssertion.Assert(rvsp1.ReportViewer.GridView.IsViewLoaded(), "Report View not loaded with Grid View");

                    var rvsp2 = homePage.GetComponentByID<ReportViewerPart>("e6ba26f4-3fe4-4acf-a252-f549811b7415");
                    rvsp2.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    FrameworkUnitTestAssertion.Assert(rvsp2.ReportViewer.IsReportViewerPartLoaded(), "'" + pageName + "' Page not loaded");
                    FrameworkUnitTestAssertion.Assert(rvsp2.ReportViewer.GridView.IsViewLoaded(), "Report View not loaded with Grid View");

                    // Same midnight-based date as in the en-US test; only the culture used to
                    // format it differs.
                    DateTime expectedDateTime = DateTime.Now.Date.Subtract(TimeSpan.FromDays(5));
                    string formattedValue = rvsp1.ReportViewer.GridView.GetFormattedDateTimeValue(DateTimeFormat.ShortDate, expectedDateTime, currentCulture);
                    string actualValue = rvsp1.ReportViewer.GridView.GetCellValue("1", "Dob", 1);
                    FrameworkUnitTestAssertion.Assert(formattedValue.Equals(actualValue), "Fail: Formatted datetime value according to DateTimeFormat - '" + DateTimeFormat.ShortDate.ToString() + "' does not matched. Expected is '" + formattedValue + "' and actual is '" + actualValue + "'");

                    formattedValue = rvsp1.ReportViewer.GridView.GetFormattedDateTimeValue(DateTimeFormat.LongDate, expectedDateTime, currentCulture);
                    actualValue = rvsp1.ReportViewer.GridView.GetCellValue("1", "Dob", 2);
                    FrameworkUnitTestAssertion.Assert(formattedValue.Equals(actualValue), "Fail: Formatted datetime value according to DateTimeFormat - '" + DateTimeFormat.LongDate.ToString() + "' does not matched. Expected is '" + formattedValue + "' and actual is '" + actualValue + "'");

                    // Cell 3, ShortTime, is checked only in this test; because the date is at
                    // midnight, this compares only how the culture renders midnight.
                    formattedValue = rvsp1.ReportViewer.GridView.GetFormattedDateTimeValue(DateTimeFormat.ShortTime, expectedDateTime, currentCulture);
                    actualValue = rvsp1.ReportViewer.GridView.GetCellValue("1", "Dob", 3);
                    FrameworkUnitTestAssertion.Assert(formattedValue.Equals(actualValue), "Fail: Formatted datetime value according to DateTimeFormat - '" + DateTimeFormat.ShortTime.ToString() + "' does not matched. Expected is '" + formattedValue + "' and actual is '" + actualValue + "'");

                    formattedValue = rvsp1.ReportViewer.GridView.GetFormattedDateTimeValue(DateTimeFormat.LongTime, expectedDateTime, currentCulture);
                    actualValue = rvsp1.ReportViewer.GridView.GetCellValue("1", "Dob", 4);
                    FrameworkUnitTestAssertion.Assert(formattedValue.Equals(actualValue), "Fail: Formatted datetime value according to DateTimeFormat - '" + DateTimeFormat.LongTime.ToString() + "' does not matched. Expected is '" + formattedValue + "' and actual is '" + actualValue + "'");

                    // Cell 5, FullDateTimeShort, is also asserted only here.
                    formattedValue = rvsp1.ReportViewer.GridView.GetFormattedDateTimeValue(DateTimeFormat.FullDateTimeShort, expectedDateTime, currentCulture);
                    actualValue = rvsp1.ReportViewer.GridView.GetCellValue("1", "Dob", 5);
                    FrameworkUnitTestAssertion.Assert(formattedValue.Equals(actualValue), "Fail: Formatted datetime value according to DateTimeFormat - '" + DateTimeFormat.FullDateTimeShort.ToString() + "' does not matched. Expected is '" + formattedValue + "' and actual is '" + actualValue + "'");

                    formattedValue = rvsp1.ReportViewer.GridView.GetFormattedDateTimeValue(DateTimeFormat.FullDateTimeLong, expectedDateTime, currentCulture);
                    actualValue = rvsp1.ReportViewer.GridView.GetCellValue("1", "Dob", 6);
                    FrameworkUnitTestAssertion.Assert(formattedValue.Equals(actualValue), "Fail: Formatted datetime value according to DateTimeFormat - '" + DateTimeFormat.FullDateTimeLong.ToString() + "' does not matched. Expected is '" + formattedValue + "' and actual is '" + actualValue + "'");

                    formattedValue = rvsp1.ReportViewer.GridView.GetFormattedDateTimeValue(DateTimeFormat.Sortable, expectedDateTime, currentCulture);
                    actualValue = rvsp1.ReportViewer.GridView.GetCellValue("1", "Dob", 7);
                    FrameworkUnitTestAssertion.Assert(formattedValue.Equals(actualValue), "Fail: Formatted datetime value according to DateTimeFormat - '" + DateTimeFormat.Sortable.ToString() + "' does not matched. Expected is '" + formattedValue + "' and actual is '" + actualValue + "'");

                    // The second part is read at cells 1 to 7, in the same order as in the en-US
                    // test.
                    formattedValue = rvsp2.ReportViewer.GridView.GetFormattedDateTimeValue(DateTimeFormat.ShortDateShortTime, expectedDateTime, currentCulture);
                    actualValue = rvsp2.ReportViewer.GridView.GetCellValue("1", "Dob", 1);
                    FrameworkUnitTestAssertion.Assert(formattedValue.Equals(actualValue), "Fail: Formatted datetime value according to DateTimeFormat - '" + DateTimeFormat.ShortDateShortTime.ToString() + "' does not matched. Expected is '" + formattedValue + "' and actual is '" + actualValue + "'");

                    formattedValue = rvsp2.ReportViewer.GridView.GetFormattedDateTimeValue(DateTimeFormat.ShortDateLongTime, expectedDateTime, currentCulture);
                    actualValue = rvsp2.ReportViewer.GridView.GetCellValue("1", "Dob", 2);
                    FrameworkUnitTestAssertion.Assert(formattedValue.Equals(actualValue), "Fail: Formatted datetime value according to DateTimeFormat - '" + DateTimeFormat.ShortDateLongTime.ToString() + "' does not matched. Expected is '" + formattedValue + "' and actual is '" + actualValue + "'");

                    formattedValue = rvsp2.ReportViewer.GridView.GetFormattedDateTimeValue(DateTimeFormat.LongDateShortime, expectedDateTime, currentCulture);
                    actualValue = rvsp2.ReportViewer.GridView.GetCellValue("1", "Dob", 3);
                    FrameworkUnitTestAssertion.Assert(formattedValue.Equals(actualValue), "Fail: Formatted datetime value according to DateTimeFormat - '" + DateTimeFormat.LongDateShortime.ToString() + "' does not matched. Expected is '" + formattedValue + "' and actual is '" + actualValue + "'");

                    formattedValue = rvsp2.ReportViewer.GridView.GetFormattedDateTimeValue(DateTimeFormat.LongDateLongTime, expectedDateTime, currentCulture);
                    actualValue = rvsp2.ReportViewer.GridView.GetCellValue("1", "Dob", 4);
                    FrameworkUnitTestAssertion.Assert(formattedValue.Equals(actualValue), "Fail: Formatted datetime value according to DateTimeFormat - '" + DateTimeFormat.LongDateLongTime.ToString() + "' does not matched. Expected is '" + formattedValue + "' and actual is '" + actualValue + "'");

                    formattedValue = rvsp2.ReportViewer.GridView.GetFormattedDateTimeValue(DateTimeFormat.DefaultCustomFormatWithDateTime, expectedDateTime, currentCulture);
                    actualValue = rvsp2.ReportViewer.GridView.GetCellValue("1", "Dob", 5);
                    FrameworkUnitTestAssertion.Assert(formattedValue.Equals(actualValue), "Fail: Formatted datetime value according to DateTimeFormat - '" + DateTimeFormat.DefaultCustomFormatWithDateTime.ToString() + "' does not matched. Expected is '" + formattedValue + "' and actual is '" + actualValue + "'");

                    // Same explicit pattern as in the en-US test; the pattern is fixed, but the
                    // day and month names it yields depend on the culture passed, here de-DE.
                    formattedValue = rvsp2.ReportViewer.GridView.GetFormattedDateTimeValue(DateTimeFormat.None, expectedDateTime, currentCulture, "dddd, dd MMMM yyyy hh:mm:tt");
                    actualValue = rvsp2.ReportViewer.GridView.GetCellValue("1", "Dob", 6);
                    FrameworkUnitTestAssertion.Assert(formattedValue.Equals(actualValue), "Fail: Formatted datetime value according to DateTimeFormat - '" + DateTimeFormat.None.ToString() + "' does not matched. Expected is '" + formattedValue + "' and actual is '" + actualValue + "'");

                    formattedValue = rvsp2.ReportViewer.GridView.GetFormattedDateTimeValue(DateTimeFormat.DefaultCustomFormatWithoutDateTime, expectedDateTime, currentCulture);
                    actualValue = rvsp2.ReportViewer.GridView.GetCellValue("1", "Dob", 7);
                    FrameworkUnitTestAssertion.Assert(formattedValue.Equals(actualValue), "Fail: Formatted datetime value according to DateTimeFormat - '" + DateTimeFormat.DefaultCustomFormatWithoutDateTime.ToString() + "' does not matched. Expected is '" + formattedValue + "' and actual is '" + actualValue + "'");
                }
                finally
                {
                    // Teardown runs first, and the account deletion follows in the same finally
                    // block, so both happen even when an assertion fails.
                    FlowEngine.Start(ProcessConstants.Core.Report.DynamicTearDown);
                    // Removes the user created at the start of the test so that accounts do not
                    // build up across runs.
                    new ORM<Account>().Delete(newUser, true);
                }
            });
        }
    }
}
