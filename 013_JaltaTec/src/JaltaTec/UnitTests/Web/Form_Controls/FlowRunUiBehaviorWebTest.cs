/*
 * Smoke tests that run named flows in a browser and check how the web UI reacts once each flow
 * runs under a different UI behavior setting. Each test passes a lambda to WebTestRunner.RunTest,
 * which supplies the driver. It then starts a flow through GoToRunFlowBehaviorFlow and inspects
 * the page for a notification box, a message dialog, a form or a flow input dialog. Checks that
 * expect an element to appear use a 60-second wait. Checks that expect nothing use a 5-second
 * wait, usually after a fixed sleep. Tests share no state; each builds its own waits and starts
 * its own flow.
 */
using System;
using NUnit.Framework;
using OpenQA.Selenium;
using TorveNor.Utilities.FrameworkUnitTests;
using JaltaTec.UnitTests.Web.Extenders;
using OpenQA.Selenium.Support.UI;
using System.Threading;
using OpenQA.Selenium.Remote;
using JaltaTec.UnitTests.Web.PageModels;

namespace JaltaTec.UnitTests.Web.Form_Controls
{
    /// <summary>
    /// Puts every test in this fixture under the smoke-test category for flow run UI behavior, so
    /// the group can be selected or run on its own.
    /// </summary>
    [FrameworkUnitTestCategory("Smoke Test", "Flow Run UI Behavior")]
    [TestFixture]
    public class FlowRunUiBehaviorWebTest : BaseUnitTest
    {
        /// <summary>
        /// Default behavior for a synchronous flow. A notification must appear whose title names
        /// the flow and whose body reads exactly "Flow execution completed".
        /// </summary>
        [Test]
        public void DefaultUiBehaviorWithSyncFlow()
        {
            // Everything inside the lambda uses the driver that RunTest passes in; the lookups and
            // assertions all happen within this one call.
            WebTestRunner.RunTest((driver) => 
            {
                // Sixty seconds is the upper bound on how long lookups using this wait poll for
                // elements that are expected to appear after the flow runs.
                WebDriverWait driverWait = new WebDriverWait(driver, TimeSpan.FromSeconds(60));
                
                // Run the flow and go to run flow behavior page.
                GoToRunFlowBehaviorFlow(driver, "DefaultBehaviorWithMessageFlow");

                // Notification box element.
                IWebElement notificationElem = WebDriverExtender.GetElementById(driverWait, "NotificationBox:visible", false);
                // A null lookup result is how absence shows up here, so the test stops at this
                // assertion before reading any text from the notification.
                FrameworkUnitTestAssertion.AssertNotNull(notificationElem, "Fail: Notification box is not visible after running the flow.");

                // Notification title element.
                IWebElement notificationTitleElem = WebDriverExtender.GetElementByCssSelector(driverWait, ".NotificationPOPUP strong", false);
                // The title is read from the strong element inside the notification popup,
                // separately from the message paragraph checked further on.
                FrameworkUnitTestAssertion.AssertNotNull(notificationTitleElem, "Fail : Notification title not found on notification box.");

                string expectedMessage = "DefaultBehaviorWithMessageFlow";
                string actualMessage = notificationTitleElem.Text;
                // The title check uses Contains, while the body check below uses Equals. A title
                // such as "DefaultBehaviorWithMessageFlow - Completed" passes here; an empty title
                // fails through the IsNullOrEmpty guard before Contains is reached.
                FrameworkUnitTestAssertion.Assert((!String.IsNullOrEmpty(actualMessage) && actualMessage.Contains(expectedMessage)), String.Format("Fail : Notification title does not matched. Expected title is '{0}' and actual is '{1}'.", expectedMessage, actualMessage));

                // Logged message of the Flow Ended Dialog element.
                IWebElement message = WebDriverExtender.GetElementByCssSelector(driverWait, ".NotificationPOPUP p span", false);
                string expectedText = "Flow execution completed";
                string actualText = message.Text;
                // This is an exact, case-sensitive match. "Flow execution completed." with a
                // trailing period, or "Flow Execution Completed", would fail.
                FrameworkUnitTestAssertion.Assert((!String.IsNullOrEmpty(actualText) && actualText.Equals(expectedText)), String.Format("Fail : Flow ended ui message does not matched. Expected is '{0}' and actual is '{1}'.", expectedText, actualText));
            });
        }

