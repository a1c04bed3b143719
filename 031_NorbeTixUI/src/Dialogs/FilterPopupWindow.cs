/*
 * Popup that hosts the given content, positioned against a target element by
 * MessagePopupLayoutStrategy and styled as PopupDialogWindow, with maximize, resize and close
 * turned off, AutoClose on and no overlay.
 */
using System.Windows;
using NorbeTix.UI.Controls.Layers;
using NorbeTix.UI.Themes;

namespace NorbeTix.UI.Dialogs
{
    public class FilterPopupWindow : SilverWindowBase
    {
        public FilterPopupWindow(FrameworkElement content, UIElement target)
            : base(content)
        {
            LayoutStrategy = new MessagePopupLayoutStrategy(target);
            ThemeManager.SetStyleKey(Content, "PopupDialogWindow");

            CanMaximize = false;
            CanResize = false;
            CanClose = false;
            AutoClose = true;
            ShowOverlay = false;
        }
    }
}
