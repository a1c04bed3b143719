namespace NorbeTix.UI.LocalServices
{
    /// <summary>
    /// An object that denotes that the client side has gone though an application state change. It gets sent off to notifcation buses
    /// so that various UI Components can react appropriately to changes in application state. 
    /// </summary>
    public class ApplicationStateChangedMessage
    {
        /// <summary>
        /// Gets or sets if the server is currently available.
        /// </summary>
        public bool IsServerAvailable { get; set; }
    }
}
