/*
 * Exposes, as strings, the keys of the server data that a component supplies.
 */
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties;
namespace TorveNor.Design.Form.ComponentData.Composite
{
    public interface IServerDataProvider
    {
        string[] ServerDataKeys { get; }
    }
}
