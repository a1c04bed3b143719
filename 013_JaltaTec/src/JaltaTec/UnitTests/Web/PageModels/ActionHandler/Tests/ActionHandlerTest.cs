/*
 * End-to-end browser tests that drive each kind of action handler dialog on one portal page
 * through a round trip: open the action, enter a value, confirm or cancel, reopen the same action
 * and check what the dialog shows. Every test runs inside WebTestRunner.RunTest, builds a HomePage
 * for the same folder and page name, and opens actions only through the private ClickOnAction
 * helper, which goes through the secondary action bar and its context menu. After each close, a
 * new handler page model is built for the reopened dialog instead of reusing the old one. The
 * values the dialogs show are expected to survive between openings, so the steps in each test must
 * run in order. Several tests finish by leaving the stored value in the state that their own first
 * check expects on the next run.
 */
using System;
using System.Linq.Expressions;
using JaltaTec.UnitTests.Tests.Utilities;
using JaltaTec.UnitTests.Web.PageModels.ActionHandler.Controls;
using JaltaTec.UnitTests.Web.PageModels.ActionHandler.Controls.StringAction;
using JaltaTec.UnitTests.Web.PageModels.Common.Action;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium;
using OpenQA.Selenium.Internal;
using OpenQA.Selenium.Remote;

namespace JaltaTec.UnitTests.Web.PageModels.ActionHandler.Tests
{
    /// <summary>
    /// NUnit fixture deriving from BaseActionHandlerTest, which is where ACTION_HANDLER_FOLDER_ID
    /// comes from, since this class does not declare it. Every test here opens the same folder and
    /// page, so they all read and write the same stored action values.
    /// </summary>
    [TestFixture]
    public class ActionHandlerTest : BaseActionHandlerTest
    {
        /// <summary>
        /// Page name passed with the folder id to every HomePage. Changing it moves all tests to
        /// another page at once, and that page must offer every action name used below.
        /// </summary>
        private const string PageName = "Folder View";

