using System.Linq;

namespace TorveNor.ServiceLayer.Services.Notifications
{
    /// <summary>
    /// How much of a full folder path should be taken into account to get all notifications.
    /// </summary>
    public enum GetNotificationsFrom
    {

        /// <summary>
        /// Just gets the notificatoins in the given folder.
        /// </summary>
        CurrentFolder,

        /// <summary>
        /// Notifications from the folder and its parent.
        /// </summary>
        CurrentAndParentFolder,

        /// <summary>
        /// All the folders going up to the root.
        /// </summary>
        AllParentFolders
    } //enum GetNotificationsFrom
}
