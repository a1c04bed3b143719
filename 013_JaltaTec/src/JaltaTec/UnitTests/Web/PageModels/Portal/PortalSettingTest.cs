/*
 * Three Selenium UI tests check portal settings: automatic locking after a timeout, and a
 * collapsed folder tree on start for the user portal and for the studio portal. Each test creates
 * a new account, adds it to the administrators group, changes a value on the shared PortalSettings
 * object from ModuleSettingsAccessor and saves it, then drives the browser inside
 * WebTestRunner.RunTest. A finally block puts the saved original values back, saves again and
 * deletes the account, so a failing assertion does not leave changed settings for later tests.
 * HomePage objects are built again after each login, unlock or refresh before the next assertion
 * uses them.
 */
using System;
using System.Linq;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.Groups;
using TorveNor.ServiceLayer.Services.Portal;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.Extensions;
using TorveNor.Utilities.FrameworkUnitTests;
using JaltaTec.UnitTests.Tests.Utilities;
using JaltaTec.UnitTests.Web.PageModels.Action;
using JaltaTec.UnitTests.Web.PageModels.Portal;
using NUnit.Framework;
using OpenQA.Selenium.Remote;
using Welnotec.Core;
using ChromeSetting = TorveNor.Design.Flow.CoreSteps.ChromeSetting;

namespace JaltaTec.UnitTests.Web.PageModels.Portal
{
	[TestFixture]
	public partial class PortalSettingTest: BaseUnitTest
	{

