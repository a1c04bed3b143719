/*
 * Event argument types that hand either a menu item model or its view to handlers. Each has a
 * parameterless constructor and a settable property to fill in later.
 */
using System;

namespace NorbeTix.UI.Controls.Menu {
    public class MenuItemEventArgs : EventArgs {
        public MenuItemEventArgs() { }
        public MenuItemEventArgs(SilverMenuItem item) {
            Item = item;
        }            
        public SilverMenuItem Item { get; set; }
    }

    public class MenuItemViewEventArgs : EventArgs {
        public MenuItemViewEventArgs() { }
        public MenuItemViewEventArgs(SilverMenuItemView view) {
            View = view;
        }
        public SilverMenuItemView View { get; set; }
    }
}
