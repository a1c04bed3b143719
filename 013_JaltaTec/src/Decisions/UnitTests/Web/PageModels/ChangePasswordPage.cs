/*
 * Models a change-password form for browser tests, with every control looked up inside the
 * ".loginpage" container. Each element property searches the page again on every access, and some
 * properties try a second id or class when the first lookup yields null, so one model serves two
 * markups. Setters clear a field before typing, and actions click controls. The Assert methods
 * poll through WaitUntil, keep the last text they read, and pass it into the failure message.
 * PasswordAssistancePage derives from this class and overrides HeaderTitle, LoginuserName and
 * AssertFieldValidation.
 */
using TorveNor.Utilities.FrameworkUnitTests;
using OpenQA.Selenium;
using System;
using JaltaTec.UnitTests.Web;
using JaltaTec.UnitTests.Web.Extenders;

namespace Decisions.UnitTests.Web.PageModels
{
    public class ChangePasswordPage : BaseSubPage
    {
        /// <summary>
        /// IsLoaded compares the container's h2 text against this value, so a subclass changes
        /// which page counts as loaded by overriding it, as PasswordAssistancePage does with
        /// "Password Assistance".
        /// </summary>
        protected virtual string HeaderTitle => "Change Password";

        /// <summary>
        /// Because this is an expression-bodied property, the container is found again on each use,
        /// and each element property below searches within it.
        /// </summary>
        protected IWebElement LoginContainer => FindElementByCss(".loginpage");

        //  Change Password Login UI elements


        protected virtual IWebElement LoginuserName => LoginContainer.FindElementSafe(By.Id("txt_login_username"));

        private IWebElement OldLoginPassword => LoginContainer.FindElementSafe(By.Id("txt_Password"));

        /// <summary>
        /// The ?? operator falls back to the id "Password" only when the "txt_NewPassword" lookup
        /// yields null.
        /// </summary>
        private IWebElement NewLoginPassword => LoginContainer.FindElementSafe(By.Id("txt_NewPassword")) ?? LoginContainer.FindElementSafe(By.Id("Password"));

        private IWebElement ConfirmLoginPassword => LoginContainer.FindElementSafe(By.Id("txt_ConfirmPassword")) ?? LoginContainer.FindElementSafe(By.Id("ConfirmPassword"));

        private IWebElement LoginLink => LoginContainer.FindElementSafe(By.CssSelector("#div_login_links a"));

        /// <summary>
        /// When no element has the id "btn_Submit", the button is found by its panel class instead.
        /// </summary>
        private IWebElement SubmitButton => LoginContainer.FindElementSafe(By.Id("btn_Submit")) ?? LoginContainer.FindElementSafe(By.ClassName("dp-login-panel__input-btn"));


        public ChangePasswordPage(BasePage page) : base(page)
        {
        }

        /// <summary>
        /// The returned value is the outcome of the last check the wait made, and the timeout is
        /// given in seconds.
        /// </summary>
        public bool IsLoaded(int timeout = 10)
        {
            bool result = false;
            // The title text is read on each check, so the wait sees a heading that renders or
            // changes later.
            WaitUntil(() => result = LoginContainer.FindElementSafe(By.TagName("h2"))?.Text == HeaderTitle, TimeSpan.FromSeconds(timeout));
            return result;
        }

        //  Action to perform
        public string UserName
        {
            get => LoginuserName.GetAttribute("value");
            set
            {
                // Clearing first makes the typed value replace the field's text rather than append
                // to it; the other setters follow the same pattern.
                LoginuserName.Clear();
                LoginuserName.SendKeys(value);
            }
        }

        public string OldPassword
        {
            get => OldLoginPassword.GetAttribute("value");
            set
            {
                OldLoginPassword.Clear();
                OldLoginPassword.SendKeys(value);
            }
        }

        public string NewPassword
        {
            get => NewLoginPassword.GetAttribute("value");
            set
            {
                NewLoginPassword.Clear();
                NewLoginPassword.SendKeys(value);
            }
        }

        public string ConfirmPassword
        {
            get => ConfirmLoginPassword.GetAttribute("value");
            set
            {
                ConfirmLoginPassword.Clear();
                ConfirmLoginPassword.SendKeys(value);
            }
        }

        public void Submit()
        {
            SubmitButton.Click();
        }

        public void BackToLoginPage()
        {
            LoginLink.Click();
        }


        /// <summary>
        /// This delegates to AssertFieldValidation, so a subclass override of that method also
        /// changes how this check works.
        /// </summary>
        public void AssertConfirmPasswordValidation(string expectedValidation, string failMessage, int timeout = 5)
        {
            AssertFieldValidation(ConfirmLoginPassword, expectedValidation, failMessage, timeout);
        }

        public void AssertUserNameValidation(string expectedValidation, string failMessage, int timeout = 5)
        {
            AssertFieldValidation(LoginuserName, expectedValidation, failMessage, timeout);
        }

        /// <summary>
        /// The error text is read from the validation element that is a sibling of the given
        /// textbox, and actualValidation keeps the last text read so the failure message shows what
        /// was on screen.
        /// </summary>
        protected virtual void AssertFieldValidation(IWebElement textbox, string expectedValidation, string failMessage, int timeout)
        {
            bool result = false;
            string actualValidation = null;

            WaitUntil(() => result = (actualValidation = textbox.FindSibling(".dp-login-panel__field-validation-error").Text) == expectedValidation, TimeSpan.FromSeconds(timeout));

            FrameworkUnitTestAssertion.Assert(result, $"{failMessage}, expected '{expectedValidation}' but getting '{actualValidation}'.");
        }

        /// <summary>
        /// Contains matches substrings, so expecting { "Required", "Too short" } passes when the
        /// summary reads "Required field. Too short."
        /// </summary>
        public void AssertValidations(string[] validations, int timeout = 5)
        {
            bool result = false;
            string actualValidation = null;

            WaitUntil(() =>
            {
                actualValidation = LoginContainer.FindElementSafe(By.ClassName("dp-login-panel__summary-error")).Text;
                result = validations.Length > 0;

                foreach (var i in validations)
                {
                    // Every expected message must be shown for the result to hold; an empty
                    // array leaves it false and the assertion fails.
                    result &= actualValidation.Contains(i);
                }

                return result;
            }, TimeSpan.FromSeconds(timeout));

            FrameworkUnitTestAssertion.Assert(result, $"Fail: Not getting correct validations message, expected validation message contains '{string.Join(", ", validations)}' but getting validations as '{actualValidation}'.");
        }

        /// <summary>
        /// The message is found page-wide rather than inside the login container, and
        /// OrdinalIgnoreCase lets "Your password has been changed." match the upper-case default.
        /// </summary>
        public virtual void AssertConfirmationMesssage(string expectedMessage = "YOUR PASSWORD HAS BEEN CHANGED.", string failMessage = "Fail: Not getting expected confirmation message, after submitting value on change password page", int timeout = 5)
        {
            bool result = false;
            string actualValidation = null;

            WaitUntil(() => result = (actualValidation = FindElementByCss(".dp-login-panel__item-center").Text).Equals(expectedMessage, StringComparison.OrdinalIgnoreCase), TimeSpan.FromSeconds(timeout));

            FrameworkUnitTestAssertion.Assert(result, $"{failMessage}, expected confirmation message as '{expectedMessage}' but getting '{actualValidation}'");
        }
    }
}
