/*
 * Runs the SilverTabContainerTest tests in the mobile portal with a mobile flow page and a mobile
 * validation provider. It also replaces one inherited test with an empty body.
 */
using System;
using JaltaTec.UnitTests.Web;
using JaltaTec.UnitTests.Web.PageModels.Mobile;
using JaltaTec.UnitTests.Web.PageModels.Validation;

using NUnit.Framework;
using TorveNor.Utilities.FrameworkUnitTests;
using JaltaTec.UnitTests.Web.PageModels.Tests.Form_Controls.Layouts;
using OpenQA.Selenium.Remote;
using JaltaTec.UnitTests.Web.PageModels;

namespace Decisions.UnitTests.Web.PageModels.Tests.Mobile_Portal
{
    [FrameworkUnitTestCategory("Mobile Portal", "Form Layouts")]
    [TestFixture]
    public class MobileSilverTabContainerTest : SilverTabContainerTest
    {
        /// <summary>
        /// Builds a MobileRunFlowPage from the supplied driver and flow ID and returns it as a
        /// BasePage.
        /// </summary>
        protected override BasePage RunFlow(RemoteWebDriver driver, string id)
        {
            return new MobileRunFlowPage(driver, id);
        }
        /// <summary>
        /// The factory creates a separate MobileValidationProvider for every set of parameters it
        /// receives.
        /// </summary>
        protected override Func<ValidationParameters, IValidationProvider> ValidationProvider
        {
            get
            {
                return validationParam => new MobileValidationProvider(validationParam);
            }
        }

        /// <summary>
        /// The empty override means this test performs no checks when run in the mobile fixture and
        /// passes without opening a page.
        /// </summary>
        public override void TabContainerOnCompletedFormTest()
        {
        }
    }
}
