using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.Portal;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.FrameworkUnitTests;
using JaltaTec.UnitTests.Tests.Utilities;
using JaltaTec.UnitTests.Web.Extenders;
using JaltaTec.UnitTests.Web.PageModels;
using Decisions.UnitTests.Web.PageModels;
using JaltaTec.UnitTests.Web.PageModels.Action;
using JaltaTec.UnitTests.Web.PageModels.Common.Action;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.PageControls;
using JaltaTec.UnitTests.Web.PageModels.Portal.LeftPanel;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors;
using JaltaTec.UnitTests.Web.PageModels.Report;
using NUnit.Framework;
using OpenQA.Selenium;
using OpenQA.Selenium.Remote;
using OpenQA.Selenium.Support.Extensions;
using OpenQA.Selenium.Support.UI;
using System;
using System.Linq;
using TorveNor.Data.ORMapper;

namespace JaltaTec.UnitTests.Web
{
    [FrameworkUnitTestCategory(new string[] { "Smoke Test", "Login Test" })]
    [TestFixture]
    public class LoginTest : BaseUnitTest
    {
        /// <summary>
        /// Following Assertions are considered for this test:
        /// 1. Log in with the admin credentials.
        /// </summary>
        [Test]
        public void LoginValidCredentials()
        {
            // The body is empty. The test passes if the runner's own login with these credentials
            // completes.
            WebTestRunner.LoginUserAndRunTest(driver =>
                    {
                    }, null, true, null, "admin@portal.example", "admin");
        }

        /// <summary>
        /// Following Assertions are considered for this test:
        /// 1. Navigate to login page and try to Login without entering username and password to assert validations to be thrown for username and password.
        /// </summary>
        [Test]
        public void LoginNoCredentials()
        {
            WebTestRunner.RunTest(driver =>
                    {
                        driver.Navigate().GoToUrl(Helpers.GetBaseUrl() + "/Login");
                        WebDriverWait wait = new WebDriverWait(driver, TimeSpan.FromSeconds(60));

                        IWebElement usernameElement = wait.UntilWithoutTimeout(d => d.FindElement(By.Id("txt_login_username")));
                        FrameworkUnitTestAssertion.AssertNotNull(usernameElement, "Username field not found on the Login page");
                        usernameElement.Clear();

                        IWebElement passwordElement = wait.UntilWithoutTimeout(d => d.FindElement(By.Id("txt_login_password")));
                        FrameworkUnitTestAssertion.AssertNotNull(passwordElement, "PasswordBox field not found on the Login Page");
                        passwordElement.Clear();

                        IWebElement loginButtonElement = wait.UntilWithoutTimeout(d => d.FindElement(By.Id("btn_login_submit")));
                        FrameworkUnitTestAssertion.AssertNotNull(loginButtonElement, "LoginButton not found on the Login Page");
                        loginButtonElement.Click();

                        IWebElement usernameError = wait.UntilWithoutTimeout(d => d.FindElement(By.ClassName("validate_UsernameRequired")));
                        FrameworkUnitTestAssertion.AssertNotNull(usernameError, "Validate Username Warning not found");
                        // Exact equality is used, so any wording change in the validation text
                        // fails the test.
                        FrameworkUnitTestAssertion.Assert(usernameError.Text == "Username required", "Not getting expected username warning, expected 'Username required' getting '" + usernameError.Text + "'");

                        IWebElement passwordError = wait.UntilWithoutTimeout(d => d.FindElement(By.ClassName("validate_PasswordRequired")));
                        FrameworkUnitTestAssertion.AssertNotNull(passwordError, "Validate Password Warning not found");
                        FrameworkUnitTestAssertion.Assert(passwordError.Text == "Password required", "Not getting expected password warning, expected 'Password required' getting '" + passwordError.Text + "'");

                    }, null, false);
        }

        /// <summary>
        /// Following Assertions are considered for this test:
        /// 1. Navigate to login page with invalid username and valid password, assert the error message.
        /// </summary>
        [Test]
        public void LoginInvalidUsername()
        {
            WebTestRunner.RunTest(driver =>
                    {
                        WebDriverWait wait = new WebDriverWait(driver, TimeSpan.FromSeconds(60));
                        driver.Navigate().GoToUrl(Helpers.GetBaseUrl() + "/Login");

                        IWebElement usernameElement = wait.UntilWithoutTimeout(d => d.FindElement(By.Id("txt_login_username")));
                        FrameworkUnitTestAssertion.AssertNotNull(usernameElement, "Username field not found on the Login page");
                        usernameElement.Clear();
                        usernameElement.SendKeys("abcd");

                        IWebElement passwordElement = wait.UntilWithoutTimeout(d => d.FindElement(By.Id("txt_login_password")));
                        FrameworkUnitTestAssertion.AssertNotNull(passwordElement, "PasswordBox field not found on the Login Page");
                        passwordElement.Clear();
                        passwordElement.SendKeys("admin");

                        IWebElement loginButtonElement = wait.UntilWithoutTimeout(d => d.FindElement(By.Id("btn_login_submit")));
                        FrameworkUnitTestAssertion.AssertNotNull(loginButtonElement, "LoginButton not found on the Login Page");
                        loginButtonElement.Click();

                        IWebElement errorMessageElement = wait.UntilWithoutTimeout(d => d.FindElement(By.Id("lbl_error")));
                        // Contains is used, so extra text around the message in the error label is
                        // tolerated.
                        FrameworkUnitTestAssertion.Assert(errorMessageElement.Text.Contains("Invalid Username or Password"), "Error Message is Incorrect");

                    }, null, false);
        }

        /// <summary>
        /// Following Assertions are considered for this test:
        /// 1. Navigate to login page with valid username and invalid password, assert the error message.
        /// </summary>
        [Test]
        public void LoginInvalidPassword()
        {
            WebTestRunner.RunTest(driver =>
                    {
                        WebDriverWait wait = new WebDriverWait(driver, TimeSpan.FromSeconds(60));
                        driver.Navigate().GoToUrl(Helpers.GetBaseUrl() + "/Login");

                        IWebElement usernameElement = wait.UntilWithoutTimeout(d => d.FindElement(By.Id("txt_login_username")));
                        FrameworkUnitTestAssertion.AssertNotNull(usernameElement, "Username field not found on the Login page");
                        usernameElement.Clear();
                        usernameElement.SendKeys("admin@portal.example");

                        IWebElement passwordElement = wait.UntilWithoutTimeout(d => d.FindElement(By.Id("txt_login_password")));
                        FrameworkUnitTestAssertion.AssertNotNull(passwordElement, "PasswordBox field not found on the Login Page");
                        passwordElement.Clear();
                        passwordElement.SendKeys("12345");

                        IWebElement loginButtonElement = wait.UntilWithoutTimeout(d => d.FindElement(By.Id("btn_login_submit")));
                        FrameworkUnitTestAssertion.AssertNotNull(loginButtonElement, "LoginButton not found on the Login Page");
                        loginButtonElement.Click();

                        IWebElement errorMessageElement = wait.UntilWithoutTimeout(d => d.FindElement(By.Id("lbl_error")));
                        FrameworkUnitTestAssertion.Assert(errorMessageElement.Text.Contains("Invalid Username or Password"), "Error Message is Incorrect");

                    }, null, false);
        }

