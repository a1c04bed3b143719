namespace Welnotec.Designers.Forms.Containers
{
    /// <summary>
    /// What fills the background of a container.
    /// </summary>
    public enum SilverContainerBackgroundType
    {
        Transparent,
        Color,
        Image
    }
}
