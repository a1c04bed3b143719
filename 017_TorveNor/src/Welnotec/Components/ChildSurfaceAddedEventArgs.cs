/*
 * Defines one server event that carries a form session surface, and two event-argument types for
 * child surfaces built on ControlValueChangedEventArgs. The server event stores the surface it is
 * given, reports an empty EventName and a null Event, and its Data property has no setter.
 */
using NorbeTix.UI.Forms;
using TorveNor.Design.Form;

namespace Welnotec.Components
{
    internal class ChildSurfaceDataAddedServerEvent : IDecisionsControlServerEvent
    {
        public ChildSurfaceDataAddedServerEvent(IFormSessionSurface sessionSurface)
        {
            SessionSurface = sessionSurface;
        }

        public IFormSessionSurface SessionSurface { get; }

        public TorveNor.ServiceLayer.Services.ContextData.DataPair[] Data { get; }
        public string EventName => "";

        public TorveNor.ComponentData.FormTriggerType? Event => null;
    }

    internal class ChildSurfaceValueChangedEventArgs : ControlValueChangedEventArgs
    {
        public ChildSurfaceValueChangedEventArgs(IFormComponent control, params IDecisionsControlServerEvent[] serverEvent) : base(control, serverEvent)
        {
        }

        public ControlValueChangedEventArgs AsControlValueChangedEventArgs()
        {
            // Copies this instance's Control, Surface and Events into a new base-type instance, so
            // a caller receives a plain ControlValueChangedEventArgs rather than this subtype.
            return new ControlValueChangedEventArgs(Control, Surface, Events);
        }
    }

    internal class ChildSurfaceAddedEventArgs : ControlValueChangedEventArgs
    {
        /// <summary>
        /// The provider is cast with `as`, so a provider that is not an IFormComponent gives the
        /// base a null control, while SurfaceProviderControl still keeps the provider.
        /// </summary>
        public ChildSurfaceAddedEventArgs(IChildSurfaceProvider surfaceProviderControl, params IDecisionsControlServerEvent[] events) : base(surfaceProviderControl as IFormComponent, events)
        {
            SurfaceProviderControl = surfaceProviderControl;
        }

        public IChildSurfaceProvider SurfaceProviderControl { get; }
        /// <summary>
        /// Overrides the base AllowMultiple so that this event type reports true.
        /// </summary>
        public override bool AllowMultiple => true;
    }
}
