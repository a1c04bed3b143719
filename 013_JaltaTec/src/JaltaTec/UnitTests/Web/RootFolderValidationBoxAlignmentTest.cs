/*
 * Checks that creating a root folder with a name already in use shows a validation message. The
 * test opens a portal folder page, right-clicks the selected folder-tree node, and picks Create
 * Folder. It then chooses the designer-project option in the either-or dialog and fills in the
 * name with the root option set.
 */
using OpenQA.Selenium;
using NUnit.Framework;
using OpenQA.Selenium.Remote;
using OpenQA.Selenium.Support.UI;
using TorveNor.Utilities.FrameworkUnitTests;
using JaltaTec.UnitTests.Web.PageModels;
using JaltaTec.UnitTests.Web.PageModels.Portal.LeftPanel;
using JaltaTec.UnitTests.Web.PageModels.Action;
using Decisions.UnitTests.Web.PageModels.Dialogs;

namespace JaltaTec.UnitTests.Web
{
	[TestFixture]
	[FrameworkUnitTestCategory("Smoke Test", "Validation Dialog Box-Alignment Test")]
	public class RootFolderValidationBoxAlignmentTest : BaseUnitTest
	{
		[Test]
		public void RootFolderValidationBoxAlignmentWebTest()
		{
			WebTestRunner.RunTest(driver =>
			{

				HomePage HomePage = new HomePage(driver, "43a5b706-3f49-11e4-bee1-902b3460db21", "List");
				HomePage.WaitForPortalSpinner();

				FolderTree ft = HomePage.LeftPanel.FolderTree;
				ft.ContextClickOnSelectedNode();
				ft.WaitUntilSpinnerGone();

				ContextMenu cm = new ContextMenu(driver);
				cm.ClickOnAction("Create Folder");

				//Create folder with the name "Unit Tests"
				var eitherOrDialog = new EitherOrDialog(HomePage, "Create Folder");
				var createFolderDialog = eitherOrDialog.Create<CreateFolderDialog>("Create Designer Project");
				createFolderDialog.Name = "Unit Tests";
				createFolderDialog.AddToRoot = true;
				FrameworkUnitTestAssertion.Assert(createFolderDialog.AddToRoot, "Fail 'AddToRoot' option is not set to true.");
				createFolderDialog.WaitUntilSpinnerGone();
				// The message appears only because AddToRoot is true and a root folder named "Unit
				// Tests" already exists. Without that folder, this assertion fails.
				createFolderDialog.AssertValidationWithMessage("Root folder of this name already exists");

			}, null, false);
		}
	}
}
