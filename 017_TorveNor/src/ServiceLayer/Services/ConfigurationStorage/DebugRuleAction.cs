using System.Runtime.Serialization;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Handlers;

namespace TorveNor.ServiceLayer.Services.ConfigurationStorage
{
    [DataContract]
    public class DebugRuleAction : RegistrationElementAction
    {
        /// <summary>
        /// The label comes from the caller, so it can say whether the unit tests run as well. The
        /// category is "Run [Advanced]", the same menu group as Add Unit Test.
        /// </summary>
        public DebugRuleAction(string actionName, string elementRegistrationID) : base(actionName, "Debugs the rule", "Run [Advanced]", elementRegistrationID)
        {
            this.MvcActionHandler = new MvcActionHandler("DebugRuleActionHandler", true);
        }
    }
}
