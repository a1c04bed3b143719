/*
 * Inherits every grid layout test and reruns it against the mobile portal. Only two hooks change:
 * flows run through a mobile run-flow page, and results are checked by a mobile validation
 * provider. The test bodies themselves all come from GridLayoutTest.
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
    public class MobileGridLayoutTest : GridLayoutTest
    {
        #region OverRides

        /// <summary>
        /// Builds the mobile page object for the flow given by id, using the driver the test runner
        /// supplies.
        /// </summary>
        protected override BasePage RunFlow(RemoteWebDriver driver, string id) => new MobileRunFlowPage(driver, id);
        /// <summary>
        /// Factory that turns each set of validation parameters into a mobile-specific validator.
        /// </summary>
        protected override Func<ValidationParameters, IValidationProvider> ValidationProvider => (validationParam) => new MobileValidationProvider(validationParam);
        #endregion
    }
}
