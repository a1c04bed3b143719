/*
 * Builds a tag message dialog inside a popup window that is placed beside a target element, and
 * can be shown from any thread. Calls made off the UI thread are passed to the UI thread, where
 * this same method runs again.
 */
using System.Windows;
using System.Windows.Controls;
using NorbeTix.UI.Controls.Layers;
using NorbeTix.UI.Themes;
using TorveNor.SL;
namespace NorbeTix.UI.Dialogs
{
	public sealed class MessagePopup : TagMessageDialogBase
	{
		public MessagePopup(UIElement target)
		{
			// The window gets the target element so that its layout strategy can place the popup
			// next to that element.
			Window = new MessagePopupWindow(this, target) { LayerGroupId = "Dialog" };
		}
		public static MessagePopup Show(UIElement target, string message, string tagname, MessageDialogButton buttons, TagMessageDialogClosedEvent closedAction)
		{
            // Off the UI thread, Show calls itself through SafeSend and returns the popup that the
            // UI-thread call created.
            if (SilverDispatcher.IsOnUIThread)
			{
				MessagePopup md = new MessagePopup(target) { Message = message, Tagname = tagname, Buttons = buttons };
				if (closedAction != null)
					md.Window.Closed += (sender, e) => closedAction(md, new MessageDialogEventArgs(md.MessageDialogResult));
				md.Window.Show();
				md.Loaded += (s, e) => md.Focus();
				return md;
			}
            else
            {
                MessagePopup popup = null;
                SilverDispatcher.SafeSend(() =>
                {
                    popup = MessagePopup.Show(target, message, tagname, buttons, closedAction);
                });

                return popup;
            }
		}
	}
}
