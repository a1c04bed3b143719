/*
 * Defines the "Run Rule" registration element action. Its constructor passes fixed display texts
 * and the element registration ID to the base, then points the Silverlight handler at
 * RunRuleActionHandler.
 */
using System;
using TorveNor.Design.Flow;
using System.Runtime.Serialization;
using TorveNor.Design.Flow.Mapping;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions.Handlers;
namespace TorveNor.ServiceLayer.Services.ConfigurationStorage
{
    [DataContract]
    public class RunRuleAction : RegistrationElementAction
    {
        public RunRuleAction(String elementRegistrationID) : base("Run Rule", "Runs the rule", "Run [Advanced]", elementRegistrationID)
        {
            this.SilverLightActionHandler = SilverLightActionHandler.GetDefaultTypeAssemblyQualifiedName("RunRuleActionHandler");
        }
    }
}
