namespace Welnotec.Components
{
    /// <summary>
    /// Horizontal place of the upload button in its area.
    /// </summary>
    public enum UploadButtonHorizontalAlignment
    {
        Left,
        Center,
        Right
    }
}
