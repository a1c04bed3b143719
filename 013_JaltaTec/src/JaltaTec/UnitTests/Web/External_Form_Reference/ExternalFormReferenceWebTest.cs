/*
 * Selenium browser tests run a flow that opens an external form in a second window, read the title
 * and message labels shown there, press Done, and then confirm that the decision form shows again
 * in the original window. Before the browser starts, each test fetches a stored external form
 * reference by a fixed ID, points its Url at the test page under the current base URL, and stores
 * it, so the flow opens a page this server hosts. The three tests differ in where the form's data
 * comes from: values built into the flow, values typed into the flow-input dialog, or a flow
 * constant edited through the UI before the flow is run from the folder grid. The shared helpers
 * must run in order: switch window, check labels, click Done, check the form is back.
 */
using System;
using System.Threading;
using System.Linq;

using OpenQA.Selenium;
using OpenQA.Selenium.Interactions;
using OpenQA.Selenium.Support.UI;
using OpenQA.Selenium.Remote;

using NUnit.Framework;

using JaltaTec.UnitTests.Web.Extenders;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;

using TorveNor.Data.ORMapper;
using TorveNor.Design.Flow.ExternalForm;
using TorveNor.Utilities.FrameworkUnitTests;

namespace JaltaTec.UnitTests.Web.External_Form_Reference
{
    [FrameworkUnitTestCategory("Form Controls", "External Form Reference"), TestFixture]
    public class ExternalFormReferenceWebTest : BaseUnitTest
    {
        [Test]
        public void ExternalFormReferenceWithSpecifiedUrlSource()
        {
            var baseUrl = Tests.Utilities.Helpers.GetBaseUrl();
            string defaultUrl = $"{baseUrl}/ExternalForm/ExternalFormTestPage";

            ORM<ExternalFormReference> externalFormReferenceORM = new ORM<ExternalFormReference>();
            // The reference is updated and stored outside RunTest, so the flow already reads the
            // new Url when the browser runs it.
            var externalFormReference = externalFormReferenceORM.Fetch("32c01d24-007d-11e6-93f0-005056c00008");
            externalFormReference.Url = defaultUrl;
            externalFormReferenceORM.Store(externalFormReference);
            WebTestRunner.RunTest((driver) =>
            {
                // This 60-second wait is shared with the helpers, and two of them lower its
                // Timeout for a moment and then restore it.
                WebDriverWait waitableDriver = new WebDriverWait(driver, TimeSpan.FromSeconds(60));
                PageModels.HomePage landingPage = WebElementHelper.RunFlow(driver, "7d82f598-007c-11e6-93f0-005056c00008", "External Form Test With Specified URL Soucre");
                // The flow opens the external form in a new window, so focus must move there
                // before any label lookup; otherwise FindElement searches the portal window.
                SwitchFocusToNewWindow(driver);
                // The expected title and message are the values this flow supplies without any
                // user input.
                CheckExposeDataValue(driver, "This is sample title.", "Given title does not match with the title on external form",
                                     "This is sample message.", "Given message does not match with the message on external form");
                ClickOnDoneButtonOnPage(waitableDriver, driver);
                // The form only returns after the Done click handled by the previous helper, which
                // is why this check comes last.
                CheckFormDislay(waitableDriver);
            });
        }

