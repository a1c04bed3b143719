/*
 * Reruns every inherited NumberBoxCompositeControlTest test under the de-DE culture by overriding
 * the base class's culture and login account properties.
 */
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;

namespace Decisions.UnitTests.Web.PageModels.Tests.Composite_Form_Controls
{
    [FrameworkUnitTestCategory(new string[] { "Simple Form Controls" })]
    [TestFixture]
    public class NumberBoxCompositeControlCultureTest : NumberBoxCompositeControlTest
    {
        public override string Culture { get => "de-DE"; }

        public override string UserId { get => "german@testportal.example"; }

        public override string Password { get => "<password>"; }
    }
}
