// An entry of a MenuView, written from its caller (MenuView)
using System;
using System.Collections.Generic;

namespace NorbeTix.UI.Controls
{
    /// <summary>
    /// An entry of a MenuView: a label that runs Click when pressed, or that opens its Items as a
    /// context menu. Pinned entries are shown in the menu's pinned style.
    /// </summary>
    public class MenuItem
    {
        public static readonly MenuItem MenuItemSeparator = new MenuItem { IsSelectable = false };
        public static readonly MenuItem PinnedMenuItemSeparator = new MenuItem { IsSelectable = false, IsPinned = true };

        public MenuItem()
        {
            this.IsSelectable = true;
            this.Items = new List<ContextMenuItem>();
        }

        public event Action<MenuItem> Click;

        public string Label { get; set; }

        public bool IsSelectable { get; set; }

        public bool IsPinned { get; set; }

        public List<ContextMenuItem> Items { get; private set; }

        public bool HasChildren
        {
            get { return this.Items.Count > 0; }
        }

        public void Clicked()
        {
            if (this.Click != null)
                this.Click(this);
        }

        public ContextMenuItem[] BuildSubMenuItems()
        {
            return this.Items.ToArray();
        }
    }
}
