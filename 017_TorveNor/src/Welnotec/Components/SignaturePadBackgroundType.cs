namespace Welnotec.Components
{
    /// <summary>
    /// What fills the background of a signature pad.
    /// </summary>
    public enum SignaturePadBackgroundType
    {
        Color,
        Transparent
    }
}
