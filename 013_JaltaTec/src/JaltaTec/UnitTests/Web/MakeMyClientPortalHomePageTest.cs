using System;
using OpenQA.Selenium;
using OpenQA.Selenium.Support.UI;
using NUnit.Framework;
using OpenQA.Selenium.Remote;
using TorveNor.Utilities.FrameworkUnitTests;
using JaltaTec.UnitTests.Web.PageModels;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.Portal;
using TorveNor.ServiceLayer.Services.Groups;
using JaltaTec.UnitTests.Tests.Utilities;
using JaltaTec.UnitTests.Web.Extenders;
using TorveNor.ServiceLayer.Utilities;

namespace JaltaTec.UnitTests.Web
{
	// DESIGNER-12311 : [#Change My Client Portal HomePage] added links for making folder home page.
	// 1. Make this my home page, set the Admin account default folder for the single account & group.
	// 2. Clear the home page setting, portal landing folder to default.
	// 3. Portal landing page folder setting from portal settings & sub folder expanded by default.
	[FrameworkUnitTestCategory("Make This My Home Page")]
	[TestFixture]
	public class MakeMyClientPortalHomePageTest : BaseUnitTest
	{
		[Test]
		public void MakeHomePageForSingleAccount()
		{
			try
			{
				// The account default folder is set before the browser starts, so the first login
				// already resolves to it.
				FolderService.Instance.SetAccountDefaultFolder(UserContextHolder.GetCurrent(), "ADMINISTRATOR ACCOUNT", "43a5b706-3f49-11e4-bee1-902b3460db21");
				WebTestRunner.RunTest(driver =>
				{
					LoginPage loginPage = new LoginPage(driver);
					// Logs in as the administrator account, whose default folder was set just
					// above.
					HomePage homePage = loginPage.DoLogin(Constants.ADMIN_ACCOUNT_DEFAULT_EMAIL, "admin");
					homePage.WaitUntilSpinnerGone();

					// The folder id is read from the client-side navigation state rather than the
					// page, since the id is what the default-folder setting stores.
					string requiredFolderId = Convert.ToString(driver.ExecuteScript("return Decisions.Navigation.currentFolderId"));
					FrameworkUnitTestAssertion.Assert(requiredFolderId == "43a5b706-3f49-11e4-bee1-902b3460db21", $"Fail : Invalid Home Page. Expected folder Id: '43a5b706-3f49-11e4-bee1-902b3460db21' and getting : {requiredFolderId}");
					// The default folder must also be expanded in the left tree, not just
					// selected.
					FrameworkUnitTestAssertion.Assert(homePage.LeftPanel.FolderTree.IsExpanded("Unit Tests"), "Fail: Home page folder is not automatically expanded after login.");
				}, null, false);
			}
			finally
			{
				// Ensure that these clean up steps are run after the test so that it doesn't effect other tests.
				FolderService.Instance.ClearAccountDefaultFolder(UserContextHolder.GetCurrent(), "ADMINISTRATOR ACCOUNT");
			}
		}
		[Test]
		public void MakeHomePageForGroup()
		{
			// A fresh account is used so that only the group default applies; it holds no
			// account-level default of its own.
			Account account = Helpers.GetNewAccount();
			Group adminGroup =  GroupService.Instance.GetByGroupName(UserContextHolder.GetCurrent(), "ADMINISTRATORS");
			AccountService.Instance.AddAccountToGroups(UserContextHolder.GetCurrent(),account.AccountID,new [] {adminGroup.GroupId});

			WebTestRunner.RunTest(driver =>
			{
				try
				{
					FolderService.Instance.SetGroupDefaultFolder(UserContextHolder.GetCurrent(), "ADMINISTRATORS GROUP", "43a5b706-3f49-11e4-bee1-902b3460db21");
					LoginPage loginPage = new LoginPage(driver);
					// The new account logs in with the "decisions" password, which is the one this
					// test expects Helpers.GetNewAccount to give it.
					HomePage homePage = loginPage.DoLogin(account.EmailAddress, "decisions");
					homePage.WaitUntilSpinnerGone();
					string requiredFolderId = Convert.ToString(driver.ExecuteScript("return Decisions.Navigation.currentFolderId"));
					FrameworkUnitTestAssertion.Assert(requiredFolderId == "43a5b706-3f49-11e4-bee1-902b3460db21", $"Fail : Invalid Home Page. Expected folder Id: '43a5b706-3f49-11e4-bee1-902b3460db21' and getting : {requiredFolderId}");
					FrameworkUnitTestAssertion.Assert(homePage.LeftPanel.FolderTree.IsExpanded("Unit Tests"), "Fail: Home page folder for group is not automatically expanded after login.");
				}
				finally
				{
					// Ensure that these clean up steps are run after the test so that it doesn't effect other tests.
					try
					{
						// Cleanup errors are swallowed so they cannot hide the result of the
						// assertions above.
						FolderService.Instance.ClearGroupDefaultFolder(UserContextHolder.GetCurrent(), "ADMINISTRATORS GROUP");
						 new ORM<Account>().Delete(account);
					}
					catch
					{
						
					}
				}
			}, null, false);
		}
		[Test]
		public void MakeHomePageFromPortalSetting()
		{
			// The account is created outside the try so the finally block can always delete it.
			Account account = Helpers.GetNewAccount();
			try
			{
				Group adminGroup = GroupService.Instance.GetByGroupName(UserContextHolder.GetCurrent(), "ADMINISTRATORS");
				AccountService.Instance.AddAccountToGroups(UserContextHolder.GetCurrent(), account.AccountID, new[] { adminGroup.GroupId });
				// Sets the portal-wide default, which the new account picks up because it has no
				// account default.
				FolderService.Instance.SetPortalDefaultFolder(UserContextHolder.GetCurrent(), "43a5b706-3f49-11e4-bee1-902b3460db21");

				WebTestRunner.RunTest(driver =>
				{
					LoginPage loginPage = new LoginPage(driver);
					HomePage homePage = loginPage.DoLogin(account.EmailAddress, "decisions");
					homePage.WaitUntilSpinnerGone();
					string requiredFolderId = Convert.ToString(driver.ExecuteScript("return Decisions.Navigation.currentFolderId"));
					FrameworkUnitTestAssertion.Assert(requiredFolderId == "43a5b706-3f49-11e4-bee1-902b3460db21", $"Fail : Invalid Home Page. Expected folder Id: '43a5b706-3f49-11e4-bee1-902b3460db21' and getting : {requiredFolderId}");
					FrameworkUnitTestAssertion.Assert(homePage.LeftPanel.FolderTree.IsExpanded("Unit Tests"), "Fail: Home page folder is not automatically expanded after login.");
				}, null, false);
			}
			finally
			{
				// Ensure that these clean up steps are run after the test so that it doesn't effect other tests.
				PortalSettings pSettings = PortalSettingsService.GetInternalPortalSettings();
				// Clearing DefaultFolderId and saving the settings puts the portal landing folder
				// back to its default for later tests.
				pSettings.DefaultFolderId = null;
				ModuleSettingsAccessor<PortalSettings>.SaveSettings();
				new ORM<Account>().Delete(account);
			}

		}
	}

}
