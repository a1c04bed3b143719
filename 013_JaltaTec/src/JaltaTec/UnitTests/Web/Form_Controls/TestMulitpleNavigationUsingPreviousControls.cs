using TorveNor.Utilities.FrameworkUnitTests;
using JaltaTec.UnitTests.Web.Extenders;
using JaltaTec.UnitTests.Web.Form_Controls;
using JaltaTec.UnitTests.Web.PageModels;
using JaltaTec.UnitTests.Web.PageModels.Report;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using NUnit.Framework;
using OpenQA.Selenium.Remote;
using System;
using OpenQA.Selenium;
using OpenQA.Selenium.Interactions;
using OpenQA.Selenium.Support.UI;
using System.Collections.Generic;

namespace JaltaTec.UnitTests.Web.Form_Controls
{
    [FrameworkUnitTestCategory("Form Controls")]
    [TestFixture]
    public class TestMulitpleNavigationUsingPreviousControls : BaseUnitTest
    {
        [Test]
        public void MultipleNavigationBetweenFormTest()
        {
            WebTestRunner.LoginUserAndRunTest(driver =>
            {
                // All polling in this test shares this 60-second limit.
                WebDriverWait waitableDriver = new WebDriverWait(driver, TimeSpan.FromSeconds(60.0));

                // The two form selectors are told apart only by their container IDs. Each check
                // expects exactly one visible text box, so the right form is confirmed to be
                // showing.
                string firstFormSelector = "#612d63d9-b662-4961-a601-72001a4e8a42 .silvertextbox:visible";
                string secondFormSelector = "#a09e03fa-b1ae-4460-b3f4-7a150d05fb19 .silvertextbox:visible";
                string buttonControlOnFirstFormSelector = "#cd8db06c-08fc-429b-9434-3c60ef5d052c .buttonControl:visible";
                string buttonControlPresentOnSecondFormSelector = "#3eb3d5be-63cd-4cf3-b661-948308bfb4b0 .buttonControl:visible";
                string prevButtonControlPresentOnSecondFormSelector = "#014d51db-3718-435e-a442-1adbc50a819f button:visible";
                string prevHyperLinkControlPresentOnSecondFormSelector = "#ca13e6a9-99a1-4c70-b3e4-c0fc5c4eb9cf button:visible";
                string prevImgControlPresentOnSecondFormSelector = "#e1551b0c-672e-49cc-b3b7-19bbc7013a61 img:visible";

                // The flow is started from the list page by its name. It is the row key in the
                // grid, so it must match the flow's name exactly.
                NavigateToFolderAndRunFlow(driver,"FlowToTestMultiplePreviousButton");

                //When flow is run then dialog 1 should come. So ensuring the presence of first form as well
                CheckForPresence(waitableDriver, firstFormSelector, 1, "First form not loaded after performing run flow action");

                // Clicking on the button on the first form
                FindControlAndClickOnIt(waitableDriver, driver, buttonControlOnFirstFormSelector, "Unable to find button control on the first form", "button control present on first form");

                //Ensure the second form is loaded
                CheckForPresence(waitableDriver, secondFormSelector, 1,"Second form not loaded when clicked on the button control which is present on the first form. ");

                //Clicking on the previous control present on form 2
                FindControlAndClickOnIt(waitableDriver, driver, buttonControlPresentOnSecondFormSelector, "Unable to find button control on the second form which is connected to previous form", "button control present on second form which navigates back to first form");

                //Now ensure the navigation done after clicking on the previous control
                CheckForPresence(waitableDriver, firstFormSelector, 1, "Unable to navigate back to the first form when clicked on button control present on second form.");

                //Again clicking on button control present on first form second time
                FindControlAndClickOnIt(waitableDriver, driver, buttonControlOnFirstFormSelector, "Unable to find button control on the first form", "button control present on first form after coming back from second form once");

                //Ensure the second form is loaded
                CheckForPresence(waitableDriver, secondFormSelector, 1, "Navigation not done from 1st to 2nd form when clicked on the button control present on first form");

                //Trying normal previous button control
                FindControlAndClickOnIt(waitableDriver, driver, prevButtonControlPresentOnSecondFormSelector, "Unable to find previous button control on the second form", "previous button control present on second form");
                //Now ensure the navigation done after clicking on the previous control
                CheckForPresence(waitableDriver, firstFormSelector, 1, "Unable to navigate back to the first form when clicked on previous button control present on second form.");

                //Again clicking on button control present on first form third time
                FindControlAndClickOnIt(waitableDriver, driver, buttonControlOnFirstFormSelector, "Unable to find button control on the first form", "button control present on first form after coming back second time from 2nd form");

                //Ensure the second form is loaded
                CheckForPresence(waitableDriver, secondFormSelector, 1, "Navigation not done from 1st to 2nd form when clicked on the button control present on first form");

                // The hyperlink-style previous control renders as a button element, so its
                // selector targets "button" like the plain previous button.
                FindControlAndClickOnIt(waitableDriver, driver, prevHyperLinkControlPresentOnSecondFormSelector, "Unable to find hyperlink previous button control on the second form", "hyperlink previous button control present on second form");
                //Now ensure the navigation done after clicking on the previous control
                CheckForPresence(waitableDriver, firstFormSelector, 1, "Unable to navigate back to the first form when clicked on hyperlink previous button control present on second form.");

                //Again clicking on button control present on first form fourth time
                FindControlAndClickOnIt(waitableDriver, driver, buttonControlOnFirstFormSelector, "Unable to find button control on the first form", "button control present on first form after coming back third time from 2nd form");

                //Trying image as previous icon button control
                FindControlAndClickOnIt(waitableDriver, driver, prevImgControlPresentOnSecondFormSelector, "Unable to find image previous button control on the second form", "image previous button control present on second form");
                //Now ensure the navigation done after clicking on the previous control
                CheckForPresence(waitableDriver, firstFormSelector, 1, "Unable to navigate back to the first form when clicked on image previous button control present on second form.");
            });
        }

