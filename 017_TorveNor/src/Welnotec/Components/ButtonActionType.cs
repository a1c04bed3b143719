namespace Welnotec.Components
{
    /// <summary>
    /// The action a content button performs.
    /// </summary>
    public enum ButtonActionType
    {
    }
}
