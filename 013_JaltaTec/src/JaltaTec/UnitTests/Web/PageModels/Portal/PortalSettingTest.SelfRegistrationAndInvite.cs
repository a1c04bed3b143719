/*
 * Checks two portal settings end to end through a browser driver: self-registration from the login
 * page, and the invite action on the accounts page. Each test reads the shared PortalSettings
 * object through ModuleSettingsAccessor and keeps the flag's starting value. It then runs its
 * browser steps inside WebTestRunner.RunTest, turns the flag on and saves it partway through. A
 * finally block then puts the flag back, saves again and deletes the account the test created by
 * its email column. Page-model objects wrap the driver and are built again after a refresh, a
 * logout or a navigation.
 */
using JaltaTec.UnitTests.Tests.Utilities;
using JaltaTec.UnitTests.Web.PageModels.Action;
using JaltaTec.UnitTests.Web.PageModels.Common.Action;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.PageControls;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors;
using JaltaTec.UnitTests.Web.PageModels.Report;
using Decisions.UnitTests.Web.PageModels;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.Portal;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;

namespace JaltaTec.UnitTests.Web.PageModels.Portal {
    [TestFixture]
    [FrameworkUnitTestCategory("Portal Setting", "Settings")]
    public partial class PortalSettingTest : BaseUnitTest {
        [Test]
        public void AllowSelfRegisteredUsers() {
            // The settings object is fetched once, outside the driver callback, so the finally
            // block writes the original value back on this same instance before saving.
            var portal = ModuleSettingsAccessor<PortalSettings>.GetSettings();
            // The starting value is kept here, before any change, because the finally block
            // restores it whether the browser steps pass or throw.
            var allow = portal.AllowSelfRegisterUsers;
            WebTestRunner.RunTest(driver => {
                try {
                    var loginPage = new LoginPage(driver);
                    FrameworkUnitTestAssertion.Assert(loginPage.IsPageDisplayed(5), "Fail: Login page is not loaded.");
                    // This is a precondition on the environment: the test expects
                    // self-registration to be off when it starts. If the setting is already true,
                    // the test fails here before anything is changed.
                    FrameworkUnitTestAssertion.Assert(!loginPage.HasRegisterButton, "Fail: 'Register' button is displayed on login page when 'Allow Self Registered Users' setting has default value (i.e. false).");

                    // The save must come before the refresh, because the assertion after the
                    // refresh expects the Register button. Without the save, the reloaded page
                    // would still show the old setting.
                    portal.AllowSelfRegisterUsers = true;
                    ModuleSettingsAccessor<PortalSettings>.SaveSettings();
                    loginPage.RefreshBrowser();

                    FrameworkUnitTestAssertion.Assert(loginPage.IsPageDisplayed(5), "Fail: Login page is not loaded after refreshing browser tab.");
                    FrameworkUnitTestAssertion.Assert(loginPage.HasRegisterButton, "Fail: 'Register' button is not displayed on login page when 'Allow Self Registered Users' setting is set to True.");

                    loginPage.Register();
                    // The register page model is built from the login page model rather than from
                    // the raw driver, so it works in the same browser context after the navigation
                    // that Register() triggers.
                    var registerPage = new RegisterUserPage(loginPage);
                    // The Register button stays disabled until the terms checkbox is ticked. The
                    // next two assertions check both sides of that rule.
                    FrameworkUnitTestAssertion.Assert(!registerPage.IsRegisterButtonEnable(), "Fail: Register button is enabled by default even when 'Terms of Services' is not checked.");
                    registerPage.TermsOfServices = true;
                    FrameworkUnitTestAssertion.Assert(registerPage.IsRegisterButtonEnable(), "Fail: Register button is not enabled even when 'Terms of Services' is checked.");

                    // This submits with every required field empty. Four separate required-field
                    // messages are expected, one each for email, confirm email, password and
                    // confirm password.
                    registerPage.Register();
                    registerPage.AssertValidation(RegisterUserFields.EmailAddress, "Please enter the Email Address", "Fail: Not getting expected validation on the Email field when it's empty and clicking on the register button.", 5);
                    registerPage.AssertValidation(RegisterUserFields.ConfirmEmailAddress, "Please enter the Confirm Email", "Fail: Not getting expected validation on the Confirm Email field when it's empty and clicking on the register button.", 5);
                    registerPage.AssertValidation(RegisterUserFields.Password, "Please enter the Password", "Fail: Not getting expected validation on the Password field when it's empty and clicking on the register button.", 5);
                    registerPage.AssertValidation(RegisterUserFields.ConfirmPassword, "Please enter the Confirm Password", "Fail: Not getting expected validation on the Confirm Password field when it's empty and clicking on the register button.", 5);

                    // The confirm values differ from their originals only by a trailing suffix.
                    // That tests the match rule itself rather than the format rule.
                    registerPage.EnterValue(RegisterUserFields.EmailAddress, "abc@def.com");
                    registerPage.EnterValue(RegisterUserFields.ConfirmEmailAddress, "abc@def.com12");
                    registerPage.EnterValue(RegisterUserFields.Password, "xyz");
                    registerPage.EnterValue(RegisterUserFields.ConfirmPassword, "xyz34");
                    // The terms box is set again before each submit, in the same way as before the
                    // first submit.
                    registerPage.TermsOfServices = true;
                    registerPage.Register();
                    registerPage.AssertValidation(RegisterUserFields.ConfirmEmailAddress, "Confirm Email must match Email.", "Fail: Not getting expected validation on the Confirm Email field when it's value is not matching with Email and clicking on the register button.", 5);
                    registerPage.AssertValidation(RegisterUserFields.ConfirmPassword, "Confirm password must match Password.", "Fail: Not getting expected validation on the Confirm Password field when it's value is not matching with Password and clicking on the register button.", 5);

                    // Zip and phone get letters only. The email and password fields still hold
                    // their mismatched values from the last step, so this submit also fails and
                    // only the format messages are checked.
                    registerPage.EnterValue(RegisterUserFields.Zip, "jklmnop");
                    registerPage.EnterValue(RegisterUserFields.PhoneNumber, "qrstuvwxyz");
                    registerPage.TermsOfServices = true;
                    registerPage.Register();
                    registerPage.AssertValidation(RegisterUserFields.Zip, "Zip not valid.", "Fail: Not getting expected validation on the Zip field when entered only characters and clicking on the register button.", 5);
                    registerPage.AssertValidation(RegisterUserFields.PhoneNumber, "Phone Number not valid", "Fail: Not getting expected validation on the PhoneNumber field when entered only characters and clicking on the register button.", 5);

                    // Matching values are entered again. The user name checked later must equal
                    // the email exactly, so EnterValue has to replace the field content rather
                    // than append to it.
                    registerPage.EnterValue(RegisterUserFields.EmailAddress, "abc@def.com");
                    registerPage.EnterValue(RegisterUserFields.ConfirmEmailAddress, "abc@def.com");
                    registerPage.EnterValue(RegisterUserFields.Password, "xyz");
                    registerPage.EnterValue(RegisterUserFields.ConfirmPassword, "xyz");
                    // The first name "Sa30" feeds the Initials check in the edit dialog, which
                    // expects "S", its first letter.
                    registerPage.EnterValue(RegisterUserFields.FirstName, "Sa30");
                    registerPage.EnterValue(RegisterUserFields.Address, "India");
                    registerPage.EnterValue(RegisterUserFields.Zip, "123456");
                    registerPage.EnterValue(RegisterUserFields.City, "Mum");
                    registerPage.EnterValue(RegisterUserFields.State, "Maha");
                    registerPage.EnterValue(RegisterUserFields.PhoneNumber, "9876543210");
                    registerPage.TermsOfServices = true;
                    registerPage.Register();
                    // A valid submit registers and signs in the new user in one step and lands on
                    // the portal home. The spinner wait comes before the header is read.
                    registerPage.WaitForPortalSpinner();

                    var homePage = new HomePage(driver);
                    homePage.TopBar.Header.AssertTitle("DECISIONS", "Fail: User Portal is not loaded when automatically logged in after registering a user", 10);
                    homePage.TopBar.Header.ClickOnAccountIcon();

                    var menu = new PortalActionsMenu(driver);
                    FrameworkUnitTestAssertion.Assert(menu.IsVisibleWithWait(2), "Fail: Portal action menu is not displayed after clicking on the Account icon on the user portal.");

                    // The name shown in the account menu is expected to be the registered email,
                    // so the email acts as the user name of a self-registered account.
                    var user = menu.UserName;
                    FrameworkUnitTestAssertion.Assert(user == "abc@def.com", "Fail: User name on portal header is not matching when automatically logged in after registering a user, expected 'abc@def.com', but getting '" + user + "'.");

                    menu.ClickOnAction("Logout");
                    // After logout, a fresh login page model is built from the home page model and
                    // the old one is not reused.
                    loginPage = new LoginPage(homePage);
                    FrameworkUnitTestAssertion.Assert(loginPage.IsPageDisplayed(5), "Fail : Login page is not displayed, when clicked on 'logout' portal action.");

                    // This HomePage constructor takes a folder name and a page name and opens the
                    // accounts page directly, instead of navigating through the UI.
                    homePage = new HomePage(driver, "ACCOUNTS FOLDER", "Accounts Page");
                    homePage.WaitForPortalSpinner();
                    // The report viewer is found by a fixed component ID. The invite test uses the
                    // same ID to reach the same accounts list.
                    var reportViewer = homePage.GetComponentByID<ReportViewerPart>("11a0bcc1-8573-4f67-a8cc-d2307152bb6a");
                    // Grid mode is forced so that the GridView row lookups below work against a
                    // loaded grid.
                    reportViewer.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    FrameworkUnitTestAssertion.Assert(reportViewer.ReportViewer.GridView.IsViewLoaded(), "Fail: Grid view is not loaded as default view on report viewer of 'Accounts' folder or not.");
                    FrameworkUnitTestAssertion.Assert(reportViewer.ReportViewer.GridView.IsRowPresent("abc@def.com", 10), "Fail: Registered user account 'abc@def.com' is not present on 'Accounts Page' of 'Accounts' folder.");

                    // The Edit Account row action opens a property-grid dialog titled "Edit
                    // Entity". Its editors are found by their data labels.
                    reportViewer.ReportViewer.GridView.ExecuteActionForRow("abc@def.com", "Edit Account");
                    var propertyGridDialog = new PropertyGridDialog(homePage, "Edit Entity", true, true);

                    var emailField = propertyGridDialog.PropertyGrid.GetEditorByDataLabel<StringEditor>("Email");
                    FrameworkUnitTestAssertion.Assert(emailField.MatchTextWithWait("abc@def.com", 10), "Fail: Not getting correct value under the 'Email' field when editing the registered account, expected 'abc@def.com' but getting '" + emailField.Text + "'");

                    var firstName = propertyGridDialog.PropertyGrid.GetEditorByDataLabel<StringEditor>("First Name");
                    FrameworkUnitTestAssertion.Assert(firstName.MatchTextWithWait("Sa30", 10), "Fail: Not getting correct value under the 'First Name' field when editing the registered account, expected 'Sa30' but getting '" + firstName.Text + "'");

                    var initial = propertyGridDialog.PropertyGrid.GetEditorByDataLabel<StringEditor>("Initials");
                    // Initials are derived from the first name: "Sa30" gives "S".
                    FrameworkUnitTestAssertion.Assert(initial.MatchTextWithWait("S", 10), "Fail: Not getting correct value under the 'Initials' field when editing the registered account, expected 'S' but getting '" + initial.Text + "'");

                    var description = propertyGridDialog.PropertyGrid.GetEditorByDataLabel<StringEditor>("Entity Description");
                    // The description joins labelled address, state, zip and phone values with no
                    // separator between the pairs. City is not part of the expected text, so "Mum"
                    // does not appear. Contains is used, so other text around this run is allowed.
                    FrameworkUnitTestAssertion.Assert(description.Text.Contains("Address :IndiaState :MahaZip :123456Phone :9876543210"), "Fail: Not getting correct value under the 'Entity Description' field when editing the registered account, expected 'Address :IndiaState :MahaZip :123456Phone :9876543210' but getting '" + description.Text + "'");

                    var group = propertyGridDialog.PropertyGrid.GetEditorByDataLabel<GroupPickerEditor>("Member Of");
                    // The new account is expected to belong to one group only, All Users.
                    group.AssertGroups(new[] { "All Users" }, "Not getting expected group under the 'Member Of' field when editing the registered account.", 10);
                }
                finally {
                    // The cleanup runs even when an assertion throws. The next run therefore
                    // starts with the flag at its first value and the test email free to register
                    // again.
                    portal.AllowSelfRegisterUsers = allow;
                    ModuleSettingsAccessor<PortalSettings>.SaveSettings();
                    // The account is deleted directly through the ORM by its email_address column,
                    // not through the UI. The deletion does not depend on the browser session
                    // being usable.
                    new ORM<Account>().Delete(new FieldWhereCondition("email_address", QueryMatchType.Equals, "abc@def.com"));
                }
            });
        }

