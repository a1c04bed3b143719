/*
 * Smoke test of the Manage Tags context action on the 'SampleFormForTags' designer entity in a
 * list-view folder. It opens the row's context menu, walks Add, Setup and Manage Tags, clears any
 * tags already in the dialog, picks 'Main Flow' from the compact tag dropdown and confirms with
 * Done. It then reopens the dialog to check that one 'Main Flow' tag is shown, and removes the
 * tags again at the end.
 */
using OpenQA.Selenium;
using OpenQA.Selenium.Interactions;
using OpenQA.Selenium.Remote;
using OpenQA.Selenium.Support.UI;
using System;
using System.Threading;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using JaltaTec.UnitTests.Web.Extenders;
using JaltaTec.UnitTests.Web.PageModels;
using JaltaTec.UnitTests.Web.PageModels.Action;
namespace JaltaTec.UnitTests.Web
{
	/*
	 *DESIGNER-7255: Web  Portal - Test designer context menu item - Manage Tags.
	*/
	[FrameworkUnitTestCategory("Smoke Test")]
	[TestFixture]
	internal class ManageTagOnDesignerWebTest : BaseUnitTest
	{
		[Test]
		public void TestManageTagActionOnDesignerEntity()
		{
			WebTestRunner.RunTest(driver =>
			{
				// One 60-second wait is passed to every helper, so each lookup below polls for up
				// to that long.
				var driverWait = new WebDriverWait(driver, TimeSpan.FromSeconds(60));
				//Navigating to 'Directed refactor test' folder
				HomePage homePage = new HomePage(driver, "c7a2a4ae-297f-11e5-bf65-902b3460db21", "List");
				homePage.WaitForPortalSpinner();
				//Triggering context action on 'SampleFormForTags' designer entity and navigating to 'Manage Tags' 
				FrameworkUnitTestAssertion.Assert(homePage.ListPageGridView.IsRowPresent("SampleFormForTags", 10), "Fail: 'SampleFormForTags' flow is not present the folder.");
				// The context menu opened here is the one FindEntityAndOpenManageTags walks
				// through.
				homePage.ListPageGridView.ContextClickOnEntity("SampleFormForTags");
				ContextMenu contextMenu = new ContextMenu(driver);
				FrameworkUnitTestAssertion.Assert(contextMenu.IsVisibleWithWait(), "Fail: Action menu is not displayed after context clicking on a 'SampleFormForTags'.");
				FindEntityAndOpenManageTags(driverWait, driver);
				//Removing the associated tags if already associated tags present on the designer entity.
				RemoveTags(driverWait, driver);
				Actions actions = new Actions(driver);

				IWebElement compactTagPanel = driverWait.GetElementByCssSelector(".ui-dialog .compact-tag-container:visible", false);
				FrameworkUnitTestAssertion.AssertNotNull(compactTagPanel,"Fail : Compact Tag View panel/container not found on the Manage Tags dialog");
				// The container is hovered twice, through Actions and through a jQuery mouseover,
				// before the dropdown arrow is looked up with :visible.
				actions.MoveToElement(compactTagPanel).Perform();
				driver.ExecuteScript("$('.ui-dialog .compact-tag-container:visible').mouseover()");

				IWebElement dropdownArrow = driverWait.GetElementByCssSelector(".ui-dialog .compact-tag-container .compact-tag-dropdown-arrow:visible", false);
				FrameworkUnitTestAssertion.AssertNotNull(dropdownArrow, "Fail : Unable to find drop down arrow on compact tag conatiner'");
				actions.MoveToElement(dropdownArrow).Perform();
				dropdownArrow.Click();

				// The popup layer must appear before an item is chosen, which confirms that the
				// arrow click opened the list.
				IWebElement compactTagList = driverWait.GetElementByCssSelector(".dp-popup-layer:visible", false);
				FrameworkUnitTestAssertion.AssertNotNull(compactTagList, "Unable to find tag list.");

				IWebElement singleFilterTag = driverWait.GetElementByCssSelector(".dp-combobox-item:contains('Main Flow')", false);
				FrameworkUnitTestAssertion.AssertNotNull(singleFilterTag, "Fail : Tag 'Main Flow' not found on compact tag dropdown list");
				actions.MoveToElement(singleFilterTag).Perform();
				singleFilterTag.Click();

				// A fixed one-second pause lets the selection render; after it, exactly one
				// visible 'Main Flow' name inside a .selected-tag must exist.
				Thread.Sleep(1000);
				object value = driver.ExecuteScript("return $('.selected-tag .selected-tag-name:contains(Main Flow):visible').length");
				FrameworkUnitTestAssertion.Assert(Convert.ToInt32(value) == 1, $"Tags is not selected correctly,either compact tag on manage tags  or compact tag on designer element does not displayed selected tag.Expected is :2 but getting:{Convert.ToInt32(value)}");
				IWebElement doneButton = driverWait.GetElementByCssSelector("#btOK:visible", false);
				FrameworkUnitTestAssertion.AssertNotNull(doneButton, "Unable to find done button on manage tags dialog.");
				doneButton.Click();
				//Verifying that dialog successfully  closed on clicking done button, even the tag selected from dropdown(DESIGNER-12692)
				WebElementHelper.CheckLengthOfTheElement(driverWait, ".ui-dialog .ui-dialog-title:contains('Manage Tags'):visible", 0, "Manage Tag dialog does not get closed when clicked on Done button");
				//If notification title present then close it.
				var element = driver.ExecuteScript("return $(\"[id^='DesignerSearchResetIcon_']:visible\")[0]") as IWebElement;
				// The script returns undefined when no reset icon is visible, which arrives as
				// null and skips this block; otherwise notifications are checked before the icon
				// is clicked.
				if (element != null)
				{
					WebElementHelper.CheckNotification(driverWait,driver);
					element.Click();
				}

				//Checking that designer entity tag is associated properly with selected tag. 
				FrameworkUnitTestAssertion.Assert(homePage.ListPageGridView.IsRowPresent("SampleFormForTags", 10), "Fail: 'SampleFormForTags' flow is not present the folder.");
				// Reopens the menu and dialog on the same row to read back the tag that Done
				// saved.
				homePage.ListPageGridView.ContextClickOnEntity("SampleFormForTags");
				 contextMenu = new ContextMenu(driver);
				FrameworkUnitTestAssertion.Assert(contextMenu.IsVisibleWithWait(), "Fail: Action menu is not displayed after context clicking on a 'SampleFormForTags'.");
				FindEntityAndOpenManageTags(driverWait, driver);
				// Unlike the first check, no .selected-tag ancestor is required here; exactly one
				// visible 'Main Flow' tag name must be on the page.
				value = driver.ExecuteScript("return $('.selected-tag-name:contains(Main Flow):visible').length");
				FrameworkUnitTestAssertion.Assert(Convert.ToInt32(value) == 1, $"Designer entity tags is not selected correctly in managed Tags compact tag.Expected is:2 but getting:{Convert.ToInt32(value)}");
				RemoveTags(driverWait, driver);
				
			}, null, false);
		}

