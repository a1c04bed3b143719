/*
 * Icon choice for a message dialog, with None as the zero value.
 */
namespace NorbeTix.UI.Dialogs
{
    public enum MessageDialogIcon
    {
        None,
        Information,
        Question,
        Warning,
        Error
    }
}
