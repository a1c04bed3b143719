namespace Welnotec.Components
{
    /// <summary>
    /// A component that raises server events when its value changes on the server.
    /// </summary>
    public interface INotifyControlValueChanged
    {
        event ControlValueChangedEventHandler ValueChanged;
    }
}
