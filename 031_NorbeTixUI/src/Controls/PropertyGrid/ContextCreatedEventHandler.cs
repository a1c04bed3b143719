/*
 * Handler signature for the event reporting that a context was created.
 */
namespace NorbeTix.UI.Controls.PropertyGrid
{
    public delegate void ContextCreatedEventHandler(object sender, ContextCreatedEventArgs args);
}
