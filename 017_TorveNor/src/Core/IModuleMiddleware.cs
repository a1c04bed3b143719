/*
 * Module web content that also declares the Route it serves.
 */
namespace TorveNor.Core
{
    public interface IModuleMiddleware : IModuleWebContent
    {
        string Route { get; }
    }
}
