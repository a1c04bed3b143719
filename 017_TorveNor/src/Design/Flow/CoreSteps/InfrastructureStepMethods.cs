using System.Linq;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Flow.Service.Execution;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.ServiceLayer.Services.Comment;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.Design.Flow.CoreSteps
{
    /// <summary>
    /// Work on the process folder of a running flow: the folder that tracks the flow run. Every
    /// public static method here is registered as a step.
    /// </summary>
    [AutoRegisterMethodsOnClass(true, "Flow Management", "Process")]
    public static class InfrastructureStepMethods
    {
        private static ORM<FlowTrackingFolderData> trackingFolderOrm = new ORM<FlowTrackingFolderData>();

        /// <summary>
        /// The tracking data of the process folder of the given flow run, or null when the run
        /// has no process folder.
        /// </summary>
        private static FlowTrackingFolderData GetProcessFolderData(string flowTrackingId)
        {
            if (string.IsNullOrEmpty(flowTrackingId))
            {
                return null;
            }
            string topFlowTrackingId = FlowEngine.GetTopFlowTrackingId(flowTrackingId);
            return trackingFolderOrm.Fetch(new WhereCondition[]
            {
                new FieldWhereCondition("flow_tracking_id", QueryMatchType.Equals, topFlowTrackingId)
            }, false, false).FirstOrDefault();
        }

        /// <summary>
        /// Adds a comment with the given name and text to the process folder of the running flow.
        /// Without a process folder nothing is added.
        /// </summary>
        public static void AddComment(string name, string text)
        {
            FlowTrackingFolderData folderData = GetProcessFolderData(FlowEngine.CurrentEngine?.CurrentTrackingData?.FullFlowTrackingID);
            if (folderData?.ProcessFolderId == null)
            {
                return;
            }
            CommentService.Instance.AddComment(new SystemUserContext(), folderData.ProcessFolderId, new Comment
            {
                CommentName = name,
                CommentDescription = text
            });
        }

        /// <summary>
        /// Sets how far the flow run is, in percent, on its process folder.
        /// </summary>
        public static void SetPercentComplete(int percentComplete)
        {
            FlowTrackingFolderData folderData = GetProcessFolderData(FlowEngine.CurrentEngine?.CurrentTrackingData?.FullFlowTrackingID);
            if (folderData == null)
            {
                return;
            }
            folderData.PercentComplete = percentComplete;
            trackingFolderOrm.Store(folderData);
        }

        /// <summary>
        /// Sets the state of the process folder of the running flow.
        /// </summary>
        public static void SetState(string state)
        {
            Folder folder = GetProcessFolderData(FlowEngine.CurrentEngine?.CurrentTrackingData?.FullFlowTrackingID)?.ProcessFolder;
            if (folder == null)
            {
                return;
            }
            folder.State = state;
            FolderService.Instance.Save(new SystemUserContext(), folder);
        }

        public static void SetStateAndPercentComplete(string state, int percentComplete)
        {
            SetState(state);
            SetPercentComplete(percentComplete);
        }

        /// <summary>
        /// Clears the current assignment shown on the process folder of the flow run, once the
        /// assignment is done.
        /// </summary>
        internal static void ClearProcessAssignmentDescriptionInternal(string flowTrackingId)
        {
            FlowTrackingFolderData folderData = GetProcessFolderData(flowTrackingId);
            if (folderData == null)
            {
                return;
            }
            folderData.CurrentAssignmentName = null;
            folderData.CurrentAssignedUser = null;
            folderData.CurrentAssignedDate = null;
            folderData.NextAssignmentMilestoneDate = null;
            trackingFolderOrm.Store(folderData);
        }
    }
}
