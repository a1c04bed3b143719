using JaltaTec.UnitTests.Web.Extenders;
using JaltaTec.UnitTests.Web.PageModels;
using TorveNor;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium;
using OpenQA.Selenium.Interactions;
using OpenQA.Selenium.Remote;
using OpenQA.Selenium.Support.UI;
using System;

namespace JaltaTec.UnitTests.Web.Page_Controls
{
    /// <summary>
    /// Checks an add-comment part on a fixed test page, identified by its page ID and part table
    /// IDs.
    /// </summary>
    [FrameworkUnitTestCategory("Page Controls")]
    [TestFixture]
    internal class AddCommentSilverPartWebTest : BaseUnitTest
    {
        /// <summary>
        /// Otm the 15266: Add Comment silverpart test to verify 'AllowAddDoc' and 'Browse' precondition setting is working correctly
        /// </summary>
        [Test]
        public void SimpleAddCommentSilverpartTest()
        {
            // The callback runs after the test user has logged in.
            WebTestRunner.LoginUserAndRunTest(driver =>
            {
                // Each element lookup below waits up to 60 seconds.
                var driverWait = new WebDriverWait(driver, TimeSpan.FromSeconds(60));
                // Collects assertion failures, so every presence check runs before any failure is
                // reported.
                var exceptionHolder = new ExceptionHolder();

                // This page must already exist with both add-comment parts set up.
                var testPageModel = new HomePage(driver, "231bdcf3-ac43-11e4-a67b-902b34399dbf", "AddCommentControlPage");
                // Both spinners must be gone before querying, or the lookups may run before the
                // parts have rendered.
                testPageModel.WaitForPortalSpinner();
                testPageModel.WaitUntilSpinnerGone();

                //Check existance of 'Add Comment' silverpart on page.
                var checkPresence = driverWait.GetElementByCssSelector("[data-component-name='AddCommentPart']:first");
                // Wrapped so a missing part is reported together with the other checks rather than
                // stopping the test here.
                exceptionHolder.Execute(() => FrameworkUnitTestAssertion.AssertNotNull(checkPresence, "Fail : 'Add Comment' silver part does not render on the page"));

                //Check for the presence of 'Document' label
                var documentLabel = driverWait.GetElementByCssSelector("table#f24f0858-c110-40b0-b9c1-5140378dbf2d tr[id*='AddDocument'] label:contains('Document:')");
                // The Document label appears only when the part allows adding documents.
                exceptionHolder.Execute(() => FrameworkUnitTestAssertion.AssertNotNull(documentLabel, "Fail : 'Document' label missing for Add Comment silver part with Show Comments : AllowAddDoc"));

                // Check for the presence of 'Browse' button on 'Add Comment' silverpart
                var browseButton = driverWait.GetElementByCssSelector("table#f24f0858-c110-40b0-b9c1-5140378dbf2d div.addDocumentButton:contains('Browse')");
                // The Browse button is the second sign that adding documents is enabled.
                exceptionHolder.Execute(() => FrameworkUnitTestAssertion.AssertNotNull(browseButton, "Fail : 'Browse' button not found on Add Comment silver part with Show Comments : AllowAddDoc"));

                //Check for the presence of 'Add' button on the Add Comment Silverpart.
                var addButton = driverWait.GetElementByCssSelector("#AddDocument");
                // Part of the deferred checks, so this is reported at the end with the others.
                exceptionHolder.Execute(() => FrameworkUnitTestAssertion.AssertNotNull(addButton, "Fail : 'Add' button not found for adding the document on Add Comment silver part"));

                //Check for the presence of 'Add' button on the Add Comment Silverpart.
                var addButton1 = driverWait.GetElementByCssSelector("#AddDocument");
                // This button is clicked next, so a null here is followed by a null reference on
                // the click.
                exceptionHolder.Execute(() => FrameworkUnitTestAssertion.AssertNotNull(addButton1, "Fail : 'Add' button not found for adding the document on Add Comment silver part"));

                // Click On 'Add' button
                addButton1.Click();

                // check for the presence of 'Enter comment title' validation message
                var message = driverWait.GetElementByCssSelector("table#f24f0858-c110-40b0-b9c1-5140378dbf2d label#lbl_Message:contains('Enter comment title')");
                // Asserted directly, not through the holder, so a missing message stops the test
                // at once.
                FrameworkUnitTestAssertion.AssertNotNull(message, "Fail : 'Enter comment title' validation message does not appear when Add button is clicked without entering Title");

                // Throws if any of the deferred checks above failed.
                exceptionHolder.Assert();
            });
        }

