/*
 * Smoke tests that drive a browser through the portal header search to the Administration folder's
 * context menu and check that its "Open" submenu actions land on that folder, in the current
 * window or in a new tab. Each test makes a 60-second wait and calls DoInitial, which loads the
 * home page, checks the report grid, opens the menu and returns the submenu item whose text
 * matches the action name. The test then clicks that item and compares the folder id from the
 * page's navigation script object with "ADMINISTRATION FOLDER".
 */
using System;
using System.Collections.Specialized;
using System.Linq;
using System.Linq.Expressions;
using System.Net.Mail;
using System.Web;
using JaltaTec.UnitTests.Web.PageModels;
using JaltaTec.UnitTests.Web.PageModels.Common;
using JaltaTec.UnitTests.Web.PageModels.Report;
using JaltaTec.UnitTests.Web.Extenders;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium;
using OpenQA.Selenium.Remote;
using OpenQA.Selenium.Support.Extensions;
using OpenQA.Selenium.Support.UI;
using SeleniumExtras.PageObjects;

namespace JaltaTec.UnitTests.Web
{
    [FrameworkUnitTestCategory("Smoke Test")]
    [TestFixture]
    internal class HeaderActionTest : BaseUnitTest
    {
        [Test]
        public void CheckOpenFolderAction()
        {
            WebTestRunner.LoginUserAndRunTest(driver =>
            {
                WebDriverWait waitableDriver = new WebDriverWait(driver, TimeSpan.FromSeconds(60));

                // The action text selects which submenu entry is returned; this one opens the
                // folder in the same window.
                IWebElement menuItem = DoInitial(waitableDriver, driver, "Open Folder : Administration");
                menuItem.Click();

                // The folder id is read only after these overlay and loading waits, so the check
                // looks at the page reached by the click.
                WebElementHelper.DetectLoadingOverlay(waitableDriver, "#loading-overlay");
                WebElementHelper.CheckVisibility(waitableDriver, "div.loading");

                // Convert.ToString turns a null script result into an empty string, so a missing
                // id fails the assertion below instead of throwing.
                var folderId = Convert.ToString(driver.ExecuteScript("return Decisions.Navigation.currentFolderId"));
                FrameworkUnitTestAssertion.Assert(folderId.Equals("ADMINISTRATION FOLDER"), $"Fail : Invalid folder id. Expected : 'ADMINISTRATION FOLDER' and getting : {folderId}");
            });
        }

        [Test]
        public void OpenFolderInNewWindow()
        {
            WebTestRunner.LoginUserAndRunTest(driver =>
            {
                WebDriverWait waitableDriver = new WebDriverWait(driver, TimeSpan.FromSeconds(60));

                IWebElement menuItem = DoInitial(waitableDriver, driver, "[New Tab] Open Folder : Administration");
                // The helper moves the driver's focus to the new window, so driver.Url below is
                // the new tab's address.
                WebTestsHelper.ClickElementAndShiftFocusToNewWindow(driver, menuItem);

                Uri theUri = new Uri(driver.Url);
                UriBuilder theBuilder = new UriBuilder(theUri);
                // ParseQueryString drops the leading "?" and URL-decodes values, so
                // "?FolderId=ADMINISTRATION%20FOLDER" yields "ADMINISTRATION FOLDER".
                NameValueCollection qscoll = HttpUtility.ParseQueryString(theBuilder.Query);

                // Checking for the key first gives a clear message when it is absent, before the
                // value comparison.
                FrameworkUnitTestAssertion.Assert(qscoll.AllKeys.Contains("FolderId", StringComparer.OrdinalIgnoreCase), "url does not have FolderId");

                FrameworkUnitTestAssertion.Assert(qscoll["FolderId"] == "ADMINISTRATION FOLDER", $"FolderId is not same. Expected folderId is 'ADMINISTRATION FOLDER' and actual is '{qscoll["FolderId"]}'");

                // The URL and the page's own navigation state are both checked, so each must agree
                // on the folder.
                string folderId = Convert.ToString(driver.ExecuteScript("return Decisions.Navigation.currentFolderId"));
                FrameworkUnitTestAssertion.Assert(folderId.Equals("ADMINISTRATION FOLDER"), $"Fail : Invalid folder id. Expected : 'ADMINISTRATION FOLDER' and getting : {folderId}");
            });

        }


        /// <summary>
        /// Builds the shared path to the submenu item: home page, grid-mode report check, search
        /// for "Administration", right-click on the suggestion, then hover on "Open". Each
        /// assertion stops the test at the step that failed. The returned element is not clicked
        /// here.
        /// </summary>
        private IWebElement DoInitial(WebDriverWait waitableDriver, RemoteWebDriver driver, string actionName)
        {
            HomePage homePage = new HomePage(driver, "43a5b706-3f49-11e4-bee1-902b3460db21", "List");

            homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));

            var reportViewer = homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
            // Grid mode is set before the assertions, which then expect the grid view to be
            // loaded.
            reportViewer.ReportViewer.ReportViewMode = ReportViewMode.Grid;
            FrameworkUnitTestAssertion.Assert(reportViewer.ReportViewer.IsReportViewerPartLoaded(), " Report viewer does not loaded report not loaded");
            FrameworkUnitTestAssertion.Assert(reportViewer.ReportViewer.GridView.IsViewLoaded(), "Report not loaded with Grid View");

            // The cast gives access to Text, Enter and SuggestionList on the header's search bar.
            var searchBox = (SearchBox)homePage.TopBar.Header.SearchBar;
            searchBox.Text = "Administration";
            searchBox.Enter();

            FrameworkUnitTestAssertion.Assert(searchBox.SuggestionList.IsSuggestionListOpen, "Fail: Suggestion list does not displayed, when clicked on search icon.");
            FrameworkUnitTestAssertion.Assert(searchBox.SuggestionList.HasItemInList("Administration"), "Fail: Suggestion list does not displayed with 'Administration' item, when searching for Administration text.");

            // The context click on the suggestion opens the menu that is searched below.
            searchBox.SuggestionList.ContextClickOnListItem("Administration");

            IWebElement actionParentElement = WebElementHelper.GetElementFilterByContent(waitableDriver, ".menu-container ul li a span", "Open", false);
            FrameworkUnitTestAssertion.AssertNotNull(actionParentElement, "Fail : Unable to find Open action on menu container");
            // Hovering on "Open" brings up the submenu that the next lookup searches.
            actionParentElement.Hover();

            var actionElement = WebElementHelper.GetElementFilterByContent(waitableDriver, ".submenu-container ul li a span", actionName, false);
            FrameworkUnitTestAssertion.AssertNotNull(actionElement, "Fail : Unable to find Open Folder : Administration action on sub-menu container after hovering on Open action.");

            return actionElement;
        }
    }
}
