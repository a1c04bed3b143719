/*
 * Where a historical value comes from: not used, a fixed value, a report or a snapshot.
 */
using System.ComponentModel;
using TorveNor.Design;

namespace TorveNor.Design.Report
{
    public enum HistoricalValueMode
    {
        [Description("Not used")]
        NotUsed,
        [Description("Use a value")]
        ByValue,
        [Description("Use a report")]
        ByReport,
        [Description("Use a snapshot")]
        BySnapshot,
    }
}