        [Test]
        public void ShowInviteAction() {
            // This test follows the same pattern as the first: read the settings once, keep the
            // flag, change it mid-test and restore it in the finally block.
            var portal = ModuleSettingsAccessor<PortalSettings>.GetSettings();
            var show = portal.ShowInviteAction;
            WebTestRunner.RunTest(driver => {
                try {
                    var homePage = new HomePage(driver, "ACCOUNTS FOLDER", "Accounts Page");
                    homePage.WaitForPortalSpinner();
                    var page = new PortalActionsBar(homePage);
                    // The action bar has to be loaded before the secondary "All" action can be
                    // clicked. That action opens a context menu where Invite User is expected to
                    // appear.
                    FrameworkUnitTestAssertion.Assert(page.ActionBar.IsActionBarLoadedWithWait(5), "Fail: Portal action bar not loaded on 'Accounts Page' of 'Accounts' folder");

                    page.ActionBar.ClickOnActionByCategory(ActionCategory.Secondary, "All");

                    var contextMenu = new ContextMenu(driver);
                    FrameworkUnitTestAssertion.Assert(contextMenu.IsVisibleWithWait(5), "Fail: Action menu is not displayed after clicking on 'All' action on 'Accounts Page' of 'Accounts' folder");
                    // This is the negative check on the default value. The action is searched for
                    // with a wait, so when it is absent this assertion takes the full wait before
                    // it passes.
                    FrameworkUnitTestAssertion.Assert(!contextMenu.HasActionPresent("Invite User", 5), "Fail: 'Invite User' Action is present under 'All' action  on 'Accounts Page' of 'Accounts' folder when 'Show Invite Action' setting has default value (i.e. false).");

                    portal.ShowInviteAction = true;
                    // The save comes before the browser refresh, for the same reason as in the
                    // first test.
                    ModuleSettingsAccessor<PortalSettings>.SaveSettings();

                    homePage.RefreshBrowser();
                    // After the refresh the home page model is rebuilt without folder or page
                    // names, because the browser stays on the accounts page. The action bar model
                    // is rebuilt as well.
                    homePage = new HomePage(driver);
                    homePage.WaitForPortalSpinner();
                    page = new PortalActionsBar(homePage);
                    FrameworkUnitTestAssertion.Assert(page.ActionBar.IsActionBarLoadedWithWait(5), "Fail: Portal action bar not loaded on 'Accounts Page' of 'Accounts' folder after refreshing browser tab");

                    page.ActionBar.ClickOnActionByCategory(ActionCategory.Secondary, "All");

                    contextMenu = new ContextMenu(driver);
                    FrameworkUnitTestAssertion.Assert(contextMenu.IsVisibleWithWait(5), "Fail: Action menu is not displayed after clicking on 'All' action on 'Accounts Page' of 'Accounts' folder");
                    FrameworkUnitTestAssertion.Assert(contextMenu.HasActionPresent("Invite User", 5), "Fail: 'Invite User' Action is not present under 'All' action  on 'Accounts Page' of 'Accounts' folder when 'Show Invite Action' setting has value as true.");

                    contextMenu.ClickOnAction("Invite User");
                    // The invite form opens as a dialog, found by its title and the content
                    // selector. Its property grid and Invite button are then found by fixed
                    // component IDs.
                    var formDialog = new FormDialog(homePage, "Invite User", ".ui-dialog-content");

                    var grid = formDialog.GetComponentByID<SilverPropertyGrid>("74c403ad-8a5c-44d5-9ca0-b8402f8c756f");
                    var inviteButton = formDialog.GetComponentByID<SilverButton>("fde3a3e9-fa80-4fa1-b32c-6b9ebb960414");

                    var email = grid.PropertyGrid.GetEditorByDataLabel<StringEditor>("Email");
                    var firstName = grid.PropertyGrid.GetEditorByDataLabel<StringEditor>("First Name");
                    var lastName = grid.PropertyGrid.GetEditorByDataLabel<StringEditor>("Last Name");
                    var password = grid.PropertyGrid.GetEditorByDataLabel<PasswordTextModeEditor>("Password");

                    // Validation is already shown when the dialog opens, before any input. The
                    // email field carries both the invalid and the required messages at the same
                    // time.
                    FrameworkUnitTestAssertion.Assert(email.Validation.HasValidationWithMessage("Email is invalid"), "Fail: Not getting expected validation on the Email field after opening 'Invite User' dialog.");
                    FrameworkUnitTestAssertion.Assert(email.Validation.HasValidationWithMessage("Email is Required"), "Fail: Not getting expected validation on the Email field after opening 'Invite User' dialog.");
                    FrameworkUnitTestAssertion.Assert(firstName.Validation.HasValidationWithMessage("First Name is Required"), "Fail: Not getting expected validation on the First Name field after opening 'Invite User' dialog.");
                    FrameworkUnitTestAssertion.Assert(lastName.Validation.HasValidationWithMessage("Last Name is Required"), "Fail: Not getting expected validation on the Last Name field after opening 'Invite User' dialog.");
                    FrameworkUnitTestAssertion.Assert(password.Validation.HasValidationWithMessage("Password is required"), "Fail: Not getting expected validation on the Password field after opening 'Invite User' dialog.");

                    // An email that belongs to an existing account brings up the duplicate-account
                    // message and clears the required message.
                    email.Text = "admin@portal.example";
                    FrameworkUnitTestAssertion.Assert(email.Validation.HasValidationWithMessage("An account with this email already exists."), "Fail: Not getting expected validation on the Email field after entering already present user's email.");
                    FrameworkUnitTestAssertion.Assert(!email.Validation.HasValidationWithMessage("Email is Required"), "Fail: Not getting expected validation on the Email field after entering value in it.");

                    email.Clear();
                    email.Text = "ABC@D.C";
                    FrameworkUnitTestAssertion.Assert(email.Validation.HasValidationWithMessage("Email is invalid"), "Fail: Not getting expected validation on the Email field after entering wrong email.");

                    // After the two letters are appended, the combined address passes validation.
                    // All email messages are expected to clear within the wait.
                    email.Text = "AB";
                    FrameworkUnitTestAssertion.Assert(email.Validation.WaitUntilAllValidationsGone(5), "Fail: Validation is still displayed on the Email field after entering correct email.");

                    firstName.Text = "Rowdy";
                    FrameworkUnitTestAssertion.Assert(firstName.Validation.WaitUntilAllValidationsGone(5), "Fail: Validation is still displayed on the First Name field after entering value.");

                    lastName.Text = "Rathore";
                    FrameworkUnitTestAssertion.Assert(lastName.Validation.WaitUntilAllValidationsGone(5), "Fail: Validation is still displayed on the Last Name field after entering value.");

                    // A one-character password is enough to clear the required message. This "v"
                    // is checked again after the Generate Password toggle.
                    password.Text = "v";
                    FrameworkUnitTestAssertion.Assert(password.Validation.WaitUntilAllValidationsGone(5), "Fail: Validation is still displayed on the Password field after entering value.");

                    var generatePassword = grid.PropertyGrid.GetEditorByDataLabel<BoolEditor>("Generate Password");
                    generatePassword.Value = true;
                    FrameworkUnitTestAssertion.Assert(generatePassword.IsValueMatchedWithWait(true, 10), "Fail: 'Generate Password' field is not set to true.");
                    // Changing Generate Password reloads the grid, so the spinner wait must come
                    // before the Password editor is checked for absence.
                    generatePassword.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(!grid.PropertyGrid.HasEditorByDataLabel("Password"), "Fail: 'Password' field is displayed even when 'Generate Password' field is set to true.");

                    generatePassword.Value = false;
                    FrameworkUnitTestAssertion.Assert(generatePassword.IsValueMatchedWithWait(false, 10), "Fail: 'Generate Password' field is not set to false.");
                    // The Password editor comes back once Generate Password is turned off. The old
                    // editor object belonged to the removed control, so it is looked up again
                    // before its text is read.
                    FrameworkUnitTestAssertion.Assert(grid.PropertyGrid.HasEditorByDataLabelWithWait("Password", 5, true), "Fail: 'Password' field is not displayed after setting 'Generate Password' field to false.");
                    password = grid.PropertyGrid.GetEditorByDataLabel<PasswordTextModeEditor>("Password");
                    var value = password.Text;
                    // The typed password survives hiding and showing the editor: it is still "v".
                    FrameworkUnitTestAssertion.Assert(value == "v", "Fail: Not getting value under 'Password' field after setting 'Generate Password' field to false, expected value as 'v' but getting '" + value + "' ");

                    var phoneNumber = grid.PropertyGrid.GetEditorByDataLabel<GridPopupEditor>("Phone Number");
                    // Phone Number is a popup editor. Picking a value opens a separate "Edit"
                    // property-grid dialog, and the phone field is reached there by data path
                    // instead of by label.
                    phoneNumber.PickValue();

                    var dialog = new PropertyGridDialog(homePage, "Edit", true, true);

                    var number = dialog.PropertyGrid.GetEditorByDataPath<StringEditor>("[Phone Information,PhoneNumber]");
                    FrameworkUnitTestAssertion.Assert(number.Validation.HasValidationWithMessage("Phone number is required"), "Fail: Not getting expected validation on the Phone Number field after opening 'Edit' phone number dialog.");

                    // The phone field accumulates typed text in the same way as the email field.
                    // "AbcD", then "123456", then "7" builds "AbcD1234567", the value checked once
                    // the popup is submitted.
                    number.Text = "AbcD";
                    FrameworkUnitTestAssertion.Assert(number.Validation.HasValidationWithMessage("Phone number is invalid."), "Fail: Not getting expected validation on the Phone Number field after entering string value on the 'Edit' phone number dialog.");

                    number.Text = "123456";
                    FrameworkUnitTestAssertion.Assert(number.Validation.HasValidationWithMessage("Phone number might be invalid. It will be used as 123456"), "Fail: Not getting expected validation on the Phone Number field after entering string and integer value on the 'Edit' phone number dialog.");

                    number.Text = "7";
                    FrameworkUnitTestAssertion.Assert(password.Validation.WaitUntilAllValidationsGone(5), "Fail: Validation is still displayed on the Password field after entering correct value.");
                    // Submitting the popup writes the phone value back into the invite form. The
                    // form's spinner wait comes before its popup editor is compared with the
                    // expected text.
                    dialog.SubmitValueOnPropertyGrid();

                    formDialog.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(phoneNumber.MatchValueWithWait("AbcD1234567", 10), "Fail: Not getting expected value on thickNessEditor when giving it 'Uniform' value, expected value as 'AbcD1234567' but getting '" + phoneNumber.Value + "'");

                    inviteButton.Click();
                    // Invite submits the form and then shows a "Confirmation E-mail" dialog. Its
                    // To label, subject, body and OK button are found by fixed component IDs.
                    formDialog.WaitForFormSubmit();
                    var confirmDialog = new FormDialog(homePage, "Confirmation E-mail", ".ui-dialog-content");

                    var toText = confirmDialog.GetComponentByID<SilverLabel>("167b56e4-fca9-4217-b66f-abc3034a3fc9");
                    var subject = confirmDialog.GetComponentByID<SilverTextBox>("eaed7002-5d32-40be-b51f-0c8f3d54176a");
                    var body = confirmDialog.GetComponentByID<SilverRichTextbox>("eab9ceaf-d3ca-4143-9b61-470b83c3df9f");
                    var okButton = confirmDialog.GetComponentByID<SilverButton>("06916d2e-e653-4fe6-93bd-eaa398074b6f");
                    toText.AssertUntilTextMatch("ABC@D.CAB", "Fail: Correct Email is not displayed under 'To' label on 'Confirmation E-mail' dialog.");
                    subject.AssertUntilTextMatch("Decisions Account Confirmation", "Fail: Correct Subject is not displayed on 'Confirmation E-mail' dialog.");
                    // The expected body is built from the current base URL plus the
                    // confirm-account path. It ends at the id query parameter, so the generated id
                    // is not part of the literal.
                    body.AssertUntilTextMatch("Dear Rowdy,\r\n\r\nThank you for registering with portal.example. Please confirm your email address by clicking on the link below-\r\n" + Helpers.GetBaseUrl() + "/Account/ConfirmAccount?id=", "Fail: Not getting correct message on 'Confirmation E-mail' dialog.");

                    confirmDialog.CloseFormDialog();
                    // After the confirmation dialog closes, the page spinner has to finish before
                    // the report viewer is looked up and switched to grid mode.
                    homePage.WaitUntilSpinnerGone();

                    var reportViewer = homePage.GetComponentByID<ReportViewerPart>("11a0bcc1-8573-4f67-a8cc-d2307152bb6a");
                    reportViewer.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    reportViewer.WaitUntilSpinnerGone();
                    // The invited account is expected in the accounts grid under the same combined
                    // email that the cleanup deletes.
                    FrameworkUnitTestAssertion.Assert(reportViewer.ReportViewer.GridView.IsRowPresent("ABC@D.CAB", 10), "Fail: 'ABC@D.CAB' invited user is not present under 'Accounts' folder.");
                }
                finally {
                    // The invited account is deleted by email first, then the flag is restored and
                    // saved. All three steps run even if an earlier assertion failed.
                    new ORM<Account>().Delete(new FieldWhereCondition("email_address", QueryMatchType.Equals, "ABC@D.CAB"));
                    portal.ShowInviteAction = show;
                    ModuleSettingsAccessor<PortalSettings>.SaveSettings();
                }
            });
        }
    }
}