        /// <summary>
        /// Default behavior for an asynchronous flow that opens a form. Closing the form through
        /// its button must not leave any message dialog behind.
        /// </summary>
        [Test]
        public void DefaultUiBehaviorWithAsyncFlow()
        {
            WebTestRunner.RunTest((driver) =>
            {
                // The long wait covers the time it takes for the flow's form to appear.
                WebDriverWait driverWait = new WebDriverWait(driver, TimeSpan.FromSeconds(60));

                // Run the async flow
                GoToRunFlowBehaviorFlow(driver, "DefaultBehaviorWithDialogFlow");

                // The form surface must be visible before the test looks for its button; otherwise
                // the button lookup below could time out for an unrelated reason.
                IWebElement formElement = WebDriverExtender.GetElementByCssSelector(driverWait, ".form-surface-view:visible", false);
                FrameworkUnitTestAssertion.AssertNotNull(formElement, "Unable to find form.");

                // The button is looked up under a fixed element identifier, so this selector
                // depends on the flow's form keeping that identifier.
                IWebElement buttonElement = WebDriverExtender.GetElementByCssSelector(driverWait, "#8aeb8da4-cc4f-442b-be45-4f1f81730d6d .buttonControl", false);
                // The click below needs a non-null element, so this assertion stops the test first
                // if the button is missing.
                FrameworkUnitTestAssertion.AssertNotNull(buttonElement, "Fail : Unable to find button element on form.");
                
                // Click on the button to close the form(to finish the flow's execution)
                buttonElement.Click();

                // Wait for few seconds to let the run flow page get redrawn.
                Thread.Sleep(TimeSpan.FromSeconds(2));

                // A separate 5-second wait is used for the absence check, so that a passing run
                // does not spend the 60 seconds the first wait allows.
                WebDriverWait driverWait1 = new WebDriverWait(driver, TimeSpan.FromSeconds(5));

                // Find dialog with text element.
                IWebElement messageDialogElem = WebDriverExtender.GetElementByCssSelector(driverWait1, ".ui-dialog", false);
                // The selector has no :visible filter, so any .ui-dialog left in the page fails
                // this test, even a hidden one.
                FrameworkUnitTestAssertion.AssertIsNull(messageDialogElem, "Fail : Dialog with message found form execution.");
            });
        }

        /// <summary>
        /// A synchronous flow with input under default behavior. The input dialog must accept a
        /// value and run, and after that neither a message dialog nor a form may be visible.
        /// </summary>
        [Test]
        public void DefaultUiBehaviorWithSyncFlowHavingInput()
        {
            WebTestRunner.RunTest((driver) =>
            {
                // The long wait is for the input dialog that should appear after the flow starts.
                WebDriverWait driverWait = new WebDriverWait(driver, TimeSpan.FromSeconds(60));

                // Run the default behavior with sync flow having input.
                GoToRunFlowBehaviorFlow(driver, "SyncFlowWithInputAndDefaultAsBehavior");

                // The dialog element found here serves as the search root for the input box that
                // follows.
                IWebElement inputDialogElem = WebDriverExtender.GetElementByCssSelector(driverWait, ".FlowInputDataDialogTable:visible", false);
                FrameworkUnitTestAssertion.AssertNotNull(inputDialogElem, "Fail : Unable to find input dialog after running the flow.");

                // Input box element.
                IWebElement inputBoxElem = WebDriverExtender.GetElementByCssSelector(driverWait, inputDialogElem, "#name", false);
                // SendKeys on the next lines needs the element, so the test stops here if it is
                // missing.
                FrameworkUnitTestAssertion.AssertNotNull(inputBoxElem, "Fail : Unable to find input element on flow input dialog.");
                
                // Send keys to the input box
                inputBoxElem.SendKeys("admin");

                // To let background things happen.
                Thread.Sleep(TimeSpan.FromSeconds(1));

                // The ^= attribute selector matches any id that starts with
                // "FlowInputDataDialogRunButton", so a suffix added to the id still matches.
                IWebElement runButtonElem = WebDriverExtender.GetElementByCssSelector(driverWait, "[id^='FlowInputDataDialogRunButton']", false);
                FrameworkUnitTestAssertion.AssertNotNull(runButtonElem, "Fail : Run button is not found on flow input dialog.");
                
                // Click on run button
                runButtonElem.Click();

                // Wait for flow to be finished.
                Thread.Sleep(TimeSpan.FromSeconds(2));

                // This short wait bounds the two absence checks below.
                WebDriverWait driverWait1 = new WebDriverWait(driver, TimeSpan.FromSeconds(5));

                // Find dialog with text element.
                IWebElement messageDialogElem = WebDriverExtender.GetElementByCssSelector(driverWait1, ".ui-dialog:visible", false);
                // Unlike the asynchronous test, the selector here uses :visible, so a dialog that
                // stays in the page but is hidden does not fail the check.
                FrameworkUnitTestAssertion.AssertIsNull(messageDialogElem, "Fail : Dialog with message after giving input to flow.");

                // Find form dialog element.
                IWebElement formDialogElem = WebDriverExtender.GetElementByCssSelector(driverWait1, ".form-surface-view:visible", false);
                // With default behavior and the input supplied, no visible form is allowed either.
                FrameworkUnitTestAssertion.AssertIsNull(formDialogElem, "Fail : Form dialog is found after giving input to flow.");
            });
        }

