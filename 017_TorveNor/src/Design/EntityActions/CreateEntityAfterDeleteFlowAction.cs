/*
 * Sets up a SimpleCreateFlowAction under the Entity Events group that creates an after-delete flow
 * by calling the entity actions folder service with the caller's details.
 */
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Utilities;
using System;
using System.Runtime.Serialization;

namespace TorveNor.Design.EntityActions
{
    [DataContract]
    public class CreateEntityAfterDeleteFlowAction : SimpleCreateFlowAction
    {
        /// <summary>
        /// The target folder comes from info.FolderId at call time, not from the folderId given
        /// here. The user context is also fetched only when the callback runs.
        /// </summary>
        public CreateEntityAfterDeleteFlowAction(string folderId) : base("After Delete Flow", "Creates an After Delete flow Action", "Entity Events", "Create Entity After Delete Flow", folderId, (ElementContextInfo info) => EntityActionsFolderService.Instance.CreateEntityAfterDeleteFlow(UserContextHolder.GetCurrent(), info.FolderId, info.Name, info.TemplateId), "After Delete Flow")
        {
        }
    }
}
