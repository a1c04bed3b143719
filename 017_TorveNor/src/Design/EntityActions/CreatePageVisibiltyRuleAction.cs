/*
 * Sets up a SimpleCreateRuleAction that creates a page visibility rule, defined by the full name
 * of its behavior type.
 */
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Utilities;
using System.Runtime.Serialization;

namespace TorveNor.Design.EntityActions
{
    [DataContract]
    public class CreatePageVisibiltyRuleAction : SimpleCreateRuleAction
    {
        /// <summary>
        /// Like CreateActionRuleAction, this passes a behavior type name instead of a callback and
        /// null as the third label.
        /// </summary>
        public CreatePageVisibiltyRuleAction(string folderId) : base("Page Visibility Rule", "Creates a page visibility rule", null, "Page Visibility Rule", folderId, typeof(PageVisibilityRuleBehavior).FullName, "Page Visibility Rule")
        {
        }
    }
}
