using System.Windows;
using NorbeTix.UI.Themes;
using NorbeTix.UI.Controls.Layers;
namespace NorbeTix.UI.Dialogs
{
	/// <summary>
	/// Implements a window that shows a message next to a target element, with no maximize, no resize and no close.
	/// </summary>
	sealed class MessagePopupWindow : SilverWindowBase
	{
		public MessagePopupWindow(MessagePopup content, UIElement target)
            : base(content)
		{
			// Places the popup beside the target rather than centring it.
			LayoutStrategy = new MessagePopupLayoutStrategy(target);

			ThemeManager.SetStyleKey(Content, "PopupDialogWindow");
			CanMaximize = false;
			CanResize = false;
			// With no close button, the only way to dismiss it is one of the dialog buttons.
			CanClose = false;
		}
	}
}
