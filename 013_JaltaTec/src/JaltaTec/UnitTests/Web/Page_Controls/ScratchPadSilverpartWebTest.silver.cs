/*
 * A single test writes text into the first scratch pad part on a page and saves it. It then opens
 * folder view and checks that the saved text shows up there as a comment description. The editor
 * lives in an iframe, so the text is read and written through jQuery scripts that reach the iframe
 * document with `.contents()`, instead of switching WebDriver frames. A `finally` block deletes
 * the comment rows that carry the written text, whether the checks pass or fail.
 */
using System;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Services.Comment;
using TorveNor.Utilities.FrameworkUnitTests;
using JaltaTec.UnitTests.Web.Extenders;
using JaltaTec.UnitTests.Web.PageModels;
using NUnit.Framework;
using OpenQA.Selenium;
using OpenQA.Selenium.Remote;
using OpenQA.Selenium.Support.UI;

namespace JaltaTec.UnitTests.Web.Page_Controls
{
    [FrameworkUnitTestCategory("Page Controls")]
    [TestFixture]
    public class ScratchPadSilverPartWebTest : BaseUnitTest
    {
        [Test]
        public void SaveDataInScratchPad()
        {
            // This test uses `RunTest`, not the login variant, so it passes no credentials.
            WebTestRunner.RunTest((driver) =>
            {
                WebDriverWait waitableDriver = new WebDriverWait(driver, TimeSpan.FromSeconds(60));
                // `expectedScratchPadText` feeds the post-save lookup, and `passedText` is both
                // the text written and the key used to clean up afterwards.
                const string expectedScratchPadText = "Decisions";
                const string passedText = "Dalrovel";
                HomePage homePage = new HomePage(driver, "3626b103-103c-11e6-bfbf-902b34b80ee3", "Simple Scratch Pad Page");
                homePage.WaitForPortalSpinner();
                homePage.WaitUntilSpinnerGone();
                WebElementHelper.AssertIfElementIsPresent(driver, "[data-component-name='ScratchPadPart']:visible", "Unable to find scratch pad on the page", 60);
                // The script returns the first paragraph of the editor iframe body, or undefined
                // if there is none. The `as IWebElement` cast then turns a non-element result into
                // null, which the next assertion catches.
                IWebElement fromScratchPad = driver.ExecuteScript($"return $('div[data-component-name=\"ScratchPadPart\"]:eq(0) iframe').contents().find('body p')[0]") as IWebElement;
                FrameworkUnitTestAssertion.AssertNotNull(fromScratchPad, "Fail : Unable to find scratch pad text area");
                // The paragraph is emptied and then filled through jQuery `.text()`, which sets
                // only the DOM content and fires no input events inside the editor.
                driver.ExecuteScript("$('div[data-component-name=\"ScratchPadPart\"]:eq(0) iframe').contents().find('body p').text('')");
                driver.ExecuteScript($"$('div[data-component-name=\"ScratchPadPart\"]:eq(0) iframe').contents().find('body p').text(\"{passedText}\")");
                // The save control is the first button-type input in the same first scratch pad
                // part whose iframe was just edited.
                IWebElement btnEdit = WebDriverExtender.GetElementByCssSelector(waitableDriver, "div[data-component-name='ScratchPadPart']:eq(0) input[type='Button']");
                FrameworkUnitTestAssertion.AssertNotNull(btnEdit, "Fail : Unable to find save button on scratch pad.");
                WebElementHelper.ExecuteClickEvent(btnEdit, driver);
                try
                {
                    // This check has a separate short wait of 3 seconds instead of the 60-second
                    // one.
                    WebDriverWait till = new WebDriverWait(driver, TimeSpan.FromSeconds(3));
                    fromScratchPad = till.UntilWithoutTimeout(d => (d as IJavaScriptExecutor)?.ExecuteScript($"return $('div[data-component-name=\"ScratchPadPart\"]:eq(0) iframe').contents().find('body p:contains(\"{expectedScratchPadText}\")')[0]") as IWebElement);
                    FrameworkUnitTestAssertion.AssertIsNull(fromScratchPad, "Fail : Scratch pad text does not saved properly after click on save button");
                    GoToFolderViewPage(waitableDriver, driver, passedText);
                }
                finally
                {
                    // This cleanup runs even when an assertion throws, so comments with
                    // `passedText` do not build up across runs. Otherwise the folder-view
                    // `:contains` lookup could match an older comment.
                    new ORM<Comment>().Delete(new FieldWhereCondition("entity_description", QueryMatchType.Equals, passedText));
                }
            });
        }

        /// <summary>
        /// Switches to the "Folder View" page and opens the scratch pad entry. It then requires a
        /// description element containing `passedText`, which ties the result to what the test
        /// wrote.
        /// </summary>
        private void GoToFolderViewPage(WebDriverWait waitableDriver, RemoteWebDriver driver, string passedText)
        {
            WebElementHelper.ClickOnPage(driver, "Folder View");
            IWebElement scrtachPadPage = WebDriverExtender.GetElementByCssSelector(waitableDriver, $".dp-report-grid-viewer__cell-holder:contains('ScratchPad')");
            FrameworkUnitTestAssertion.AssertNotNull(scrtachPadPage, "Fail : Unable to find scratch pad page on designer view");
            WebElementHelper.ExecuteClickEvent(scrtachPadPage, driver);
            IWebElement scratchPadCommentText = WebDriverExtender.GetElementByCssSelector(waitableDriver, $".dp-entitydetails-description__text:contains('{passedText}')");
            FrameworkUnitTestAssertion.AssertNotNull(scratchPadCommentText, $"Fail : Scratch pad description does not found after clicked on scratch pad comment on folder view.");
        }
    }
}
