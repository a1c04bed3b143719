/*
 * Helpers for the assignment flow in web tests. CloseAssignmentDialog checks that exactly one
 * message dialog is showing with the expected text, closes the notification pop-up and answers the
 * dialog with its 'No' button. GetAssignmentDialogMessage builds the text that this check compares
 * against.
 */
using TorveNor.Utilities.FrameworkUnitTests;
using OpenQA.Selenium.Remote;
using OpenQA.Selenium.Support.UI;
using JaltaTec.UnitTests.Web.Extenders;

namespace JaltaTec.UnitTests.Web.Utilities
{
    public class AssigneeUtilities
    {
        public static void CloseAssignmentDialog(WebDriverWait waitableDriver, RemoteWebDriver driver, string expectedMessageText)
        {
            // Needs exactly one .message-dialog element; any other count fails the test before the
            // text is read.
            WebElementHelper.CheckLengthOfTheElement(waitableDriver, ".message-dialog", 1, "Unable to find message dialog");
            var msgDlgText = waitableDriver.GetElementByCssSelector(".message-dialog .dialog-message:visible", false);
            FrameworkUnitTestAssertion.Assert(msgDlgText.Text.Equals(expectedMessageText), "Fail : Text on message dialog does not match after running assignment flow. Expected text : " + expectedMessageText + " but getting " + msgDlgText.Text + ".");
            WebTestsHelper.CloseNotificationPopUp(waitableDriver);
            WebElementHelper.FindElementAndClickOnIt(waitableDriver, driver, ".message-dialog #btnNoDialog", "Unable to find 'No' button on the message dialog");
        }

        public static string GetAssignmentDialogMessage(string formName)
        {
            // Must match the dialog text character for character, because CloseAssignmentDialog
            // compares with Equals; for form "Leave" the text is "Form 'Leave' has been assigned
            // to you. Do you want to fill it in now?".
            return "Form '" + formName + "' has been assigned to you. Do you want to fill it in now?";
        }
    }
}