        /// <summary>
        /// The "expect form" behavior. The flow is opened through a RunFlowPage page model instead
        /// of GoToRunFlowBehaviorFlow, and a label on the resulting form must report IsLoaded.
        /// </summary>
        [Test]
        public void ExpectFormUiBehavior()
        {
            WebTestRunner.RunTest((driver) =>
            {
                WebDriverWait driverWait = new WebDriverWait(driver, TimeSpan.FromSeconds(60));

                // RunFlowPage is built from the driver and a fixed identifier; the label lookup
                // below goes through this page model.
                RunFlowPage runFlowPage = new RunFlowPage(driver, "170f2290-3c63-11e6-ae7b-902b34b80ee3");

                JaltaTec.UnitTests.Web.PageModels.Controls.SilverLabel labelComponent = runFlowPage.GetComponentByID<JaltaTec.UnitTests.Web.PageModels.Controls.SilverLabel>("e0a6f16a-ca17-4c87-accc-fae4a45e4ace");
                // The test passes only if the component found under the fixed id reports IsLoaded
                // as true.
                FrameworkUnitTestAssertion.Assert(labelComponent.IsLoaded, "Unable to find label on the form");
            });
        }

        /// <summary>
        /// The show-message behavior. The checks are the same as the default synchronous test: the
        /// title contains the flow name and the body equals "Flow execution completed".
        /// </summary>
        [Test]
        public void ShowMessageUiBehavior()
        {
            WebTestRunner.RunTest((driver) =>
            {
                // This wait applies to the notification, title and body lookups alike.
                WebDriverWait driverWait = new WebDriverWait(driver, TimeSpan.FromSeconds(60));
                
                // Run the flow and go to run flow behavior page.
                GoToRunFlowBehaviorFlow(driver, "ShowMessageBehaviorFlow");

                // Notification box element.
                IWebElement notificationElem = WebDriverExtender.GetElementById(driverWait, "NotificationBox:visible", false);
                // The notification must be visible before its title or body are read.
                FrameworkUnitTestAssertion.AssertNotNull(notificationElem, "Fail: Notification box is not visible after running the flow.");

                // Notification title element.
                IWebElement notificationTitleElem = WebDriverExtender.GetElementByCssSelector(driverWait, ".NotificationPOPUP strong", false);
                // A null title element would make the Text read on the next lines fail, so this
                // assertion guards it.
                FrameworkUnitTestAssertion.AssertNotNull(notificationTitleElem, "Fail : Notification title not found on notification box.");

                string expectedMessage = "ShowMessageBehaviorFlow";
                string actualMessage = notificationTitleElem.Text;
                // Contains tolerates extra text in the title around "ShowMessageBehaviorFlow".
                FrameworkUnitTestAssertion.Assert((!String.IsNullOrEmpty(actualMessage) && actualMessage.Contains(expectedMessage)), String.Format("Fail : Notification title does not matched. Expected title is '{0}' and actual is '{1}'.", expectedMessage, actualMessage));

                // Logged message of the Flow Ended Dialog element.
                IWebElement message = WebDriverExtender.GetElementByCssSelector(driverWait, ".NotificationPOPUP p span", false);
                string expectedText = "Flow execution completed";
                string actualText = message.Text;
                // An exact match is required, as in the default synchronous test.
                FrameworkUnitTestAssertion.Assert((!String.IsNullOrEmpty(actualText) && actualText.Equals(expectedText)), String.Format("Fail : Flow ended ui message does not matched. Expected is '{0}' and actual is '{1}'.", expectedText, actualText));
            });
        }

