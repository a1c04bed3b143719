/*
 * Browser tests for the resource viewer parts on ResourceViewerPage, each run after logging in.
 * SimpleResourceViewerTest checks three parts by index for CSS visibility and their ControlOverlay
 * count. AddResourceOnResourceViewer opens the third part's Add Document dialog and enters a
 * title. It then drops a file onto the dialog, confirms, and looks for a Document row titled
 * "Sample Text File" on the Tiles page. After that, DeleteAddedResource reads the row's EntityID
 * from the grid and deletes that document through ORM<Document>.
 * ReportEntityActionOnResourceViewer clicks the administrator entity in the third part and expects
 * an action menu that contains "Edit Account".
 */
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Services.Document;
using TorveNor.Utilities.Data;
using TorveNor.Utilities.FrameworkUnitTests;
using JaltaTec.UnitTests.Web.Extenders;
using JaltaTec.UnitTests.Web.PageModels;
using NUnit.Framework;
using OpenQA.Selenium;
using OpenQA.Selenium.Remote;
using OpenQA.Selenium.Support.UI;
using System;

namespace JaltaTec.UnitTests.Web.Page_Controls
{
	[FrameworkUnitTestCategory("Page Controls")]
	[NUnit.Framework.TestFixture]
	public class ResourceViewerSilverpartWebTest : BaseUnitTest
	{
		[NUnit.Framework.Test]
		public void SimpleResourceViewerTest()
		{
			WebTestRunner.LoginUserAndRunTest((driver) =>
			{
				WebDriverWait waitableDriver = new WebDriverWait(driver, TimeSpan.FromSeconds(60));
				this.GoToResourceViewerPage(waitableDriver, driver);
				// Example: part 0 must be "visible" with one overlay.
				this.CheckEnableAndVisibilityOfResourceViewerSilverpart(waitableDriver, driver, 0, "visible", 1);
				// Part 1 must be "collapse" with no overlay.
				this.CheckEnableAndVisibilityOfResourceViewerSilverpart(waitableDriver, driver, 1, "collapse", 0);
				// Part 2 must be "visible" with no overlay.
				this.CheckEnableAndVisibilityOfResourceViewerSilverpart(waitableDriver, driver, 2, "visible", 0);
			});
		}

		[NUnit.Framework.Test]
		private void AddResourceOnResourceViewer()
		{
			WebTestRunner.LoginUserAndRunTest((driver) =>
			{
				WebDriverWait waitableDriver = new WebDriverWait(driver, TimeSpan.FromSeconds(60));
				this.GoToResourceViewerPage(waitableDriver, driver);

				// ':eq(2)' is zero-based and selects the third ResourcesViewer part.
				IWebElement resourceViewerSilverpart = waitableDriver.GetElementByCssSelector($"div[data-component-name='ResourcesViewer']:eq(2)");
				FrameworkUnitTestAssertion.AssertNotNull(resourceViewerSilverpart, "Fail : The resource viewer silverpart not found on page.");

				// The '^=' prefix match finds the add button whose id starts with "btnAdd_",
				// whatever follows.
				IWebElement addButton = waitableDriver.GetElementByCssSelector("div[data-component-name='ResourcesViewer']:eq(2) input[id^='btnAdd_']");
				FrameworkUnitTestAssertion.AssertNotNull(addButton, "Fail : Unable to find add button on resource viewer silverpart.");
				addButton.Click();

				// The dialog element is kept because it is the drop target for the file below.
				IWebElement addDocumentDialog = WebElementHelper.GetDialogByTitle(waitableDriver, "Add Document");
				IWebElement titleTextbox = waitableDriver.GetElementById("action_CurrentAnswer_Title");
				FrameworkUnitTestAssertion.AssertNotNull(titleTextbox, "Fail: Unable to find input title text box on add doucument dialog.");
				titleTextbox.SendKeys("Sample Text File");

				// The file is dropped onto the dialog element instead of being typed into a field.
				WebElementHelper.DragAndDropFile(driver, addDocumentDialog, "c:\\sample.txt");
				IWebElement okButton = waitableDriver.GetElementByCssSelector(".dp-dialog-buttonpane  #btOK");
				FrameworkUnitTestAssertion.AssertNotNull(okButton, "Fail: Ok button not found on add document dialog.");
				okButton.Click();

				WebElementHelper.ClickOnPage(driver,"Tiles");
				// The loading indicator is checked after switching to the Tiles page and before
				// reading the grid.
				WebElementHelper.CheckVisibility(waitableDriver, "div.loading");

				// Same concatenated query as elsewhere: the first a.GridAction in a reportGrid_
				// row whose entity type cell contains "Document"; the 'as' cast leaves null when
				// the script returns anything else.
				IWebElement fileNameColumn = driver.ExecuteScript(
					"return $"+"(\'table[id^=\"" + "reportGrid_" + "\"] td[aria-describedby*=\"" + "entity_type_short_name" + "\"]:contains(\"" +
					"Document" + "\")\').parent().find('a.GridAction')[0]") as IWebElement;
				FrameworkUnitTestAssertion.AssertNotNull(fileNameColumn,
					"Fail : Unable to add resource on resource viewer silverpart, added resource doucment not found on designer view.");
				string fileName = fileNameColumn.Text;
				// Exact match with the title entered in the dialog.
				FrameworkUnitTestAssertion.Assert(fileName.Equals("Sample Text File"),
					$"Fail : Resource name does not matched. Expected resource name is 'Sample Text File' and actual is '{fileName}'.");
				
				// Removes the document created by this test; it runs at the end of the lambda,
				// after the assertions.
				DeleteAddedResource(driver);
			});
		}

