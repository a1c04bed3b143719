/*
 * Aggregate calculations for reports, each with a Description for display text.
 */
namespace TorveNor.Design.Report {
    public enum CalculationType : int {
        [System.ComponentModel.Description("Count")]
        Count = 0,
        [System.ComponentModel.Description("Sum")]
        Sum = 1,
        [System.ComponentModel.Description("Average")]
        Average = 2,
        /// <summary>
        /// Min and Max use the spelled-out Descriptions "Minimum" and "Maximum".
        /// </summary>
        [System.ComponentModel.Description("Minimum")]
        Min = 3,
        [System.ComponentModel.Description("Maximum")]
        Max = 4,
        [System.ComponentModel.Description("Median")]
        Median = 5,
    }
}
