/*
 * Drives browser smoke tests against the integration-details help pages for AccountService. One
 * test opens the services folder page, runs a grid row action and checks the header in the new
 * window. The other expands the folder tree to All Services and then chains three private helpers
 * over one shared 60-second WebDriverWait. The first helper clicks the AccountService cell, opens
 * View Integration Details in a new window and clicks the AccountHasManager method link. The
 * second picks the Web Service option and presses Show, and the third checks the WSDL link, so
 * each depends on the page the previous one left open.
 */
using JaltaTec.UnitTests.Web.Extenders;
using JaltaTec.UnitTests.Web.PageModels;
using JaltaTec.UnitTests.Web.PageModels.Report;
using Decisions.UnitTests.Web.PageModels;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium;
using OpenQA.Selenium.Interactions;
using OpenQA.Selenium.Remote;
using OpenQA.Selenium.Support.UI;
using System;
using System.Text.RegularExpressions;
using JaltaTec.UnitTests.Tests.Utilities;

namespace JaltaTec.UnitTests.Web
{
    [TestFixture]
    [FrameworkUnitTestCategory("Smoke Test", "Service Action")]
    public class ServiceActionWebTest : BaseUnitTest
    {
        #region Test
        /// <summary>
        /// Check if Service integration details page view but is working or not for a service on account service
        /// </summary>
        [Test]
        public void ViewIntegrationDetailsPageForService()
        {
            // WebTestRunner supplies the browser driver, and every check inside the lambda reports
            // its failure through FrameworkUnitTestAssertion with a message naming the missing
            // element or value.
            WebTestRunner.RunTest(driver =>
            {
                // Arrange
                HomePage homePage = new HomePage(driver, "ALL_SERVICES_FOLDER_ID", "Folder View");
                // The portal spinner must be gone before the component lookup, so the report
                // viewer is not searched for on a page that is still loading.
                homePage.WaitForPortalSpinner();

                // Fetches the report viewer by its component id and switches it to grid mode,
                // because the row action call further down works on the grid view.
                ReportViewerPart _reportViewerPart = homePage.GetComponentByID<ReportViewerPart>
                                                                                   ("00614712-c614-4e46-91b8-61118e56033a")
                                                                                   .SetMode(ReportViewMode.Grid);
                // The report is waited on again after the mode switch, before its load state is
                // checked.
                _reportViewerPart.ReportViewer.WaitUntilSpinnerGone();

                FrameworkUnitTestAssertion.Assert(_reportViewerPart.ReportViewer.IsReportViewerPartLoaded(),
                                                     "Folder view page with report viewer not loaded.");

                FrameworkUnitTestAssertion.Assert(_reportViewerPart.ReportViewer.GridView.IsViewLoaded(),
                                                     "Report View not loaded with Grid View");

                // Runs the View Integration Details action from the menu of the AccountService
                // row, which opens the details page in another window.
                _reportViewerPart.ReportViewer.GridView.ExecuteActionForRow("AccountService",
                                                                            "View Integration Details");

                // Moves the driver to the newly opened window, so the page model built next reads
                // from that window and not from the home page.
                NewWindowPage newWindow = homePage.SwitchToNextWindow();

                IntegrationDetailsPage integrationDetailsPage = new IntegrationDetailsPage(newWindow);

                string expectedHeaderTitle = "AccountService";

                string actualHeaderTitle = integrationDetailsPage.HeaderTitle;
                // The header must equal AccountService exactly, so a different case or extra text
                // fails, and both values appear in the message.
                FrameworkUnitTestAssertion.Assert(actualHeaderTitle == expectedHeaderTitle,
                               "Fail: Not getting correct header title on the view integration details page of AccountService, " +
                               $"expected '{expectedHeaderTitle}' but getting '{actualHeaderTitle}'.");

            });
        }
        #endregion

        #region Private

