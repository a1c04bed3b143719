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

		public PropertyGridDialog(BasePage page, string dialogTitle, bool canMaximize = true, bool canMinimize = true) :
			base(page, dialogTitle, ".propertyWindow", canMaximize, canMinimize)
		{
			propertyGridParent = ContainerElement;
		}

		public PropertyGridDialog(string selector, BasePage basePage) : base(basePage, selector, true, true)
		{
			propertyGridParent = ContainerElement;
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
		}

		public SearchBox Search => PropertyGrid.Search;
	}
}
