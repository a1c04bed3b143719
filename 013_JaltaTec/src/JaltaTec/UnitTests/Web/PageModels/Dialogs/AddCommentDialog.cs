using System;
using JaltaTec.UnitTests.Web.Extenders;
using OpenQA.Selenium;

namespace JaltaTec.UnitTests.Web.PageModels.Dialogs
{
	/// <summary>
	/// This class is to encapsulate the methods and properties for Add Comment Dialog.
	/// </summary>
	public class AddCommentDialog : Dialog
	{
		public IWebElement Container { get; set; }

		public IWebElement DialogBody { get; set; }

		public AddCommentDialog(BasePage page, string dialogTitle, string bodySelector = ".ui-dialog-content", bool canMaximize = false, bool canMinimize = false)
			: base(page, dialogTitle, bodySelector, canMaximize, canMinimize)
		{
			Container = ContainerElement;
			DialogBody = DialogBodyElement;
		}

		/// <summary>
		/// Sets the comment title to the given 'title'.
		/// </summary>
		/// <param name="title">Title to be set to the comment.</param>
		public AddCommentDialog SetCommentTitle(string title)
		{
			var titleBox = Container.FindElementSafe(By.ClassName("inputTitle"));
			if (titleBox == null) throw new Exception("Title box for setting comment title is not found");
			titleBox.Clear(); //it's auto-filled
			titleBox.SendKeys(title);
			return this;
		}

		/// <summary>
		/// Clicks the 'Save' button of Add comment dialog.
		/// </summary>
		public AddCommentDialog Save()
		{
			DialogBody.FindElementSafe(By.Id("btOK")).Click();
			return this;
		}

		/// <summary>
		/// Clicks the 'Cancel' button of Add comment dialog.
		/// </summary>
		public void Cancel()
		{
			DialogBody.FindElementSafe(By.Id("btCancel")).Click();
		}
	}
}
