/*
 * Chooses the timeline item wrapper for one folder summary entry: an assignment entity gets an
 * AssignmentStateItem, and any other entry gets a plain FolderStateItem.
 */
using TorveNor;
using TorveNor.Data;
using TorveNor.ServiceLayer;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.ProcessStorage;
using TorveNor.Data.ORMapper.Query;
using TorveNor.ServiceLayer.Services.File.Folder;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.Assignments;
using TorveNor.Data.ORMapper.Query.SingleEntity;

namespace ZalvoVia.Mvc.Host.Models
{
    public class FolderStateItmeFactory
    {
        public static FolderStateItem GetStateItem(FolderEntitySummaryData dataItem)
        {
            
            // The test is on the runtime type of the loaded value, so a null OutputValue is not an
            // Assignment and falls through to FolderStateItem.
            if (dataItem.EntityData.OutputValue is Assignment)
            {
                return new AssignmentStateItem(dataItem);
            }            
            return new FolderStateItem(dataItem);
        }   
    }
    
}
