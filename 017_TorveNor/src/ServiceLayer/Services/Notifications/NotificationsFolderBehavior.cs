/*
 * Notifications system folder behavior that adds nothing to SystemFolderBehavior.
 */
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer.Services.Notifications
{
    public class NotificationsFolderBehavior : SystemFolderBehavior
    {
    }
}
