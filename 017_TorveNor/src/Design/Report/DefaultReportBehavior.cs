/*
 * Defines the default Report designer behavior: every capability flag allows its action, and the
 * fixed name, category, base entity and gallery icon all identify it as Report.
 */
using System;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow;
namespace TorveNor.Design.Report
{
    public class DefaultReportBehavior
        : IReportBehavior, IDesignerBehavior
    {
        public bool CanAddDataSource { get { return true; } }
        public bool CanRemoveDataSource { get { return true; } }
        public bool CanAddMatrixView { get { return true; } }
        public bool CanAddRowSummaryView { get { return true; } }
        public bool CanAddBlurbSummaryView { get { return true; } }
        public bool CanAddTextSummaryView { get { return true; } }
        public bool CanAddCellSummaryView { get { return true; } }
        public bool CanAddCalendarSummaryView { get { return true; } }
        public bool CanAddTileView { get { return true; } }
        public bool CanAddChartView { get { return true; } }
        /// <summary>
        /// Shared value returned by Name.
        /// </summary>
        internal static String NAME = "Report";
        public string Name
        {
            get { return NAME; }
        }
        public bool IsUserSettable { get { return true; } }
        public string CreateGalleryImage { get { return "behavior icons|report.svg"; } }
        public string Category { get { return "Report"; } }
        public string BaseEntityName { get { return "Report"; } }

        public string GetDescription()
        {
            return "This allows you to create a report on entities that" + " collect, filter, organize and display data.";
        }

        /// <summary>
        /// Only an instance of exactly this type gets 0; a subclass that does not override this
        /// gets 50.
        /// </summary>
        public virtual int DisplayOrder
        {
            get { return GetType() == typeof(DefaultReportBehavior) ? 0 : 50; }
        }
    }
}
