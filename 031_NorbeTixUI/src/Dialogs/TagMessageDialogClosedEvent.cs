/*
 * Closed-callback signature for the tag variant of message dialogs.
 */
namespace NorbeTix.UI.Dialogs
{
    public delegate void TagMessageDialogClosedEvent(
        TagMessageDialogBase sender, MessageDialogEventArgs args);
}
