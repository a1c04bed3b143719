/*
 * Selenium tests that load one portal page and check how several Folder Viewer components on it
 * behave. Each viewer is addressed by its zero-based position among elements with
 * data-component-name FolderViewer. Each test builds a HomePage for the page and waits for the
 * portal spinner. It then inspects the DOM through jQuery selectors, either with the waitable
 * driver helpers or with direct ExecuteScript calls. Two private helpers hold the shared flow: one
 * opens a viewer's report header dialog, follows the change-report link into the report picker and
 * expands a given folder; the other opens the header and checks which report the viewer shows.
 */
using System;
using System.Linq;
using TorveNor.Utilities.FrameworkUnitTests;
using JaltaTec.UnitTests.Web.PageModels;
using JaltaTec.UnitTests.Web.Extenders;
using NUnit.Framework;
using OpenQA.Selenium;
using OpenQA.Selenium.Remote;
using OpenQA.Selenium.Support.UI;

namespace JaltaTec.UnitTests.Web.Page_Controls
{
    /// <summary>
    /// Test class to test various functionality of the Folder Viewer Page control.
    /// </summary>
    [FrameworkUnitTestCategory("Page Controls")]
    [TestFixture]
    public class FolderViewerPageControlWebTest : BaseUnitTest
    {
        /// <summary>
        /// Test method to test whether folder viewer shows report header.
        /// Being : http://localhost/DecisionReporting/#/efed01ea-b460-11e5-892c-902b34cd2d01
        /// </summary>
        [Test]
        public void TestFolderViewerHeader()
        {
            // Uses RunTest rather than LoginUserAndRunTest, unlike the other tests in this
            // fixture.
            WebTestRunner.RunTest(driver =>
            {
                HomePage page = new HomePage(driver, "efed01ea-b460-11e5-892c-902b34cd2d01", "FolderViewerPage");
                page.WaitForPortalSpinner();

                // The waitable driver here is built with 60 instead of WebTestsHelper.TimeOut, and
                // the :visible filter means a header that exists in the DOM but is hidden does not
                // count.
                var reportHeader = WebTestsHelper.GetWaitableDriver(driver, 60).GetElementByCssSelector(".reportHeader:visible");
                FrameworkUnitTestAssertion.AssertNotNull(reportHeader, "Report Header must be loaded even if none of report is selected.");
            });
        }        
        
        /// <summary>
        /// Test method to test folder viewer behaviour with report selection property of folder viewer is true and 
        /// report is to be set as Folder Current selection on portal canvas.
        /// Being : http://localhost/DecisionReporting/#/efed01ea-b460-11e5-892c-902b34cd2d01
        /// </summary>
        [Test]
        public void FolderViewerWithCurrentFolderSelection()
        {
            WebTestRunner.LoginUserAndRunTest(driver =>
            {
                // One wait object is shared by the test body and both helpers, so all their
                // element lookups use the same WebTestsHelper.TimeOut.
                WebDriverWait waitableDriver = new WebDriverWait(driver, TimeSpan.FromSeconds((WebTestsHelper.TimeOut)));
                HomePage page = new HomePage(driver, "efed01ea-b460-11e5-892c-902b34cd2d01", "FolderViewerSilverpartPage");
                page.WaitForPortalSpinner();

                var folderId = "653b471b-838c-11e5-b2dd-902b34b80ee3";
                // Index 0 targets the first FolderViewer on the page; the helper leaves the picker
                // open with this folder's tree node clicked, which the next lookup relies on.
                AssertFolderViewerAndClickOnReportViewPicker(waitableDriver, driver, 0, folderId);

                // Report Header Dialog display report list of different folder viewer available on page.
                WebTestsHelper.WaitForSpinner(driver);
                // Looks for the report link nested under the entry whose reportid equals folderId,
                // so it can only match once the helper has expanded that folder.
                var accountReportRow = waitableDriver.GetElementByCssSelector(string.Format(".report-view-picker:visible li[reportid='{0}'] ul li a span:contains('AccountReportWithDifferentMode')", folderId));
                FrameworkUnitTestAssertion.AssertNotNull(accountReportRow, @"Fail : Unable to find 'AccountReportWithDifferentMode' report inside 'Report Testing On Page' foler list category.");
                accountReportRow.Click();

                var pickReportBtn = waitableDriver.GetElementByCssSelector("#btnOk");
                FrameworkUnitTestAssertion.AssertNotNull(pickReportBtn, @"Fail : Unable to find pick report button on change report dialog");
                // Confirming with #btnOk applies the picked report, and WaitUntilSpinnerGone holds
                // until the viewer has reloaded before its name is read.
                pickReportBtn.Click();
                page.WaitUntilSpinnerGone();

                // Reopens the header of the same first viewer and checks that the name now shown
                // is exactly the picked report.
                AssertReportOnFolderViewer(waitableDriver, driver, 0, "AccountReportWithDifferentMode");
            }, null, true, null, "admin@portal.example", "admin");
        }