        /// <summary>
        /// Following assertion are considered for this test:
        /// 1. Navigatie to login page and provide username and password and click login, assert the user is navigated to the page with specified folder id and page name.
        /// </summary>
        [Test]
        public void StartWithSpecifiedFolderNPageName()
        {
            WebTestRunner.RunTest(driver =>
                    {
                        driver.Manage().Window.Maximize();
                        string baseUrl = Helpers.GetBaseUrl();
                        // The deep link is opened while logged out. The login form appears first,
                        // and a successful login has to return to this same folder and page, as
                        // checked at line 184.
                        driver.Navigate().GoToUrl(baseUrl + "/Primary/StudioH/?FolderId=43a5b706-3f49-11e4-bee1-902b3460db21&pageName=List");
                        var wait = new WebDriverWait(driver, TimeSpan.FromSeconds(60));

                        IWebElement usernameElement = wait.UntilWithoutTimeout(d => d.FindElement(By.Id("txt_login_username")));
                        FrameworkUnitTestAssertion.AssertNotNull(usernameElement, "Username field not found on the Login page");
                        usernameElement.Clear();
                        usernameElement.SendKeys("admin@portal.example");

                        IWebElement passwordElement = wait.UntilWithoutTimeout(d => d.FindElement(By.Id("txt_login_password")));
                        FrameworkUnitTestAssertion.AssertNotNull(passwordElement, "PasswordBox field not found on the Login Page");
                        passwordElement.Clear();
                        passwordElement.SendKeys("admin");

                        // This is set before the login button is clicked, so it is already in
                        // effect for the page that loads after the redirect.
                        WebDriverExtender.SetSkipUnsupportedPage(driver);

                        IWebElement loginButtonElement = wait.UntilWithoutTimeout(d => d.FindElement(By.Id("btn_login_submit")));
                        FrameworkUnitTestAssertion.AssertNotNull(loginButtonElement, "LoginButton not found on the Login Page");
                        loginButtonElement.Click();

                        // The test waits for the list component of the deep-linked page before it
                        // checks the URL, so the redirect has finished by then.
                        IWebElement listComponent = wait.GetElementByCssSelector("[data-component-id=1f827b4a-a555-49e2-a601-98a1d346051e]");
                        FrameworkUnitTestAssertion.AssertNotNull(listComponent, "Fail: List page on Unit Tests folder does not loaded.");

                        string actualUrl = driver.Url;
                        // The driver can report the query string URL-encoded, so it is decoded
                        // before comparing it with the plain expected string.
                        actualUrl = System.Web.HttpUtility.UrlDecode(actualUrl);
                        string expectedUrl = baseUrl + "/Primary/StudioH/?FolderId=43a5b706-3f49-11e4-bee1-902b3460db21&pageName=List";
                        // This is a case-insensitive substring check, so extra parameters the
                        // portal appends after pageName still pass. A different FolderId or
                        // pageName fails it.
                        FrameworkUnitTestAssertion.Assert(actualUrl.IndexOf(expectedUrl, StringComparison.OrdinalIgnoreCase) != -1, $"Portal got redirected to an incorrect URL." +
                                     $"Expected url is '{expectedUrl}' but porrtal redirected to '{actualUrl}'");
                        var pageContainerElement = wait.UntilWithoutTimeout(d => d.FindElement(By.Id("Page-CNT")));
                        FrameworkUnitTestAssertion.AssertNotNull(pageContainerElement, "PageContainer not found after Login");

                        var folderTreeElement = wait.UntilWithoutTimeout(d => d.FindElement(By.Id("LeftPanelFolders")));
                        FrameworkUnitTestAssertion.AssertNotNull(folderTreeElement, "Folder Tree not found after Login");

                        // The grid is expected to list the "UI Testing" subfolder of the folder
                        // opened by the deep link.
                        var selectedFolder = WebElementHelper.GetElementFilterByContent(wait, ".reportViewerData .dp-report-grid-viewer__cell", "UI Testing");
                        FrameworkUnitTestAssertion.AssertNotNull(selectedFolder, $"Fail : 'UI Testing' sub folder not found on unit tests list page.");
                    }, null, false);
        }

        /// <summary>
        /// Following assertion are considered for this test:
        /// 1. Navigatie to login page and provide username and password and click login, assert the user is navigated to the specified folder.
        /// </summary>
        [Test]
        public void StartWithSpecifiedFolder()
        {
            WebTestRunner.RunTest(driver =>
            {
                var loginPage = new LoginPage(driver);

                // The folder is passed in the URL before login, with no page name, unlike
                // StartWithSpecifiedFolderNPageName.
                loginPage.NavigateToURL($"{Helpers.GetBaseUrl()}/Primary/StudioH/?FolderId=43a5b706-3f49-11e4-bee1-902b3460db21");

                FrameworkUnitTestAssertion.Assert(loginPage.IsPageDisplayed(10), "Fail : Login page is not displayed after adding parameters in the URL");

                var homePage = loginPage.DoLogin("admin@portal.example", "admin");
                // After the login redirect, the home page model is created again and the spinner
                // is waited on once more before components are read.
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(10));

                homePage = new HomePage(driver);
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(10));

                var reportViewerPart = homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
                // The view is switched to Grid because the assertions that follow use GridView.
                reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                reportViewerPart.ReportViewer.WaitUntilSpinnerGone();

                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.IsReportViewerPartLoaded(), " Report viewer does not loaded report not loaded");
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsViewLoaded(), "Report not loaded with Grid View");
                // The grid must report the same FolderId that was passed in the URL.
                reportViewerPart.ReportViewer.GridView.AssertFolderId("43a5b706-3f49-11e4-bee1-902b3460db21", 10);

                string actualUrl = driver.Url;
                actualUrl = System.Web.HttpUtility.UrlDecode(actualUrl);
                string expectedUrl = $"{Helpers.GetBaseUrl()}/Primary/StudioH/?FolderId=43a5b706-3f49-11e4-bee1-902b3460db21";
                FrameworkUnitTestAssertion.Assert(actualUrl.IndexOf(expectedUrl, StringComparison.OrdinalIgnoreCase) != -1, $"Portal got redirected to an incorrect URL." +
                   $"Expected url is '{expectedUrl}' but porrtal redirected to '{actualUrl}'");

                var folderTree = homePage.LeftPanel.FolderTree;

