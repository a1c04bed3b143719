namespace TorveNor.ServiceLayer.Services.ClientEvents
{
    /// <summary>
    /// Marks an event that is held back briefly and delivered with others in one batch, instead
    /// of waking the client at once (see ClientEventSession.HandleBatchRelease).
    /// </summary>
    public interface IBatchedEvent
    {
    }
}