        /// <summary>
        /// Perform Wcf And Web Service Test For Wsdl Url Formate
        /// </summary>
        [Test]
        private void WcfAndWebServiceTestForWSDLURL()
        {
            // Logs a user in before running the steps, and the three helpers share the same driver
            // and wait, so their order cannot change.
            WebTestRunner.LoginUserAndRunTest(driver =>
            {
                // One 60-second wait object is passed to every helper, so all of their element
                // lookups use the same limit.
                var waitableDriver = new WebDriverWait(driver, TimeSpan.FromSeconds(60));
                FolderTreeCommandHandler folderTreeCommandHandler = new FolderTreeCommandHandler(driver);

                // open the portal with folder view and click on the WS service to open the integration detail
                folderTreeCommandHandler.Expand("System").Expand("Administration")
                    .Expand("Features").Click("All Services")
                    .Execute();
                // Must run first because it leaves the browser on the AccountHasManager method
                // page that the next helper asserts.
                GetViewIntegrationPageOfServiceAndClickOnServiceMethod(waitableDriver, driver);

                // go to wsdl option and select web service and click show
                ClickOnServiceOptionAndAssertData(waitableDriver, driver, "input[name='WebserviceOption']", "Web Service");

                // Assert wsdl url format
                AssertWsdlUrl(waitableDriver);

            }, null, true);
        }

        /// <summary>
        /// Get view integration page and click on service method
        /// </summary>
        /// <param name="waitableDriver"></param>
        /// <param name="driver"></param>
        private void GetViewIntegrationPageOfServiceAndClickOnServiceMethod(WebDriverWait waitableDriver, RemoteWebDriver driver)
        {

            // The base URL is read up front so the expected help-page address can be built once
            // the new window is focused.
            var baseUrl = Helpers.GetBaseUrl();
            // get account service element and click
            IWebElement accountServiceElement =
                waitableDriver.UntilWithoutTimeout(
                    d =>
                    {
                        var jsDriver = d as IJavaScriptExecutor;
                        // The jQuery filter keeps only grid cells whose trimmed HTML is exactly
                        // AccountService, so a cell such as AccountServiceX is skipped. [0] gives
                        // undefined when nothing matches, which comes back as null and fails the
                        // check below.
                        return jsDriver?.ExecuteScript($@"return $("".ReportViewerPart .dp-report-grid-viewer__row .dp-report-grid-viewer__cell"").filter(function(){{return $.trim($(this).html())=='AccountService'}})[0]") as IWebElement;
                    });
            FrameworkUnitTestAssertion.AssertNotNull(accountServiceElement, "Fail : AccountServiceElement not found");
            // The next lookup depends on this click, since View Integration Details is searched
            // for in the menu list whose id begins with the service name.
            WebElementHelper.ExecuteClickEvent(accountServiceElement, driver);

            //Find and move to 'View integration details' option link.
            Actions action = new Actions(driver);
            IWebElement viewIntegrationDetailsLinkElement =
                waitableDriver.UntilWithoutTimeout(
                // find element
                d =>
                {
                    // A driver that cannot run JavaScript yields null here, which the following
                    // AssertNotNull reports as a missing link.
                    return
                        d is IJavaScriptExecutor jsDriver ? jsDriver.ExecuteScript($@"return $('ul#menu-AccountService_TorveNorServiceLayerServicesServiceManagementServiceRegistration li a span').filter(function(){{return $.trim($(this).text())=='View Integration Details'}})[0]") as IWebElement : null;
                });

            FrameworkUnitTestAssertion.AssertNotNull(viewIntegrationDetailsLinkElement, "Fail : View Integration Details element not found");
            // Moves the pointer onto the menu entry before it is clicked.
            action.MoveToElement(viewIntegrationDetailsLinkElement).Perform();

            // From here the driver is focused on the new window, so driver.Url below is the
            // address of the help page.
            WebTestsHelper.ClickElementAndShiftFocusToNewWindow(driver, viewIntegrationDetailsLinkElement);
            var expectedUrl = $"{baseUrl}/Primary/Help/AccountService";

            FrameworkUnitTestAssertion.Assert(driver.Url.Equals(expectedUrl), "Fail :Expected URL: {0} Actual Url: {1}", expectedUrl, driver.Url);

            IWebElement accountServiceMethodLink = waitableDriver.UntilWithoutTimeout(
                                                             d => d.FindElement(By.LinkText("AccountHasManager")));

            FrameworkUnitTestAssertion.AssertNotNull(accountServiceMethodLink,
                "Fail : 'AccountHasManager' method not found on account service page.");
            // Leaves the browser on .../Help/AccountService/AccountHasManager, the address that
            // ClickOnServiceOptionAndAssertData asserts.
            accountServiceMethodLink.Click();
        }

