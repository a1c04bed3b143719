using TorveNor.ComponentData;
using TorveNor.ServiceLayer.Services.ContextData;

namespace Welnotec.Components
{
    /// <summary>
    /// Raised when the selection of a control changed on the server. It carries no data.
    /// </summary>
    public class SelectionChangedServerEvent : IDecisionsControlServerEvent
    {
        public DataPair[] Data => null;

        public string EventName => "Selection Changed";

        public FormTriggerType? Event => FormTriggerType.SelectionChanged;
    }
}
