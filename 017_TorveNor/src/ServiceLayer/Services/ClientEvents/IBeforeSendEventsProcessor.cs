using TorveNor.ServiceLayer.Services.ContextData;

namespace TorveNor.ServiceLayer.Services.ClientEvents
{
    /// <summary>
    /// Here you can sanitize / filter event data before they are returned to be sent to the client
    /// </summary>
    public interface IBeforeSendEventsProcessor
    {
        /// <summary>
        /// Receives the events as DataPair items and returns the array that goes on to the client.
        /// What it returns can differ from what it was given.
        /// </summary>
        DataPair[] Process(DataPair[] events);
    }
}