        /// <summary>
        /// Test method to test folder viewer behaviour with report selection property of folder viewer is true and 
        /// report is to be set as Default on portal canvas.
        /// Being : http://localhost/DecisionReporting/#/efed01ea-b460-11e5-892c-902b34cd2d01
        /// </summary>
        [Test]
        public void FolderViewerWithDefaultReportSelection()
        {
            WebTestRunner.LoginUserAndRunTest(driver =>
            {
                WebDriverWait waitableDriver = new WebDriverWait(driver, TimeSpan.FromSeconds((WebTestsHelper.TimeOut)));
                HomePage page = new HomePage(driver, "efed01ea-b460-11e5-892c-902b34cd2d01", "FolderViewerSilverpartPage");
                // Waits with a five-second span here and in the tests below, while the first two
                // tests use the overload without one.
                page.WaitForPortalSpinner(TimeSpan.FromSeconds(5));

                // The second viewer (index 1) must already show this report before anything is
                // clicked, which is what a default selection should give.
                AssertReportOnFolderViewer(waitableDriver, driver, 1, "Entities in Reports Testing Folder");

                var folderId = "882d54e6-6f12-11e4-9010-bbe00278d969"; 
                // Opening the picker on the same viewer afterwards checks that a default selection
                // still lets the report be changed.
                AssertFolderViewerAndClickOnReportViewPicker(waitableDriver, driver, 1, folderId);

                // Only checks that the picker lists a 'Browse All Reports' entry; nothing is
                // clicked.
                var browseAllRepFolder = waitableDriver.GetElementByCssSelector(string.Format(".report-view-picker:visible ul li a:contains('Browse All Reports')"));
                FrameworkUnitTestAssertion.AssertNotNull(browseAllRepFolder, @"Fail : Unable to find 'Browse All Reports' folder in folder viewer list.");
            }, null, true, null, "admin@portal.example", "admin");
        }

        /// <summary>
        /// Test method to test folder viewer behaviour with report selection property of folder viewer is false and no report is selected.
        /// And no report view picker associated inside folder viewer.
        /// Being : http://localhost/DecisionReporting/#/efed01ea-b460-11e5-892c-902b34cd2d01
        /// </summary>
        [Test]
        public void FolderViewerWithSelectionOfReportAsFalse()
        {
            WebTestRunner.LoginUserAndRunTest(driver =>
            {
                WebDriverWait waitableDriver = new WebDriverWait(driver, TimeSpan.FromSeconds((WebTestsHelper.TimeOut)));
                HomePage page = new HomePage(driver, "efed01ea-b460-11e5-892c-902b34cd2d01", "FolderViewerSilverpartPage");
                page.WaitForPortalSpinner(TimeSpan.FromSeconds(5));

                // Counts the picker elements inside the third viewer (:eq(2)) with jQuery; a
                // length of 0 means no picker is rendered at all, whether visible or hidden.
                var reportPicker = driver.ExecuteScript(@"return $('div[data-component-name = ""FolderViewer""]:eq(2) div.reportViewPicker').length");
                // ExecuteScript hands the count back as an object, so Convert.ToInt32 turns it
                // into an int before it is compared with 0.
                FrameworkUnitTestAssertion.Assert(Convert.ToInt32(reportPicker).Equals(0), @"Fail : Their should be no report view picker element to visible as 'Selection Of Report' property of 'Folder Viewer' set to false.");

                // Indexing [0] on an empty jQuery result gives undefined, which comes back as
                // null, and the as-cast also yields null for any non-element, so the assertion
                // passes when no report viewer area exists.
                var reportTable = driver.ExecuteScript(string.Format(@"return $('div[data-component-name = ""FolderViewer""]:eq(2) div.reportViewerData')[0]")) as IWebElement;
                FrameworkUnitTestAssertion.AssertIsNull(reportTable, string.Format(@"Fail : There should be no report viewer to be present as no report is selected for the folder viewer."));
            }, null, true, null, "admin@portal.example", "admin");
        }

