/*
 * Page model for the support chat panel, built from a driver alone. The panel root is found once,
 * at construction. Every input, button and the message list are searched for again under it on
 * each access, so values track the live page. Text setters clear a field before typing, and the
 * email field has a validation provider that is built only when first needed. The default support
 * message is checked by waiting for the first support message to match a fixed text.
 */
using System;
using System.Linq;
using JaltaTec.UnitTests.Web;
using JaltaTec.UnitTests.Web.Extenders;
using JaltaTec.UnitTests.Web.PageModels.Validation;
using TorveNor.Utilities.FrameworkUnitTests;
using OpenQA.Selenium;
using OpenQA.Selenium.Remote;

namespace Decisions.UnitTests.Web.PageModels.Dialogs
{
    public class SupportChatDialog : JaltaTec.UnitTests.Web.BaseSubPage
	{
		private IWebElement chatContainer;
		/// <summary>
		/// Cached validation provider for the email field; it is rebuilt when null or stale.
		/// </summary>
		private IValidationProvider validation = null;

		public SupportChatDialog(RemoteWebDriver driver) : base(driver)
		{
			chatContainer = FindElementByCss(".dp-support-chat",true);
		}

		public bool IsDialogDispalyed(int timeout = 5)
		{
			bool result = false;
			this.WaitUntil(() => result = chatContainer != null && chatContainer.Displayed, TimeSpan.FromSeconds(timeout));
			return result;
		}

		public void Minimize()
		{
			this.chatContainer.FindElementSafe(By.ClassName("dp-support-chat__minimize")).Click();
		}

		public void Close()
		{
			this.chatContainer.FindElementSafe(By.ClassName("dp-support-chat__close")).Click();
		}

		#region Input

		private IWebElement Input
		{
			get => this.chatContainer.FindElementSafe(By.ClassName("dp-support-chat__input"));
		}

		public bool IsInputTextBoxDisplayed
		{
			get => Input != null && Input.Displayed;
		}

		public string InputText
		{
			get
			{
				return this.Input.GetAttribute("value");
			}
			set
			{
				// Clearing first makes the field hold only the new value instead of adding it to
				// the existing text.
				this.Input.Clear();
				this.Input.SendKeys(value);
			}
		}

		#endregion

		#region Email

		private IWebElement EmailInput
		{
			get => this.chatContainer.FindElementSafe(By.ClassName("dp-support-chat__email"));
		}

		public bool IsEmailInputDisplayed
		{
			get => EmailInput != null && EmailInput.Displayed;
		}

		public string Email
		{
			get
			{
				return this.EmailInput.GetAttribute("value");
			}
			set
			{
				this.EmailInput.Clear();
				this.EmailInput.SendKeys(value);
			}
		}

		/// <summary>
		/// Points validation at the email input through a delegate, so the container is looked up
		/// only when the provider asks for it.
		/// </summary>
		private ValidationParameters InitializeValidationParam()
		{
			return new ValidationParameters()
			{
				GetValidationContainer = () => this.EmailInput,
				Driver = _driver,
				Page = this
			};
		}

		public IValidationProvider EmailValidation
		{
			get
			{
				if (this.validation == null || this.validation.IsStale())
					this.validation = new ValidationProvider(InitializeValidationParam());
				return this.validation;
			}
		}

		#endregion

		#region StartChat

		private IWebElement StartChatButton
		{
			get => chatContainer.FindElementSafe(By.ClassName("dp-support-chat__start-chat-btn"));
		}

		public bool IsStartChatButtonDisplayed
		{
			get => StartChatButton != null && StartChatButton.Displayed;
		}

		public void StartChat()
		{
			this.StartChatButton.Hover().Click();
		}

		#endregion

		private IWebElement MessageList
		{
			get => this.chatContainer.FindElementSafe(By.ClassName("dp-support-chat__messages-list"));
		}

		public void AssertDefaultSupportMessage()
		{
			bool result = false;
			string actualMessage = null;
			string expectedMessage = "Please provide your email so that our support team can help you and if you have any immediate production related issues, please email critical@support.example for support.";
			// Each check reads the text of the first support-styled message into actualMessage, so
			// the failure text shows the last message seen.
			this.WaitUntil(() => result = (actualMessage = MessageList.FindElementsSafe(By.ClassName("dp-chat-message--support")).FirstOrDefault().Text) == expectedMessage);
			FrameworkUnitTestAssertion.Assert(result, "Fail: Not getting default support message, expected '" + expectedMessage + "' but getting '" + actualMessage + "'");
		}
	}
}
