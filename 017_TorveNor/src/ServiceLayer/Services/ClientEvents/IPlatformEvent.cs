namespace TorveNor.ServiceLayer.Services.ClientEvents
{
    /// <summary>
    /// Data of an event that the platform sends to client sessions (see ClientEventsService.SendEvent).
    /// </summary>
    public interface IPlatformEvent
    {
    }
}
