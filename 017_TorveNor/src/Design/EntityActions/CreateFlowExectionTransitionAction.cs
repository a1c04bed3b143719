/*
 * Sets up a SimpleCreateFlowAction under the State Transitions group that creates a state
 * transition flow through the entity actions folder service.
 */
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Utilities;
using System.Runtime.Serialization;

namespace TorveNor.Design.EntityActions
{
    [DataContract]
    public class CreateFlowExectionTransitionAction : SimpleCreateFlowAction
    {
        /// <summary>
        /// Shares CreateFolderStateTransitionFlow with CreateFolderTransitionFlowAction. Apart from
        /// the labels, the two differ only in passing true here as the last argument.
        /// </summary>
        public CreateFlowExectionTransitionAction(string folderId) : base("State Transition Flow", "Creates a State Transition", "State Transitions", "Add State Transition Flow", folderId, (ElementContextInfo info) => EntityActionsFolderService.Instance.CreateFolderStateTransitionFlow(UserContextHolder.GetCurrent(), folderId, info.Name, info.TemplateId, true), "Transition Flow")
        {
        }
    }
}