        /// <summary>
        /// From the case: Otm the 15268: verify the working of AddCommentSilverpart showing additional rich text editor toolbar button and hiding additional rich 
        /// text editor toolbar button based on size of the rich text editor.
        /// </summary>
        [Test]
        public void CheckEditorToolBarBehaviourOfAddCommentTest()
        {
            // Covers two parts: a large editor whose extra toolbar button stays hidden, and a
            // small one where it is shown.
            WebTestRunner.LoginUserAndRunTest(driver =>
            {
                var driverWait = new WebDriverWait(driver, TimeSpan.FromSeconds(60));
                var testPageModel = new HomePage(driver, "231bdcf3-ac43-11e4-a67b-902b34399dbf", "AddCommentControlPage");
                testPageModel.WaitForPortalSpinner();
                testPageModel.WaitUntilSpinnerGone();

                //Check for the presence of first 'Add Comment' silver part on the testpage with Rich Text Editor of large size.
                var elementAddComment = driverWait.GetElementById("f24f0858-c110-40b0-b9c1-5140378dbf2d");

                // Check that first Add Comment silver part with Large editor has some data
                FrameworkUnitTestAssertion.AssertNotNull(elementAddComment, "Fail : First 'Add Comment' silver part does not render on the page");


                //Check the presence of toolbar of rich text editor of the first ‘Add Comment’.
                var toolBarWithLargeEditorElement = driverWait.GetElementByCssSelector("#f24f0858-c110-40b0-b9c1-5140378dbf2d .cke_toolbar[role*='toolbar']");
                // A toolbar that is always shown on the large editor is expected without hovering.
                FrameworkUnitTestAssertion.AssertNotNull(toolBarWithLargeEditorElement, "Fail : First rich text editor toolbar of 'Add Comment' not found on page.");

                // Check for the 'Show Additional ToolBar Button' on large size rich text editor to be none.
                CheckForElement(driverWait, driver, "#f24f0858-c110-40b0-b9c1-5140378dbf2d .cke_button__showhide", "none", "Show Additional ToolBar Button on first rich text editor of 'Add Comment' is expected to be none as size of the editor is large, but it is visible");

                //Check for the presence of second rich text editor of ‘Add comment’ of small size.
                var secondElementAddComment = driverWait.GetElementById("0e185127-85c7-403a-bdfe-adba451f8fc7");

                // Check that second Add Comment silver part with small editor has some data
                FrameworkUnitTestAssertion.AssertNotNull(secondElementAddComment, "Fail : Second 'Add Comment' silver part does not render on the page");

                // Hover on Rich text editor of second Add Comment silvepart.
                HoverOnRichTextBox(driverWait, driver, "#0e185127-85c7-403a-bdfe-adba451f8fc7 iframe", "#0e185127-85c7-403a-bdfe-adba451f8fc7 .cke_toolbar:visible", "rich text editor toolbar of 'Add Comment' not found on page.");

                // Check for the presence of toolbar of rich text editor of second 'Add Comment' Silverpart.
                var toolBarWithSmallEditorElement = driverWait.GetElementByCssSelector("#0e185127-85c7-403a-bdfe-adba451f8fc7 .cke_toolbar:visible");
                // Relies on the hover above having made the toolbar visible.
                FrameworkUnitTestAssertion.AssertNotNull(toolBarWithSmallEditorElement, "Fail : Second rich text editor toolbar of 'Add Comment' not found on page.");

                //Check for the presence of the 'Show Additional ToolBar Button' on second rich text editor of 'Add Comment' of small size.
                CheckForElement(driverWait, driver, "#0e185127-85c7-403a-bdfe-adba451f8fc7 .cke_button__showhide", "block", "Show Additional ToolBar Button on second rich text editor of 'Add Comment' is expected to be present as size of the editor is very small, but it is not present");

                // Hover on Rich text editor of second Add Comment silvepart.
                HoverOnRichTextBox(driverWait, driver, "#0e185127-85c7-403a-bdfe-adba451f8fc7 iframe", "#0e185127-85c7-403a-bdfe-adba451f8fc7 .cke_toolbar:visible", "rich text editor toolbar of 'Add Comment' not found on page.");

                // Check that 'Show Additional ToolBar Button' is visible on second rich text editor of 'Add Comment' ia vailable.
                var toolBarShowHideButton = driverWait.GetElementByCssSelector("#0e185127-85c7-403a-bdfe-adba451f8fc7 .cke_button__showhide:visible");
                // Would throw a null reference before asserting if the lookup returned null.
                FrameworkUnitTestAssertion.Assert((toolBarShowHideButton.Displayed),
                        "Fail : 'Show Additional ToolBar Button' of second rich text editor of 'Add Comment' is suppose to visible, but it hidden.");

                // Click on 'Show Additional ToolBar Button'.
                toolBarShowHideButton.Click();

                // The extra buttons must become visible after the click.
                var elements1 = driverWait.GetElementByCssSelector("div[id*='cke_toolbar_buttons']:visible");
                FrameworkUnitTestAssertion.AssertNotNull(elements1, "Fail: additional buttons not get displayed after click on 'Show Additional ToolBar Button'.");
            });
        }

