/*
 * Contract for ORM tests, with a single parameterless Run method.
 */
namespace TorveNor.Tests.ORM
{
    public interface IORMTest
    {
        void Run();
    }
}
