/*
 * Picks the timeline item type for a folder summary entry: an entry whose output value is an
 * Assignment becomes an AssignmentStateItem, any other entry a plain FolderStateItem.
 */
using Welnotec.Components.Page.Activity;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.Assignments;
using TorveNor.ServiceLayer;

namespace ZalvoVia.Mvc.Host.Models
{
    public class FolderStateItmeFactory
    {
        public static FolderStateItem GetStateItem(FolderEntitySummaryData dataItem, FolderTimelineSortOrder orderBy)
        {
            if( dataItem.EntityData.OutputValue is Assignment )
                return new AssignmentStateItem(dataItem, orderBy);

            return new FolderStateItem(dataItem, orderBy);
        }
    }
}
