/*
 * Test class for extension data whose three cases each call only AssertTestMissing. Every case
 * therefore reports itself as a missing test, and no extension behavior is exercised or checked.
 */
using JaltaTec.UnitTests.Tests.Utilities;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.FrameworkUnitTests;

namespace JaltaTec.UnitTests.Tests.Services {
    // ReSharper disable once UnusedType.Global
    // ReSharper disable once StyleCop.SA1649
    // ReSharper disable once StyleCop.SA1402
    public class ExtensionDataTest : IUnitTest {
        public void WrongTypeAddedToClass() {
            FrameworkUnitTestAssertion.AssertTestMissing();
        }

        public void ExtensionChangedButMainObjectNotChanged() {
            FrameworkUnitTestAssertion.AssertTestMissing();
        }

        public void BrokenExtensionObjectCausesNeitherToBeSaved() {
            FrameworkUnitTestAssertion.AssertTestMissing();
        }
    }
}
