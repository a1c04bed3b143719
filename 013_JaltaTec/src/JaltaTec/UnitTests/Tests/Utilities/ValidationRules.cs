/*
 * Test class that implements IUnitTest but declares no test methods.
 */
using TorveNor;
using TorveNor.Utilities.FrameworkUnitTests;

namespace JaltaTec.UnitTests.Tests.Utilities
{
    public class ValidationRules : IUnitTest { }
}
