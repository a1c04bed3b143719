/*
 * Sets up a SimpleCreateFlowAction under the Validation Rule group whose callback creates an
 * entity validation flow through the folder service.
 */
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Utilities;
using System.Runtime.Serialization;

namespace TorveNor.Design.EntityActions
{
    [DataContract]
    public class CreateValidationEntityActionFlowAction : SimpleCreateFlowAction
    {
        /// <summary>
        /// The callback always uses the folderId captured here, not info.FolderId. The user context
        /// is read when the callback runs.
        /// </summary>
        public CreateValidationEntityActionFlowAction(string folderId) : base( "Validation Flow", "Creates an Entity Validation flow",  "Validation Rule", "Create Validation Flow", folderId, (ElementContextInfo info) => EntityActionsFolderService.Instance.CreateValidationEntityActionFlow(UserContextHolder.GetCurrent(),folderId, info.Name, info.TemplateId), "Validation Flow")
        {
        }
    }
}
