/*
 * Navigation target; Default, the 0 value, is the only member without a Description.
 */
namespace TorveNor.ServiceLayer.Actions
{
    public enum NavigateType
    {
        Default,
        [System.ComponentModel.Description("In New Window")]
        NewWindow,

        [System.ComponentModel.Description("Portal Navigation")]
        Portal
    }
}
