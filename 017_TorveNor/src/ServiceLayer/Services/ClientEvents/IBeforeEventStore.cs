using TorveNor.ServiceLayer.Services.ContextData;

namespace TorveNor.ServiceLayer.Services.ClientEvents
{
    /// <summary>
    /// Implement this service to be called before events are saved.
    /// </summary>
    public interface IBeforeEventStore
    {
        /// <summary>
        /// Takes no arguments and returns nothing, so it only gets the chance to run before events
        /// are saved.
        /// </summary>
        void BeforeStore();
    }
}
