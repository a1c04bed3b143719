/*
 * Copies text to the clipboard and falls back to a confirmation dialog when the first attempt
 * throws a SecurityException. CopyText, passed as the dialog's Show callback, makes a second
 * attempt and shows the permissions warning if that fails too. Any other failure on the first
 * attempt shows the generic copy warning instead.
 */
using System.Security;
using System.Windows;
using NorbeTix.UI.Dialogs;

namespace NorbeTix.UI
{
    public static class ClipboardUtils
    {
        private const string CLIPBOARD_FAILURE = "The text couldn't be copied into the clipboard.";
        private const string CLIPBOARD_ACCESS_FAILURE = "Clipboard is not enabled. Check Silverlight permissions.";

        public static void SetText(string text)
        {
            try
            {
                Clipboard.SetText( text );
            }
            catch( SecurityException )
            {
                new ConfirmActionDialog()
                {
                    Message = "Copy Information To Clipboard"
                }.Show( () => CopyText(text) );
                
            }
            catch
            {
                MessageDialog.Show( CLIPBOARD_FAILURE, MessageDialogIcon.Warning );
            }
        }

        private static bool? CopyText(string text)
        {
            try
            {
                Clipboard.SetText( text );
            }
            catch
            {
                MessageDialog.Show( CLIPBOARD_ACCESS_FAILURE, MessageDialogIcon.Warning );
            }
            return null;
        }
    }
}