		/// <summary>
		/// Hovers the visible menu item actionName and polls until the submenu item requiredAction
		/// is visible. The lambda returns a non-null string as soon as that item shows and null
		/// otherwise, and the result is asserted non-null.
		/// </summary>
		void FindActionAndHoverOnIt(WebDriverWait waitableDriver, RemoteWebDriver driver, string actionName, string requiredAction)
		{
			// jQuery :contains matches substrings of the text, so actionName also matches any
			// longer label that includes it.
			var firstAction = waitableDriver.GetElementByCssSelector(string.Format("span.Action-text-center:contains({0}):visible", actionName), false);
			FrameworkUnitTestAssertion.AssertNotNull(firstAction, $"Unable to find {actionName} action in action list.");
			Actions actions = new Actions(driver);
			actions.MoveToElement(firstAction).Perform();
			var result = waitableDriver.UntilWithoutTimeout(d =>
			{
				var jsDriver = d as IJavaScriptExecutor;
				if (jsDriver != null)
				{
					// jQuery .is returns false on an empty set, so a submenu that has not rendered
					// yet falls through to another mouseover instead of throwing.
					bool isActionMenuDisplayed = (bool)jsDriver.ExecuteScript($"return $(\"span.Action-text-center:contains({requiredAction}):visible\").is(':visible')");
					if (isActionMenuDisplayed)
					{
						return "closed";
					}

					// Fires mouseover on the parent item again for each poll that did not find the
					// submenu, then returns null so polling continues.
					driver.ExecuteScript($"$(\"span.Action-text-center:contains({actionName}):visible\").mouseover()");
					return null;
				}

				return null;
			});
			FrameworkUnitTestAssertion.AssertNotNull(result, $"Fail : {requiredAction} is not shown when hovered on {actionName}.");

		}
		 /// <summary>
		 /// Order matters: Setup is hovered only after hovering Add has shown it, and Manage Tags
		 /// is clicked only once hovering Setup has shown it; the dialog title then confirms the
		 /// dialog opened.
		 /// </summary>
		 void FindEntityAndOpenManageTags(WebDriverWait waitableDriver, RemoteWebDriver driver)
		{
			
			FindActionAndHoverOnIt(waitableDriver, driver, "Add", "Setup");
			FindActionAndHoverOnIt(waitableDriver,driver, "Setup", "Manage Tags");
			//Finally click on action
			var manageTagAction = waitableDriver.GetElementByCssSelector("span.Action-text-center:contains(Manage Tags):visible", false);
			FrameworkUnitTestAssertion.AssertNotNull(manageTagAction, $"Unable to find Manage Tags action in action list.");
			manageTagAction.Click();
			//Checking manage tag dialog title
			var managedTagsTitle= waitableDriver.GetElementByCssSelector("span.ui-dialog-title:contains(Manage Tags):visible", false);
			FrameworkUnitTestAssertion.AssertNotNull(managedTagsTitle, $"Manage Tags action is not working correctly, Manage Tags dialog is not found");
			Thread.Sleep(1000);

		}
		 /// <summary>
		 /// Counts the visible close icons once, then clicks the first visible one that many times,
		 /// querying it again on each pass. With 3 tags that is three clicks and one 1-second
		 /// pause; with none, nothing is clicked and no pause is taken.
		 /// </summary>
		 void RemoveTags(WebDriverWait waitableDriver, RemoteWebDriver driver)
		{
			var assignedTagsCount = driver.ExecuteScript("return $('.ui-dialog .tags-container span.CTVclose:visible').length");
			//Removing the associated tags if already associated tags present on the designer entity.
			if (Convert.ToInt32(assignedTagsCount) > 0)
			{
				for (int index = 0; index < Convert.ToInt32(assignedTagsCount); index++)
				{
					IWebElement removeTag = waitableDriver.GetElementByCssSelector(".ui-dialog .tags-container span.CTVclose:visible", false);
					removeTag.Hover().Click();
				}
				Thread.Sleep(1000);
			}


		}
		
	}
}
