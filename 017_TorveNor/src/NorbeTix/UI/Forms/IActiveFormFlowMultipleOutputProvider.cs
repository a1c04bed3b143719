namespace NorbeTix.UI.Forms
{
    /// <summary>
    /// Marks a component that hands an active form flow several outputs, so its input and output
    /// are never treated as one single value.
    /// </summary>
    public interface IActiveFormFlowMultipleOutputProvider
    {
    }
}
