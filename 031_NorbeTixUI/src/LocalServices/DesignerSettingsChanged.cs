namespace NorbeTix.UI.LocalServices
{
    using TorveNor.Design;

    /// <summary>
    /// An object that denotes certain settings that affect the client side application.
    /// </summary>
    public class DesignerSettingsChanged
    {
        /// <summary>
        /// Gets or sets the Designer Settings for the Portal.
        /// </summary>
        public DesignerSettings DesignerSettings { get; set; }
    }
}
