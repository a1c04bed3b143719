namespace NorbeTix.UI.LocalServices
{
    using TorveNor.ServiceLayer.Services.Portal;

    /// <summary>
    /// An object that denotes certain settings that affect the client side application.
    /// </summary>
    public class PortalSettingsChanged
    {
        /// <summary>
        /// Gets or sets the Portal Settings for the Portal
        /// </summary>
        public PortalSettings PortalSettings { get; set; }
    }
}
