/*
 * Reports whether boot initialization needs a restart.
 */
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer
{
    public interface IBootInitalizeRestartCheck
    {
        bool NeedsRestart { get; }
    }
}
