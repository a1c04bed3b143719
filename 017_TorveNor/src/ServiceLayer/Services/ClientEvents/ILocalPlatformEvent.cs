namespace TorveNor.ServiceLayer.Services.ClientEvents
{
    /// <summary>
    /// A platform event that is delivered only on the server where it was raised, not to the other
    /// servers of a cluster.
    /// </summary>
    public interface ILocalPlatformEvent : IPlatformEvent
    {
    }
}
