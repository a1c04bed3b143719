namespace Welnotec.Designers.Forms.Containers
{
    /// <summary>
    /// Vertical placement of a container's background image.
    /// </summary>
    public enum SilverContainerBackgroundAlignmentY
    {
        Top,
        Center,
        Bottom
    }
}
