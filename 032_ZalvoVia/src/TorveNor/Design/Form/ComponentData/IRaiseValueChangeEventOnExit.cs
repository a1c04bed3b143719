namespace TorveNor.Design.Form.ComponentData
{
    /// <summary>
    /// Form input can implement this interface if value changing should be processed only on exit from the control 
    /// And not realtime as the user is typing
    /// </summary>
    public interface IRaiseValueChangeEventOnExit
    {
        /// <summary>
        /// When true, value changes are raised only when focus leaves the control, not on each
        /// keystroke.
        /// </summary>
        bool RaiseValueChangeEventOnlyOnExit { get; set; }
    }
}
