/*
 * Derives from SilverScrollBoxTest and inherits its tests, changing only the page model and
 * validation provider to their mobile versions. The fixture is therefore listed under both the
 * Mobile Portal and Form Layouts categories.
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
    [FrameworkUnitTestCategory("Mobile Portal", "Form Layouts")]
    [TestFixture]
    public class MobileSilverScrollBoxTest : SilverScrollBoxTest
    {
        /// <summary>
        /// Returns a MobileRunFlowPage as a BasePage, so inherited code can use it without knowing
        /// it is the mobile variant.
        /// </summary>
        protected override BasePage RunFlow(RemoteWebDriver driver, string id)
        {
            return new MobileRunFlowPage(driver, id);
        }
        /// <summary>
        /// Every call of the lambda creates one new MobileValidationProvider from the parameters it
        /// is given.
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
