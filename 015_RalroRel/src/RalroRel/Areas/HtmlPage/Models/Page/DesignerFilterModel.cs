/*
 * Holds folder, component and instance ids, filter, tag, search and sort settings, and paging
 * counters for a designer list.
 */
using TorveNor.Design.Flow.Mapping.InputImpl;

namespace RalroRel.Areas.HtmlPage.Models.Page
{
    public class DesignerFilterModel
    {
        /// <summary>
        /// HasDesignerAction is the only value given a non-default start; every other flag is
        /// false, and every counter is 0.
        /// </summary>
        public DesignerFilterModel()
        {
            HasDesignerAction = true;
        }

        public string FolderId { get; set; }
        public string ComponentId { get; set; }
        public string InstanceId { get; set; }
        public string FilterBy { get; set; }
        public string FilterByTag { get; set; }
        public string SeearchText { get; set; }
        public string SortBy { get; set; }
        /// <summary>
        /// CurrentPage, TotalPages and NumberOfItemsOnOnPpage are plain integers; nothing here
        /// keeps them consistent with one another.
        /// </summary>
        public int CurrentPage { get; set; }
        public int TotalPages { get; set; }
        public int NumberOfItemsOnOnPpage { get; set; }
        public bool HasDesignerAction { get; set; }
    }
}
