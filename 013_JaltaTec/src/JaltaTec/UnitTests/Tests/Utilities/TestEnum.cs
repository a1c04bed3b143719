/*
 * Three-member enumeration, First, Middle and Last, used by utility tests.
 */
namespace JaltaTec.UnitTests.Tests.Utilities
{
    public enum TestEnum
    {
        First,
        Middle,
        Last
    }
}