        [Test]
        public void ExternalFormReferenceWithFlowInputUrlSource()
        {
            var baseUrl = Tests.Utilities.Helpers.GetBaseUrl();
            string defaultUrl = $"{baseUrl}/ExternalForm/ExternalFormTestPage";
            ORM<ExternalFormReference> externalFormReferenceORM = new ORM<ExternalFormReference>();

            var externalFormReference = externalFormReferenceORM.Fetch("32567df2-007e-11e6-93f0-005056c00008");
            externalFormReference.Url = defaultUrl;
            externalFormReferenceORM.Store(externalFormReference);

            WebTestRunner.RunTest((driver) =>
            {
                WebDriverWait waitableDriver = new WebDriverWait(driver, TimeSpan.FromSeconds(60));
                PageModels.HomePage landingPage = WebElementHelper.RunFlow(driver, "7d82f598-007c-11e6-93f0-005056c00008", "External Form Test With Flow Input URL Source");
                // Running this flow first shows a dialog that asks for input; the external form
                // must not open until Run is pressed.
                IWebElement flowInputDialogContainer = waitableDriver.GetElementByCssSelector(".FlowInputDataDialogContainer");
                FrameworkUnitTestAssertion.AssertNotNull(flowInputDialogContainer, "Fail : Unable to find 'Flow Input Dialog Container' after clicking on run flow action.");
                // Whatever is typed into #message and #title here must come back unchanged in
                // lblMessage and lblTitle at the CheckExposeDataValue call below.
                IWebElement messageTextBox = waitableDriver.GetElementByCssSelector(flowInputDialogContainer, "#message");
                messageTextBox.SendKeys("Test Message");
                System.Threading.Thread.Sleep(500);
                IWebElement titleTextBox = waitableDriver.GetElementByCssSelector(flowInputDialogContainer, "#title");
                titleTextBox.SendKeys("Test Title");
                System.Threading.Thread.Sleep(500);
                // The [id^=...] prefix match finds the run button whatever suffix its id carries.
                IWebElement runFlowButton = waitableDriver.GetElementByCssSelector(".FlowInputDataDialogContainer [id^='FlowInputDataDialogRunButton']");
                FrameworkUnitTestAssertion.AssertNotNull(runFlowButton, "Fail : Run button not found on Flow Input Dialog Container");
                runFlowButton.Click();
                SwitchFocusToNewWindow(driver);
                CheckExposeDataValue(driver, "Test Title", "Given title as flow input does not match with the title on external form",
                                     "Test Message", "Given message as flow input does not match with the message on external form");
                ClickOnDoneButtonOnPage(waitableDriver, driver);
                CheckFormDislay(waitableDriver);
            });
        }


