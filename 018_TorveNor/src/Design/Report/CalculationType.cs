/*
 * Aggregate calculations for reports; each member carries a Description, with Min and Max shown as
 * Minimum and Maximum.
 */
using System.ComponentModel;

namespace TorveNor.Design.Report
{
    public enum CalculationType
    {
        [Description("Count")]
        Count,

        [Description("Sum")]
        Sum, 

        [Description("Average")]
        Average,

        [Description("Minimum")]
        Min,

        [Description("Maximum")]
        Max,

        [Description("Median")]
        Median,
    }
}
