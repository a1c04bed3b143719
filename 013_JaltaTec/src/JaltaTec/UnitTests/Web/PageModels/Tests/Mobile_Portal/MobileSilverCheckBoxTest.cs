/*
 * Points the inherited checkbox tests at the mobile portal by overriding two hooks: the page built
 * for a flow id and the factory for validation providers.
 */
using System;
using JaltaTec.UnitTests.Web.PageModels.Mobile;
using JaltaTec.UnitTests.Web.PageModels.Validation;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium.Remote;
using JaltaTec.UnitTests.Web.PageModels.Tests.Form_Controls.Input_Controls;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Mobile_Portal
{
    [FrameworkUnitTestCategory("Mobile Portal", "CheckBox")]
    [TestFixture]
    public class MobileSilverCheckBoxTest : SilverCheckBoxTest
    {
        /// <summary>
        /// The flow id opens in a mobile run-flow page, returned as the base page type.
        /// </summary>
        protected override BasePage RunFlow(RemoteWebDriver driver, String id)
        {
            MobileRunFlowPage page = new MobileRunFlowPage(driver, id);
            return page;
        }

        /// <summary>
        /// Each set of validation parameters is wrapped in a mobile validation provider.
        /// </summary>
        protected override Func<ValidationParameters, IValidationProvider> ValidationProvider => (validationParam) => new MobileValidationProvider(validationParam);
    }
}
