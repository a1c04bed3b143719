/*
 * Bundles what a validation provider needs: a delegate that re-finds the validation container on
 * demand, a label element, the driver and the page.
 */
using OpenQA.Selenium;
using OpenQA.Selenium.Remote;
using System;

namespace JaltaTec.UnitTests.Web.PageModels.Validation
{
    public class ValidationParameters
    {
        public Func<IWebElement> GetValidationContainer { get; set; }
        public IWebElement ValidationContainer => GetValidationContainer();

        public IWebElement Label { get; set; }

        public RemoteWebDriver Driver { get; set; }

        public BasePage Page { get; set; }
    }
}
