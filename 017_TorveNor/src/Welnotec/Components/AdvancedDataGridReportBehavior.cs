/*
 * Restricts the report designer for the advanced data grid's report. Data sources cannot be added
 * or removed, and the only view type that can be added is a row summary. IsUserSettable is false,
 * so users cannot pick this behavior.
 */
using TorveNor.Design.Report;
using TorveNor.Design.Flow;

namespace Welnotec.Components
{
    public class AdvancedDataGridReportBehavior : IReportBehavior, IDesignerBehavior
    {
        public bool CanAddDataSource { get { return false; } }

        public bool CanRemoveDataSource { get { return false; } }

        public bool CanAddMatrixView { get { return false; } }

        public bool CanAddRowSummaryView { get { return true; } }

        public bool CanAddBlurbSummaryView { get { return false; } }

        public bool CanAddTextSummaryView { get { return false; } }

        public bool CanAddCellSummaryView { get { return false; } }

        public bool CanAddCalendarSummaryView { get { return false; } }

        public bool CanAddTileView { get { return false; } }

        public bool CanAddChartView { get { return false; } }

        /// <summary>
        /// Name is computed from the runtime type, so a subclass reports its own name. DisplayOrder
        /// is virtual, so subclasses can reorder it.
        /// </summary>
        public string Name { get { return TorveNor.Design.BehaviorHelper.GetBehaviorNameFromType(this.GetType()); } }

        public bool IsUserSettable { get { return false; } }

        public string CreateGalleryImage { get { return "behavior icons|report.svg"; } }

        public string Category { get { return "Report"; } }

        public string BaseEntityName { get { return "Advanced Report"; } }

        public string GetDescription() { return "";  }
        public virtual int DisplayOrder { get { return 0; } }    
    }
}
