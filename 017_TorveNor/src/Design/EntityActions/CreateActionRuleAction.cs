/*
 * Sets up a designer action that creates an action visibility rule in a folder, built only from
 * fixed labels and a behavior type handed to SimpleCreateRuleAction.
 */
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Utilities;
using System;
using System.Runtime.Serialization;

namespace TorveNor.Design.EntityActions
{
    [DataContract]
    public class CreateActionRuleAction : SimpleCreateRuleAction
    {
        /// <summary>
        /// A behavior type name is passed instead of a creation callback, and the third label is
        /// null.
        /// </summary>
        public CreateActionRuleAction(string folderId) : base("Action Visibility Rule", "Creates an action rule", null, "Action Visibility Rule", folderId, typeof(ServiceLayer.Actions.ActionRuleFilter.ActionRuleFilterBehavior).FullName, "Action Visibility Rule")
        {
        }
    }
}
