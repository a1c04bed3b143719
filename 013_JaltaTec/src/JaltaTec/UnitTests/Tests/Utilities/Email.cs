/*
 * Declares Email as an IUnitTest implementation that has no members.
 */
using TorveNor.Utilities.FrameworkUnitTests;

using TorveNor;

namespace JaltaTec.UnitTests.Tests.Utilities
{
    public class Email : IUnitTest
    {
    }
}
