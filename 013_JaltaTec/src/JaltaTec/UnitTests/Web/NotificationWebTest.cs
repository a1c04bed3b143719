/*
 * Browser tests for the portal's notification box, run through WebTestRunner. Most tests begin
 * with RunSendNotificationFlow, which opens a fixed home page in List view, filters it to the Send
 * Notification flow and runs it. It then dismisses the flow's message dialog, opens the
 * notification box if it is hidden and returns the HomePage. Each test works one control of the
 * box and checks what is visible through jQuery-style selectors, and a finally block resets the
 * list filter that the search left behind. The timeout test lowers the portal's notification
 * timeout and later writes back the value captured once in Init.
 */
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.Portal;
using TorveNor.Utilities.FrameworkUnitTests;
using JaltaTec.UnitTests.Web.Extenders;
using JaltaTec.UnitTests.Web.PageModels;
using NUnit.Framework;
using OpenQA.Selenium;
using OpenQA.Selenium.Remote;
using OpenQA.Selenium.Support.Extensions;
using OpenQA.Selenium.Support.UI;
using System;
using System.Threading;

namespace JaltaTec.UnitTests.Web
{
    [TestFixture]
    public class NotificationWebTest : BaseUnitTest
    {
        /// <summary>
        /// The portal notification timeout as read before any test runs.
        /// NotificationRemovalAfterTimeIntervalTest saves it back after replacing it with 5
        /// seconds, so later tests see the original setting.
        /// </summary>
        TimeSpan notificationItemTimeout;

        [OneTimeSetUp]
        public override void Init()
        {
            // The base setup runs first. The timeout is then captured once for the whole fixture,
            // since OneTimeSetUp runs before the first test rather than before each one.
            base.Init();
            notificationItemTimeout = PortalSettingsService.GetInternalPortalSettings().NotificationItemsTimeout;
        }
        [Test]
        public void NotificationIconTest()
        {
            WebTestRunner.RunTest((driver) =>
            {
                // Waits of 60 seconds are used for elements the test expects to find. The 5-second
                // waits further down are used where an element is expected to be gone, which keeps
                // those checks short.
                var waitableDriver = new WebDriverWait(driver, TimeSpan.FromSeconds(60));
                // Declared outside the try so the finally block can reach it. It stays null when
                // RunSendNotificationFlow fails before returning, which the null-conditional call
                // in finally allows for.
                HomePage homePage = null;
                try
                {
                    homePage = RunSendNotificationFlow(waitableDriver, driver);
                    var notificationPopupElement = waitableDriver.GetElementByCssSelector(".NotificationPOPUP");
                    FrameworkUnitTestAssertion.AssertNotNull(notificationPopupElement, "Fail: Unable to find notification inside notification box after running 'Send Notification' flow.");

                    // Counts the visible close-all links inside the box by script. The link is
                    // clicked only when the count is above zero, and either way the box must be
                    // hidden afterwards.
                    int notificationBoxVisbleCount = Convert.ToInt32(driver.ExecuteScript("return $('#NotificationBox a.closeall:visible').length"));
                    IWebElement notificationBoxIconElement;
                    if (notificationBoxVisbleCount > 0)
                    {
                        notificationBoxIconElement = waitableDriver.GetElementById("NotificationBox a.closeall");
                        FrameworkUnitTestAssertion.AssertNotNull(notificationBoxIconElement, "Fail: Unable to find notification icon on header of notification box.");
                        notificationBoxIconElement.Click();
                    }

                    var quickWaitableDriver = new WebDriverWait(driver, TimeSpan.FromSeconds(5));
                    // The box must not be found as visible within 5 seconds. The next steps reopen
                    // it from the page header and expect it to be visible again.
                    var notificationBoxElement = quickWaitableDriver.GetElementById("NotificationBox:visible");
                    FrameworkUnitTestAssertion.AssertIsNull(notificationBoxElement, "Fail: Notification box is still visible after clicking on notification icon on header of notication box.");

                    notificationBoxIconElement = waitableDriver.GetElementByCssSelector(".dp-portal-header__icon-notification");
                    FrameworkUnitTestAssertion.AssertNotNull(notificationBoxIconElement, "Fail: Unable to find notification icon on page header.");
                    notificationBoxIconElement.Click();
                    notificationBoxElement = waitableDriver.GetElementById("NotificationBox:visible");
                    FrameworkUnitTestAssertion.AssertNotNull(notificationBoxElement, "Fail: Unable to find notification box after clicking on notification icon on page header.");
                }
                finally
                {
                    // Clears the Send Notification search applied in RunSendNotificationFlow, so
                    // the list is not left filtered for later tests.
                    homePage?.ListPageGridView.OpenFilter().Reset();
                }
            }, null, false);
        }

