/*
 * None, Male and Female for utility tests; None is the default zero value.
 */
namespace JaltaTec.UnitTests.Tests.Utilities
{
    public enum TestGender
    {
        None, Male, Female
    };
}
