namespace Welnotec.Components.Page.Activity
{
    /// <summary>
    /// The order an activity panel lists its items in: newest first, or by state.
    /// </summary>
    public enum SortBy
    {
        LATEST,
        State
    }
}
