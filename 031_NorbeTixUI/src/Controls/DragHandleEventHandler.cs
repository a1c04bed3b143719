/*
 * Handler signatures for drag handle events, in plain and cancelable form.
 */
namespace NorbeTix.UI.Controls
{
    public delegate void DragHandleCancelableEventHandler(object sender, DragHandleCancelableEventArgs args);

    public delegate void DragHandleEventHandler(object sender, DragHandleEventArgs args);
}
