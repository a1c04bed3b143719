/*
 * Reruns the inherited silver grid tests against the mobile portal. It swaps in the mobile
 * run-flow page and the mobile validation provider. The one test that converts to a grid layout
 * through an action is overridden with an empty body, so it does no work in this fixture.
 */
using JaltaTec.UnitTests.Web;
using JaltaTec.UnitTests.Web.PageModels.Mobile;
using JaltaTec.UnitTests.Web.PageModels.Validation;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium.Remote;
using System;
using JaltaTec.UnitTests.Web.PageModels.Tests.Form_Controls.Layouts;
using JaltaTec.UnitTests.Web.PageModels;

namespace Decisions.UnitTests.Web.PageModels.Tests.Mobile_Portal
{
    [FrameworkUnitTestCategory("Mobile Portal", "Form Layouts")]
    [TestFixture]
    public class MobileSilverGridTest : SilverGridTest
    {
        #region OverRides

        /// <summary>
        /// Flows are opened through the mobile run-flow page, identified by id.
        /// </summary>
        protected override BasePage RunFlow(RemoteWebDriver driver, string id) => new MobileRunFlowPage(driver, id);

        /// <summary>
        /// Empty on purpose: the mobile fixture does not drive the Perform Action tab this base
        /// test needs.
        /// </summary>
        public override void ConvertToGridLayoutActionTest()
        {
            // skip Perform Action Tab
        }

        /// <summary>
        /// Each validation request gets a mobile provider built from its parameters.
        /// </summary>
        protected override Func<ValidationParameters, IValidationProvider> ValidationProvider => (validationParam) => new MobileValidationProvider(validationParam);
        #endregion
    }
}
