/*
 * Validation dialog with yes and no buttons: overriding YesButtonId makes the base constructor
 * bind okBtn to btnYesDialog, and this constructor then finds the no button.
 */
using JaltaTec.UnitTests.Web.Extenders;

using OpenQA.Selenium;
using OpenQA.Selenium.Remote;

namespace JaltaTec.UnitTests.Web.PageModels.Dialogs
{
	class WarningMessageDialog : ValidationDialog
	{
		IWebElement noButton = null;

		public WarningMessageDialog(BasePage page) : base(page)
		{
			noButton = ContainerElement.FindElementSafe(By.Id(CancelButtonId()));
		}

		protected override string YesButtonId()
		{
			return "btnYesDialog";
		}

		protected virtual string CancelButtonId()
		{
			return "btnNoDialog";
		}

		public void ClickNo()
		{
			noButton.Click();
		}

		/// <summary>
		/// Polls up to three seconds for a warningIcon element and reports whether one was found,
		/// without asserting.
		/// </summary>
		public bool IsDialogLoaded()
		{
			bool isLoaded = false;
			WaitUntil(() => {
				isLoaded = ContainerElement.FindElementSafe(By.ClassName("warningIcon")) != null;
				return isLoaded;
			}, System.TimeSpan.FromSeconds(3));
			return isLoaded;
		}
	}
}
