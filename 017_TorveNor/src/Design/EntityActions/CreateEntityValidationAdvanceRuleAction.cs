/*
 * Sets up a SimpleCreateRuleAction that creates an advanced entity validation rule by calling the
 * entity actions folder service from a callback.
 */
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Utilities;
using System.Runtime.Serialization;

namespace TorveNor.Design.EntityActions
{
    [DataContract]
    public class CreateEntityValidationAdvanceRuleAction : SimpleCreateRuleAction
    {
        /// <summary>
        /// Unlike the visibility rule actions, which pass a behavior type name, this passes a
        /// creation callback. The callback uses the captured folderId and ignores info.FolderId.
        /// </summary>
        public CreateEntityValidationAdvanceRuleAction(string folderId) : base("Advanced Validation Rule", "Creates an Entity validation Advance rule", "Validation Rule", "Create Advance Validation Rule", folderId, (ElementContextInfo info) => EntityActionsFolderService.Instance.CreateEntityValidationAdvanceRule(UserContextHolder.GetCurrent(), folderId, info.Name, info.TemplateId), "Advanced Validation Rule")
        {
        }
    }
}
