/*
 * LoadAsync returns nothing; items come back through ItemsLoaded and failures through
 * ErrorLoadingItems.
 */
using System;

namespace NorbeTix.UI.Controls
{
    public interface IContextMenuItemsLoader
    {
        void LoadAsync();

        event Action<IContextMenuItemsLoader, Exception> ErrorLoadingItems;
        event Action<IContextMenuItemsLoader, ContextMenuItem[]> ItemsLoaded;
    }
}
