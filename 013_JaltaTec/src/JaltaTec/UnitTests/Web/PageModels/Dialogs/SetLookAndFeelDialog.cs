/*
 * Opens the Set Look and Feel dialog from the folder tree. It clicks each folder name in path
 * order, waiting for reloads between steps, then right-clicks the last name and goes through
 * Manage in the context menu. It asserts that the path gave a folder and that the dialog appeared,
 * and returns the dialog element.
 */
using TorveNor.Utilities.FrameworkUnitTests;

using OpenQA.Selenium;
using OpenQA.Selenium.Remote;
using OpenQA.Selenium.Support.UI;

using System;
using System.Collections.Generic;

namespace JaltaTec.UnitTests.Web.PageModels.Dialogs
{
	public class SetLookAndFeelDialog
	{
		public static IWebElement OpenDialog(RemoteWebDriver driver, List<string> folderPath)
		{
			WebDriverWait wdw = new WebDriverWait(driver, System.TimeSpan.FromSeconds(60));
			FolderTreeCommandHandler unitTestFolderExpand = new FolderTreeCommandHandler(driver);
			IWebElement folder = null;
			folderPath.ForEach(path =>
			{
				folder = unitTestFolderExpand.Click(path).Execute();
				unitTestFolderExpand.Clear();
				JaltaTec.UnitTests.Web.Designers.DesignerTestHelper.WaitReloading(driver);
			});
			// On an empty path folder stays null and this fails; otherwise it checks only the last
			// step's result.
			FrameworkUnitTestAssertion.AssertNotNull(folder, "Fail : Wrong folder Path");
			// ContextClick on last element of path.
			unitTestFolderExpand.ContextClick(folderPath[folderPath.Count - 1]).Execute();

			WebElementHelper.DetectLoadingOverlay(wdw, "#loading-overlay");
			WebElementHelper.ClickContextMenuItem(wdw, "Manage");
			WebElementHelper.ClickContextSubMenuItem(wdw, "Set Look and Feel");
			var dialog = WebElementHelper.GetDialogByTitle(wdw, "Set Look and Feel");
			FrameworkUnitTestAssertion.AssertNotNull(dialog, "Fail : Dialog 'Set Look and Feel' not found.");

			return dialog;
		}
	}
}
