namespace Welnotec.Components
{
    /// <summary>
    /// Whether an image gallery only shows its images or lets the user select one.
    /// </summary>
    public enum GalleryMode
    {
        ViewOnly,
        AllowSelection
    }
}