			/// <summary>
			/// Sets auto lock to 8 seconds and opens the home page for the new account. It then
			/// waits for the lock screen and unlocks it as the same user, checking that the Chrome
			/// option and the collapsed panel survive the lock. After a second lock it signs in as
			/// a different user instead.
			/// </summary>
			[Test]
			public void PortalAutoLockTest()
			{
					WebTestRunner.RunTest((driver) =>
					{
						// These defaults are overwritten from the settings before anything is
						// changed, so the finally block restores exactly the values that were
						// there before the test.
						bool originalAutoLock = false;
						TimeSpan originalAutoLockTimeout = new TimeSpan();
						// Adding the new account to the administrators group gives it the rights
						// the portal checks rely on; the group is looked up by name in the current
						// user context.
						Account account = Helpers.GetNewAccount();
						Group administrators = GroupService.Instance.GetByGroupName(UserContextHolder.GetCurrent(), "ADMINISTRATORS");
						AccountService.Instance.AddAccountToGroups(UserContextHolder.GetCurrent(), account.AccountID, new[] { administrators.GroupId });
						// The test changes this instance and then calls SaveSettings; the finally
						// block uses the same instance to restore and save the original values.
						PortalSettings settings = ModuleSettingsAccessor<PortalSettings>.GetSettings();
						originalAutoLock = settings.AutoLockScreen;
						originalAutoLockTimeout = settings.AutoLockTimeout;
						settings.AutoLockScreen = true;
						// The 8-second timeout is below the 10-second waits for the lock screen
						// further down, so raising it or shortening those waits makes the lock
						// assertions fail.
						settings.AutoLockTimeout = TimeSpan.FromSeconds(8);
						// From this save onward the settings are changed, and the finally block
						// below is responsible for undoing them.
						ModuleSettingsAccessor<PortalSettings>.SaveSettings();
						try
						{
								// The home page is opened directly for the new account with the
								// folder tree collapsed and the top bar shown. It opens on the
								// MyTaskList page in the inbox folder.
								var options = new HomePageOptions()
								{
									ChromeOption = ChromeSetting.TopBarFolderTreeCollapsed,
									FolderId = "INBOX_FOLDER_ID",
									PageName = "MyTaskList",
									UserId = account.EmailAddress,
									Password = account.GetPassword(account)
								};
							  HomePage homePage = new HomePage(driver, options);
								// Waiting for the spinner first means the URL and the panel state
								// are read from the loaded page, not from a page still in
								// transition.
								homePage.WaitForPortalSpinner();
                // The assertion expects the Chrome parameter in the URL to read
                // TopBarFolderTreeCollapsed, as the options request.
                string currenUrl = WebTestsHelper.GetUrlParameterValue(homePage.GetCurrentURL(), "Chrome");
								// currenUrl holds only the value of the Chrome query parameter,
								// which is compared with the chrome setting requested in the
								// options.
								FrameworkUnitTestAssertion.Assert(currenUrl.Equals("TopBarFolderTreeCollapsed"), $"Fail: URL does not contains given chrome option, URL = {driver.Url}, chrome=TopBarFolderTreeCollapsed");
								// A collapsed folder tree shows as a hidden left panel.
								FrameworkUnitTestAssertion.Assert(!homePage.LeftPanel.IsDisplayed(), "Fail: Expected left panel to be collapsed, but its not collapsed.");

								//Wait till auto lock happened
								PortalLockLoginPage portalLockLoginPage = new PortalLockLoginPage(homePage);
								// No input happens between loading and this wait, so a lock screen
								// within 10 seconds can only come from the 8-second auto lock.
								FrameworkUnitTestAssertion.Assert(portalLockLoginPage.IsPageDisplayed(10), "Fail : After setting portal auto lock to 8 second, Portal does not get lock after 10 second.");
								// The lock screen keeps the locked user's name and asks only for
								// the password, so unlocking uses the same account's password.
								portalLockLoginPage.AssertUserName(account.EmailAddress, "Fail: Not getting expected user name on auto lock portal login page.");
								portalLockLoginPage.Password = account.GetPassword(account);
								portalLockLoginPage.Login();
								homePage.WaitForPortalSpinner();

								//As navigate back to home page from PortalLockLoginPage, It shows StudioPage, So re-intailizing HomePage
								homePage = new HomePage(driver);
								// After unlocking, the header must still show the same account,
								// and the Chrome parameter and collapsed panel must be the same as
								// before the lock.
								FrameworkUnitTestAssertion.Assert(homePage.TopBar.Header.UserName == account.EmailAddress, $"Fail: User name on portal header is not matching when logged in. after execution of portal auto lock, Expected '{account.EmailAddress}'but Getting '{homePage.TopBar.Header.UserName}'.");
								currenUrl = WebTestsHelper.GetUrlParameterValue(homePage.GetCurrentURL(), "Chrome");
								FrameworkUnitTestAssertion.Assert(currenUrl.Equals("TopBarFolderTreeCollapsed"), $"Fail: URL does not contains given chrome option, URL = {driver.Url}, chrome=TopBarFolderTreeCollapsed");
								FrameworkUnitTestAssertion.Assert(!homePage.LeftPanel.IsDisplayed(), "Fail: Expected left panel to be collapsed, but its not collapsed.");
								// A fresh lock page object bound to the new HomePage waits for the
								// second auto lock, again allowing up to 10 seconds.
								portalLockLoginPage = new PortalLockLoginPage(homePage);
								FrameworkUnitTestAssertion.Assert(portalLockLoginPage.IsPageDisplayed(10), "Fail : After setting portal auto lock to 8 second, Portal does not get lock after 10 second time.");
								// Choosing a different user leaves the lock screen for the full
								// login page instead of unlocking.
								portalLockLoginPage.SignInWithDifferentUser();
								LoginPage loginPage = new LoginPage(homePage);
								FrameworkUnitTestAssertion.Assert(loginPage.IsPageDisplayed(5), "Fail : After clicking on 'Sign In With Different User' button, login page is not displayed.");
								// The test logs in as a fixed administrative account; the header
								// check below expects that same user name.
								loginPage.DoLogin("admin@portal.example", "admin");
								homePage.WaitForPortalSpinner();
								homePage = new HomePage(driver);
								FrameworkUnitTestAssertion.Assert(homePage.TopBar.Header.UserName == "admin@portal.example", $"Fail: User name on portal header is not matching when logged in after clicking on 'Sign In With Different User' button, Expected 'admin@portal.example'but Getting '{homePage.TopBar.Header.UserName}'.");
								// The other account lands on the studio portal, which the header
								// title check confirms.
								homePage.TopBar.Header.AssertTitle("DECISIONS STUDIO", "Fail: User is not navigated to Studio Portal");
						}
						finally
						{
							// Runs even when an assertion above throws: both lock values go back
							// and are saved before the temporary account is deleted.
							settings.AutoLockScreen = originalAutoLock;
							settings.AutoLockTimeout = originalAutoLockTimeout;
							ModuleSettingsAccessor<PortalSettings>.SaveSettings();
							new ORM<Account>().Delete(account);
						}
				});
		  }

