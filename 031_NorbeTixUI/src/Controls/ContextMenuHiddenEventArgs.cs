/*
 * Carries the context menu item that was selected when a menu hid; only this assembly can create
 * it.
 */
using System;

namespace NorbeTix.UI.Controls
{
    public sealed class ContextMenuHiddenEventArgs : EventArgs
    {
        public ContextMenuItem SelectedItem { get; private set; }

		internal ContextMenuHiddenEventArgs(ContextMenuItem selectedItem)
        {
            SelectedItem = selectedItem;
        }
    }
}
