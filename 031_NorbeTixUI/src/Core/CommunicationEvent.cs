namespace NorbeTix.UI.Core
{
    /// <summary>
    /// Signals modules use to detect whether other modules are listening.
    /// </summary>
    public enum CommunicationEvent
    {
        Heartbeat,      // Event module has send a request out to see, is anyone listening
        Wakeup,         // Another module has responded to the heartbeat event
    }
}
