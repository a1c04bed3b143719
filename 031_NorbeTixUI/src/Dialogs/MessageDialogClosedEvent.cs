/*
 * Callback signature used when a message dialog closes.
 */
namespace NorbeTix.UI.Dialogs
{
    public delegate void MessageDialogClosedEvent(
        MessageDialogBase sender, MessageDialogEventArgs args);
}
