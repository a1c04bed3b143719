/*
 * Sets up a SimpleCreateRuleAction under the Validation Rule group whose callback creates a simple
 * entity validation rule in a folder.
 */
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Utilities;
using System.Runtime.Serialization;

namespace TorveNor.Design.EntityActions
{
    [DataContract]
    public class CreateEntityValidationSimpleRuleAction : SimpleCreateRuleAction
    {
        /// <summary>
        /// The folder is fixed to the constructor's folderId, captured by the callback. Only the
        /// name and template come from info.
        /// </summary>
        public CreateEntityValidationSimpleRuleAction(string folderId) : base( "Validation Rule", "Creates an Entity validation simple rule",  "Validation Rule", "Create Simple Validation Rule", folderId, (ElementContextInfo info) => EntityActionsFolderService.Instance.CreateEntityValidationSimpleRule(UserContextHolder.GetCurrent(),folderId, info.Name, info.TemplateId), "Simple Rule")
        {
        }
    }
}
