/*
 * Declares an abstract base whose subclasses each supply a single action through GetAction.
 */
using TorveNor.Design.Form;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.Utilities.Xml;

namespace TorveNor.ServiceLayer.Agent
{
    public abstract class AgentActionDefinition
    {
        public abstract BaseActionType GetAction();
    }
}
