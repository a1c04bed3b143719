/*
 * Checks that after a flow runs for a newly created designer-group account, that account must
 * change its password at next login. The test logs in as the new user and checks the header and
 * selected folder. It then starts the flow synchronously, refreshes, and goes through the login
 * and change-password pages for a wrong old password, a mismatched confirmation and a correct
 * change. It finishes by logging in with the new password. A new page model is built after each
 * navigation. The finally block deletes the created account whether or not an assertion fails.
 */
using JaltaTec.UnitTests.Tests;
using Decisions.UnitTests.Web.PageModels;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium.Remote;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.FlowSteps
{
    /// <summary>
    /// One test fixture. Its only test runs inside WebTestRunner.RunTest with the supplied driver.
    /// </summary>
    [FrameworkUnitTestCategory("Flow Steps", "Update Entity")]
    [TestFixture]
    public class UpdateEntityStepTest : BaseUnitTest
    {
        [Test]
        public void MustChangePasswordOnNextLoginTest()
        {
            WebTestRunner.RunTest((driver) =>
            {
                //SetupTest
                string userName = "QSZ159875321";
                // The email address built from the user name is what the user logs in with and
                // what the header and change-password page are expected to show.
                string emailAddress = userName + "@mailbox.example";
                string password = "admin123";
                // The account is created before the try, so the finally block runs only when there
                // is an account to delete.
                Account newAccount = AccountTestUtility.AddNewAccountInDesignerGroup(userName, emailAddress, password);
                try
                {
                    // Login with newly created user
                    HomePage homePage = new HomePage(driver, "MY__DESIGNS__FOLDER__ID", "List", emailAddress, password);
                    homePage.WaitForPortalSpinner();
                    string resultName = homePage.TopBar.Header.UserName;

                    FrameworkUnitTestAssertion.Assert(resultName == emailAddress, "Fail: User name on portal header is not matching when logged in with new user, Expected '" + emailAddress + "' but Getting '" + resultName + "'.");

                    string selectedFolder = homePage.LeftPanel.FolderTree.SelectedNode;

                    // After logging in to the designs folder, 'My Apps' is expected to be the
                    // selected folder.
                    FrameworkUnitTestAssertion.Assert(selectedFolder == "My Apps", "Fail: 'My Apps' designer folder is not displayed as selected on folder tree after navigating to it, getting selected folder as '" + selectedFolder + "'");

                    // Runs synchronously, so the flow has finished before the browser refresh
                    // below. The later steps expect the account then to require a password change.
                    TorveNor.Design.Flow.FlowEngine.StartSyncFlow("6950c0c8-1838-11eb-9b2a-0c9d9266b5e4");

                    //Check if change password page is loaded after refreshing the tab when the UpdateEntityStepTestUser's setting "Must change password on next login" is true.
                    homePage.RefreshBrowser();
                    homePage.WaitForPortalSpinner();

                    LoginPage loginPage = new LoginPage(homePage);
                    // After the refresh, the login page must be shown before the same credentials
                    // are entered again.
                    FrameworkUnitTestAssertion.Assert(loginPage.IsPageDisplayed(5), "Fail : Login page is not displayed when refreshing browser tab after changing user's account setting.");
                    loginPage.DoLogin(emailAddress, password); 

                    // The login should land on the change-password page rather than the portal, so
                    // a change-password page model is built here.
                    ChangePasswordPage changePasswordPage = new ChangePasswordPage(homePage);
                    FrameworkUnitTestAssertion.Assert(changePasswordPage.IsLoaded(10), "Fail: Change password page is not loaded, when login with a user whose 'Must Change Password On Next Login' setting is set to true.");

                    //Check if login page is displayed on clicking "back to login page" button.
                    changePasswordPage.BackToLoginPage();
                    changePasswordPage.WaitUntilSpinnerGone();
                    // A new login page model is built after each navigation instead of reusing the
                    // earlier one.
                    loginPage = new LoginPage(homePage);
                    FrameworkUnitTestAssertion.Assert(loginPage.IsPageDisplayed(5), "Fail : Login page is not displayed when clicking on the 'Back To Login Page' link present on the change password page.");

                    loginPage.DoLogin(emailAddress, password);
                    changePasswordPage = new ChangePasswordPage(homePage);
                    FrameworkUnitTestAssertion.Assert(changePasswordPage.IsLoaded(10), "Fail: Change password page is not loaded, when login with a user whose 'Must Change Password On Next Login' setting is set to true.");

                    // The change-password page must show the same user name the header showed
                    // before.
                    resultName = changePasswordPage.UserName;
                    FrameworkUnitTestAssertion.Assert(resultName == emailAddress, "Fail: Not getting correct user name on the change password page, expected '" + emailAddress + "' but getting " + resultName +".");

                    //Check if change password page is displayed on entering wrong old password and required validation is displayed correctly.
                    changePasswordPage.OldPassword = "admin";
                    // The wrong old password here must be rejected, even though the new and
                    // confirm values match.
                    changePasswordPage.NewPassword = "decisions";
                    changePasswordPage.ConfirmPassword = "decisions";
                    changePasswordPage.Submit();
                    changePasswordPage.WaitUntilSpinnerGone();

                    // The page is rebuilt after submitting, and the wrong old password must bring
                    // back the same page with a 'Wrong password.' validation.
                    changePasswordPage = new ChangePasswordPage(homePage);
                    FrameworkUnitTestAssertion.Assert(changePasswordPage.IsLoaded(10), "Fail: Change password page is not loaded again, when entered wrong password.");

                    changePasswordPage.AssertValidations(new[] { "Wrong password." });

                    //Check if change password page is displayed, when new password and confirm password is not matching.
                    changePasswordPage.OldPassword = password;
                    // The old password is now correct but the new and confirm values differ, so
                    // only the confirm-password validation should appear.
                    changePasswordPage.NewPassword = "decisions12";
                    changePasswordPage.ConfirmPassword = "decisions";
                    changePasswordPage.Submit();
                    changePasswordPage.WaitUntilSpinnerGone();

                    changePasswordPage = new ChangePasswordPage(homePage);
                    FrameworkUnitTestAssertion.Assert(changePasswordPage.IsLoaded(10), "Fail: Change password page is not loaded again, when entered new password and confirm password is not matching.");

                    changePasswordPage.AssertConfirmPasswordValidation("Password does not match.", "Fail: Not getting correct validation message when New Password and Confirm Password is not matching");

                    //Check if confirmation page is displayed when password is changed by submitting correct values,
                    changePasswordPage.OldPassword = password;
                    // The old password is correct and the new and confirm values match, so the
                    // change should succeed and show the confirmation text.
                    changePasswordPage.NewPassword = "decisions";
                    changePasswordPage.ConfirmPassword = "decisions";
                    changePasswordPage.Submit();
                    changePasswordPage.WaitUntilSpinnerGone();
                    changePasswordPage.AssertConfirmationMesssage("YOUR PASSWORD HAS BEEN CHANGED.", "Fail: Not getting expected confirmation message, after submitting value on change password page");

                    //Login with the new password.
                    changePasswordPage.BackToLoginPage();

                    loginPage = new LoginPage(homePage);
                    FrameworkUnitTestAssertion.Assert(loginPage.IsPageDisplayed(5), "Fail: Login page is not displayed when clicked on 'Click Here To Login' link present on change password confirmation page.");

                    // Logs in with the changed password. The original password should no longer be
                    // the one used from here on.
                    loginPage.DoLogin(emailAddress, "decisions");
                    homePage.WaitForPortalSpinner();

                    // homePage is rebuilt from the driver alone after login, before the header and
                    // folder tree are read again.
                    homePage = new HomePage(driver);

                    resultName = homePage.TopBar.Header.UserName;
                    FrameworkUnitTestAssertion.Assert(resultName == emailAddress, "Fail: User name on portal header is not matching when logged in after changing the password, Expected '" + emailAddress + "' but Getting '" + resultName + "'.");

                    selectedFolder = homePage.LeftPanel.FolderTree.SelectedNode;

                    FrameworkUnitTestAssertion.Assert(selectedFolder == "My Apps", "Fail: 'My Apps' designer folder is not displayed as selected on folder tree when login after changing the password, getting selected folder as '" + selectedFolder + "'");
                }
                finally
                {
                    //Cleanup
                    new TorveNor.Data.ORMapper.ORM<Account>().Delete(newAccount, true);
                }

            });
        }
    }
}
