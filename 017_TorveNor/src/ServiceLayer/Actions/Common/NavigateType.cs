/*
 * Lists the navigation modes, with display descriptions on the two non-default values.
 */
using System.ComponentModel;

namespace TorveNor.ServiceLayer.Actions.Common {
    public enum NavigateType {
        Default,
        [Description("In New Window")]
        NewWindow,
        [Description("Portal Navigation")]
        Portal
    }
}
