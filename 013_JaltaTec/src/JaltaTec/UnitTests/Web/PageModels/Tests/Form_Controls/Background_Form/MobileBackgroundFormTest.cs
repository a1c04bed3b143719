/*
 * Runs the background form tests inherited from BackgroundFormTest against the mobile portal. Two
 * overrides supply mobile validation and mobile run-flow page objects in place of the base ones.
 */
using System;
using JaltaTec.UnitTests.Web.PageModels.Mobile;
using JaltaTec.UnitTests.Web.PageModels.Validation;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium.Remote;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Form_Controls.Background_Form
{
    [FrameworkUnitTestCategory("Mobile Portal", "Background Form")]
    [TestFixture]
    public class MobileBackgroundFormTest : BackgroundFormTest
    {
        /// <summary>
        /// Each read of this property builds a new delegate, and that delegate wraps whatever
        /// parameters it is given in a new MobileValidationProvider.
        /// </summary>
        protected override Func<ValidationParameters, IValidationProvider> ValidationProvider 
        { 
            get => new Func<ValidationParameters, IValidationProvider>(validationParam => new MobileValidationProvider(validationParam));
        }

        protected override BasePage RunFlow(RemoteWebDriver driver, string id)
        {
            return new MobileRunFlowPage(driver, id);
        }
    }
}
