namespace Welnotec.Components.Page
{
    /// <summary>
    /// Where an image part takes its image from.
    /// </summary>
    public enum ImageSource
    {
    }
}
