/*
 * Drives the Save Report dialog. The constructor looks up the save button, the three save-option
 * elements and the report name textbox once, and every later call acts on those cached elements. A
 * test picks an option through SetSaveReportOption, types a name through SetReportName, then calls
 * SaveReport to click the button.
 */
using JaltaTec.UnitTests.Web.Designers;
using JaltaTec.UnitTests.Web.Extenders;

using TorveNor.Utilities.FrameworkUnitTests;

using NUnit.Framework;

using OpenQA.Selenium;
using OpenQA.Selenium.Support.UI;


namespace JaltaTec.UnitTests.Web.PageModels.Dialogs
{
	class SaveReportDialog : Dialog
	{
		private IWebElement saveButton;
		private IWebElement overrideCurrentReport;
		private IWebElement saveAsInSharedFolder;
		private IWebElement saveAsMyCopy;
		private IWebElement reportNameTextbox;
		private SaveReportOption saveReportOption;

		public SaveReportDialog(BasePage page) : base(page, "Save Report", ".ui-dialog-content", true, true)
		{
			// Searched in the whole container rather than the body, taking the first dp-button
			// found there.
			saveButton = ContainerElement.FindElement(By.ClassName("dp-button"));
			overrideCurrentReport = DialogBodyElement.FindElementSafe(By.Id("OverrideCurrentReport"));
			saveAsInSharedFolder = DialogBodyElement.FindElementSafe(By.Id("SaveAsInSharedFolder"));
			saveAsMyCopy = DialogBodyElement.FindElementSafe(By.Id("SaveAsMyCopy"));
			reportNameTextbox = DialogBodyElement.FindElement(By.ClassName("viewPickertxt"));
		}

		public SaveReportOption SetSaveReportOption
		{
			set
			{
				saveReportOption = value;
				// Each enum value clicks exactly one of the cached option elements;
				// saveReportOption is stored but read only here.
				if (saveReportOption == SaveReportOption.OverrideCurrentReport)
					overrideCurrentReport.Click();
				else if (saveReportOption == SaveReportOption.SaveInSharedFolder)
					saveAsInSharedFolder.Click();
				else if (saveReportOption == SaveReportOption.SaveAsMyCopy)
					saveAsMyCopy.Click();
			}
		}

		public string SetReportName
		{
			set
			{
				// Clearing first makes the field hold only the given name instead of adding it to
				// text already there.
				reportNameTextbox.Clear();
				reportNameTextbox.SendKeys(value);
			}
		}

		public void SaveReport()
		{
			saveButton.Click();
		}

		public enum SaveReportOption
		{
			OverrideCurrentReport,
			SaveInSharedFolder,
			SaveAsMyCopy
		}
	}
}
