/*
 * Visibility rule kinds with display labels; EnableDisable is the zero default.
 */
using System.ComponentModel;

namespace NorbeTix.UI.Forms
{
    public enum FormVisibilityRuleType
    {
        [Description("Enable / Disable")]
        EnableDisable = 0,
        [Description("Hide / Show")]
        HideShow = 1
    }
}
