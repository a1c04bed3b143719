using TorveNor.ServiceLayer.Services.ClientEvents;

namespace TorveNor.ServiceLayer.Services.PeerCache
{
    /// <summary>
    /// Hands client events raised on this server to the other servers of the cluster, which
    /// deliver them to their own sessions.
    /// </summary>
    public static class CacheRegistry
    {
        public static void DeliverEvent(bool broadcast, EventData eventData)
        {
            NotifyServersJob.AddEventToList(new NotifyEvent(eventData.UserId, eventData.ClientEventSessionId, eventData.EventId, eventData.Data, broadcast));
        }
    }
}
