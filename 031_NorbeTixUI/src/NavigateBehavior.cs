/*
 * Navigation targets; each option other than Default carries a readable Description label.
 */
using System.ComponentModel;

namespace NorbeTix.UI
{
    public enum NavigateBehavior
    {
        Default,
        [Description("In Layer")]
        Layer,
        [Description("In New Window")]
        Window,
        [Description("Portal Navigation")]
        Portal
    }
}
