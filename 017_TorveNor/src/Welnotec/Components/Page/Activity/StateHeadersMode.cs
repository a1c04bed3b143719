namespace Welnotec.Components.Page.Activity
{
    /// <summary>
    /// How an activity panel shows its state headers.
    /// </summary>
    public enum StateHeadersMode
    {
    }
}
