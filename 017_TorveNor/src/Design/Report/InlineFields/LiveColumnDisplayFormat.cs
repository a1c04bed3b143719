/*
 * Display unit for a live time column. Auto has no Description, while the rest show as totals.
 */
using System.ComponentModel;

namespace TorveNor.Design.Report.InlineFields
{
    public enum LiveColumnDisplayFormat
    {
        Auto,
        [Description("Total Days")]
        Days,
        [Description("Total Hours")]
        Hours,
        [Description("Total Minutes")]
        Minutes,
    }
}
