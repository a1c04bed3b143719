/*
 * Client technologies an action can target, each with a display Description. The explicit numbers
 * skip 1, so no member has value 1. Mvc is shown as "HTML".
 */
using TorveNor.ServiceLayer.Utilities;
using System.ComponentModel;

namespace TorveNor.ServiceLayer.Actions
{
    public enum EntityActionType
    {
        [Description("Silverlight")]
        Silverlight = 0,
        [Description("ASP.NET Webform")]
        WebForm = 2,
        [Description("Command Line")]
        CLI = 3,
        [Description("Windows Form")]
        WindowsFormsOffline = 4,
        [Description("HTML")]
        Mvc = 5,
        [Description("HTML Mobile")]
        MvcMobile = 6,
        [Description("HTML Tablet")]
        MvcTablet = 7
    }
}