			/// <summary>
			/// Turns on the collapsed-tree setting for the user portal, logs in through the user
			/// portal path and checks the panel over time. It starts collapsed, stays open after a
			/// manual expand and a folder change, collapses again after a refresh or an unlock, and
			/// stays expanded in the studio portal, whose setting is untouched.
			/// </summary>
			[Test]
			public void CollapsedTreeOnStartForUserPortalTest()
			{
					WebTestRunner.RunTest((driver) =>
					{ 
						  // Holds the setting's value from before the test so the finally block
						  // can restore it.
						  bool originalValue = false;
						  Account account = Helpers.GetNewAccount();
							Group administrators = GroupService.Instance.GetByGroupName(UserContextHolder.GetCurrent(), "ADMINISTRATORS");
							AccountService.Instance.AddAccountToGroups(UserContextHolder.GetCurrent(), account.AccountID, new[] { administrators.GroupId });

							PortalSettings settings = ModuleSettingsAccessor<PortalSettings>.GetSettings();
							originalValue = settings.CollapsedTreeOnStartUserPortal;
							settings.CollapsedTreeOnStartUserPortal = true;
							ModuleSettingsAccessor<PortalSettings>.SaveSettings();
              try
						  {
								  LoginPage loginPage = new LoginPage(driver);
								  // The "/H" path makes the login land on the user portal, which
								  // the title check below confirms; a plain login in the studio
								  // test lands on the studio instead.
								  loginPage.NavigateToURL(Helpers.GetBaseUrl() + "/H");
							    HomePage homePage = loginPage.DoLogin(account.EmailAddress, account.GetPassword(account));
							    homePage.WaitForPortalSpinner();
							    homePage.TopBar.Header.AssertTitle("DECISIONS", "Fail:  User is not navigated to User Portal");
							    string currentURL = WebTestsHelper.GetUrlParameterValue(homePage.GetCurrentURL(), "Chrome");
							    FrameworkUnitTestAssertion.Assert(currentURL.Equals("TopBarFolderTreeCollapsed"), $"Fail : After passing value as true to 'CollapsedTreeOnStartUserPortal', When logging into user portal with new created user then the url does not contains expected parameter 'TopBarFolderTreeCollapsed', Url = {homePage.GetCurrentURL()}");
							    FrameworkUnitTestAssertion.Assert(homePage.TopBar.Header.UserName == account.EmailAddress, $"Fail: User name on portal header is not matching when logged in with new user, Expected '{account.EmailAddress}'but Getting '{homePage.TopBar.Header.UserName}'.");
							    FrameworkUnitTestAssertion.Assert(!homePage.LeftPanel.IsDisplayed(), "Fail : After passing value as true to 'CollapsedTreeOnStartUserPortal', When logging into user portal with new created user then expected left panel to be collapsed, but its not collapsed.");
							    // Expanding the panel by hand does not drop the Chrome parameter;
							    // the next assertions check both the parameter and the open panel.
							    homePage.ClickOnLeftPanelSwitchIcon();
							    FrameworkUnitTestAssertion.Assert(homePage.LeftPanel.IsDisplayed(), "Fail : Left panel is not expanded after clicking on the left panel switch icon.");
							    homePage.LeftPanel.FolderTree.Click("My Documents");
							    currentURL = WebTestsHelper.GetUrlParameterValue(homePage.GetCurrentURL(), "Chrome");
							    FrameworkUnitTestAssertion.Assert(currentURL.Equals("TopBarFolderTreeCollapsed"), $"Fail : After passing value as true to 'CollapsedTreeOnStartUserPortal', when navigating to My Documents folder then the url does not contains expected parameter 'TopBarFolderTreeCollapsed', Url = {homePage.GetCurrentURL()}");
							    FrameworkUnitTestAssertion.Assert(homePage.LeftPanel.IsDisplayed(),"Fail :After navigating to My documents folder, expected left panel to be expanded but its not.");
							    // After the refresh the page is rebuilt and waited on. The Chrome
							    // parameter still in the URL makes the panel start collapsed
							    // again, even though it was open before the refresh.
							    homePage.RefreshBrowser();
							    homePage = new HomePage(driver);
							    homePage.WaitForPortalSpinner();
							    currentURL = WebTestsHelper.GetUrlParameterValue(homePage.GetCurrentURL(), "Chrome");
							    FrameworkUnitTestAssertion.Assert(currentURL.Equals("TopBarFolderTreeCollapsed"), $"Fail : After passing value as true to 'CollapsedTreeOnStartUserPortal', when navigating to My Documents folder and refreshing browser then the url does not contains expected parameter 'TopBarFolderTreeCollapsed', Url = {homePage.GetCurrentURL()}");
							    FrameworkUnitTestAssertion.Assert(!homePage.LeftPanel.IsDisplayed(), "Fail : When refreshing browser after navigating to next folder, then expected left panel to be collapsed, but its not collapsed.");
							    homePage.ClickOnLeftPanelSwitchIcon();
							    FrameworkUnitTestAssertion.Assert(homePage.LeftPanel.IsDisplayed(), "Fail : Left panel is not expanded after clicking on the left panel switch icon.");
							    // Locks the portal by hand from the account menu instead of
							    // waiting for a timeout, so a 5-second wait for the lock screen is
							    // enough.
							    homePage.TopBar.Header.ClickOnAccountIcon();
							    PortalActionsMenu portalActionsMenu = new PortalActionsMenu(driver);
							    FrameworkUnitTestAssertion.Assert(portalActionsMenu.IsVisibleWithWait(5), "Fail: Action menu is not displayed after clicking on account icon.");
							    FrameworkUnitTestAssertion.Assert(portalActionsMenu.HasActionPresent("Lock Portal", 5), "Fail : 'Lock Portal' action is not present on account action menu");
							    portalActionsMenu.ClickOnAction("Lock Portal");
							    PortalLockLoginPage portalLockLoginPage = new PortalLockLoginPage(homePage);
							    FrameworkUnitTestAssertion.Assert(portalLockLoginPage.IsPageDisplayed(5), "Fail : Login page is not displayed,when clicked on 'Lock Portal' account action.");
							    portalLockLoginPage.AssertUserName(account.EmailAddress, "Fail: Not getting expected user name on portal lock login page");
							    portalLockLoginPage.Password = account.GetPassword(account);
							    portalLockLoginPage.Login();
							    //As navigate back to home page from PortalLockLoginPage, It shows StudioPage, So re-intailizing HomePage
							    homePage.WaitForPortalSpinner();
							    homePage = new HomePage(driver);
							    // Unlocking reloads the portal, and the setting makes the panel
							    // start collapsed again.
							    FrameworkUnitTestAssertion.Assert(!homePage.LeftPanel.IsDisplayed(), "Fail : After passing value as true to 'CollapsedTreeOnStartUserPortal', When logging into user portal after portal lock then expected left panel to be collapsed, but its not collapsed.");
							    homePage.TopBar.Header.ClickOnAccountIcon();
							    portalActionsMenu = new PortalActionsMenu(driver);
							    FrameworkUnitTestAssertion.Assert(portalActionsMenu.IsVisibleWithWait(5), "Fail: Action menu is not displayed after clicking on account icon.");
							    FrameworkUnitTestAssertion.Assert(portalActionsMenu.HasActionPresent("Logout", 5), "Fail : 'Logout' action is not present on account action menu");
							    // Logging out should bring up the login page, checked before the
							    // test switches to the other portal.
							    portalActionsMenu.ClickOnAction("Logout");
							    LoginPage logoutLoginPage = new LoginPage(homePage);
							    FrameworkUnitTestAssertion.Assert(logoutLoginPage.IsPageDisplayed(5), "Fail : Login page is not displayed,when clicked on 'logout' portal action.");
							    // While logged out, going to the studio path shows the login page
							    // again, and logging in there opens the studio portal.
							    logoutLoginPage.NavigateToURL(Helpers.GetBaseUrl() + "/StudioH");
							    logoutLoginPage = new LoginPage(homePage);
							    FrameworkUnitTestAssertion.Assert(logoutLoginPage.IsPageDisplayed(5), "Fail : Login page is not displayed,when clicked on 'logout' portal action and navigating to studio portal via url.");
							    loginPage.DoLogin(account.EmailAddress, account.GetPassword(account));
							    homePage.WaitForPortalSpinner();
							    homePage = new HomePage(driver);
							    homePage.TopBar.Header.AssertTitle("DECISIONS STUDIO", "Fail: User is not navigated to Studio Portal");
							    // Only the user portal setting was changed, so the studio portal
							    // must open with the left panel expanded.
							    FrameworkUnitTestAssertion.Assert(homePage.LeftPanel.IsDisplayed(), "Fail : After passing value as true to 'CollapsedTreeOnStartUserPortal', When logging into studio portal then expected left panel to be expanded, but its not expanded.");
						  }
						  finally
						  {
							  // Restores and saves the original user portal value, then deletes
							  // the temporary account, whether or not the steps above passed.
							  settings.CollapsedTreeOnStartUserPortal = originalValue;
							  ModuleSettingsAccessor<PortalSettings>.SaveSettings();
							  new ORM<Account>().Delete(account);
						  }
					});
			}


