/*
 * Wraps the page's confirmation dialog for tests: it checks whether the dialog is open or closed,
 * checks its title, message and button labels, and clicks its buttons. The dialog element is found
 * once, in the constructor, and every later method works through that one reference. Each text
 * check polls for up to 10 seconds for the expected text, then asserts, with the expected and
 * actual text in the failure message.
 */
using JaltaTec.UnitTests.Web.Extenders;
using OpenQA.Selenium;
using System;
using System.Linq;
using JaltaTec.UnitTests.Web;
using TorveNor.Utilities.FrameworkUnitTests;

namespace Decisions.UnitTests.Web.PageModels.Controls.Composite_Form_Controls
{
	public class ConfirmationDialogForSimpleFormActionControls : BaseSubPage
	{
		public IWebElement DialogBodyElement { get; set; }
		public ConfirmationDialogForSimpleFormActionControls(BasePage page) : base(page)
		{
			DialogBodyElement = _driver.FindElementSafeWithWait(By.ClassName("dp-dialog"));
		}

		public bool IsDialogDisplayed(TimeSpan? timeout = null)
		{
			var result = false;
			// Reports false if the dialog was never found or did not show within the timeout.
			DoSafeFromStaling(() => WaitUntil(() => result = DialogBodyElement != null && DialogBodyElement.Displayed, timeout));
			return result;
		}

		public bool IsDialogClosed()
		{
			bool isDialogClosed = false;
			WaitUntil(() =>
			{
				try
				{
					isDialogClosed = !DialogBodyElement.Displayed;
				}
				catch (StaleElementReferenceException)
				{
					// A stale reference means the dialog was removed from the page, which counts
					// as closed.
					isDialogClosed = true;
				}
				return isDialogClosed;
			});
			return isDialogClosed;
		}

		public void AssertTitle(string expectedTitle, string errorMsg = null)
		{
			DoSafeFromStaling(() =>
			{
				var result = false;
				string actualTitle = null;
				// A missing title gives a null actual title, so polling goes on until the text
				// matches or 10 seconds pass.
				WaitUntil(() => result = (actualTitle = DialogBodyElement.FindElementSafeWithWait(By.ClassName("dp-dialog-title"))?.Text) == expectedTitle, TimeSpan.FromSeconds(10));
				FrameworkUnitTestAssertion.Assert(result, "Fail: " + errorMsg + ". Expected: " + expectedTitle + " and Actual:" + actualTitle);
			});
		}

		public void AssertMessage(string expectedMsg, string errorMsg = null)
		{
			DoSafeFromStaling(() => {
				var result = false;
				string actualMsg = null;
				WaitUntil(() => result = ( actualMsg = DialogBodyElement.FindElementSafeWithWait(By.ClassName("dp-dialog-content")).Text
				) == expectedMsg, TimeSpan.FromSeconds(10));
				FrameworkUnitTestAssertion.Assert(result, "Fail: " + errorMsg + ". Expected: " + expectedMsg + " and Actual:" + actualMsg);
			} );
		}

		/// <summary>
		/// Yes is the last action button and No is the first. When there is only one button, both
		/// names refer to it.
		/// </summary>
		private IWebElement YesButton => ( DialogBodyElement.FindElements(By.CssSelector(".dp-dialog-actions .dp-dialog-actions__button")) ).LastOrDefault();
		private IWebElement NoButton => DialogBodyElement.FindElements(By.CssSelector(".dp-dialog-actions .dp-dialog-actions__button")).FirstOrDefault();

		public void AssertYesButtonText(string expectedText, string errorMsg = null)
		{
			DoSafeFromStaling(() => {
				var result = false;
				string actualText = null;
				WaitUntil(() => result = (actualText = YesButton.Text) == expectedText,
					TimeSpan.FromSeconds(10));
				FrameworkUnitTestAssertion.Assert(result, "Fail: " + errorMsg + ". Expected: " + expectedText + " and Actual:" + actualText);
			} );
		}

		public void AssertNoButtonText(string expectedText, string errorMsg = null)
		{
			DoSafeFromStaling(() => {
				var result = false;
				string actualText = null;
				WaitUntil(() => result = (actualText = NoButton.Text) == expectedText,
					TimeSpan.FromSeconds(10));
				FrameworkUnitTestAssertion.Assert(result, "Fail: " + errorMsg + ". Expected: " + expectedText + " and Actual:" + actualText);
			} );
		}
		public void ClickYes()
		{
			YesButton.Click();
		}

		public void ClickNo()
		{
			NoButton.Click();
		}
	}
}
