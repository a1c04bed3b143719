/*
 * Drives a report viewer in text mode through a search, a header reset and visibility checks. The
 * test opens the page and switches the first viewer part to text output. It records the row count,
 * then searches for Guest and expects one matching row with known text. Next it resets the report
 * from the header dialog and checks that the row count returns to the recorded value. Two other
 * parts on the same page must be hidden and disabled. It runs through RunTest with
 * checkForErrorKeysOnHomePage set to false.
 */
using JaltaTec.UnitTests.Web.PageModels;
using JaltaTec.UnitTests.Web.PageModels.Report;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium;
using OpenQA.Selenium.Remote;
using OpenQA.Selenium.Support.UI;
using System;

namespace JaltaTec.UnitTests.Web.Page_Controls
{
    [FrameworkUnitTestCategory("Page Controls", "Page Reports")]
    [TestFixture]
    public class TextOutputReportViewerSilverPartWebTest : BaseUnitTest
    {
        [Test]
        public void TextOutputViewerWebTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                WebDriverWait waitableDriver = new WebDriverWait(driver, TimeSpan.FromSeconds(60));

                HomePage textOutputHomePage = new HomePage(driver, "3626b103-103c-11e6-bfbf-902b34b80ee3", "TextOutputReportViewer");
                textOutputHomePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));

                ReportViewerPart reportViewerPart = textOutputHomePage.GetComponentByID<ReportViewerPart>("c65890af-7eb6-4672-8d74-e81c36a504b0");
                // Text mode is chosen before the load checks, because IsViewLoaded and
                // NumberOfRows read the text view.
                reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Text;

                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.TextView.IsViewLoaded(), "Fail: TextOutViewerPart does not loaded.");

                reportViewerPart.ReportViewer.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.IsDataLoaded(5), "Fail: Report data is not loaded");

                //get the report data row count
                int reportDataRowCount = reportViewerPart.ReportViewer.TextView.NumberOfRows;

                // This search is the runtime change that the reset steps later in the test expect
                // to be undone.
                reportViewerPart.ReportViewer.ReportHeader.SearchAndEnter("Guest");
                reportViewerPart.ReportViewer.WaitUntilSpinnerGone();
                // Exactly one row must match Guest, and its text is then compared with the single
                // expected line below.
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.TextView.IsNumberOfRowsMatched(1), string.Format("Fail: Row data count does not match after executing Search with valid values, Expected row count as: '1', but Getting: '{0}'", reportViewerPart.ReportViewer.TextView.NumberOfRows));
                string[] searchValidValuesRowData = new string[1];
                searchValidValuesRowData[0] = "Account Id: GUEST ACCOUNT Created By: SYSTEM Email Address: GUEST";
                reportViewerPart.ReportViewer.TextView.AssertExpectedRowValues(searchValidValuesRowData, "Data inside text output viewer does not match after executing search with valid values", 2);

                //Open Report Header
                reportViewerPart.ReportViewer.ReportHeader.ClickOnConfigurationIcon();
                //Verify whether report header dialog is opened or not
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.ReportHeader.IsReportHeaderDialogDisplayedWithWait(true), "Fail: Report Header is not visible when clicked on the report viewer");

                // This assertion relies on the search above having changed the viewer at runtime,
                // as its failure message states.
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.ReportHeader.IsResetSettingEnabled(), "Fail: Reset setting is not enabled, even after making some runtime changes on the report viewer");
                reportViewerPart.ReportViewer.ReportHeader.Reset();
                textOutputHomePage.WaitUntilSpinnerGone();

                // The part is looked up again after the reset and put back into text mode, so the
                // remaining checks use the viewer as it stands after the reset, not the object
                // obtained before it.
                reportViewerPart = textOutputHomePage.GetComponentByID<ReportViewerPart>("c65890af-7eb6-4672-8d74-e81c36a504b0");
                reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Text;
                reportViewerPart.ReportViewer.WaitUntilSpinnerGone();

                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.TextView.IsViewLoaded(), "Fail: Text Output viewer does not loaded on the page after reset. ");
                // reportDataRowCount was read before the search, so a match here shows the reset
                // removed the search filter.
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.TextView.IsNumberOfRowsMatched(reportDataRowCount), string.Format("Fail: Report data does not get reset, even after clicking on reset icon, Expected row count: '{0}', but Getting : '{1}'", reportDataRowCount, reportViewerPart.ReportViewer.TextView.NumberOfRows));

                // This part and the next are separate components, found by their own ids. They are
                // checked only for visibility and enabled state, not for data.
                ReportViewerPart invisibleTextOutputReportPart = textOutputHomePage.GetComponentByID<ReportViewerPart>("e962ee8c-9065-466a-adaf-021a3d8dc7cb");
                FrameworkUnitTestAssertion.Assert(!invisibleTextOutputReportPart.IsVisible, "Fail: Text Output Viewer is visible, even after making its 'initially visible' property as false");

                ReportViewerPart disableTextOutputViewerPart = textOutputHomePage.GetComponentByID<ReportViewerPart>("db83d356-93f9-40db-827e-87a4eac5a97a");
                FrameworkUnitTestAssertion.Assert(!disableTextOutputViewerPart.IsEnable, "Fail: Text Output Viewer is enable, even after making its 'initially enable' property as false");
            }, checkForErrorKeysOnHomePage: false);
        }
    }
}
