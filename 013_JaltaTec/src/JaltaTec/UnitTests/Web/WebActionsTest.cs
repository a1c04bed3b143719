/*
 * Smoke tests for the action menus and action bars of the web client, each driving a real browser
 * through WebTestRunner. Two tests build an entity URL with BuildUrl and load it through
 * GetActionContainer, which waits for the menu-actions area and returns the report-actions
 * container. One of them checks that the showactions query parameter hides that container; the
 * other runs the Edit action and waits for its dialog to save and close. The remaining tests use
 * page models to check that a context menu closes when the user moves to another folder, and that
 * a report viewer panel shows at least two primary and two secondary action buttons.
 */
using JaltaTec.UnitTests.Tests.Utilities;
using JaltaTec.UnitTests.Web.Extenders;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium;
using OpenQA.Selenium.Remote;
using OpenQA.Selenium.Support.Extensions;
using OpenQA.Selenium.Support.UI;
using System;
using System.Collections.Specialized;
using JaltaTec.UnitTests.Web.PageModels.Action;
using JaltaTec.UnitTests.Web.PageModels;
using OpenQA.Selenium.Interactions;
using System.Web;
using JaltaTec.UnitTests.Web.PageModels.Report;

namespace JaltaTec.UnitTests.Web
{
    /// <summary>
    /// To test basic page functionalities
    /// </summary>
    [FrameworkUnitTestCategory("Smoke Test", "Actions")]
    [TestFixture]
    public class WebActionsTest: BaseUnitTest
    {
        /// <summary>
        /// Query parameter names and values that BuildUrl puts into the entity URL; the entity id
        /// and type point at the portal settings instance.
        /// </summary>
        const String ENTITY_ID_PARAM_NAME = "entityId";
        const String ENTITY_TYPE_PARAM_NAME = "entityType";
        const String ACTION_TYPE_PARAM_NAME = "showactions";
        const String ENTITY_ID = "TorveNor.ServiceLayer.Services.Portal.PortalSettings__INSTANCE";
        const String ENTITY_TYPE_NAME = "TorveNor.ServiceLayer.Services.Portal.PortalSettings";

        [Test]
        public void IsRespectingShowActionsParameter()
        {
            // Each test body gets a live driver from the runner; the trailing arguments are passed
            // through unchanged.
            WebTestRunner.LoginUserAndRunTest(driver =>
            {
                // Produces a query of the form entityId=…&entityType=…&showactions=false, so the
                // same entity is loaded with actions switched off.
                UriBuilder url = BuildUrl(x => x[ACTION_TYPE_PARAM_NAME] = "false");
                IWebElement actionButton = GetActionContainer(driver, url);
                
                // With actions off the container may be missing altogether (null) or rendered but
                // hidden; either outcome passes.
                FrameworkUnitTestAssertion.Assert(actionButton == null || !actionButton.Displayed, "Actions should not be visible for noaction=false parameter");

                // No extra parameter this time, so the page falls back to its default action
                // display and the container must exist.
                url = BuildUrl();
                actionButton = GetActionContainer(driver, url);

                FrameworkUnitTestAssertion.AssertNotNull(actionButton, "Actions should be visible for noaction=true parameter");
                
            }, null, true);
        }

