namespace NorbeTix.UI.LocalServices
{
    using TorveNor.Utilities.Messaging;

    /// <summary>
    /// List of a few known buses that we use to communicate things like property changed events and other notifications.
    /// </summary>
    public static class KnownNotificationBuses
    {
        /// <summary>
        /// The name of the Actions Notification Bus.
        /// </summary>
        public static readonly string ActionsNotificationBus = "ActionsNotificationBus";

        /// <summary>
        /// The name of the Navigation Notification Bus.
        /// </summary>
        public static readonly string NavigationNotificationBus = "NavigationNotificationBus";

        /// <summary>
        /// The name of the Folder Notificaiton Bus.
        /// </summary>
        public static readonly string FolderNotificationBus = "FolderNotificationBus";

        /// <summary>
        /// The name of the Silverdark Notification Bus.
        /// </summary>
        public static readonly string SilverdarkNotificationBus = "SilverdarkNotificationBus";

        /// <summary>
        /// The name of the Inline Commit Notification Bus.
        /// </summary>
        public static readonly string InlineCommitNotificationBus = "InlineCommitNotificationBus";

        /// <summary>
        /// The name of the Report Context Notification Bus.
        /// </summary>
        public static readonly string ReportContextNotificationBus = "ReportContextNotificationBus";

        /// <summary>
        /// The name of the Refresh Report Notification Bus. This will tell the report to go refresh itself.
        /// </summary>
        public static readonly string RefreshReportNotificationBus = "RefreshReportNotificationBus";

        /// <summary>
        /// The Notification Bus for that someone has added or removed a Portal Favoriote. Folders subscribe to listen for when they need to 
        /// update the state of their start page favorite status.
        /// </summary>
        public static readonly string FavoritesNotificationBus = "FavoritesChangedBus";

        /// <summary>
        /// Gets the Property State Changed Notification Bus.
        /// </summary>
        internal static INotificationBus PropertyStateChangedBus
        {
            get
            {
                // The bus is looked up by name on every access, so all callers using the same name
                // share one bus from NotificationBusRepository.
                return NotificationBusRepository.GetBus(PropertyStateChanged);
            }
        }

        /// <summary>
        /// Gets the Property Value Changed Notification Bus.
        /// </summary>
        internal static INotificationBus PropertyValueChangedBus
        {
            get
            {
                // Same lookup pattern as the state bus; only the name string distinguishes the two
                // channels.
                return NotificationBusRepository.GetBus(PropertyValueChanged);
            }
        }

        // We do local definition of the property changed buses because we don't want to include the 
        // SilverApplicationProperties.cs file in this project. Since we will never actually reference
        // that silver application properties class, this is the better way to do it.
        private const string PropertyStateChanged = "transmutation";
        /// <summary>
        /// These names must match the strings the publishers use exactly, character for character,
        /// or subscribers here will sit on a different bus and never hear anything.
        /// </summary>
        private const string PropertyValueChanged = "homing pigeon";
    }
}
