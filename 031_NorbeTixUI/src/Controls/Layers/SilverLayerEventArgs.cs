/*
 * Argument types for layer events. The base carries the layer, and its constructor is internal.
 * The cancelable form adds a fixed CanCancel and a Canceled flag that handlers set. The exception
 * form carries the exception. The base does not derive from EventArgs.
 */
using System;

namespace NorbeTix.UI.Controls.Layers
{
    public class SilverLayerEventArgs
    {
        public SilverLayer Layer { get; private set; }

        internal SilverLayerEventArgs(SilverLayer layer)
        {
            Layer = layer;
        }
    }

    public sealed class SilverLayerCancelableEventArgs : SilverLayerEventArgs
    {
        public bool CanCancel { get; private set; }
        public bool Canceled { get; set; }

        public SilverLayerCancelableEventArgs(SilverLayer layer, bool canCancel)
            : base(layer)
        {
            CanCancel = canCancel;
        }
    }

    public sealed class SilverLayerExceptionEventArgs : SilverLayerEventArgs
    {
        public Exception Exception { get; private set; }

        public SilverLayerExceptionEventArgs(SilverLayer layer, Exception exception)
            : base(layer)
        {
            Exception = exception;
        }
    }
}
