/*
 * Interfaces with matching GetData signatures for attribute cache tests; the third one adds an
 * extra string parameter, ignoredOne.
 */
namespace JaltaTec.UnitTests.Tests.Data.Cache.Attributes
{
    public interface IAttributeCacheTest
    {
        int GetData(string a, int b);
    }

    public interface IBasicAttributeCacheTest
    {
        int GetData(string a, int b);
    }

    public interface IParamsIgnoredAttributeCacheTest
    {
        int GetData(string a, int b, string ignoredOne);
    }
}