        [Test]
        public void ExecuteAnAction()
        {
            WebTestRunner.LoginUserAndRunTest(driver =>
            {
                UriBuilder url = BuildUrl(); 
                IWebElement actionContainer = GetActionContainer(driver, url);

                FrameworkUnitTestAssertion.AssertNotNull(actionContainer, "Actions should be visible for noaction=true parameter");

                // Uses jQuery in the page to pick the first action label inside the container
                // whose trimmed HTML is exactly "Edit"; if nothing matches, the script yields no
                // element and the cast leaves null, which the next assertion catches.
                IWebElement portalSettingsAction = driver.ExecuteScript("return $(arguments[0]).find('li a span.Action-text-center').filter(function(){return $.trim($(this).html())=='Edit'})[0]", actionContainer) as IWebElement;

                FrameworkUnitTestAssertion.AssertNotNull(portalSettingsAction, "Edit action element not found");

                portalSettingsAction.Click();

                // Allows up to 60 seconds for the dialog, the category and the SAVE button to
                // appear after the click.
                WebDriverWait waitableDriver = new WebDriverWait(driver, TimeSpan.FromSeconds(60));

                // wait till entity dialog is opened
                IWebElement editEntityDialog = waitableDriver.GetElementByCssSelector("div.edit-entity-dialog");
                FrameworkUnitTestAssertion.AssertNotNull(editEntityDialog, "Edit entity dialog not found.");
                // The category check shows the dialog has finished rendering its editor content
                // and not just its frame before SAVE is clicked.
                IWebElement cacheSettings = waitableDriver.GetElementByCssSelector(".dpc-editor-category:contains(Contact Editor Settings)");
                FrameworkUnitTestAssertion.AssertNotNull(cacheSettings, "Fail : Contact editor settings not found.");
                IWebElement okButton = waitableDriver.GetElementByCssSelector(".dp-button:contains(SAVE)");
                FrameworkUnitTestAssertion.AssertNotNull(okButton, "ok button element not found");

                // scroll to ok button for UI testing
                driver.ExecuteScript("arguments[0].scrollIntoView()", okButton);

                // Save the Portal Setting
                okButton.Click();

                // Polls until no dialog overlay is left in the DOM; the lambda returns null to
                // mean not yet and a non-null marker once the count is zero.
                object isOverlayDeleted = waitableDriver.UntilWithoutTimeout(d => {
                    IJavaScriptExecutor executeJavaScript = d as IJavaScriptExecutor;
                    if (executeJavaScript != null)
                    {
                        object overlayCount = executeJavaScript.ExecuteScript("return $('div.ui-dialog-content-overlay').length");
                        // Convert.ToInt32 is used because the script's numeric result comes back
                        // as an object, not as an int.
                        if (Convert.ToInt32(overlayCount) != 0) { return null; };
                        return "overlayDeleted";
                    };
                    return null;
                });
                FrameworkUnitTestAssertion.AssertNotNull(isOverlayDeleted, "Overlay is present after click on 'Ok' button of 'Edit Portal Settings' dialog.");

                // Sometimes the dialog stays open after the first click.
                // Click on the ok button again, if dialog still opened.
                object isDialogClosed = waitableDriver.UntilWithoutTimeout(d => {
                    IJavaScriptExecutor executeJavaScript = d as IJavaScriptExecutor;
                    if (executeJavaScript != null)
                    {
                        // Counts dialog wrappers that still contain the edit-entity dialog; zero
                        // means the dialog has closed.
                        object overlayCount = executeJavaScript.ExecuteScript("return $('div.edit-entity-dialog').parents('div[role=\"dialog\"]').length");
                        if (Convert.ToInt32(overlayCount) != 0)
                        {
                            // Each poll that still finds the dialog clicks SAVE again, so several
                            // clicks can happen before the dialog goes away.
                            okButton.Click();
                            return null;
                        };
                        return "'Edit Portal Setting' dialog closed.";
                    };
                    return null;
                });
                FrameworkUnitTestAssertion.AssertNotNull(isDialogClosed, "'Edit Portal Settings' dialog is still not closed");
            }, null, true);
        }

        /// <summary>
        /// Loads the URL and waits up to 60 seconds for the menu-actions area, which must exist;
        /// the report-actions container is then returned without an assertion, and callers treat a
        /// null result as the container being absent.
        /// </summary>
        private static IWebElement GetActionContainer(RemoteWebDriver driver, UriBuilder url)
        {
            driver.Navigate().GoToUrl(url.Uri);
            WebDriverWait waitableDriver = new WebDriverWait(driver, TimeSpan.FromSeconds(60));
            IWebElement actionButton = waitableDriver.GetElementByCssSelector("div.MenuActions");
            FrameworkUnitTestAssertion.AssertNotNull(actionButton, "Menu actions div not found");
            IWebElement actionsDiv = waitableDriver.GetElementByCssSelector("div.reportActions");
            return actionsDiv;
        }

        /// <summary>
        /// Always sets entityId and entityType, then lets the caller add or override parameters
        /// through addParams before the query is encoded.
        /// </summary>
        private static UriBuilder BuildUrl(Action<NameValueCollection> addParams = null)
        {
            var baseUrl = Helpers.GetBaseUrl();
            // Parsing an empty string gives an empty collection whose ToString URL-encodes the
            // keys and values into a query string.
            var queryString = HttpUtility.ParseQueryString(string.Empty);
            queryString[ENTITY_ID_PARAM_NAME] = ENTITY_ID;
            queryString[ENTITY_TYPE_PARAM_NAME] = ENTITY_TYPE_NAME;
            if (addParams != null)
                addParams(queryString);
            // The path is the base URL plus /H/; UriBuilder adds the leading '?' when Query is
            // set.
            UriBuilder url = new UriBuilder(baseUrl + "/H/") { Query = queryString.ToString() };
            return url;
        }