                FrameworkUnitTestAssertion.Assert(folderTree.IsNodeVisible("Unit Tests", true, 5), "Fail: Unit Tests Folder not found");
            }, null, false);
        }

        /// <summary>
        /// Following assertion are considered for this test:
        /// 1. Navigatie to login page url with /Primary/StudioH, login as admin, assert title of studio portal and check the services folder is present on the left panel.
        /// </summary>
        [Test]
        public void LoginWithForcedH()
        {
            WebTestRunner.RunTest(driver =>
            {
                // "StudioH" selects the studio portal. The "Switch to Portal" action checked at
                // line 259 is what sets the studio apart.
                WebTestsHelper.Login(driver, "StudioH");
                var homePage = new HomePage(driver);

                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(10));
                var folderTree = homePage.LeftPanel.FolderTree;

                //Click on the Account logo 
                homePage.TopBar.Header.ClickOnAccountIcon();

                var portalActionMenu = new PortalActionsMenu(driver);
                FrameworkUnitTestAssertion.Assert(portalActionMenu.IsVisibleWithWait(5), $"Fail: Action menu is not displayed after clicking on studio's account icon.");

                FrameworkUnitTestAssertion.Assert(portalActionMenu.HasActionPresent("Switch to Portal", 5), $"Fail : 'Switch to Portal' action is not present on studio's account action menu.");

                FrameworkUnitTestAssertion.Assert(folderTree.IsNodeVisible("System", true, 5), "Fail: System Folder not found on studio portal");
            }, null, false);
        }

        /// <summary>
        /// Following assertion are considered for this test:
        /// 1. Login with url has /M, assert a new page is loaded and a button is present to open search dialog.
        /// </summary>
        [Test]
        public void LoginWithForcedM()
        {
            WebTestRunner.RunTest(driver => 
            {
                // The "M" portal is reached through the URL, and line 283 asserts that the URL
                // still contains "/M" after login.
                WebTestsHelper.Login(driver, "M");

                var wait = new WebDriverWait(driver, TimeSpan.FromSeconds(60));
                IWebElement folderElement = WebDriverExtender.GetElementById(wait, "dec-folder-button");
                FrameworkUnitTestAssertion.AssertNotNull(folderElement, $"Fail : 'Actions Folder Element' not found on form.");

                //Asserting deep link
                var actualURL = driver.Url;
                var baseUrl = Helpers.GetBaseUrl();
                // Contains is used rather than equality, so anything after "/M" in the URL is
                // tolerated.
                var expectedUrl = baseUrl + "/M";

                FrameworkUnitTestAssertion.Assert(actualURL.Contains(expectedUrl), "Portal got redirected to an incorrect URL");
                folderElement.Click();
                // The lookup runs through jQuery in the page. If the driver cannot execute script,
                // the "as" cast gives null and the result is null.
                IWebElement searchElement = wait.UntilWithoutTimeout(d => (IWebElement)(d as IJavaScriptExecutor)?.ExecuteScript("return $('div.search-field-holder')[0]"));
                FrameworkUnitTestAssertion.AssertNotNull(searchElement, "Fail : 'searchElement' not found.");

            }, null, false);
        }

        /// <summary>
        /// Following Assertions are considered for this test:
        /// 1. Change decisions portal must change password setting to true and override password parameters.
        /// 2. Creates a new account with some other password.
        /// 3. Login with the account created to assert user is able to login with correct credentials and forded to chnage the password.
        /// 4. After login with new account, assert change password page is loaded
        /// 5. Enter wrong password and assert the set of validations to be displayed.
        /// 6. Enter correct new and confirmation password to assert confirmation message on submit.
        /// 7. Click on back to login page from confirmation message page, assert the user is redirected to login page.
        /// 8. Enter username and old password of created account, assert the validation message on login page.
        /// 9. Enter username and new password of created account assert the user is able to login.
        /// 10. Finally assert then username on portal header is matching with the account username.
        /// 11. In finally block change the portal setting values and delete the account created.
        /// </summary>
        [Test]
        public void MustChangePasswordOnNextLoginTest()
        {
            Account newAccount = WebElementHelper.CreateNewAccount(false, "decisions");
            // These flags are set on the account that the test logs in with below, and stored so
            // that the server sees them.
            newAccount.MustChangePasswordOnNextLogin = true;
            newAccount.CanUsePortal = true;
            newAccount.Store();

            // The original policy values are captured here so that the finally block at line 385
            // can put them back. Without this, every later test would inherit the five-rule
            // policy.
            PortalSettings decisionsPortal = ModuleSettingsAccessor<PortalSettings>.GetSettings();
            int minPassword = decisionsPortal.MinPasswordChars;
            bool upperAndLowerCase = decisionsPortal.IsUpperLowerCase;
            bool symbols = decisionsPortal.IsSymbole;
            bool number = decisionsPortal.IsNumber;

            // These four values are chosen to match the four messages expected at line 348. The
            // minimum of 5 makes "Ab@12" just long enough, since it has exactly five characters
            // with upper and lower case, a symbol and digits. The one-letter "a" fails all four
            // rules at once.
            decisionsPortal.MinPasswordChars = 5;
            decisionsPortal.IsUpperLowerCase = true;
            decisionsPortal.IsSymbole = true;
            decisionsPortal.IsNumber = true;
            // The settings are saved before the browser run starts, so the server already enforces
            // the stricter policy when the new account first logs in.
            ModuleSettingsAccessor<PortalSettings>.SaveSettings();

            WebTestRunner.RunTest(driver =>
            {
                try
                {
                    var loginPage = new LoginPage(driver);

                    //Enter username and password and click on login
                    var homePage = loginPage.DoLogin(newAccount.EmailAddress, "decisions");

                    var changePasswordPage = new ChangePasswordPage(homePage);
                    FrameworkUnitTestAssertion.Assert(changePasswordPage.IsLoaded(10), "Fail: Change password page is not loaded, when login in with a user whose 'Must Change Password On Next Login' is set to true.");

                    //Enter wrong data and assert validation
                    changePasswordPage.OldPassword = "decisions";
                    // The same one-character value goes into both New and Confirm. That way the
                    // only failures come from the policy rules and never from a mismatch.
                    changePasswordPage.NewPassword = "a";
                    changePasswordPage.ConfirmPassword = "a";
                    changePasswordPage.Submit();
                    changePasswordPage.WaitUntilSpinnerGone();
                    // The page model is rebuilt after the submit so that its elements are looked
                    // up again on the re-rendered change password page.
                    changePasswordPage = new ChangePasswordPage(homePage);

                    FrameworkUnitTestAssertion.Assert(changePasswordPage.IsLoaded(10), "Fail: Change password page is not loaded again, when entered wrong password.");

                    string[] expectedValidations = new string[]
                    {
                    "Password must be at least 5 characters long.",
                    "Password must contain Upper and Lower case letters",
                    "Password must contain Symbol",
                    "Password must contain Number"
                    };
                    // All four policy messages are expected together from a single submit.
                    // Changing any of the values at lines 320 to 323 means changing this list as
                    // well.
                    changePasswordPage.AssertValidations(expectedValidations, 5);

                    //Pass new and confirmation password and assert confirmation message on submit
                    changePasswordPage.OldPassword = "decisions";
                    changePasswordPage.NewPassword = "Ab@12";
                    changePasswordPage.ConfirmPassword = "Ab@12";
                    changePasswordPage.Submit();
                    // The confirmation text is compared in upper case, as displayed on this page.
                    changePasswordPage.AssertConfirmationMesssage("YOUR PASSWORD HAS BEEN CHANGED.", "Fail: Not getting expected confirmation message, after submitting value on change password page", 5);

                    //Click back to login page, assert login page is loaded after clicking on it.
                    changePasswordPage.BackToLoginPage();
                    loginPage = new LoginPage(homePage);
                    FrameworkUnitTestAssertion.Assert(loginPage.IsPageDisplayed(5), "Fail : Login page is not displayed when clicked on 'Click Here To Login' link present on change password confirmation page.");

                    //Login with old credentials, assert validation and that login page still displayed.
                    loginPage.DoLogin(newAccount.EmailAddress, "decisions");

                    loginPage = new LoginPage(homePage);
                    FrameworkUnitTestAssertion.Assert(loginPage.IsPageDisplayed(5), "Fail : Login page is not displayed again when providing old password on login page for user whose password is changed.");

                    // The same generic message is expected as for an unknown user, so the login
                    // page does not reveal which of the two fields was wrong.
                    FrameworkUnitTestAssertion.Assert(loginPage.GetValidationMessage() == "Invalid Username or Password", "Fail : Not getting expected validation message,when providing old password on login page for user whose password is changed.");

                    //Login with new password and assert the portal is loaded.
                    loginPage.DoLogin(newAccount.EmailAddress, "Ab@12");
                    // The homePage from the first login is reused here, since DoLogin's return
                    // value is not captured on this line.
                    homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(10));
                    FrameworkUnitTestAssertion.Assert(homePage.TopBar.Header.UserName == newAccount.EmailAddress, $"Fail: User name on portal header is not matching when logged in after password change, Expected '{newAccount.EmailAddress}'" +
                        $"but Getting '{homePage.TopBar.Header.UserName}'.");
                }
                finally
                {
                    // This runs even when an assertion above throws. The values are restored first
                    // and then saved, because assigning the properties alone does not reach the
                    // server until SaveSettings is called.
                    decisionsPortal.MinPasswordChars = minPassword;
                    decisionsPortal.IsUpperLowerCase = upperAndLowerCase;
                    decisionsPortal.IsSymbole = symbols;
                    decisionsPortal.IsNumber = number;

                    ModuleSettingsAccessor<PortalSettings>.SaveSettings();
                    ((DynamicORM)new ORM<Account>()).Delete(newAccount, true);
                }
            }, null, false);
        }

        /// <summary>
        /// Following Assertions are considered for this test:
        /// 1. Login as admin and navigate to accounts page(which got folder id and page name from settings).
        /// 2. Asserts 'Create Account' on accounts page.
        /// 3. Click on 'Create Account' action and see the validations when entered incorrect values in the Email and Password field.
        /// 4. Click on Create Account after entering valid Email and same value in password field to asssert validation.
        /// 5. Click on Yes to continue adding account to assert the account got created.
        /// 6. Clear value and enter password value and assert the validations are disappered.
        /// 7. Clear the confirm password value incorrect password and assert the password are not matching validtion.
        /// 8. Clear the confirm password value and enter correct confirm password and assert the validation.
        /// 9. Create an user identifier and search & add the appropriate group via 'Member of' group picker edit to assert it is populated.
        /// 10. Clear the validations and click on 'Create Account' to assert the account created.
        /// 11. Assert the account got displayed on the accounts page.
        /// 12. Click on account icon at right side to open the menu available and click on Logout action.
        /// 13. Login with the account creaated by user to assert the user is able to login without any validations.
        /// 14. Again logout and login with the user identifier to assert the user is able to login without any validations.
        /// 15. Finally login as admin and navigate to Event Viewer folder to active users page to assert the created account is available as an active user.
        /// 16. Finaly delete the account has created.
        /// </summary>
        [Test]
        public void CreateAccountAndLogin()
        {
            WebTestRunner.RunTest(driver =>
            {
                // This starts as null and is declared outside the try so that the finally block at
                // line 538 can see it even if a failure comes before line 439.
                string expectedUser = null;
                string accountPassword;
                var homePage = new HomePage(driver, "ACCOUNTS FOLDER", "Accounts Page");
                // The test starts logged in as admin on the Accounts page, which is reached
                // through the folder and page names passed to HomePage.
                homePage.WaitForPortalSpinner();
                try
                {
                    var portalActionBar = new PortalActionsBar(homePage);
                    FrameworkUnitTestAssertion.Assert(portalActionBar.ActionBar.IsActionBarLoadedWithWait(5), "Fail: Portal action bar is not loaded on 'Accounts Page'.");
                    portalActionBar.ActionBar.ClickOnActionByCategory(ActionCategory.Primary, "Create Account");
                    homePage.WaitUntilSpinnerGone();

                    var propertyGridDialog = new PropertyGridDialog(homePage, "Add Account");

                    var emailProperty = propertyGridDialog.PropertyGrid.GetEditorByDataLabel<StringEditor>("Email");

                    emailProperty.Text = "admin@portal.example";
                    // The admin email already exists, which should raise the duplicate-account
                    // validation on the Email field.
                    FrameworkUnitTestAssertion.Assert(emailProperty.Validation.HasValidationWithMessage("Account with the same email address already exists. If account existed and was deleted, you should undelete the account rather than try to recreate it."), "Fail: No validation is shown when trying to create duplicate account");

                    emailProperty.Clear();
                    // A new Guid makes the email unique on every run, so the duplicate-email rule
                    // tested just above cannot trip on leftovers from earlier runs.
                    expectedUser = $"{Guid.NewGuid()}_@portal.example";
                    emailProperty.Text = expectedUser;

                    var passwordProperty = propertyGridDialog.PropertyGrid.GetEditorByDataLabel<PasswordTextModeEditor>("Password");
                    // The password is deliberately set to the email to raise the "Password and
                    // email cannot be the same" rule.
                    passwordProperty.Text = expectedUser;
                    FrameworkUnitTestAssertion.Assert(passwordProperty.Validation.HasValidationWithMessage("Password and email cannot be the same"), "Fail: Password field doesn't not has expected validation on 'Add Account' property grid dialog after entering password same as email.");

                    propertyGridDialog.SubmitValueOnPropertyGrid();

                    var validationDialog = new ValidationDialog(homePage);
                    FrameworkUnitTestAssertion.Assert(validationDialog.IsDisplayed(), "Fail: Expected validation dialog to be displayed when clicked on 'Create Account' button of 'Add Account' property grid dialog.");
                    string message = validationDialog.GetMessage();
                    // All three messages must appear together. Password equals email, and Confirm
                    // Password is still empty, which is why both a mismatch and a required-field
                    // message are expected.
                    bool isValidationDisplayed = message.Contains("Password and email cannot be the same")
                        && message.Contains("Password does not match!") && message.Contains("Confirm Password is Required Field");
                    FrameworkUnitTestAssertion.Assert(isValidationDisplayed, $"Fail: Correct validations are not displayed when clicked on 'Create Account' button of 'Add Account' property grid dialog, getting validations as '{message}'.");
                    // This closes the validation dialog so the test can go on correcting fields in
                    // the same Add Account grid.
                    validationDialog.ClickYes();

                    passwordProperty.Clear();
                    // "Decisions" differs from the email, so the password rule should clear. The
                    // same value is later used as the login password at line 508.
                    passwordProperty.Text = "Decisions";
                    FrameworkUnitTestAssertion.Assert(passwordProperty.Validation.WaitUntilAllValidationsGone(5), "Fail: 'Password' field still has validation on 'Add Account' property grid dialog, after passing correct value to it.");


                    var confirmPasswordProperty = propertyGridDialog.PropertyGrid.GetEditorByDataLabel<PasswordTextModeEditor>("Confirm Password");
                    // Entering the email here makes Confirm differ from "Decisions" so the
                    // mismatch message appears. It is then replaced at line 466.
                    confirmPasswordProperty.Text = expectedUser;
                    FrameworkUnitTestAssertion.Assert(confirmPasswordProperty.Validation.HasValidationWithMessage("Password does not match!"), "Fail: Confirm Password field doesn't not shown validation when text on password and confirm password does not match");

                    confirmPasswordProperty.Clear();
                    confirmPasswordProperty.Text = "Decisions";
                    FrameworkUnitTestAssertion.Assert(confirmPasswordProperty.Validation.WaitUntilAllValidationsGone(5), "Fail: 'Confirm Password' field still has validation even when entering same text on password and confirm password.");

                    var userIdentifierProperty = propertyGridDialog.PropertyGrid.GetEditorByDataLabel<StringEditor>("User Identifier");
                    // This identifier is used again at line 522 as an alternative login name for
                    // the same account.
                    userIdentifierProperty.Text = "DummyUser";
                    // Tabbing out moves focus off the field before the Member Of editor is used.
                    userIdentifierProperty.Tabout();

                    var memberOfProperty = propertyGridDialog.PropertyGrid.GetEditorByDataLabel<GroupPickerEditor>("Member Of");
                    memberOfProperty.ClickOnAddNewButton();

                    var pickEntityDialog = new PickEntityDialog(homePage, "Pick Entity");

                    // Membership in this group is what the login at line 512 relies on to land in
                    // the studio portal, the title asserted there.
                    const string adminGroup = "Administrators";
                    pickEntityDialog.Searchbox.Text = adminGroup;
                    pickEntityDialog.Searchbox.Submit();

                    FrameworkUnitTestAssertion.Assert(pickEntityDialog.TreeView.IsNodeVisible(adminGroup, true, 5), $"Fail: '{adminGroup}' is not visible after searching for it on 'Pick Entity' dialog.");

                    // The node is clicked and then read back to make sure the selection took
                    // effect before Pick is pressed.
                    pickEntityDialog.TreeView.Click(adminGroup);
                    string selectedNode = pickEntityDialog.TreeView.SelectedNode;
                    FrameworkUnitTestAssertion.Assert(selectedNode == adminGroup, $"Fail: Not getting expected entity as selected on 'Pick Entity' dialog after clicking on it, expected '{adminGroup}' but getting '{selectedNode}'.");

                    pickEntityDialog.ClickOnPickButton();
                    homePage.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(pickEntityDialog.IsDialogClosed(), "Fail: After clicking on 'Pick' button 'Pick Entity' dialog does not get closed");

                    propertyGridDialog.SubmitValueOnPropertyGrid();

                    homePage.WaitUntilSpinnerGone();
                    // The grid dialog closes only when every validation has cleared. Otherwise the
                    // account is not created.
                    FrameworkUnitTestAssertion.Assert(propertyGridDialog.PropertyGrid.IsPropertyGridClosed(), "Fail: 'Add Account' property grid dialog does not get closed after clicking on 'Create Account' button");

                    var reportViewerPart = homePage.GetComponentByID<ReportViewerPart>("11a0bcc1-8573-4f67-a8cc-d2307152bb6a");
                    reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsViewLoaded(), "Fail: Report viewer part on 'Accounts Page' is loaded with grid view.");
                    // The new account must appear in the Accounts grid before the session is ended
                    // through the Logout action.
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsRowPresent(expectedUser, 10), "Fail: Created account is not displayed on report viewer part of 'Accounts Page");

                    homePage.TopBar.Header.ClickOnAccountIcon();

                    var accountActionMenu = new PortalActionsMenu(driver);
                    accountActionMenu.ClickOnAction("Logout");

                    var loginPage = new LoginPage(homePage);
                    // This must match the value typed into both password fields at lines 457 and
                    // 466.
                    accountPassword = "Decisions";

                    homePage = loginPage.DoLogin(expectedUser, accountPassword);
                    homePage.WaitForPortalSpinner();
                    homePage.TopBar.Header.AssertTitle("DECISIONS STUDIO", "Fail: User is not navigated to Studio Portal after login", 10);
                    string actualUser = homePage.TopBar.Header.UserName;
                    FrameworkUnitTestAssertion.Assert(actualUser == expectedUser, $"Fail: Not getting correct user name on portal header when logged in with newly created account, expected '{expectedUser}'" +
                        $"but Getting '{actualUser}'.");

                    homePage.TopBar.Header.ClickOnAccountIcon();
                    accountActionMenu = new PortalActionsMenu(driver);
                    accountActionMenu.ClickOnAction("Logout");

                    loginPage = new LoginPage((BasePage)homePage);
                    // This logs in with the user identifier instead of the email. The header must
                    // still show the email, as checked at line 525.
                    homePage = loginPage.DoLogin("DummyUser", accountPassword);
                    homePage.WaitForPortalSpinner();
                    actualUser = homePage.TopBar.Header.UserName;
                    FrameworkUnitTestAssertion.Assert(actualUser == expectedUser, $"Fail: Not getting correct user name on portal header when logged in with newly created account using user identifier, expected '{expectedUser}'" +
                        $"but Getting '{actualUser}'.");

                    // This HomePage is built with the new account's credentials, together with the
                    // Event Viewer folder and the Active Users page.
                    homePage = new HomePage(driver, "EVENT_VIEWER_FOLDER_ID", "Active Users", expectedUser, accountPassword);
                    homePage.WaitForPortalSpinner();
                    // The Active Users grid is searched by AccountID rather than email, so the
                    // account record is fetched from the service to get that ID.
                    Account currentUser = AccountService.Instance.GetByEmail(UserContextHolder.GetCurrent(), expectedUser);
                    var eventViewerPart = homePage.GetComponentByID<ReportViewerPart>("f23d7ca0-4107-478a-a36b-f5d581caf052");
                    eventViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    eventViewerPart.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(eventViewerPart.ReportViewer.GridView.IsRowPresent(currentUser.AccountID, 10), "Active user is not displayed on Active Users page inside Event Viewer folder");
                }
                finally
                {
                    // The account was created through the UI, so no Account object exists in the
                    // test. It is looked up by email just to delete it.
                    Account accountToDelete = AccountService.Instance.GetByEmail(UserContextHolder.GetCurrent(), expectedUser);
                    new ORM<Account>().Delete(accountToDelete);
                }
            }, null, false);
        }

        /// <summary>
        /// Following Assertions are considered for this test:
        /// 1. Admin creates a new account using AddNewAccountInDesignerGroupWithCulture at run time
        /// 2. Asserts account in not null
        /// 3. Navigates to accounts page using folder id and page name
        /// 4. Opens Report viewer part to check account is present
        /// 5. Rightclick on the account to view context-menu and click Force User Password Change
        /// 6. Change the password, assert the old password is rejected and the new password logs in.
        /// </summary>
        [Test]
        public void ForceUserPasswordChangeTest()
        {
            // The account is created through the API before the browser starts, and the browser
            // session then logs in as this account.
            Account newAccount = WebTestsHelper.AddNewAccountInDesignerGroupWithCulture();
            FrameworkUnitTestAssertion.AssertNotNull(newAccount, "Account can not be null");
            WebTestRunner.RunTest(driver =>
            {
                var homePageOptions = new HomePageOptions
                {
                    UserId = newAccount.EmailAddress,
                    Password = newAccount.GetPassword(newAccount),
                    FolderId = "ACCOUNTS FOLDER",
                    PageName = "Accounts Page"
                };

                var homePage = new HomePage(driver, homePageOptions);
                homePage.WaitUntilSpinnerGone();

                try
                {
                    // Get Usernames from Users Component. Click on username to get context menu.
                    var reportViewerPart = homePage.GetComponentByID<ReportViewerPart>("11a0bcc1-8573-4f67-a8cc-d2307152bb6a");
                    reportViewerPart.WaitUntilSpinnerGone();
                    // The grid view must be active before the row lookup and the context click.
                    reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.IsReportViewerPartLoaded(), "Report viewer does not loaded.");
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsViewLoaded(), "Report not loaded with Grid View");
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsRowPresent(newAccount.EmailAddress, 10),
                        $"Fail: Account with emailAddress: {newAccount.EmailAddress} is not present on accounts report");
                    // The context menu is opened on the row whose text is the account's email. The
                    // row must already be present, as asserted just above.
                    reportViewerPart.ReportViewer.GridView.ContextClickOnEntity(newAccount.EmailAddress);
                    var kendoContextMenu = new ContextMenu(driver);
                    kendoContextMenu
                        .HoverOnAction("Manage")
                        .ClickOnSubAction("Force User Password Change");

                    //Click on Yes
                    var confirmBoxDialog = new ConfirmBoxDialog(homePage, "Force User Password Change");
                    confirmBoxDialog.ClickYes();

                    //Verify land on login page and do login
                    var loginPage = new LoginPage(homePage);
                    // Forcing a password change on the logged-in account is expected to end the
                    // current session and show the login page.
                    FrameworkUnitTestAssertion.Assert(loginPage.IsPageDisplayed(10), $"Fail: After force user {newAccount.EmailAddress}" +
                        $" to change password, currently logged in user does not logged out.");

                    //Enter username and password and click on login
                    string emailAddress = newAccount.GetPassword(newAccount);
                    homePage = loginPage.DoLogin(newAccount.EmailAddress, emailAddress);

                    var changePasswordPage = new ChangePasswordPage(homePage);
                    FrameworkUnitTestAssertion.Assert(changePasswordPage.IsLoaded(10), "Fail: Change password page is not loaded, when login in with a user whose 'Force User Password Change' is set to true.");

                    //Pass new and confirmation password and assert confirmation message on submit
                    changePasswordPage.OldPassword = emailAddress;
                    changePasswordPage.NewPassword = "admin123";
                    changePasswordPage.ConfirmPassword = "admin123";
                    changePasswordPage.Submit();
                    changePasswordPage.AssertConfirmationMesssage("YOUR PASSWORD HAS BEEN CHANGED.", "Fail: Not getting expected confirmation message, after submitting value on change password page", 5);

                    //Click back to login page, assert login page is loaded after clicking on it.
                    changePasswordPage.BackToLoginPage();
                    loginPage = new LoginPage(homePage);
                    FrameworkUnitTestAssertion.Assert(loginPage.IsPageDisplayed(5), "Fail : Login page is not displayed when clicked on 'Click Here To Login' link present on change password confirmation page.");

                    //Login with old credentials, assert validation and that login page still displayed.
                    loginPage.DoLoginExpectingFailure(newAccount.EmailAddress, emailAddress);
                    loginPage = new LoginPage(homePage);
                    FrameworkUnitTestAssertion.Assert(loginPage.IsPageDisplayed(5), "Fail : Login page is not displayed again when providing old password on login page for user whose password is changed.");
                    FrameworkUnitTestAssertion.Assert(loginPage.GetValidationMessage() == "Invalid Username or Password", "Fail : Not getting expected validation message,when providing old password on login page for user whose password is changed. Expected: 'Invalid Username or Password' and Actual: " + loginPage.GetValidationMessage());

                    //Login with new password and folderTree default user portal folder
                    homePage = loginPage.DoLogin(newAccount.EmailAddress, "admin123");
                    homePage.WaitUntilSpinnerGone();

                    //Assert with default folder page is returned
                    const string expectedFolderName = "My Documents";
                    homePage.LeftPanel.FolderTree.Click(expectedFolderName);
                    FrameworkUnitTestAssertion.Assert(homePage.LeftPanel.FolderTree.IsFolderSelected(expectedFolderName, 5), $"Folder with name: {expectedFolderName} does not get selected after click on it");
                    // The breadcrumb path is built from the new account's email.
                    homePage.TopBar.NavigationBar.AssertBreadCrumbPath($"Users>{newAccount.EmailAddress} Home", "BreadCrumb path does not match");
                }
                finally
                {
                    // Delete account
                    var account = new ORM<Account>();
                    account.Delete(newAccount);
                }
            }, null, false);
        }

        /// <summary>
        /// 1. Logs in as admin and browses to the My Documents folder.
        /// 2. Assert the folder is selected and the breadcrumb path is correct.
        /// 3. Reload the page by adding "clearsession" to the browser URL.
        /// 4. Assert the user is logged out and Login page is displayed. 
        /// 5. Enter username and password and Login.
        /// 6. Assert the My Documents folder is selected and breadcrumb path is correct.
        /// 7. Switch to the user portal.
        /// 8. Logs in as created user from API through the URL with clearsession. 
        /// 9. Assert the folder tree default user portal folder is My Documents and breadcrumb path is correct.
        /// 10. Asserts the Folder from other user is not in Folder and user does not have permissions.
        /// </summary>
        [Test]
        public void ForceLogoutAndloginForANewUserSessionInOneWebRequest()
        {
            string folderToBrowse = "My Documents";
            // This is declared outside the lambda and starts as null, so the finally block at line
            // 711 can reach whatever GetNewAccount returned.
            Account accountToLogin = null;
            WebTestRunner.RunTest(driver =>
            {
                //Login as admin and do validation first.
                var homePage = new HomePage(driver, "43a5b706-3f49-11e4-bee1-902b3460db21", "List");
                // The page opens logged in as admin on the List page of the folder with this id.
                homePage.WaitUntilSpinnerGone();
                //Browse to My Documents folder
                homePage.LeftPanel.FolderTree.Click(folderToBrowse);
                homePage.WaitUntilSpinnerGone();
                //Asser wit and check the page
                homePage.LeftPanel.FolderTree.AssertSelectedNode(folderToBrowse, $"Fail: Folder with name: {folderToBrowse} does not get selected after clicking on it.", 10);
                // Both the admin's checks, before and after clearsession, expect the same
                // breadcrumb, which shows that logging in again restores the same folder.
                string expectedBreadCrumbPath = "Users>admin@portal.example Home";
                homePage.TopBar.NavigationBar.AssertBreadCrumbPath(expectedBreadCrumbPath, $"Fail: BreadCrumb path is not matching after click on {folderToBrowse} folder");

                //Now reload the page by adding "&clearsession=true" in to the URL.
                homePage.NavigateToURL($"{homePage.GetCurrentURL()}&clearsession=true");
                homePage.WaitUntilSpinnerGone();

                //Validate login page to be displayed after clear session.
                LoginPage loginPage = new LoginPage(homePage);
                // Passing clearsession=true alone, without credentials, must end the admin session
                // and show the login form.
                FrameworkUnitTestAssertion.Assert(loginPage.IsPageDisplayed(10), "Fail: When passing clearsession=true in the URL it is not logging you out");

                //Enter admin credentials and Make sure the same folder My Documents is selected and login page after login successfully
                homePage = loginPage.DoLogin("admin@portal.example", "admin");
                homePage.WaitUntilSpinnerGone();
                //Browse to My Documents folder
                homePage.LeftPanel.FolderTree.Click(folderToBrowse);
                homePage.WaitUntilSpinnerGone();
                //Asser wit and check the page
                homePage.LeftPanel.FolderTree.AssertSelectedNode(folderToBrowse, $"Fail: Folder with name: {folderToBrowse} does not get selected after clicking on it.", 10);
                homePage.TopBar.NavigationBar.AssertBreadCrumbPath(expectedBreadCrumbPath, $"Fail: BreadCrumb path is not matching after click on {folderToBrowse} folder");

                //Now switch to the user portal.
                homePage = WebTestsHelper.SwitchToUserPortal(homePage, driver);
                //Now Login as user created from API, this user does not have permissions for admin users private folder.
                try
                {
                    // This account is created through the API and has no rights on the admin's
                    // private folders.
                    accountToLogin = Helpers.GetNewAccount();
                    FrameworkUnitTestAssertion.AssertNotNull(accountToLogin, "Fail: Account can not be null");
                    // The credentials and clearsession travel in one URL. The admin session is
                    // replaced by the new user's session in a single request, with no login form
                    // shown in between.
                    homePage.NavigateToURL($"{Helpers.GetBaseUrl()}/?userid={accountToLogin.EmailAddress}&password={accountToLogin.GetPassword(accountToLogin)}&clearsession=true");
                    homePage.WaitUntilSpinnerGone();
                    homePage = new HomePage(driver);
                    //Validate folder tree focus and see if current users default folder is navigated to.
                    homePage.LeftPanel.FolderTree.AssertSelectedNode(folderToBrowse, $"Fail: User {accountToLogin.EmailAddress} default folder with name: {folderToBrowse} does not selected after login.", 10);
                    //Validate the breadcrumbs path is showing the current user not Admin.
                    expectedBreadCrumbPath = $"{accountToLogin.EmailAddress} Home";
                    homePage.TopBar.NavigationBar.AssertBreadCrumbPath(expectedBreadCrumbPath, $"Fail: BreadCrumb path is not matching after click on {folderToBrowse} folder");
                    //Check the User Test Folder is not displayed.
                    folderToBrowse = "User Test Folder";
                    // This folder belongs to the admin side. The new user has no permissions on
                    // it, so it is expected to be absent from the tree.
                    FrameworkUnitTestAssertion.Assert(homePage.LeftPanel.FolderTree.IsNodeVisible(folderToBrowse, false, 5), $"Fail: Folder with name: {folderToBrowse} should not be displayed for User {accountToLogin.EmailAddress}");
                }
                finally
                {
                    // Delete account created for Login.
                    var account = new ORM<Account>();
                    account.Delete(accountToLogin);
                }
            }, null, false);
        }

        /// <summary>
        /// Following assertion are considered for this test:
        /// 1. Navigate to login page, click on forget password, default selection of radio button is done correctly for reset password.
        /// 2. Asserts the user navigated to password assistance page after clicking on forget password link.
        /// 3. Enter wrong user name and validate that password assistance failed to proceed.
        /// 4. Enter correct username and submit to assert the confirmation message displayed.
        /// 5. Click on back the login page to assert the login page is loaded.
        /// 6. Click on forget password link to display password assistance page again.
        /// 7. Select answer security question radio button and assert it is selected.
        /// 8. Enter username to check answer security question validation, press enter to assert answer security question page.
        /// 9. Enters security answer, assert security answer must be validation.
        /// 10. Enter wrong security answer to assert Incorrect validation.
        /// 11. Enter correct security answer to assert Change password page.
        /// 12. Enter wrong new and confirm password to assert confirmation password is not matching validation on blur.
        /// 13. Enter correct and confirm correct new and confirm password to assert confirmation message.
        /// 14. Click on back to login to portal page to click and assert the login page displayed.
        /// 15. Finally, login with new password to portal and assert correct username of non admin user is displayed on the portal header.
        /// 16. Delete the account created at finally block.
        /// </summary>
        [Test]
        public void ForgetPasswordAssistanceTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                // This answer must match the value typed at line 798. The value at line 794 is
                // kept shorter on purpose so it fails.
                string userSecurityAnswer = "JustCreatedAccount";
                // The security question and answer are set on this account before the
                // forgot-password flow uses them.
                Account newNonAdminAccount = WebElementHelper.CreateNewAccount(true);

                //Set security question also for an account.
                newNonAdminAccount.SecurityQuestion = "What's your name?";
                newNonAdminAccount.SecurityAnswer = userSecurityAnswer;
                try
                {
                    var loginPage = new LoginPage(driver);
                    FrameworkUnitTestAssertion.Assert(loginPage.IsPageDisplayed(5), "Fail : Login page is not loaded when navigating on it via URL.");

                    loginPage.ForgotPassword();
                    var passwordAssistance = new PasswordAssistancePage(loginPage);
                    FrameworkUnitTestAssertion.Assert(passwordAssistance.IsLoaded(10), "Fail: 'Password Assistance' page is not loaded when clicked on the forget password link.");

                    // The reset-password option is expected to be selected by default, before any
                    // choice is made.
                    FrameworkUnitTestAssertion.Assert(passwordAssistance.IsValueMatchedWithWait(ResetOptions.ResetPassword, true, 10), "Fail: 'Reset the Password' option is not selected by default on the 'Password Assistance' page.");
                    // An address that has no account must produce the generic failure message
                    // rather than a confirmation.
                    passwordAssistance.UserName = "asd@g.com";
                    passwordAssistance.Submit();
                    passwordAssistance.WaitUntilSpinnerGone();

                    passwordAssistance = new PasswordAssistancePage(loginPage);
                    passwordAssistance.AssertUserNameValidation("Password Assistance failed to proceed", "Fail: Correct validation is not displayed when entered email of user which is not present.");

                    passwordAssistance.UserName = newNonAdminAccount.EmailAddress;
                    passwordAssistance.Submit();

                    // The confirmation message must name the address that was submitted.
                    passwordAssistance.AssertConfirmationMesssage($"Reset password link has been sent to '{newNonAdminAccount.EmailAddress}'", "Fail:  Not getting expected confirmation message, after submitting value on 'Password Assistance' page");

                    passwordAssistance.BackToLoginPage();
                    loginPage = new LoginPage(passwordAssistance);
                    FrameworkUnitTestAssertion.Assert(loginPage.IsPageDisplayed(5), "Fail: Login page is not displayed when clicked on 'Back To Login Page' link present on the 'Password Assistance' page.");

                    loginPage.ForgotPassword();
                    passwordAssistance = new PasswordAssistancePage(loginPage);
                    FrameworkUnitTestAssertion.Assert(passwordAssistance.IsLoaded(10), "Fail: 'Password Assistance' page is not loaded when clicked on the forget password link.");

                    // Choosing the security question path changes what the next Submit does with
                    // the user name.
                    passwordAssistance.SetValue(ResetOptions.AnswerSecurityQuestion, true);
                    FrameworkUnitTestAssertion.Assert(passwordAssistance.IsValueMatchedWithWait(ResetOptions.AnswerSecurityQuestion, true, 10), "Fail: 'Answer Security Question' option is not selected after selecting it.");

                    // This account exists but has no security question, so the security question
                    // path must fail with the same message.
                    passwordAssistance.UserName = "designer@portal.example";
                    passwordAssistance.Submit();
                    passwordAssistance.WaitUntilSpinnerGone();
                    passwordAssistance = new PasswordAssistancePage(loginPage);

                    passwordAssistance.AssertUserNameValidation("Password Assistance failed to proceed", "Fail: Correct validation is not displayed when entered email of user which does not has any security question.");

                    passwordAssistance.UserName = newNonAdminAccount.EmailAddress;
                    passwordAssistance.Submit();
                    passwordAssistance.AssertSecurityQuestionAnswerPageLoaded(10);

                    // The question shown must be the one set on the account at line 744.
                    passwordAssistance.AssertSecurityQuestion("What's your name?", 5);
                    passwordAssistance.Submit();
                    // Submitting with no answer must first raise the required-answer message.
                    passwordAssistance.AssertSecurityAnswerValidation("Security Answer is required.", "Fail: Not getting expected validation when clicking on submit without entering answer.", 10);

                    // "JustCreated" is a prefix of the real answer, so a partial answer must be
                    // rejected as incorrect.
                    passwordAssistance.EnterSecurityAnswer("JustCreated");
                    passwordAssistance.Submit();
                    passwordAssistance.AssertSecurityAnswerValidation("Incorrect Security Answer", "Fail: Not getting expected validation when clicking on submit after entering wrong answer.", 10);

                    passwordAssistance.EnterSecurityAnswer(userSecurityAnswer);
                    passwordAssistance.Submit();
                    var changePassword = new ChangePasswordPage(passwordAssistance);
                    FrameworkUnitTestAssertion.Assert(changePassword.IsLoaded(10), "Fail: Change password page is not loaded after entering correct security answer.");

                    // The two values differ only in the last character, so only the mismatch rule
                    // can fail here.
                    changePassword.NewPassword = "abc123";
                    changePassword.ConfirmPassword = "abc12";
                    changePassword.Submit();
                    changePassword.WaitUntilSpinnerGone();

                    // The page model is rebuilt so that the validation is read from the
                    // re-rendered change password page.
                    changePassword = new ChangePasswordPage(passwordAssistance);
                    FrameworkUnitTestAssertion.Assert(changePassword.IsLoaded(10), "Fail: Change password page is not loaded again, when entered wrong confirm password.");
                    changePassword.AssertConfirmPasswordValidation("Passwords must match", "Fail: Not getting correct validation message when New Password and Confirm Password is not matching.");

                    changePassword.NewPassword = "abc123";
                    changePassword.ConfirmPassword = "abc123";
                    changePassword.Submit();

                    // This success text differs from the upper-case message at line 362 because it
                    // is shown on a different page.
                    changePassword.AssertConfirmationMesssage("Your password has been changed successfully", "Fail: Not getting expected confirmation message after entering correct new & confirm password.");

                    changePassword.BackToLoginPage();
                    loginPage = new LoginPage(passwordAssistance);
                    FrameworkUnitTestAssertion.Assert(loginPage.IsPageDisplayed(5), "Fail: Login page is not displayed when clicked on 'Back To Login Page' link present on change password confirmation page.");

                    // The new password "abc123" must log the account in.
                    loginPage.DoLogin(newNonAdminAccount.EmailAddress, "abc123");
                    loginPage.WaitForPortalSpinner();

                    var nonAdminHomePage = new HomePage(driver);
                    // The title "DECISIONS", as opposed to "DECISIONS STUDIO" at line 512, tells
                    // the user portal apart from the studio.
                    nonAdminHomePage.TopBar.Header.AssertTitle("DECISIONS", "Fail: Non admin user is not navigated to the User Portal after login.", 10);

                    string actualUserName = nonAdminHomePage.TopBar.Header.UserName;
                    FrameworkUnitTestAssertion.Assert(actualUserName == newNonAdminAccount.EmailAddress, $"Fail: User name on portal header is not matching when logged in after changing the password, Expected '{newNonAdminAccount.EmailAddress}' but Getting '{actualUserName}'.");
                }
                finally
                {
                    ((DynamicORM)new ORM<Account>()).Delete(newNonAdminAccount, true);
                }
            }, null, false);
        }
    }
}
