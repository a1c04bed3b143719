/*
 * Page model for the time span dialog: the constructor finds the holder by its dp-timespan-dialog
 * class, and the button clicks and the TimeSpan editor all work inside that holder.
 */
using JaltaTec.UnitTests.Web.Extenders;
using JaltaTec.UnitTests.Web.PageModels.Controls;

using OpenQA.Selenium;
using OpenQA.Selenium.Remote;

namespace JaltaTec.UnitTests.Web.PageModels.Dialogs
{
	public class TimeSpanDialogElement : BasePage
	{
		private const string TIME_SPAN_DIALOG = "dp-timespan-dialog";
		private IWebElement holder;

		private By TimeSpanDialogLocator = By.ClassName(TIME_SPAN_DIALOG);
		private By BtnOkLocator = By.Id("btnOk");
		private By BtnCancelLocator = By.Id("btnCancel");
		private By BtnClearLocator = By.Id("btnClear");

		public TimeSpanDialogElement(BasePage parentPage) : base(parentPage)
		{
			holder = WaitableDriver.GetElementByCssSelector("." + TIME_SPAN_DIALOG);
		}

		public void ClickOk()
		{
			holder.FindElement(BtnOkLocator).Click();
		}

		public void ClickCancel()
		{
			holder.FindElement(BtnCancelLocator).Click();
		}

		public void ClickReset()
		{
			holder.FindElement(BtnClearLocator).Click();
		}

		/// <summary>
		/// Builds a new editor on every read, bound to this page and the holder found at
		/// construction.
		/// </summary>
		public TimeSpanEditorElement TimeSpan { get => new TimeSpanEditorElement(this, holder); }
	}
}
