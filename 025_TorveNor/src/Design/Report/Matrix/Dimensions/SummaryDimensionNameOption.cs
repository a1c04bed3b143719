/*
 * Places a summary dimension name before or after, or leaves it out. The values 0 to 2 are
 * explicit, and each has a Description.
 */
namespace TorveNor.Design.Report.Matrix.Dimensions
{
    public enum SummaryDimensionNameOption
    {
        [System.ComponentModel.Description("None")]
        None = 0,

        [System.ComponentModel.Description("Dimension Name Before")]
        DimensionNameBefore = 1,
        
        [System.ComponentModel.Description("Dimension Name After")]
        DimensionNameAfter = 2
    }
}