        [Test]
        public void CloseAllLinkTest()
        {
            WebTestRunner.RunTest((driver) =>
            {
                var waitableDriver = new WebDriverWait(driver, TimeSpan.FromSeconds(60));
                HomePage homePage = null;
                try
                {
                    homePage = RunSendNotificationFlow(waitableDriver, driver);
                    // Clicking the visible close-all link must remove every notification item and
                    // hide the box. Both absence checks use the 5-second wait.
                    var closeAllElement = waitableDriver.GetElementByCssSelector(".closeall:visible");
                    FrameworkUnitTestAssertion.AssertNotNull(closeAllElement, "Fail: Unable to find close link on notification box.");
                    closeAllElement.Click();

                    var quickWaitableDriver = new WebDriverWait(driver, TimeSpan.FromSeconds(5));
                    var notificationPOPUPElement = quickWaitableDriver.GetElementByCssSelector("li.NotificationPOPUP");
                    FrameworkUnitTestAssertion.AssertIsNull(notificationPOPUPElement, "Fail: Notification message is still present after clicking on close link.");
                    var notificationBoxElement = quickWaitableDriver.GetElementByCssSelector("#NotificationBox:visible");
                    FrameworkUnitTestAssertion.AssertIsNull(notificationBoxElement, "Fail: Notification box is still visible after clicking on close all link.");
                }
                finally
                {
                    homePage?.ListPageGridView.OpenFilter().Reset();
                }
            }, null, false);
        }

        [Test]
        public void CrossButtonTest()
        {
            WebTestRunner.RunTest((driver) =>
            {
                var waitableDriver = new WebDriverWait(driver, TimeSpan.FromSeconds(60));
                HomePage homePage = null;
                try
                {
                    homePage = RunSendNotificationFlow(waitableDriver, driver);

                    // Counts the visible cross buttons before and after clicking the first one.
                    // The check only needs the count to drop: 3 before and 2 after passes, 3
                    // before and 3 after fails. It does not require exactly one fewer.
                    int notificationCorssVisbleCount = Convert.ToInt32(driver.ExecuteScript("return $('.SPB-Close:visible').length"));
                    IWebElement crossIcon = waitableDriver.GetElementByCssSelector(".SPB-Close:visible");
                    FrameworkUnitTestAssertion.AssertNotNull(crossIcon, "Fail: Unable to find cross button on notification.");
                    crossIcon.Click();
                    int notificationCorssVisbleCountAfterClick = Convert.ToInt32(driver.ExecuteScript("return $('.SPB-Close:visible').length"));
                    bool isNotificationRemoved = notificationCorssVisbleCount > notificationCorssVisbleCountAfterClick;
                    FrameworkUnitTestAssertion.Assert(isNotificationRemoved, "Fail: Notification is not removed after clicking on first cross button.");
                    homePage.TopBar.Header.ClickOnNotificationIcon();
                }
                finally
                {
                    homePage?.ListPageGridView.OpenFilter().Reset();
                }
            }, null, false);
        }

