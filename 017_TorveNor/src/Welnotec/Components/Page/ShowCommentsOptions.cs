namespace Welnotec.Components.Page
{
    /// <summary>
    /// Which comments an add comment part shows.
    /// </summary>
    public enum ShowCommentsOptions
    {
    }
}
