/*
 * Sets up a SimpleCreateFlowAction under the Entity Events group whose callback creates a
 * before-save flow through the entity actions folder service.
 */
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Utilities;
using System;
using System.Runtime.Serialization;

namespace TorveNor.Design.EntityActions
{
    [DataContract]
    public class CreateEntityBeforeSaveFlowAction : SimpleCreateFlowAction
    {
        /// <summary>
        /// The callback reads the folder from info.FolderId and the user context at invocation
        /// time, not from values fixed at construction.
        /// </summary>
        public CreateEntityBeforeSaveFlowAction(string folderId) : base("Before Save Flow", "Creates an Before Save Flow Action", "Entity Events", "Create Entity Before Save Flow", folderId, (ElementContextInfo info) => EntityActionsFolderService.Instance.CreateEntityBeforeSaveFlow(UserContextHolder.GetCurrent(), info.FolderId, info.Name, info.TemplateId), "Before Save Flow")
        {
        }
    }
}
