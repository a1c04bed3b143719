using Welnotec.Components;

namespace NorbeTix.UI.Core.FormDesignerModel
{
    /// <summary>
    /// A component that raises a server event when the form starts, so the form rules it
    /// triggers run at startup.
    /// </summary>
    public interface IStartUpEventProvider
    {
        /// <summary>
        /// The event to raise at startup, or null when there is none.
        /// </summary>
        ControlValueChangedEventArgs GetEvent();
    }
}