        /// <summary>
        /// Test method to test folder viewer behaviour with report selection property of folder viewer is false and report is selected as Default.
        /// And no report view picker associated inside folder viewer.
        /// Being : http://localhost/DecisionReporting/#/efed01ea-b460-11e5-892c-902b34cd2d01
        /// </summary>
        [Test]
        public void FolderViewerWithDefaultReportAndSelectionOfReportAsFalse()
        {
            WebTestRunner.LoginUserAndRunTest(driver =>
            {
                WebDriverWait waitableDriver = new WebDriverWait(driver, TimeSpan.FromSeconds((WebTestsHelper.TimeOut)));
                HomePage page = new HomePage(driver, "efed01ea-b460-11e5-892c-902b34cd2d01", "FolderViewerSilverpartPage");
                page.WaitForPortalSpinner(TimeSpan.FromSeconds(5));

                // Same picker check as the previous test, but on the fourth viewer (:eq(3)).
                var reportPicker = driver.ExecuteScript(@"return $('div[data-component-name = ""FolderViewer""]:eq(3) div.reportViewPicker').length");
                FrameworkUnitTestAssertion.Assert(Convert.ToInt32(reportPicker).Equals(0), @"Fail : Their should be no report view picker element to visible as 'Selection Of Report' property of 'Folder Viewer' set to false.");

                // Unlike the previous test, the report viewer area must be present, because this
                // viewer has a default report even though picking is off.
                var reportTable = waitableDriver.GetElementByCssSelector(string.Format(@"div[data-component-name = 'FolderViewer']:eq(3) div.reportViewerData"));
                FrameworkUnitTestAssertion.AssertNotNull(reportTable, string.Format(@"Fail : Unable to find report viewer for 'Account Report For View Integration Web Test' report on folder viewer."));
            }, null, true, null, "admin@portal.example", "admin");
        }
        
        /// <summary>
        /// Opens the report header dialog of the viewer at folderViewerIndex, follows its
        /// change-report link into the picker dialog, checks that the favourites entry and the
        /// given folder are listed, then clicks the folder's tree icon. On return the picker dialog
        /// is still open, so callers go on to select a report or inspect the list. Each step
        /// asserts the element it needs, so a missing element ends the test with that step's
        /// message.
        /// </summary>
        private void AssertFolderViewerAndClickOnReportViewPicker(WebDriverWait waitableDriver, RemoteWebDriver driver, int folderViewerIndex, string folderId)
        {
            // Assert and open
            var folderCurrSelection = waitableDriver.GetElementByCssSelector(string.Format(@"div[data-component-name = 'FolderViewer']:eq({0})", folderViewerIndex));
            FrameworkUnitTestAssertion.AssertNotNull(folderCurrSelection, "Fail : Folder viewer with current folder selection not found.");

            // The header panel is looked up within the indexed viewer, so the config icon found
            // below belongs to that viewer and not to another one on the page.
            var reportHeaderPanel = waitableDriver.GetElementByCssSelector(string.Format(@"div[data-component-name = 'FolderViewer']:eq({0}) .ReportHeaderPanButtonsFilterBar", folderViewerIndex));
            FrameworkUnitTestAssertion.AssertNotNull(reportHeaderPanel, @"Fail : Report header left panel on folder viewer not found");
            var configIcon = waitableDriver.GetElementByCssSelector(reportHeaderPanel, ".gridConfigureReport");
            FrameworkUnitTestAssertion.AssertNotNull(configIcon, @"Fail: Configuration icon does not visible on the report viewer.");

            configIcon.Click();
            // One click on the config icon may not open the dialog, so each poll looks for a
            // displayed report-header-dialog and, if none is shown, clicks the icon again and
            // returns null for that round.
            var headerDialog = waitableDriver.UntilWithoutTimeout(d =>
            {
                if (d is IJavaScriptExecutor)
                {
                    // Filtering on Displayed skips report-header-dialog elements that exist in the
                    // DOM but are hidden.
                    var reportHeader = d.FindElements(By.ClassName("report-header-dialog")).FirstOrDefault(s => s.Displayed);
                    if (reportHeader != null)
                        return reportHeader;
                    else
                    {
                        // Looks the icon up again inside the same header panel before the retry
                        // click.
                        var configureIcon = waitableDriver.GetElementByCssSelector(reportHeaderPanel, ".gridConfigureReport");
                        FrameworkUnitTestAssertion.AssertNotNull(configureIcon, @"Fail: Configuration icon does not visible on the report viewer.");
                        configureIcon.Click();
                        return null;
                    }
                }
                // A driver that cannot run JavaScript never yields a dialog, so the poll simply
                // returns null.
                return null;
            });
            FrameworkUnitTestAssertion.AssertNotNull(headerDialog, string.Format(@"Fail : Report header dialog does not visible after clicked on the config icon"));
            var changeReportLink = headerDialog.FindElementSafe(By.ClassName("change-report-link"));
            FrameworkUnitTestAssertion.AssertNotNull(changeReportLink, @"Fail: Report change link does not visible on report header dialog.");
            changeReportLink.Click();
            // The change-report link opens a .ui-dialog, and the picker area is then searched only
            // within that dialog.
            var reportPickDialog = waitableDriver.GetElementByCssSelector(".ui-dialog");
            FrameworkUnitTestAssertion.AssertNotNull(reportPickDialog, @"Fail: Report pick dialog does not visible after clicked on the report change link.");
            var reportPickerRow = waitableDriver.GetElementByCssSelector(reportPickDialog, ".report-view-picker");
            FrameworkUnitTestAssertion.AssertNotNull(reportPickerRow, @"Fail: Report view picker area does not visible.");

            // Opening the favourite folder in the report dialog view.
            var favouriteFolderListItem = waitableDriver.GetElementByCssSelector(string.Format(".report-view-picker:visible ul li[reportid= 'FAV']"));
            FrameworkUnitTestAssertion.AssertNotNull(favouriteFolderListItem, @"Fail : Unable to find favourite folder in folder viewer list.");

            // Opening the current folder in the report dialog view.
            var folderListItem = waitableDriver.GetElementByCssSelector(string.Format(".report-view-picker:visible ul li[reportid= '{0}']", folderId));
            FrameworkUnitTestAssertion.AssertNotNull(folderListItem, string.Format(@"Fail : Unable to find folder'Report Testings' of folder id '{0}' in folder viewer list.", folderId));

            // Takes the first jstree icon in the folder item, the node's toggle; clicking it shows
            // the folder's reports for the caller to pick from.
            var folderIconElement = waitableDriver.GetElementByCssSelector(folderListItem, "i.jstree-icon:eq(0)");
            FrameworkUnitTestAssertion.AssertNotNull(folderIconElement, @"Fail : Unable to find folder viewer list tree icon in folder viewer list");
            folderIconElement.Click();
        }

