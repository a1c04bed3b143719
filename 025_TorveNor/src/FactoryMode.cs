/*
 * Whether a factory targets plain .NET or ASP.NET.
 */
namespace TorveNor
{
    public enum FactoryMode
    {
        Net,
        AspNet
    }
}