        [Test]
        public void ExternalFormReferenceWithFlowConstantUrlSource()
        {
            var baseUrl = Tests.Utilities.Helpers.GetBaseUrl();
            string defaultUrl = $"{baseUrl}/ExternalForm/ExternalFormTestPage";
            ORM<ExternalFormReference> externalFormReferenceORM = new ORM<ExternalFormReference>();

            var externalFormReference = externalFormReferenceORM.Fetch("328c0391-0098-11e6-93f0-005056c00008");
            externalFormReference.Url = defaultUrl;
            externalFormReferenceORM.Store(externalFormReference);
            WebTestRunner.RunTest((driver) =>
            {
                WebDriverWait waitableDriver = new WebDriverWait(driver, TimeSpan.FromSeconds(60));

                // The URL for this flow comes from a flow constant rather than from the reference,
                // so the test first opens the constants folder and edits that constant through its
                // grid row.
                PageModels.HomePage landingPage = new PageModels.HomePage(driver, "FLOW_MANAGEMENT_CONSTANTS_FOLDER_ID", "Folder View");
                landingPage.WaitForPortalSpinner();
                PageModels.Report.ReportViewerPart reportViewerPart = landingPage.GetComponentByID<PageModels.Report.ReportViewerPart>("00614712-c614-4e46-91b8-61118e56033a");
                // Grid mode is set so that the row can be found by name and its Edit action run.
                reportViewerPart.ReportViewer.ReportViewMode = PageModels.Report.ReportViewMode.Grid;
                landingPage.WaitUntilSpinnerGone();
                reportViewerPart.ReportViewer.GridView.ExecuteActionForRow("ExternalFormReferenceUrl-ExternalFormWithFlowConstantURLSource", "Edit");
                landingPage.WaitForPortalSpinner(TimeSpan.FromSeconds(10));
                PropertyGridDialog propertyGrid = new PropertyGridDialog(landingPage, "Edit Flow Constant", true, true);
                PageModels.PropertyGrid.Editors.StringEditor stringValueEditor = propertyGrid.PropertyGrid.GetEditorByDataLabel<PageModels.PropertyGrid.Editors.StringEditor>("String Value");
                // Clearing first means the new URL replaces the old value instead of being
                // appended to it.
                stringValueEditor.Clear();
                stringValueEditor.Text = defaultUrl;
                stringValueEditor.Tabout();
                // The :contains pseudo-class is jQuery syntax, not standard CSS.
                FindAndClickOnElement(waitableDriver, driver, ".ui-dialog button:contains(SAVE CONSTANT)", "Unable to find SAVE CONSTANT button on Edit Flow Constant dialog.");
                // A count of 0 for the dialog title means the Edit Flow Constant dialog has closed
                // after saving.
                CheckForTheElement(waitableDriver, ".ui-dialog .ui-dialog-titlebar .ui-dialog-title:contains('Edit Flow Constant')", 0, "Edit Flow Constant dialog is still visible after clicking on OK button");
                WebDriverWait wait = new WebDriverWait(driver, TimeSpan.FromSeconds(8));
                // This uses a separate 8-second wait, so that when no error dialog appears the
                // test waits 8 seconds rather than 60; the assertion below requires that no error
                // dialog was found.
                IWebElement dialogMessage = wait.GetElementByCssSelector(".message-dialog .dialog-message:visible", false); // checking for the dialog is diplayed or not
                FrameworkUnitTestAssertion.AssertIsNull(dialogMessage, "Fail : Error is displayed after proving url on string value textbox to the external form reference of contant url source.");
                // String.Format with no arguments only returns the joined string: the base URL
                // plus /StudioH with the flow's folder ID in the query.
                string url = String.Format(baseUrl + "/StudioH?FolderId=7d82f598-007c-11e6-93f0-005056c00008");
                driver.Navigate().GoToUrl(url);
                WebElementHelper.CheckDesignerNotSupportedWarningDialog(waitableDriver, driver);
                IWebElement dialogMessageSecond = wait.GetElementByCssSelector(".message-dialog .dialog-message:visible", false); // checking for the dialog is diplayed or not
                FrameworkUnitTestAssertion.AssertIsNull(dialogMessageSecond, "Fail : Error message dialog is displayed");
                // The test waits up to 10 for the flow's row to appear before running it from the
                // list grid.
                FrameworkUnitTestAssertion.Assert(landingPage.ListPageGridView.IsRowPresent("External Form Test With Flow Constant URL Source", 10), "Fail: 'External Form Test With Flow Constant URL Source' flow is not present the folder.");
                landingPage.ListPageGridView.ExecuteActionForRow("External Form Test With Flow Constant URL Source", "Run Flow");
                landingPage.WaitUntilSpinnerGone();
                SwitchFocusToNewWindow(driver);
                IWebElement lblTitleElement = driver.FindElement(By.Id("lblTitle"));
                FrameworkUnitTestAssertion.AssertNotNull(lblTitleElement, "Fail : Title on external form not found");
                string titleValue = lblTitleElement.Text;
                // The flow is run straight from the grid with no input, so the external form is
                // expected to show an empty title and an empty message.
                FrameworkUnitTestAssertion.Assert(titleValue.Equals(""), string.Format("Fail : Title on external form is expected to blank but getting {0}", titleValue));
                IWebElement lblMessageElement = driver.FindElement(By.Id("lblMessage"));
                FrameworkUnitTestAssertion.AssertNotNull(lblMessageElement, "Fail : Unable to get Message on external form reference");
                string messageValue = lblMessageElement.Text;
                FrameworkUnitTestAssertion.Assert(messageValue.Equals(""), string.Format("Fail : Message on external form is expected to blank but getting {0}", messageValue));
                ClickOnDoneButtonOnPage(waitableDriver, driver);
                CheckFormDislay(waitableDriver);
            });
        }

        /// <summary>
        /// Waits up to 20 seconds until exactly two window handles exist, switches to the one that
        /// differs from the current handle, and then pauses for 2 seconds before callers read the
        /// new page.
        /// </summary>
        private void SwitchFocusToNewWindow(RemoteWebDriver driver)
        {
            string currentWindow = driver.CurrentWindowHandle;
            string newWindowUrl = null;

            // wait until the new window is open
            var wait = new WebDriverWait(driver, new TimeSpan(0, 0, 20));
            // The condition needs exactly two windows, so it times out if an earlier window is
            // still open or if more than one new window opens.
            wait.Until(d => driver.WindowHandles.Count == 2);
            foreach (string winHandle in driver.WindowHandles)
            {
                // With two handles, only one can differ from currentWindow, so the loop leaves
                // newWindowUrl set to the new window's handle.
                if (winHandle != currentWindow)
                {
                    newWindowUrl = winHandle;
                }
            }

            // switch to the new window
            driver.SwitchTo().Window(newWindowUrl);
            System.Threading.Thread.Sleep(2000);
        }