        /// <summary>
        /// Opens the header of the viewer at folderViewerIndex. It then checks that the visible
        /// header dialog shows exactly expectedReportName and that the viewer holds a report data
        /// area.
        /// </summary>
        private void AssertReportOnFolderViewer(WebDriverWait waitableDriver, RemoteWebDriver driver, int folderViewerIndex, string expectedReportName)
        {
            var reportHeaderPanel = waitableDriver.GetElementByCssSelector(string.Format(@"div[data-component-name = 'FolderViewer']:eq({0}) .ReportHeaderPanButtonsFilterBar", folderViewerIndex));
            FrameworkUnitTestAssertion.AssertNotNull(reportHeaderPanel, @"Fail : Report header left panel on folder viewer not found");
            var configIcon = waitableDriver.GetElementByCssSelector(reportHeaderPanel, ".gridConfigureReport");
            FrameworkUnitTestAssertion.AssertNotNull(configIcon, @"Fail: Configuration icon does not visible on the report viewer.");

            configIcon.Click();
            var headerDialog = waitableDriver.UntilWithoutTimeout(d =>
            {
                if (d is IJavaScriptExecutor)
                {
                    // Unlike the other helper, this poll waits for any .report-header-container,
                    // without a visibility filter or a viewer scope.
                    var reportHeader = waitableDriver.GetElementByCssSelector(".report-header-container");
                    if (reportHeader != null)
                        return reportHeader;
                    else
                    {
                        var configureIcon = waitableDriver.GetElementByCssSelector(reportHeaderPanel, ".gridConfigureReport");
                        FrameworkUnitTestAssertion.AssertNotNull(configureIcon, @"Fail: Configuration icon does not visible on the report viewer.");
                        configureIcon.Click();
                        return null;
                    }
                }
                return null;
            });

            FrameworkUnitTestAssertion.AssertNotNull(headerDialog, string.Format(@"Fail : Report header dialog does not visible after clicked on the config icon"));
            // Reads the name from the visible header dialog with jQuery text(), which joins the
            // text of all matches; the as-cast gives null if the script does not return a string.
            var reportName = driver.ExecuteScript(string.Format(@"return $('.report-header-dialog:visible .change-report-container.header-content').text()")) as string;
            // The comparison is exact and case-sensitive, so surrounding whitespace in the
            // rendered text would fail it; a null or empty name fails and is shown as the actual
            // value in the message.
            FrameworkUnitTestAssertion.Assert(!string.IsNullOrEmpty(reportName) && reportName.Equals(expectedReportName), string.Format(@"Fail : Report name does not matched. Expected value is '{0}' and actual is '{1}'.", expectedReportName, reportName));
            // Scoped by viewer index, so a report table in another viewer cannot satisfy the
            // check.
            var reportTable = waitableDriver.GetElementByCssSelector(string.Format(@"div[data-component-name = 'FolderViewer']:eq({0}) .reportViewerData", folderViewerIndex));
            FrameworkUnitTestAssertion.AssertNotNull(reportTable, string.Format(@"Fail : Unable to find report viewer for '{0}' report.", expectedReportName));
        }
    }
}
