/*
 * Variant of RunRuleAction that keeps the base's Silverlight handler and registration ID. After
 * the base constructor has run, it overwrites the name, description and category with its own
 * texts, so those assignments are the ones that last.
 */
using System;
using TorveNor.Design.Flow;
using System.Runtime.Serialization;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions.Handlers;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Utilities;
namespace TorveNor.ServiceLayer.Services.ConfigurationStorage
{
    [DataContract]
    public sealed class RunRuleFromInputAction : RunRuleAction
    {
        public RunRuleFromInputAction(String elementRegistrationID) : base(elementRegistrationID)
        {
            this.Name = "Run Rule From Input";
            this.Description = "Runs the rule with info";
            this.Category = "Run";
        }
    }
}
