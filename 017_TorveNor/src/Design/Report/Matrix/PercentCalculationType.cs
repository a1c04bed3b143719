/*
 * Base for a percent calculation: the share of the total, or the change against the first or the
 * prior value. Each has a display label.
 */
using System.ComponentModel;
using TorveNor.Design;

namespace TorveNor.Design.Report.Matrix
{
    public enum PercentCalculationType
    {
        [Description("Percent of Total")]
        Total,
        [Description("Percent of Change Against First")]
        ChangeFromFirst,
        [Description("Percent of Change Against Prior")]
        ChangeFromPrior
    };
}