        /// <summary>
        /// Round-trips a boolean action: it saves true and checks that the reopened dialog shows
        /// true, then saves false and checks for false. Both values are written in turn, so the
        /// check does not depend on what the stored value was before the run. The test leaves the
        /// value at false.
        /// </summary>
        [Test]
        public void BooleanActionHandlerTest()
        {
            // RunTest hands the lambda a RemoteWebDriver, which is passed to both HomePage and
            // ClickOnAction.
            WebTestRunner.RunTest((driver) => {
                HomePage homePage = new HomePage(driver, ACTION_HANDLER_FOLDER_ID, PageName);
                // Waits up to five seconds for the portal spinner before the first click, so the
                // action bar is ready when ClickOnAction looks for it.
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));

                ClickOnAction(driver, homePage, "Test Bool Action");

                // The handler page model is built only after ClickOnAction has opened the dialog;
                // the string is the dialog title the model looks for.
                var boolActionHandler = new BooleanActionHandler(homePage, "Test Bool Action");
                boolActionHandler.Value = true;

                boolActionHandler.ClickOnOkButton();
                // OK is expected to close the dialog. Later steps reopen the action, which would
                // not work while this dialog is still on screen.
                FrameworkUnitTestAssertion.Assert(boolActionHandler.IsDialogClosed(),
                    "Fail: Bool action handler dialog does not get closed after clicked on the ok button.");

                // Waits for the page to settle after saving before the action bar is clicked
                // again.
                homePage.WaitUntilSpinnerGone();
                ClickOnAction(driver, homePage, "Test Bool Action");

                // A fresh page model is needed because the earlier dialog was closed, and this one
                // belongs to the newly opened instance.
                boolActionHandler = new BooleanActionHandler(homePage, "Test Bool Action");
                FrameworkUnitTestAssertion.Assert(boolActionHandler.Value,
                    $"Fail: Boolean action handle value does not matched, Expected value: 'True', but Actual value: '{boolActionHandler.Value}'.");

                // Writes the opposite value so that the false case is also saved and read back,
                // not only the true case.
                boolActionHandler.Value = false;
                boolActionHandler.ClickOnOkButton();
                FrameworkUnitTestAssertion.Assert(boolActionHandler.IsDialogClosed(),
                    "Fail: Bool action handler dialog does not get closed after clicked on the ok button.");

                homePage.WaitUntilSpinnerGone();
                ClickOnAction(driver, homePage, "Test Bool Action");

                boolActionHandler = new BooleanActionHandler(homePage, "Test Bool Action");
                // Negated check: the reopened dialog must show false, confirming that the second
                // save replaced the first.
                FrameworkUnitTestAssertion.Assert(!boolActionHandler.Value,
                    $"Fail: Boolean action handle value does not matched, Expected value: 'False', but Actual value: '{boolActionHandler.Value}'.");
            });
        }

        /// <summary>
        /// Exercises the short text variant in four phases: save a value, confirm it comes back,
        /// type a different value and cancel, confirm the first value is still shown, then save an
        /// empty string and confirm the dialog comes back empty. The test leaves the stored text
        /// empty.
        /// </summary>
        [Test]
        public void StringShortTextActionType()
        {
            WebTestRunner.RunTest((driver) =>
            {
                HomePage homePage = new HomePage(driver, ACTION_HANDLER_FOLDER_ID, PageName);
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));

                ClickOnAction(driver, homePage, "Test String Action - ShortTextType");

                // GetTextType selects which input control the page model drives; it must match the
                // control the action really shows, or the Text reads and writes below fail.
                var stringActionHandler = new StringActionHandler(homePage, GetTextType.ShortText, "String Action Handler");
                stringActionHandler.Text = "Orbitra";
                stringActionHandler.ClickOnOkButton();
                FrameworkUnitTestAssertion.Assert(stringActionHandler.IsDialogClosed(),
                    "Fail: String short text type action handler dialog does not get closed after clicked on the ok button.");

                homePage.WaitUntilSpinnerGone();
                ClickOnAction(driver, homePage, "Test String Action - ShortTextType");

                stringActionHandler = new StringActionHandler(homePage, GetTextType.ShortText, "String Action Handler");
                // Exact string comparison, so any trimming or added characters in the reopened
                // field fail the check.
                FrameworkUnitTestAssertion.Assert(stringActionHandler.Text == "Orbitra",
                    "Fail: String action handler value does not matched, Expected value: 'Orbitra', but actual value: '" +
                    stringActionHandler.Text + "'.");

                // The value typed here must not be saved, because the dialog is closed with
                // Cancel.
                stringActionHandler.Text = "Jarrow";
                stringActionHandler.ClickOnCancel();
                FrameworkUnitTestAssertion.Assert(stringActionHandler.IsDialogClosed(),
                    "Fail: String short text type action handler dialog does not get closed after clicked on the cancel button.");

                homePage.WaitUntilSpinnerGone();
                ClickOnAction(driver, homePage, "Test String Action - ShortTextType");

                stringActionHandler = new StringActionHandler(homePage, GetTextType.ShortText, "String Action Handler");
                // Still expects the value saved by OK in the first phase, which proves Cancel
                // threw away the typed replacement.
                FrameworkUnitTestAssertion.Assert(stringActionHandler.Text == "Orbitra",
                    "Fail: String action handler value does not matched, Expected value: 'Orbitra', but actual value: '" +
                    stringActionHandler.Text + "'.");

                // Saving an empty string checks that clearing the field is accepted for this text
                // type, unlike the required variant further down.
                stringActionHandler.Text = string.Empty;
                stringActionHandler.ClickOnOkButton();
                FrameworkUnitTestAssertion.Assert(stringActionHandler.IsDialogClosed(),
                    "Fail: String short text type action handler dialog does not get closed after clicked on the ok button.");

                homePage.WaitUntilSpinnerGone();
                ClickOnAction(driver, homePage, "Test String Action - ShortTextType");

                stringActionHandler = new StringActionHandler(homePage, GetTextType.ShortText, "String Action Handler");
                // Compares with string.Empty directly, so a field holding only whitespace or line
                // breaks would fail here.
                FrameworkUnitTestAssertion.Assert(stringActionHandler.Text == string.Empty,
                    "Fail: String action handler value does not matched, Expected value: empty, but actual value: '" +
                    stringActionHandler.Text + "'.");
            });
        }

        /// <summary>
        /// Same four-phase round trip as the short text test, run against the long text control
        /// with a longer value that contains spaces and a hyphen.
        /// </summary>
        [Test]
        public void StringLongTextActionType()
        {
            WebTestRunner.RunTest((driver) => {
                HomePage homePage = new HomePage(driver, ACTION_HANDLER_FOLDER_ID, PageName);
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));

                ClickOnAction(driver, homePage, "Test String Action - LongTextType");

                var stringActionHandler = new StringActionHandler(homePage, GetTextType.LongText, "String Action Handler");
                // Kept in a local so the save and both read-back checks compare against one
                // string.
                string value = "Orbitra - Integrated Workflow and Rule Platform";
                stringActionHandler.Text = value;
                stringActionHandler.ClickOnOkButton();
                FrameworkUnitTestAssertion.Assert(stringActionHandler.IsDialogClosed(),
                    "Fail: String long text type action handler dialog does not get closed after clicked on the ok button.");

                homePage.WaitUntilSpinnerGone();
                ClickOnAction(driver, homePage, "Test String Action - LongTextType");

                stringActionHandler = new StringActionHandler(homePage, GetTextType.LongText, "String Action Handler");
                FrameworkUnitTestAssertion.Assert(stringActionHandler.Text == value,
                    "Fail: String action handler value does not matched, Expected value: '" + value + "', but actual value: '" +
                    stringActionHandler.Text + "'.");

                // Replacement text typed only to be discarded by Cancel; the next reopen must
                // still show the saved value.
                stringActionHandler.Text = "Jarrow is a music director";
                stringActionHandler.ClickOnCancel();
                FrameworkUnitTestAssertion.Assert(stringActionHandler.IsDialogClosed(),
                    "Fail: String long text type action handler dialog does not get closed after clicked on the cancel button.");

                homePage.WaitUntilSpinnerGone();
                ClickOnAction(driver, homePage, "Test String Action - LongTextType");

                stringActionHandler = new StringActionHandler(homePage, GetTextType.LongText, "String Action Handler");
                FrameworkUnitTestAssertion.Assert(stringActionHandler.Text == value,
                    "Fail: String action handler value does not matched, Expected value: '" + value + "', but actual value: '" +
                    stringActionHandler.Text + "'.");

                stringActionHandler.Text = string.Empty;
                stringActionHandler.ClickOnOkButton();
                FrameworkUnitTestAssertion.Assert(stringActionHandler.IsDialogClosed(),
                    "Fail: String long text type action handler dialog does not get closed after clicked on the ok button.");

                homePage.WaitUntilSpinnerGone();
                ClickOnAction(driver, homePage, "Test String Action - LongTextType");

                stringActionHandler = new StringActionHandler(homePage, GetTextType.LongText, "String Action Handler");
                // The empty save leaves the stored long text empty when the test ends.
                FrameworkUnitTestAssertion.Assert(stringActionHandler.Text == string.Empty,
                    "Fail: String action handler value does not matched, Expected value: empty, but actual value: '" +
                    stringActionHandler.Text + "'.");
            });
        }

        /// <summary>
        /// Same round trip for the password control. The checks read Text back from the reopened
        /// dialog and expect the exact value entered, so the page model must return the field's
        /// real value and not a masked form.
        /// </summary>
        [Test]
        public void StringPasswordActionType()
        {
            WebTestRunner.RunTest((driver) => {
                HomePage homePage = new HomePage(driver, ACTION_HANDLER_FOLDER_ID, PageName);
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));

                ClickOnAction(driver, homePage, "Test String Action - PasswordTextType");

                // Password selects the masked input; the dialog title is the same one the other
                // string tests use.
                var stringActionHandler = new StringActionHandler(homePage, GetTextType.Password, "String Action Handler");
                string value = "Orbitra";
                stringActionHandler.Text = value;
                stringActionHandler.ClickOnOkButton();
                FrameworkUnitTestAssertion.Assert(stringActionHandler.IsDialogClosed(),
                    "Fail: String password type action handler dialog does not get closed after clicked on the ok button.");

                homePage.WaitUntilSpinnerGone();
                ClickOnAction(driver, homePage, "Test String Action - PasswordTextType");

                stringActionHandler = new StringActionHandler(homePage, GetTextType.Password, "String Action Handler");
                FrameworkUnitTestAssertion.Assert(stringActionHandler.Text == value,
                    "Fail: String action handler value does not matched, Expected value: '" + value + "', but actual value: '" +
                    stringActionHandler.Text + "'.");

                stringActionHandler.Text = "Jarrow";
                stringActionHandler.ClickOnCancel();
                FrameworkUnitTestAssertion.Assert(stringActionHandler.IsDialogClosed(),
                    "Fail: String password type action handler dialog does not get closed after clicked on the cancel button.");

                homePage.WaitUntilSpinnerGone();
                ClickOnAction(driver, homePage, "Test String Action - PasswordTextType");

                stringActionHandler = new StringActionHandler(homePage, GetTextType.Password, "String Action Handler");
                FrameworkUnitTestAssertion.Assert(stringActionHandler.Text == value,
                    "Fail: String action handler value does not matched, Expected value: '" + value + "', but actual value: '" +
                    stringActionHandler.Text + "'.");

                // Clears the password and saves, to check that an empty value is accepted and
                // later shown as empty.
                stringActionHandler.Text = string.Empty;
                stringActionHandler.ClickOnOkButton();
                FrameworkUnitTestAssertion.Assert(stringActionHandler.IsDialogClosed(),
                    "Fail: String password type action handler dialog does not get closed after clicked on the ok button.");

                homePage.WaitUntilSpinnerGone();
                ClickOnAction(driver, homePage, "Test String Action - PasswordTextType");

                stringActionHandler = new StringActionHandler(homePage, GetTextType.Password, "String Action Handler");
                FrameworkUnitTestAssertion.Assert(stringActionHandler.Text == string.Empty,
                    "Fail: String action handler value does not matched, Expected value: empty, but actual value: '" +
                    stringActionHandler.Text + "'.");
            });
        }

        /// <summary>
        /// Same round trip for the HTML text control, saving markup and checking that the identical
        /// markup comes back after reopening.
        /// </summary>
        [Test]
        public void StringHtmlTextActionType()
        {
            WebTestRunner.RunTest((driver) => {
                
                HomePage homePage = new HomePage(driver, ACTION_HANDLER_FOLDER_ID, PageName);
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));


                ClickOnAction(driver, homePage, "Test String Action - HTMLTextType");

                var stringActionHandler = new StringActionHandler(homePage, GetTextType.HTMLText, "String Action Handler");
                // Markup value; the read-back at the next check must match it character for
                // character, including the tags.
                string value = "<html><body>Orbitra</body></html>";
                stringActionHandler.Text = value;
                stringActionHandler.ClickOnOkButton();
                FrameworkUnitTestAssertion.Assert(stringActionHandler.IsDialogClosed(),
                    "Fail: String html text type action handler dialog does not get closed after clicked on the ok button.");

                homePage.WaitUntilSpinnerGone();
                ClickOnAction(driver, homePage, "Test String Action - HTMLTextType");

                stringActionHandler = new StringActionHandler(homePage, GetTextType.HTMLText, "String Action Handler");
                FrameworkUnitTestAssertion.Assert(stringActionHandler.Text == value,
                    "Fail: String action handler value does not matched, Expected value: '" + value + "', but actual value: '" +
                    stringActionHandler.Text + "'.");

                // Plain replacement text typed and then dropped by Cancel, so the saved markup
                // must still be shown afterwards.
                stringActionHandler.Text = "Jarrow";
                stringActionHandler.ClickOnCancel();
                FrameworkUnitTestAssertion.Assert(stringActionHandler.IsDialogClosed(),
                    "Fail: String html text type action handler dialog does not get closed after clicked on the cancel button.");

                homePage.WaitUntilSpinnerGone();
                ClickOnAction(driver, homePage, "Test String Action - HTMLTextType");

                stringActionHandler = new StringActionHandler(homePage, GetTextType.HTMLText, "String Action Handler");
                FrameworkUnitTestAssertion.Assert(stringActionHandler.Text == value,
                    "Fail: String action handler value does not matched, Expected value: '" + value + "', but actual value: '" +
                    stringActionHandler.Text + "'.");

                stringActionHandler.Text = string.Empty;
                stringActionHandler.ClickOnOkButton();
                FrameworkUnitTestAssertion.Assert(stringActionHandler.IsDialogClosed(),
                    "Fail: String html text type action handler dialog does not get closed after clicked on the ok button.");

                homePage.WaitUntilSpinnerGone();
                ClickOnAction(driver, homePage, "Test String Action - HTMLTextType");

                stringActionHandler = new StringActionHandler(homePage, GetTextType.HTMLText, "String Action Handler");
                // Removes Environment.NewLine sequences before comparing, so a value that holds
                // only line breaks counts as empty here. The failure message still prints the raw
                // Text, line breaks included.
                string actualValue = stringActionHandler.Text.Replace(Environment.NewLine, string.Empty);
                FrameworkUnitTestAssertion.Assert(actualValue == string.Empty,
                    "Fail: String action handler value does not matched, Expected value: empty, but actual value: '" +
                    stringActionHandler.Text + "'.");
            });
        }

        /// <summary>
        /// Required text variant: the first phases match the other string tests, but saving an
        /// empty value is expected to be rejected by a validation dialog instead of closing the
        /// handler.
        /// </summary>
        [Test]
        public void StringRequiredTextActionType()
        {
            WebTestRunner.RunTest((driver) => {
                HomePage homePage = new HomePage(driver, ACTION_HANDLER_FOLDER_ID, PageName);
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));

                ClickOnAction(driver, homePage, "Test String Action - RequiredTextType");

                // RequiredText makes the page model drive the mandatory field; the test starts by
                // saving a value, so it does not depend on what an earlier run left behind.
                var stringActionHandler = new StringActionHandler(homePage, GetTextType.RequiredText, "String Action Handler");
                string value = "Orbitra";
                stringActionHandler.Text = value;
                stringActionHandler.ClickOnOkButton();
                FrameworkUnitTestAssertion.Assert(stringActionHandler.IsDialogClosed(),
                    "Fail: String required text type action handler dialog does not get closed after clicked on the ok button.");

                homePage.WaitUntilSpinnerGone();
                ClickOnAction(driver, homePage, "Test String Action - RequiredTextType");

                stringActionHandler = new StringActionHandler(homePage, GetTextType.RequiredText, "String Action Handler");
                FrameworkUnitTestAssertion.Assert(stringActionHandler.Text == value,
                    "Fail: String action handler value does not matched, Expected value: '" + value + "', but actual value: '" +
                    stringActionHandler.Text + "'.");

                stringActionHandler.Text = "Jarrow";
                stringActionHandler.ClickOnCancel();
                FrameworkUnitTestAssertion.Assert(stringActionHandler.IsDialogClosed(),
                    "Fail: String required text type action handler dialog does not get closed after clicked on the cancel button.");

                homePage.WaitUntilSpinnerGone();
                ClickOnAction(driver, homePage, "Test String Action - RequiredTextType");

                stringActionHandler = new StringActionHandler(homePage, GetTextType.RequiredText, "String Action Handler");
                FrameworkUnitTestAssertion.Assert(stringActionHandler.Text == value,
                    "Fail: String action handler value does not matched, Expected value: '" + value + "', but actual value: '" +
                    stringActionHandler.Text + "'.");

                // With an empty required field, OK must not close the handler. The validation
                // dialog opens on top of it instead, and the handler stays open for the next
                // steps.
                stringActionHandler.Text = string.Empty;
                stringActionHandler.ClickOnOkButton();
                // ValidationDialog is built against the page only after OK has been clicked, so it
                // finds the popup that was just raised.
                var requiredValidationDialog = new ValidationDialog(homePage);
                FrameworkUnitTestAssertion.Assert(requiredValidationDialog.IsDisplayed(), "Fail: Required validation dialog does not display even after clear the required textbox value and submitting it.");
                // The exact wording is compared, so any change to the message text on the page
                // breaks this check.
                FrameworkUnitTestAssertion.Assert(requiredValidationDialog.GetMessage() == "Text cannot be empty", "Fail: Validation message does not matched. Expected is 'Text cannot be empty' and actual is '" +
                        requiredValidationDialog.GetMessage() + "'.");

                // Dismissing the validation popup returns control to the handler dialog, which is
                // still open, so the same stringActionHandler instance is reused rather than
                // rebuilt.
                requiredValidationDialog.ClickYes();

                // A non-empty value now passes validation, so this OK is expected to close the
                // handler and save.
                stringActionHandler.Text = "Jarrow";
                stringActionHandler.ClickOnOkButton();
                FrameworkUnitTestAssertion.Assert(stringActionHandler.IsDialogClosed(),
                    "Fail: String required text type action handler dialog does not get closed after clicked on the ok button.");

                homePage.WaitUntilSpinnerGone();
                ClickOnAction(driver, homePage, "Test String Action - RequiredTextType");

                stringActionHandler = new StringActionHandler(homePage, GetTextType.RequiredText, "String Action Handler");
                // Confirms the value entered after the failed save was stored; the test leaves
                // this value in place.
                FrameworkUnitTestAssertion.Assert(stringActionHandler.Text == "Jarrow",
                    "Fail: String action handler value does not matched, Expected value: 'Jarrow', but actual value: '" +
                    stringActionHandler.Text + "'.");
            });
        }

        /// <summary>
        /// Checks two open-URL actions, one with an absolute target and one with a target relative
        /// to the site, by comparing the address of the window each action opens.
        /// </summary>
        [Test]
        public void OpenUrlActionHandlerTest()
        {
            WebTestRunner.RunTest((driver) => {
                HomePage homePage = new HomePage(driver, ACTION_HANDLER_FOLDER_ID, PageName);
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));

                ClickOnAction(driver, homePage, "Open Absolute Url Test");

                // The action opens its target in a new window; SwitchToNextWindow moves the driver
                // there and returns a page model for it.
                NewWindowPage newWindowPage = homePage.SwitchToNextWindow();
                string expectedActionUrl = "https://www.google.com/";
                // Equals is an exact string match, so the trailing slash and the scheme in the
                // expected URL must match what the browser reports.
                FrameworkUnitTestAssertion.Assert(newWindowPage.GetCurrentURL().Equals(expectedActionUrl),
                    "Fail: after clicking on OpenAbsoluteUrlActionButton correct website is not opened in new window : " +
                    "Expected Url as '" + expectedActionUrl + "', " + "Getting Url as '" + newWindowPage.GetCurrentURL() + "' .");

                // Closes the extra window and switches the driver back. Without SwitchBack, the
                // next ClickOnAction would look for the action bar in a window that no longer
                // exists.
                newWindowPage.Close();
                homePage.SwitchBack();

                ClickOnAction(driver, homePage, "Open Relative Url Only");

                newWindowPage = homePage.SwitchToNextWindow();
                // The relative action resolves against the site's base URL, so the expected
                // address is that base plus the fixed path and query string, compared exactly,
                // including the order of the query parameters.
                expectedActionUrl = Helpers.GetBaseUrl() + "/Primary/StudioH/?FolderId=3347c0c1-c230-11e8-b124-e0d55e9239a6&pageName=DisplayAttributeTestPage";
                FrameworkUnitTestAssertion.Assert(newWindowPage.GetCurrentURL().Equals(expectedActionUrl),
                    "Fail: after clicking on OpenRelativeUrlActionButton correct website is not opened in new window : " +
                    "Expected Url as '" + expectedActionUrl + "', " + "Getting Url as '" + newWindowPage.GetCurrentURL() + "' .");

                newWindowPage.Close();
                homePage.SwitchBack();
            });
        }

        /// <summary>
        /// Integer action round trip: typed values, OK versus Cancel, the up and down arrows, and a
        /// second action with a minimum and maximum that shows validation and blocks OK while the
        /// value is out of range.
        /// </summary>
        [Test]
        public void GetIntActionHandlerTest()
        {
            WebTestRunner.RunTest((driver) => {
                HomePage homePage = new HomePage(driver, ACTION_HANDLER_FOLDER_ID, PageName);
                // This test waits with WaitUntilSpinnerGone and no explicit timeout, unlike the
                // string and boolean tests.
                homePage.WaitUntilSpinnerGone();

                ClickOnAction(driver, homePage, "Get Int Action");

                var getIntHandler = new GetIntActionHandler(homePage, "Get Int Action");
                // Expects the stored value to start at 0. The test writes 0 back near its end, so
                // a complete run restores this starting state.
                FrameworkUnitTestAssertion.Assert(getIntHandler.Value == 0,
                    $"Fail: Default value does not matched, Expected: 0 and Actual: {getIntHandler.Value}");

                getIntHandler.Value = 200;

                getIntHandler.ClickOnOkButton();
                FrameworkUnitTestAssertion.Assert(getIntHandler.IsDialogClosed(),
                    "Fail: Get int action handler dialog does not get closed after clicked on the Ok button.");

                // Waits through the handler's own WaitUntilSpinnerGone rather than the home page's
                // before the action is reopened.
                getIntHandler.WaitUntilSpinnerGone();
                ClickOnAction(driver, homePage, "Get Int Action");

                getIntHandler = new GetIntActionHandler(homePage, "Get Int Action");
                FrameworkUnitTestAssertion.Assert(getIntHandler.Value == 200,
                    $"Fail: Value does not get saved after click on OK button. Expected: 200 and Actual: {getIntHandler.Value}");

                // Typed and then cancelled, so the reopened dialog must still show the 200 saved
                // earlier.
                getIntHandler.Value = 100;

                getIntHandler.ClickOnCancel();
                FrameworkUnitTestAssertion.Assert(getIntHandler.IsDialogClosed(),
                    "Fail: Get int action handler dialog does not get closed after clicked on the Cancel button.");

                getIntHandler.WaitUntilSpinnerGone();
                ClickOnAction(driver, homePage, "Get Int Action");

                getIntHandler = new GetIntActionHandler(homePage, "Get Int Action");
                FrameworkUnitTestAssertion.Assert(getIntHandler.Value == 200,
                    $"Fail: Value should not be saved after click on Cancel button. Expected: 200 and Actual: {getIntHandler.Value}");

                // Each arrow click changes the value by one: 200 becomes 201 here, and the next
                // click makes it 202 before OK saves it.
                getIntHandler.ClickOnUpArrow();
                FrameworkUnitTestAssertion.Assert(getIntHandler.Value == 201,
                    $"Fail: Int value does not increment after click on Up arrow button. Expected: 201 and Actual: {getIntHandler.Value}");

                getIntHandler.ClickOnUpArrow();
                getIntHandler.ClickOnOkButton();
                FrameworkUnitTestAssertion.Assert(getIntHandler.IsDialogClosed(),
                    "Fail: Get int action handler dialog does not get closed after clicked on the Ok button.");

                getIntHandler.WaitUntilSpinnerGone();
                ClickOnAction(driver, homePage, "Get Int Action");

                getIntHandler = new GetIntActionHandler(homePage, "Get Int Action");
                // Reopening shows 202, which proves that values reached with the arrows are saved
                // just like typed ones.
                FrameworkUnitTestAssertion.Assert(getIntHandler.Value == 202,
                    $"Fail: Value does not get saved when click on OK button when changing value via Up arrow. Expected: 202 and Actual: {getIntHandler.Value}");

                // Down arrow walks back: 202 becomes 201, then 200, and OK saves 200, which is
                // checked after the next reopen.
                getIntHandler.ClickOnDownArrow();
                FrameworkUnitTestAssertion.Assert(getIntHandler.Value == 201,
                    $"Fail: Value does not changing via Down arrow. Expected: 201 and Actual: {getIntHandler.Value}");

                getIntHandler.ClickOnDownArrow();
                getIntHandler.ClickOnOkButton();
                FrameworkUnitTestAssertion.Assert(getIntHandler.IsDialogClosed(),
                    "Fail: Get int action handler dialog does not get closed after clicked on the Ok button.");

                getIntHandler.WaitUntilSpinnerGone();
                ClickOnAction(driver, homePage, "Get Int Action");

                getIntHandler = new GetIntActionHandler(homePage, "Get Int Action");
                FrameworkUnitTestAssertion.Assert(getIntHandler.Value == 200,
                    $"Fail: Value does not get saved when click on OK button after changing value via Down arrow. Expected: 200 and Actual: {getIntHandler.Value}");

                // Puts the plain action back to 0 so the default check at the top holds on the
                // next run; no close check follows before the next wait.
                getIntHandler.Value = 0;
                getIntHandler.ClickOnOkButton();


                getIntHandler.WaitUntilSpinnerGone();
                // Switches to a second integer action whose range, going by the message checked
                // below, is 5 to 15.
                ClickOnAction(driver, homePage, "Get Int Action With Min And Max Value");

                getIntHandler = new GetIntActionHandler(homePage, "Get Int Action With Min And Max Value");
                // Expects 5 on opening. This test also ends by saving 5, so a complete run leaves
                // the same starting value.
                FrameworkUnitTestAssertion.Assert(getIntHandler.Value == 5,
                    $"Fail: Default value does not matched, Expected: 5 and Actual: {getIntHandler.Value}");

                // One up-arrow step from 5 gives 6, which stays inside the range.
                getIntHandler.ClickOnUpArrow();
                FrameworkUnitTestAssertion.Assert(getIntHandler.Value == 6,
                    $"Fail: Int value should not be less than minimum value, Expected: 6 and Actual: {getIntHandler.Value}");

                // 2 is below the minimum, so an inline validation message is expected at once,
                // before any OK click.
                getIntHandler.Value = 2;
                FrameworkUnitTestAssertion.Assert(getIntHandler.Validation.HasValidationWithMessage("Value should be between 5 and 15"),
                    "Fail: Validation should be displayed when setting value less than minimum value");

                // 7 is inside the range, so every validation message must go away;
                // WaitUntilAllValidationsGone is expected to return true once they have.
                getIntHandler.Value = 7;
                FrameworkUnitTestAssertion.Assert(getIntHandler.Validation.WaitUntilAllValidationsGone(),
                    "Fail: Validation should have gone when setting value between minimum and maximum value");

                // 17 is above the maximum, which raises the same range message as the low value
                // did.
                getIntHandler.Value = 17;
                FrameworkUnitTestAssertion.Assert(getIntHandler.Validation.HasValidationWithMessage("Value should be between 5 and 15"),
                    "Fail: Validation should be displayed when setting value more than maximum value");

                // While the out-of-range value is showing, OK must leave the dialog open, so the
                // check is negated.
                getIntHandler.ClickOnOkButton();
                FrameworkUnitTestAssertion.Assert(!getIntHandler.IsDialogClosed(),
                    "Fail: Get int action handler dialog should not get closed after clicked on the Ok button when number spinned have validation.");

                // 5 is the minimum and must count as valid, which shows that the lower bound is
                // inclusive.
                getIntHandler.Value = 5;
                FrameworkUnitTestAssertion.Assert(getIntHandler.Validation.WaitUntilAllValidationsGone(),
                    "Fail: Validation should have gone when setting value between minimum and maximum value");

                getIntHandler.ClickOnOkButton();
                FrameworkUnitTestAssertion.Assert(getIntHandler.IsDialogClosed(),
                    "Fail: Get int action handler dialog does not get closed after clicked on the Ok button.");

                getIntHandler.WaitUntilSpinnerGone();
                ClickOnAction(driver, homePage, "Get Int Action With Min And Max Value");

                getIntHandler = new GetIntActionHandler(homePage, "Get Int Action With Min And Max Value");
                // Reopening shows the saved 5, and the stored value is now back to what the check
                // at the start of this part expects.
                FrameworkUnitTestAssertion.Assert(getIntHandler.Value == 5,
                    $"Fail: Value does not get saved when click on OK button. Expected: 5 and Actual: {getIntHandler.Value}");
            });
        }

        /// <summary>
        /// Checks three selection controls, a drop-down, a list box and a radio group, opened
        /// through actions in the Make Selection group. The expected values show that all three
        /// share one stored selection: each control opens showing whatever the previous one saved.
        /// </summary>
        [Test]
        public void AddStringSelectionActionHandlerTest()
        {
            WebTestRunner.RunTest((driver) => {
                HomePage homePage = new HomePage(driver, ACTION_HANDLER_FOLDER_ID, PageName);
                homePage.WaitUntilSpinnerGone();
                // The extra argument selects the Make Selection group on the action bar instead of
                // the default All group.
                ClickOnAction(driver, homePage, "Make Selection: DropDown", "Make Selection");

                var makeSelectionActionHandler = new MakeSelectionActionHandler(homePage, MakeSelectionType.DropDown, "Make Selection");

                // Picks Train directly in the drop-down, so this test does not depend on the
                // selection an earlier run left behind.
                makeSelectionActionHandler.Selector.SelectOption("Train");
                FrameworkUnitTestAssertion.Assert(makeSelectionActionHandler.Selector.SelectedOption == "Train",
                    "Fail: Selected option is expected to be 'Train' in DropDown");

                makeSelectionActionHandler.ClickOnOkButton();
                FrameworkUnitTestAssertion.Assert(makeSelectionActionHandler.IsDialogClosed(),
                    "Fail: Action handler dialog does not get closed after clicked on the ok button.");

                // No spinner wait comes before this reopen beyond the one at the end of
                // ClickOnAction; the reopened drop-down must still show Train.
                ClickOnAction(driver, homePage, "Make Selection: DropDown", "Make Selection");
                makeSelectionActionHandler = new MakeSelectionActionHandler(homePage, MakeSelectionType.DropDown, "Make Selection");
                FrameworkUnitTestAssertion.Assert(makeSelectionActionHandler.Selector.SelectedOption == "Train",
                    "Fail: Selected option is expected to be 'Train' in DropDown");

                makeSelectionActionHandler.ClickOnCancel();
                FrameworkUnitTestAssertion.Assert(makeSelectionActionHandler.IsDialogClosed(),
                    "Fail: Action handler dialog does not get closed after clicked on the cancel button.");

                // The list box opens showing Train, the value saved from the drop-down, which
                // confirms that the selection is shared between controls.
                ClickOnAction(driver, homePage, "Make Selection: ListBox", "Make Selection");
                makeSelectionActionHandler = new MakeSelectionActionHandler(homePage, MakeSelectionType.ListBox, "Make Selection");
                FrameworkUnitTestAssertion.Assert(makeSelectionActionHandler.Selector.SelectedOption == "Train",
                    "Fail: Selected option is expected to be 'Train' in ListBox");

                makeSelectionActionHandler.Selector.SelectOption("Flight");
                FrameworkUnitTestAssertion.Assert(makeSelectionActionHandler.Selector.SelectedOption == "Flight",
                    "Fail: Selected option is expected to be 'Flight' in ListBox");

                makeSelectionActionHandler.ClickOnOkButton();
                FrameworkUnitTestAssertion.Assert(makeSelectionActionHandler.IsDialogClosed(),
                    "Fail: Action handler dialog does not get closed after clicked on the ok button.");

                ClickOnAction(driver, homePage, "Make Selection: ListBox", "Make Selection");
                makeSelectionActionHandler = new MakeSelectionActionHandler(homePage, MakeSelectionType.ListBox, "Make Selection");
                FrameworkUnitTestAssertion.Assert(makeSelectionActionHandler.Selector.SelectedOption == "Flight",
                    "Fail: Selected option is expected to be 'Flight' in ListBox");

                makeSelectionActionHandler.ClickOnCancel();
                FrameworkUnitTestAssertion.Assert(makeSelectionActionHandler.IsDialogClosed(),
                    "Fail: Action handler dialog does not get closed after clicked on the cancel button.");

                // The radio group opens with Flight, saved a moment ago through the list box.
                ClickOnAction(driver, homePage, "Make Selection: RadioGroup", "Make Selection");
                makeSelectionActionHandler = new MakeSelectionActionHandler(homePage, MakeSelectionType.RadioGroup, "Make Selection");
                FrameworkUnitTestAssertion.Assert(makeSelectionActionHandler.Selector.SelectedOption == "Flight",
                    "Fail: Selected option is expected to be 'Flight' in RadioGroup");

                makeSelectionActionHandler.Selector.SelectOption("Space Ship");
                FrameworkUnitTestAssertion.Assert(makeSelectionActionHandler.Selector.SelectedOption == "Space Ship",
                    "Fail: Selected option is expected to be 'Space Ship' in RadioGroup");

                makeSelectionActionHandler.ClickOnOkButton();
                FrameworkUnitTestAssertion.Assert(makeSelectionActionHandler.IsDialogClosed(),
                    "Fail: Action handler dialog does not get closed after clicked on the ok button.");

                ClickOnAction(driver, homePage, "Make Selection: RadioGroup", "Make Selection");
                makeSelectionActionHandler = new MakeSelectionActionHandler(homePage, MakeSelectionType.RadioGroup, "Make Selection");
                // After this reopen the stored selection is Space Ship, and Cancel leaves it there
                // when the test ends.
                FrameworkUnitTestAssertion.Assert(makeSelectionActionHandler.Selector.SelectedOption == "Space Ship",
                    "Fail: Selected option is expected to be 'Space Ship' in RadioGroup");

                makeSelectionActionHandler.ClickOnCancel();
                FrameworkUnitTestAssertion.Assert(makeSelectionActionHandler.IsDialogClosed(),
                    "Fail: Action handler dialog does not get closed after clicked on the cancel button.");
            });
        }

        /// <summary>
        /// Opens a named action: it clicks the secondary action category for the given group, waits
        /// for the context menu to appear, picks the action by its label and waits for the page
        /// spinner. Callers rely on the final wait before they build a page model for the dialog
        /// that opens.
        /// </summary>
        private void ClickOnAction(RemoteWebDriver driver, HomePage homePage, string actionName, string groupName = "All")
        {
            var portalActionBar = new PortalActionsBar(homePage);
            // Opens the Secondary category button for the group; groupName defaults to All, which
            // the tests use unless the action sits in a named group.
            portalActionBar.ActionBar.ClickOnActionByCategory(PageModels.PageControls.ActionCategory.Secondary, groupName);
            
            // The context menu is built from the driver, not the home page, and is looked up only
            // after the category click has opened it.
            var contextMenu = new PageModels.Action.ContextMenu(driver);
            // Waits with an argument of 5 for the menu to be visible, and fails with the message
            // if it does not show.
            FrameworkUnitTestAssertion.Assert(contextMenu.IsVisibleWithWait(5), "Fail: Action menu is not opening after clicking on 'All' secondary action.");
            contextMenu.ClickOnAction(actionName);
            // Waits for the spinner after the action is chosen, so the dialog or new window has
            // finished loading when the caller goes on.
            homePage.WaitUntilSpinnerGone();
        }
    }
}
