/*
 * An ordered boot initializable that exposes its host environments, its phase, and a name.
 */
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer
{
    public interface IBootInitializable : IInitializable, IInializableOrder
    {
        InitializableHost[] Environments { get; }

        InitializablePhase Phase { get; }

        string Name { get; }
    }
}
