/*
 * Page model for a save prompt dialog whose Save and Don't Save buttons are found once, when the
 * dialog object is built.
 */
using System.Linq;
using JaltaTec.UnitTests.Web;
using JaltaTec.UnitTests.Web.Extenders;
using OpenQA.Selenium;

namespace Decisions.UnitTests.Web.PageModels.Dialogs
{
	public class SaveDialog : JaltaTec.UnitTests.Web.PageModels.Dialogs.Dialog
	{
		private readonly IWebElement saveButton;
		private readonly IWebElement dontSave = null;

		/// <summary>
		/// The save dialog of the title; with no title, the dialog that shows.
		/// </summary>
		public SaveDialog(BasePage page, string dialogTitle = null) : base(page, dialogTitle, ".ui-dialog-content", true, true)
		{
			saveButton = this.GetButton("Save");
			dontSave = this.GetButton("Don't Save");
		}

		public void Save()
		{
			this.saveButton.Click();
		}

		public void DontSave()
		{
			// The Don't Save button may be absent; in that case nothing is clicked.
			if (this.dontSave != null)
			{
				this.dontSave.Click();
				this.IsDialogClosed();
			}
		}

		/// <summary>
		/// Matches button text case-insensitively among .dp-right elements, so "save" and "Save"
		/// both match; returns null when no element matches.
		/// </summary>
		private IWebElement GetButton(string text)
		{
			return this.ContainerElement.FindElementsSafe(By.ClassName("dp-right"))
				.FirstOrDefault(s => s.Text.Equals(text, System.StringComparison.OrdinalIgnoreCase));
		}
	}
}
