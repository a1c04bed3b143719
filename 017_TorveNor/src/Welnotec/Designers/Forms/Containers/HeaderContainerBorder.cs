namespace Welnotec.Designers.Forms.Containers
{
    /// <summary>
    /// The border a part container draws around its header.
    /// </summary>
    public enum HeaderContainerBorder
    {
        Full
    }
}
