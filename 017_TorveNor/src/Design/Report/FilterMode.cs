/*
 * Filter scope choices with display labels. CurrentPage is marked Browsable(false).
 */
using System.ComponentModel;
using TorveNor.Design;

namespace TorveNor.Design.Report
{
    public enum FilterMode
    {
        [Description("Disabled")]
        Off,
        [Browsable(false)]
        [Description("For Current Page")]
        CurrentPage,
        [Description("Entire Data Set")]
        All,
    }

}
