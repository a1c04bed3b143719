/*
 * Holds a designer folder's item and group lists, page counts, sort, search and selection values,
 * and builds lookups from each element type and each tag to the items that carry them. SetFilters
 * walks ItemSource once, filling both lookups in the same pass. It then swaps them into the
 * backing fields, and the FilteringTypes and FilteringTags getters expose whatever the last run
 * built. Until it runs, FilteringTypes returns null while FilteringTags returns an empty
 * dictionary.
 */
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using Newtonsoft.Json;
using System.Collections.Generic;

public class DesignerFilteredModel
{
    public string FolderId { get; set; }
    public string ComponentId { get; set; }
    public List<DesignerFolderItem> ItemSource { get; set; }
    public List<DesignerFolderItem> GroupSource { get; set; }
    public List<string> SortByElement { get; set; }
    public string InstanceId { get; set; }
    public int CurrentPage { get; set; }
    public int NumberOfDesignerItemOnOnePage { get; set; }
    public int NumberOfPages { get; set; }
    public Dictionary<string, int> ElementTypeFilters { get; set; }
    public Dictionary<string, byte[]> imagefile { get; set; }
    public bool HasDesignerActions { get; set; }
    public long ItemTicks { get; set; }
    public string[] SelectedElementTypes { get; set; }
    public string[] SelectedElementTags { get; set; }
    public string SelectedSearchText { get; set; }
    public string SelectedSortBy { get; set; }
    public bool DoingFiltering { get; set; }

    private bool isFiltersSet;
    /// <summary>
    /// Stays null until SetFilters assigns it, unlike filteringTags, which starts as an empty
    /// dictionary.
    /// </summary>
    private Dictionary<string, List<DesignerFolderItem>> filteringTypes;
    public Dictionary<string, List<DesignerFolderItem>> FilteringTypes
    {
        get
        {
            return filteringTypes;
        }
    }
    public Dictionary<string, List<DesignerFolderItem>> FilteringTags
    {
        get
        {
            return filteringTags;
        }
    }
    private Dictionary<string, List<DesignerFolderItem>> filteringTags = new Dictionary<string, List<DesignerFolderItem>>();

    /// <summary>
    /// ItemSource, and each item's ElementType and Tags, must be non-null or the loops throw. For
    /// example, item A with types ["Chart","Table"] and item B with ["Chart"] give Chart→[A,B] and
    /// Table→[A]. An item listing the same type twice appears twice in that list.
    /// </summary>
    private void SetFilters()
    {
        Dictionary<string, List<DesignerFolderItem>> designerFilteredModels = new Dictionary<string, List<DesignerFolderItem>>();
        Dictionary<string, List<DesignerFolderItem>> designerFilteredModelsTags = new Dictionary<string, List<DesignerFolderItem>>();
        foreach (DesignerFolderItem designerFolderItem in ItemSource)
        {
            foreach (string elementType in designerFolderItem.ElementType)
            {
                if (designerFilteredModels.ContainsKey(elementType) == false)
                {
                    List<DesignerFolderItem> objectWithSameElementType = new List<DesignerFolderItem>();
                    objectWithSameElementType.Add(designerFolderItem);
                    designerFilteredModels.Add(elementType, objectWithSameElementType);
                }
                else
                {
                    designerFilteredModels[elementType].Add(designerFolderItem);
                }
            }

            foreach (string elementTag in designerFolderItem.Tags)
            {
                if (designerFilteredModelsTags.ContainsKey(elementTag) == false)
                {
                    List<DesignerFolderItem> objectWithSameElementType = new List<DesignerFolderItem>();
                    objectWithSameElementType.Add(designerFolderItem);
                    designerFilteredModelsTags.Add(elementTag, objectWithSameElementType);
                }
                else
                {
                    designerFilteredModelsTags[elementTag].Add(designerFolderItem);
                }
            }
        }
        // The new dictionaries replace the old ones outright, so a rerun drops keys from a
        // previous ItemSource instead of merging into them.
        filteringTypes = designerFilteredModels;
        filteringTags = designerFilteredModelsTags;
        isFiltersSet = true;
    }
}
