/*
 * Declares an empty class with no members, so it runs no tests.
 */
namespace JaltaTec.UnitTests.Tests.Data
{
    class FolderCacheTest
    {
    }
}
