/*
 * Hide behaviors; the zero default, HideIfTrue, has the opposite polarity to
 * FormEnableDisableBehavior's default.
 */
using System.ComponentModel;

namespace NorbeTix.UI.Forms
{
    public enum FormHideShowBehavior
    {
        [Description("Hide if rule evaluates TRUE")]
        HideIfTrue = 0,
        [Description("Hide if rule evaluates FALSE")]
        HideIfFalse = 1
    }
}
