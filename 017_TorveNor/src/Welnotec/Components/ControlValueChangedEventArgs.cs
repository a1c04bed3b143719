using System;
using NorbeTix.UI.Forms;
using TorveNor.Design.Form;

namespace Welnotec.Components
{
    /// <summary>
    /// The server events one control raised, with the surface they were raised on when known.
    /// </summary>
    public class ControlValueChangedEventArgs : EventArgs
    {
        protected ControlValueChangedEventArgs()
        {
        }

        public ControlValueChangedEventArgs(IFormComponent control, params IDecisionsControlServerEvent[] events)
            : this(control, null, events)
        {
        }

        public ControlValueChangedEventArgs(IFormComponent control, IFormSessionSurface surface, params IDecisionsControlServerEvent[] events)
        {
            Control = control;
            Surface = surface;
            Events = events ?? new IDecisionsControlServerEvent[0];
        }

        public IFormComponent Control { get; protected set; }

        /// <summary>
        /// The surface of the control; null until a handler that knows it sets it.
        /// </summary>
        public IFormSessionSurface Surface { get; set; }

        public IDecisionsControlServerEvent[] Events { get; protected set; }

        /// <summary>
        /// Whether the session may record this event although it holds one of the same control
        /// and event types already.
        /// </summary>
        public virtual bool AllowMultiple => false;
    }
}
