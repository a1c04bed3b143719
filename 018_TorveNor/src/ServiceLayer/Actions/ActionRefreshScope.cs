/*
 * How far to refresh after an action, from none up to tree plus owning folder.
 */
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
