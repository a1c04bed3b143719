/*
 * Sets up a SimpleCreateFlowAction under the Entity Events group that creates a before-delete flow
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
    public class CreateEntityBeforeDeleteFlowAction : SimpleCreateFlowAction
    {
        /// <summary>
        /// Uses info.FolderId rather than the constructor's folderId. The current user context is
        /// resolved lazily, on each call of the callback.
        /// </summary>
        public CreateEntityBeforeDeleteFlowAction(string folderId) : base("Before Delete Flow", "Creates an Before Delete Flow Action", "Entity Events", "Create Entity Before Delete Flow" , folderId, (ElementContextInfo info) => EntityActionsFolderService.Instance.CreateEntityBeforeDeleteFlow(UserContextHolder.GetCurrent(), info.FolderId, info.Name, info.TemplateId), "Before Delete Flow")
        {
        }
    }
}
