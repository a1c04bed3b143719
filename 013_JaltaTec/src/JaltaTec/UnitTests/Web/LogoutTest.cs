using System;
using NUnit.Framework;
using OpenQA.Selenium.Remote;
using TorveNor.Utilities.FrameworkUnitTests;
using JaltaTec.UnitTests.Web.PageModels;
using JaltaTec.UnitTests.Web.PageModels.Action;

namespace JaltaTec.UnitTests.Web
{
	//DESIGNER-12404:Bug - Logout action missing after portal setting selected as 'Design-Time' on Designer side
	[FrameworkUnitTestCategory("Smoke Test", "Logout Test")]
	[TestFixture]
	public class LogoutTest : BaseUnitTest
	{
		[Test]
		public void LogoutAndVerifyUrl()
		{
			// Logs in as the default user, then checks that the account menu offers Logout and
			// that choosing it lands on the login page.
			WebTestRunner.LoginUserAndRunTest(driver =>
			{
				HomePage homePage = new HomePage(driver);
				homePage.CheckAndCloseNotification();

				//Step1: Click on Portal action menu
				homePage.TopBar.Header.ClickOnAccountIcon();
				PortalActionsMenu portalActionMenu = new PortalActionsMenu(driver);
				FrameworkUnitTestAssertion.Assert(portalActionMenu.HasActionPresent("Logout",5) , "Fail : Logout action not found on the portal action menu.");

				//Step2: Clicking on logout action
               	homePage.CheckAndCloseNotification();
				portalActionMenu.ClickOnAction("Logout");
				
				//Step3: Verifying logout scenario 
				LoginPage loginPage = new LoginPage(driver);
				FrameworkUnitTestAssertion.Assert(loginPage.IsPageDisplayed(5),"Fail : Login page is not displayed,when clicked on 'logout' portal action.");
				string url = WebTestsHelper.GetUrlParameterValue(driver.Url, "ReturnUrl");
				// A missing ReturnUrl passes, and so does any return target other than the
				// logout route; one that points back at the logout route fails the test.
				FrameworkUnitTestAssertion.Assert(url == null || !url.Contains("hui/account/logout"), "Fail: Url cannot contain logout");
			});
		}
	}
}
