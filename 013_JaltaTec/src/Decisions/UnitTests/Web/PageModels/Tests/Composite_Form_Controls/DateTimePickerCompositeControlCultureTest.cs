/*
 * Reruns every inherited date/time picker test under the de-DE culture. It signs in with a
 * different user's credentials and keeps the base class's twenty-four-hour format.
 */
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using TorveNor.ServiceLayer.Services.Portal;
using JaltaTec.UnitTests.Web;
using JaltaTec.UnitTests.Web.PageModels;
using OpenQA.Selenium.Remote;
using OpenQA.Selenium;

namespace Decisions.UnitTests.Web.PageModels.Tests.Composite_Form_Controls
{
    [TestFixture]
    [FrameworkUnitTestCategory("Simple Form Controls")]
    public class DateTimePickerCompositeControlCultureTest:DateTimePickerCompositeControlTest
    {
        public override string Culture => "de-DE";
        public override string UserId => "german@company.example";
        public override string Password => "<german-user-password>";

    }
}
