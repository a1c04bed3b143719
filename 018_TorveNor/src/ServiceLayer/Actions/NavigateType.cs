/*
 * Navigation targets; NewWindow and Portal carry display Descriptions, Default has none.
 */
using System.ComponentModel;

namespace TorveNor.ServiceLayer.Actions
{
    public enum NavigateType
    {
        Default,

        [Description("In New Window")]
        NewWindow,

        [Description("Portal Navigation")]
        Portal
    }
}
