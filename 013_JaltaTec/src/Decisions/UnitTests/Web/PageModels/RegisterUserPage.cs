/*
 * Models a user registration form inside ".dp-register-panel". Each text field is located by an
 * enum member's name, and so is the validation element next to it. Entry clears a field before
 * typing, assertions poll until the value or message matches, and the register button's state is
 * read from CSS classes.
 */
using TorveNor.Utilities.FrameworkUnitTests;
using OpenQA.Selenium;
using System;
using JaltaTec.UnitTests.Web;
using JaltaTec.UnitTests.Web.Extenders;

namespace Decisions.UnitTests.Web.PageModels
{
    public class RegisterUserPage : BaseSubPage
    {
        public RegisterUserPage(BasePage page) : base(page)
        {
        }

        private IWebElement RegisterUserContainer => FindElementByCss(".dp-register-panel");

        private IWebElement GetField(RegisterUserFields field)
        {
            // The enum member name is used as the element id, so renaming a RegisterUserFields
            // member changes which element is looked up.
            return RegisterUserContainer.FindElementSafe(By.Id(field.ToString()));
        }

        public void EnterValue(RegisterUserFields field, string value)
        {
            var textbox = GetField(field);
            textbox.Clear();
            textbox.SendKeys(value);

        }

        public void AssertValue(RegisterUserFields field, string value, string failMessage, int timeout = 5)
        {
            bool result = false;
            string actualValue = null;
            WaitUntil(() => result = (actualValue = GetField(field).GetAttribute("value")) == value, TimeSpan.FromSeconds(timeout));
            FrameworkUnitTestAssertion.Assert(result, $"{failMessage}, expected value as '{value}' but getting '{actualValue}'.");
        }

        private IWebElement RegisterButton => RegisterUserContainer.FindElementSafe(By.Id("btn_register_account"));

        /// <summary>
        /// The button counts as enabled when it lacks the disabled CSS class; the element's own
        /// enabled state is not consulted.
        /// </summary>
        public bool IsRegisterButtonEnable()
        {
            return !RegisterButton.HasClass("dp-login-panel__input-btn--disabled");
        }

        public void Register()
        {
            RegisterButton.Click();
        }

        private IWebElement TermsServices => RegisterUserContainer.FindElementSafe(By.Id("cbx_Terms_Services"));

        public bool TermsOfServices
        {
            get => TermsServices.Selected;
            set
            {
                // Clicking toggles the checkbox, so it is clicked only when the current state
                // differs from the requested value.
                if (TermsOfServices != value)
                    TermsServices.Click();

            }
        }

        private IWebElement GetValidationElement(RegisterUserFields field)
        {
            return GetField(field).FindSibling(".dp-login-panel__field-validation-error");
        }

        public bool HasValidation(RegisterUserFields field)
        {
            // A field is treated as having a validation message when its sibling validation
            // element lacks the "field-validation-valid" class.
            return !GetValidationElement(field).HasClass("field-validation-valid");
        }

        public void AssertValidation(RegisterUserFields field, string validation, string failMessage, int timeout = 5)
        {
            bool result = false;
            string actualValidation = null;
            WaitUntil(() => result = (actualValidation = GetValidationElement(field).Text) == validation, TimeSpan.FromSeconds(timeout));
            FrameworkUnitTestAssertion.Assert(result, $"{failMessage}, expected validation as '{validation}' but getting '{actualValidation}'.");
        }

        //Login Page Link

        public void BackToLoginPage()
        {
            // The login link is the first anchor under ".dp-login-bottom" inside the register
            // panel.
            RegisterUserContainer.FindElementSafe(By.CssSelector(".dp-login-bottom a")).Click();
        }
    }
}