        private void NavigateToFolderAndRunFlow(RemoteWebDriver driver, string flowName)
        {
            //Navigating back to list page
            var homePage = new HomePage(driver, "5fa47d36-2638-11e6-814b-005056c00008", "List");
            homePage.WaitForPortalSpinner();

            // Run Flow to run the flow and show the forms.
            var reportPart = homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
            // Grid mode is set so the row action can be looked up by flow name in the grid view.
            // The spinner wait after it lets the reloaded view finish before the check below.
            reportPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
            reportPart.WaitUntilSpinnerGone();

            FrameworkUnitTestAssertion.Assert(reportPart.ReportViewer.GridView.IsViewLoaded(), $"Fail : Report viewer on List page not loaded with GridView");
            reportPart.ReportViewer.GridView.ExecuteActionForRow(flowName, "Run Flow");

            // Running the flow triggers a portal load, so the dialog is checked only after that
            // spinner is gone.
            homePage.WaitForPortalSpinner();

            //When flow is run then dialog 1 should come
            var dialog1 = new FormDialog(homePage);
            FrameworkUnitTestAssertion.AssertNotNull(dialog1.IsDialogDisplayed(), "Fail: Form dialog is not displayed after executing Run Flow action for the flow " + flowName);
        }
        
        private void FindControlAndClickOnIt(WebDriverWait waitableDriver, RemoteWebDriver driver, string buttonSelector, string buttonAssertionText, string assertionForSpinner)
        {
            // The selectors end in ":visible", so a control that exists but is hidden is not
            // picked up here.
            IWebElement element = waitableDriver.GetElementByCssSelector(buttonSelector);
            FrameworkUnitTestAssertion.AssertNotNull(element, $"Fail : {buttonAssertionText}.");
            WebElementHelper.ExecuteClickEvent(element, driver);
            // Every click must be followed by this wait for the overlay to be gone. Otherwise the
            // next lookup or click could hit an element that is still covered by the overlay.
            CheckForPresence(waitableDriver, ".ui-dialog-content-overlay:visible", 0, "It keep showing spinner after clicking on " + assertionForSpinner);
        }

        /// <summary>
        /// Polls until exactly count elements match the jQuery selector, then asserts with the
        /// given message if that never happens within the wait.
        /// </summary>
        private void CheckForPresence(WebDriverWait waitableDriver, string elementSelector, int count, string assertionMessage)
        {
            // UntilWithoutTimeout is used so a timeout yields a null value instead of an
            // exception. The assertion below then reports the given message instead of a bare
            // timeout.
            object value = waitableDriver.UntilWithoutTimeout((driver)=>
            {
                // If the driver cannot run JavaScript, the check never succeeds and the assertion
                // below fails.
                if (driver is IJavaScriptExecutor jsExecutor)
                {
                    // The selector is run through jQuery rather than Selenium because it relies on
                    // the ":visible" pseudo-class, which plain CSS selectors do not support. A
                    // selector containing a double quote would break this script string.
                    var actualCount = jsExecutor.ExecuteScript($"return $(\"{elementSelector}\").length");
                    // Returning a non-null value ends the wait, so "closed" marks success; only a
                    // null result keeps the poll going. The count must match exactly, so with 0
                    // the wait ends only once no matching element is visible, and with 1 it fails
                    // if the selector matches two elements.
                    return (Convert.ToInt32(actualCount) == count) ? "closed" : null;
                }
                else return null;
            });

            FrameworkUnitTestAssertion.AssertNotNull(value, $"Fail : {assertionMessage}.");
        }
    }
}
