/*
 * Placement of the dimension name for a summary: none, before or after.
 */
using System.ComponentModel;

namespace TorveNor.Design.Report.Matrix.Dimensions
{
    public enum SummaryDimensionNameOption
    {
        [Description("None")]
        None,
        [Description("Dimension Name Before")]
        DimensionNameBefore,
        [Description("Dimension Name After")]
        DimensionNameAfter
    }
}
