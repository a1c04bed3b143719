/*
 * Handler signature for notification events, with sender and notification event data.
 */
namespace NorbeTix.UI.Controls
{
    public delegate void NotificationEventHandler(object sender, NotificationEventArgs e);
}
