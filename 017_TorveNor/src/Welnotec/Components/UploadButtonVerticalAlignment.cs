namespace Welnotec.Components
{
    /// <summary>
    /// Vertical place of the upload button in its area.
    /// </summary>
    public enum UploadButtonVerticalAlignment
    {
        Top,
        Center,
        Bottom
    }
}