        /// <summary>
        /// The show-notification behavior. The body is matched more loosely than in the other
        /// notification tests.
        /// </summary>
        [Test]
        public void ShowNotificationUiBehavior()
        {
            WebTestRunner.RunTest((driver) =>
            {
                // The long wait is for the notification that should appear after the run.
                WebDriverWait driverWait = new WebDriverWait(driver, TimeSpan.FromSeconds(60));
                
                // Run the flow and go to run flow behavior page.
                GoToRunFlowBehaviorFlow(driver, "ShowNotificationBehaviorFlow");

                // Notification box element.
                IWebElement notificationElem = WebDriverExtender.GetElementById(driverWait, "NotificationBox:visible", false);
                // The box must be visible; a hidden notification box counts as missing.
                FrameworkUnitTestAssertion.AssertNotNull(notificationElem, "Fail: Notification box is not visible after running the flow.");

                // Notification title element.
                IWebElement notificationTitleElem = WebDriverExtender.GetElementByCssSelector(driverWait, ".NotificationPOPUP strong", false);
                // The title element has to exist before its text is compared.
                FrameworkUnitTestAssertion.AssertNotNull(notificationTitleElem, "Fail : Notification title not found on notification box.");

                string expectedMessage = "ShowNotificationBehaviorFlow";
                string actualMessage = notificationTitleElem.Text;
                // The title only needs to contain "ShowNotificationBehaviorFlow".
                FrameworkUnitTestAssertion.Assert((!String.IsNullOrEmpty(actualMessage) && actualMessage.Contains(expectedMessage)), String.Format("Fail : Notification title does not matched. Expected title is '{0}' and actual is '{1}'.", expectedMessage, actualMessage));

                // Logged message of the Flow Ended Dialog element.
                IWebElement message = WebDriverExtender.GetElementByCssSelector(driverWait, ".NotificationPOPUP p", false);
                // This test selects the whole paragraph rather than its inner span, so the text
                // can hold more than the completion message.
                FrameworkUnitTestAssertion.AssertNotNull(message, "Fail : Notification message not found on notification box.");
                string actualText = message.Text;
                // Contains is used because the paragraph text may include other content, for
                // example "Flow execution completed in 3s" would pass.
                FrameworkUnitTestAssertion.Assert((!String.IsNullOrEmpty(actualText) && actualText.Contains("Flow execution completed")), String.Format("Fail : Notification message '{0}' does not contain 'Flow execution completed' message in it.", actualText));
            });
        }

        /// <summary>
        /// The run-silently behavior. After the flow runs, no dialog, form or visible notification
        /// may appear.
        /// </summary>
        [Test]
        public void RunSilentlyUiBehavior()
        {
            WebTestRunner.RunTest((driver) =>
            {
                // This wait is built before the flow starts, but the checks below use the short
                // wait instead.
                WebDriverWait driverWait = new WebDriverWait(driver, TimeSpan.FromSeconds(60));

                // Run the flow and go to run flow behavior page.
                GoToRunFlowBehaviorFlow(driver, "RunSilentlyBehaviorFlow");

                // All three absence checks share this 5-second wait.
                WebDriverWait driverWait1 = new WebDriverWait(driver, TimeSpan.FromSeconds(5));
                IWebElement dialogElem = WebDriverExtender.GetElementByCssSelector(driverWait1, ".ui-dialog", false);
                // Without :visible, any .ui-dialog in the page fails the test, hidden or not.
                FrameworkUnitTestAssertion.AssertIsNull(dialogElem, "Fail : Message dialog is visible after running the flow.");

                IWebElement formDialogElem = WebDriverExtender.GetElementByCssSelector(driverWait1, ".form-surface-view", false);
                // Likewise, any form surface in the page counts as a failure.
                FrameworkUnitTestAssertion.AssertIsNull(formDialogElem, "Fail : Form dialog is found after running the flow.");

                IWebElement notificationElem = WebDriverExtender.GetElementById(driverWait1, "NotificationBox:visible", false);
                // Only a visible notification box fails this check.
                FrameworkUnitTestAssertion.AssertIsNull(notificationElem, "Fail: Notification box is visible after running the flow.");
            });
        }

