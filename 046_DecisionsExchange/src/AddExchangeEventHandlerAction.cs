using TorveNor.ServiceLayer.Actions.Common;

namespace Decisions.Exchange
{
    /// <summary>
    /// Adds an Exchange event handler in the folder the action is run on.
    /// </summary>
    public class AddExchangeEventHandlerAction : AddEntityAction
    {
        public AddExchangeEventHandlerAction(string name, string description, string category)
            : base(typeof(ExchangeNotificationHandlerDefinition), name, description, category, name)
        {
        }
    }
}
