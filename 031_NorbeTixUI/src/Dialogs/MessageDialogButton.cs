/*
 * Button flags can be combined; for example, Yes|No gives 6.
 */
using System;

namespace NorbeTix.UI.Dialogs
{
    [Flags]
    public enum MessageDialogButton
    {
        OK = 1,
        Yes = 2,
        No = 4,
        Cancel = 8,
        Retry = 16,
        Abort = 32
    }
}
