using TorveNor.ComponentData;
using TorveNor.ServiceLayer.Services.ContextData;

namespace Welnotec.Components
{
    /// <summary>
    /// An event a form control raises on the server. EventName is the name form rules are
    /// triggered by ("Component : EventName").
    /// </summary>
    public interface IDecisionsControlServerEvent
    {
        DataPair[] Data { get; }

        string EventName { get; }

        FormTriggerType? Event { get; }
    }
}
