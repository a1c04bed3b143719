using TorveNor.ComponentData;
using TorveNor.ServiceLayer.Services.ContextData;

namespace Welnotec.Components
{
    /// <summary>
    /// Raised when the data of a control changed on the server; Data holds the new values.
    /// </summary>
    public class DataChangedServerEvent : IDecisionsControlServerEvent
    {
        public DataChangedServerEvent(DataPair[] data)
        {
            Data = data;
        }

        public DataPair[] Data { get; }

        public string EventName => "Value Changed";

        public FormTriggerType? Event => FormTriggerType.ValueChanged;
    }
}
