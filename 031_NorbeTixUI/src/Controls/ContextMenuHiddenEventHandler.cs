/*
 * Handler signature for the event reporting a hidden context menu.
 */
namespace NorbeTix.UI.Controls
{
    public delegate void ContextMenuHiddenEventHandler(ContextMenuView menu, ContextMenuHiddenEventArgs args);
}