			/// <summary>
			/// Mirrors the user portal test for the studio setting. A plain login takes the
			/// administrator account to the studio, where the panel must start collapsed, and after
			/// logout the user portal path must show an expanded panel because its own setting is
			/// untouched.
			/// </summary>
			[Test]
			public void CollapsedTreeOnStartForStudioPortalTest()
			{
					WebTestRunner.RunTest((driver) =>
					{
						  bool originalValue = false;
							Account account = Helpers.GetNewAccount();
							Group administrators = GroupService.Instance.GetByGroupName(UserContextHolder.GetCurrent(), "ADMINISTRATORS");
						  AccountService.Instance.AddAccountToGroups(UserContextHolder.GetCurrent(), account.AccountID,new[] { administrators.GroupId });
						  PortalSettings settings = ModuleSettingsAccessor<PortalSettings>.GetSettings();
						  originalValue = settings.CollapsedTreeOnStartStudio;
						  settings.CollapsedTreeOnStartStudio = true;
						  ModuleSettingsAccessor<PortalSettings>.SaveSettings();
              try
						  {
								  LoginPage loginPage = new LoginPage(driver);
								  // No path is given before logging in, and the title check below
								  // expects the studio portal for a member of the administrators
								  // group.
								  HomePage homePage = loginPage.DoLogin(account.EmailAddress, account.GetPassword(account));
								  homePage.WaitForPortalSpinner();
								  homePage.TopBar.Header.AssertTitle("DECISIONS STUDIO", "Fail: User is not navigated to Studio Portal after login when user is in administrator group");
								  string currentURL = WebTestsHelper.GetUrlParameterValue(homePage.GetCurrentURL(), "Chrome");
								  FrameworkUnitTestAssertion.Assert(currentURL.Equals("TopBarFolderTreeCollapsed"), $"Fail : After passing value as true to 'CollapsedTreeOnStartStudio', When logging in to studio portal with new created user then the url does not contains expected parameter 'TopBarFolderTreeCollapsed', Url = {homePage.GetCurrentURL()}");
								  FrameworkUnitTestAssertion.Assert(homePage.TopBar.Header.UserName == account.EmailAddress, $"Fail: User name on portal header is not matching when logged in with new user, Expected '{account.EmailAddress}'but Getting '{homePage.TopBar.Header.UserName}'.");
								  FrameworkUnitTestAssertion.Assert(!homePage.LeftPanel.IsDisplayed(), "Fail : After passing value as true to 'CollapsedTreeOnStartStudio', When logging into studio portal with new created user then expected left panel to be collapsed, but its not collapsed.");
								  homePage.ClickOnLeftPanelSwitchIcon();
								  FrameworkUnitTestAssertion.Assert(homePage.LeftPanel.IsDisplayed(), "Fail : Left panel is not expanded after clicking on the left panel switch icon.");
								  homePage.LeftPanel.FolderTree.Click("My Documents");
								  currentURL = WebTestsHelper.GetUrlParameterValue(homePage.GetCurrentURL(), "Chrome");
								  FrameworkUnitTestAssertion.Assert(currentURL.Equals("TopBarFolderTreeCollapsed"), $"Fail : After passing value as true to 'CollapsedTreeOnStartStudio', when navigating to My Documents folder then the url does not contains expected parameter 'TopBarFolderTreeCollapsed', Url = {homePage.GetCurrentURL()}");
								  FrameworkUnitTestAssertion.Assert(homePage.LeftPanel.IsDisplayed(),"Fail :After navigating to My documents folder, expected left panel to be expanded but its not.");
								  // The refresh drops the manual expand; with the Chrome parameter
								  // still in the URL the rebuilt page must show the panel
								  // collapsed.
								  homePage.RefreshBrowser();
								  homePage = new HomePage(driver);
								  homePage.WaitForPortalSpinner();
								    currentURL = WebTestsHelper.GetUrlParameterValue(homePage.GetCurrentURL(), "Chrome");
								    FrameworkUnitTestAssertion.Assert(currentURL.Equals("TopBarFolderTreeCollapsed"), $"Fail : After passing value as true to 'CollapsedTreeOnStartStudio', when navigating to My Documents folder and refreshing browser then the url does not contains expected parameter 'TopBarFolderTreeCollapsed', Url = {homePage.GetCurrentURL()}");
								  FrameworkUnitTestAssertion.Assert(!homePage.LeftPanel.IsDisplayed(), "Fail : When refreshing browser after navigating to next folder, then expected left panel to be collapsed, but its not collapsed.");
								  homePage.ClickOnLeftPanelSwitchIcon();
								  FrameworkUnitTestAssertion.Assert(homePage.LeftPanel.IsDisplayed(), "Fail : Left panel is not expanded after clicking on the left panel switch icon.");
								  homePage.TopBar.Header.ClickOnAccountIcon();
								  PortalActionsMenu portalActionsMenu = new PortalActionsMenu(driver);
								  FrameworkUnitTestAssertion.Assert(portalActionsMenu.IsVisibleWithWait(5), "Fail: Action menu is not displayed after clicking on account icon.");
								  FrameworkUnitTestAssertion.Assert(portalActionsMenu.HasActionPresent("Lock Portal", 5), "Fail : 'Lock Portal' action is not present on account action menu");
								  // As in the user portal test, the portal is locked from the
								  // account menu, so the lock screen is expected within 5 seconds.
								  portalActionsMenu.ClickOnAction("Lock Portal");
								  PortalLockLoginPage portalLockLoginPage = new PortalLockLoginPage(homePage);
								  FrameworkUnitTestAssertion.Assert(portalLockLoginPage.IsPageDisplayed(5), "Fail : Login page is not displayed,when clicked on 'Lock Portal' account action.");
								  portalLockLoginPage.AssertUserName(account.EmailAddress, "Fail: Not getting expected user name on portal lock login page");
								  portalLockLoginPage.Password = account.GetPassword(account);
								  portalLockLoginPage.Login();
								  //As navigate back to home page from PortalLockLoginPage, It shows StudioPage, So re-intailizing HomePage
								  homePage.WaitForPortalSpinner();
								  homePage = new HomePage(driver);
								  // After unlocking, the studio setting makes the panel start
								  // collapsed again.
								  FrameworkUnitTestAssertion.Assert(!homePage.LeftPanel.IsDisplayed(), "Fail : After passing value as true to 'CollapsedTreeOnStartStudio', When logging in after portal lock then expected left panel to be collapsed, but its not collapsed.");
								  homePage.TopBar.Header.ClickOnAccountIcon();
								  portalActionsMenu = new PortalActionsMenu(driver);
								  FrameworkUnitTestAssertion.Assert(portalActionsMenu.IsVisibleWithWait(5), "Fail: Action menu is not displayed after clicking on account icon.");
								  FrameworkUnitTestAssertion.Assert(portalActionsMenu.HasActionPresent("Logout", 5), "Fail : 'Logout' action is not present on account action menu");
								  portalActionsMenu.ClickOnAction("Logout");
								  LoginPage logoutLoginPage = new LoginPage(homePage);
								  FrameworkUnitTestAssertion.Assert(logoutLoginPage.IsPageDisplayed(5), "Fail : Login page is not displayed,when clicked on 'logout' portal action.");
								  // After logout, going to the user portal path must show the
								  // login page, and logging in there must open the user portal.
								  logoutLoginPage.NavigateToURL(Helpers.GetBaseUrl() + "/H");
								  logoutLoginPage = new LoginPage(homePage);
								  FrameworkUnitTestAssertion.Assert(logoutLoginPage.IsPageDisplayed(5), "Fail : Login page is not displayed,when clicked on 'logout' portal action and navigating to user portal via URL.");
								  loginPage.DoLogin(account.EmailAddress, account.GetPassword(account));
								  homePage.WaitForPortalSpinner();
								  homePage = new HomePage(driver);
								  homePage.TopBar.Header.AssertTitle("DECISIONS", "Fail: User is not navigated to User Portal when navigating to user portal via URL");
								  // Only the studio setting was changed, so the user portal must
								  // open with the left panel expanded.
								  FrameworkUnitTestAssertion.Assert(homePage.LeftPanel.IsDisplayed(), "Fail : After passing value as true to 'CollapsedTreeOnStartStudio', When logging into user portal then expected left panel to be expanded, but its not expanded.");
						  }
						  finally
						  {
							  // Restores and saves the original studio value, then deletes the
							  // temporary account, even if an assertion failed.
							  settings.CollapsedTreeOnStartStudio = originalValue;
							  ModuleSettingsAccessor<PortalSettings>.SaveSettings();
							  new ORM<Account>().Delete(account);
						  }

					});
			}
	}
}
