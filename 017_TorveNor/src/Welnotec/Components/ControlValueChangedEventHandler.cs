/*
 * Declares the handler signature for notices that a control's value changed.
 */
namespace Welnotec.Components
{
    public delegate void ControlValueChangedEventHandler(object sender, ControlValueChangedEventArgs e);
}