        /// <summary>
        /// The flow started/ended messages. The notification body must read "Flow Started", and a
        /// separate dialog must announce that the flow ended.
        /// </summary>
        [Test]
        public void FlowStartedAndEndedUiMessage()
        {
            WebTestRunner.RunTest((driver) =>
            {
                // The long wait serves both the notification lookups and the dialog lookups below.
                WebDriverWait driverWait = new WebDriverWait(driver, TimeSpan.FromSeconds(60));

                // Run the flow and go to run flow behavior page.
                GoToRunFlowBehaviorFlow(driver, "SimpleStartToEndSyncFlow");

                // Notification box element.
                IWebElement notificationElem = WebDriverExtender.GetElementById(driverWait, "NotificationBox:visible", false);
                // The notification must be visible before its parts are read.
                FrameworkUnitTestAssertion.AssertNotNull(notificationElem, "Fail: Notification box is not visible after running the flow.");

                // Notification title element.
                IWebElement notificationTitleElem = WebDriverExtender.GetElementByCssSelector(driverWait, ".NotificationPOPUP strong", false);
                // The title element has to exist before its text is compared.
                FrameworkUnitTestAssertion.AssertNotNull(notificationTitleElem, "Fail : Notification title not found on notification box.");

                string expectedMessage = "SimpleStartToEndSyncFlow";
                string actualMessage = notificationTitleElem.Text;
                // The title only needs to contain "SimpleStartToEndSyncFlow".
                FrameworkUnitTestAssertion.Assert((!String.IsNullOrEmpty(actualMessage) && actualMessage.Contains(expectedMessage)), String.Format("Fail : Notification title does not matched. Expected title is '{0}' and actual is '{1}'.", expectedMessage, actualMessage));

                // Logged message of the Flow Started Dialog element.
                IWebElement flowStartedDialogElement = WebDriverExtender.GetElementByCssSelector(driverWait, ".NotificationPOPUP p span", false);
                string expectedText = "Flow Started";
                string actualText = flowStartedDialogElement.Text;
                // Exact match: the notification here carries the start message, not the completion
                // text that the other notification tests expect.
                FrameworkUnitTestAssertion.Assert((!String.IsNullOrEmpty(actualText) && actualText.Equals(expectedText)), String.Format("Fail : Flow started ui message does not matched. Expected is '{0}' and actual is '{1}'.", expectedText, actualText));

                // Find dialog with text element.
                IWebElement messageDialogElem = WebDriverExtender.GetElementByCssSelector(driverWait, ".ui-dialog", false);
                // Here a dialog is required, the reverse of the absence checks in the asynchronous
                // and silent tests.
                FrameworkUnitTestAssertion.AssertNotNull(messageDialogElem, "Fail : Dialog with message not found after running the flow.");

                // Find message inside the dialog.
                IWebElement dialogMessageElem = WebDriverExtender.GetElementByCssSelector(driverWait, ".messageDialog .dialog-message", false);
                // The text is read from the dialog-message element within a messageDialog, not
                // from the dialog root.
                FrameworkUnitTestAssertion.AssertNotNull(dialogMessageElem, "Fail : Message in dialog not present.");

                // The concatenation gives "SimpleStartToEndSyncFlow - Flow Ended", the exact text
                // the dialog must show.
                string expectedDialogText = "SimpleStartToEndSyncFlow" + " - Flow Ended";
                string actualDialogText = dialogMessageElem.Text;
                // Equals makes spacing and case significant; "SimpleStartToEndSyncFlow-Flow Ended"
                // would fail.
                FrameworkUnitTestAssertion.Assert((!String.IsNullOrEmpty(actualDialogText) && actualDialogText.Equals(expectedDialogText)), String.Format("Fail :  Flow ended ui message does not matched. Expected message is '{0}' and actual is '{1}'.", expectedDialogText, actualDialogText));
            });
        }

        /// <summary>
        /// The flow-ended "None" behavior. No visible notification may appear after the run.
        /// </summary>
        [Test]
        public void FlowEndedUiNoneBehavior()
        {
            WebTestRunner.RunTest((driver) =>
            {
                // Run the flow and go to run flow behavior page.
                GoToRunFlowBehaviorFlow(driver, "FlowEndedNoneUiBehaviorFlow");

                // The wait is created only after the flow is started, and it is kept short because
                // the expected result is absence.
                WebDriverWait driverWait = new WebDriverWait(driver, TimeSpan.FromSeconds(5));
                
                // Notification box element.
                IWebElement notificationElem = WebDriverExtender.GetElementById(driverWait, "NotificationBox:visible", false);
                // Only a visible notification box fails this check; a hidden one in the page is
                // accepted.
                FrameworkUnitTestAssertion.AssertIsNull(notificationElem, "Fail: Notification box is visible after running the flow, even 'Flow Ended Ui Behavior' set to 'None'.");
            });
        }

        /// <summary>
        /// Function uses to run flow using sample run flow page and after flow execution completes, go to run flow behavior page.
        /// </summary>
        /// <param name="driver">Driver instance</param>
        /// <param name="flowName">Flow to be executed</param>
        /// <returns>Homepage</returns>
        private HomePage GoToRunFlowBehaviorFlow(RemoteWebDriver driver, string flowName)
        {
            // Every caller goes through this fixed run-flow page identifier and varies only the
            // flow name; the HomePage returned by RunFlow is passed straight back.
            return WebElementHelper.RunFlow(driver, "63bf3007-3c61-11e6-ae7b-902b34b80ee3", flowName);
        }
    }
}
