namespace TorveNor.ServiceLayer.Services.ClientEvents
{
    /// <summary>
    /// Identifies the different time of messages sent between the clients
    /// and the server.
    /// </summary>
    public enum MessageTypes : short
    {
        /// <summary>
        /// A welcome message sent to the client once it has validated
        /// to the server.
        /// </summary>
        Welcome = 1,

        /// <summary>
        /// An acknowledgement that the server or client has received a
        /// message.
        /// </summary>
        Ack = 2,

        /// <summary>
        /// A monitoring message that is sent back and forth between the
        /// server and the clients
        /// </summary>
        Heartbeat = 3,

        /// <summary>
        /// A message that's sent to the server to make sure the instance
        /// has a client connected to it for Cloud Instance management
        /// </summary>
        Wakeup = 4,

        /// <summary>
        /// A message that sends the instance name to a client or
        /// server in order to provide necessary debugging information
        /// </summary>
        InstanceName = 5

    }
}
