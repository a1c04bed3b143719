using System;

namespace NorbeTix.UI.Controls
{
    /// <summary>
    /// Arguments of a drag-handle event (DragHandleEventHandler).
    /// </summary>
    public class DragHandleEventArgs : EventArgs
    {
    }

    /// <summary>
    /// Arguments of a drag-handle event whose handler may stop the drag by setting Cancel.
    /// </summary>
    public class DragHandleCancelableEventArgs : DragHandleEventArgs
    {
        public bool Cancel { get; set; }
    }
}
