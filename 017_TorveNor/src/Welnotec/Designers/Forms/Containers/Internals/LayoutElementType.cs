namespace Welnotec.Designers.Forms.Containers.Internals
{
    /// <summary>
    /// How a grid row or column takes its size: fixed, a share of the room left over as the
    /// container resizes, or grown to fit its content.
    /// </summary>
    public enum LayoutElementType
    {
        Fixed,
        Resize,
        Grow
    }
}
