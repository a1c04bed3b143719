/*
 * Designer behavior for reports. Its read-only flags say whether a data source may be added or
 * removed, and whether each kind of view may be added.
 */
using TorveNor.Design.Flow;

namespace TorveNor.Design.Report
{
    public interface IReportBehavior : IDesignerBehavior
    {
        bool CanAddDataSource { get; }
        bool CanRemoveDataSource { get; }
        bool CanAddMatrixView { get; }
        bool CanAddRowSummaryView { get; }
        bool CanAddBlurbSummaryView { get; }
        bool CanAddTextSummaryView { get; }
        bool CanAddCellSummaryView { get; }
        bool CanAddCalendarSummaryView { get; }

        bool CanAddTileView { get; }

        bool CanAddChartView { get; }
    }
}