        /// <summary>
        /// Hovers the on rich text box.
        /// </summary>
        /// <param name="waitableDriver">The waitable driver.</param>
        /// <param name="driver">The driver.</param>
        /// <param name="richTextBoxIframeSelector">The rich text box iframe selector.</param>
        /// <param name="richTextBoxSelector">The rich text box selector.</param>
        /// <param name="assertionText">The assertion text.</param>
        private void HoverOnRichTextBox(WebDriverWait waitableDriver, RemoteWebDriver driver, string richTextBoxIframeSelector, string richTextBoxSelector, string assertionText)
        {
            // The hover targets the iframe, because the editor content is inside it.
            var richTextBoxIframeElement = waitableDriver.GetElementByCssSelector(richTextBoxIframeSelector);

            // Assert the presence of iframe section of the rich text editor.
            FrameworkUnitTestAssertion.AssertNotNull(richTextBoxIframeElement, "Fail : Unable to find iframe section of the "+ assertionText);
            var actions = new Actions(driver);
            // A real pointer move; the poll below falls back to a jQuery mouseover.
            actions.MoveToElement(richTextBoxIframeElement).Perform();

            // Wait until the toolbar is displayed after hover.
            var toolbarExists = waitableDriver.UntilWithoutTimeout(d =>
            {
                var js = d as IJavaScriptExecutor;
                if (js != null)
                {
                    // Counts matching elements with jQuery, so the selector may use jQuery pseudo
                    // selectors such as visible.
                    var isEditorPresent = js.ExecuteScript($"return $('"+ richTextBoxSelector + "').length");
                    // The editor put the display on the toolbar wrapper.
                    if (Convert.ToInt32(isEditorPresent) == 1)
                    {
                        // Any non-null value ends the wait; only its presence matters.
                        return "closed";
                    }
                    else
                    {
                        // Fires the hover again on each poll until the toolbar shows up.
                        driver.ExecuteScript("$('" + richTextBoxIframeSelector + "').mouseover()");
                        return null;
                    }
                }

                return null;
            });

            FrameworkUnitTestAssertion.AssertNotNull(toolbarExists, "Fail : Toolbar is not displayed after hovering on the " + assertionText);
        }

        /// <summary>
        /// Method to check the display state of an element using css selector
        /// </summary>
        private void CheckForElement(WebDriverWait waitableDriver, RemoteWebDriver driver, string elementSelector, string condition, string assertionText)
        {
            // Polls the computed display value until it contains the expected text.
            var result = waitableDriver.UntilWithoutTimeout(d =>
                {
                    var js = d as IJavaScriptExecutor;
                    if (js != null)
                    {
                        // The selector is wrapped in double quotes so selectors with single quotes
                        // still work.
                        var isButtonPresent = js.ExecuteScript($"return $(\"" + elementSelector + "\").css('display')");
                        // Contains is used instead of equality, so "block" also matches
                        // "inline-block".
                        if (Convert.ToString(isButtonPresent).Contains(condition))
                        {
                            return "closed";
                        }
                        else
                        {
                            return null;
                        }
                    }

                    return null;
                }
            );
            // A null result means the display never matched while polling.
            FrameworkUnitTestAssertion.AssertNotNull(result, "Fail : " + assertionText);
        }
    }
}
