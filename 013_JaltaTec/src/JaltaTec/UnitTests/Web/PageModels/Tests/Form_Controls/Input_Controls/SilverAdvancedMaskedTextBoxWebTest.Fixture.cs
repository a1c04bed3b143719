using JaltaTec.UnitTests.Web.PageModels.Tests.Form_Controls.Input_Controls;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium.Remote;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Form_Controls.Input_Controls
{
    /// <summary>
    /// Category pair lets the runner group this fixture with other form input checks; the class
    /// body declares no tests.
    /// </summary>
    [TestFixture]
    public partial class SilverAdvancedMaskedTextBoxWebTest : BaseUnitTest
    {
    }
}