        [Test]
        public void DontShowButtonTest()
        {
            WebTestRunner.RunTest((driver) =>
            {
                var waitableDriver = new WebDriverWait(driver, TimeSpan.FromSeconds(60));
                HomePage homePage = null;
                try
                {
                    homePage = RunSendNotificationFlow(waitableDriver, driver);
                    // The switch label drives this test. It must first read "Don't Show"; after it
                    // is clicked and the Current Session menu entry is opened, running the flow
                    // again must not show the box. When the box is reopened from the header, the
                    // same switch must read "Auto Show", and it is clicked before the test ends.
                    var dontShowButton = waitableDriver.GetElementById("NotificationSwitch");
                    FrameworkUnitTestAssertion.AssertNotNull(dontShowButton, "Fail: Unable to find don't show button.");
                    string dontShowButtonText = dontShowButton.Text;
                    FrameworkUnitTestAssertion.Assert(dontShowButtonText == "Don't Show", string.Format("Fail: Don't Show text did not match. Expected Text : 'Don't Show' and Getting : {0}", dontShowButtonText));
                    dontShowButton.Click();
                    var currentSessionLink = waitableDriver.GetElementByCssSelector(".menu-holder-base a:contains('Current Session')");
                    FrameworkUnitTestAssertion.AssertNotNull(currentSessionLink, "Fail: Unable to find current session link after click on dont show button.");
                    // The link found above only proves the menu entry exists. The click itself is
                    // sent by script to the span inside it.
                    driver.ExecuteScript("$(\".menu-holder-base a:contains('Current Session') span\").click()");
                    var quickWaitableDriver = new WebDriverWait(driver, TimeSpan.FromSeconds(5));
                    var notificationBoxElement = quickWaitableDriver.GetElementByCssSelector("#NotificationBox:visible");
                    FrameworkUnitTestAssertion.AssertIsNull(notificationBoxElement, "Fail: Notification box is still visible after clicking on current session.");
                    // The list is still filtered to Send Notification from the first run, so the
                    // row is found without a new search.
                    FrameworkUnitTestAssertion.Assert(homePage.ListPageGridView.IsRowPresent("Send Notification", 10), "Fail: 'Send Notification' flow is not present the folder.");
                    homePage.ListPageGridView.ExecuteActionForRow("Send Notification", "Run Flow");
                    homePage.WaitUntilSpinnerGone();
                    // With Don't Show in force, the notification from this second run must not
                    // open the box.
                    notificationBoxElement = quickWaitableDriver.GetElementByCssSelector("#NotificationBox:visible");
                    FrameworkUnitTestAssertion.AssertIsNull(notificationBoxElement, "Fail: Notification box is visible after sending notification while don't show option is set for current session.");
                    var notificationBoxIconElement = waitableDriver.GetElementByCssSelector(".dp-portal-header__icon-notification");
                    FrameworkUnitTestAssertion.AssertNotNull(notificationBoxIconElement, "Fail: Unable to find notification icon on page header.");
                    notificationBoxIconElement.Click();
                    var autoShowButton = waitableDriver.GetElementById("NotificationSwitch");
                    FrameworkUnitTestAssertion.AssertNotNull(autoShowButton, "Fail: Unable to find auto show button.");
                    string autoShowButtonText = autoShowButton.Text;
                    FrameworkUnitTestAssertion.Assert(autoShowButtonText == "Auto Show", string.Format("Fail: Auto Show text did not match. Expected Text : 'Auto Show' and Getting : {0}", autoShowButtonText));
                    autoShowButton.Click();
                    homePage.TopBar.Header.ClickOnNotificationIcon();
                }
                finally
                {
                    homePage?.ListPageGridView.OpenFilter().Reset();
                }
            }, null, false);
        }

