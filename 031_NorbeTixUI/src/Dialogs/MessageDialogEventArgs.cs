/*
 * Carries the button chosen in a message dialog to closed-event handlers; the result is fixed at
 * construction and read-only afterwards.
 */
using System;

namespace NorbeTix.UI.Dialogs
{
    public class MessageDialogEventArgs : EventArgs
    {
        MessageDialogButton result;

        public MessageDialogButton MessageDialogResult
        {
            get { return result; }
            private set { result = value; }
        }

        public MessageDialogEventArgs(MessageDialogButton result)
        {
            this.MessageDialogResult = result;
        }
    }
}
