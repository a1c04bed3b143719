/*
 * Runs the inherited SilverCanvasTest tests against the mobile portal. Its two overrides supply a
 * mobile flow page and a mobile validation provider wherever the base class asks for them.
 */
using System;
using JaltaTec.UnitTests.Web;
using JaltaTec.UnitTests.Web.PageModels.Mobile;
using JaltaTec.UnitTests.Web.PageModels.Validation;

using NUnit.Framework;
using JaltaTec.UnitTests.Web.PageModels.Tests.Form_Controls.Layouts;
using TorveNor.Utilities.FrameworkUnitTests;
using OpenQA.Selenium.Remote;
using JaltaTec.UnitTests.Web.PageModels;

namespace Decisions.UnitTests.Web.PageModels.Tests.Mobile_Portal
{
    /// <summary>
    /// The second category places the fixture under Form Layouts as well as Mobile Portal.
    /// </summary>
    [FrameworkUnitTestCategory("Mobile Portal", "Form Layouts")]
    [TestFixture]
    public class MobileSilverCanvasTest : SilverCanvasTest
    {
        /// <summary>
        /// Returns a MobileRunFlowPage typed as BasePage, so callers that hold a BasePage get the
        /// mobile page model.
        /// </summary>
        protected override BasePage RunFlow(RemoteWebDriver driver, string id)
        {
            return new MobileRunFlowPage(driver, id);
        }
        /// <summary>
        /// Each get returns a new lambda, and each call of it builds a fresh
        /// MobileValidationProvider.
        /// </summary>
        protected override Func<ValidationParameters, IValidationProvider> ValidationProvider
        {
            get
            {
                return validationParam => new MobileValidationProvider(validationParam);
            }
        }
    }
}
