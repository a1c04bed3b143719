/*
 * Source of a historical value, each with a Description. The values are implicit, from NotUsed (0,
 * the default) to BySnapshot (3).
 */
namespace TorveNor.Design.Report
{
    public enum HistoricalValueMode
    {
        [System.ComponentModel.Description("Not used")]
        NotUsed,
        [System.ComponentModel.Description("Use a value")]
        ByValue,
        [System.ComponentModel.Description("Use a report")]
        ByReport,
        [System.ComponentModel.Description("Use a snapshot")]
        BySnapshot
    }
}
