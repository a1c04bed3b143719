/*
 * Tree models that raise events when nodes are added or removed, with the model as sender.
 */
namespace NorbeTix.UI.Tree
{
    public interface ISilverTreeDynamicModel: ISilverTreeModel
    {
        event SilverTreeModelEventHandler NodeAdded;
        event SilverTreeModelEventHandler NodeRemoved;
    }

    public delegate void SilverTreeModelEventHandler(ISilverTreeModel sender, SilverTreeModelEventArgs args);
}
