/*
 * Sets up a SimpleCreateFlowAction that creates a user action flow, listed under the User Actions
 * group, through the entity actions folder service.
 */
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Utilities;
using System;
using System.Runtime.Serialization;

namespace TorveNor.Design.EntityActions
{
   [DataContract]
    public class CreateEntityActionFlowAction : SimpleCreateFlowAction
    {
        /// <summary>
        /// The callback sends the folderId captured here, not info.FolderId. It reads the current
        /// user context only when it runs, not when the action is built.
        /// </summary>
        public CreateEntityActionFlowAction(string folderId) : base( "Create User Action", "Creates an User Action", "User Actions", "User Action", folderId, (ElementContextInfo info) => EntityActionsFolderService.Instance.CreateEntityActionFlow(UserContextHolder.GetCurrent(), folderId, info.Name, info.TemplateId), "User Action Flow")
        {
        }
    }
}