        [Test]
        public void OpenActionThenQuicklyNavigate()
        {
            // Opens the home page list view for one fixed user, opens the context menu on a flow,
            // then navigates to another folder through the folder tree. The test passes only if no
            // visible menu container is left afterwards.
            WebTestRunner.RunTest(driver =>
            {
                // Open any portal
                var userId = "65befdc4-c625-11e4-ab69-902b34ce825b";
                var HomePage = new HomePage(driver, userId, "List");
                HomePage.WaitForPortalSpinner();
                // To right click on a folder or a entity
                FrameworkUnitTestAssertion.Assert(HomePage.ListPageGridView.IsRowPresent("Checkbox Control Test Flow"), "Fail: 'Checkbox Control Test Flow' flow is not present the folder.");
                // Context-clicking the flow row opens the action menu that navigation is later
                // expected to close.
                HomePage.ListPageGridView.ContextClickOnEntity("Checkbox Control Test Flow");
                ContextMenu contextMenu = new ContextMenu(driver);
                // Check if Action Menu is present on Grid
                FrameworkUnitTestAssertion.Assert(contextMenu.IsVisibleWithWait(20), "Fail: Action menu is not displayed after context clicking on a 'Checkbox Control Test Flow'.");
                // Right click for action is open
                FolderTreeCommandHandler CommandHandler = new FolderTreeCommandHandler(driver);
                // Clicking a folder in the tree while the menu is still open is the quick
                // navigation this test checks.
                CommandHandler
                    .Click("Persistent Folder Test")
                    .Execute();
                HomePage.WaitForPortalSpinner();
                // A short 5-second wait, because the expected outcome is that no visible menu is
                // found at all.
                var waitableDriver = WebTestsHelper.GetWaitableDriver(driver, 5);
                IWebElement actionMenu = waitableDriver.UntilWithoutTimeout(driver1 =>
                {
                    IJavaScriptExecutor executeJavaScript = driver1 as IJavaScriptExecutor;
                    // jQuery's :visible filter makes a menu that is still in the DOM but hidden
                    // count as closed.
                    return executeJavaScript?.ExecuteScript("return $('div.menu-container:visible')[0]") as IWebElement;
                });
                // The lookup must come back null; any visible menu container found within the wait
                // fails the test.
                FrameworkUnitTestAssertion.AssertIsNull(actionMenu, "Action is remains open even after navigation");
            }, null, false);
        }

        [Test]
        public void CheckMultipleActionButtons()
        {
            WebTestRunner.RunTest(driver =>
            {
                HomePage homePage = new HomePage(driver, "882d54e6-6f12-11e4-9010-bbe00278d969", "PrimaryActionsButtonPage");
                homePage.WaitForPortalSpinner();

                // Switches the report viewer component to grid mode so the grid view check and the
                // action bar lookups run against a loaded grid.
                ReportViewerPart reportController = homePage
                    .GetComponentByID<ReportViewerPart>("7527be79-716a-4804-813a-47c53c032c42")
                    .SetMode(ReportViewMode.Grid);

                FrameworkUnitTestAssertion.Assert(reportController.ReportViewer.GridView.IsViewLoaded(), "Fail: Gridview does not loaded on Report Viewer");

                // All later lookups and counts are scoped to this one panel id, so action bars in
                // other parts of the page are not counted.
                IWebElement panelButtonContainer = WebDriverExtender.GetElementByCssSelector(WebTestsHelper.GetWaitableDriver(driver,60),"#8df701fb-367d-47fa-b64d-a4d989ce0957 .dpc-action-bar:visible");
                FrameworkUnitTestAssertion.AssertNotNull(panelButtonContainer, "Fail: Action Button Container not found on Report Viewer'");

                IWebElement primaryButtonContainerComponent = WebDriverExtender.GetElementByCssSelector(WebTestsHelper.GetWaitableDriver(driver, 60), "#8df701fb-367d-47fa-b64d-a4d989ce0957 .dpc-action-bar__primary");
                FrameworkUnitTestAssertion.AssertNotNull(primaryButtonContainerComponent, "Fail: Primary Action Button not found on Report Viewer'");

                // Counts primary items inside the primary section of the panel's action bar; for
                // example, a result of 3 passes the check below and 1 fails it.
                object total = driver.ExecuteScript("return $('#8df701fb-367d-47fa-b64d-a4d989ce0957 .dpc-action-bar .dpc-action-bar__primary .dpc-action-bar-item--primary').length");

                // The check needs at least two primary buttons, and the secondary count below is
                // held to the same minimum.
                FrameworkUnitTestAssertion.Assert(Convert.ToInt32(total) >= 2, "Fail: More than 2 Primary Action Button not found on Report Viewer'");

                object secondaryTotal = driver.ExecuteScript("return $('#8df701fb-367d-47fa-b64d-a4d989ce0957 .dpc-action-bar .dpc-action-bar__secondary .dpc-action-bar-item--secondary').length");

                FrameworkUnitTestAssertion.Assert(Convert.ToInt32(secondaryTotal) >= 2, "Fail: More than 2 Secondary Action Button not found on Report Viewer'");
            }, null, false);

        }
    }
}
