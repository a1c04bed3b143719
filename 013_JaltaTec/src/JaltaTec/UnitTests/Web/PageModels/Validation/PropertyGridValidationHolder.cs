/*
 * Checks warning validation on a property grid through the base ValidationProvider. The container
 * element is fetched through a delegate on each use, and a warning is detected by the warn outline
 * class on one of its descendants.
 */
using JaltaTec.UnitTests.Web.Extenders;
using OpenQA.Selenium;
using OpenQA.Selenium.Remote;
using System;

namespace JaltaTec.UnitTests.Web.PageModels.Validation
{
    public class PropertyGridValidationHolder : ValidationProvider
    {
        /// <summary>
        /// Each read of ControlLayoutElement calls this delegate, so it returns whatever element
        /// the delegate yields at that moment.
        /// </summary>
        private Func<IWebElement> GetControlLayoutElement;
        private IWebElement ControlLayoutElement => GetControlLayoutElement();
        private RemoteWebDriver _driver;
        private BasePage page;

        /// <summary>
        /// The selector matches any class that contains the outline prefix, whatever modifier
        /// follows it.
        /// </summary>
        protected override string ValidationContainerCSSSelector => "[class*='dpc-validation-outline--']";

        public PropertyGridValidationHolder(ValidationParameters parameters) : base(parameters)
        {
            GetControlLayoutElement = parameters.GetValidationContainer;
            page = parameters.Page;
            _driver = parameters.Driver;
        }

        /// <summary>
        /// The result keeps the outcome of the last probe made within the given timeout.
        /// </summary>
        public override bool HasWarningValidations(TimeSpan? timeout = null)
        {
            bool hasWarningValidation = false;
            page.WaitUntil(() =>
            {
                hasWarningValidation = ControlLayoutElement.FindElementSafe(By.ClassName(
                    "dpc-validation-outline--warn")) != null;
                return hasWarningValidation;
            }, timeout);
            return hasWarningValidation;
        }
    }
}
