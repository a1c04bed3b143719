namespace Welnotec.Designers.Forms.Containers
{
    /// <summary>
    /// Horizontal placement of a container's background image.
    /// </summary>
    public enum SilverContainerBackgroundAlignmentX
    {
        Left,
        Center,
        Right
    }
}
