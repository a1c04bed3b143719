namespace TorveNor.Utilities.CodeGeneration.FlowSteps
{
    /// <summary>
    /// Notification setting on a DefinedEvent, regarding which types of events it should send.
    /// </summary>
    public enum DefinedEventNotification
    {
        /// <summary>
        /// Send only the notification that the DefinedEvent was ran.
        /// </summary>
        Send,
        /// <summary>
        /// Send the event regardless of whether the event data has changed.
        /// </summary>
        SendWithTreeChange,
        /// <summary>
        /// Do not send anything regardless of the actual event the data has changed
        /// </summary>
        DoNotSend
    }
}