        [Test]
        public void MultipleAssignmentNotificationTest()
        {
            WebTestRunner.RunTest((driver) =>
            {
                var waitableDriver = new WebDriverWait(driver, TimeSpan.FromSeconds(60));
                // Uses the same page id and List view as RunSendNotificationFlow but applies no
                // search, so this test has no finally block to reset a filter.
                var homePage = new HomePage(driver, "99f95bbf-3ffe-11e4-bee4-902b3460db21", "List");
                homePage.WaitForPortalSpinner();
                // The first run from the list view includes answering Yes and closing the form.
                // The form's component must then have no visible instances.
                RunAssignWithPersistentFolderFlow(waitableDriver, driver, homePage);
                WebElementHelper.CheckLengthOfTheElement(waitableDriver, "[data-component-id='8e6f5c1e-c640-4686-adc9-2545d34f9de7']:visible", 0, "Form not closed after clicking on button");
                // Moves to the Folder View page and waits on the .loading element before the
                // notification count is taken.
                WebElementHelper.ClickOnPage(driver, "Folder View");
                WebElementHelper.CheckVisibility(waitableDriver, ".loading");
                WebElementHelper.CheckNotification(waitableDriver, driver);
                // Baseline count of notification items. ExecuteScript returns an object, which is
                // converted to int only in the final assertion.
                object notificationListLength = driver.ExecuteScript("return $('#NotificationBox').find('.NotificationPOPUP').length");
                FrameworkUnitTestAssertion.Assert(homePage.FolderPageGridView.IsRowPresent("AssignWithPersistentFolder", 10), "Fail: 'AssignWithPersistentFolder' flow is not present the folder.");
                homePage.FolderPageGridView.ExecuteActionForRow("AssignWithPersistentFolder", "Run Flow");
                homePage.FolderPageGridView.WaitUntilSpinnerGone();
                // Counted right after the second run's spinner is gone, before its dialog is
                // answered. It must be greater than the baseline, for example 1 before and 2
                // after.
                object notificationListLengthAfterRunningFlow = driver.ExecuteScript("return $('#NotificationBox').find('.NotificationPOPUP').length");
                WebElementHelper.CheckNotification(waitableDriver, driver);
                // Repeats the Yes, form and close steps of RunAssignWithPersistentFolderFlow
                // inline, because this run was started from FolderPageGridView rather than
                // ListPageGridView.
                var yesButtonElement = waitableDriver.GetElementByCssSelector(".message-dialog #btnYesDialog");
                FrameworkUnitTestAssertion.AssertNotNull(yesButtonElement, "Fail : Yes button not found on opened dialog after running assignemnt flow.");
                yesButtonElement.Click();
                WebElementHelper.AssertIfElementIsPresent(driver, "[data-component-id='8e6f5c1e-c640-4686-adc9-2545d34f9de7']:visible", "Form is not displayed after clicking on Yes button from message dialog", 60, true);
                var closeButton = waitableDriver.GetElementByCssSelector("#d62c4546-1e21-4737-870a-b63bf960dd61 button:visible");
                FrameworkUnitTestAssertion.AssertNotNull(closeButton, "Fail : Close button not found on opened form after running assignemnt flow and clicking on yes button.");
                closeButton.Click();
                WebElementHelper.CheckLengthOfTheElement(waitableDriver, "[data-component-id='8e6f5c1e-c640-4686-adc9-2545d34f9de7']:visible", 0, "Form not closed after clicking on button");
                // The count comparison is made only after the form is closed, so the page is left
                // without the form even when this assertion fails.
                FrameworkUnitTestAssertion.Assert(Convert.ToInt32(notificationListLengthAfterRunningFlow) > Convert.ToInt32(notificationListLength), string.Format("Fail : No new notification is added. Notification List : {0} and Notification list After running flow twice : {1}", notificationListLength, notificationListLengthAfterRunningFlow));
            }, null, false);
        }

        [Test]
        public void NotificationRemovalAfterTimeIntervalTest()
        {
            // Shortens the notification timeout to 5 seconds before the browser session starts.
            // The finally block inside the test body writes the original value back.
            SavePortalSettingsForNotification(TimeSpan.FromSeconds(5));
            HomePage homePage = null;
            WebTestRunner.RunTest((driver) =>
            {
                try
                {
                    var waitableDriver = new WebDriverWait(driver, TimeSpan.FromSeconds(60));
                    homePage = RunSendNotificationFlow(waitableDriver, driver);
                    // Closing all first clears the items from the first run, so the item looked up
                    // after the second run comes from that run.
                    var closeAllElement = waitableDriver.GetElementByCssSelector(".closeall:visible");
                    FrameworkUnitTestAssertion.AssertNotNull(closeAllElement, "Fail: Unable to find close link on notification box.");
                    closeAllElement.Click();

                    FrameworkUnitTestAssertion.Assert(homePage.ListPageGridView.IsRowPresent("Send Notification", 10), "Fail: 'Send Notification' flow is not present the folder.");
                    homePage.ListPageGridView.ExecuteActionForRow("Send Notification", "Run Flow");
                    homePage.WaitUntilSpinnerGone();
                    WebElementHelper.CloseSyncFlowMessageDialog(waitableDriver);
                    var notificationPOPUPElement = waitableDriver.GetElementByCssSelector("li.NotificationPOPUP");
                    FrameworkUnitTestAssertion.AssertNotNull(notificationPOPUPElement, "Fail: Notification message is not present after running the flow.");
                    // Waits out the 5-second timeout set at the start; after that, the item must
                    // have been removed.
                    Thread.Sleep(TimeSpan.FromSeconds(5));
                    notificationPOPUPElement = waitableDriver.GetElementByCssSelector("li.NotificationPOPUP");
                    FrameworkUnitTestAssertion.AssertIsNull(notificationPOPUPElement, "Fail: Notification message is still present after 5 seconds timeout.");
                }
                finally
                {
                    homePage?.ListPageGridView.OpenFilter().Reset();
                    // Restores the value captured in Init, after the filter reset.
                    SavePortalSettingsForNotification(notificationItemTimeout);
                }
            }, null, false);
        }