        /// <summary>
        /// Assert wsdl url format
        /// </summary>
        /// <param name="waitableDriver"></param>
        private void AssertWsdlUrl(WebDriverWait waitableDriver)
        {
            var urlElement =
                waitableDriver.UntilWithoutTimeout(
                    // Find element
                    d =>
                    {
                        var jsDriver = d as IJavaScriptExecutor;
                        // Takes the second anchor (index 1) inside #selectedService, the section
                        // that is filled in after Show is pressed.
                        return jsDriver?.ExecuteScript($@"return $('#selectedService a')[1]") as IWebElement;
                    });

            string actualUrl = urlElement.Text;

            // The escaped ? makes the pattern match the literal text
            // /Primary/API/AccountService?wsdl anywhere in the link text.
            Regex rg = new Regex(@"\/Primary\/API\/AccountService\?wsdl");
            var match = rg.Match(actualUrl);

            string actualUrlText = match.Groups[0].ToString();
            FrameworkUnitTestAssertion.Assert(!string.IsNullOrEmpty(actualUrlText), $@"Fail : Wsdl url not get matched.The wsdl url '{actualUrl}' should contains '/Primary/API/AccountService?wsdl'.");
        }

        /// <summary>
        /// Performs click operation of a radio button & wait unit show button get clicked.
        /// After that assert the data of api section.
        /// </summary>
        /// <param name="waitableDriver"></param>
        /// <param name="driver"></param>
        /// <param name="cssSelector"></param>
        /// <param name="expectedService"></param>
        private void ClickOnServiceOptionAndAssertData(WebDriverWait waitableDriver, RemoteWebDriver driver, string cssSelector, string expectedService)
        {
            var baseUrl = Helpers.GetBaseUrl();

            // find radio button element and click
            IWebElement serviceRadioButton = waitableDriver.GetElementByCssSelector(cssSelector, false);

            // url shouldn't be changed
            var url = $@"{baseUrl}/Primary/Help/AccountService/AccountHasManager";
            // The radio button lookup runs first, and then the address must still be the
            // AccountHasManager page that the previous helper opened.
            FrameworkUnitTestAssertion.Assert(driver.Url.Equals(url), "Fail : Not navigated to 'AccountHasManager' page, Expected URL: {0} Actual Url: {1}", url, driver.Url);
            FrameworkUnitTestAssertion.AssertNotNull(serviceRadioButton, $"Fail : Radio button for '{expectedService}' option not found on view integration details page.");
            WebElementHelper.ExecuteClickEvent(serviceRadioButton, driver);

            // find 'Show' button
            IWebElement generateBtn = waitableDriver.UntilWithoutTimeout(d => d.FindElement(By.Id("generateUrl")));
            FrameworkUnitTestAssertion.AssertNotNull(generateBtn, "Fail : Show Button not found.");
            // Pressing Show (id generateUrl) fills #selectedService with the section for the
            // chosen option.
            WebElementHelper.ExecuteClickEvent(generateBtn, driver);

            // wait until ws api data gets generated and loaded.
            var adminstrationServiceHeaderText = "Using " + expectedService;

            // :contains is a substring match, so for Web Service any h2 in #selectedService
            // holding Using Web Service counts as loaded.
            IWebElement apiDataLoadElement = waitableDriver.GetElementByCssSelector($@"div#selectedService h2:contains('{adminstrationServiceHeaderText}')", false);
            FrameworkUnitTestAssertion.AssertNotNull(apiDataLoadElement, $"Fail : Api data section not updated for service '{expectedService}'");
        }
        #endregion
    }
}
