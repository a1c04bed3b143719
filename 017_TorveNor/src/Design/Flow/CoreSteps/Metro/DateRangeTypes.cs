/*
 * Named date ranges, most with Description text; None is the default value 0.
 */
using System.ComponentModel;

namespace TorveNor.Design.Flow.CoreSteps.Metro;

public enum DateRangeTypes
{
    None,
    Yesterday,
    Today,
    [Description("This Week")]
    ThisWeek,
    [Description("Last Week")]
    LastWeek,
    [Description("This Month")]
    ThisMonth,
    [Description("Last Month")]
    LastMonth,
    [Description("This Quarter")]
    ThisQuarter,
    [Description("Last Quarter")]
    LastQuarter,
    [Description("This Year")]
    ThisYear,
    [Description("Last Year")]
    LastYear,
    [Description("Next Week")]
    NextWeek,
    [Description("Next Month")]
    NextMonth,
    [Description("Next Quarter")]
    NextQuarter,
    [Description("Next Year")]
    NextYear,
    Custom,
    Rolling,
    /// <summary>
    /// Other is marked not browsable, so property grids and similar browsers hide it.
    /// </summary>
    [Browsable(false)]
    Other
}
