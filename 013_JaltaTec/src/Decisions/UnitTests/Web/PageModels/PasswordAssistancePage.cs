/*
 * Reuses the change-password page model for the password assistance flow. It swaps in this page's
 * heading, its "UserName" field and its own way of finding validation messages. It adds a pair of
 * reset-option radio buttons and a security question section with an answer field. Reading,
 * setting and waiting on the options all go through GetResetOption, and the security members
 * search the "#securityAnswerDiv" element again on each access.
 */
using TorveNor.Utilities.FrameworkUnitTests;
using OpenQA.Selenium;
using System;
using System.Linq;
using JaltaTec.UnitTests.Web;
using JaltaTec.UnitTests.Web.Extenders;


namespace Decisions.UnitTests.Web.PageModels
{
    public class PasswordAssistancePage : ChangePasswordPage
    {
        protected override string HeaderTitle => "Password Assistance";

        /// <summary>
        /// The inherited UserName property and AssertUserNameValidation act on this element,
        /// because the base class reaches the field through this overridable property.
        /// </summary>
        protected override IWebElement LoginuserName => LoginContainer.FindElementSafe(By.Id("UserName"));

        /// <summary>
        /// Any validation element in the container whose text equals the expected text and is
        /// displayed satisfies the check, whichever field it belongs to. An element with matching
        /// text that is hidden does not count, and the failure message gives only the expected
        /// text.
        /// </summary>
        protected override void AssertFieldValidation(IWebElement textbox, string expectedValidation, string failMessage, int timeout)
        {
            bool result = false;
            WaitUntil(() =>
            {
                var element = LoginContainer.FindElementsSafe(By.ClassName("dp-login-panel__field-validation-error")).FirstOrDefault(i => i.Text == expectedValidation);
                return result = element != null && element.Displayed;
            }, TimeSpan.FromSeconds(timeout));
            FrameworkUnitTestAssertion.Assert(result, $"{failMessage}, expected validation as '{expectedValidation}.");
        }

        public PasswordAssistancePage(BasePage page) : base(page)
        {
        }

        private IWebElement GetResetOption(ResetOptions option)
        {
            // Any option other than ResetPassword maps to the security answer radio button.
            var id = option == ResetOptions.ResetPassword ? "reset-password" : "answer-security";
            return LoginContainer.FindElementSafe(By.Id(id));
        }

        public bool GetValue(ResetOptions option)
        {
            return GetResetOption(option).Selected;
        }

        /// <summary>
        /// The option is clicked only when its state differs from the requested one, so calling
        /// this twice with the same value clicks at most once.
        /// </summary>
        public void SetValue(ResetOptions option, bool value)
        {
            if (GetValue(option) != value)
                GetResetOption(option).Click();
        }

        /// <summary>
        /// The result is the last comparison the wait made, which lets a caller wait for a click to
        /// take effect.
        /// </summary>
        public bool IsValueMatchedWithWait(ResetOptions option, bool expectedValue, int timeout = 10)
        {
            var result = false;
            WaitUntil(() => result = GetValue(option) == expectedValue, TimeSpan.FromSeconds(timeout));
            return result;
        }

        private IWebElement SecurityQuestionAnswerDiv => FindElementByCss("#securityAnswerDiv");

        public void AssertSecurityQuestionAnswerPageLoaded(int timeout = 10)
        {
            bool result = false;
            // The null check keeps the wait from reading Displayed before the section exists.
            WaitUntil(() => result = SecurityQuestionAnswerDiv != null && SecurityQuestionAnswerDiv.Displayed, TimeSpan.FromSeconds(timeout));
            FrameworkUnitTestAssertion.Assert(result, $"Fail: Security Question Answer page is not loaded.");
        }

        private IWebElement SecurityQuestion => SecurityQuestionAnswerDiv.FindElementSafe(By.ClassName("dp-login-panel__label-small"));

        public void AssertSecurityQuestion(string question, int timeout = 5)
        {
            bool result = false;
            string actualQuestion = null;
            WaitUntil(() => result = (actualQuestion = SecurityQuestion.Text) == question, TimeSpan.FromSeconds(timeout));
            FrameworkUnitTestAssertion.Assert(result, $"Fail: Not getting correct security question, expected '{question}' but getting {actualQuestion}'.");
        }

        private IWebElement SecurityAnswer => SecurityQuestionAnswerDiv.FindElementSafe(By.Id("SecurityAnswer"));

        public void EnterSecurityAnswer(string answer)
        {
            SecurityAnswer.Clear();
            SecurityAnswer.SendKeys(answer);
        }

        /// <summary>
        /// This goes through the overridden AssertFieldValidation, so the message is matched
        /// anywhere in the container.
        /// </summary>
        public void AssertSecurityAnswerValidation(string expectedValidation, string failMessage, int timeout = 10)
        {
            AssertFieldValidation(SecurityAnswer, expectedValidation, failMessage, timeout);
        }
    }
}
