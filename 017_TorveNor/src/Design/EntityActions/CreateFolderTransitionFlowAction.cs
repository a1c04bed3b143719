/*
 * Sets up a SimpleCreateFlowAction under the State Triggers group that creates an auto trigger
 * flow through the folder service's state transition method.
 */
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using System.Runtime.Serialization;

namespace TorveNor.Design.EntityActions
{
    [DataContract]
    public class CreateFolderTransitionFlowAction : SimpleCreateFlowAction
    {
        /// <summary>
        /// Passes false as the last argument where CreateFlowExectionTransitionAction passes true.
        /// The folder is the captured folderId, and info.FolderId is ignored.
        /// </summary>
        public CreateFolderTransitionFlowAction(string folderId) : base("Create Auto Trigger Flow", "Creates an Auto Trigger Flow",  "State Triggers", "Auto Trigger Flow Flow", folderId, (ElementContextInfo info) => EntityActionsFolderService.Instance.CreateFolderStateTransitionFlow(UserContextHolder.GetCurrent(), folderId, info.Name, info.TemplateId, false), "Transition Flow")
        {
        }
    }
}
