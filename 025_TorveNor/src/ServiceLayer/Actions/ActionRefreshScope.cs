/*
 * Refresh scope after an action, from None (0) to TreeAndOwningFolder (4).
 */
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer.Actions
{
    public enum ActionRefreshScope
    {
        None,
        Self,
        OwningFolder,
        Tree,
        TreeAndOwningFolder
    }
}
