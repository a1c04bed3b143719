/*
 * Sets up a SimpleCreateFlowAction under the User Actions group that creates a group action flow
 * through the entity actions folder service.
 */
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Utilities;
using System;
using System.Runtime.Serialization;

namespace TorveNor.Design.EntityActions
{
    [DataContract]
    public class CreateEntityGroupActionFlowAction : SimpleCreateFlowAction
    {
        /// <summary>
        /// Unlike CreateEntityActionFlowAction, this callback takes the folder from info.FolderId
        /// instead of the captured folderId.
        /// </summary>
        public CreateEntityGroupActionFlowAction(string folderId) : base("Create Group User Action", "Creates a Group Action", "User Actions", "Group Action", folderId, (ElementContextInfo info) => EntityActionsFolderService.Instance.CreateEntityGroupActionFlow(UserContextHolder.GetCurrent(), info.FolderId, info.Name, info.TemplateId), "Group Action")
        {
        }
    }
}