        /// <summary>
        /// Shared setup for most tests. It fails the test if the Send Notification row is not
        /// present after the search. The one-second pause gives the box time to appear before its
        /// visibility is counted. If the box is still hidden, the header icon is clicked through
        /// WebElementHelper.ExecuteClickEvent, so callers can work with an open box. The returned
        /// HomePage carries the filter that callers reset.
        /// </summary>
        private HomePage RunSendNotificationFlow(WebDriverWait waitableDriver, RemoteWebDriver driver)
        {
            var homePage = new HomePage(driver, "99f95bbf-3ffe-11e4-bee4-902b3460db21", "List");
            homePage.WaitForPortalSpinner();
            homePage.ListPageGridView.OpenFilter().Search("Send Notification");
            FrameworkUnitTestAssertion.Assert(homePage.ListPageGridView.IsRowPresent("Send Notification", 10), "Fail: 'Send Notification' flow is not present the folder.");
            homePage.ListPageGridView.ExecuteActionForRow("Send Notification", "Run Flow");
            homePage.WaitUntilSpinnerGone();
            WebElementHelper.CloseSyncFlowMessageDialog(waitableDriver);
            Thread.Sleep((TimeSpan.FromSeconds(1)));
            int notificationBoxVisbleCount = Convert.ToInt32(driver.ExecuteScript("return $('#NotificationBox:visible').length"));
            if (notificationBoxVisbleCount <= 0)
            {
                var notificationBoxIconElement = waitableDriver.GetElementById("notifications_icon");
                FrameworkUnitTestAssertion.AssertNotNull(notificationBoxIconElement, "Fail: Unable to find notification icon on page header.");
                WebElementHelper.ExecuteClickEvent(notificationBoxIconElement, driver);
            }
            return homePage;
        }

        /// <summary>
        /// Runs the assignment flow from the list view and waits for the Assigned Form dialog,
        /// whose element is discarded. It then checks the notification, answers Yes, requires the
        /// form to be visible with a limit of 60 and clicks its close button. Checking that the
        /// form actually closed is left to the caller.
        /// </summary>
        private void RunAssignWithPersistentFolderFlow(WebDriverWait waitableDriver, RemoteWebDriver driver, HomePage homePage)
        {
            FrameworkUnitTestAssertion.Assert(homePage.ListPageGridView.IsRowPresent("AssignWithPersistentFolder", 10), "Fail: 'AssignWithPersistentFolder' flow is not present the folder.");
            homePage.ListPageGridView.ExecuteActionForRow("AssignWithPersistentFolder", "Run Flow");
            homePage.WaitUntilSpinnerGone();
            var _ = WebElementHelper.GetDialogByTitle(waitableDriver, "Assigned Form", true);
            WebElementHelper.CheckNotification(waitableDriver, driver);
            var yesButtonElement = waitableDriver.GetElementByCssSelector(".message-dialog #btnYesDialog");
            FrameworkUnitTestAssertion.AssertNotNull(yesButtonElement, "Fail : Yes button not found on opened dialog after running assignemnt flow.");
            yesButtonElement.Click();
            WebElementHelper.AssertIfElementIsPresent(driver, "[data-component-id='8e6f5c1e-c640-4686-adc9-2545d34f9de7']:visible", "Form is not displayed after clicking on Yes button from message dialog", 60, true);
            var closeButton = waitableDriver.GetElementByCssSelector("#d62c4546-1e21-4737-870a-b63bf960dd61 button:visible");
            FrameworkUnitTestAssertion.AssertNotNull(closeButton, "Fail : Close button not found on opened form after running assignemnt flow and clicking on yes button.");
            closeButton.Click();
        }

        /// <summary>
        /// Sets the timeout on the settings object returned by PortalSettingsService, then calls
        /// ModuleSettingsAccessor&lt;PortalSettings&gt;.SaveSettings to store it. Used both to
        /// shorten the timeout and to restore it.
        /// </summary>
        private void SavePortalSettingsForNotification(TimeSpan value)
        {
            var portalSettings = PortalSettingsService.GetInternalPortalSettings();
            portalSettings.NotificationItemsTimeout = value;
            ModuleSettingsAccessor<PortalSettings>.SaveSettings();
        }
    }
}
