/*
 * Holds the data for a paged, filterable list of designer folder items: the item and group
 * sources, paging counts and the user's current filter selections. It also holds two indexes that
 * map each element type and each tag to the items carrying it, and SetFilters builds both indexes
 * from ItemSource in one pass.
 */
using System;
using System.Collections.Generic;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;

namespace ZalvoVia.Mvc.Host.Areas.HtmlPage.Models
{
    public class DesignerFilteredModel
    {
        public string FolderId { get; set; }
        public string ComponentId { get; set; }
        public List<DesignerFolderItem> ItemSource { get; set; }
        public List<DesignerFolderItem> GroupSource { get; set; }
        public List<String> SortByElement { get; set; }
        public string InstanceId { get; set; }

        /// <summary>
        /// Null until SetFilters runs, unlike filteringTags, which starts as an empty dictionary.
        /// </summary>
        private Dictionary<String, List<DesignerFolderItem>> filteringTypes;
        private bool isFiltersSet;      
        
        public int CurrentPage { get; set; }
        public int NumberOfDesignerItemOnOnePage { get; set; }
        public int NumberOfPages { get; set; }

        public Dictionary<String, int> ElementTypeFilters { get; set; }
        public Dictionary<String, byte[]> imagefile { get; set; }

        public bool HasDesignerActions { get; set; }
        public long ItemTicks { get; set; }

        public string[] SelectedElementTypes { get; set; }
        public string[] SelectedElementTags { get; set; }
        public string SelectedSearchText { get; set; }
        public string SelectedSortBy { get; set; }

        public bool DoingFiltering { get; set; }

        public Dictionary<string, List<DesignerFolderItem>> FilteringTypes
        {
            get
            {
                return filteringTypes;
            }
        }
        private Dictionary<String, List<DesignerFolderItem>> filteringTags = new Dictionary<string, List<DesignerFolderItem>>();
        public Dictionary<string, List<DesignerFolderItem>> FilteringTags {
            get
            {
                return filteringTags;
            }
        }
        /// <summary>
        /// Requires ItemSource, and each item's ElementType and Tags, to be non-null. Both maps are
        /// built in locals and assigned at the end rather than cleared first. Example: item A with
        /// types x and y and tag t, plus item B with type x, gives x: [A, B], y: [A], t: [A].
        /// </summary>
        private void SetFilters()
        {
            Dictionary<String, List<DesignerFolderItem>> types = new Dictionary<string, List<DesignerFolderItem>>();
            Dictionary<String, List<DesignerFolderItem>> tags = new Dictionary<string, List<DesignerFolderItem>>();
            foreach (var designerFolderItem in ItemSource)
            {
                // An item that lists the same type twice is added to that type's list twice, and
                // keys compare with the default case-sensitive string comparer.
                foreach (var elementType in designerFolderItem.ElementType)
                {
                    if (!types.ContainsKey(elementType))
                    {
                        var folderItems = new List<DesignerFolderItem>();
                        folderItems.Add(designerFolderItem);
                        types.Add(elementType, folderItems);
                    }
                    else
                    {
                        types[elementType].Add(designerFolderItem);
                    }
                }

                foreach (var tag in designerFolderItem.Tags)
                {
                    if (!tags.ContainsKey(tag))
                    {
                        var folderItems = new List<DesignerFolderItem>();
                        folderItems.Add(designerFolderItem);
                        tags.Add(tag, folderItems);
                    }
                    else
                    {
                        tags[tag].Add(designerFolderItem);
                    }
                }
            }
            filteringTypes = types;
            filteringTags = tags;
            isFiltersSet = true;
        }
    }
}
