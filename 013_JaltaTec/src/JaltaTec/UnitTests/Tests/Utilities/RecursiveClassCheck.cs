/*
 * A class whose one property has its own type, so instances can form chains or point to
 * themselves.
 */
namespace JaltaTec.UnitTests.Tests.Utilities
{
    public class RecursiveClassCheck
    {
        public RecursiveClassCheck ClassToCheck { get; set; }
    }
}
