/*
 * Message dialog found by .dp-message-dialog with one OK button whose id comes from the virtual
 * YesButtonId, so subclasses can bind another button; AssertValidationMessage polls the message
 * text.
 */
using TorveNor.Utilities.FrameworkUnitTests;

using OpenQA.Selenium;

using System;

namespace JaltaTec.UnitTests.Web.PageModels.Dialogs
{
	class ValidationDialog : BaseMessageDialog
	{
		protected IWebElement okBtn;

		public ValidationDialog(BasePage page) : base(page, ".dp-message-dialog")
		{
			// Calls a virtual method from the constructor, so a subclass override runs before that
			// subclass's own constructor body.
			okBtn = ContainerElement.FindElement(By.Id(YesButtonId()));
		}

		protected virtual string YesButtonId()
		{
			return "btnOKDialog";
		}

		public void ClickYes()
		{
			okBtn.Click();
		}

		public bool IsDisplayed()
		{
			return ContainerElement.Displayed;
		}

		public void AssertValidationMessage(string validationMessage)
		{
			bool hasValidation = false;
			// Polls up to ten seconds for an exact, case-sensitive match; the failure message
			// reads the text again.
			WaitUntil(() => { return hasValidation = GetMessage().Equals(validationMessage); }, TimeSpan.FromSeconds(10));
			FrameworkUnitTestAssertion.Assert(hasValidation, "Validation message does not matched, Expected message: " + validationMessage + " and getting: " + GetMessage());
		}
	}
}
