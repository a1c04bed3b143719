/*
 * Kinds of menu item view: a normal item, a separator, or an items indicator.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace NorbeTix.UI.Controls.Menu
{
    public enum MenuItemViewType
    {
        Normal,
        Separator,
        ItemsIndicator
    }
}
