/*
 * Sets up a SimpleCreateFlowAction under the Entity Events group whose callback asks the entity
 * actions folder service to create an after-save flow.
 */
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Utilities;
using System.Runtime.Serialization;

namespace TorveNor.Design.EntityActions
{
    [DataContract]
    public class CreateEntityAfterSaveFlowAction : SimpleCreateFlowAction
    {
        /// <summary>
        /// The folder is read from info.FolderId when the callback runs, so the folderId passed
        /// here serves only the base class.
        /// </summary>
        public CreateEntityAfterSaveFlowAction(string folderId) : base( "After Save Flow", "Creates an Entity After Save Flow Flow",  "Entity Events", "Create Entity After Save Flow" , folderId, (ElementContextInfo info) => EntityActionsFolderService.Instance.CreateEntityAfterSaveFlow(UserContextHolder.GetCurrent(), info.FolderId, info.Name, info.TemplateId), "After Save Flow")
        {
        }
    }
}