		[NUnit.Framework.Test]
		public void ReportEntityActionOnResourceViewer()
		{
			WebTestRunner.LoginUserAndRunTest((driver) =>
			{
				WebDriverWait waitableDriver = new WebDriverWait(driver, TimeSpan.FromSeconds(60));
				this.GoToResourceViewerPage(waitableDriver, driver);

				IWebElement resourceViewerSilverpart = waitableDriver.GetElementByCssSelector($"div[data-component-name='ResourcesViewer']:eq(2)");
				FrameworkUnitTestAssertion.AssertNotNull(resourceViewerSilverpart, "Fail : The resource viewer silverpart not found on page.");

				IWebElement admindEntity = waitableDriver.GetElementByCssSelector("div[data-component-name='ResourcesViewer']:eq(2) div.divResourseViewerDetails");
				FrameworkUnitTestAssertion.AssertNotNull(admindEntity, "Fail : Unable to find resource viewer details on resource viewer silverpart.");

				IWebElement resourceViewerDetail = waitableDriver.GetElementByCssSelector("div[data-component-name='ResourcesViewer']:eq(2) ");
				FrameworkUnitTestAssertion.AssertNotNull(resourceViewerDetail, "Fail : Unable to find admin entity on resource viewer details of resource viewer silverpart.");

				// The click goes through jQuery to the parent of the div whose entityid is
				// 'ADMINISTRATOR ACCOUNT', and that click opens the action menu looked up next.
				driver.ExecuteScript(@"$(""div[data-component-name='ResourcesViewer']:eq(2) div[entityid = 'ADMINISTRATOR ACCOUNT']"").parent().click()");
				IWebElement actionsMenu = waitableDriver.GetElementByCssSelector("ul.menu-holder-base");
				FrameworkUnitTestAssertion.AssertNotNull(actionsMenu, "Fail : Action menu does not appeared after clicked on admin entity of resource viewer details.");

				// ':contains' matches by substring, so any menu span that includes 'Edit Account'
				// passes.
				IWebElement editAccount = waitableDriver.GetElementByCssSelector("ul.menu-holder-base li a span:contains('Edit Account')");
				FrameworkUnitTestAssertion.AssertNotNull(editAccount, "Fail : Unable to find 'Edit Account' on opened action list menu.");
			});
		}
		#region Private method
		private void GoToResourceViewerPage(WebDriverWait waitableDriver, RemoteWebDriver driver)
		{
			// Only the portal spinner wait is done here; later lookups rely on the callers'
			// WebDriverWait.
			HomePage home = new HomePage(driver,"efed01ea-b460-11e5-892c-902b34cd2d01","ResourceViewerPage");
			home.WaitForPortalSpinner();
		}

		private void CheckEnableAndVisibilityOfResourceViewerSilverpart(WebDriverWait waitableDriver, RemoteWebDriver driver, int indexValue, string visibilityValue, int expectedOverlayLength)
		{
			IWebElement resourceViewerSilverpart = waitableDriver.GetElementByCssSelector($"div[data-component-name='ResourcesViewer']:eq({indexValue})");
			FrameworkUnitTestAssertion.AssertNotNull(resourceViewerSilverpart, "Fail : The resource viewer silverpart not found on page.");

			string visibility = resourceViewerSilverpart.GetCssValue("visibility");
			FrameworkUnitTestAssertion.Assert(visibility.Equals(visibilityValue), $"Fail : Visibility value of resource viewer silverpart does not matched. The actual value of visibility is '{visibility}' and expected is '{visibilityValue}'.");

			// The jQuery .length returns as a boxed number; Convert.ToInt32 turns it into an int
			// for comparison with the expected count.
			var overlay = driver.ExecuteScript($"return $('div[data-component-name=\"ResourcesViewer\"]:eq({indexValue}) div.ControlOverlay').length");
			var actualOverlayCount = Convert.ToInt32(overlay);
			FrameworkUnitTestAssertion.Assert(actualOverlayCount.Equals(expectedOverlayLength), $"Fail : The resource viewer silverpart either enable or disable. Its actual overlay length is '{actualOverlayCount}' and expected overlay length is '{expectedOverlayLength}'.");
		}
		private void DeleteAddedResource(RemoteWebDriver driver)
		{
			// Reads the text of the _actions cell in the same Document row that the add test
			// asserted on; that text is handed to JsonUtility.GetValueByName.
			string fileDetails = driver.ExecuteScript(
				"return $" + "(\'table[id^=\"" + "reportGrid_" + "\"] td[aria-describedby*=\"" + "entity_type_short_name" + "\"]:contains" +
					"(\"" + "Document" + "\")\').parent().find('td[aria-describedby*=\"" + "_actions" + "\"]').text()") as string;
			// A null or whitespace-only cell text gives an empty id instead of being parsed, and
			// the next check then skips the delete.
			string refrenceId = !string.IsNullOrWhiteSpace(fileDetails) ? JsonUtility.GetValueByName(fileDetails, "EntityID") : "";
			if (!string.IsNullOrEmpty(refrenceId))
			{
				ORM<Document> documentRepo = new ORM<Document>();
				// Deletes the document by the EntityID read from the grid.
				documentRepo.Delete(refrenceId, true);
			}
		}
		#endregion
	}
}
