using System.Collections.ObjectModel;

namespace TorveNor.Design.Report.Collections
{
    /// <summary>
    /// Filters collection, wrapping a default collection, adding an event that is fired when the collection is changed.
    /// </summary>
    public class FiltersCollection : Collection<IReportFilter>
    {
        /// <summary>
        /// Constructor for a filter collection
        /// </summary>
        /// <param name="owner"></param>
        public FiltersCollection(ReportDefinition owner)
        {
            // Every filter added or set through this collection gets this owner as its Report.
            this.owner = owner;
        }

        /// <summary>
        /// Inserts a filter
        /// </summary>
        /// <param name="index">The index for the filter</param>
        /// <param name="item">The filter that is going to be inserted</param>
        protected override void InsertItem(int index, IReportFilter item)
        {
            // A null item fails here on the Report assignment, so a null never reaches the
            // underlying list through Add or Insert.
            item.Report = this.owner;
            base.InsertItem(index, item);
        }

        /// <summary>
        /// Removes a filter
        /// </summary>
        /// <param name="index">The index that the filter is located at</param>
        protected override void RemoveItem(int index)
        {
            // The filter is read before removal so it can be detached from the report.
            IReportFilter filter = base[index];
            if (filter != null)
            {
                // A removed filter no longer points back at this report.
                filter.Report = null;
            }
            base.RemoveItem(index);
        }

        /// <summary>
        /// Sets an item into a slot
        /// </summary>
        /// <param name="index">The index that the filter is located at</param>
        /// <param name="item">The filter that is going to be inserted into the collection</param>
        protected override void SetItem(int index, IReportFilter item)
        {
            // The replacement filter is attached to the owner, and a null replacement fails here
            // as in InsertItem.
            item.Report = this.owner;
            base.SetItem(index, item);
        }

        // the ReportDefinition instance that owns this collection
        private readonly ReportDefinition owner;
    }
}
