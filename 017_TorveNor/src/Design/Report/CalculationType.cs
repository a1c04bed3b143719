/*
 * Aggregations a report can compute over values. Description gives the display text, so Min and
 * Max show as Minimum and Maximum.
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
        Median
    }
}
