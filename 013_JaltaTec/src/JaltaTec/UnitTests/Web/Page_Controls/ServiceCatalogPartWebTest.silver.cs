/*
 * One long test walks several catalog items in a fixed order. It runs a flow and submits its form,
 * opens a URL in a new window and comes back, runs a report in a property window and closes it,
 * and opens a page and confirms the navigation. After that it returns to the catalog to check that
 * a report-folder item lists three reports and that clicking one opens a sub window. Each step
 * assumes the catalog page is showing again, which is why `GoToServiceCatalogPage` is called a
 * second time after "Open Page" navigates away. `AssertServiceCatalogItem` is the shared lookup
 * that finds a catalog entry by name and fails the test if it is missing.
 */
using System;
using System.Linq;
using NUnit.Framework;
using OpenQA.Selenium;
using OpenQA.Selenium.Remote;
using JaltaTec.UnitTests.Web.PageModels;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using TorveNor.Utilities.FrameworkUnitTests;
using OpenQA.Selenium.Support.UI;
using JaltaTec.UnitTests.Web.Extenders;

namespace JaltaTec.UnitTests.Web.Page_Controls
{
    [FrameworkUnitTestCategory("Page Controls")]
    [TestFixture]
    public class ServiceCatalogPartWebTest : BaseUnitTest
    {
        [Test]
        public void ServiceCatalogTest()
        {
            WebTestRunner.LoginUserAndRunTest((driver =>
            {
                WebDriverWait waitableDriver = new WebDriverWait(driver, TimeSpan.FromSeconds(60));
                // The original window handle is captured before anything opens, so focus can be
                // returned after the URL item opens a new window.
                string parentID = driver.CurrentWindowHandle;
                HomePage homePage = GoToServiceCatalogPage(waitableDriver, driver);
                IWebElement flowToRun = AssertServiceCatalogItem(waitableDriver, "SimpleRunFlow");
                // Each catalog item is scrolled into view by script before the native `Click`.
                driver.ExecuteScript("arguments[0].scrollIntoView()", flowToRun);
                flowToRun.Click();
                // The dialog wraps the home page, and its label and button are found by component
                // id inside the form.
                FormDialog formDialog = new FormDialog(homePage);
                SilverLabel label = formDialog.GetComponentByID<SilverLabel>("722a9e6b-d767-489c-aacc-9a66fef6204b");
                SilverButton submitButton = formDialog.GetComponentByID<SilverButton>("cb7f3b2e-f3ef-4e36-bed6-597175b5edfa");
                FrameworkUnitTestAssertion.Assert(label.Text == "Selenium Label Test",
                    "Fail : Label control does not loaded with expected 'Selenium Label Test' text.");
                submitButton.Click();
                // An expected count of 0 visible form surfaces is how the test confirms that the
                // submit button closed the dialog.
                WebElementHelper.CheckLengthOfTheElement(waitableDriver, ".form-surface-view:visible", 0,
                    $"Form dialog is still visible even after clicking on button control which is connected to end step.");
                IWebElement googleURL = AssertServiceCatalogItem(waitableDriver, "Open Url");
                driver.ExecuteScript("arguments[0].scrollIntoView()", googleURL);
                // Focus moves to the new window. The URL check below runs there, and only after
                // that is the window closed and `parentID` restored.
                WebTestsHelper.ClickElementAndShiftFocusToNewWindow(driver, googleURL);
                FrameworkUnitTestAssertion.Assert(driver.Url.Contains("google"), $"Expected URL doesn't match with the URL of the New Opened Window." +
                                                                                 $"Expected is that 'google' must present in '{driver.Url}'");
                WebTestsHelper.CloseNewOpenedWindowAndFocusToParentWindow(driver, parentID);
                IWebElement runReport = AssertServiceCatalogItem(waitableDriver, "RunReport");
                driver.ExecuteScript("arguments[0].scrollIntoView()", runReport);
                runReport.Click();
                // The report waits on the loading indicator inside the property window before
                // looking for the viewer and its grid.
                WebElementHelper.CheckVisibility(waitableDriver, "div.propertyWindow div.loading");
                IWebElement reportViewPart = WebDriverExtender.GetElementByCssSelector(waitableDriver, "div.propertyWindow div.ReportViewerPart");
                FrameworkUnitTestAssertion.AssertNotNull(reportViewPart, $"Fail :  Report viewer not found on report.");
                IWebElement gridView = WebDriverExtender.GetElementByCssSelector(waitableDriver, ".propertyWindow .ReportViewerPart .gridView");
                FrameworkUnitTestAssertion.AssertNotNull(gridView, "Fail : Report not loaded with grid view.");
                IWebElement closeButton = WebDriverExtender.GetElementByCssSelector(waitableDriver, ".ui-dialog-titlebar-close");
                FrameworkUnitTestAssertion.AssertNotNull(closeButton, "Fail : Unable to find close link on report");
                // The report window has to be closed before the next catalog item can be used.
                closeButton.Click();
                IWebElement openPage = AssertServiceCatalogItem(waitableDriver, "Open Page");
                driver.ExecuteScript("arguments[0].scrollIntoView()", openPage);
                openPage.Click();
                // The lambda returns the non-null marker "closed" once the page name reported by
                // script equals "Accounts". Returning null keeps the wait polling.
                object currentPageName = waitableDriver.UntilWithoutTimeout(d =>
                {
                    if (d is IJavaScriptExecutor executor)
                    {
                        if (driver.ExecuteScript("return Decisions.Navigation.currentPageName") is string currentPageName1 && (currentPageName1).Equals("Accounts"))
                            return "closed";
                    }

                    return null;
                });
                // The page name is read again after the wait and asserted, so a wait that ends
                // without a match still fails here.
                string navigatedPageName = driver.ExecuteScript($"return Decisions.Navigation.currentPageName") as string;
                FrameworkUnitTestAssertion.Assert(!string.IsNullOrEmpty(navigatedPageName) && (navigatedPageName).Equals("Accounts"), $"Fail : Page name does not matched. Expected page name is 'Accounts' and actual is '{navigatedPageName}'.");
                // Navigation away to "Accounts" requires reopening the catalog before the folder
                // checks.
                GoToServiceCatalogPage(waitableDriver, driver);
                IWebElement addedReportFolder = WebDriverExtender.GetElementByCssSelector(waitableDriver, ".catalog-item .catalog-item__name:contains('ReportFolderTest')");
                FrameworkUnitTestAssertion.AssertNotNull(addedReportFolder, "Fail : Unable to find added report folder on the service catalog part");
                driver.ExecuteScript("$(\".catalog-item .catalog-item__name:contains('ReportFolderTest')\").get(0).scrollIntoView();");
                // C# evaluates the message argument, including its script that counts visible
                // reports, before the helper runs. The "Actual" number in the message is therefore
                // the count at call time, not after any waiting.
                WebElementHelper.CheckLengthOfTheElement(waitableDriver, ".catalog-item:contains('ReportFolderTest') .reports-holder .report-item-holder:visible", 3, $"Fail: Service catalog Add Report[Folder] catalog item on the service catalog part does not show all the report. Expected count: '3' and Actual: '{Convert.ToInt32(driver.ExecuteScript("return $(\".catalog-item:contains('ReportFolderTest') .reports-holder .report-item-holder:visible\").length"))}'");
                IWebElement reportCatalogItem = WebDriverExtender.GetElementByCssSelector(waitableDriver, ".catalog-item .reports-holder .report-item-holder .catalog-item__report-item:contains('Simple Account Report')");
                FrameworkUnitTestAssertion.AssertNotNull(reportCatalogItem, "Fail : Unable to find 'Simple Account Report' under ReportFolderTest on service catalog part");
                // Clicking a report under the folder should open a sub window titled with that
                // report's name.
                WebElementHelper.ExecuteClickEvent(reportCatalogItem, driver);
                IWebElement subWindow = WebDriverExtender.GetElementByCssSelector(waitableDriver, ".SubWindow .ui-dialog-title:contains('Simple Account Report')");
                FrameworkUnitTestAssertion.AssertNotNull(subWindow, $"Fail : Report did not run when clicked on the report name present under report folder on service catalog part");
            }), null, true, null, "admin@testsite.example", "admin");
        }

        /// <summary>
        /// `:contains` matches substrings, so a name that appears inside another item's name can
        /// match that item too.
        /// </summary>
        private IWebElement AssertServiceCatalogItem(WebDriverWait waitableDriver, string serviceCatalogItemName)
        {
            IWebElement navigateServiceCatalogItemElement =
                WebDriverExtender.GetElementByCssSelector(waitableDriver, $".catalog-item .catalog-item__name:contains('{serviceCatalogItemName}')");
            FrameworkUnitTestAssertion.AssertNotNull(navigateServiceCatalogItemElement, $"Fail : '{serviceCatalogItemName}' service catalog item not found.");
            return navigateServiceCatalogItemElement;
        }

        /// <summary>
        /// The catalog page is opened by id and name, and the method then waits on the loading
        /// overlay so callers can search catalog items right away.
        /// </summary>
        private HomePage GoToServiceCatalogPage(WebDriverWait waitableDriver, RemoteWebDriver driver)
        {
            HomePage homePage = new HomePage(driver, "d32a1e52-e770-11e5-9d3a-902b34b80ee3", "Workflow Catalog");
            WebElementHelper.DetectLoadingOverlay(waitableDriver, "#loading-overlay");
            return homePage;
        }
    }
}
