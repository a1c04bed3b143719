/*
 * Empty test class that implements IUnitTest and declares no test methods.
 */
using TorveNor.Utilities.FrameworkUnitTests;

namespace JaltaTec.UnitTests.Tests.Infrastructure
{
    public class ClientEventService : IUnitTest
    {
    }
}
