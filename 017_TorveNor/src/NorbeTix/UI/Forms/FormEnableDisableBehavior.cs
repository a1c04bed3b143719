/*
 * Disable behaviors with display labels; the zero default, DisableIfFalse, disables when the rule
 * evaluates false.
 */
using System.ComponentModel;

namespace NorbeTix.UI.Forms
{
    public enum FormEnableDisableBehavior
    {
        [Description("Disable if rule evaluates FALSE")]
        DisableIfFalse = 0,
        [Description("Disable if rule evaluates TRUE")]
        DisableIfTrue = 1
    }
}
