using JaltaTec.UnitTests.Web.Extenders;
using JaltaTec.UnitTests.Web.PageModels.Common;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid;

using TorveNor.Utilities.FrameworkUnitTests;

using OpenQA.Selenium;

using System.Linq;

namespace JaltaTec.UnitTests.Web.PageModels.Dialogs
{
	public class PropertyGridDialog : Dialog
	{
		public bool IsColumnPropertyEditorDialog = false;
		private readonly IWebElement propertyGridParent;

		private readonly bool assertClosedOnSubmit;

		/// <summary>
		/// The dialog of the title. With waitUntillSpinnerGone it waits until the spinner over the
		/// dialog's content is gone; with isAssertWindowOpen it asserts that the dialog shows, and with
		/// isAssertWindowClose that it closes when its values are submitted. isDialog finds a plain
		/// dialog's content (no property grid, e.g. a confirmation); isOkDialog, CancelButton and
		/// DeleteButton assert that the dialog offers those buttons.
		/// </summary>
		public PropertyGridDialog(BasePage page, string dialogTitle, bool canMaximize = true, bool canMinimize = true,
			bool waitUntillSpinnerGone = false, bool isAssertWindowOpen = false, bool isAssertWindowClose = false,
			bool isDialog = false, bool isOkDialog = false, bool CancelButton = false, bool DeleteButton = false) :
			base(page, dialogTitle, isDialog ? DIALOG_BODY_SELECTOR : ".propertyWindow", canMaximize, canMinimize)
		{
			propertyGridParent = ContainerElement;
			if (waitUntillSpinnerGone)
				WaitUntilSpinnerGone();
			if (isAssertWindowOpen)
				FrameworkUnitTestAssertion.Assert(IsDialogDisplayed(), $"Fail: '{dialogTitle}' dialog is not displayed.");
			assertClosedOnSubmit = isAssertWindowClose;
			foreach (var button in new[] { (isOkDialog, "OK"), (CancelButton, "CANCEL"), (DeleteButton, "DELETE") })
			{
				if (button.Item1)
					FrameworkUnitTestAssertion.Assert(HasButtonWithText(button.Item2), $"Fail: '{dialogTitle}' dialog has no '{button.Item2}' button.");
			}
		}

		public PropertyGridDialog(string selector, BasePage basePage) : base(basePage, selector, true, true)
		{
			propertyGridParent = ContainerElement;
		}

		/// <summary>
		/// The property grid dialog opened last (the one on top), whatever its title.
		/// </summary>
		public PropertyGridDialog(BasePage page) : this(".ui-dialog:has(.propertyWindow):visible:last", page)
		{
		}
		public BasePropertyGrid PropertyGrid { get => new BasePropertyGrid(this, propertyGridParent); }

		private IWebElement[] Buttons => propertyGridParent.FindElementsSafe(By.ClassName("dp-button")).ToArray();

		public bool HasButtonWithText(string text, int timeout = 10)
		{
			bool result = false;
			WaitUntil(() =>
			{
				var btn = Buttons.FirstOrDefault(i => string.Equals(i.Text, text, System.StringComparison.OrdinalIgnoreCase));
				return result = btn != null && btn.IsClickable();
			}, System.TimeSpan.FromSeconds(timeout));
			return result;
		}

		private IWebElement OkButton
		{
			get
			{
				if (!IsColumnPropertyEditorDialog)
				{
					return Buttons.FirstOrDefault(s => s.Text.Contains("OK")) ??
						   Buttons.FirstOrDefault(s => s.Text.Contains("SAVE")) ??
						   Buttons.FirstOrDefault(s => s.Text.Contains("CREATE"));
				}
				else
				{
					return propertyGridParent.FindElement(By.CssSelector(".dp-button"));
				}
			}
		}

		public void SubmitValueOnPropertyGrid()
		{
			DoSafeFromStaling(() =>
			{
				FrameworkUnitTestAssertion.AssertNotNull(OkButton, "Ok button does not found on property grid");
				OkButton.Click();
			});
			if (assertClosedOnSubmit)
				FrameworkUnitTestAssertion.Assert(IsDialogClosed(), "Fail: Dialog does not close after its values are submitted.");
		}

		public SearchBox Search => PropertyGrid.Search;
	}
}
