/*
 * Packages the timeline columns and display options returned to the view. Create builds the
 * columns through FolderStateModel.GetFolderStateModels. It then checks every FolderState entry,
 * sub-states included and whatever the sort mode, for a move into or out of the normal sequence.
 * Finally it copies the parent id and the time-stamp and state visibility switches from the
 * request model.
 */
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.Folder;
using Welnotec.Components.Page.Activity;
using System.Collections.Generic;
using System.Linq;

namespace ZalvoVia.Mvc.Host.Models
{
    public class TimelineResultModel
    {
        public List<FolderStateModel> States { get; set; }
        public string ParentId { get; set; }
        public bool HasNonSeqSates { get; set; }
        public bool TurnOffTimeStamps { get; set; }
        public bool HideStates { get; set; }

        public static TimelineResultModel Create(FolderTimelineModel model, FolderEntitySummaryData[] entityResultDatas)
        {
            List<FolderStateModel> list = new List<FolderStateModel>();
            var hasNonSeq = false;
            list = FolderStateModel.GetFolderStateModels(entityResultDatas, model).ToList();
            hasNonSeq = FolderStateModel.GetFolderStates(entityResultDatas).Any(s => s.CompletedFromNonSequentialStatePath || s.StartedFromNonSequentialStatePath);

            TimelineResultModel resultModel = new TimelineResultModel()
            {
                States = list,
                HasNonSeqSates = hasNonSeq,
                ParentId = model.Id,
                TurnOffTimeStamps = model.TurnOffTimeStamps,
                HideStates = model.HideStates
            };

            return resultModel;
        }
    }
}