        /// <summary>
        /// The current timeout is saved and then set to 5 seconds while the Done button is looked
        /// up, and restored before the click, so later waits on the same object keep their original
        /// limit.
        /// </summary>
        private void ClickOnDoneButtonOnPage(WebDriverWait waitableDriver, RemoteWebDriver driver)
        {
            double defaultWaitingTime = waitableDriver.Timeout.TotalSeconds;
            waitableDriver.Timeout = TimeSpan.FromSeconds(5);
            IWebElement button = driver.FindElement(By.Id("btnDone"));
            FrameworkUnitTestAssertion.AssertNotNull(button, "Unable to find 'Done' button on External Form");
            waitableDriver.Timeout = TimeSpan.FromSeconds(defaultWaitingTime);
            WebElementHelper.ExecuteClickEvent(button, driver);
            // The 4-second pause gives the external window time to close before CheckFormDislay
            // looks for the form in the portal.
            System.Threading.Thread.Sleep(4000);
        }

        /// <summary>
        /// Looks for the decision form's element inside a visible form surface under a 5-second
        /// limit. The original timeout is restored before the assertion, so the shared wait is
        /// reset even when the assertion throws.
        /// </summary>
        private void CheckFormDislay(WebDriverWait waitableDriver)
        {
            double defaultDriverWaitTime = waitableDriver.Timeout.TotalSeconds;
            waitableDriver.Timeout = TimeSpan.FromSeconds(5);
            IWebElement formSurface = waitableDriver.GetElementByCssSelector(".form-surface-view:visible #ccb8be16-95c3-41b1-b1b7-39fb7a775b31:visible");
            waitableDriver.Timeout = TimeSpan.FromSeconds(defaultDriverWaitTime);
            FrameworkUnitTestAssertion.AssertNotNull(formSurface, "Fail : Clicking on Done button does not bring back to decision form from the external form");
        }

        /// <summary>
        /// Compares each label's text exactly, including case and spacing, with its expected value;
        /// a null expected value is treated as an empty string.
        /// </summary>
        private void CheckExposeDataValue(RemoteWebDriver driver, string titleTextValue, string titleAssertionMessage,
                                          string messageTextValue, string messageAssertionMessage)
        {
            IWebElement lblTitleElement = driver.FindElement(By.Id("lblTitle"));
            FrameworkUnitTestAssertion.AssertNotNull(lblTitleElement, "Fail : Title on external form not found");
            string titleValue = lblTitleElement.Text;
            FrameworkUnitTestAssertion.Assert(titleValue.Equals(titleTextValue ?? ""), "Fail : " + titleAssertionMessage);
            IWebElement lblMessageElement = driver.FindElement(By.Id("lblMessage"));
            FrameworkUnitTestAssertion.AssertNotNull(lblMessageElement, "Fail : Unable to get Message on external form reference");
            string messageValue = lblMessageElement.Text;
            FrameworkUnitTestAssertion.Assert(messageValue.Equals(messageTextValue ?? ""), "Fail : " + messageAssertionMessage);
        }

        /// <summary>
        /// Polls a jQuery length query through JavaScript until it equals count, for example 0 once
        /// a dialog is gone. The string "closed" is only a non-null marker for success, and a null
        /// result fails the assertion. The selector is placed inside a double-quoted script string,
        /// so it must not contain double quotes.
        /// </summary>
        private void CheckForTheElement(WebDriverWait waitableDriver, string elementSelector, int count, string assertionMessage)
        {
            var elementsOutput = waitableDriver.UntilWithoutTimeout((d) =>
            {
                if (d is IJavaScriptExecutor js)
                {
                    var visibleElements = js.ExecuteScript($"return $(\"" + elementSelector + "\").length");
                    // ExecuteScript returns the JavaScript number as a boxed integer object, so it
                    // is converted before it is compared with count.
                    if (Convert.ToInt32(visibleElements) == count)
                    {
                        return "closed";
                    }
                }

                return null;
            });

            FrameworkUnitTestAssertion.AssertNotNull(elementsOutput, $"Fail : " + assertionMessage + ".");
        }

        /// <summary>
        /// A null selector or null assertion text is replaced by an empty string before use.
        /// </summary>
        private void FindAndClickOnElement(WebDriverWait waitableDriver, RemoteWebDriver driver, string elementSelector, string assertionText)
        {
            IWebElement elementToClick = waitableDriver.GetElementByCssSelector(elementSelector ?? "");
            FrameworkUnitTestAssertion.AssertNotNull(elementToClick, assertionText ?? "");
            WebElementHelper.ExecuteClickEvent(elementToClick, driver);
        }
    }
}
