using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using JaltaTec.UnitTests.Web.Extenders;
using OpenQA.Selenium;

namespace JaltaTec.UnitTests.Web.PageModels.Dialogs
{
	/// <summary>
	/// Represents Base dialog with a message element for all the message dialogs.
	/// </summary>
	[ExcludeFromCodeCoverage]
	// ReSharper disable once ClassTooBig
	[Description("Base class for other dialogs that includes a message.")]
	public abstract class BaseMessageDialog : Dialog
	{
		protected IWebElement messageElement;

		protected virtual string MessageElementClassName => "divErrorDialog";

		protected BaseMessageDialog(BasePage page, string dialogTitle, string bodySelector) : base(page, dialogTitle, bodySelector, false, false)
		{
			messageElement = ContainerElement.FindElementSafe(By.ClassName(MessageElementClassName));
		}

		protected BaseMessageDialog(BasePage page, string containerSelector = ".ui-dialog") : base(page, containerSelector, false, false)
		{
			messageElement = ContainerElement.FindElementSafe(By.ClassName(MessageElementClassName));
		}

		/// <summary>
		/// Returns the message on the current dialog.
		/// </summary>
		/// <returns>The message on the current dialog.</returns>
		[Description("Returns the message on the current dialog.")]
		public virtual string GetMessage()
		{
			return messageElement?.Text;
		}
	}
}
