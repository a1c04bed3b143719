/*
 * Where a historical value comes from: not used, a value, a report or a snapshot, each with a
 * display Description.
 */
using System.ComponentModel;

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
