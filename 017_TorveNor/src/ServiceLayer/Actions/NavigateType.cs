/*
 * Where navigation opens: the default place, a new window, or portal navigation.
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
