/*
 * Tree nodes whose context menu items come from a loader.
 */
using NorbeTix.UI.Controls;

namespace NorbeTix.UI.Tree
{
    public interface ISilverNodeActionAsyncModel
    {
        IContextMenuItemsLoader Loader { get; }
        
    }
}
